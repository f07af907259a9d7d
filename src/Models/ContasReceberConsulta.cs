/*
 * Backs one receivable entry in a list view and toggles whether it is selected for settlement. The
 * selecionaquitar command looks up local contas_receber rows by idcontareceber, flips each
 * unreceived row's selecionado flag between "SIM" and "NAO", saves it, and sets
 * imagemselectvisivel to "true" or "false" so the bound selection image follows.
 */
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
    public class ContasReceberConsulta : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void Notificar([CallerMemberName]string prop = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        public string DadosPedido { get; set; }
        public string CorFundo { get; set; }
        public string Tipo { get; set; }
        public string Endereco { get; set; }
        public string Valor { get; set; }
        public string idcontareceber { get; set; }
        public string TituloBtQuitar { get; set; }
        public string TamBtQuitar { get; set; }

        private string _imagemselectvisivel;
        /// <summary>
        /// Holds "true" or "false" as text and notifies on change; the other display fields are set
        /// once and raise no notification.
        /// </summary>
        public string imagemselectvisivel
        {
            get => _imagemselectvisivel;
            set
            {
                _imagemselectvisivel = value;
                Notificar();
            }
        }

        public ICommand selecionaquitar { get; private set; }

        Conexao con = new Conexao();
        public ContasReceberConsulta()
        {
            selecionaquitar = new Command(selecionaquitarCmd);
        }

        private void selecionaquitarCmd()
        {
            con.AbrirConSqLite();
            // CreateTable makes sure the table exists before it is queried.
            con.consqlite.CreateTable<Conexao.contas_receber>();
            
            var getec2 = con.consqlite.Query<Conexao.contas_receber>("select * from contas_receber where id_recebimento_firebird = ?", idcontareceber).ToList();
           
            foreach (var item in getec2)
            {
                // Rows already marked received are left untouched, so the image does not change
                // for them.
                if (item.recebido != "SIM")
                {
                    if (item.selecionado == "SIM")
                    {
                        con.AbrirConSqLite();
                        // Re-reads the row by its local Id before updating; Get throws if the row
                        // is missing. With several matching rows, the image ends up reflecting the
                        // last one toggled.
                        var m1 = con.consqlite.Get<Conexao.contas_receber>(item.Id);
                        m1.selecionado = "NAO";
                        con.consqlite.Update(m1);
                        imagemselectvisivel = "false";
                    }
                    else {
                        con.AbrirConSqLite();
                        var m1 = con.consqlite.Get<Conexao.contas_receber>(item.Id);
                        m1.selecionado = "SIM";
                        con.consqlite.Update(m1);
                        imagemselectvisivel = "true";
                    }
                }
            }
        }

    }
}
