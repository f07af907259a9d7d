/*
 * Plain row kept as strings: IdReceber, IdCliente, NomeCliente, Valor as text, and CorFundo.
 */
namespace SysaVan.Models
{
    public class FixoPepinosConsulta
    {
        public string IdReceber { get; set; }
        public string IdCliente { get; set; }
        public string Valor { get; set; }
        public string NomeCliente { get; set; }
        public string CorFundo { get; set; }
    }
}
