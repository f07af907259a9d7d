/*
 * Lists the accounts receivable that match a client-name or neighborhood search. The list is
 * filtered by received status and, optionally, by pepinoultimacobranca. The layout setting decides
 * between full and abbreviated labels. One of four parameterized queries joins contas_receber to
 * clientes; then, for each account, the client is looked up again by id and a row is added with
 * the type, the name, the address, the value as currency and a background color. Received accounts
 * are shown in Pink instead of the alternating colors.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;

namespace SysaVan.ViewModel
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    class ContasReceberConsultaViewModel
    {

        //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe ContasReceberConsulta é o model.
        public ObservableCollection<ContasReceberConsulta> ItemsDaLista { get; set; }

        Conexao con = new Conexao();

        private string ordemconsulta;
        private string primeiroscaracteres;
        private string SqlConsultaContasReceber;
        private string pesquisaporbairro;
        private string tamanhotela;
        private string tituloparatipoconta;
        private string layouttela;

        public ContasReceberConsultaViewModel(string nomeclientepesquisa, string recebido, string pepinosultimaviagem)
        {



            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.config_sistema>();

            // When config_sistema has several rows, the last row read decides; when it has none,
            // layouttela stays null and the tablet branch below is taken.
            foreach (var conconf in con.consqlite.Query<Conexao.config_sistema>("select TamanhoLayout from config_sistema"))
            {
                if (conconf.TamanhoLayout == "tablet")
                {
                    layouttela = "tablet";
                }
                else
                {
                    layouttela = "celular";
                }
            }

            if (layouttela == "celular")
            {
                tamanhotela = "celular";
            }
            else
            {
                tamanhotela = "tablet";
            }


            ItemsDaLista = new ObservableCollection<ContasReceberConsulta>();


            primeiroscaracteres = "";

            // Text of two characters or fewer becomes "%%%", which matches every name, and
            // primeiroscaracteres stays "". A null nomeclientepesquisa throws at Length.
            if (nomeclientepesquisa.Length > 2)
            {
                primeiroscaracteres = nomeclientepesquisa.Substring(0, 2);

                // A "B=" or "b=" prefix switches to a neighborhood search, so "B=Centro" becomes
                // "%Centro%" and is matched against c.bairro. "B=" on its own has length 2, so it
                // never reaches this point and searches all names instead.
                if (primeiroscaracteres.ToUpper() == "B=")
                {
                    int tamanho = nomeclientepesquisa.Length - 2;

                    pesquisaporbairro = "%" + nomeclientepesquisa.Substring(2, tamanho) + "%";

                }
                else
                {

                    // Without the prefix, the whole text is wrapped for a name LIKE match.
                    nomeclientepesquisa = "%" + nomeclientepesquisa + "%";
                }
            }
            else
            {
                nomeclientepesquisa = "%%%";
            }

            ordemconsulta = " order by c.nome";

            object[] parametrosconsulta;

            // This check uses the same primeiroscaracteres as above, so the query form always
            // agrees with the pattern built there.
            if (primeiroscaracteres.ToUpper() == "B=")
            {
                // "NAO" means no filter on pepinoultimacobranca; any other value is passed as the
                // value that column must equal.
                if (pepinosultimaviagem == "NAO")
                {
                    SqlConsultaContasReceber = "select * from contas_receber as p inner join clientes as c on p.id_cliente_firebird = c.idclientefirebird where c.bairro like ? and recebido = ?" + ordemconsulta;
                    parametrosconsulta = new object[] { pesquisaporbairro, recebido };
                }
                else
                {
                    SqlConsultaContasReceber = "select * from contas_receber as p inner join clientes as c on p.id_cliente_firebird = c.idclientefirebird where c.bairro like ? and recebido = ? and pepinoultimacobranca = ?" + ordemconsulta;
                    parametrosconsulta = new object[] { pesquisaporbairro, recebido, pepinosultimaviagem };
                }
            }
            else
            {
                if (pepinosultimaviagem == "NAO")
                {
                    SqlConsultaContasReceber = "select * from contas_receber as p inner join clientes as c on p.id_cliente_firebird = c.idclientefirebird where c.nome like ? and recebido = ?" + ordemconsulta;
                    parametrosconsulta = new object[] { nomeclientepesquisa, recebido };
                }
                else
                {
                    SqlConsultaContasReceber = "select * from contas_receber as p inner join clientes as c on p.id_cliente_firebird = c.idclientefirebird where c.nome like ? and recebido = ? and pepinoultimacobranca = ?" + ordemconsulta;
                    parametrosconsulta = new object[] { nomeclientepesquisa, recebido, pepinosultimaviagem };
                }




            }

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.contas_receber>();

            // recebido is compared for exact equality with the stored column, for example "SIM".
            var consulta = con.consqlite.Query<Conexao.contas_receber>(SqlConsultaContasReceber, parametrosconsulta).ToList();

            string CorAtual = "#GhostWhite";

            string TituloBtQuitar;
            string TamBtQuitar;

            // Tablets get the "Selecionar" button 120 wide, and phones get "S" 50 wide.
            if (tamanhotela == "tablet")
            {
                TituloBtQuitar = "Selecionar";
                TamBtQuitar = "120";
            }
            else
            {
                TituloBtQuitar = "S";
                TamBtQuitar = "50";
            }

            foreach (var conconta in consulta)
            {


                // On phones, tipoconta shrinks to "P" for "PEPINO" and to "O" for any other value.
                if (tamanhotela == "tablet")
                {
                    tituloparatipoconta = conconta.tipoconta;
                }
                else
                {
                    if (conconta.tipoconta == "PEPINO")
                    {
                        tituloparatipoconta = "P";
                    }
                    else
                    {
                        tituloparatipoconta = "O";
                    }
                }


                // After a Pink row, the next row always gets "#E2ECF8", because "Pink" fails the
                // comparison and falls into the else branch.
                if (CorAtual == "#E2ECF8")
                {
                    CorAtual = "#GhostWhite";
                }
                else
                {
                    CorAtual = "#E2ECF8";
                }

                if (conconta.recebido == "SIM")

                {
                    CorAtual = "Pink";
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();

                // The client is looked up again by id_cliente_firebird; an account with no
                // matching client adds no row, and duplicate client ids add duplicate rows.
                var consulta1 = con.consqlite.Query<Conexao.clientes>("select * from clientes where idclientefirebird = " + conconta.id_cliente_firebird).ToList();

                foreach (var con1 in consulta1)
                {


                    // idcontareceber carries id_recebimento_firebird, not the local row id, and
                    // every row starts with imagemselectvisivel set to the string "false".
                    ItemsDaLista.Add(new ContasReceberConsulta()
                    {

                        Tipo = tituloparatipoconta,
                        DadosPedido = con1.nome,
                        CorFundo = CorAtual,
                        Endereco = con1.endereco + " - " + con1.bairro,
                        Valor = conconta.valor.ToString("C"),
                        idcontareceber = conconta.id_recebimento_firebird.ToString(),
                        imagemselectvisivel = "false",

                        TituloBtQuitar = TituloBtQuitar,
                        TamBtQuitar = TamBtQuitar
                    });
                }
            }


        }




    }
}
