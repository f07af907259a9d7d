/*
 * Asks whether to return all items of one order. Confirming sets the checked quantity of each
 * stored item of that order to zero. Either answer then opens ConfirmacaoPedido for the same order
 * and customer, using the id and name kept by the constructor.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SysaVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevolverTodosItensConfirmacao : ContentPage
    {
        Conexao con = new Conexao();
        readonly string idpedidoselecinado;
        readonly string nomeclientedopedido;

        public DevolverTodosItensConfirmacao(string idpedidofechamento, string nomecliente)
        {
            InitializeComponent();
            idpedidoselecinado = idpedidofechamento;
            nomeclientedopedido = nomecliente;
        }
       
        private async void simdevolver(object sender, EventArgs args)
        {
            con.AbrirConSqLite();
            // Ensures the table exists so the query below works on a fresh database.
            con.consqlite.CreateTable<Conexao.itenspedido>();
            List<Conexao.itenspedido> lipedidostransf = con.consqlite.Query<Conexao.itenspedido>("select * from itenspedido where idpedido = ?", idpedidoselecinado).ToList();
            foreach (var dados in lipedidostransf.ToList())
            {
                con.AbrirConSqLite();
                var consitempedidopordevolver = con.consqlite.Get<Conexao.itenspedido>(dados.Id);
                // Only the checked quantity changes; the row was re-read by Id, so its other
                // columns are written back unchanged.
                consitempedidopordevolver.quantconferida = 0;
                con.consqlite.Update(consitempedidopordevolver);
            }
            await Navigation.PushAsync(new ConfirmacaoPedido(idpedidoselecinado, nomeclientedopedido));
        }
        private async void naodevolver(object sender, EventArgs args)
        {
            // Declining leaves the items as they are.
            await Navigation.PushAsync(new ConfirmacaoPedido(idpedidoselecinado, nomeclientedopedido));
        }
    }
}
