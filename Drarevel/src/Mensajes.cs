/*
 * Loads Campo/Mensaje rows into one shared dictionary.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Drarevel
{
    public static class Mensajes
    {
        public static Dictionary<string, string> Diccionario = new Dictionary<string, string>();
        public static Dictionary<string, string> GetDict(DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                // Add throws on duplicate keys, including those left from earlier calls.
                Diccionario.Add(row["Campo"].ToString(), row["Mensaje"].ToString());
            }
            return Diccionario;
        }
    }
}
