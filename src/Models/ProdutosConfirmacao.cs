/*
 * Backs one order item in a confirmation list, letting the user count up or down the quantity
 * checked against the shipped amount. Each command reads the itenspedido row for iditem, checks
 * through verificaliberacao whether its order is still open, then changes quantconferida by one,
 * recomputes total as quantity times unit value and saves the row. The pedidofinalizado field
 * carries the order state from verificaliberacao to the command that called it, so that call must
 * run before the check.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SQLite;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace SysaVan.Models
{
    public class ProdutosConfirmacao : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void Notificar([CallerMemberName]string prop = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        /// <summary>
        /// Holds "SIM" or "NAO", or null before any check; a null value blocks both commands.
        /// </summary>
        string pedidofinalizado;
        public string DescricaoProduto { get; set; }
        public string QuantEnviada { get; set; }
        public string Brinde { get; set; }
        public string CorFundo { get; set; }
        public string valorunitatio { get; set; }

        public string iditem { get; set; }

        private string _QuantConfirmada;
        /// <summary>
        /// QuantConfirmada and total notify on change so the displayed count and line total update
        /// after each tap.
        /// </summary>
        public string QuantConfirmada
        {
            get => _QuantConfirmada;
            set
            {
                _QuantConfirmada = value;
                Notificar();
            }
        }

        private string _total;
        public string total
        {
            get => _total;
            set
            {
                _total = value;
                Notificar();
            }
        }

        public string TituloEnt { get; set; }
        public string TituloBri { get; set; }
        public string codigobarras { get; set; }
        public ICommand AddConfirmacao { get; private set; }
        public ICommand SubtraiConfirmacao { get; private set; }

        Conexao con = new Conexao();
        public ProdutosConfirmacao()
        {
            AddConfirmacao = new Command(AddConfirmacaoCmd);
            SubtraiConfirmacao = new Command(SubtraiConfirmacaoCmd);
        }

        private void AddConfirmacaoCmd()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            var busca = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where Id = ?", iditem).ToList();
            double n = 0;
            double vu = 0;
            foreach (var item in busca)
            {
                // Called for the row before its quantity is read, so pedidofinalizado reflects
                // this item's order.
                verificaliberacao((item.idpedido).ToString());
                n = Convert.ToDouble(item.quantconferida);
                vu = Convert.ToDouble(item.valorunit);
            }

            // For quantconferida 2 and valorunit 3.5, a tap raises the count to 3 and total to
            // 10.5; with no matching row nothing changes.
            if (pedidofinalizado == "NAO")
            {
                n++;
                total = (n * vu).ToString();
                QuantConfirmada = n.ToString();
                con.AbrirConSqLite();


                // Loads the row by its key again and writes the new count back; Get throws if the
                // row no longer exists.
                var c1prod = con.consqlite.Get<Conexao.itenspedido>(iditem);
                c1prod.quantconferida = n;
                con.consqlite.Update(c1prod);

               

            }

        }
        private void verificaliberacao (string idpedidoparaverificar)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var busca = con.consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", idpedidoparaverificar).ToList();
           
            foreach (var item in busca)
            {
                // An order counts as open only while its status still equals the origin it had at
                // import; any change marks it finished. With several matches, the last row
                // decides.
                if (item.status != item.origem_ao_importar)
                {
                    pedidofinalizado = "SIM";
                }
                else
                {
                    pedidofinalizado = "NAO";
                }
            }
        }
        private void SubtraiConfirmacaoCmd()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();

            var busca2 = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where Id = ?", iditem).ToList();
            double n = 0;
            double vu = 0;
            
            foreach (var item in busca2)
            {
                verificaliberacao((item.idpedido).ToString());
                n = Convert.ToDouble(item.quantconferida);
                vu = Convert.ToDouble(item.valorunit);
            }

            // The n >= 1 guard keeps the count from going below zero: at 0 a tap does nothing.
            if (pedidofinalizado == "NAO" & n >= 1)
            {
                n--;
                total = (n * vu).ToString();
                QuantConfirmada = n.ToString();
                con.AbrirConSqLite();
                var c1prod = con.consqlite.Get<Conexao.itenspedido>(iditem);
                c1prod.quantconferida = n;
                con.consqlite.Update(c1prod);

                
            }
        }

    }
}
