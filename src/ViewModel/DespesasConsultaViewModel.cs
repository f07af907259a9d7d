/*
 * Lists every travel expense in the local store, ordered by description. Each row holds one line
 * of text with the date, the value as currency and the description, plus an alternating background
 * color.
 */
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;


namespace SysaVan.ViewModel
{
    public class DespesasConsultaViewModel
    {
        //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe DespesasConsulta é o model.
        public ObservableCollection<DespesasConsulta> ItemsDaLista { get; set; }

        Conexao con = new Conexao();

        public DespesasConsultaViewModel()
        {
            ItemsDaLista = new ObservableCollection<DespesasConsulta>();

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.DespesasViagem>();


            var consulta = con.consqlite.Query<Conexao.DespesasViagem>("select * from DespesasViagem order by descricao").ToList();

            string CorAtual = "#GhostWhite";

            // Inside this loop con is an expense row, not the connection field.
            foreach (var con in consulta)
            {
                if (CorAtual == "#E2ECF8")
                {
                    CorAtual = "#GhostWhite";
                }
                else
                {
                    CorAtual = "#E2ECF8";
                }

                // The first 10 characters of the culture's date-time text are the date part when
                // dates print as dd/MM/yyyy; the first row gets "#E2ECF8".
                ItemsDaLista.Add(new DespesasConsulta()
                {
                    IdDespesa = con.Id.ToString(),
                    DadosDespesa = (con.dataregistro.ToString().Substring(0, 10) + " - " + con.valor.ToString("C") + " - " + con.descricao + ""),
                    CorFundo = CorAtual
                });
            }
        }
    }
}
