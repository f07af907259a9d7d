using System.Linq;
using System.Collections.ObjectModel;
using SysaVan.Models;
using Xamarin.Forms;

namespace SysaVan.ViewModel
{
    /// <summary>
    /// Sample view model: two fixed cars followed by one entry per local client, with client fields
    /// placed in the car properties.
    /// </summary>
    public class CarrosViewModel
    {
        //Note que o nosso ViewModel retorna um ObservableCollection que é uma lista de Itens a serem exibidos na View - A Classe Carro é o model.
        public ObservableCollection<Carro> Items { get; set; }

        Conexao con = new Conexao();

        public CarrosViewModel()
        {
            // The two fixed entries always appear first, ahead of the client rows.
            Items = new ObservableCollection<Carro>
            {
                new Carro { CarroId = 1, Modelo = "Tesla Model S", Ano = 2015, NomeCarro = "Teste",
                Foto = "http://fotos-carros.example/imagens/carros/tesla1.jpg"},
                new Carro { CarroId = 2, Modelo = "Audi R8", Ano = 2016, NomeCarro = "Teste",
                Foto = "http://fotos-carros.example/imagens/carros/audir81.jpg" },
            };


            //TESTE CARREGAR CLIENTES NA VIEW
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();

            foreach (var con1 in con.consqlite.Query<Conexao.clientes>("select * from clientes order by nome"))
            {

                // Ano takes the client Id here, so the year shown is that number and not a year.
                Items.Add(new Carro
                {
                    CarroId = con1.Id,
                    Modelo = con1.nome,
                    Ano = con1.Id,
                    NomeCarro = "Teste",
                    Foto = "http://fotos-carros.example/imagens/carros/audir81.jpg"
                });
            }
            //FIM TESTE



        }
    }
}
