/*
 * Order row kept as strings: ids and display names for the pedido, carga, praca, cliente and
 * vendedor, the DataRetorno text and CorFundo, so ids compare as text, not numbers.
 */
namespace SysaVan.Models
{
    public class FixoPedidosConsulta
    {
        public string IdPedido { get; set; }
        public string IdCarga { get; set; }
        public string IdPraca { get; set; }
        public string NomePraca { get; set; }
        public string IdCliente { get; set; }
        public string NomeCliente { get; set; }
        public string DataRetorno { get; set; }
        public string Idvendedor { get; set; }
        public string NomeVendedor { get; set; }
        public string CorFundo { get; set; }
    }
}
