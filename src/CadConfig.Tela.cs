/*
 * Builds the settings form in code. InitializeComponent stacks each caption with its Entry, value
 * Label or radio-button row inside a scrolling StackLayout, and stores every control in a page
 * field. The Salvar button below the scroll area is wired to btsalvar. The four static helpers are
 * shared factories, so every caption, entry and option gets the same small font and defaults.
 */
using FluentFTP;
using Plugin.SimpleAudioPlayer;
using Rg.Plugins.Popup.Extensions;
using System.IO.Compression;
using System.Net.NetworkInformation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
	public partial class CadConfig : ContentPage
	{
		/// <summary>
		/// The fields must be assigned here before btsalvar can read them.
		/// </summary>
		private void InitializeComponent()
		{
			Title = "Sis - Web Sac Mobile";

			var root = new StackLayout();

			var header = new Label
			{
				Text = "Configurações",
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				TextColor = Color.White,
				BackgroundColor = Color.Blue
			};
			root.Children.Add(header);

			var form = new StackLayout();

			EditUsuario = CreateEntry();
			form.Children.Add(CreateLabel("Usuario"));
			form.Children.Add(EditUsuario);

			EditSenha = CreateEntry();
			form.Children.Add(CreateLabel("Senha"));
			form.Children.Add(EditSenha);

			EditCodVendedor = CreateEntry();
			form.Children.Add(CreateLabel("Cod. Vendedor"));
			form.Children.Add(EditCodVendedor);

			Editcaminhoconexao = CreateEntry();
			form.Children.Add(CreateLabel("caminho conexão"));
			form.Children.Add(Editcaminhoconexao);

			EditDominioNuvem = CreateEntry();
			form.Children.Add(CreateLabel("Dominio Nuvem"));
			form.Children.Add(EditDominioNuvem);

			EditCaminhoFTP = CreateEntry();
			form.Children.Add(CreateLabel("Caminho FTP(IP)"));
			form.Children.Add(EditCaminhoFTP);

			EditLoginFTP = CreateEntry();
			form.Children.Add(CreateLabel("Login FTP"));
			form.Children.Add(EditLoginFTP);

			EditSenhaFTP = CreateEntry();
			form.Children.Add(CreateLabel("Senha FTP"));
			form.Children.Add(EditSenhaFTP);

			LabelDataBkp = CreateLabel(" ");
			form.Children.Add(CreateLabel("Data Último Bkp :"));
			form.Children.Add(LabelDataBkp);

			LabelDataVerificacaoNuvem = CreateLabel(" ");
			form.Children.Add(CreateLabel("Data Última Verificação Nuvem :"));
			form.Children.Add(LabelDataVerificacaoNuvem);

			LabelDataUltimoRetorno = CreateLabel(" ");
			form.Children.Add(CreateLabel("Data Último Retorno :"));
			form.Children.Add(LabelDataUltimoRetorno);

			EditViagemFinalizada = CreateEntry();
			form.Children.Add(CreateLabel("Viagem Finalizada :"));
			form.Children.Add(EditViagemFinalizada);

			RadiButonOrdemNome = CreateRadioButton("Nome");
			RadiButonOrdemData = CreateRadioButton("Data Retorno");
			RadiButonOrdemID = CreateRadioButton("Ultima Viagem(IdPedido)");
			form.Children.Add(CreateLabel("Ordenar Pedidos Cobrança Por :"));
			form.Children.Add(CreateOptionRow(StackOrientation.Horizontal, RadiButonOrdemNome, RadiButonOrdemData, RadiButonOrdemID));

			RadiButon59mm = CreateRadioButton("59mm");
			RadiButon80mm = CreateRadioButton("80mm");
			RadiButon80Gmm = CreateRadioButton("80Gmm");
			RadiButon80GVDTmm = CreateRadioButton("80G_VDTmm");
			form.Children.Add(CreateLabel("Tipo Recibo Impressora :"));
			form.Children.Add(CreateOptionRow(StackOrientation.Vertical, RadiButon59mm, RadiButon80mm, RadiButon80Gmm, RadiButon80GVDTmm));

			RadiButonDireto = CreateRadioButton("Direto");
			RadiButonCompartilhar = CreateRadioButton("Compartilhar");
			form.Children.Add(CreateLabel("Tipo De Impressão :"));
			form.Children.Add(CreateOptionRow(StackOrientation.Horizontal, RadiButonDireto, RadiButonCompartilhar));

			RadiButonSimUtilizarKitPersonal = CreateRadioButton("Sim");
			RadiButonNaoUtilizarKitPersonal = CreateRadioButton("Não");
			form.Children.Add(CreateLabel("Utilizar Kit Personalizado Ou Vazio :"));
			form.Children.Add(CreateOptionRow(StackOrientation.Horizontal, RadiButonSimUtilizarKitPersonal, RadiButonNaoUtilizarKitPersonal));

			RadiButonTipoLayoutCelular = CreateRadioButton("celular");
			RadiButonTipoLayoutTablet = CreateRadioButton("tablet");
			form.Children.Add(CreateLabel("Tipo De Layout"));
			form.Children.Add(CreateOptionRow(StackOrientation.Horizontal, RadiButonTipoLayoutCelular, RadiButonTipoLayoutTablet));

			RadiButonSimDescontarDespesa = CreateRadioButton("Sim");
			RadiButonNaoDescontarDespesa = CreateRadioButton("Não");
			form.Children.Add(CreateLabel("Descontar Despesas Do Total Recebido :"));
			form.Children.Add(CreateOptionRow(StackOrientation.Horizontal, RadiButonSimDescontarDespesa, RadiButonNaoDescontarDespesa));

			RadiButonSimSincronizar = CreateRadioButton("Sim");
			RadiButonNaoSincronizar = CreateRadioButton("Não");
			form.Children.Add(CreateLabel("Sincronizar Automático Nuvem :"));
			form.Children.Add(CreateOptionRow(StackOrientation.Horizontal, RadiButonSimSincronizar, RadiButonNaoSincronizar));

			EditTempoVerificarSincronizacao = CreateEntry();
			form.Children.Add(CreateLabel("Tempo Em Horas P/ Verificar Sincronização :"));
			form.Children.Add(EditTempoVerificarSincronizacao);

			EditCodBarrasProprio = CreateEntry();
			form.Children.Add(CreateLabel("Tipo Cod Barras (PROPRIO ou OUTROS) :"));
			form.Children.Add(EditCodBarrasProprio);

			EditCodBarrasProprioInicio = CreateEntry();
			form.Children.Add(CreateLabel("Cod Próprio Inicio :"));
			form.Children.Add(EditCodBarrasProprioInicio);

			EditCodBarrasProprioQuantCopiar = CreateEntry();
			form.Children.Add(CreateLabel("Cod Barras Próprio Quant Copiar :"));
			form.Children.Add(EditCodBarrasProprioQuantCopiar);

			EditAbreTelaQuantBipe = CreateEntry();
			form.Children.Add(CreateLabel("Abre Tela Quantidade No Uso Do Bipe :"));
			form.Children.Add(EditAbreTelaQuantBipe);

			EditVendedorAtualizado = CreateEntry();
			form.Children.Add(CreateLabel("Vendedor Atualizado App :"));
			form.Children.Add(EditVendedorAtualizado);

			EditOrdemItensNoPedido = CreateEntry();
			form.Children.Add(CreateLabel("Ordem Itens No Pedido :"));
			form.Children.Add(EditOrdemItensNoPedido);

			EditAceitaItemKitComZero = CreateEntry();
			form.Children.Add(CreateLabel("Aceita Item Kit Com Zero :"));
			form.Children.Add(EditAceitaItemKitComZero);

			EditObrigatorioCpfCliente = CreateEntry();
			form.Children.Add(CreateLabel("Obrigatório Cpf Cliente :"));
			form.Children.Add(EditObrigatorioCpfCliente);

			EditSalvalocalizacaoCliente = CreateEntry();
			form.Children.Add(CreateLabel("Salva Localização Cliente :"));
			form.Children.Add(EditSalvalocalizacaoCliente);

			EditDataRetorno = CreateEntry();
			form.Children.Add(CreateLabel("Data Retorno :"));
			form.Children.Add(EditDataRetorno);

			var scroll = new ScrollView { Content = form };
			root.Children.Add(scroll);

			var saveButton = new Button
			{
				BackgroundColor = Color.White,
				TextColor = Color.Blue,
				Text = "Salvar"
			};
			saveButton.Clicked += btsalvar;
			root.Children.Add(saveButton);

			Content = root;
		}

		/// <summary>
		/// Also builds the three date display labels, which start as a single space.
		/// </summary>
		private static Label CreateLabel(string text)
		{
			return new Label
			{
				Text = text,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.Black
			};
		}

		private static Entry CreateEntry()
		{
			// Text starts as an empty string, so reading an untouched field gives "" rather than
			// null.
			return new Entry
			{
				Text = "",
				Keyboard = Keyboard.Default,
				ClearButtonVisibility = ClearButtonVisibility.WhileEditing
			};
		}

		/// <summary>
		/// IsChecked is left unset, so none of the option groups on this form starts with a
		/// selection.
		/// </summary>
		private static RadioButton CreateRadioButton(string content)
		{
			return new RadioButton
			{
				Content = content,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(RadioButton))
			};
		}

		/// <summary>
		/// RadioButtons without a GroupName are grouped by their parent layout, so each option set
		/// must get its own row; putting two sets in one row would make them mutually exclusive.
		/// </summary>
		private static StackLayout CreateOptionRow(StackOrientation orientation, params View[] options)
		{
			var row = new StackLayout
			{
				Orientation = orientation,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center
			};
			// Options are added in argument order, which sets their left-to-right or top-to-bottom
			// order on screen.
			foreach (var option in options)
			{
				row.Children.Add(option);
			}
			return row;
		}
	}
}
