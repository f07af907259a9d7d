using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SysaVan
{
    /// <summary>
    /// Currency mask for money entries: the digits typed are centavos, shown as "R$ 1.234,56",
    /// the text the pages' ConverterReaisParaDecimal reads back. An entry with no digits is left empty.
    /// </summary>
    public class MascaraMoeda : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += FormataValor;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= FormataValor;
            base.OnDetachingFrom(entry);
        }

        void FormataValor(object sender, TextChangedEventArgs args)
        {
            var entry = (Entry)sender;
            string texto = Formata(args.NewTextValue);
            if (entry.Text != texto)
            {
                entry.Text = texto;
            }
        }

        static string Formata(string valor)
        {
            string digitos = new string((valor ?? "").Where(char.IsDigit).ToArray());
            if (digitos.Length == 0)
            {
                return "";
            }
            decimal centavos = decimal.Parse(digitos, CultureInfo.InvariantCulture);
            // Separators written out, so the text is the same on any phone culture.
            var formato = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };
            return "R$ " + (centavos / 100).ToString("N2", formato);
        }
    }
}
