/*
 * Plain kit row kept as strings: IdKit, IdentificacaoKit and CorFundo.
 */
namespace SysaVan.Models
{
    public class KitsPersonalNovosNuvem
    {
        public string IdKit { get; set; }
        public string IdentificacaoKit { get; set; }
        public string CorFundo { get; set; }
    }
}
