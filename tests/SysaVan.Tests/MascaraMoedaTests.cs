/*
 * Checks that typing digits into an Entry with the MascaraMoeda behaviour formats them as reais,
 * and that PagamentoPepino's private converter reads that text back as centavos.
 */
using System.Reflection;
using Xamarin.Forms;
using Xunit;

namespace SysaVan.Tests
{
    /// <summary>The money mask of the payment entries and the pages' read-back of its text.</summary>
    public class MascaraMoedaTests
    {
        [Fact]
        public void DigitosDigitadosViramReaisQueAPaginaLeEmCentavos()
        {
            var entry = new Entry();
            entry.Behaviors.Add(new MascaraMoeda());
            foreach (char digito in "123456")
            {
                // Appending one digit at a time lets the behaviour reformat after each change, as
                // typing would.
                entry.Text += digito;
            }
            Assert.Equal("R$ 1.234,56", entry.Text);

            var converte = typeof(PagamentoPepino).GetMethod("ConverterReaisParaDecimal", BindingFlags.NonPublic | BindingFlags.Static);
            // The converter is private static, so it is found by reflection. "R$ 1.234,56" reads
            // back as 123456 centavos.
            Assert.Equal(123456, converte.Invoke(null, new object[] { entry.Text }));
        }
    }
}
