/*
 * Summary line for an order with nome, quantidade, VUnit and Total as strings, each numeric column
 * paired with its own Titulo property, so every row carries its heading texts.
 */
namespace SysaVan.Models
{
    public class ConfirmcaoPedidoResumo
    {
        public string nome { get; set; }
        public string quantidade { get; set; }
        public string VUnit { get; set; }
        public string Total { get; set; }
        public string TituloQuant { get; set; }
        public string TituloVunit { get; set; }
        public string TituloTotal { get; set; }
    }
}
