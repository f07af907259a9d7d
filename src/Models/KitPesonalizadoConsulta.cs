/*
 * Plain kit row kept as strings: Idkit, Identificacaokit and CorFundo.
 */
namespace SysaVan.Models
{
    public class KitPesonalizadoConsulta
    {
        public string Idkit { get; set; }
        public string Identificacaokit { get; set; }
        public string CorFundo { get; set; }

    }
}
