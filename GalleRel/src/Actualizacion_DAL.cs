/*
 * Copies table data from a server DataSet into a local SQL Server database, and reads and writes
 * the local version and update records. Every query and command runs on the one SqlConn, through
 * the wrapper helpers near the top. The bulk-load methods open the connection, begin a
 * transaction, empty a table with TRUNCATE or DELETE, refill it with SqlBulkCopy and commit.
 * CrearTablaTemp snapshots the foreign keys into a Restricciones table, PrepararTablas drops them
 * before truncating, and InsertarRestricciones can rebuild them row by row. CrearProcFunc drops
 * stored procedures, functions and views and recreates them from stored definition text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using NorveVia;
using System.Configuration;

namespace GalleRel
{
    /// <summary>
    /// All methods share one connection, read from the "JaldetiaAmikitConnectionStringLocal" entry.
    /// Helpers close it after each call unless a transaction is active, so callers that hold a
    /// transaction must keep it open until they commit.
    /// </summary>
    public class Actualizacion_DAL
    {
        /// <summary>
        /// Every command built in this class is attached to this one connection, so a transaction
        /// begun on it must be passed to each helper that runs under it.
        /// </summary>
        protected SqlConnection SqlConn;

        public Actualizacion_DAL()
        {
            string connectionString = string.Empty;
            if (SqlConn == null)
            {
                SqlConn = new SqlConnection();
                // ConfigurationManager returns null for a missing entry, so a connection string
                // absent from the configuration file makes this line throw NullReferenceException.
                SqlConn.ConnectionString = ConfigurationManager.ConnectionStrings["JaldetiaAmikitConnectionStringLocal"].ConnectionString;
            }
        }

        public void OpenSqlConnection()
        {
            // Checking the state lets callers open repeatedly without the
            // InvalidOperationException that Open raises on a connection that is already open.
            if (SqlConn.State != ConnectionState.Open)
            {
                SqlConn.Open();
            }
        }

        public void CloseSqlConnection()
        {
            // Only an open connection is closed; a broken or still-connecting connection is left
            // in its state.
            if (SqlConn.State == ConnectionState.Open)
            {
                SqlConn.Close();
            }
        }

        private static string QuoteName(string name)
        {
            // Wraps an identifier in brackets and doubles any closing bracket, so the name cannot
            // end the quoted part early; for example a]b becomes [a]]b] and null becomes [].
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Creates a new DataSelect managed table based on the SqlCommand parameter.
        /// </summary>
        /// <param name="SqlComm">The SqlCommand to be executed for the managed table.</param>
        /// <returns>A managed table containing the info from the Select statement.</returns>
        public DataTable GetDataTable(SqlCommand SqlComm)
        {
            try
            {
                // No explicit open is needed, because Fill opens a closed connection itself and
                // returns it to the closed state afterwards.
                SqlComm.Connection = SqlConn;
                SqlDataAdapter da = new SqlDataAdapter(SqlComm);
                DataTable table = new DataTable();
                da.Fill(table);
                return table;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Creates a new DataSelect managed table based on the SqlCommand parameter.
        /// </summary>
        public DataSet GetDataSet(SqlCommand SqlComm)
        {
            try
            {
                SqlComm.Connection = SqlConn;
                SqlDataAdapter da = new SqlDataAdapter(SqlComm);
                DataSet tableSet = new DataSet();
                // Fill creates one DataTable per result set, so a batch of several SELECT
                // statements yields several tables in the set.
                da.Fill(tableSet);
                return tableSet;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Executes operationsets that should return no values like Update or Delete.
        /// </summary>
        /// <param name="SqlComm">The SqlCommand to be executed.</param>
        /// <returns>Returns the number of rows affected by the operation.</returns>
        public int ExecuteNoneQuery(SqlCommand SqlComm)
        {
            try
            {
                // The connection is opened here and, in the finally block, closed only when the
                // command has no transaction, so later statements of the same transaction still
                // find it open.
                OpenSqlConnection();
                SqlComm.Connection = SqlConn;
                // For statements that report no row count, such as ALTER or TRUNCATE,
                // ExecuteNonQuery returns -1 rather than a number of rows.
                int rowsAffected = SqlComm.ExecuteNonQuery();
                return rowsAffected;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (SqlComm.Transaction == null)
                    CloseSqlConnection();
            }
        }
        /// <summary>
        /// Executes operations like sum, count, average, etc.
        /// </summary>
        /// <param name="SqlComm">The SqlCommand to be executed.</param>
        /// <returns>Returns a single value.</returns>
        public object ExecuteScalar(SqlCommand SqlComm)
        {
            try
            {
                OpenSqlConnection();
                SqlComm.Connection = SqlConn;
                return SqlComm.ExecuteScalar();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closes the connection even when the command carries a transaction, unlike
                // ExecuteNoneQuery.
                CloseSqlConnection();
            }
        }
        /// <summary>
        /// Executes an operation on the database and returns a data reader as a consequence.
        /// </summary>
        /// <param name="SqlComm">The SqlCommand to be executed.</param>
        /// <returns>Returns an SqlDataReader.</returns>
        public SqlDataReader ExecuteReader(SqlCommand SqlComm)
        {
            try
            {
                OpenSqlConnection();
                SqlComm.Connection = SqlConn;
                // The reader is returned while the connection stays open; the caller must read it
                // and close it before another command can run on SqlConn.
                SqlDataReader drSelect = SqlComm.ExecuteReader();
                return drSelect;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int InsertMasivo(string tabla, DataTable datos, SqlTransaction transaction)
        {
            try
            {
                // The bulk copy uses SqlConn inside the given transaction, or with no transaction
                // when it is null. SqlBulkCopy does not open a connection it is handed, so the
                // caller must open SqlConn first.
                using (SqlBulkCopy copy = new SqlBulkCopy(SqlConn, SqlBulkCopyOptions.Default, transaction))
                {

                    // No ColumnMappings are added, so columns are mapped by position and the
                    // DataTable's column order must match the destination table.
                    copy.DestinationTableName = tabla;
                    copy.WriteToServer(datos);

                }

                // The return value is a fixed 0, so a failure shows only as an exception, which
                // the callers treat as their error path.
                return 0;


            }

            catch (Exception)
            {
                throw;
            }

        }

        public int InsertSqlAdapter(string tableName, DataTable dt)
        {
            SqlDataAdapter da;
            try
            {
                da = new SqlDataAdapter();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = SqlConn;
                // The SELECT gives the command builder the table schema, from which it generates
                // INSERT, UPDATE and DELETE commands; updates and deletes need the table to have a
                // primary key.
                cmd.CommandText = "Select * from " + QuoteName(tableName);

                da = new SqlDataAdapter(cmd);

                SqlCommandBuilder cb = new SqlCommandBuilder(da);

                // Update applies each row by its RowState: Added rows are inserted, Modified rows
                // are updated and Deleted rows are deleted, while Unchanged rows are skipped.
                da.Update(dt);

                return 0;


            }

            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                da = null;
                dt = null;
            }
        }

        // Selecciona la última Versión de la Database
        public DataRow MaxVersion()
        {

            try
            {
                // The subquery picks the highest Version; if several rows share that value, all of
                // them are returned and only the first is used below.
                string cmd_text = "SELECT * FROM Versiones AS V1 WHERE Version = (SELECT MAX(Version) FROM Versiones)";

                SqlCommand SqlComm = new SqlCommand();
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;
                DataTable datos = GetDataTable(SqlComm);

                if (datos != null && datos.Rows.Count > 0)
                {
                    // A NULL Fecha is replaced only in the returned in-memory row with a fixed
                    // default date, and the stored row is not changed.
                    if (datos.Rows[0]["Fecha"] == DBNull.Value)
                    {
                        datos.BeginInit();
                        datos.Rows[0]["Fecha"] = DateTime.Parse("01/01/2018");
                        datos.EndInit();
                    }

                    return datos.Rows[0];
                }
                else
                {
                    //No hay datos, devolvemos un dataRow
                    DataRow r = datos.NewRow();
                    // With no version rows, a row built from the table's schema is returned with
                    // ID_Version 1, Version 1 and the fixed default date. The row is never added
                    // to the table, so callers get a first version instead of nothing.
                    r["ID_Version"] = 1;
                    r["Version"] = 1;
                    r["Fecha"] = DateTime.Parse("01/01/2018");
                    return r;
                }
            }
            catch (Exception ex)
            {
                // The new exception carries the failure's message with a prefix naming the
                // operation, and its inner exception is a new empty one.
                throw new Exception("Local_MaxVersion_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        public List<string> ResumenTablasLocal()
        {
            try
            {
                List<string> Tablas = new List<string>();
                // Joins user tables (type 'U') to their heap or clustered-index entry (IndId 0 or
                // 1), so each table appears once. The row count is selected, but only the names
                // are kept.
                string cmd_text = "SELECT sysobjects.Name, sysindexes.Rows FROM sysobjects INNER JOIN sysindexes ON sysobjects.id = sysindexes.id WHERE type = 'U' AND sysindexes.IndId < 2 ORDER BY sysobjects.name;";

                SqlCommand SqlComm = new SqlCommand();
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;
                DataTable datos = GetDataTable(SqlComm);

                if (datos != null && datos.Rows.Count > 0)
                {
                    foreach (DataRow dr in datos.Rows)
                    {
                        Tablas.Add(dr["Name"].ToString());
                    }
                }
                return Tablas;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_WebService_DAL.NumeroTablas: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectRestricciones()
        {
            try
            {
                // Rows come back sorted by master table name.
                string cmd_text = "SELECT * FROM Restricciones Order by TablaMaestra";
                SqlCommand SqlComm = new SqlCommand();
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;
                DataSet tablas = GetDataSet(SqlComm);
                DataTable datos = null;

                if (tablas != null && tablas.Tables.Count > 0)
                {
                    datos = tablas.Tables[0];
                }
                return datos;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Actualizacion_DAL.SelectRestricciones: " + ex.Message, new Exception());
            }
        }

        public void ActualizacionTablas(List<string> tablasLocal, DataSet tablasServidor)
        {
            try
            {
                DataTable restriccionesTable = new DataTable();

                VolcarDatos(tablasLocal, restriccionesTable, tablasServidor);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void VolcarDatos(List<string> tablasLocal, DataTable tablaRestricciones, DataSet tablasServidor)
        {
            OpenSqlConnection();
            SqlCommand cmd = new SqlCommand();

            SqlTransaction transaction = null;
            cmd.Connection = SqlConn;

            try
            {
                string tabla;

                // Each server table is emptied and reloaded into the local table with the same
                // TableName, so the DataSet's table names must match local tables.
                foreach (DataTable tabla2 in tablasServidor.Tables)
                {
                    try
                    {
                        tabla = tabla2.TableName;
                        // Truncation runs before the row check, so an empty server table also
                        // leaves the local table empty. TRUNCATE is refused on tables that a
                        // foreign key references, so those keys must be dropped first.
                        TruncarTabla(tabla, transaction);
                        if (tabla2.Rows.Count > 0)
                            InsertMasivo(tabla, tabla2, transaction);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closes the connection opened at the start whether or not the loop finished;
                // tables reloaded before a failure keep their new data.
                CloseSqlConnection();
            }
        }

        public int PrepararTablas(List<string> tablasLocal, DataTable tablaRestricciones)
        {
            OpenSqlConnection();
            SqlCommand cmd = new SqlCommand();
            //Iniciar Transaccion - Hacer comitt - Después del insert y del delete de las restricciones
            cmd.Connection = SqlConn;
            // One transaction covers dropping the keys and truncating every table. If any step
            // throws, Commit is never reached, and closing the connection in the finally block
            // rolls the work back.
            SqlTransaction transaction = SqlConn.BeginTransaction("SampleTransaction");
            cmd.Transaction = transaction;


            try
            {
                //Recorremos la tabla de restricciones y borrar las restricciones de las tablas secundarias
                foreach (DataRow dr in tablaRestricciones.Rows)
                {
                    string tabla = dr["TablaSecundaria"].ToString();
                    string restriccion = dr["NombreRestriccion"].ToString();

                    BorrarRestricciones(tabla, restriccion, transaction);
                }

                foreach (string dr in tablasLocal)
                {
                    TruncarTabla(dr, transaction);
                }

                transaction.Commit();

                return 0;

            }
            catch (Exception e)
            {
                throw new Exception("Amikit_Actualizacion_DAL.PrepararTablas: " + e.Message, new Exception());
            }
            finally
            {
                CloseSqlConnection();
            }
        }

        public int BorrarRestricciones(string nombreTabla, string restriccion, SqlTransaction transaction)
        {
            try
            {

                string cmd_text = "";

                // The existence check passes the name as a parameter, but the DROP must embed it
                // as a quoted identifier because identifiers cannot be parameters. A missing key
                // makes the statement do nothing instead of raising an error.
                cmd_text += "if exists(SELECT object_name(constid) as ConstraintName FROM sysforeignkeys "
                         + " sf INNER JOIN syscolumns sc1 ON sf.fkeyid = sc1.id AND sf.fkey = sc1.colid INNER"
                         + " JOIN syscolumns sc2 ON sf.rkeyid = sc2.id AND sf.rkey = sc2.colid WHERE"
                         + " object_name(constid) = @restriccion) ALTER TABLE " + QuoteName(nombreTabla) + " DROP CONSTRAINT " + QuoteName(restriccion);


                SqlCommand SqlComm = new SqlCommand();
                SqlComm.Connection = SqlConn;
                SqlComm.Transaction = transaction;
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;
                SqlComm.Parameters.Add("@restriccion", SqlDbType.NVarChar).Value = (object)restriccion ?? DBNull.Value;

                // Runs directly on SqlConn rather than through ExecuteNoneQuery, so the connection
                // must already be open, and nothing here closes it.
                int result = SqlComm.ExecuteNonQuery();

                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Actualizacion_DAL.BorrarRestricciones: " + ex.Message, new Exception());
            }
        }

        public int InsertarRestricciones(DataRow datos, SqlTransaction transaction)
        {
            SqlCommand SqlComm = new SqlCommand();
            SqlComm.Connection = SqlConn;
            SqlComm.Transaction = transaction;
            try
            {

                string cmd_text = "";

                // Rebuilds one single-column foreign key from a Restricciones row. For example,
                // TablaSecundaria Pedidos, NombreRestriccion FK_X, ColumnaSecundaria ClienteId,
                // TablaMaestra Clientes and ColumnaMaestra Id give ALTER TABLE [Pedidos] ADD
                // CONSTRAINT [FK_X] FOREIGN Key ([ClienteId]) References [Clientes]([Id]).
                cmd_text += "ALTER TABLE " + QuoteName(Convert.ToString(datos["TablaSecundaria"])) + " ADD CONSTRAINT " + QuoteName(Convert.ToString(datos["NombreRestriccion"])) + " FOREIGN Key (" + QuoteName(Convert.ToString(datos["ColumnaSecundaria"])) + ") References " + QuoteName(Convert.ToString(datos["TablaMaestra"])) + "(" + QuoteName(Convert.ToString(datos["ColumnaMaestra"])) + ")";


                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;

                SqlComm.ExecuteNonQuery();


                return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int TruncarTabla(string nombreTabla, SqlTransaction transaction)
        {
            try
            {

                string cmd_text = "";

                // TRUNCATE resets identity values and, unlike DELETE, fails on a table that a
                // foreign key references.
                cmd_text += "TRUNCATE TABLE " + QuoteName(nombreTabla);


                SqlCommand SqlComm = new SqlCommand();
                SqlComm.Connection = SqlConn;
                SqlComm.Transaction = transaction;
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;

                // Executed directly, so the caller must have opened the connection, and the
                // connection is not closed here.
                SqlComm.ExecuteNonQuery();
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Actualizacion_DAL.TruncarTabla: " + ex.Message, new Exception());
            }
        }

        public int CrearTablaTemp()
        {
            try
            {
                // The SELECT INTO runs only when Restricciones does not exist, so the first call
                // snapshots all foreign keys, and later calls keep that snapshot even after the
                // keys are dropped. The condition keyno = 1 keeps only the first column of each
                // key, matching the single-column ALTER built by InsertarRestricciones.
                string cmd_text = "if not exists (select * from sysobjects where name='Restricciones' and xtype='U') " +
                                        "SELECT object_name(constid) NombreRestriccion, object_name(rkeyid) TablaMaestra" +
                                        " ,sc2.name ColumnaMaestra ,object_name(fkeyid) TablaSecundaria ,sc1.name ColumnaSecundaria ," +
                                        "cast (sf.keyno as int) OrdenFK " +
                                        " into Restricciones" +
                                        " FROM sysforeignkeys  sf INNER JOIN syscolumns sc1 ON sf.fkeyid = sc1.id AND sf.fkey = sc1.colid " +
                                        "INNER JOIN syscolumns sc2 ON sf.rkeyid = sc2.id AND sf.rkey = sc2.colid and sf.keyno = 1;";

                SqlCommand SqlComm = new SqlCommand();
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;

                // The command has no transaction, so ExecuteNoneQuery opens the connection and
                // closes it again afterwards.
                ExecuteNoneQuery(SqlComm);
                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Amikit_Actualizacion_DAL.CrearTablaTemp: " + ex.Message, new Exception());
            }
        }

        public int SelectMaxIdActualizacion()
        {
            string cmd_text = "SELECT MAX(ID) FROM Actualizacion;";

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandType = CommandType.Text;
            SqlComm.CommandText = cmd_text;

            // MAX over an empty Actualizacion table yields NULL, which arrives as DBNull and is
            // mapped to 0; otherwise the query runs again to read the number.
            int datos = ExecuteScalar(SqlComm).Equals(DBNull.Value) ? 0 : Convert.ToInt32(ExecuteScalar(SqlComm));

            return datos;
        }

        public int UpdateActualizacion(string tableName, DataTable dt)
        {
            int resultado = -1;

            OpenSqlConnection();
            SqlCommand cmd = new SqlCommand();
            // The bulk insert is committed only when InsertMasivo returns 0. Any exception rolls
            // the work back, and the method then returns -1, the value set before the attempt.
            SqlTransaction transaction = SqlConn.BeginTransaction("SampleTransaction");
            cmd.Connection = SqlConn;
            cmd.Transaction = transaction;

            try
            {


                resultado = InsertMasivo(tableName, dt, transaction);
                if (resultado == 0) { transaction.Commit(); }



            }
            catch (Exception) { transaction.Rollback(); }
            finally
            {
                CloseSqlConnection();
            }

            return resultado;
        }

        public DataTable SelectDatosImg(int id)
        {
            string cmd_text = "SELECT * From Actualizacion WHERE ID = @id";

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandType = CommandType.Text;
            SqlComm.CommandText = cmd_text;
            // The id is sent as a typed Int parameter rather than joined into the SQL text.
            SqlComm.Parameters.Add("@id", SqlDbType.Int).Value = id;
            DataTable datos = GetDataTable(SqlComm);

            return datos;
        }

        public int CrearProcFunc(DataTable datos)
        {
            int resultado = 0;

            string type = "";
            string name = "";
            string definition = "";

            string cmd_text = "";

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandType = CommandType.Text;
            SqlComm.Connection = SqlConn;

            foreach (DataRow dr in datos.Rows)
            {
                try
                {
                    // Type holds the sys.objects type code, which is two characters long, so
                    // one-letter codes carry a trailing space and are matched as "P " and "V ".
                    type = dr["Type"].ToString();
                    name = dr["Name"].ToString();
                    definition = dr["Definition"].ToString();

                    switch (type)
                    {
                        case "P ":
                            // The name is also embedded in a string literal for the existence
                            // check, so single quotes are doubled there, while the DROP uses the
                            // bracketed identifier.
                            cmd_text = "IF EXISTS(SELECT 1 FROM sys.objects WHERE Name = '" + name.Replace("'", "''") + "') " +
                                "DROP PROCEDURE " + QuoteName(name) + ";";
                            break;

                        case "FN":
                        case "IF":
                        case "TF":
                            cmd_text = "IF EXISTS(SELECT 1 FROM sys.objects WHERE Name = '" + name.Replace("'", "''") + "') " +
                                "DROP FUNCTION " + QuoteName(name) + ";";
                            break;

                        case "V ":
                            cmd_text = "IF EXISTS(SELECT 1 FROM sys.objects WHERE Name = '" + name.Replace("'", "''") + "') " +
                                "DROP VIEW " + QuoteName(name) + ";";
                            break;
                    }

                    SqlComm.CommandText = cmd_text;
                    // SqlComm has no transaction, so ExecuteNoneQuery opens and closes the
                    // connection around each statement. Dropping first lets the stored definition
                    // be replayed without a name clash.
                    ExecuteNoneQuery(SqlComm);

                    // Doubled line feeds are collapsed to one before each remaining line feed
                    // becomes CRLF.
                    definition = definition.Replace("\n\n", "\n");
                    definition = definition.Replace("\n", "\r\n");

                    cmd_text = definition ?? "";

                    SqlComm.CommandText = cmd_text;
                    ExecuteNoneQuery(SqlComm);

                }

                catch (Exception)
                {
                    // A failing row sets the result to -1, but the loop goes on with the next
                    // object, so the result only tells whether any row failed.
                    resultado = -1;
                }
            }

            return resultado;
        }

        public int UpdateMasivo(string tableName, DataTable dt)
        {
            OpenSqlConnection();
            int resultado;
            SqlCommand cmd = new SqlCommand();
            SqlTransaction transaction = SqlConn.BeginTransaction("SampleTransaction");
            cmd.Connection = SqlConn;
            cmd.Transaction = transaction;

            try
            {

                // DELETE is used rather than TRUNCATE, so this works even when other tables
                // reference this one, and the removed and inserted rows commit together.
                resultado = DeleteTabla(tableName, transaction);
                if (resultado >= 0)
                {

                    resultado = InsertMasivo(tableName, dt, transaction);
                    if (resultado >= 0)
                    {
                        transaction.Commit();
                        resultado = 0;
                    }

                }
                else
                {
                    // A result of 1 means failure to callers, and 0 means the replacement was
                    // committed.
                    resultado = 1;
                }


            }
            catch (Exception) { transaction.Rollback(); resultado = 1; }

            return resultado;
        }

        public int DeleteTabla(string tableName, SqlTransaction transaction)
        {
            SqlCommand SqlComm = new SqlCommand();
            SqlComm.Connection = SqlConn;
            SqlComm.Transaction = transaction;
            try
            {

                string cmd_text = "";

                cmd_text += "Delete From " + QuoteName(tableName) + ";";


                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;


                // The command carries the transaction, so ExecuteNoneQuery leaves the connection
                // open for the bulk insert that follows.
                ExecuteNoneQuery(SqlComm);
                return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int ActivarRestricciones(List<string> tablaLocal)
        {
            int resultado = 0;

            string cmd_text = "";

            for (int i = 0; i < tablaLocal.Count; i++)
            {
                // All tables go into one batch; for example, two tables give ALTER TABLE [A] WITH
                // CHECK CHECK CONSTRAINT ALL;ALTER TABLE [B] WITH CHECK CHECK CONSTRAINT ALL; WITH
                // CHECK revalidates existing rows, so the batch fails if reloaded data breaks a
                // key.
                cmd_text = cmd_text + "ALTER TABLE " + QuoteName(tablaLocal[i]) +
                            " WITH CHECK CHECK CONSTRAINT ALL;";
            }

            // An empty list builds no command and returns 0 without touching the database.
            if (cmd_text.Length > 0)
            {
                SqlCommand SqlComm = new SqlCommand();
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;
                // The result is ExecuteNonQuery's count, which is -1 for ALTER statements rather
                // than a number of rows.
                resultado = ExecuteNoneQuery(SqlComm);
            }

            return resultado;
        }

        public int DesactivarRestricciones(List<string> tablaLocal)
        {
            int resultado = 0;

            string cmd_text = "";

            for (int i = 0; i < tablaLocal.Count; i++)
            {
                // NOCHECK disables the foreign key and check constraints on each table so that
                // rows can be loaded in any order; it does not allow TRUNCATE on referenced
                // tables.
                cmd_text = cmd_text + "ALTER TABLE " + QuoteName(tablaLocal[i]) +
                            " NOCHECK CONSTRAINT ALL;";
            }

            if (cmd_text.Length > 0)
            {
                SqlCommand SqlComm = new SqlCommand();
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;
                resultado = ExecuteNoneQuery(SqlComm);
            }

            return resultado;
        }

        public int TruncateTabla(string nombreTabla, SqlTransaction transaction)
        {
            try
            {

                string cmd_text = "";

                cmd_text += "Truncate table " + QuoteName(nombreTabla) + ";";


                SqlCommand SqlComm = new SqlCommand();
                SqlComm.Connection = SqlConn;
                SqlComm.Transaction = transaction;
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;

                // The command carries the transaction, so ExecuteNoneQuery leaves the connection
                // open for the insert that follows.
                int result = ExecuteNoneQuery(SqlComm);
                // Returns 1 on success and -1 on failure; the caller tests only for a non-negative
                // value.
                return 1;
            }
            catch (Exception)
            {
                // Errors are returned as -1 instead of thrown, so the caller goes to its else
                // branch, rolls back and returns 1.
                return -1;
            }
        }

        public int TruncarActualizarTabla(string tableName, DataTable dt)
        {
            OpenSqlConnection();
            int resultado;
            SqlCommand cmd = new SqlCommand();
            SqlTransaction transaction = SqlConn.BeginTransaction("SampleTransaction");
            cmd.Connection = SqlConn;
            cmd.Transaction = transaction;

            try
            {

                // Follows the same empty-and-insert sequence as UpdateMasivo, but uses TRUNCATE,
                // so a table that a foreign key references ends in the rollback branch and the
                // method returns 1.
                resultado = TruncateTabla(tableName, transaction);
                if (resultado >= 0)
                {

                    resultado = InsertMasivo(tableName, dt, transaction);
                    if (resultado >= 0)
                    {
                        transaction.Commit();
                        resultado = 0;
                    }

                }
                else
                {
                    transaction.Rollback();
                    resultado = 1;
                }


            }
            catch (Exception) { transaction.Rollback(); resultado = 1; }

            return resultado;
        }

    }
}
