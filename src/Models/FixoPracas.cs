/*
 * Plain praca row kept as strings: IdPraca, NomePraca and CorFundo.
 */
namespace SysaVan.Models
{
    public class FixoPracas
    {
        public string IdPraca { get; set; }
        public string NomePraca { get; set; }
        public string CorFundo { get; set; }
    }
}
