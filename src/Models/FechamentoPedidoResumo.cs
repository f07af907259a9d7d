/*
 * Closing-summary line kept entirely as strings: nome, quantidade, quantidadeEntregue,
 * quantidadeDevolvida, VUnit and Total, each numeric value matched by a Titulo property for its
 * heading, plus a dadostodosvisiveis text.
 */
namespace SysaVan.Models
{
    public class FechamentoPedidoResumo
    {
        public string nome { get; set; }
        public string quantidade { get; set; }
        public string quantidadeEntregue { get; set; }
        public string quantidadeDevolvida { get; set; }
        public string VUnit { get; set; }
        public string Total { get; set; }
        public string TituloQuant { get; set; }
        public string TituloQuantEntregue { get; set; }
        public string TituloQuantDevolvida { get; set; }
        public string TituloVunit { get; set; }
        public string TituloTotal { get; set; }
        public string dadostodosvisiveis { get; set; }
    }
}
