/*
 * Reads, adds, annotates and purges entries of the LogHistoricoCambios change log through the
 * BaseDAL helpers, binding every value as a typed parameter. The two read methods filter on Fecha
 * with an exclusive upper bound moved one day forward, ObtenerHistoricoFecha also filtering by
 * Tabla, and both list newest entries first. Insert adds one entry, Update rewrites only its
 * Observacion, and Delete removes a date range with both bounds taken as given. Errors are
 * rethrown as a plain Exception whose message starts with a class and method prefix.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using NorveVia;

namespace GalleRel
{
    public class HistoricoDAL : BaseDAL
    {
        #region Construcotr
        public HistoricoDAL()
            : base()
        {

        }
        #endregion

        #region Query

        public DataTable ObtenerHistorico(DateTime fechaDesde, DateTime fechaHasta)
        {
            // fechaDesde keeps its time of day here, so 10:30 skips earlier entries of that day,
            // while ObtenerHistoricoFecha truncates it; a fechaHasta with a time moves the bound
            // to that time the next day, so 15:00 admits entries until 15:00 of the following day.
            string strSQL = "SELECT * FROM LogHistoricoCambios WHERE Fecha >= @fechaDesde AND Fecha < @fechaHasta ORDER BY Fecha DESC";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                sqlcomm.Parameters.Add("@fechaDesde", SqlDbType.DateTime).Value = fechaDesde;

                // The exclusive upper bound is one day after fechaHasta. For example, a fechaHasta
                // at 00:00 includes every entry of that whole day.
                sqlcomm.Parameters.Add("@fechaHasta", SqlDbType.DateTime).Value = fechaHasta.AddDays(1);

                DataTable dt = this.GetDataTable(sqlcomm);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Historico_DAL.ObtenerHistorico: " + ex.Message, new Exception());
            }

        }

        public DataTable ObtenerNombresTablas()
        {
            // The view's columns are returned as they are; only a column called name is relied on,
            // for the ordering.
            string strSQL = "select * from vTablasActualizar order by name";
            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                DataTable dt = this.GetDataTable(sqlcomm);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Historico_DAL.ObtenerNombresTablas: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerHistoricoFecha(string tabla, DateTime fechaDesde, DateTime fechaHasta)
        {
            // Tabla must match exactly; a null tabla leaves the parameter value unset, which
            // SqlClient reports as a parameter that was not supplied.
            string strSQL = "SELECT * FROM LogHistoricoCambios WHERE Fecha >= @fechaDesde AND Fecha < @fechaHasta AND Tabla = @tabla ORDER BY Fecha DESC";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                sqlcomm.Parameters.Add("@tabla", SqlDbType.VarChar).Value = tabla;

                // Only the date part of fechaDesde is kept, so 10:30 on a day becomes 00:00 and
                // that whole first day is included.
                sqlcomm.Parameters.Add("@fechaDesde", SqlDbType.DateTime).Value = fechaDesde.Date;

                // As in ObtenerHistorico, a fechaHasta at 00:00 includes that whole day.
                sqlcomm.Parameters.Add("@fechaHasta", SqlDbType.DateTime).Value = fechaHasta.AddDays(1);

                DataTable dt = this.GetDataTable(sqlcomm);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Historico_DAL.ObtenerHistoricoFecha: " + ex.Message, new Exception());
            }

        }

        public int Insert(HistoricoDL objHistoricoDL)
        {

            string strSQL = "";
            strSQL = strSQL + "Insert Into LogHistoricoCambios ( Tipo, Tabla, ValorOriginal, ValorNuevo, Fecha, Usuario ) Values (@tipo, @tabla," +
                "@valorOriginal, @valorNuevo, @fecha,\r\n        @usuario ) ";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                // Each property is bound as given with no empty-to-NULL mapping; a null string
                // leaves the parameter value unset and SqlClient rejects the command, so absent
                // values need an empty string.
                sqlcomm.Parameters.Add("@tipo", SqlDbType.VarChar).Value = objHistoricoDL.Tipo;
                sqlcomm.Parameters.Add("@tabla", SqlDbType.VarChar).Value = objHistoricoDL.Tabla;
                sqlcomm.Parameters.Add("@valorOriginal", SqlDbType.VarChar).Value = objHistoricoDL.ValorOriginal;
                sqlcomm.Parameters.Add("@valorNuevo", SqlDbType.VarChar).Value = objHistoricoDL.ValorNuevo;
                // The date is sent as a DateTime value, so it does not depend on any culture format.
                sqlcomm.Parameters.Add("@fecha", SqlDbType.DateTime).Value = objHistoricoDL.Fecha;
                sqlcomm.Parameters.Add("@usuario", SqlDbType.VarChar).Value = objHistoricoDL.Usuario;

                int intResult = this.ExecuteNoneQuery(sqlcomm);

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Historico_DAL.Insert: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Both bounds are inclusive and are used exactly as given. No one-day extension is applied
        /// here, unlike in the read methods, so the same pair of dates can delete a wider or
        /// narrower range than it lists.
        /// </summary>
        public int Delete(DateTime fechaDesde, DateTime fechaHasta)
        {

            string strSQL = "";
            strSQL = strSQL + "DELETE FROM LogHistoricoCambios WHERE Fecha >= @fechaDesde AND Fecha <= @fechaHasta ";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                // For example fechaDesde 1 March 00:00 and fechaHasta 31 March 00:00 keep every
                // entry logged later on 31 March, while the read methods given the same dates list
                // that whole day.
                sqlcomm.Parameters.Add("@fechaDesde", SqlDbType.DateTime).Value = fechaDesde;
                sqlcomm.Parameters.Add("@fechaHasta", SqlDbType.DateTime).Value = fechaHasta;

                // Returns the number of log entries deleted, 0 when none fall in the range.
                int intResult = this.ExecuteNoneQuery(sqlcomm);

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Historico_DAL.Delete: " + ex.Message, new Exception());
            }
        }

        public int Update(HistoricoDL objHistoricoDL)
        {

            string strSQL = "";
            // Only Observacion changes; the logged values, date, table and user stay as recorded.
            strSQL = strSQL + "UPDATE LogHistoricoCambios SET Observacion = @Observacion\r\n                            WHERE ID_Historico = @IdHistorico";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                sqlcomm.Parameters.Add("@IdHistorico", SqlDbType.Int).Value = objHistoricoDL.ID_Historico;
                sqlcomm.Parameters.Add("@Observacion", SqlDbType.VarChar).Value = objHistoricoDL.Observacion;


                // A result of 0 means no entry has that ID_Historico.
                int intResult = this.ExecuteNoneQuery(sqlcomm);

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Historico_DAL.Update: " + ex.Message, new Exception());
            }
        }

        #endregion
    }
}
