/*
 * Lists the grades of one product through GradeConsultaViewModel and, when a grade is tapped, asks
 * for a quantity and saves a row in the local SQLite database. The constructor stores the order,
 * customer, product and price in fields that the tap handler reads later. The customer name also
 * chooses the mode: for a normal customer an itenspedido row is inserted and TabConfirmaPedido
 * opens. For "KITPERSONALIZADO" the handler finds the open kit, looks up price, description and
 * barcode, inserts an itens_kit_personalizado row and reopens CadKitPersonalizado.
 */
using SysaVan.Models;
using SysaVan.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SysaVan.Conexao;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsGrade : ContentPage
    {
        /// <summary>
        /// Some of these are set once by the constructor, and the rest are filled during a tap;
        /// nomecli holds the customer name and also acts as the mode switch.
        /// </summary>
        private string idpedidoativo, idkitnovo,idkitsqlite,nomecli,nomeprod;
        string idprodselecionado, idgradeselect, codbarrasparakit, descricaoitemparakit;
        private Double preco;
        /// <summary>
        /// One helper is shared by both branches, and AbrirConSqLite is called again before each
        /// use of consqlite.
        /// </summary>
        Conexao con = new Conexao();
        public ConsGrade(string idproduto, string idpedido, string nomedocliente,double precoprod,string nomedoproduto)
        {
           InitializeComponent();
           // The view model gets only the product id, so the list shows the grades of that
           // product.
           BindingContext = new GradeConsultaViewModel(idproduto);
           idpedidoativo = idpedido;
           nomecli = nomedocliente;
           nomeprod = nomedoproduto;
           idprodselecionado = idproduto;
           preco = precoprod;

        }
        private async void clickbotaovoltar(object sender, EventArgs args)
        {
            await Navigation.PopAsync();
        }
        public async void SelecionaGradeProduto(object sender, ItemTappedEventArgs e)
        {
           
           // The tapped row must be a GradeConsulta, because its idgrade is read right after the
           // prompt.
           GradeConsulta Infograde = e.Item as GradeConsulta;
           // DisplayPromptAsync gives null when cancelled, and then nothing is saved; text such as
           // "abc" also fails TryParse and saves nothing.
           var resultadoquantidade = await DisplayPromptAsync(nomeprod,"Favor Informar a Quantidade");
            idgradeselect = Infograde.idgrade;
            if (resultadoquantidade != null && double.TryParse(resultadoquantidade, out _))
            {
                if (nomecli != "KITPERSONALIZADO")
                {
                    //AbrindoConexão com o banco de dados SqLite
                    con.AbrirConSqLite();
                    // CreateTable makes the table when it is absent, so the insert also works the
                    // first time the app runs.
                    con.consqlite.CreateTable<itenspedido>();
                    itenspedido data = new itenspedido();
                    data.iditemfirebird = 0;
                    data.idproduto = Convert.ToInt32(idprodselecionado);
                    data.idpedido = Convert.ToInt32(idpedidoativo);
                    data.quantidade = Convert.ToDouble(resultadoquantidade);
                    data.idgrade = Convert.ToInt32(idgradeselect);
                    data.valorunit = preco;
                    data.data = DateTime.Now;
                    data.quantdevolvida = 0;
                    // The conferred quantity starts equal to the entered amount, while sold,
                    // changed, gift and returned amounts start at zero.
                    data.quantconferida = Convert.ToDouble(resultadoquantidade);
                    data.quantvendida =0;
                    data.quantalterada = 0;
                    data.quantbrinde = 0;
                    data.novoremarcacao = "SIM";
                    data.descricaoproduto = nomeprod;
                    con.consqlite.Insert(data);
                    await Navigation.PushAsync(new TabConfirmaPedido(idpedidoativo, nomecli, "0"));
                }
                // This test is the exact opposite of the one above, so only one of the two
                // branches runs on a tap.
                if (nomecli == "KITPERSONALIZADO")
                {
                    Double valorprod = 0;
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<kit_personalizados>();
                    // If several kits are marked 'VAZIO', the loop below keeps the last one. If
                    // none match, the ids keep their earlier values, and Convert.ToInt32 turns a
                    // null string into 0.
                    List<Conexao.kit_personalizados> LstKit = con.consqlite.Query<Conexao.kit_personalizados>("select * from kit_personalizados where identificacao_kit = 'VAZIO'");

                    foreach (var itemx in LstKit)
                    {
                        idkitnovo = itemx.Id_kit_firebird.ToString();
                        idkitsqlite = itemx.Id.ToString();
                    }
                    //Buscando o Valor unitário do Produto
                    con.AbrirConSqLite();
                    con.consqlite.CreateTable<itens_carga>();
                    // The loop keeps the last row, so with ids 3 and 7 the price comes from carga
                    // 7; with no rows, valorprod stays 0.
                    List<Conexao.itens_carga> ListaPreco = con.consqlite.Query<Conexao.itens_carga>("select * from itens_carga where Id_produto = ? and Id_grade = ? order by id_carga_firebird", idprodselecionado, idgradeselect);
                    foreach (var itemXPreco in ListaPreco)
                    {
                        valorprod = itemXPreco.valor_unit;
                    }
                    //Busca o nome do Produto
                    using (var conexao = new SQLite.SQLiteConnection(con.bancosqlite, true))
                    {
                        conexao.CreateTable<Conexao.produto>();
                        List<Conexao.produto> Lstproduto = conexao.Query<Conexao.produto>("select * from produto where idprodutofirebird = ?", idprodselecionado);
                        foreach (var item in Lstproduto)
                        {
                            descricaoitemparakit = item.descricao;
                        }
                    }
                    //Busca o Codigo de Barras
                    using (var conexao = new SQLite.SQLiteConnection(con.bancosqlite, true))
                    {
                        conexao.CreateTable<Conexao.gradeproduto>();
                        // This query filters by product only, not by grade, so the barcode of the
                        // last matching grade row is the one that is kept.
                        List<Conexao.gradeproduto> lstgrade = conexao.Query<Conexao.gradeproduto>("select * from gradeproduto where idprodutofirebird = ?", idprodselecionado);
                        foreach (var item in lstgrade)
                        {
                            codbarrasparakit = item.codbarras;
                        }
                    }



                    string quantidade = resultadoquantidade;
                    //abrindo conexao com o banco de dados
                    con.AbrirConSqLite();
                    //criando a tabela no banco de dados caso não exista
                    con.consqlite.CreateTable<itens_kit_personalizado>();
                    //chamando a classe para salvar o registro
                    itens_kit_personalizado itenskit = new itens_kit_personalizado();
                    //atribuindo os dados na classe
                    itenskit.Id_item_firebird = Convert.ToInt32(0);
                    // The kit ids come from the 'VAZIO' lookup, which links this item to the kit
                    // that is being built.
                    itenskit.Id_kit_firebird = Convert.ToInt32(idkitnovo);
                    itenskit.Id_produto = Convert.ToInt32(idprodselecionado);
                    itenskit.quant_por_kit = Convert.ToDouble(quantidade);
                    itenskit.Id_grade = Convert.ToInt32(idgradeselect);
                    itenskit.valor_unit = valorprod;
                    itenskit.Id_kit = Convert.ToInt32(idkitsqlite);
                    itenskit.descricaoproduto = descricaoitemparakit;
                    itenskit.codbarras = codbarrasparakit;
                    //inserindo o registro no banco de dados
                    con.consqlite.Insert(itenskit);
                    // The kit page is reopened in edit mode for the same kit.
                    await Navigation.PushAsync(new CadKitPersonalizado("EDITADO",idkitsqlite));
                }
            }
        }
    }
}
