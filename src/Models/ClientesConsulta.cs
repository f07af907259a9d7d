/*
 * Plain client row kept as strings: IdCliente, NomeDoCliente and a CorFundo value.
 */
namespace SysaVan.Models
{
    public class ClientesConsulta
    {
        public string IdCliente { get; set; }
        public string NomeDoCliente { get; set; }
        public string CorFundo { get; set; }
    }
}
