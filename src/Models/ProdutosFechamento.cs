/*
 * Moves single units of one order item between its sold and returned quantities in the local
 * SQLite database and shows the new counts through bindable properties. The AddRetorno and
 * SubtraiRetorno commands each read the itenspedido row whose Id is iditem. They then call
 * verificaliberacao, which records in the shared pedidofinalizado field whether the parent order
 * is still open. Only when the order is open and a unit is available do they change the
 * quantities, raise change notifications and write the row back.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Xamarin.Forms;
using System.Windows.Input;

namespace SysaVan.Models
{
    public class ProdutosFechamento : INotifyPropertyChanged
    {
        //PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When no name is passed, prop takes the caller's member name, although the setters here
        /// pass their names explicitly. Only QuantVendido, TotalVenda and QuantRetorno raise this
        /// event, so changes to the other properties do not reach a bound view.
        /// </summary>
        public void Notificar([CallerMemberName]string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        private Conexao con = new Conexao();
        public string DescricaoProduto { get; set; }
        public string ValorUnitario { get; set; }
        public string Entregue { get; set; }
        public string QuantBrinde { get; set; }
        public string CorFundo { get; set; }

        /// <summary>
        /// Both commands query itenspedido by this Id and later Get and update the row by it, so it
        /// must be set before either command runs.
        /// </summary>
        public string iditem { get; set; }

        public string TituloEnt { get; set; }
        public string TituloBri { get; set; }
        public string TituloDev { get; set; }
        public string codigobarras { get; set; }
        /// <summary>
        /// Only verificaliberacao writes this field, and both commands read it. It stays null until
        /// a matching pedido row is found, and while null neither command changes anything.
        /// </summary>
        private string pedidofinalizado;
        //QuantVendido
        private string _quantVendido;
        public string QuantVendido
        {
            get
            {
                return _quantVendido;
            }
            set
            {
                _quantVendido = value;
                Notificar("QuantVendido");
            }
        }
        //TotalVenda
        private string _totalVenda;
        public string TotalVenda
        {
            get
            {
                return _totalVenda;
            }
            set
            {
                _totalVenda = value;
                Notificar("TotalVenda");
            }
        }

        //Quant Retorno
        private string _QuantRetorno;
        public string QuantRetorno
        {
            get
            {
                return _QuantRetorno;
            }
            set
            {
                _QuantRetorno = value;
                Notificar("QuantRetorno");
            }
        }


        public ICommand AddRetorno { get; private set; }
        public ICommand SubtraiRetorno { get; private set; }
        public ProdutosFechamento()
        {
            AddRetorno = new Command(AddRetornoCmd);
            SubtraiRetorno = new Command(SubtraiRetornoCmd);
        }
        void AddRetornoCmd()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            // If several rows come back, only the last one sets the values below. With no rows the
            // quantities stay 0, so the guard that follows fails.
            var dados = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where Id = ?", iditem).ToList();

            double vquantvendida = 0;
            double vquantretorno = 0;
            double vvalorunit = 0;

            foreach (var registro in dados)
            {
                verificaliberacao(registro.idpedido.ToString());
                vquantvendida = Convert.ToDouble(registro.quantvendida);
                vquantretorno = Convert.ToDouble(registro.quantdevolvida);
                vvalorunit = Convert.ToDouble(registro.valorunit);
            }
            // Moves one unit from sold to returned. For example, sold 3, returned 0 and unit 2.5
            // become sold 2, returned 1 and TotalVenda "5". The sold count must be at least 1, so
            // it never goes negative.
            if (pedidofinalizado == "NAO"&(vquantvendida >= 1))
            {
                vquantvendida -= 1;
                vquantretorno += 1;
                TotalVenda = (vquantvendida * vvalorunit).ToString();
                QuantVendido = vquantvendida.ToString();
                QuantRetorno = vquantretorno.ToString();
                con.AbrirConSqLite();
                // The stored row is read again by key and only its two quantities are replaced.
                // TotalVenda is shown on screen but never saved.
                var dadosUp = con.consqlite.Get<Conexao.itenspedido>(iditem);
                dadosUp.quantvendida = vquantvendida;
                dadosUp.quantdevolvida = vquantretorno;
                con.consqlite.Update(dadosUp);
            }
        }
        private void verificaliberacao(string idpedidoparaverificar)
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();
            var dados = con.consqlite.Query<Conexao.pedido>("select status, origem_ao_importar from pedido where idpedidofirebird = ?", idpedidoparaverificar).ToList();
            foreach (var registro in dados)
            {
                // An order stays open ("NAO") only while its status still equals
                // origem_ao_importar. Any difference marks it finalized ("SIM"). If several rows
                // match, the last one decides.
                if (registro.status != registro.origem_ao_importar)
                {
                    pedidofinalizado = "SIM";
                }
                else
                {
                    pedidofinalizado = "NAO";
                }
            }
        }
        void SubtraiRetornoCmd()
        {
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.itenspedido>();
            var dados = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where Id = ?", iditem).ToList();

            double vquantvendida = 0;
            double vquantretorno = 0;
            double vvalorunit = 0;

            foreach (var registro in dados)
            {
                verificaliberacao(registro.idpedido.ToString());
                vquantvendida = Convert.ToDouble(registro.quantvendida);
                vquantretorno = Convert.ToDouble(registro.quantdevolvida);
                vvalorunit = Convert.ToDouble(registro.valorunit);
            }
            // Does the reverse of AddRetornoCmd and needs at least one returned unit. For example,
            // sold 2, returned 1 and unit 2.5 become sold 3, returned 0 and TotalVenda "7.5",
            // formatted for the current culture.
            if (pedidofinalizado == "NAO"&(vquantretorno >= 1))
            {
                vquantvendida += 1;
                vquantretorno -= 1;
                TotalVenda = (vquantvendida * vvalorunit).ToString();
                QuantVendido = vquantvendida.ToString();
                QuantRetorno = vquantretorno.ToString();
                con.AbrirConSqLite();
                var dadosUp = con.consqlite.Get<Conexao.itenspedido>(iditem);
                dadosUp.quantvendida = vquantvendida;
                dadosUp.quantdevolvida = vquantretorno;
                con.consqlite.Update(dadosUp);
            }
        }
    }
}
