/*
 * Builds a payment summary per day for the 17 days from seven days before today to nine days
 * after. For each day it adds up the cash, check, card and deposit totals from orders closed that
 * day whose status differs from origem_ao_importar, and from finalized multi-receipts received
 * that day. A row is added only when the day's total is above 0.01. Both tables are read in full
 * once per day, so the same two queries run 17 times.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;


namespace SysaVan.ViewModel
{
    public class DetalhaPgtoPorDiaViewModel
    {
        //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe DetalhaPgtoPorDiaConsulta é o model.
        public ObservableCollection<DetalhaPgtoPorDiaConsulta> ItemsDaLista { get; set; }

        Conexao con = new Conexao();

        /// <summary>
        /// DataConsulta is reset to DateTime.Today on every pass and then moved by i days.
        /// </summary>
        private DateTime DataConsulta;

        public DetalhaPgtoPorDiaViewModel()
        {
            ItemsDaLista = new ObservableCollection<DetalhaPgtoPorDiaConsulta>();


            string CorAtual = "#GhostWhite";

            // i runs from -7 to 9, which is 17 days; i = -7 is a week ago, i = 9 is nine days
            // ahead, and rows come out oldest first.
            for (int i = -7; i < 10; i++)
            {
                DataConsulta = System.DateTime.Today;
                DataConsulta = DataConsulta.AddDays(i);

                // The four sums start again at zero for each day.
                double vrdinheiro = 0;
                double vrcheque = 0;
                double vrcartao = 0;
                double vrdeposito = 0;

                double dipregas;
                double chepregas;
                double carpregas;
                double deppregas;

                double total;


                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.pedido>();

                // status and origem_ao_importar are two columns of the same row, so orders whose
                // status still equals their import origin are left out.
                var consulta = con.consqlite.Query<Conexao.pedido>("select totaldinheiro, totalcheque, totaldeposito, totalcartao, datafechamento from pedido where status <> origem_ao_importar").ToList();

                // Inside this loop con is an order row; after the loop, con is the connection
                // field again.
                foreach (var con in consulta)
                {
                    // DataConsulta is midnight of the day, so an order counts only when
                    // datafechamento equals that midnight exactly.
                    if ((con.datafechamento) == Convert.ToDateTime(DataConsulta.ToString()))
                    {
                        try
                        {
                            vrdinheiro = vrdinheiro + con.totaldinheiro;
                        }
                        catch { }

                        try
                        {
                            vrcheque = vrcheque + con.totalcheque;
                        }
                        catch { }

                        try
                        {
                            vrcartao = vrcartao + con.totalcartao;
                        }
                        catch { }

                        try
                        {
                            vrdeposito = vrdeposito + con.totaldeposito;
                        }
                        catch { }
                    }
                }

                con.AbrirConSqLite();
                con.consqlite.CreateTable<Conexao.recebimentomult>();

                // Only receipts with status 'FINALIZADO' count, and data_recebido is matched to
                // midnight in the same way.
                var consulta1 = con.consqlite.Query<Conexao.recebimentomult>("select valordinheiro, valorcheque, valorcartao, valordeposito, data_recebido from recebimentomult where status = 'FINALIZADO'").ToList();

                foreach (var con1 in consulta1)
                {
                    if (con1.data_recebido == Convert.ToDateTime(DataConsulta.ToString()))
                    {
                        try
                        {
                            vrdinheiro = vrdinheiro + con1.valordinheiro;
                        }
                        catch { }

                        try
                        {
                            vrcheque = vrcheque + con1.valorcheque;
                        }
                        catch { }

                        try
                        {
                            vrcartao = vrcartao + con1.valorcartao;
                        }
                        catch { }

                        try
                        {
                            vrdeposito = vrdeposito + con1.valordeposito;
                        }
                        catch { }
                    }
                }



                // The four day sums and their total fill the row; for example, 100 cash and 50
                // card give a total of 150.
                try
                {
                    dipregas = vrdinheiro;
                }
                catch
                {
                    dipregas = 0;
                }

                try
                {
                    chepregas = vrcheque;
                }
                catch
                {
                    chepregas = 0;
                }

                try
                {
                    carpregas = vrcartao;
                }
                catch
                {
                    carpregas = 0;
                }

                try
                {
                    deppregas = vrdeposito;
                }
                catch
                {
                    deppregas = 0;
                }

                try
                {
                    total = dipregas + chepregas + carpregas + deppregas;
                }

                catch
                {
                    total = 0;
                }

                // Days with a total of 0.01 or less add no row and leave the color unchanged, so
                // colors alternate over the days shown.
                if (total > 0.01) {

                
                if (CorAtual == "#E2ECF8")
                {
                    CorAtual = "#GhostWhite";
                }
                else
                {
                    CorAtual = "#E2ECF8";
                }

                    // Data keeps the first 10 characters of the date text, the date part in a
                    // dd/MM/yyyy culture.
                    ItemsDaLista.Add(new DetalhaPgtoPorDiaConsulta()
                    {
                        CorFundo = CorAtual,
                        Data = DataConsulta.ToString().Substring(0, 10),
                        ValorTotal = total.ToString("C"),
                        ValorDinheiro = dipregas.ToString("C"),
                        ValorCheque = chepregas.ToString("C"),
                        ValorCartao = carpregas.ToString("C"),
                        ValorDeposito = deppregas.ToString("C")
                    });
                }
            }
        }
    }
}
