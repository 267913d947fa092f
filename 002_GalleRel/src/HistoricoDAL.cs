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

        /// <summary>
        /// The result is newest first. fechaDesde is used with its time part as given.
        /// </summary>
        public DataTable ObtenerHistorico(DateTime fechaDesde, DateTime fechaHasta)
        {
            string strSQL = "SELECT * FROM LogHistoricoCambios WHERE Fecha >= @fechaDesde AND Fecha <= @fechaHasta ORDER BY Fecha DESC";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                sqlcomm.Parameters.Add("@fechaDesde", SqlDbType.DateTime).Value = fechaDesde;

                // Subtracting 1 hour and then adding 23 hours moves the upper bound 22 hours
                // later. For example, a fechaHasta at 00:00 becomes 22:00 of that same day.
                // Entries after 22:00 on that day are not included.
                TimeSpan ts = new TimeSpan(0, 1, 00, 00);
                fechaHasta = fechaHasta.Subtract(ts);
                sqlcomm.Parameters.Add("@fechaHasta", SqlDbType.DateTime).Value = fechaHasta.AddHours(23);

                DataTable dt = this.GetDataTable(sqlcomm);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Historico_DAL.ObtenerHistorico: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// The list of table names comes from the view vTablasActualizar, ordered by name.
        /// </summary>
        public DataTable ObtenerNombresTablas()
        {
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

        /// <summary>
        /// Same as ObtenerHistorico, but limited to a single table.
        /// </summary>
        public DataTable ObtenerHistoricoFecha(string tabla, DateTime fechaDesde, DateTime fechaHasta)
        {
            string strSQL = "SELECT * FROM LogHistoricoCambios WHERE Fecha >= @fechaDesde AND Fecha <= @fechaHasta AND Tabla = @tabla ORDER BY Fecha DESC";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                sqlcomm.Parameters.Add("@tabla", SqlDbType.VarChar).Value = tabla;

                // Unlike ObtenerHistorico, the lower bound here is cut to midnight of fechaDesde.
                sqlcomm.Parameters.Add("@fechaDesde", SqlDbType.DateTime).Value = fechaDesde.Date;

                TimeSpan ts = new TimeSpan(0, 1, 00, 00);
                // As in ObtenerHistorico, a fechaHasta at 00:00 becomes 22:00 of the same day.
                fechaHasta = fechaHasta.Subtract(ts);
                sqlcomm.Parameters.Add("@fechaHasta", SqlDbType.DateTime).Value = fechaHasta.AddHours(23);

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
                // Values are passed as given. A null property value would leave its parameter
                // without a value.
                sqlcomm.Parameters.Add("@tipo", SqlDbType.VarChar).Value = objHistoricoDL.Tipo;
                sqlcomm.Parameters.Add("@tabla", SqlDbType.VarChar).Value = objHistoricoDL.Tabla;
                sqlcomm.Parameters.Add("@valorOriginal", SqlDbType.VarChar).Value = objHistoricoDL.ValorOriginal;
                sqlcomm.Parameters.Add("@valorNuevo", SqlDbType.VarChar).Value = objHistoricoDL.ValorNuevo;
                // The date is sent as text produced by DateTime.ToString(), so its format follows
                // the current culture. The server must be able to read that format to store it in
                // Fecha.
                sqlcomm.Parameters.Add("@fecha", SqlDbType.VarChar).Value = (objHistoricoDL.Fecha).ToString();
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
        /// Both bounds are inclusive and are used exactly as given. No 22-hour shift is applied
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
                sqlcomm.Parameters.Add("@fechaDesde", SqlDbType.DateTime).Value = fechaDesde;
                sqlcomm.Parameters.Add("@fechaHasta", SqlDbType.DateTime).Value = fechaHasta;

                int intResult = this.ExecuteNoneQuery(sqlcomm);

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Historico_DAL.Delete: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Only Observacion is changed. Every other column of the log entry keeps its value.
        /// Returns 0 when no entry has that ID_Historico.
        /// </summary>
        public int Update(HistoricoDL objHistoricoDL)
        {

            string strSQL = "";
            strSQL = strSQL + "UPDATE LogHistoricoCambios SET Observacion = @Observacion\r\n                            WHERE ID_Historico = @IdHistorico";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                sqlcomm.Parameters.Add("@IdHistorico", SqlDbType.Int).Value = objHistoricoDL.ID_Historico;
                sqlcomm.Parameters.Add("@Observacion", SqlDbType.VarChar).Value = objHistoricoDL.Observacion;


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
