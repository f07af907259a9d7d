/*
 * Builds the order list for one import origin, joining each order with its client and filtering by
 * client name or, with a "B=" prefix, by neighbourhood. The constructor does all the work. It
 * turns the search text into LIKE patterns, picks a sort order and a status condition, and runs
 * one parameterised query over pedido and clientes. It then looks up each order's client again to
 * build the display rows. Row backgrounds alternate between two greys, but an order whose status
 * differs from its import origin gets a status colour instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SysaVan.Models;
using SQLite;

namespace SysaVan.ViewModel
{
    internal class PedidoConsultaViewModel
    {
        /// <summary>
        /// Rows bound to the order list; the constructor fills them once and nothing here refreshes
        /// them.
        /// </summary>
        public ObservableCollection<PedidosConsulta> ItemsDaLista
        {
            get
            {
                return itemsdalista;
            }
            set
            {
                itemsdalista = value;
            }
        }

        /// <summary>
        /// Trailing ORDER BY clause. It stays null when no branch sets it, and concatenating null
        /// adds nothing, so the query then has no ORDER BY.
        /// </summary>
        string ordemconsulta;
        Conexao con = new Conexao();
        /// <summary>
        /// First two characters of the search text, or empty for texts of two characters or fewer;
        /// the later "B=" check reads this field.
        /// </summary>
        string primeiroscaracteres;
        string SqlConsultaPedidos;
        string pesquisaporbairro;
        private ObservableCollection<PedidosConsulta> itemsdalista;

        /// <summary>
        /// status fills the origem_ao_importar placeholder and statusatualcobranca fills the
        /// p.status one. nomeclientepesquisa must be non-null because its Length is read directly.
        /// </summary>
        public PedidoConsultaViewModel(string status, string nomeclientepesquisa, string statusatualcobranca)
        {         
            ItemsDaLista = new ObservableCollection<PedidosConsulta>();


            primeiroscaracteres = "";
            string pesquisa;
            string condicao = "";
            List<object> parametros = new List<object>();
            // Texts of up to two characters match every client, because "%%%" matches any non-null
            // value. For example, "B=Centro" gives pesquisaporbairro "%Centro%", and "Ana" gives
            // pesquisa "%Ana%".
            if (nomeclientepesquisa.Length > 2)
            {
                primeiroscaracteres = nomeclientepesquisa.Substring(0, 2);
                if (primeiroscaracteres.ToUpper() == "B=")
                {
                    int tamanho = nomeclientepesquisa.Length - 2;
                    pesquisaporbairro = "%" + nomeclientepesquisa.Substring(2, tamanho) + "%";
                    pesquisa = "%" + nomeclientepesquisa + "%";
                }
                else
                {
                    pesquisa = "%" + nomeclientepesquisa + "%";
                }
            }
            else
            {
                pesquisa = "%%%";
            }

            // Only confirmed lists read the sort order from config_sistema. With several config
            // rows the last recognised value wins, and an unrecognised value leaves ordemconsulta
            // null.
            if (status == "CONFIRMADO")
            {
                con.AbrirConSqLite();
                // CreateTable creates the table if it is missing, so the query below also works on
                // a fresh database.
                con.consqlite.CreateTable<Conexao.config_sistema>();
                List<Conexao.config_sistema> conf = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList();
                foreach (var cfg in conf)
                {
                    if (cfg.OrdemListaPedidosCobranca == "NOME")
                    {
                        ordemconsulta = " order by c.nome";
                    }
                    if (cfg.OrdemListaPedidosCobranca == "DATA")
                    {
                        ordemconsulta = " order by p.data_retorno";
                    }
                    if (cfg.OrdemListaPedidosCobranca == "ID")
                    {
                        ordemconsulta = " order by p.idpedidofirebird";
                    }
                }
                // A closed billing status also brings in TRANSFERIDO orders. That literal adds no
                // placeholder, so the query still takes exactly three parameters.
                if (statusatualcobranca == "FECHADO")
                {
                    condicao = " and (p.status like ? or p.status like 'TRANSFERIDO') ";
                }
                else
                {
                    condicao = " and p.status like ?";
                }
            }
            else
            {
                ordemconsulta = " order by c.nome";
                condicao = " and p.status like ?";
            }

            // Placeholder order is origin, then the name or neighbourhood pattern, then the status
            // condition, which matches the order of the three values added to parametros.
            if (primeiroscaracteres.ToUpper() == "B=")
            {
                SqlConsultaPedidos = "select * from pedido as p inner join clientes as c on p.idcliente = c.Id where p.origem_ao_importar like ? and c.bairro like ?" + condicao + ordemconsulta;
                parametros.Add(status);
                parametros.Add(pesquisaporbairro);
            }
            else
            {
                SqlConsultaPedidos = "select * from pedido as p inner join clientes as c on p.idcliente = c.Id where p.origem_ao_importar like ? and c.nome like ?" + condicao + ordemconsulta;
                parametros.Add(status);
                parametros.Add(pesquisa);
            }
            parametros.Add(statusatualcobranca);
            

            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.pedido>();

            List<Conexao.pedido> pesq = con.consqlite.Query<Conexao.pedido>(SqlConsultaPedidos, parametros.ToArray()).ToList();
            // Colours alternate: the first row gets "#E4E4E4", the second "#FFFFFF" and the third
            // "#E4E4E4" again. A status colour replaces the grey for its row, and the next row
            // restarts at "#E4E4E4" because no status colour equals it.
            string cor = "#GhostWhite";
            foreach (var item in pesq)
            {
                if (cor == "#E4E4E4")
                {
                    cor = "#FFFFFF";
                }
                else
                {
                    cor = "#E4E4E4";
                }

                // Status colours apply only when the current status differs from the origin the
                // order was imported with; any status not listed keeps the grey.
                if (item.status != item.origem_ao_importar)
                {
                    if (item.status == "FECHADO") { cor = "LightGreen"; }
                    if (item.status == "DEVOLVIDO") { cor = "Pink"; }
                    if (item.status == "PEPINO_OK") { cor = "Pink"; }  
                    if (item.status == "PEPINO") { cor = "Pink"; }
                    if (item.status == "TRANSFERIDO") { cor = "Orange"; }
                    if (item.status == "CONFIRMADO") { cor = "LightYellow"; }
                }
                string transferencia;
                // Transferred orders get a "T - " prefix before the client name.
                if (item.transferido == "SIM") { transferencia = "T - "; } else { transferencia = ""; }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.clientes>();
                if (item.idcliente == 0)
                {

                    // The client is fetched by Id for each order. If no client row matches, the
                    // order produces no display row; otherwise one row is added per match.
                    List<Conexao.clientes> consultac = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + item.idcliente).ToList();
                    foreach (var consultacliente in consultac)
                    {
                        // The address column joins address, neighbourhood, phone and mobile; a
                        // null field concatenates as empty text.
                        ItemsDaLista.Add(new PedidosConsulta
                        {
                            idpedido = item.idpedidofirebird.ToString(),
                            DadosPedido = transferencia + consultacliente.nome,
                            CorFundo = cor,
                            Endereco = consultacliente.endereco + " - " + consultacliente.bairro + " - " + consultacliente.Telefone + "/" + consultacliente.celular

                        });
                    }

                }
                else
                {

                    List<Conexao.clientes> consultac = con.consqlite.Query<Conexao.clientes>("select * from clientes where Id = " + item.idcliente).ToList();
                    foreach (var consultacliente in consultac)
                    {
                        ItemsDaLista.Add(new PedidosConsulta
                        {
                            idpedido = item.idpedidofirebird.ToString(),
                            DadosPedido = transferencia + consultacliente.nome,
                            CorFundo = cor,
                            Endereco = consultacliente.endereco + " - " + consultacliente.bairro + " - " + consultacliente.Telefone + "/" + consultacliente.celular

                        });
                    }

                }
            }
        }
    }
}
