/*
 * Reads and writes rows of the Estadisticas table (a client id, a date and a project count)
 * through the connection and query helpers of BaseDAL. SelectAll loads the whole table. Insert and
 * Update(EstadisticaDL) each send one parameterised command built from an EstadisticaDL.
 * Update(DataTable) pushes a batch of changed rows through a SqlDataAdapter. Failures are rethrown
 * as a plain Exception whose message starts with a method tag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NorveVia;

namespace GalleRel
{
    public class EstadisticasDAL : BaseDAL
    {
        public EstadisticasDAL()
            : base()
        {

        }

        /// <summary>
        /// Loads every column and row of Estadisticas through base.GetDataTable, with no filter or
        /// ordering.
        /// </summary>
        public DataTable SelectAll()
        {
            DataTable dtEstadisticas;

            try
            {
                string strQuery;

                strQuery = "SELECT * From Estadisticas";
                dtEstadisticas = base.GetDataTable(strQuery);

                return dtEstadisticas;
            }

            catch (Exception ex)
            {
                // The new Exception keeps only the original message text; the original type and
                // stack trace are lost because the inner exception passed is a fresh empty one.
                throw new Exception("EstadisticasDAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Adds one row from the object's Id_cliente (sent as a GUID), Fecha and
        /// Cantidad_proyectos, and returns whatever base.ExecuteNoneQuery returns.
        /// </summary>
        public int Insert(EstadisticaDL estadisticaDL)
        {
            try
            {
                string strQuery;

                strQuery = "Insert Into Estadisticas " +
                          "(id_cliente, fecha, cantidad_proyectos) " +
                          "Values " +
                          "(@id_cliente, @fecha, @cantidad_proyectos) ";

                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;
                sqlCmd.Parameters.Add("@id_cliente", SqlDbType.UniqueIdentifier).Value = estadisticaDL.Id_cliente;
                sqlCmd.Parameters.Add("@fecha", SqlDbType.DateTime).Value = estadisticaDL.Fecha;
                sqlCmd.Parameters.Add("@cantidad_proyectos", SqlDbType.Int).Value = estadisticaDL.Cantidad_proyectos;

                int retVal = base.ExecuteNoneQuery(sqlCmd);
                return retVal;
            }

            catch (Exception ex)
            {
                throw new Exception("EstadisticasDAL.InsertVersion: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// The adapter is built from a select on Estadisticas that returns no rows. The DataTable's
        /// row states decide which rows the adapter tries to write.
        /// </summary>
        public void Update(DataTable dtEstadisticas)
        {
            try
            {
                // The adapter commands below are all bound to SqlConn, so the base connection is
                // opened first.
                base.OpenSqlConnection();

                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = SqlConn;
                sqlCmd.CommandText = "Select * from Estadisticas where 1=2";

                SqlDataAdapter dataAdapter = new SqlDataAdapter(sqlCmd);

                // Added rows run this InsertCommand and Modified rows run the UpdateCommand below,
                // while Unchanged rows are skipped; no DeleteCommand is set, so a row in the
                // Deleted state makes the adapter throw.
                dataAdapter.InsertCommand = new SqlCommand("Insert Into Estadisticas " +
                          "(id_cliente, fecha, cantidad_proyectos) " +
                          "Values " +
                          "(@id_cliente, @fecha, @cantidad_proyectos) ", SqlConn);
                // Each parameter takes its value from the DataTable column named in its last
                // argument, so the table passed in needs id_cliente, fecha and cantidad_proyectos
                // columns.
                dataAdapter.InsertCommand.Parameters.Add("@id_cliente", SqlDbType.UniqueIdentifier, 0, "id_cliente");
                dataAdapter.InsertCommand.Parameters.Add("@fecha", SqlDbType.DateTime, 0, "fecha");
                dataAdapter.InsertCommand.Parameters.Add("@cantidad_proyectos", SqlDbType.Int, 0, "cantidad_proyectos");

                // Rows are matched on id_cliente and fecha taken from the row's current values, so
                // only the count changes; if a row's key columns were edited, the WHERE looks for
                // the new key.
                dataAdapter.UpdateCommand = new SqlCommand("Update Estadisticas set " +
                           "cantidad_proyectos = @cantidad_proyectos " +
                           "WHERE id_cliente = @id_cliente and fecha = @fecha", SqlConn);
                dataAdapter.UpdateCommand.Parameters.Add("@id_cliente", SqlDbType.UniqueIdentifier, 0, "id_cliente");
                dataAdapter.UpdateCommand.Parameters.Add("@fecha", SqlDbType.DateTime, 0, "fecha");
                dataAdapter.UpdateCommand.Parameters.Add("@cantidad_proyectos", SqlDbType.Int, 0, "cantidad_proyectos");

                // Update using the DataTable.
                dataAdapter.Update(dtEstadisticas);
            }
            catch (Exception ex)
            {
                throw new Exception("EstadisticasDAL.Insert: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Finds the row by id_cliente and fecha and sets its columns from the object; the key
        /// columns get back the same values the WHERE matched on, so in effect only
        /// cantidad_proyectos changes.
        /// </summary>
        public int Update(EstadisticaDL estadisticaDL)
        {
            try
            {
                string strQuery;

                strQuery = "Update Estadisticas set " +
                           "id_cliente = @id_cliente ," +
                           "fecha = @fecha, " +
                           "cantidad_proyectos = @cantidad_proyectos " +
                            "WHERE id_cliente = @id_cliente and fecha = @fecha";

                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;
                sqlCmd.Parameters.Add("@id_cliente", SqlDbType.UniqueIdentifier).Value = estadisticaDL.Id_cliente;
                sqlCmd.Parameters.Add("@fecha", SqlDbType.DateTime).Value = estadisticaDL.Fecha;
                sqlCmd.Parameters.Add("@cantidad_proyectos", SqlDbType.Int).Value = estadisticaDL.Cantidad_proyectos;

                int retVal = base.ExecuteNoneQuery(sqlCmd);
                return retVal;
            }

            catch (Exception ex)
            {
                throw new Exception("EstadisticasDAL.InsertVersion: " + ex.Message, new Exception());
            }
        }

        public int Delete(EstadisticaDL estadisticaDL)
        {
            return 0;
        }        
    }
}
