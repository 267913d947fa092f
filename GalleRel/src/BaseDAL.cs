/*
 * Wraps SQL Server access for the application around one shared connection, built from
 * configuration, plus helpers that probe servers, create Windows logins, bulk-insert tables and
 * export query results to semicolon-separated files. Most query methods bind their command to
 * SqlConn. The non-query, scalar, reader, CSV and context methods call OpenSqlConnection
 * themselves, while the fill-based methods let the data adapter open and close a closed connection
 * around the fill. Whenever OpenSqlConnection actually opens SqlConn, it stamps the session with
 * usuarioLogin through setContextInfo. Once opened, SqlConn stays open until CloseSqlConnection is
 * called, and the probe and login helpers use their own short-lived connections.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace GalleRel
{
    public class BaseDAL
    {
        /// <summary>
        /// Shared by most query methods and created once per instance in the constructor; methods
        /// that take a caller's SqlCommand overwrite its Connection with this one.
        /// </summary>
        protected SqlConnection SqlConn;

        /// <summary>
        /// Written into the session's CONTEXT_INFO each time OpenSqlConnection actually opens
        /// SqlConn, so it must be set before that open; an empty string skips the step.
        /// </summary>
        public string usuarioLogin = "";

        public BaseDAL()
        {
            if (SqlConn == null)
            {
                // The connection is created closed; opening happens later, in OpenSqlConnection or
                // inside a data adapter fill.
                SqlConn = new SqlConnection();
                // The collection indexer returns null for a missing name, so a missing entry makes
                // the constructor throw NullReferenceException.
                SqlConn.ConnectionString = ConfigurationManager.ConnectionStrings["JaldetiaAmikitConnectionString"].ConnectionString;
            }
        }

        #region Conexiones

        public void OpenSqlConnection()
        {
            // Any state other than Open, including Closed or Broken, leads to Open, so repeated
            // calls are cheap and the context is set once per open.
            if (SqlConn.State != ConnectionState.Open)
            {
                SqlConn.Open();

                // Must come after Open: setContextInfo runs through ExecuteNoneQuery, which calls
                // back into this method, and the Open state is what stops that call from
                // recursing.
                setContextInfo();
            }
        }

        public void CloseSqlConnection()
        {

            // After a close, the next OpenSqlConnection opens again and sets CONTEXT_INFO again
            // for the new session.
            if (SqlConn.State == ConnectionState.Open)
            {
                SqlConn.Close();
            }
        }

        /// <summary>
        /// 0 si no hay problemas para conectarse
        /// </summary>
        /// <returns></returns>
        public int IsServerConnected()
        {
            // Uses a separate test connection string and never touches SqlConn.
            SqlConnection CnnAux = new SqlConnection();
            try
            {
                CnnAux.ConnectionString = ConfigurationManager.ConnectionStrings["JaldetiaAmikitConnectionStringLocalTest"].ConnectionString;
                CnnAux.Open();
                CnnAux.Close();

                return 0;
            }
            catch (SqlException errSQL)
            {
                // The SQL Server error number becomes the result, so 0 means the open succeeded;
                // other exception types, such as a missing config entry, propagate.
                return errSQL.Number;

            }
            finally
            {
                CnnAux.Dispose();

            }

        }


        /// <summary>
        /// Crea un login en windows
        /// </summary>
        /// <param name="login"></param>
        /// <param name="databaseDefault"></param>
        /// <returns></returns>
        public int CreateLoginDB(string login, string databaseDefault)
        {
            // Stays 0 when the statement succeeds.
            int ret = 0;
            SqlConnection CnnAux = new SqlConnection(ConfigurationManager.ConnectionStrings["JaldetiaAmikitConnectionString"].ConnectionString);

            // Null names become empty, and each ] is doubled so the name stays inside the
            // bracketed identifier; for example, login a]b is written as [a]]b].
            SqlCommand SqlComm = new SqlCommand( "create login [" + (login ?? "").Replace("]", "]]") + "] from windows WITH DEFAULT_DATABASE=[" + (databaseDefault ?? "").Replace("]", "]]") +"]; ",  CnnAux);

            try
            {
                CnnAux.Open();
                SqlComm.ExecuteNonQuery();
            }
            catch (SqlException errSQL)
            {
                // 15025 is folded into success, so repeating the call for the same login returns
                // 0; 15401 and every other number are returned unchanged, so the last two branches
                // give the same result.
                switch (errSQL.Number)
                {
                    //el login ya existe, o es nuevo
                    case 15025:
                        ret = 0;
                        break;
                    case 15401:
                        ret = errSQL.Number;
                        break;
                    default:
                        ret = errSQL.Number;
                        break;
                }

            }
            finally
            {
                SqlComm.Dispose();
                // Runs on every path; an exception other than SqlException still propagates after
                // this cleanup.
                CnnAux.Close();
            }

            return ret;
        }


        /// <summary>
        /// para saber si el datarow tiene X columna (esto es por si tienes un datatable con estructuras diferentes)
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public bool HasColumn(IDataRecord dr, string columnName)
        {
            // Linear scan of field names with an invariant, case-insensitive match, so "ID" finds
            // a column named "Id"; works on any IDataRecord, such as an open reader.
            for (int i = 0; i < dr.FieldCount; i++)
            {
                if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// para obtener el valor entre estos dos string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ini"></param>
        /// <param name="fin"></param>
        /// <returns></returns>
        private string stringGetBetween(string value, string ini, string fin)
        {
            string ret = "";
            // Example: value "Server=.\INST;X=1", ini ".\" and fin ";" give "INST". The search for
            // fin starts after ini, and if either marker is missing the result is "".
            int startInd = value.IndexOf(ini, StringComparison.InvariantCultureIgnoreCase);
            if (startInd != -1)
            {
                startInd += ini.Length;
                int endIndex = value.IndexOf(fin, startInd, StringComparison.InvariantCultureIgnoreCase);
                if (endIndex != -1)
                    ret = value.Substring(startInd, endIndex - startInd);
            }
            return ret;
        }

        /// <summary>
        /// esta funcion prueba a conectar a la BD local con cada instancia y devuelve la primera con la que conecta
        /// </summary>
        public string attachDB(List<string> listInstances)
        {
            string ret = "";

            // Takes the instance name between ".\" and the first ";" of the attach string. If that
            // yields "", the Replace call inside the loop throws ArgumentException, because an
            // empty oldValue is not allowed.
            string ConfiguracionOrgininal = stringGetBetween(ConfigurationManager.ConnectionStrings["JaldetiaAmikitConnectionStringLocalAttach"].ConnectionString, @".\", ";");

            SqlConnection CnnAux = new SqlConnection();

            string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string fileDB = Path.Combine(appData, (string)ConfigurationManager.AppSettings["Path"]);

            // Sets DataDirectory for the whole AppDomain, so a |DataDirectory| token in a
            // connection string opened afterwards resolves to this folder; it must precede the
            // opens below.
            AppDomain.CurrentDomain.SetData("DataDirectory", fileDB);

            // Candidates are tried in list order, and the first one that opens wins. Replace swaps
            // every occurrence of the configured instance name with the candidate, and an empty
            // list or a run where every candidate fails returns "".
            foreach (string instances in listInstances)
            {
                //configuramos la conexion
                CnnAux.ConnectionString = ConfigurationManager.ConnectionStrings["JaldetiaAmikitConnectionStringLocalAttach"].ConnectionString.Replace(ConfiguracionOrgininal, instances);

                // A SqlException only moves on to the next candidate; other exception types leave
                // the loop and propagate.
                try
                {
                    //nos conectamos a la BD local
                    CnnAux.Open();
                    CnnAux.Close();

                    // The result is the instance name, not a full connection string.
                    ret = instances;
                    break;

                }
                catch (SqlException)
                {

                }

            }
            CnnAux.Dispose();

            return ret;
        }

        /// <summary>
        /// Opens the attach string unchanged; returns true on success and rethrows on failure, so
        /// it does not return false.
        /// </summary>
        public bool attachDB()
        {
            SqlConnection CnnAux = new SqlConnection();
            try
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                string fileDB = Path.Combine(appData, (string)ConfigurationManager.AppSettings["Path"]);

                AppDomain.CurrentDomain.SetData("DataDirectory", fileDB);

                string test = ConfigurationManager.ConnectionStrings["JaldetiaAmikitConnectionStringLocalAttach"].ConnectionString;
                CnnAux.ConnectionString = test;

                CnnAux.Open();
                CnnAux.Close();
                return true;

            }
            catch (SqlException errSQL)
            {
                throw errSQL;

            }
            finally
            {
                CnnAux.Dispose();

            }

        }

        #endregion Conexiones

        #region Consultas SELECT

        public DataTable GetDataTable(string sql)
        {
            try
            {
                // Opens its own connection from the same connection string, so SqlConn's state is
                // untouched and no CONTEXT_INFO is set on this session.
                SqlConnection conection = new SqlConnection(SqlConn.ConnectionString);
                conection.Open();

                SqlCommand SqlComm = new SqlCommand(sql);
                SqlComm.Connection = conection;

                SqlDataAdapter SqlDa = new SqlDataAdapter(SqlComm);

                DataTable Dt = new DataTable();
                SqlDa.Fill(Dt);


                conection.Close();
                return Dt;
            }
            catch (Exception err)
            {

                throw err;
            }
            finally
            {

            }
        }

        public DataTable GetDataTable(SqlCommand SqlComm)
        {
            try
            {
                // If SqlConn is closed, Fill opens it and closes it again afterwards; if it is
                // already open, it stays open.
                SqlComm.Connection = SqlConn;

                SqlDataAdapter SqlDa = new SqlDataAdapter(SqlComm);

                DataTable Dt = new DataTable();
                Dt.TableName = "Table";
                SqlDa.Fill(Dt);
                return Dt;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {

            }
        }

        public DataSet GetDataSet(SqlCommand SqlComm)
        {
            try
            {
                SqlComm.Connection = SqlConn;

                SqlDataAdapter SqlDa = new SqlDataAdapter(SqlComm);

                DataSet Ds = new DataSet();
                // Each result set becomes its own table, named Table, Table1 and so on, in order.
                SqlDa.Fill(Ds);
                return Ds;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {

            }

        }

        public DataTable ExcecuteProcedureSinParams(string prodcedureName)
        {
            try
            {
                // The name is run as a stored procedure with no parameters; the using block
                // disposes the command after the fill.
                using (SqlCommand SqlComm = new SqlCommand(prodcedureName, SqlConn))
                {
                    SqlComm.CommandType = CommandType.StoredProcedure;
                    SqlDataAdapter SqlDa = new SqlDataAdapter(SqlComm);

                    DataTable Dt = new DataTable();
                    SqlDa.Fill(Dt);

                    return Dt;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {

            }
        }


        public DataTable ExcecuteProcedureWithParams(string prodcedureName,  params StoredProcInTVPParam[] parametersList)
        {

            try
            {

                using (SqlCommand SqlComm = new SqlCommand(prodcedureName, SqlConn))
                {
                    SqlComm.CommandType = CommandType.StoredProcedure;
                    // A null array adds no parameters; calling with no extra arguments passes an
                    // empty array, which has the same effect.
                    if (parametersList != null) {
                      //add list params
                      foreach (StoredProcInTVPParam param in parametersList)
                      {

                        // Table-valued parameters take their rows from Values, and every other
                        // type takes its scalar from Value.
                        if (param.Type == SqlDbType.Structured)
                        {
                          //table type paramater
                          SqlComm.Parameters.Add(param.Name, param.Type).Value = param.Values;
                        }
                        else
                        {
                          //not a table type parameter
                          SqlComm.Parameters.Add(param.Name, param.Type).Value = param.Value;
                        }

                      }
                    }

                    SqlDataAdapter SqlDa = new SqlDataAdapter(SqlComm);

                    DataTable Dt = new DataTable();
                    // Fill into a DataTable keeps only the first result set the procedure returns.
                    SqlDa.Fill(Dt);

                    return Dt;
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {

            }
        }

        #endregion Consultas SELECT

        #region Consultas en Base de Datos

        /// <summary>
        /// Devuelve el número de registros afectados con la sentencia
        /// </summary>
        /// <param name="sql"></param>
        /// <returns>Devuelve el número de registros afectados</returns>
        public int ExecuteNoneQuery(string sql)
        {

            try
            {
                // Opens explicitly because ExecuteNonQuery, unlike Fill, needs an open connection;
                // the connection is left open afterwards.
                OpenSqlConnection();
                SqlCommand SqlComm = new SqlCommand();
                SqlComm.Connection = SqlConn;
                SqlComm.CommandText = sql;
                SqlComm.CommandType = CommandType.Text;
                // Rows affected for INSERT, UPDATE and DELETE; other statements, such as SET, give
                // -1.
                int res = SqlComm.ExecuteNonQuery();
                return res;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        public int ExecuteNoneQuery(SqlCommand SqlComm)
        {
            try
            {
                OpenSqlConnection();
                SqlComm.Connection = SqlConn;
                int res = SqlComm.ExecuteNonQuery();

                return res;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        } //Fin de "ExecuteNoneQuery"

        public Object ExecuteScalar(SqlCommand SqlComm)
        {

            try
            {
                OpenSqlConnection();
                SqlComm.Connection = SqlConn;
                // Returns the first column of the first row, null when there are no rows, and
                // DBNull.Value when that cell is NULL.
                return SqlComm.ExecuteScalar();
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
            }
        }

        public Object ExecuteScalar(string sql)
        {
            try
            {
                SqlCommand SqlComm = new SqlCommand();

                SqlComm.CommandText = sql;
                SqlComm.Connection = SqlConn;
                OpenSqlConnection();

                return SqlComm.ExecuteScalar();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        #endregion Consultes en Base de Datos

        #region REQUERIDO PARA ASISTENTES

        public SqlDataReader ExecuteReader(SqlCommand SqlComm)
        {
            try
            {
                OpenSqlConnection();
                SqlComm.Connection = SqlConn;

                // The reader keeps SqlConn busy; the caller must close it before running another
                // command on the shared connection, unless the connection string enables multiple
                // active result sets.
                return SqlComm.ExecuteReader();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion REQUERIDO PARA ASISTENTES

        #region  Inserciones

        public void InsertMasivo(string tabla, DataTable datos)
        {
            try
            {
                OpenSqlConnection();

                // FireTriggers makes insert triggers on the destination run; no external
                // transaction is used.
                SqlBulkCopy bulk = new SqlBulkCopy(SqlConn, SqlBulkCopyOptions.FireTriggers, null);
                bulk.DestinationTableName = tabla;

                // With no column mappings, source columns map to destination columns by ordinal
                // position.
                bulk.WriteToServer(datos);
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {

            }
        }

        public void Insert(string tabla, DataTable datos)
        {

            OpenSqlConnection();

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            // The false condition returns no rows, only the table schema, which SqlCommandBuilder
            // uses to generate the INSERT statement for the adapter.
            cmd.CommandText = "Select * from " + tabla + " where 1=2"; ;

            SqlDataAdapter da = new SqlDataAdapter(cmd);
            SqlCommandBuilder cb = new SqlCommandBuilder(da);

            try
            {
                // Only rows in the Added state are inserted; Unchanged rows are skipped, and
                // Modified or Deleted rows need a primary key for the generated commands.
                da.Update(datos);

            }
            catch (Exception ex)
            {

                // Only the text of the original error is carried over, with a GalleRel.Insert
                // prefix.
                throw new System.Exception("GalleRel.Insert: " + ex.Message, new Exception());
            }
            finally
            {
                cmd = null;
            }
        }

        #endregion  Inserciones = Updates

        #region BulkCopy

        // Save query result to file, delimited by semicolons
        public void saveToCSV2(string sql, string file, bool append, ref List<string> columnas)
        {

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandText = sql;
            SqlComm.CommandType = CommandType.Text;
            SqlComm.Connection = SqlConn;

            OpenSqlConnection();

            using (SqlDataReader reader = SqlComm.ExecuteReader())
            {

                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // columnas persists across calls and only grows, by exact case-sensitive name,
                    // so successive appended exports keep each column at the same position.
                    if (columnas.FindIndex(x => x == reader.GetName(i)) == -1)
                        columnas.Add(reader.GetName(i));
                }



                using (StreamWriter sw = new StreamWriter(file, append, Encoding.UTF8))
                {
                    //si estamos en un INICIALIZAR o en un CIERRE de datos, escribimos encima de un "vacio"
                    if (!append)
                        sw.WriteLine(string.Concat(System.Linq.Enumerable.Repeat("                    ;", 100)));

                    int Cont = 0;

                    int colIndex = -1;

                    // One slot per known column, so a column missing from this query still
                    // produces an empty cell.
                    List<string> resultado = new List<string>(columnas.Count);

                    for (int i = 0; i < columnas.Count; i++)
                        resultado.Add("");

                    string Value = "";
                    while (reader.Read())
                    {
                        Value = "";
                      
                        for (int f = 0; f < resultado.Count; f++)
                            resultado[f] = "";

                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            colIndex = columnas.FindIndex(x => x == reader.GetName(i));
                            if (colIndex != -1)
                                resultado[colIndex] = reader.GetValue(i).ToString().Replace(";", ":");

                        }
                        foreach (string resCol in resultado)
                            Value += resCol+";";

                        sw.WriteLine(Value.ToString());
                        //Salvamos bloques de 100 registros
                        if (++Cont % 100 == 0)
                        {
                            sw.Flush();
                        }

                    }
                    reader.Close();

                }
            }
        }//Fin de la función

        public void saveToCSV(string sql, string file, bool append, ref List<string> columnas)
        {

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandText = sql;
            SqlComm.CommandType = CommandType.Text;
            SqlComm.Connection = SqlConn;

            OpenSqlConnection();

            SqlDataReader reader = SqlComm.ExecuteReader();

            using (DataTable dt = new DataTable()) 
            { 
                // Load reads the whole result set into memory before anything is written.
                dt.Load(reader);

                foreach (DataColumn column in dt.Columns)
                {
                    if (columnas.FindIndex(x => x == column.ColumnName) == -1)
                        columnas.Add(column.ColumnName);
                }

                foreach (string col in columnas)
                {
                    // Adds string columns for names seen in earlier calls but absent here, so
                    // every row has one cell per known column.
                    if (!dt.Columns.Contains(col))
                        dt.Columns.Add(col);

                }



                int index = 0;
                // Reorders the table's columns to match columnas; index advances for every name,
                // so position i matches columnas[i].
                foreach (string col in columnas)
                {
                    if (dt.Columns.Contains(col))
                        dt.Columns[col].SetOrdinal(index);
                    index++;
                }

                using (StreamWriter sw = new StreamWriter(file, append, Encoding.UTF8))
                {

                    //si estamos en un INICIALIZAR o en un CIERRE de datos, escribimos encima de un "vacio"
                    //para evitar que aparezcan datos viejos en la vista
                    if (!append)
                        sw.WriteLine(string.Concat(System.Linq.Enumerable.Repeat("                    ;", 100)));

                    foreach (DataRow dtRow in dt.Rows)
                    {
                        // Values are joined as they are, with no trailing ";", and NULL gives an
                        // empty cell.
                        sw.WriteLine(string.Join(";", dtRow.ItemArray));
                    }


                }

                dt.Dispose();
                // Forces a full collection and waits for finalizers before the method returns.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

        }//Fin de la función


        #endregion bulkCopy en c#

        #region USUARIOS
        public void setContextInfo()
        {
            try
            {
                // Only a non-empty login sets anything, so with an empty login the session's
                // CONTEXT_INFO is left as it was.
                if (usuarioLogin.Length > 0)
                {
                    SqlCommand SqlComm = new SqlCommand("set CONTEXT_INFO @binary_userCode", SqlConn);

                    SqlParameter sqlParam = new SqlParameter("@binary_userCode", SqlDbType.Binary);

                    // ASCII encoding turns characters outside ASCII into '?', so getContextInfo
                    // reads back the replaced text.
                    sqlParam.Value = ASCIIEncoding.ASCII.GetBytes(usuarioLogin);

                    SqlComm.Parameters.Add(sqlParam);

                    // Goes through ExecuteNoneQuery, which calls OpenSqlConnection; when this
                    // method is reached from that open, the connection is already Open, so no
                    // second open happens.
                    int idModElim = ExecuteNoneQuery(SqlComm);

                }
            }
            catch (Exception errGral)
            {

                throw new System.Exception("Amikit_Usuarios_DAL.setContextInfo: " + errGral.Message, new Exception());
            }
            finally
            {

            }

        }


        public string getContextInfo()
        {

            try
            {
                SqlCommand SqlComm = new SqlCommand("select CONTEXT_INFO()", SqlConn);

                // With CONTEXT_INFO unset, the query returns NULL, ExecuteScalar gives DBNull, and
                // the as cast yields null, so the method returns "".
                byte[] ret = ExecuteScalar(SqlComm) as byte[];
                if (ret != null)
                {
                    // The stored value comes back padded with zero bytes, which are trimmed; for
                    // example, the login "ana" reads back as "ana".
                    return ASCIIEncoding.ASCII.GetString(ret).TrimEnd('\0');
                }

                return "";
            }
            catch (Exception errGral)
            {

                // The error prefix reads setContextInfo even though this method reads the value.
                throw new System.Exception("Amikit_Usuarios_DAL.setContextInfo: " + errGral.Message, new Exception());
            }
            finally
            {

            }

        }
        #endregion USUARIOS

        /// <summary> Guarda el DataTable en un fichero separado por ';' con la cabecera de columnas
        ///
        /// </summary>
        /// <param name="nombre_fichero"></param>
        /// <param name="condiciones"></param>
        public void PasarDataTableACsv(string nombre_fichero,DataTable condiciones)
        {
           
            var sb = new StringBuilder();
            // The header line lists column names in the table's column order.
            IEnumerable<string> columnas =
                    from columna in condiciones.Columns.Cast<DataColumn>()
                    select columna.ColumnName;
            sb.AppendLine(string.Join(";", columnas));

            foreach (DataRow fila in condiciones.Rows)
            {
                IEnumerable<string> celdasAEscribir = from celda in fila.ItemArray select celda.ToString();
                // Cells use ToString with no escaping, so a ";" inside a value adds an extra cell
                // on that line.
                sb.AppendLine(string.Join(";", celdasAEscribir));
            }

            // Builds the whole file in memory and then overwrites any existing file; Encoding.UTF8
            // writes a byte order mark at the start.
            File.WriteAllText(nombre_fichero, sb.ToString(), Encoding.UTF8);
        }

    }
}
