/*
 * Loads the application settings row from the local SQLite table config_sistema into this page's
 * entries, labels and radio buttons, and writes the edited values back when btsalvar runs. The
 * constructor records in CadastroVazio whether a row was found and in codconfig its Id. btsalvar
 * reads those two fields to choose between inserting a new row and updating the loaded one. Choice
 * settings are stored as fixed strings such as "NOME", "80G", "SIM" or "tablet", and each string
 * is mapped to one radio button in both the constructor and btsalvar, so a new value must be added
 * in both places. The page closes only after a successful write.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadConfig : ContentPage
    {
        /// <summary>
        /// "SIM" until the constructor finds a row, then "NAO"; btsalvar inserts when it is "SIM"
        /// and updates otherwise.
        /// </summary>
        string CadastroVazio;
        /// <summary>
        /// Id of the loaded row as text, or "0" when the table is empty; the update branch passes
        /// it to Get as the primary key.
        /// </summary>
        string codconfig;
        /// <summary>
        /// Connection helper shared by the constructor and btsalvar; AbrirConSqLite is called
        /// before each use of consqlite.
        /// </summary>
        Conexao con = new Conexao();
        /// <summary>
        /// Free-text settings. Most map one-to-one to a string column; the vendor code, the sync
        /// interval and the return date are converted on save.
        /// </summary>
        private Entry EditUsuario, EditSenha, EditCodVendedor, Editcaminhoconexao, EditDominioNuvem, EditCaminhoFTP, EditLoginFTP, EditSenhaFTP,
            EditViagemFinalizada, EditTempoVerificarSincronizacao, EditCodBarrasProprio, EditCodBarrasProprioInicio, EditCodBarrasProprioQuantCopiar,
            EditAbreTelaQuantBipe, EditVendedorAtualizado, EditOrdemItensNoPedido, EditAceitaItemKitComZero, EditObrigatorioCpfCliente,
            EditSalvalocalizacaoCliente, EditDataRetorno;
        /// <summary>
        /// Display-only dates; btsalvar never reads them back.
        /// </summary>
        private Label LabelDataBkp, LabelDataVerificacaoNuvem, LabelDataUltimoRetorno;
        /// <summary>
        /// Each group of buttons stands for one string column and is translated to and from its
        /// fixed values.
        /// </summary>
        private RadioButton RadiButonOrdemNome, RadiButonOrdemData, RadiButonOrdemID, RadiButon59mm, RadiButon80mm, RadiButon80Gmm, RadiButon80GVDTmm,
            RadiButonDireto, RadiButonCompartilhar, RadiButonSimUtilizarKitPersonal, RadiButonNaoUtilizarKitPersonal, RadiButonTipoLayoutCelular,
            RadiButonTipoLayoutTablet, RadiButonSimDescontarDespesa, RadiButonNaoDescontarDespesa, RadiButonSimSincronizar, RadiButonNaoSincronizar;
        
        public CadConfig()
        {
             // RadioButton was an experimental control behind this flag, and the flag has to be
             // set before InitializeComponent creates the page's radio buttons.
             Device.SetFlags(new string[] { "RadioButton_Experimental" });

            InitializeComponent();

            // These defaults describe an empty table; the loop below overwrites them when a row
            // exists.
            codconfig = "0";
            CadastroVazio = "SIM";
            con.AbrirConSqLite();
            // CreateTable creates the table when it is missing, so the query below works on a
            // first run with an empty database.
            con.consqlite.CreateTable<Conexao.config_sistema>();

            var tipogasto = con.consqlite.Query<Conexao.config_sistema>("select * from config_sistema");

            var listatipogasto = tipogasto.ToList();

            // Runs once per row. With several rows, the last row's values and Id are the ones left
            // on screen and in codconfig. With no rows, the controls keep their XAML defaults and
            // a save inserts.
            foreach (var item in listatipogasto)
            {              
                CadastroVazio = "NAO";
                codconfig = item.Id.ToString();


                EditUsuario.Text = item.usuario;
                EditSenha.Text = item.senha;
                // Numeric columns are shown as text; btsalvar turns them back into numbers with
                // Convert.ToInt32.
                EditCodVendedor.Text = item.id_vendedor.ToString();
                Editcaminhoconexao.Text = item.caminhobancoexterno;
                EditDominioNuvem.Text = item.DominioNuvem;
                EditCaminhoFTP.Text = item.CaminhoFTP;
                EditLoginFTP.Text = item.LoginFTP;
                EditSenhaFTP.Text = item.SenhaFTP;
                EditTempoVerificarSincronizacao.Text = item.TempoVerificarSincronizacao.ToString();
                EditCodBarrasProprio.Text = item.TipoCodBarrasUsado;
                EditCodBarrasProprioInicio.Text = item.CodigoProprioPosicaoInicio;
                EditCodBarrasProprioQuantCopiar.Text = item.CodigoProprioQuantCopiar;
                EditAbreTelaQuantBipe.Text = item.AbreTelaQuantNoBipe;
                EditVendedorAtualizado.Text = item.VendedorAtualizado;
                EditOrdemItensNoPedido.Text = item.OrdemItensNoPedido;
                EditAceitaItemKitComZero.Text = item.AceitaItemKitComZero;
                EditObrigatorioCpfCliente.Text = item.CpfObrigatorio;
                EditSalvalocalizacaoCliente.Text = item.SalvarLocalizacaoCliente;
                // The date is shown using the current culture's format, and btsalvar parses it
                // with Convert.ToDateTime, so the text round-trips when the culture is unchanged.
                EditDataRetorno.Text = item.DataUltimoRetorno.ToString();


                // Each comparison is exact and case-sensitive. A stored value matching none of the
                // strings, such as null or "nome", leaves the whole group unchecked.
                if (item.OrdemListaPedidosCobranca == "NOME")
                {
                    RadiButonOrdemNome.IsChecked = true;
                }
                if (item.OrdemListaPedidosCobranca == "DATA")
                {
                    RadiButonOrdemData.IsChecked = true;
                }
                if (item.OrdemListaPedidosCobranca == "ID")
                {
                    RadiButonOrdemID.IsChecked = true;
                }
                if (item.TipoReciboImpressora == "59")
                {
                    RadiButon59mm.IsChecked = true;
                }
                if (item.TipoReciboImpressora == "80")
                {
                    RadiButon80mm.IsChecked = true;
                }
                if (item.TipoReciboImpressora == "80G")
                {
                    RadiButon80Gmm.IsChecked = true;
                }
                if (item.TipoReciboImpressora == "80GVDT")
                {
                    RadiButon80GVDTmm.IsChecked = true;
                }
                if (item.TipoImprimir == "DIRETO")
                {
                    RadiButonDireto.IsChecked = true;
                }
                if (item.TipoImprimir == "COMPARTILHAR")
                {
                    RadiButonCompartilhar.IsChecked = true;
                }
                // If producing the text throws, the label shows "VAZIO" and the rest of the
                // constructor still runs.
                try
                {
                    LabelDataBkp.Text = item.DataUltimoBkp.ToString();
                }
                catch
                {
                    LabelDataBkp.Text = "VAZIO";
                }
                try
                {
                    LabelDataVerificacaoNuvem.Text = item.DataUltimaVerificacaoNuvem.ToString();
                }
                catch
                {
                    LabelDataVerificacaoNuvem.Text = "VAZIO";
                }
                try
                {
                    LabelDataUltimoRetorno.Text = item.DataUltimoRetorno.ToString();
                }
                catch
                {
                    LabelDataUltimoRetorno.Text = "VAZIO";
                }

                // btsalvar refuses to save unless exactly one of these two buttons is checked, so
                // a stored value other than "SIM" or "NAO" makes the user choose.
                if (item.UtilizarKitPersonalizadoOuVazio == "SIM")
                {
                    RadiButonSimUtilizarKitPersonal.IsChecked = true;
                }
                if (item.UtilizarKitPersonalizadoOuVazio == "NAO")
                {
                    RadiButonNaoUtilizarKitPersonal.IsChecked = true;
                }
                try
                {
                    EditViagemFinalizada.Text = item.ViagemFinalizada;
                }
                catch
                {
                    EditViagemFinalizada.Text = "NAO";
                }

                // Unlike the other groups, this one has a fallback: any value other than exactly
                // "tablet" checks the phone layout, so this group is never left empty.
                if (item.TamanhoLayout == "tablet")
                {
                    RadiButonTipoLayoutTablet.IsChecked = true;
                }
                else
                {
                    RadiButonTipoLayoutCelular.IsChecked = true;
                }

                
                if (item.DescontarDespesaTotalResumo == "SIM")
                {
                    RadiButonSimDescontarDespesa.IsChecked = true;
                }
                if (item.DescontarDespesaTotalResumo == "NAO")
                {
                    RadiButonNaoDescontarDespesa.IsChecked = true;
                }

                if (item.SincronizaAutomatico == "SIM")
                {
                    RadiButonSimSincronizar.IsChecked = true;
                }
                if (item.SincronizaAutomatico == "NAO")
                {
                    RadiButonNaoSincronizar.IsChecked = true;
                }


            }           
        }

        /// <summary>
        /// Save handler. It checks the kit choice, writes through Insert or Update depending on
        /// CadastroVazio, then pops the page. It is async void because it is an event handler.
        /// </summary>
        private async void btsalvar(object sender, EventArgs args)
        {

            // Equal states mean both buttons are unchecked or both are checked. Either way an
            // alert is shown and nothing is written. This is the only group checked before saving;
            // the others may be saved with nothing selected.
            if (RadiButonSimUtilizarKitPersonal.IsChecked == RadiButonNaoUtilizarKitPersonal.IsChecked)
            {
                
                await DisplayAlert("Atenção!", "Obrigatório Selecionar Forma de agir no Kit Personalizado", "OK");
            }
            else
            {
                try
                {
                if (CadastroVazio == "SIM")
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.config_sistema>();

                    // The initializer is evaluated in full before Insert, so a FormatException
                    // from Convert leaves the table untouched. Convert.ToInt32 turns null text
                    // into 0, turns "12" into 12, and throws on "12a".
                    var meuspedidos = new Conexao.config_sistema
                    {


                        usuario = EditUsuario.Text,
                        senha = EditSenha.Text,
                        id_vendedor = Convert.ToInt32(EditCodVendedor.Text),
                        caminhobancoexterno = Editcaminhoconexao.Text,
                        DominioNuvem = EditDominioNuvem.Text,
                        CaminhoFTP = EditCaminhoFTP.Text,
                        LoginFTP = EditLoginFTP.Text,
                        SenhaFTP = EditSenhaFTP.Text,

                        ViagemFinalizada = EditViagemFinalizada.Text,
                        TempoVerificarSincronizacao = Convert.ToInt32(EditTempoVerificarSincronizacao.Text),
                        TipoCodBarrasUsado=EditCodBarrasProprio.Text,
                        CodigoProprioPosicaoInicio=EditCodBarrasProprioInicio.Text,
                        CodigoProprioQuantCopiar=EditCodBarrasProprioQuantCopiar.Text,
                        AbreTelaQuantNoBipe=EditAbreTelaQuantBipe.Text,
                        VendedorAtualizado= EditVendedorAtualizado.Text,
                        OrdemItensNoPedido=EditOrdemItensNoPedido.Text,
                        AceitaItemKitComZero=EditAceitaItemKitComZero.Text,
                        CpfObrigatorio=EditObrigatorioCpfCliente.Text,
                        SalvarLocalizacaoCliente=EditSalvalocalizacaoCliente.Text,
                        DataUltimoRetorno= Convert.ToDateTime(EditDataRetorno.Text)

                    };
                    // Later checks win when several buttons are checked. When none are checked,
                    // the property keeps its default, null on a new record. For example, checking
                    // only Nome stores "NOME".
                    if (RadiButonOrdemNome.IsChecked == true) { meuspedidos.OrdemListaPedidosCobranca = "NOME"; }
                    if (RadiButonOrdemData.IsChecked == true) { meuspedidos.OrdemListaPedidosCobranca = "DATA"; }
                    if (RadiButonOrdemID.IsChecked == true) { meuspedidos.OrdemListaPedidosCobranca = "ID"; }

                    if (RadiButon59mm.IsChecked == true) { meuspedidos.TipoReciboImpressora = "59"; }
                    if (RadiButon80mm.IsChecked == true) { meuspedidos.TipoReciboImpressora = "80"; }
                    if (RadiButon80Gmm.IsChecked == true) { meuspedidos.TipoReciboImpressora = "80G"; }
                    if (RadiButon80GVDTmm.IsChecked == true) { meuspedidos.TipoReciboImpressora = "80GVDT"; }

                    if (RadiButonDireto.IsChecked == true) { meuspedidos.TipoImprimir = "DIRETO"; }
                    if (RadiButonCompartilhar.IsChecked == true) { meuspedidos.TipoImprimir = "COMPARTILHAR"; }

                    if (RadiButonSimUtilizarKitPersonal.IsChecked == true) { meuspedidos.UtilizarKitPersonalizadoOuVazio = "SIM"; }
                    if (RadiButonNaoUtilizarKitPersonal.IsChecked == true) { meuspedidos.UtilizarKitPersonalizadoOuVazio = "NAO"; }

                    // The layout is always written, and it is "celular" whenever tablet is not
                    // checked, matching the constructor's fallback.
                    if (RadiButonTipoLayoutTablet.IsChecked == true) { meuspedidos.TamanhoLayout = "tablet"; }
                    else { meuspedidos.TamanhoLayout = "celular"; }

                    if (RadiButonSimDescontarDespesa.IsChecked == true) { meuspedidos.DescontarDespesaTotalResumo = "SIM"; }
                    if (RadiButonNaoDescontarDespesa.IsChecked == true) { meuspedidos.DescontarDespesaTotalResumo = "NAO"; }

                    if (RadiButonSimSincronizar.IsChecked == true) { meuspedidos.SincronizaAutomatico= "SIM"; }
                    if (RadiButonNaoSincronizar.IsChecked == true) { meuspedidos.SincronizaAutomatico = "NAO"; }


                    // CadastroVazio stays "SIM" after the insert, but the page closes right after,
                    // so the handler is not run again on this instance.
                    con.consqlite.Insert(meuspedidos);

                }
                else
                {
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<Conexao.config_sistema>();
                    // Loads the stored row so that columns not edited on this page keep their
                    // values when Update writes the whole object back.
                    var meuspedidos = con.consqlite.Get<Conexao.config_sistema>(codconfig);


                    meuspedidos.usuario = EditUsuario.Text;
                    meuspedidos.senha = EditSenha.Text;
                    // Properties are set on the loaded object one at a time. If a conversion
                    // throws partway through, the object in memory is partly changed, but Update
                    // is never reached, so the stored row is unchanged.
                    meuspedidos.id_vendedor = Convert.ToInt32(EditCodVendedor.Text);

                    meuspedidos.caminhobancoexterno = Editcaminhoconexao.Text;
                    meuspedidos.DominioNuvem = EditDominioNuvem.Text;
                    meuspedidos.ViagemFinalizada=EditViagemFinalizada.Text;
                    meuspedidos.CaminhoFTP = EditCaminhoFTP.Text;
                    meuspedidos.LoginFTP = EditLoginFTP.Text;
                    meuspedidos.SenhaFTP = EditSenhaFTP.Text;

                    meuspedidos.TempoVerificarSincronizacao = Convert.ToInt32(EditTempoVerificarSincronizacao.Text);
                    meuspedidos.TipoCodBarrasUsado = EditCodBarrasProprio.Text;
                    meuspedidos.CodigoProprioPosicaoInicio = EditCodBarrasProprioInicio.Text;
                    meuspedidos.CodigoProprioQuantCopiar = EditCodBarrasProprioQuantCopiar.Text;
                    meuspedidos.AbreTelaQuantNoBipe = EditAbreTelaQuantBipe.Text;
                    meuspedidos.VendedorAtualizado = EditVendedorAtualizado.Text;
                    meuspedidos.OrdemItensNoPedido = EditOrdemItensNoPedido.Text;
                    meuspedidos.AceitaItemKitComZero = EditAceitaItemKitComZero.Text;
                    meuspedidos.CpfObrigatorio = EditObrigatorioCpfCliente.Text;
                    meuspedidos.SalvarLocalizacaoCliente = EditSalvalocalizacaoCliente.Text;
                    meuspedidos.DataUltimoRetorno = Convert.ToDateTime(EditDataRetorno.Text);


                    // In this branch, a group with no button checked leaves the value already
                    // stored in the row as it was.
                    if (RadiButonOrdemNome.IsChecked == true) { meuspedidos.OrdemListaPedidosCobranca = "NOME"; }
                    if (RadiButonOrdemData.IsChecked == true) { meuspedidos.OrdemListaPedidosCobranca = "DATA"; }
                    if (RadiButonOrdemID.IsChecked == true) { meuspedidos.OrdemListaPedidosCobranca = "ID"; }

                    if (RadiButon59mm.IsChecked == true) { meuspedidos.TipoReciboImpressora = "59"; }
                    if (RadiButon80mm.IsChecked == true) { meuspedidos.TipoReciboImpressora = "80"; }
                    if (RadiButon80Gmm.IsChecked == true) { meuspedidos.TipoReciboImpressora = "80G"; }
                    if (RadiButon80GVDTmm.IsChecked == true) { meuspedidos.TipoReciboImpressora = "80GVDT"; }

                    if (RadiButonDireto.IsChecked == true) { meuspedidos.TipoImprimir = "DIRETO"; }
                    if (RadiButonCompartilhar.IsChecked == true) { meuspedidos.TipoImprimir = "COMPARTILHAR"; }

                    if (RadiButonSimUtilizarKitPersonal.IsChecked == true) { meuspedidos.UtilizarKitPersonalizadoOuVazio = "SIM"; }
                    if (RadiButonNaoUtilizarKitPersonal.IsChecked == true) { meuspedidos.UtilizarKitPersonalizadoOuVazio = "NAO"; }

                    if (RadiButonTipoLayoutTablet.IsChecked == true) { meuspedidos.TamanhoLayout = "tablet"; }
                    else { meuspedidos.TamanhoLayout = "celular"; }

                    if (RadiButonSimDescontarDespesa.IsChecked == true) { meuspedidos.DescontarDespesaTotalResumo = "SIM"; }
                    if (RadiButonNaoDescontarDespesa.IsChecked == true) { meuspedidos.DescontarDespesaTotalResumo = "NAO"; }

                    if (RadiButonSimSincronizar.IsChecked == true) { meuspedidos.SincronizaAutomatico = "SIM"; }
                    if (RadiButonNaoSincronizar.IsChecked == true) { meuspedidos.SincronizaAutomatico = "NAO"; }


                    // Writes the modified row back, matched by its primary key.
                    con.consqlite.Update(meuspedidos);

                }

                // Reached only after Insert or Update succeeds; on a format error the page stays
                // open with the user's input.
                await Navigation.PopAsync();
                }
                catch (FormatException)
                {
                    // Catches the FormatException that Convert.ToInt32 or Convert.ToDateTime throw
                    // in either branch. Other exception types are not caught here.
                    await DisplayAlert("Atenção!", "Valor inválido em campo numérico ou de data", "OK");
                }
            }
            
        }
    }

}
