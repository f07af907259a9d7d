/*
 * Lists the clients whose name contains the search text. It reads them from the local SQLite
 * clients table in name order, and each row carries the client id, the name and an alternating
 * background color. The constructor fills the list.
 */
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;


namespace SysaVan.ViewModel
{
    public class ClientesConsultaViewModel
    {
        //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe ClientesConsulta é o model.
        public ObservableCollection<ClientesConsulta> ItemsDaLista { get; set; }

        Conexao con = new Conexao();

        public ClientesConsultaViewModel(string textopesquisa)
        {
            ItemsDaLista = new ObservableCollection<ClientesConsulta>();

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();

            // The text is wrapped in % signs for LIKE, so "ana" becomes "%ana%" and an empty
            // string matches every client.
            var consulta = con.consqlite.Query<Conexao.clientes>("select * from clientes where nome like ? order by nome", "%" + textopesquisa + "%").ToList();

            string CorAtual = "#GhostWhite";

            // Inside this loop con is a client row, not the connection field.
            foreach (var con in consulta)
            {
                // The first row gets "#E2ECF8" and rows then alternate with "#GhostWhite".
                if (CorAtual == "#E2ECF8")
                {
                    CorAtual = "#GhostWhite";
                }
                else
                {
                    CorAtual = "#E2ECF8";
                }

                ItemsDaLista.Add(new ClientesConsulta()
                {
                    IdCliente = con.Id.ToString(),
                    NomeDoCliente = con.nome,
                    CorFundo = CorAtual
                });
            }

        }
    }
}
