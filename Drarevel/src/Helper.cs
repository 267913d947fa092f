/*
 * Provides static helpers: escaping text for RTF, copying a budget UI object into a chapter data
 * object, cutting out the text between two markers, and probing whether a file can be opened.
 */
using NorveVia;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Drarevel
{
    public class Helper
    {
        public static string GetRtfUnicodeEscapedString(string s)
        {
            var sb = new StringBuilder();
            foreach (var c in s)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append(@"\" + c);
                else if (c <= 0x7f)
                    sb.Append(c);
                else
                    sb.Append("\\u" + Convert.ToUInt32(c) + "?");
            }
            return sb.ToString();
        }


        public static CapitulosDL ConvertToCapitulosDL(Presupuestos_UI pPresupuestos_UI)
        {
            CapitulosDL oCapitulosDL = null;

            // Null input yields null rather than an empty object.
            if (pPresupuestos_UI == null)
                return oCapitulosDL;

            oCapitulosDL = new CapitulosDL();

            oCapitulosDL.IDCapitulo = pPresupuestos_UI.IDCapitulo;
            oCapitulosDL.Lineas = pPresupuestos_UI.Lineas;
            oCapitulosDL.ModificadoPor = pPresupuestos_UI.ModificadoPor;
            oCapitulosDL.Nombre = pPresupuestos_UI.Nombre;
            oCapitulosDL.Orden = pPresupuestos_UI.Orden;

            return oCapitulosDL;
        }





        public static string stringBetween(string text, string textIni, string textFin)
        {
            string result = "";
            // Both searches ignore case, and the end search starts after the start marker; given
            // "a[Xb]" with markers "[x" and "]", iIni is 1+2=3, iFin is 4, and the result is "b".
            // Returns "" if either marker is missing.
            int iIni = text.IndexOf(textIni, StringComparison.InvariantCultureIgnoreCase);
            if (iIni != -1)
            {
                iIni = iIni + textIni.Length;
                int iFin = text.IndexOf(textFin, iIni, StringComparison.InvariantCultureIgnoreCase);
                if (iFin != -1)
                {
                    result = text.Substring(iIni, iFin - iIni);
                }
            }
            return result;
        }


        public static bool FileIsLocked(string filename, FileAccess file_access)
        {
            try
            {
                // A missing file counts as not locked.
                if (File.Exists(filename))
                {
                    FileStream fs = new FileStream(filename, FileMode.Open, file_access);
                    fs.Close();
                }
                return false;
            }
            catch (IOException ex)
            {
                // Only IOException means locked; other exceptions, such as access denied,
                // propagate.
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
