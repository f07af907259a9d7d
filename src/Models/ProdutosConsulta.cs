/*
 * Product search row filled by ProdutosConsultaViewModel: idprodutos, DadosProduto, one codbarras
 * ("0" when none) and CorFundo, all strings.
 */
namespace SysaVan.Models
{
    public class ProdutosConsulta
    {
        public string DadosProduto { get; set; }
        public string CorFundo { get; set; }
        public string idprodutos { get; set; }
        public string codbarras { get; set; }
    }
}
