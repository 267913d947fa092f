/*
 * Writes a "~T" line for one concept, using the index padded to three digits plus "#" as the
 * concept code; index 7 gives "~T|007#|".
 */
using System;

namespace NorveVia.Presto
{
    public class RegTipoTexto
    {
        private int _indice;
        private const String _ComienzoLinea_01 = "~T";
        private String _CODIGO_CONCEPTO_02 = String.Empty;
        private const String _TEXTO_DESCRIPTIVO_03 = "";

        public RegTipoTexto(int pIndice)
        { _indice = pIndice; }

        public String ComienzoLinea_01
        {
            get { return _ComienzoLinea_01; }
        }
        public String CODIGO_CONCEPTO_02
        {
            // Padding does not limit the length: index 1234 gives "1234#".
            get { return String.Format("{0}#", _indice.ToString("000")); }
        }
        public String TEXTO_DESCRIPTIVO_03
        {
            get { return _TEXTO_DESCRIPTIVO_03; }
        }
        public override string ToString()
        {
            return ComienzoLinea_01 + "|" + CODIGO_CONCEPTO_02 + "|";
        }
    }
}
