/*
 * Fills ItemsDaLista with the barcode-reader entries stored in SQLite for one order id,
 * synchronously in the constructor. Entries come highest Id first, and the rows alternate two
 * background colors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;

namespace SysaVan.ViewModel
{
    public class ItensLancadosLeitorCodBarrasViewModel
    {
        private ObservableCollection<ItensLancadosLeitorCodBarras> itemsdalista; //apelidando o listview
        public ObservableCollection<ItensLancadosLeitorCodBarras> ItemsDaLista { get => itemsdalista; set => itemsdalista = value; } // pegando os dados do listview
        Conexao con = new Conexao();
        public ItensLancadosLeitorCodBarrasViewModel(string idpedidoselecionado)
        {

            ItemsDaLista = new ObservableCollection<ItensLancadosLeitorCodBarras>();

            con.AbrirConSqLite();
            // CreateTable runs before the query so that the select does not fail on a database
            // where the table does not exist yet.
            con.consqlite.CreateTable<Conexao.itenslancadosleitorcodbarras>();
            List<Conexao.itenslancadosleitorcodbarras> itemslidosleitor = new List<Conexao.itenslancadosleitorcodbarras>();
            // The order id is passed as a query parameter. An id with no entries gives an empty
            // list.
            itemslidosleitor = con.consqlite.Query<Conexao.itenslancadosleitorcodbarras>("select * from itenslancadosleitorcodbarras where idpedido = ? order by Id desc", idpedidoselecionado).ToList();
            // With this start value, the first row gets "#E2ECF8", the second "#GhostWhite", and
            // so on.
            string CorAtual = "#GhostWhite";

            foreach (Conexao.itenslancadosleitorcodbarras reglidos in itemslidosleitor) // faz um for each no registro e acrescenta dentro da lista
            {
                if (CorAtual == "#E2ECF8")
                {
                    CorAtual = "#GhostWhite";
                }
                else
                {
                    CorAtual = "#E2ECF8";
                }

                // The numeric Id and iditemnopedido are converted to strings for the row model.
                ItemsDaLista.Add(new ItensLancadosLeitorCodBarras() { Id = reglidos.Id.ToString(), IdItemNoPedido = reglidos.iditemnopedido.ToString(), Descricao = reglidos.descricao, CorFundo = CorAtual });
            }
        }

    }
}
