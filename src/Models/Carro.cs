/*
 * Binds a car record to a view through property-change notifications and a command that reads and
 * rewrites a row in the local SQLite clientes table keyed by CarroId. Running TesteBt derives a
 * number from the matching row, shows it in NomeCarro and writes it into that row's nome.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SQLite;
using Xamarin.Forms;

namespace SysaVan.Models
{
    public class Carro : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void Notificar([CallerMemberName]string prop = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        public int CarroId { get; set; }
        public string Modelo { get; set; }
        public int Ano { get; set; }
        public string Foto { get; set; }

        private string _NomeCarro;
        public string NomeCarro
        {
            get => _NomeCarro;
            set
            {
                _NomeCarro = value;
                // Raises PropertyChanged so bound views refresh; the other properties do not
                // notify.
                Notificar();
            }
        }
        public ICommand TesteBt { get; private set; }
        Conexao con = new Conexao();
        public Carro()
        {
            TesteBt = new Command(TesteBtCmd);
        }

        private void TesteBtCmd()
        {
          
            con.AbrirConSqLite();
            con.consqlite.CreateTable<Conexao.clientes>();
            
            var getec2 = con.consqlite.Query<Conexao.clientes>("select * from clientes where id = " + CarroId).ToList();
            // Keeps the Id of the last matching row, or 0 when none match, then adds 2; for
            // CarroId 5 with a matching row this gives NomeCarro "Teste7".
            double id = 0;
            foreach (var item in getec2)
            {
                id = item.Id;
            }

            id += 2;
            NomeCarro = "Teste" + id;
            con.AbrirConSqLite();
            // Find returns null instead of throwing when no row has that key, so the update is
            // then skipped.
            var m1 = con.consqlite.Find<Conexao.clientes>(CarroId);
            if (m1 != null)
            {
                m1.nome = id + "Teste";
                con.consqlite.Update(m1);
            }
        }
    }
}
