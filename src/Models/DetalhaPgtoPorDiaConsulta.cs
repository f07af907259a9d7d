/*
 * One row per Data with ValorTotal plus ValorDinheiro, ValorCheque, ValorCartao and ValorDeposito,
 * all held as strings, so any sum must parse them first.
 */
namespace SysaVan.Models
{
    public class DetalhaPgtoPorDiaConsulta
    {
        public string Data { get; set; }
        public string ValorTotal { get; set; }
        public string ValorDinheiro { get; set; }
        public string ValorCheque { get; set; }
        public string ValorCartao { get; set; }
        public string ValorDeposito { get; set; }
        public string CorFundo { get; set; }
    }
}
