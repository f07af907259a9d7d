/*
 * Keeps one Bluetooth LE peripheral and a name in static fields, shared by all callers through
 * getters and setters that do no checks.
 */
using Shiny.BluetoothLE;

namespace SysaVan
{
    public static class DadosGlobal
    {
        private static IPeripheral _impressoraselecionada;
        private static string _nomeimpressoraselecionada;

        public static IPeripheral impressoraselecionada
        {
            get
            {
                return _impressoraselecionada;
            }

            set
            {
                _impressoraselecionada = value;
            }
        }

        /// <summary>
        /// Set independently of the peripheral; nothing keeps the two matching, and both start
        /// null.
        /// </summary>
        public static string nomeimpressoraselecionada
        {
            get
            {
                return _nomeimpressoraselecionada;
            }

            set
            {
                _nomeimpressoraselecionada = value;
            }
        }
    }
}
