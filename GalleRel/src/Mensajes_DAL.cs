/*
 * Reads and updates the Mensajes table. ObtenerMensajes returns ID_Mensaje, Campo and Mensaje as a
 * DataTable. ObtenerListMensajes reads all columns through a data reader into Mensajes_DL objects.
 * UpdateAll changes one message's text and author by ID. Convert_DT_List maps a DataTable with
 * those three columns into the same objects, but it returns null for a missing or empty table. The
 * two mapping paths treat NULL text differently, so the choice between them matters.
 */
using NorveVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace GalleRel
{
    public class Mensajes_DAL : BaseDAL
    {
        public Mensajes_DAL() { }
        /// <summary>
        /// The result is sorted alphabetically by message text, not by ID.
        /// </summary>
        public DataTable ObtenerMensajes()
        {
            try
            {
                string sql = "SELECT ID_Mensaje, Campo, Mensaje FROM Mensajes ORDER BY Mensaje";
                DataTable dt = GetDataTable(sql);
                return dt;
            }
            catch (Exception e)
            { throw new Exception("Mensajes_DAL.ObtenerMensajes: " + e.Message, new Exception()); }
        }
        /// <summary>
        /// Only Mensaje and ModificadoPor change; Campo is left as stored.
        /// </summary>
        public int UpdateAll(Mensajes_DL objMensajeDL)
        {
            string strSql = "";

            strSql += "Update Mensajes SET Mensaje = @mensaje, ModificadoPor = @usuario WHERE ID_Mensaje = @id";

            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = strSql;
            try
            {
                objCmd.Parameters.Add("@id", SqlDbType.Int).Value = objMensajeDL.ID_Mensaje;
                // An empty text is stored as NULL.
                objCmd.Parameters.Add("@mensaje", SqlDbType.VarChar).Value = objMensajeDL.Mensaje.Equals(string.Empty) ? DBNull.Value : (object)objMensajeDL.Mensaje;
                // The same empty-to-NULL rule applies to the author. A null string would throw on
                // Equals before the query runs, and that error is wrapped with this method's
                // label.
                objCmd.Parameters.Add("@usuario", SqlDbType.VarChar).Value = objMensajeDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (object)objMensajeDL.ModificadoPor;

                int filasAfectadas = ExecuteNoneQuery(objCmd);
                return filasAfectadas;
            }
            catch (Exception ex)
            { throw new Exception("Mensajes_DAL.UpdateAll: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Reads by column position from SELECT *, so the table's first three columns must be
        /// ID_Mensaje as int, then Campo and Mensaje as strings; any further columns are ignored.
        /// </summary>
        public List<Mensajes_DL> ObtenerListMensajes()
        {
            List<Mensajes_DL> lstMensajesDL = new List<Mensajes_DL>();
            string strSql = string.Format("SELECT * FROM Mensajes");
            try
            {
                SqlCommand objCmd = new SqlCommand();
                objCmd.CommandType = CommandType.Text;
                objCmd.CommandText = strSql;

                using (SqlDataReader dr = ExecuteReader(objCmd))
                {
                    while (dr.Read())
                    {
                        Mensajes_DL mensajesDL = new Mensajes_DL();
                        mensajesDL.ID_Mensaje = dr.GetInt32(0);
                        // A NULL or empty Campo or Mensaje leaves the property at its
                        // default.
                        if (!dr.IsDBNull(1) && !string.IsNullOrEmpty(dr.GetString(1))) mensajesDL.Campo = dr.GetString(1);
                        if (!dr.IsDBNull(2) && !string.IsNullOrEmpty(dr.GetString(2))) mensajesDL.Mensaje = dr.GetString(2);
                        lstMensajesDL.Add(mensajesDL);
                    }
                    dr.Close();
                }
                return lstMensajesDL;
            }
            catch (Exception ex)
            { throw new Exception("Mensajes_DAL.ObtenerListMensajes: " + ex.Message, new Exception()); }
        }
        private List<Mensajes_DL> Convert_DT_List(DataTable dt)
        {
            List<Mensajes_DL> lstMensajesDL = null;
            // Returns null, not an empty list, for a null or row-less table, so callers have to
            // check for null.
            if (dt == null || dt.Rows.Count.Equals(0)) return lstMensajesDL;
            lstMensajesDL = new List<Mensajes_DL>();
            foreach (DataRow oRow in dt.Rows)
            {
                Mensajes_DL mensajesDL = new Mensajes_DL();
                // The ID is converted through its string form, so a NULL ID becomes an empty
                // string and makes Convert.ToInt32 throw.
                mensajesDL.ID_Mensaje = Convert.ToInt32(oRow["ID_Mensaje"].ToString());
                // A NULL Campo or Mensaje becomes an empty string through DBNull.ToString.
                // ObtenerListMensajes instead leaves the property at its default in that case.
                mensajesDL.Campo = oRow["Campo"].ToString();
                mensajesDL.Mensaje = oRow["Mensaje"].ToString();
                lstMensajesDL.Add(mensajesDL);
            }
            return lstMensajesDL;
        }
    }
}
