/*
 * Holds one personalised-kit item row entirely as strings: DescricaoProduto, Quantidade, CorFundo
 * and iditem.
 */
using Xamarin.Forms;

namespace SysaVan.Models
{
    public class CadKitPersonalizadoConsulta
    {
        public string DescricaoProduto { get; set; }
        public string Quantidade { get; set; }
        public string CorFundo { get; set; }
        public string iditem { get; set; }
    }
}
