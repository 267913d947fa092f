/*
 * Builds the fixed "~V" header line, whose third field names the FIEBDC-3 format version. All six
 * values are constants, and ToString joins them with bars and ends with a trailing bar.
 */
using System;

namespace NorveVia.Presto
{
    public class RegTipoPropiedadYVersion
    {
        private const String _ComienzoLinea_01 = "~V";
        private const String _PROPIEDAD_ARCHIVO_02 = "SOFT S.A.";
        private const String _VERSION_FORMATO_03 = "FIEBDC-3/2016";
        private const String _PROGRAMA_EMISION_04 = "Presto 8.8";
        private const String _CABECERA_05 = "";
        private const String _JUEGO_CARACTERES_06 = "ANSI";

        public String ComienzoLinea_01
        {
            get { return _ComienzoLinea_01; }
        }

        public String PROPIEDAD_ARCHIVO_02
        {
            get { return _PROPIEDAD_ARCHIVO_02; }
        }

        public String VERSION_FORMATO_03
        {
            get { return _VERSION_FORMATO_03; }
        }

        public String PROGRAMA_EMISION_04
        {
            get { return _PROGRAMA_EMISION_04; }
        }

        public String CABECERA_05
        {
            get { return _CABECERA_05; }
        }

        public String JUEGO_CARACTERES_06
        {
            get { return _JUEGO_CARACTERES_06; }
        }

        public override string ToString()
        {
            // CABECERA_05 is empty, so two bars appear side by side before the character set name.
            // Dropping that empty field would move the character set into the header position.
            return ComienzoLinea_01 + "|" + PROPIEDAD_ARCHIVO_02 + "|" + VERSION_FORMATO_03 + "|" + PROGRAMA_EMISION_04 + "|" + CABECERA_05 + "|" + JUEGO_CARACTERES_06 + "|";
        }

    }


}
