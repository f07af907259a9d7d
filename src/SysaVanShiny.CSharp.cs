/*
 * Runs the closing screen for one order, a four-tab Xamarin.Forms page whose tabs are bound to the
 * named controls below, backed by the local SQLite database. The constructor reads layout and
 * barcode settings from config_sistema, then loads the order's saved payment amounts into the
 * payment entries through lancavalorespgto. Every entry edit recomputes the remaining balance in
 * atualizavalorrestante. Other handlers push related pages (summary, barcode entry, client record)
 * or change records directly, such as marking the order transferred. quitarcontasrecebimento
 * records a voucher payment and spreads its value across the client's open receivables.
 */
namespace SysaVan
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using global::System.Runtime.CompilerServices;

	using global::System.Diagnostics;
	using global::System.CodeDom.Compiler;
	using global::Xamarin.Forms;
	using global::Xamarin.Forms.Xaml;
	using global::SQLite;

	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("TabFechaPedido.xaml")]
	public partial class TabFechaPedido : global::Xamarin.Forms.TabbedPage
	{
		/// <summary>
		/// Stays "VAZIO" unless config_sistema holds a non-empty barcode type; only the value
		/// "PROPRIO" makes the constructor read the two position settings below.
		/// </summary>
		private string TipoCodBarrasUsadoNoSistema;
		/// <summary>
		/// Start position and copy length for "PROPRIO" barcodes; they default to 1 and 11 and fall
		/// back to those if either stored value is null or not an integer.
		/// </summary>
		private int CodBarrasProprioInicio;
		private int CodBarrasProprioQuantCopiar;
		private int idclientenosqlitenumero;
		private double comissaocliente;
		private double totalliquidovenda;
		private double totalcompepino;
		private string pedidofinalizado;
		private string nomedaempresa;
		private string textodocomprovantefechamento;
		private string nomevendedornosistema;
		private string idclientenosqlite;
		private string espacovazio;
		private string nomeclientenopedido;
		private string iditemselecionado;
		private string codpedidoselecionado;
		private string layouttela;
		private double porcentagemcomissao;
		private double TotalDaVendaBruta;
		private double valortotaldopedidoparaacertar;
		private double ComprovanteFechamentoDinheiro;
		private double porcentagemvenda;
		private double ComprovanteFechamentoCheque;
		private double ComprovanteFechamentoCartao;
		private double ComprovanteFechamentoDeposito;
		private double ComprovanteFechamentoPepino;
		private double totalreceber;
		private string StatusParaGravar;
		private string ValorDinheiroMsg;
		private string ValorChequeMsg;
		private string ValorCartaoMsg;
		private string ValorDepositoMsg;
		private string idpedidonosqlite;
		/// <summary>
		/// Holds "NAO" whenever the stored setting is empty or null; it keeps whatever
		/// config_sistema supplied otherwise.
		/// </summary>
		private string AbreTelaQuantPorBipe;
		/// <summary>
		/// Amounts in reais, rebuilt from the four payment entries on every call to
		/// atualizavalorrestante.
		/// </summary>
		private double valordinheiro;
		private double valorcheque;
		private double valorcartao;
		private double valordeposito;
		private double totalpagamentos;
		private double valordiferenca;
		/// <summary>
		/// Receipt number taken by the latest quitarcontasrecebimento call and shared by every row
		/// that call writes.
		/// </summary>
		private int numeronovorecebmult;
		private double totalvenda;
		private double totalpedidoconfirmado;
		private double totalliquido;
		private double totalpedidodevolvido;
		/// <summary>
		/// Payment amounts saved for this order, held in cents after lancavalorespgto so the
		/// entries show whole numbers.
		/// </summary>
		private double ValorDinheiroInicial;
		private double ValorChequeInicial;
		private double ValorCartaoInicial;
		private double ValorDepositoInicial;
		private Plugin.SimpleAudioPlayer.ISimpleAudioPlayer player;
		/// <summary>
		/// Supplies the bancosqlite path that every SQLiteConnection on this page opens.
		/// </summary>
		private Conexao classeconexao = new Conexao();

		/// <summary>
		/// These fields are filled by InitializeComponent from the named elements of
		/// TabFechaPedido.xaml, so none can be used before that call.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ContentPage TabPedidos;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label LabelTituloPedido;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labelpedido;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labelnomecliente;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Picker picker;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout stackpesquisa;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Entry EditPesquisaproduto;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Entry EditPesquisaprodutodesc;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout StackAddQuantProd;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeladdnomeprod;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeladdquant;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Entry Editaddquant;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout StackMsgErroCodigo;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labelmsgerro;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ActivityIndicator gif_aguarde;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ListView ListaProdutosFechamento;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout alfabeto;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout alfabeto01;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout alfabeto02;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout alfabeto03;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout alfabeto04;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Button btvoltarnomeframe;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ImageButton btimprimircompartilharpedido;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Button btdevolvertodos;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ContentPage TabResumo;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeltotalpedido;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeltotaldevolvido;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeltotalvenda;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labelcomissao;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeltotalliquido;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Button btdetalharresumo;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.StackLayout StackDadosPepino;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeltotalpepino;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeltotalcompepino;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.RadioButton RadiButonSimUtilizarPepino;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.RadioButton RadiButonNaoUtilizarPepino;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ImageButton btimprimircompartilharresumo;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ContentPage TabPagamento;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeltotalpedidopgto;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label labeltotalrestantepgto;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Entry EditDinheiro;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Entry EditCheque;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Entry EditCartao;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Entry EditDeposito;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Button btgerapix;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Button btconfirmarpgto;
		[global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ContentPage TabMenu;

		/// <summary>
		/// tabelavisivel must be a numeric string that indexes Children; anything else makes
		/// Convert.ToInt32 or the indexer throw, so the page never opens.
		/// </summary>
		public TabFechaPedido(string idpedido, string nomedoclientes, string tabelavisivel)
		{
			// RadioButton was experimental in this Xamarin.Forms line and needs this flag set
			// before InitializeComponent builds the XAML that holds the two radio buttons.
			Device.SetFlags(new string[] { "RadioButton_Experimental" });
			InitializeComponent();
			labelpedido.Text = "Pedido : " + idpedido;
			TipoCodBarrasUsadoNoSistema = "VAZIO";
			CodBarrasProprioInicio = 1;
			CodBarrasProprioQuantCopiar = 11;

			// The second constructor argument opens the connection with storeDateTimeAsTicks set
			// to true, the same as every other connection on this page.
			using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
			{
				// CreateTable makes the table if it is missing, so the query cannot fail on a
				// fresh database; the same pattern precedes every query here.
				consqlite.CreateTable<Conexao.config_sistema>();
				List<Conexao.config_sistema> configuracoes = consqlite.Query<Conexao.config_sistema>("select TamanhoLayout, TipoCodBarrasUsado, CodigoProprioPosicaoInicio, CodigoProprioQuantCopiar, AbreTelaQuantNoBipe from config_sistema").ToList();
				// Each row overwrites the settings, so with several rows the last one wins; with
				// no rows layouttela stays null and the phone-sized titles below are not applied.
				foreach (Conexao.config_sistema config in configuracoes)
				{
					if (config.TamanhoLayout == "tablet")
					{
						layouttela = "tablet";
					}
					else
					{
						layouttela = "celular";
					}

					// A null TipoCodBarrasUsado throws on Length and lands in the catch; an empty
					// string leaves the value "VAZIO" set earlier.
					try
					{
						if (config.TipoCodBarrasUsado.Length > 0)
						{
							TipoCodBarrasUsadoNoSistema = config.TipoCodBarrasUsado.ToString();
						}
					}
					catch
					{
						TipoCodBarrasUsadoNoSistema = "VAZIO";
					}

					if (TipoCodBarrasUsadoNoSistema == "PROPRIO")
					{
						try
						{
							CodBarrasProprioInicio = Convert.ToInt32(config.CodigoProprioPosicaoInicio.ToString());
							CodBarrasProprioQuantCopiar = Convert.ToInt32(config.CodigoProprioQuantCopiar.ToString());
						}
						catch
						{
							CodBarrasProprioInicio = 1;
							CodBarrasProprioQuantCopiar = 11;
						}
					}

					try
					{
						if (config.AbreTelaQuantNoBipe.Length > 0)
						{
							AbreTelaQuantPorBipe = config.AbreTelaQuantNoBipe.ToString();
						}
						else
						{
							AbreTelaQuantPorBipe = "NAO";
						}
					}
					catch
					{
						AbreTelaQuantPorBipe = "NAO";
					}
				}
			}

			// Shortens tab and button captions so they fit a narrow screen.
			if (layouttela == "celular")
			{
				TabPagamento.Title = "Pgto";
				TabMenu.Title = "Menu";
				btdevolvertodos.Text = "Dev Todos";
			}

			labelnomecliente.Text = nomedoclientes;
			nomeclientenopedido = nomedoclientes;
			codpedidoselecionado = idpedido;
			// pedidofinalizado is only tested after this call; when it equals "SIM" the return-all
			// button is disabled.
			verificaliberacao(codpedidoselecionado);
			if (pedidofinalizado == "SIM")
			{
				btdevolvertodos.IsEnabled = false;
			}

			BindingContext = new SysaVan.ViewModel.ProdutosFechamentoViewModel(idpedido, "", layouttela, "", "1");
			iditemselecionado = "";
			// Starts the picker on its first entry.
			picker.SelectedIndex = 0;

			// The error sound is loaded once here so later plays don't need to reopen the file.
			System.IO.Stream somerro = GetStreamFromFile("ErroSom.mp3");
			player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
			player.Load(somerro);

			labeltotalvenda.Text = "R$0,00";
			labeltotalliquido.Text = "R$0,00";
			labelcomissao.Text = "R$0,00";
			// Rounding zero to two places still yields zero; both totals start at zero before any
			// summary is computed.
			comissaocliente = Math.Round(0d, 2);
			totalliquidovenda = Math.Round(0d, 2);
			// Needs codpedidoselecionado set above, because the payment queries filter on it.
			lancavalorespgto();

			int indicetabela = Convert.ToInt32(tabelavisivel);
			// Picks the starting tab, for example "2" selects the third child page.
			CurrentPage = Children[indicetabela];

			// The letter-index bars start hidden.
			alfabeto.IsVisible = false;
			alfabeto01.IsVisible = false;
			alfabeto02.IsVisible = false;
			alfabeto03.IsVisible = false;
			alfabeto04.IsVisible = false;
		}

		/// <summary>
		/// Besides focusing the search box, reloads the client name from the clientes table through
		/// the order's idcliente; if several rows match, the label ends with the last name read.
		/// </summary>
		private void focaeditpesquisa(object sender, EventArgs args)
		{
			EditPesquisaproduto.Focus();
			using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
			{
				consqlite.CreateTable<Conexao.pedido>();
				List<Conexao.pedido> pedidos = consqlite.Query<Conexao.pedido>("select idcliente, data_retorno from pedido where idpedidofirebird = ?", codpedidoselecionado).ToList();
				foreach (Conexao.pedido pedido in pedidos)
				{
					using (SQLiteConnection consqlite02 = new SQLiteConnection(classeconexao.bancosqlite, true))
					{
						consqlite02.CreateTable<Conexao.clientes>();
						// The id is joined into the SQL text rather than bound as a parameter; it
						// comes from an integer column of the order row.
						List<Conexao.clientes> clientes = consqlite02.Query<Conexao.clientes>("select * from clientes where Id = " + pedido.idcliente.ToString()).ToList();
						foreach (Conexao.clientes cliente in clientes)
						{
							labelnomecliente.Text = cliente.nome;
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills the four payment entries from the saved dinheiro, cheque, cartaobancario and
		/// depositobancario rows of this order, then refreshes the remaining balance.
		/// </summary>
		private void lancavalorespgto()
		{
			// Reset first so a payment type with no saved row shows 0 instead of a value left from
			// an earlier call.
			ValorDinheiroInicial = 0d;
			ValorChequeInicial = 0d;
			ValorCartaoInicial = 0d;
			ValorDepositoInicial = 0d;

			using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
			{
				consqlite.CreateTable<Conexao.dinheiro>();
				// If several rows share the order number, only the last row's valor is kept, not
				// their sum; the same holds for the three queries below.
				foreach (Conexao.dinheiro dinheiro in consqlite.Query<Conexao.dinheiro>("select * from dinheiro where numeroorigem = ?", codpedidoselecionado).ToList())
				{
					ValorDinheiroInicial = dinheiro.valor;
				}
			}

			using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
			{
				consqlite.CreateTable<Conexao.cheque>();
				foreach (Conexao.cheque cheque in consqlite.Query<Conexao.cheque>("select * from cheque where numeroorigem = ?", codpedidoselecionado).ToList())
				{
					ValorChequeInicial = cheque.valor;
				}
			}

			using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
			{
				consqlite.CreateTable<Conexao.cartaobancario>();
				foreach (Conexao.cartaobancario cartao in consqlite.Query<Conexao.cartaobancario>("select * from cartaobancario where numeroorigem = ?", codpedidoselecionado).ToList())
				{
					ValorCartaoInicial = cartao.valor;
				}
			}

			using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
			{
				consqlite.CreateTable<Conexao.depositobancario>();
				foreach (Conexao.depositobancario deposito in consqlite.Query<Conexao.depositobancario>("select * from depositobancario where numeroorigem = ?", codpedidoselecionado).ToList())
				{
					ValorDepositoInicial = deposito.valor;
				}
			}

			// The entries hold amounts in cents, for example a saved 12.50 becomes 1250 and is
			// shown as "1250"; format "0" drops any leftover fraction.
			ValorDinheiroInicial *= 100d;
			ValorChequeInicial *= 100d;
			ValorCartaoInicial *= 100d;
			ValorDepositoInicial *= 100d;
			EditDinheiro.Text = ValorDinheiroInicial.ToString("0");
			EditCheque.Text = ValorChequeInicial.ToString("0");
			EditCartao.Text = ValorCartaoInicial.ToString("0");
			EditDeposito.Text = ValorDepositoInicial.ToString("0");
			// Called last so the balance label reflects the values just written into the entries.
			atualizavalorrestante();
		}

		/// <summary>
		/// The button is disabled before the push so a second tap cannot open a second summary
		/// page; this method never turns it back on.
		/// </summary>
		private async void detalharresumo(object sender, EventArgs args)
		{
			btdetalharresumo.IsEnabled = false;
			await Navigation.PushAsync(new ResumoFechamentoPedido(codpedidoselecionado, totalvenda, comissaocliente, totalliquido, nomeclientenopedido));
		}

		private async void lancaitenscodbarras(object sender, EventArgs args)
		{
			await Navigation.PushAsync(new LancaItensLeitorCodBarras(codpedidoselecionado, nomeclientenopedido));
		}

		/// <summary>
		/// Opens the client form for the order's client; if several order rows share the number,
		/// one form is pushed per row.
		/// </summary>
		private async void DadosDoCliente(object sender, EventArgs args)
		{
			using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
			{
				consqlite.CreateTable<Conexao.pedido>();
				List<Conexao.pedido> pedidos = consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado).ToList();
				foreach (Conexao.pedido pedido in pedidos)
				{
					await Navigation.PushAsync(new CadCliente(pedido.idcliente.ToString(), "0"));
				}
			}
		}

		/// <summary>
		/// After confirmation, sets the order's status to "TRANSFERIDO", removes this page from the
		/// navigation stack and opens AtualizaNuvem with mode "T" for the order.
		/// </summary>
		private async void TransferiPedido(object sender, EventArgs args)
		{
			bool confirmado = await DisplayAlert("Transferência", "Confirma a transferência do pedido?", "Sim", "Não");
			if (confirmado)
			{
				using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
				{
					consqlite.CreateTable<Conexao.pedido>();
					List<Conexao.pedido> pedidos = consqlite.Query<Conexao.pedido>("select * from pedido where idpedidofirebird = ?", codpedidoselecionado).ToList();
					foreach (Conexao.pedido pedido in pedidos)
					{
						using (SQLiteConnection consqlite02 = new SQLiteConnection(classeconexao.bancosqlite, true))
						{
							consqlite02.CreateTable<Conexao.pedido>();
							// Get throws if no row has that Id; here the Id comes from the row
							// just read, so the row exists unless removed in between.
							Conexao.pedido pedidoatualizar = consqlite02.Get<Conexao.pedido>(pedido.Id);
							pedidoatualizar.status = "TRANSFERIDO";
							consqlite02.Update(pedidoatualizar);
							// This page is removed before the push, so going back from
							// AtualizaNuvem does not return to it.
							Navigation.RemovePage(this);
							await Navigation.PushAsync(new AtualizaNuvem(codpedidoselecionado, "T"));
						}
					}
				}
			}
		}

		/// <summary>
		/// Recomputes what is still owed: each entry is read as cents through
		/// ConverterReaisParaDecimal and divided by 100, so 1250 gives 12.50.
		/// </summary>
		private void atualizavalorrestante()
		{
			try
			{
				// Any entry that cannot be converted counts as zero instead of stopping the
				// calculation; each payment type is handled on its own.
				int centavosdinheiro = ConverterReaisParaDecimal(EditDinheiro.Text);
				valordinheiro = Convert.ToDouble(centavosdinheiro) / 100d;
			}
			catch
			{
				valordinheiro = 0d;
			}

			try
			{
				int centavoscheque = ConverterReaisParaDecimal(EditCheque.Text);
				valorcheque = Convert.ToDouble(centavoscheque) / 100d;
			}
			catch
			{
				valorcheque = 0d;
			}

			try
			{
				int centavoscartao = ConverterReaisParaDecimal(EditCartao.Text);
				valorcartao = Convert.ToDouble(centavoscartao) / 100d;
			}
			catch
			{
				valorcartao = 0d;
			}

			try
			{
				int centavosdeposito = ConverterReaisParaDecimal(EditDeposito.Text);
				valordeposito = Convert.ToDouble(centavosdeposito) / 100d;
			}
			catch
			{
				valordeposito = 0d;
			}

			totalpagamentos = valordinheiro + valorcheque + valorcartao + valordeposito;
			// Positive means money still owed and negative means overpayment; for example an order
			// total of 100.00 with 60.00 cash and 50.00 card shows -10.00.
			valordiferenca = valortotaldopedidoparaacertar - totalpagamentos;
			// "C" formats with the device's current culture, so the currency symbol and separators
			// follow the phone settings.
			labeltotalrestantepgto.Text = valordiferenca.ToString("C");
		}

		/// <summary>
		/// Text-change handler for the payment entries, so the balance follows every keystroke.
		/// </summary>
		private void OnAgeTextChanged(object sender, TextChangedEventArgs e)
		{
			atualizavalorrestante();
		}

		/// <summary>
		/// Records a voucher receipt for the order's client and uses its value to settle that
		/// client's open receivables in the order the query returns them.
		/// </summary>
		private void quitarcontasrecebimento(double valorrecebidodevale)
		{
			double valorrestante = valorrecebidodevale;
			// Flags whether an ID_RECEBMULT counter row already exists, so a missing one can be
			// created.
			string controleexiste = "NAO";
			using (SQLiteConnection consqlite = new SQLiteConnection(classeconexao.bancosqlite, true))
			{
				consqlite.CreateTable<Conexao.controle>();
				List<Conexao.controle> controles = consqlite.Query<Conexao.controle>("select * from controle where campo = 'ID_RECEBMULT'").ToList();
				// Takes the next receipt number by adding one to the stored counter and saving it
				// back before any other record is written.
				foreach (Conexao.controle controle in controles)
				{
					using (SQLiteConnection consqlite02 = new SQLiteConnection(classeconexao.bancosqlite, true))
					{
						controleexiste = "SIM";
						numeronovorecebmult = controle.Valor + 1;
						consqlite02.CreateTable<Conexao.controle>();
						Conexao.controle controleatualizar = consqlite02.Get<Conexao.controle>(controle.Id);
						controleatualizar.Valor = numeronovorecebmult;
						consqlite02.Update(controleatualizar);
					}
				}

				// With no counter row yet, one is inserted with 9999999 and that number is used as
				// is, so the next call gets 10000000.
				if (controleexiste == "NAO")
				{
					using (SQLiteConnection consqlite03 = new SQLiteConnection(classeconexao.bancosqlite, true))
					{
						consqlite03.CreateTable<Conexao.controle>();
						Conexao.controle novocontrole = new Conexao.controle();
						novocontrole.Campo = "ID_RECEBMULT";
						novocontrole.Valor = 9999999;
						consqlite03.Insert(novocontrole);
						numeronovorecebmult = 9999999;
					}
				}

				using (SQLiteConnection consqlitepedido = new SQLiteConnection(classeconexao.bancosqlite, true))
				{
					consqlitepedido.CreateTable<Conexao.pedido>();
					List<Conexao.pedido> pedidos = consqlitepedido.Query<Conexao.pedido>("select idcliente from pedido where idpedidofirebird = ? order by idpedidofirebird", codpedidoselecionado).ToList();
					foreach (Conexao.pedido pedido in pedidos)
					{
						using (SQLiteConnection consqlitecliente = new SQLiteConnection(classeconexao.bancosqlite, true))
						{
							consqlitecliente.CreateTable<Conexao.clientes>();
							// The client's local Id is joined into the SQL text; the row found
							// supplies the idclientefirebird value used below.
							List<Conexao.clientes> clientes = consqlitecliente.Query<Conexao.clientes>("select idclientefirebird from clientes where Id = " + pedido.idcliente.ToString() + " order by Id").ToList();
							foreach (Conexao.clientes cliente in clientes)
							{
								using (SQLiteConnection consqliterecebimento = new SQLiteConnection(classeconexao.bancosqlite, true))
								{
									consqliterecebimento.CreateTable<Conexao.recebimentomult>();
									// Only valorvale carries the amount; the four other payment
									// columns are zeroed and nuvematualizada "NAO" marks the row
									// as still to be sent.
									Conexao.recebimentomult recebimento = new Conexao.recebimentomult();
									recebimento.idrecebimentomult = numeronovorecebmult;
									recebimento.idcliente = Convert.ToInt32(cliente.idclientefirebird);
									recebimento.valordinheiro = 0d;
									recebimento.valorcheque = 0d;
									recebimento.valorcartao = 0d;
									recebimento.valordeposito = 0d;
									recebimento.valorvale = valorrestante;
									recebimento.status = "FINALIZADO";
									// Convert.ToInt32 throws if the order number is not numeric,
									// stopping the method after the counter has already been
									// advanced.
									recebimento.idpedidoquitadojunto = Convert.ToInt32(codpedidoselecionado);
									recebimento.data_recebido = DateTime.Today;
									recebimento.nuvematualizada = "NAO";
									consqliterecebimento.Insert(recebimento);
								}

								using (SQLiteConnection consqlitecontas = new SQLiteConnection(classeconexao.bancosqlite, true))
								{
									consqlitecontas.CreateTable<Conexao.contas_receber>();
									// Every open receivable of the client is settled and marked
									// "SIM", including those that receive nothing once the voucher
									// is used up.
									List<Conexao.contas_receber> contas = consqlitecontas.Query<Conexao.contas_receber>("select * from contas_receber where recebido <> 'SIM' and id_cliente_firebird = " + cliente.idclientefirebird.ToString()).ToList();
									foreach (Conexao.contas_receber conta in contas)
									{
										using (SQLiteConnection consqliteconta = new SQLiteConnection(classeconexao.bancosqlite, true))
										{
											Conexao.contas_receber contaatualizar = consqliteconta.Get<Conexao.contas_receber>(conta.Id);
											contaatualizar.recebido = "SIM";
											contaatualizar.id_recebimento_mult = numeronovorecebmult;
											// Each account takes the smaller of its value and what
											// is left, and the remainder drops by the full account
											// value. With 150.00 and accounts of 100.00 and 80.00:
											// the first gets 100.00 leaving 50.00, the second gets
											// 50.00 leaving -30.00, and any later one gets 0.
											if (valorrestante > conta.valor)
											{
												contaatualizar.valor_quitado = conta.valor;
											}
											else if (valorrestante > 0d)
											{
												contaatualizar.valor_quitado = valorrestante;
											}
											else
											{
												contaatualizar.valor_quitado = 0d;
											}
											valorrestante -= conta.valor;
											consqliteconta.Update(contaatualizar);
										}
									}
								}

								// Queues the receipt number with type "P" in
								// pedidosnaoatualizadosnuvem so it can be picked up for a later
								// cloud update.
								using (SQLiteConnection consqlitenuvem = new SQLiteConnection(classeconexao.bancosqlite, true))
								{
									consqlitenuvem.CreateTable<Conexao.pedidosnaoatualizadosnuvem>();
									Conexao.pedidosnaoatualizadosnuvem naoatualizado = new Conexao.pedidosnaoatualizadosnuvem();
									naoatualizado.idrecebmult = numeronovorecebmult;
									naoatualizado.tipo = "P";
									consqlitenuvem.Insert(naoatualizado);
								}
							}
						}
					}
				}
			}
		}
	}
}
