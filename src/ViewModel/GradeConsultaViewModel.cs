/*
 * Builds the list of grade rows stored in SQLite for one product id, synchronously in the
 * constructor, and gives each row an alternating background color.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;

namespace SysaVan.ViewModel
{
    public class GradeConsultaViewModel
    {
        private ObservableCollection<GradeConsulta> itemsdalista; //apelidando o listview
        public ObservableCollection<GradeConsulta> ItemsDaLista { get => itemsdalista; set => itemsdalista = value; } // pegando os dados do listview
        Conexao con = new Conexao();
        public GradeConsultaViewModel(string idproduto)
        {

            ItemsDaLista = new ObservableCollection<GradeConsulta>();
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.gradeproduto>();
            List<Conexao.gradeproduto> gradeproduto = new List<Conexao.gradeproduto>();
            // The product id is passed as a query parameter, and rows come back ordered by
            // tamanhoprod descending. An id with no rows leaves the list empty.
            gradeproduto = con.consqlite.Query<Conexao.gradeproduto>("select * from gradeproduto where idprodutofirebird = ? order by tamanhoprod desc", idproduto).ToList();
            // Starting at "#GhostWhite" makes the first row flip to "#E2ECF8", after which the two
            // colors alternate.
            string CorAtual= "#GhostWhite";
            foreach (Conexao.gradeproduto reggrade in gradeproduto)
            {
                if (CorAtual == "#E2ECF8")
                {
                    CorAtual = "#GhostWhite";
                }
                else
                {
                    CorAtual = "#E2ECF8";
                }
                // idgradefirebird is converted to a string for the row, and tamanhoprod becomes
                // the displayed grade text.
                ItemsDaLista.Add(new GradeConsulta() { idgrade = reggrade.idgradefirebird.ToString(), DadosDaGrade = reggrade.tamanhoprod, CorFundo = CorAtual });
            }

        }

    }
}
