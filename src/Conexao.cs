/*
 * Wraps the app's single local SQLite file. Each instance opens at most one connection on demand,
 * and the shown pages call AbrirConSqLite and then CreateTable before they query through
 * consqlite. Alongside this it keeps a process-wide idle flag, a locked append-only history log
 * next to the database and a text cleaner that strips diacritics and quote marks. The nested
 * classes are sqlite-net mappings: each class is a table of the same name and each public property
 * is a column, so a new property becomes a new column the next time CreateTable runs for that
 * class. Classes without [PrimaryKey] can be inserted and queried but cannot be used with Get or
 * Update.
 */
using SQLite;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SysaVan
{
    /// <summary>
    /// Local SQLite access shared by every screen: the database path, one lazily opened connection
    /// per instance, the history log, text treatment, the idle-timer state and the table classes.
    /// </summary>
    public class Conexao
    {
        /// <summary>
        /// This file sits in the MyDocuments special folder. RegistraHistorico writes historico.txt
        /// into the same directory, and BkpBancoDeDados uploads the file at this same path.
        /// </summary>
        public string bancosqlite = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "siswebsac01.db3");
        /// <summary>
        /// Null until AbrirConSqLite runs, and each member here that uses it calls that method
        /// first.
        /// </summary>
        public SQLiteConnection consqlite;
        public string caminhobancofb;

        // Idle timing is app-wide: Ativa and Desativa are called on different instances.
        // BackgroundService reads it.
        public static bool TempoOciosoAtivo { get; private set; } = true;

        /// <summary>
        /// The lock is static so that every Conexao instance shares it; two pages logging at the
        /// same moment then append whole lines instead of interleaving them.
        /// </summary>
        static readonly object travahistorico = new object();

        /// <summary>
        /// Opened on the first call and kept open, so the many repeated calls cost nothing.
        /// </summary>
        public void AbrirConSqLite()
        {
            // Each page creates its own Conexao, so this check reuses a connection only within one
            // instance. Separate instances open separate connections to the same file.
            if (consqlite == null)
            {
                consqlite = new SQLiteConnection(bancosqlite);
            }
        }

        /// <summary>
        /// Appends a dated line to a text file beside the database. Never throws: callers log
        /// right before saving or killing the process.
        /// </summary>
        public void RegistraHistorico(string texto)
        {
            // Any failure, such as an unwritable folder, is swallowed, so the caller goes on
            // without the log line.
            try
            {
                lock (travahistorico)
                {
                    // Each line is the date as day/month/year with a 24-hour time, then " - ", the
                    // text and the platform newline. AppendAllText creates the file on the first
                    // write.
                    File.AppendAllText(Path.Combine(Path.GetDirectoryName(bancosqlite), "historico.txt"), DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + texto + Environment.NewLine);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes accents and quotes from free text before it is stored, sent or printed.
        /// Null gives "", and a treated text comes back unchanged.
        /// </summary>
        public string TrataCaracterEspecial(string texto)
        {
            if (texto == null)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            // FormD splits an accented letter into its base letter plus a combining mark, so é
            // becomes e plus an acute mark and ç becomes c plus a cedilla mark.
            foreach (char c in texto.Normalize(NormalizationForm.FormD))
            {
                // Combining marks are dropped, and so are straight single and double quotes, the
                // backtick and the spacing acute accent. The spacing acute is a symbol rather than
                // a combining mark, so it needs its own test. Example: "Conceição d'Ávila" becomes
                // "Conceicao dAvila".
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && c != '\'' && c != '"' && c != '`' && c != '´')
                {
                    sb.Append(c);
                }
            }
            // FormC rejoins characters that FormD split but that lost no mark here, so the result
            // is returned in composed form.
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        public void AtivaTempoOcioso()
        {
            // The property is static, so the change is seen through every instance, no matter
            // which instance made the call.
            TempoOciosoAtivo = true;
        }

        public void DesativaTempoOcioso()
        {
            // Nothing counts the calls, so a single AtivaTempoOcioso undoes any number of calls to
            // this method.
            TempoOciosoAtivo = false;
        }

        /// <summary>
        /// Clears the new-orders counter of every config row; called right before the app ends.
        /// </summary>
        public void ZeraValorNovosPedidosSemFechar()
        {
            AbrirConSqLite();
            // Creating the table first lets the update run even where config_sistema did not exist
            // yet; on an empty table the update changes no rows.
            consqlite.CreateTable<config_sistema>();
            // With no where clause, every config row is reset; the 0 is bound as a parameter.
            consqlite.Execute("update config_sistema set NumeroDeNovosPedidosSemFechar = ?", 0);
        }

        /// <summary>
        /// The int id columns are plain numbers, because sqlite-net declares no foreign keys, so
        /// nothing in the database keeps them consistent with other tables.
        /// </summary>
        public class pedido
        {
            /// <summary>
            /// PrimaryKey with AutoIncrement makes Insert fill Id with the new row id, and Get and
            /// Update find the row by it. SQLite's AUTOINCREMENT does not reuse the ids of deleted
            /// rows.
            /// </summary>
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public int idcliente { get; set; }
            public string status { get; set; }
            public int idpedidofirebird { get; set; }
            public double totalvenda { get; set; }
            public double totalpepino { get; set; }
            /// <summary>
            /// A DateTime property left unset is stored as DateTime.MinValue, because that is the
            /// struct's default.
            /// </summary>
            public DateTime data_retorno { get; set; }
            public string nuvematualizada { get; set; }
            public string origem_ao_importar { get; set; }
            public double valorcomissao { get; set; }
            public double totaldinheiro { get; set; }
            public double totalcheque { get; set; }
            public double totalcartao { get; set; }
            public double totaldeposito { get; set; }
            public int idcarga { get; set; }
            public double totalbrinde { get; set; }
            public int idvendedor { get; set; }
            public double totaldevolucao { get; set; }
            public DateTime dataconferido { get; set; }
            public string observacao { get; set; }
            public DateTime datafechamento { get; set; }
            public DateTime data { get; set; }
            public string anosempedido { get; set; }
            public string anosemcobranca { get; set; }
            public string transferido { get; set; }
        }

        /// <summary>
        /// Has its own auto-increment Id; idpedido and the other id columns are plain ints with no
        /// constraint.
        /// </summary>
        public class itenspedido
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public double quantconferida { get; set; }
            public double valorunit { get; set; }
            public double quantvendida { get; set; }
            public int idproduto { get; set; }
            public int idgrade { get; set; }
            public double quantdevolvida { get; set; }
            public double quantbrinde { get; set; }
            public double quantidade { get; set; }
            public int idpedido { get; set; }
            public string novoremarcacao { get; set; }
            public int iditemfirebird { get; set; }
            public string descricaoproduto { get; set; }
            public double quantalterada { get; set; }
            public string codbarrasgrade { get; set; }
            public int prioridadelista { get; set; }
            public DateTime data { get; set; }
        }

        public class clientes
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public string nome { get; set; }
            /// <summary>
            /// This firebird id is a double, unlike the int firebird ids in the other tables, and
            /// the matching column in bkpclientes is a double too.
            /// </summary>
            public double idclientefirebird { get; set; }
            public string endereco { get; set; }
            public string bairro { get; set; }
            public string cidade { get; set; }
            public string numero { get; set; }
            public string Telefone { get; set; }
            public string celular { get; set; }
            public string referencia { get; set; }
            public string uf { get; set; }
            public string cep { get; set; }
            public string cpf { get; set; }
            public string complemento { get; set; }
            public string obs { get; set; }
            public string bloqueadovenda { get; set; }
            public double porcent_comissao { get; set; }
            public string ReferenciaComercial { get; set; }
            public string TelefoneReferenciaComercial { get; set; }
            public string HistUltimoPedido01 { get; set; }
            public string HistUltimoPedido02 { get; set; }
            public string LatitudeEnd { get; set; }
            public string LongitudeEnd { get; set; }
            public string ClienteOutraPraca { get; set; }
        }

        /// <summary>
        /// Keyed by an auto-increment Id, so products can be read by Get and changed by Update.
        /// </summary>
        public class produto
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public string descricao { get; set; }
            public double preco { get; set; }
            public int idprodutofirebird { get; set; }
            public string unidade { get; set; }
            public string refproduto { get; set; }
        }

        /// <summary>
        /// Same key scheme as produto; idprodutofirebird is an ordinary int column.
        /// </summary>
        public class gradeproduto
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public string codbarras { get; set; }
            public string tamanhoprod { get; set; }
            public int idgradefirebird { get; set; }
            public int idprodutofirebird { get; set; }
            public int idcor { get; set; }
        }

        /// <summary>
        /// Has no [PrimaryKey], so rows can be inserted and queried, but Get and Update throw for
        /// this type; changes have to go through SQL or a delete followed by an insert.
        /// </summary>
        public class cores
        {
            public int idcorfirebird { get; set; }
            public string nomecor { get; set; }
        }

        /// <summary>
        /// Also has no [PrimaryKey], so the same Get and Update limits as cores apply.
        /// </summary>
        public class praca
        {
            public string nome { get; set; }
            public double porcentagem_comissao01 { get; set; }
            public double porcentagem_comissao02 { get; set; }
            public double porcentagem_comissao03 { get; set; }
            public double valor_comissao01 { get; set; }
            public double valor_comissao02 { get; set; }
            public double valor_comissao03 { get; set; }
            public int idpracafirebird { get; set; }
            public DateTime data { get; set; }
            public int idvendedor { get; set; }
            public string status { get; set; }
            public double porcentagempreco { get; set; }
            public string observacao { get; set; }
            public string msgimp01 { get; set; }
            public string msgimp02 { get; set; }
            public string msgimp03 { get; set; }
        }

        /// <summary>
        /// Keyed by Id; Id_firebird and Id_vendedor are separate plain columns.
        /// </summary>
        public class carga
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public int Id_firebird { get; set; }
            public int Id_vendedor { get; set; }
            public string Status { get; set; }
        }

        /// <summary>
        /// Keyed by Id; id_carga_firebird is a plain column, not a link the database checks.
        /// </summary>
        public class itens_carga
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public double valor_unit { get; set; }
            public int Id_firebird { get; set; }
            public int Id_produto { get; set; }
            public double quant_na_Carga { get; set; }
            public int Id_grade { get; set; }
            public int id_carga_firebird { get; set; }
            public double quant_nao_reg_ped { get; set; }
        }

        /// <summary>
        /// The string columns here are free text to SQLite; nothing restricts their values.
        /// </summary>
        public class kit_personalizados
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public int Id_kit_firebird { get; set; }
            public double quant_kit_na_carga { get; set; }
            public int Id_cliente { get; set; }
            public int Id_carga { get; set; }
            public string identificacao_kit { get; set; }
            public string vincular_cliente { get; set; }
            public string utilizacao_unica { get; set; }
            public string utilizado { get; set; }
        }

        /// <summary>
        /// Has two plain kit columns, Id_kit and Id_kit_firebird, beside its own auto-increment Id.
        /// </summary>
        public class itens_kit_personalizado
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public int Id_produto { get; set; }
            public double quant_por_kit { get; set; }
            public int Id_grade { get; set; }
            public int Id_item_firebird { get; set; }
            public int Id_kit_firebird { get; set; }
            public double valor_unit { get; set; }
            public string codbarras { get; set; }
            public string descricaoproduto { get; set; }
            public int Id_kit { get; set; }
        }

        /// <summary>
        /// Keyless, so a repeated insert stores a duplicate row instead of replacing the existing
        /// one.
        /// </summary>
        public class HistKitUtilizados
        {
            public int IdKit { get; set; }
            public int quantidade { get; set; }
            public int IdPedido { get; set; }
        }

        /// <summary>
        /// Keyed by Id; valor and valor_quitado are separate doubles, and nothing here keeps one
        /// within the other.
        /// </summary>
        public class contas_receber
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public double valor { get; set; }
            public double valor_quitado { get; set; }
            public string recebido { get; set; }
            public int id_cliente_firebird { get; set; }
            public int id_recebimento_firebird { get; set; }
            public string tipoconta { get; set; }
            public int id_recebimento_mult { get; set; }
            public string selecionado { get; set; }
            public int numero_origem { get; set; }
            public string pepinoultimacobranca { get; set; }
            public DateTime data_recebido { get; set; }
        }

        /// <summary>
        /// Keyed by Id; idrecebimentomult is a separate plain column next to that key.
        /// </summary>
        public class recebimentomult
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public int idrecebimentomult { get; set; }
            public double valordinheiro { get; set; }
            public double valorcheque { get; set; }
            public double valorcartao { get; set; }
            public double valordeposito { get; set; }
            public int idcliente { get; set; }
            public string status { get; set; }
            public string nuvematualizada { get; set; }
            public double valorvale { get; set; }
            public DateTime data_recebido { get; set; }
            public int idpedidoquitadojunto { get; set; }
        }

        /// <summary>
        /// Has the same columns as cheque, cartaobancario and depositobancario, plus numerodestino
        /// and destino.
        /// </summary>
        public class dinheiro
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public double valor { get; set; }
            public int numeroorigem { get; set; }
            public string origem { get; set; }
            public int numerodestino { get; set; }
            public string destino { get; set; }
            public DateTime dataregistro { get; set; }
        }

        /// <summary>
        /// cheque, cartaobancario and depositobancario share one column set, and a change to one
        /// class is not carried over to the others.
        /// </summary>
        public class cheque
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public double valor { get; set; }
            public int numeroorigem { get; set; }
            public string origem { get; set; }
            public DateTime dataregistro { get; set; }
        }

        public class cartaobancario
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public double valor { get; set; }
            public int numeroorigem { get; set; }
            public string origem { get; set; }
            public DateTime dataregistro { get; set; }
        }

        public class depositobancario
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public double valor { get; set; }
            public int numeroorigem { get; set; }
            public string origem { get; set; }
            public DateTime dataregistro { get; set; }
        }

        /// <summary>
        /// The shown code reads the settings by looping over all rows and updates every row it
        /// finds, so it keeps working with several rows; BkpBancoDeDados takes its FTP values from
        /// the last row.
        /// </summary>
        public class config_sistema
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public string DominioNuvem { get; set; }
            public int id_vendedor { get; set; }
            public string TamanhoLayout { get; set; }
            public string TipoReciboImpressora { get; set; }
            /// <summary>
            /// Set to "SIM" by the end-of-trip backup and to "NAO" by PreparaParaTesteCliente.
            /// </summary>
            public string ViagemFinalizada { get; set; }
            public string OrdemListaPedidosCobranca { get; set; }
            public string nomevendedor { get; set; }
            public DateTime DataUltimoRetorno { get; set; }
            public string TipoImprimir { get; set; }
            public string SincronizaAutomatico { get; set; }
            public string AbreTelaQuantNoBipe { get; set; }
            public string caminhobancoexterno { get; set; }
            public string TipoCodBarrasUsado { get; set; }
            public string DescontarDespesaTotalResumo { get; set; }
            /// <summary>
            /// The default row in PreparaParaTesteCliente inserts -1 here.
            /// </summary>
            public double TempoVerificarSincronizacao { get; set; }
            public string UtilizarKitPersonalizadoOuVazio { get; set; }
            public string OrdemItensNoPedido { get; set; }
            public string SalvarLocalizacaoCliente { get; set; }
            public DateTime DataUltimaVerificacaoNuvem { get; set; }
            public string CodigoProprioPosicaoInicio { get; set; }
            public string CodigoProprioQuantCopiar { get; set; }
            public string VendedorAtualizado { get; set; }
            public string NomeImpressoraSelecionada { get; set; }
            public string CpfObrigatorio { get; set; }
            public string AceitaItemKitComZero { get; set; }
            /// <summary>
            /// Reset to 0 by ZeraValorNovosPedidosSemFechar and by PreparaParaTesteCliente.
            /// </summary>
            public int NumeroDeNovosPedidosSemFechar { get; set; }
            public string PermissaoEditarPedido { get; set; }
            public string usuario { get; set; }
            public string senha { get; set; }
            /// <summary>
            /// BkpBancoDeDados reads this together with LoginFTP, SenhaFTP and id_vendedor to make
            /// the upload, and id_vendedor becomes the remote file name's prefix.
            /// </summary>
            public string CaminhoFTP { get; set; }
            public string LoginFTP { get; set; }
            public string SenhaFTP { get; set; }
            public string PermissaoGerarPedidoNovo { get; set; }
            public int IdBkpSeg { get; set; }
            public DateTime Data_Sinc_NovoDia { get; set; }
            public string PermissaoRemarcarProduto { get; set; }
            public int Dias_Para_Retorno { get; set; }
            public string Usa_QuantTotalCargaNova { get; set; }
            public DateTime DataUltimaConfirmacaoEnvio { get; set; }
            public string ChavePixAleatoria { get; set; }
            public DateTime DataFimViagem { get; set; }
            public double porcent_comissao_vendedor { get; set; }
            public string PermissaoTransferirPedido { get; set; }
            /// <summary>
            /// BkpBancoDeDados sets this to DateTime.Now only after an upload succeeds.
            /// </summary>
            public DateTime DataUltimoBkp { get; set; }
            public string Proissoria_Credor { get; set; }
            public string Proissoria_CPF { get; set; }
            public string ResumoBlocoValoresVisivel { get; set; }
        }

        /// <summary>
        /// Keyless, like the other classes without an Id property.
        /// </summary>
        public class config_comissao
        {
            public string NomeEmpresa { get; set; }
            public double ValorComissao01 { get; set; }
            public double ValorComissao02 { get; set; }
            public double ValorComissao03 { get; set; }
            public double porcentagem01 { get; set; }
            public double porcentagem02 { get; set; }
            public double porcentagem03 { get; set; }
            public string ObservacaoPadraoSac { get; set; }
            public string Tipo { get; set; }
            public int IdTipo { get; set; }
        }

        /// <summary>
        /// Keyed by Id, so a row can be read with Get and changed with Update.
        /// </summary>
        public class controle
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public int Valor { get; set; }
            public string Campo { get; set; }
        }

        /// <summary>
        /// Keyed by Id; tipo, idpedido and idrecebmult are plain columns.
        /// </summary>
        public class pedidosnaoatualizadosnuvem
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public string tipo { get; set; }
            public int idpedido { get; set; }
            public int idrecebmult { get; set; }
        }

        /// <summary>
        /// Keyless, so Get and Update are not available for this type.
        /// </summary>
        public class statuspedidosnuvem
        {
            public int idpedido { get; set; }
            public int idsqlitecliente { get; set; }
            public int idrecebmult { get; set; }
            public string status { get; set; }
        }

        /// <summary>
        /// idclientesqlite is stored as text, so comparing it with an int column takes a
        /// conversion.
        /// </summary>
        public class clientesalterados
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public string idclientesqlite { get; set; }
            public string atualizadonuvem { get; set; }
        }

        /// <summary>
        /// A keyless single-column table.
        /// </summary>
        public class pedidonovoautomatico
        {
            public int idcliente { get; set; }
        }

        /// <summary>
        /// Keyed by Id; iditemnopedido and idpedido are plain int columns.
        /// </summary>
        public class itenslancadosleitorcodbarras
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public int iditemnopedido { get; set; }
            public string descricao { get; set; }
            public int idpedido { get; set; }
        }

        /// <summary>
        /// Keyed by Id; dataregistro is MinValue unless the caller sets it.
        /// </summary>
        public class DespesasViagem
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public string descricao { get; set; }
            public double valor { get; set; }
            public DateTime dataregistro { get; set; }
        }

        /// <summary>
        /// Keyed by Id; holds one double for each of the four payment amounts.
        /// </summary>
        public class Detalhepgtovendedor
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }
            public double Dinheiro { get; set; }
            public double Cheque { get; set; }
            public double Cartao { get; set; }
            public double Deposito { get; set; }
        }

        // Backup copies made before an import (ImportarNuvem.SalvaDadosImportantes).
        public class bkppedido
        {
            /// <summary>
            /// Has the same columns as pedido except Id, plus databkp; with no [PrimaryKey], the
            /// table accepts duplicate rows.
            /// </summary>
            public int idpedidofirebird { get; set; }
            public int idcarga { get; set; }
            public int idcliente { get; set; }
            public DateTime data { get; set; }
            public int idvendedor { get; set; }
            public string status { get; set; }
            public string anosempedido { get; set; }
            public string anosemcobranca { get; set; }
            public DateTime datafechamento { get; set; }
            public DateTime dataconferido { get; set; }
            public double totaldinheiro { get; set; }
            public double totalcheque { get; set; }
            public double totalcartao { get; set; }
            public double valorcomissao { get; set; }
            public double totalvenda { get; set; }
            public double totaldevolucao { get; set; }
            public double totalpepino { get; set; }
            public string observacao { get; set; }
            public double totalbrinde { get; set; }
            public double totaldeposito { get; set; }
            public string origem_ao_importar { get; set; }
            public DateTime data_retorno { get; set; }
            public string nuvematualizada { get; set; }
            public string transferido { get; set; }
            /// <summary>
            /// Each of the five backup classes has this databkp column.
            /// </summary>
            public DateTime databkp { get; set; }
        }

        /// <summary>
        /// Mirrors itenspedido without Id, plus databkp.
        /// </summary>
        public class bkpitenspedido
        {
            public int idproduto { get; set; }
            public int idpedido { get; set; }
            public double quantidade { get; set; }
            public int idgrade { get; set; }
            public double valorunit { get; set; }
            public DateTime data { get; set; }
            public double quantdevolvida { get; set; }
            public double quantconferida { get; set; }
            public double quantvendida { get; set; }
            public double quantalterada { get; set; }
            public string novoremarcacao { get; set; }
            public double quantbrinde { get; set; }
            public int iditemfirebird { get; set; }
            public int prioridadelista { get; set; }
            public string codbarrasgrade { get; set; }
            public string descricaoproduto { get; set; }
            public DateTime databkp { get; set; }
        }

        /// <summary>
        /// Mirrors clientes without Id, LatitudeEnd, LongitudeEnd and ClienteOutraPraca, plus
        /// databkp.
        /// </summary>
        public class bkpclientes
        {
            public string nome { get; set; }
            public string endereco { get; set; }
            public string numero { get; set; }
            public string complemento { get; set; }
            public string bairro { get; set; }
            public string cidade { get; set; }
            public string uf { get; set; }
            public string cep { get; set; }
            public string referencia { get; set; }
            public string cpf { get; set; }
            public string obs { get; set; }
            public double idclientefirebird { get; set; }
            public double porcent_comissao { get; set; }
            public string bloqueadovenda { get; set; }
            public string Telefone { get; set; }
            public string celular { get; set; }
            public string HistUltimoPedido01 { get; set; }
            public string HistUltimoPedido02 { get; set; }
            public string ReferenciaComercial { get; set; }
            public string TelefoneReferenciaComercial { get; set; }
            public DateTime databkp { get; set; }
        }

        /// <summary>
        /// Mirrors contas_receber without Id, plus databkp.
        /// </summary>
        public class bkpcontas_receber
        {
            public int id_recebimento_firebird { get; set; }
            public double valor { get; set; }
            public int id_cliente_firebird { get; set; }
            public DateTime data_recebido { get; set; }
            public double valor_quitado { get; set; }
            public int numero_origem { get; set; }
            public string recebido { get; set; }
            public string selecionado { get; set; }
            public int id_recebimento_mult { get; set; }
            public string tipoconta { get; set; }
            public string pepinoultimacobranca { get; set; }
            public DateTime databkp { get; set; }
        }

        /// <summary>
        /// Mirrors recebimentomult without Id and nuvematualizada, plus databkp.
        /// </summary>
        public class bkprecebimentomult
        {
            public int idrecebimentomult { get; set; }
            public int idcliente { get; set; }
            public string status { get; set; }
            public DateTime data_recebido { get; set; }
            public double valordinheiro { get; set; }
            public double valorcheque { get; set; }
            public double valorcartao { get; set; }
            public double valordeposito { get; set; }
            public double valorvale { get; set; }
            public int idpedidoquitadojunto { get; set; }
            public DateTime databkp { get; set; }
        }
    }
}
