/*
 * Lists the custom kits stored in SQLite, synchronously in the constructor. Each kit is labelled
 * either with its linked client's name or with its own identification. Single-use kits that are
 * already used are left out. Kits whose quantity in the load is zero or less are marked orange,
 * while the rest alternate two colors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;

namespace SysaVan.ViewModel
{
    public class KitPesonalizadoConsultaViewModel
    {

        private ObservableCollection<KitPesonalizadoConsulta> itemsdalista; //apelidando o listview
        public ObservableCollection<KitPesonalizadoConsulta> ItemsDaLista { get => itemsdalista; set => itemsdalista = value; } // pegando os dados do listview
        Conexao con = new Conexao();
        /// <summary>
        /// This label is kept as a field across loop passes. A linked kit with no matching client
        /// therefore keeps the label of the previous kit, or null for the first kit.
        /// </summary>
        string identificacaousar;
        public KitPesonalizadoConsultaViewModel()
        {
            ItemsDaLista = new ObservableCollection<KitPesonalizadoConsulta>();
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.kit_personalizados>();
            List<Conexao.kit_personalizados> kit_personalizado = new List<Conexao.kit_personalizados>();
            kit_personalizado = con.consqlite.Query<Conexao.kit_personalizados>("select * from kit_personalizados order by id, identificacao_kit").ToList();
            string CorAtual = "#GhostWhite";

            foreach (Conexao.kit_personalizados regkitpersonalizado in kit_personalizado)
            {

                // Only the exact text "SIM" links a kit to a client. Any other value uses
                // identificacao_kit as the label.
                if (regkitpersonalizado.vincular_cliente == "SIM")
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.clientes>();
                    foreach (Conexao.clientes reg_cliente in con.consqlite.Query<Conexao.clientes>("select idclientefirebird, nome from clientes where idclientefirebird = ?", regkitpersonalizado.Id_cliente))
                    {
                        identificacaousar = reg_cliente.nome;
                    }
                }
                else
                {
                    identificacaousar = regkitpersonalizado.identificacao_kit;
                }

                // Both comparisons are evaluated, because & does not short-circuit. A kit that is
                // single-use and already used adds no row.
                if (regkitpersonalizado.utilizacao_unica == "SIM" & regkitpersonalizado.utilizado == "SIM")
                {

                }
                else
                {
                    // Orange rows do not advance CorAtual. Quantities 2, 0 and 3 give "#E2ECF8",
                    // "Orange" and "#GhostWhite".
                    if (regkitpersonalizado.quant_kit_na_carga <= 0)
                    {
                        ItemsDaLista.Add(new KitPesonalizadoConsulta() { Idkit = regkitpersonalizado.Id.ToString(), Identificacaokit = identificacaousar, CorFundo = "Orange" });
                    }
                    else
                    {

                        if (CorAtual == "#E2ECF8")
                        {
                            CorAtual = "#GhostWhite";
                        }
                        else
                        {
                            CorAtual = "#E2ECF8";
                        }
                        ItemsDaLista.Add(new KitPesonalizadoConsulta() { Idkit = regkitpersonalizado.Id.ToString(), Identificacaokit = identificacaousar, CorFundo = CorAtual });
                    }
                }

            }

        }
    }
}
