/*
 * Plain order row kept as strings: combined DadosPedido text, idpedido, Endereco and CorFundo.
 */
namespace SysaVan.Models
{
    public class PedidosConsulta
    {
        public string DadosPedido { get; set; }
        public string CorFundo { get; set; }
        public string idpedido { get; set; }
        public string Endereco { get; set; }
    }
}
