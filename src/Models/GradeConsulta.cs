/*
 * Plain grade row kept as strings: DadosDaGrade text, CorFundo and idgrade.
 */
namespace SysaVan.Models
{
    public class GradeConsulta
    {
        public string DadosDaGrade { get; set; }
        public string CorFundo { get; set; }
        public string idgrade { get; set; }
    }
}
