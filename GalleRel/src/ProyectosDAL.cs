/*
 * Lists, date-filters, deletes and copies rows of the Proyectos table through the BaseDAL helpers.
 * Both SELECTs and the copy INSERT build their column list from the shared columnas constant.
 * Because of this, the INSERT's VALUES list must follow the same order as that constant. A copy
 * takes its key from the current maximum plus one.
 */
using NorveVia;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GalleRel
{
    /// <summary>
    /// Data access for the Proyectos table (one row per project with its budget totals).
    /// </summary>
    public class ProyectosDAL : BaseDAL
    {
        /// <summary>
        /// Adding or reordering a column here also changes the INSERT in CopiarProyecto. Its VALUES
        /// list has to gain or move a matching parameter at the same position.
        /// </summary>
        private const string columnas = "IDProyecto, Descripcion, Fecha, AjustePrevio, Subtotal, PorcentajeImprevisto, Imprevisto, Total";

        public DataTable CargaProyectos()
        {
            try
            {
                // Rows are sorted newest first by Fecha.
                return GetDataTable("SELECT " + columnas + " FROM Proyectos ORDER BY Fecha DESC");
            }
            catch (Exception ex)
            { throw new Exception("ProyectosDAL.CargaProyectos: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public DataTable FiltroFechaProyectos(DateTime fechaDesde, DateTime fechaHasta)
        {
            // Both bounds compare full DateTime values. A fechaHasta at midnight therefore leaves
            // out rows stamped later on that same day.
            SqlCommand objCmd = new SqlCommand("SELECT " + columnas + " FROM Proyectos WHERE Fecha >= @fechaDesde AND Fecha <= @fechaHasta ORDER BY Fecha DESC");
            try
            {
                objCmd.Parameters.Add("@fechaDesde", SqlDbType.DateTime).Value = fechaDesde;
                objCmd.Parameters.Add("@fechaHasta", SqlDbType.DateTime).Value = fechaHasta;
                return GetDataTable(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("ProyectosDAL.FiltroFechaProyectos: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Only the Proyectos row with this IDProyecto is deleted; no other table is touched by
        /// this command.
        /// </summary>
        public int EliminarProyecto(int id)
        {
            SqlCommand objCmd = new SqlCommand("DELETE FROM Proyectos WHERE IDProyecto = @id");
            try
            {
                objCmd.Parameters.Add("@id", SqlDbType.Int).Value = id;
                return ExecuteNoneQuery(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("ProyectosDAL.EliminarProyecto: " + ex.Message, new Exception()); }
        }

        public int NumeroMaximoProyectos()
        {
            try
            {
                // An empty table gives 0, so the first copy gets ID 1. If the highest IDProyecto
                // is 41, the method returns 41 and CopiarProyecto inserts 42.
                return Convert.ToInt32(ExecuteScalar("SELECT CASE WHEN MAX(IDProyecto) IS NULL THEN 0 ELSE MAX(IDProyecto) END FROM Proyectos"));
            }
            catch (Exception ex)
            { throw new Exception("ProyectosDAL.NumeroMaximoProyectos: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Inserts a copy of the project under the next free ID and returns that ID.
        /// </summary>
        public int CopiarProyecto(ProyectosDL proyectosDL)
        {
            // The maximum is read by one command and the INSERT runs as a separate command
            // afterwards.
            int nuevoId = NumeroMaximoProyectos() + 1;
            SqlCommand objCmd = new SqlCommand("INSERT INTO Proyectos (" + columnas + ", ModificadoPor) VALUES (@id, @descripcion, @fecha, @ajustePrevio, @subtotal, @porcentajeImprevisto, @imprevisto, @total, @ModificadoPor)");
            try
            {
                objCmd.Parameters.Add("@id", SqlDbType.Int).Value = nuevoId;
                objCmd.Parameters.Add("@descripcion", SqlDbType.VarChar).Value = (object)proyectosDL.Descripcion ?? DBNull.Value;
                // The original Fecha is kept rather than the current time. The copy therefore
                // sorts beside its source in CargaProyectos and falls inside the same date
                // filters.
                objCmd.Parameters.Add("@fecha", SqlDbType.DateTime).Value = proyectosDL.Fecha;
                objCmd.Parameters.Add("@ajustePrevio", SqlDbType.Int).Value = proyectosDL.AjustePrevio;
                objCmd.Parameters.Add("@subtotal", SqlDbType.Int).Value = proyectosDL.Subtotal;
                objCmd.Parameters.Add("@porcentajeImprevisto", SqlDbType.Int).Value = proyectosDL.PorcentajeImprevisto;
                objCmd.Parameters.Add("@imprevisto", SqlDbType.Int).Value = proyectosDL.Imprevisto;
                objCmd.Parameters.Add("@total", SqlDbType.Int).Value = proyectosDL.Total;
                // The author comes from the inherited usuarioLogin, not from proyectosDL, so the
                // copy is credited to the current user.
                objCmd.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = usuarioLogin;
                ExecuteNoneQuery(objCmd);
                // The computed ID is returned without looking at the value ExecuteNoneQuery gives
                // back.
                return nuevoId;
            }
            catch (Exception ex)
            { throw new Exception("ProyectosDAL.CopiarProyecto: " + ex.Message, new Exception()); }
        }
    }
}
