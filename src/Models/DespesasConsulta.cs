/*
 * Plain expense row kept as strings: IdDespesa, a single DadosDespesa text and CorFundo.
 */
namespace SysaVan.Models
{
    public class DespesasConsulta
    {
        public string IdDespesa { get; set; }
        public string DadosDespesa { get; set; }
        public string CorFundo { get; set; }
    }
}
