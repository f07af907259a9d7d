/*
 * Loads SAC_PRACA records whose NOME contains the search text from an external Firebird database
 * and shows them with alternating background colours. The Firebird connection string is built from
 * config_sistema in the local SQLite database, falls back to a fixed default, and is stored on the
 * Conexao instance. The query runs once, in the constructor, inside a transaction that is
 * committed and closed after all rows are read.
 */
using FirebirdSql.Data.FirebirdClient;
using SysaVan.Models;
using SQLite;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;

using Xamarin.Forms;

namespace SysaVan.ViewModel
{
    public class PracasConsultaViewModel
    {
        public ObservableCollection<PracasConsulta> ItemsDaLista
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
        Conexao con = new Conexao();
        private ObservableCollection<PracasConsulta> itemsdalista;

        public PracasConsultaViewModel(string textopesquisa)
        {
            ItemsDaLista = new ObservableCollection<PracasConsulta>();
            con.AbrirConSqLite();
            con.consqlite.CreateTable< Conexao.config_sistema>();
            List<Conexao.config_sistema> ls = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema").ToList();
            // Default connection string, used as is when config_sistema has no rows.
            con.caminhobancofb = "database=192.168.0.107:C:\\Valleza\\Bancos\\BANCO.FDB; user=SYSDBA; password=YOUR_DB_PASSWORD; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";

            // With several config rows the last one decides. A stored path longer than three
            // characters replaces the default; otherwise the default is kept. caminhobancoexterno
            // must be non-null because its Length is read.
            foreach (var l in ls)
            {
                if (l.caminhobancoexterno.Length > 3)
                {
                    con.caminhobancofb = "database =" + l.caminhobancoexterno + "; user=SYSDBA; password=YOUR_DB_PASSWORD; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";
                }
                else
                {
                    con.caminhobancofb = "database=192.168.0.107:C:\\Valleza\\Bancos\\BANCO.FDB; user=SYSDBA; password=YOUR_DB_PASSWORD; Charset = ISO8859_1; Connection lifetime=15; Pooling=false";

                }
            }

            // CONTAINING is Firebird's case-insensitive substring match. The text is bound as a
            // parameter, and an empty text matches every named row.
            string pesqpracas = "select ID_PRACA, NOME from SAC_PRACA where NOME containing @texto order by NOME";
            FbConnection conn = new FbConnection(con.caminhobancofb);

            conn.Open();
            FbTransaction t = conn.BeginTransaction();
            FbCommand cmd2 = new FbCommand(pesqpracas, conn, t);
            cmd2.Parameters.AddWithValue("@texto", textopesquisa);
            FbDataReader fb2 = cmd2.ExecuteReader();
            // The first row gets "#E2ECF8", the second "#GhostWhite", and the pattern repeats.
            string cor = "#GhostWhite";
            if (fb2.HasRows)
            {
                while(fb2.Read())
                {
                    if (cor == "#E2ECF8")
                    {
                        cor = "#GhostWhite";
                    }
                    else
                    {
                        cor = "#E2ECF8";
                    }
                    ItemsDaLista.Add(new PracasConsulta
                    {
                        IdPraca = fb2[0].ToString(),
                        NomePraca = fb2[1].ToString(),
                        CorFundo = cor
                    });
                }
            }
            // Reader, command, transaction and connection are released in reverse order of
            // creation once reading ends. Pooling=false in the string means Close ends the
            // physical connection.
            fb2.Close();
            fb2.Dispose();
            cmd2.Dispose();
            t.Commit();
            t.Dispose();
            conn.Close();
            conn.Dispose();


        }
    }
}
