/*
 * Maintains the EntidadResultadosTemp table: it deletes rows by target entity or by relation,
 * bulk-loads a DataTable, runs arbitrary SQL, and calls the stored procedure
 * CalcularValoresPreferentesEntidadPrimera. The deletes go through the inherited ExecuteNoneQuery
 * helper. The bulk load, the raw SQL and the procedure call run on the inherited SqlConn opened by
 * OpenSqlConnection. Exceptions from the database work are rethrown with a method label in front
 * of the original message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NorveVia;

namespace GalleRel
{
    public class EntidadResultadosTempDAL : BaseDAL
    {
        public EntidadResultadosTempDAL()
        {
        }

        /// <summary>
        /// Filters on ID_EntidadObjetivo, not ID_Entidad, and returns ExecuteNoneQuery's result.
        /// </summary>
        public int EliminarEntidad(int id_entidad)
        {
            string sql = "DELETE FROM EntidadResultadosTemp WHERE ID_EntidadObjetivo = " + id_entidad.ToString();

            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = sql;
            try
            {
                return ExecuteNoneQuery(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("EntidadResultadosTempDAL.EliminarEntidad: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Removes every row for one relation, whatever its target entity.
        /// </summary>
        public int EliminarRelacion(int id_relacion)
        {
            string sql = "DELETE FROM EntidadResultadosTemp WHERE ID_Relacion = " + id_relacion.ToString();

            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = sql;
            try
            {
                return ExecuteNoneQuery(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("EntidadResultadosTempDAL.EliminarRelacion: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Runs any SQL text with an 80-second timeout and returns 0 on success instead of a row
        /// count.
        /// </summary>
        public int UpdateDatatable(string sql)
        {
            this.OpenSqlConnection();
            SqlCommand command = new SqlCommand(sql, this.SqlConn);
            command.CommandTimeout = 80;

            try
            {
                command.ExecuteNonQuery();
                return 0;
            }
            catch (Exception ex)
            { throw new Exception("EntidadResultadosTempDAL.UpdateDatatable: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// SqlBulkCopy with no column mappings copies dt's columns to EntidadResultadosTemp by
        /// ordinal, so dt needs the table's columns in the same order with compatible types. It
        /// only inserts and never updates existing rows.
        /// </summary>
        public int UpdateDatatable(DataTable dt)
        {
            this.OpenSqlConnection();
            SqlBulkCopy copy = new SqlBulkCopy(this.SqlConn);
            copy.BulkCopyTimeout = 80;
            copy.DestinationTableName = "EntidadResultadosTemp";

            try
            {
                copy.WriteToServer(dt);

                return 0;
            }
            catch (Exception ex)
            { throw new Exception("EntidadResultadosTempDAL.UpdateDatatable: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Runs the procedure with a 360-second timeout, longer than the 80 seconds used elsewhere
        /// in these classes. It returns ExecuteNonQuery's count, which is -1 if the procedure sets
        /// NOCOUNT ON.
        /// </summary>
        public int CalcularValoresPreferentesEntidadPrimera()
        {
            try
            {
                this.OpenSqlConnection();
                SqlCommand objCmd = new SqlCommand();
                objCmd.CommandType = CommandType.StoredProcedure;
                objCmd.Connection = this.SqlConn;
                objCmd.CommandTimeout = 360;
                objCmd.CommandText = "CalcularValoresPreferentesEntidadPrimera";
                
                return objCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            { throw new Exception("EntidadResultadosTempDAL.CalcularValoresPreferentesEntidadPrimera: " + ex.Message, new Exception()); }
        }
    }
}
