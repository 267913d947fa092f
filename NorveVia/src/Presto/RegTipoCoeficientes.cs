/*
 * Builds the fixed "~K" line of the exchange file. Every field is a constant, so each instance
 * produces the same text: "~K|\2\2\3\2\2\2\2\EUR\|0|".
 */
using System;

namespace NorveVia.Presto
{
    public class RegTipoCoeficientes
    {
        private const String _ComienzoLinea_01 = "~K";
        private const String _DN_0201 = "";
        private const String _DD_0202 = "2";
        private const String _DS_0203 = "2";
        private const String _DR_0204 = "3";
        private const String _DI_0205 = "2";
        private const String _DP_0206 = "2";
        private const String _DC_0207 = "2";
        private const String _DM_0208 = "2";
        private const String _DIVISA_0209 = "EUR";
        private const String _CI_03 = "0";

        public String ComienzoLinea_01
        {
            get { return _ComienzoLinea_01; }
        }
        public String DN_0201
        {
            get { return _DN_0201; }
        }
        public String DD_0202
        {
            get { return _DD_0202; }
        }
        public String DS_0203
        {
            get { return _DS_0203; }
        }
        public String DR_0204
        {
            get { return _DR_0204; }
        }
        public String DI_0205
        {
            get { return _DI_0205; }
        }
        public String DP_0206
        {
            get { return _DP_0206; }
        }
        public String DC_0207
        {
            get { return _DC_0207; }
        }
        public String DM_0208
        {
            get { return _DM_0208; }
        }
        public String DIVISA_0209
        {
            get { return _DIVISA_0209; }
        }
        public String CI_03
        {
            get { return _CI_03; }
        }
        public override string ToString()
        {
            // The backslash group starts with the empty DN_0201 value, so a backslash comes
            // straight after the bar. Values inside the group are separated by backslashes, and
            // the group ends with a backslash before its closing bar. CI_03 then forms its own
            // bar-delimited field.
            return ComienzoLinea_01 + "|" + DN_0201 + "\\" + DD_0202 + "\\" + DS_0203 + "\\" + DR_0204 + "\\" + DI_0205 + "\\" + DP_0206 + "\\" + DC_0207 + "\\" + DM_0208 + "\\" + DIVISA_0209 + "\\|" + CI_03 + "|";
        }
    }

}
