/*
 * Holds one launched-item row as strings: Id, IdItemNoPedido, Descricao and CorFundo, with no
 * logic of its own.
 */
using Xamarin.Forms;

namespace SysaVan.Models
{
    public class ItensLancadosLeitorCodBarras
    {
        public string Id { get; set; }
        public string IdItemNoPedido { get; set; }
        public string Descricao { get; set; }
        public string CorFundo { get; set; }
    }
}
