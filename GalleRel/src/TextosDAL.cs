/*
 * Reads and writes rows of the dbo.Textos table, whose columns include an order number, a parent
 * id, a chapter level and a memo body, using helpers inherited from BaseDAL. Most methods build a
 * query string or SqlCommand and hand it to GetDataTable, ExecuteScalar, ExecuteNoneQuery or
 * ExecuteReader. ObtenerIDTextosHijos and Update instead open BaseDAL's connection and use SqlConn
 * directly. Update is the batch path: it gives newly added DataTable rows ids that follow getIdMax
 * before a SqlDataAdapter writes every pending change. Errors are mostly rethrown as a plain
 * Exception carrying the method name, while Update reports failure by returning 0.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using NorveVia;
using TrackDB;

namespace GalleRel
{
    public class TextosDAL : BaseDAL
    {
        public TextosDAL()
            : base()
        {
        }

        #region Metodos Selects

        /// <summary>
        /// Returns every column of every row, MemoTexto included, as GetDataTable produces it.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                string myQuery;

                myQuery = "SELECT * FROM dbo.Textos ";

                DataTable dt = this.GetDataTable(myQuery);

                return dt;

            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.SelectAll: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the same columns as SelectAllSinMemo plus NombreTextoConcat, which puts the id
        /// in parentheses before the name. For ID_Texto 12 and the name Intro it reads "(12)
        /// Intro".
        /// </summary>
        public DataTable SelectAllSinMemoView()
        {
            try
            {
                string myQuery;

                myQuery = "SELECT ID_Texto, '(' + CAST(ID_Texto AS varchar) + ') ' + NombreTexto AS NombreTextoConcat, NombreTexto, OrdenTexto, ID_TextoPadre, NivelCapitulo FROM dbo.Textos";

                DataTable dt = this.GetDataTable(myQuery);

                return dt;

            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.SelectAllSinMemoView: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Leaves out MemoTexto, so the table carries only the id, name, order, parent and chapter
        /// level columns.
        /// </summary>
        public DataTable SelectAllSinMemo()
        {
            try
            {
                string myQuery;

                myQuery = "SELECT ID_Texto, NombreTexto, OrdenTexto, ID_TextoPadre, NivelCapitulo FROM dbo.Textos ";

                DataTable dt = GetDataTable(myQuery);

                return dt;

            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.SelectAllSinMemo: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the memo of one text. Convert.ToString turns a null or DBNull scalar into an
        /// empty string, so a missing row or an empty memo both come back as "".
        /// </summary>
        public string SelectMemoByID(int codTexto)
        {
            try
            {
                string myQuery;

                myQuery = "SELECT MemoTexto FROM dbo.Textos where ID_Texto=" + codTexto + "" ?? "";

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = myQuery;

                string memoClase = string.Empty;
                memoClase = Convert.ToString(ExecuteScalar(sqlCommand));

                return memoClase;

            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.SelectMemoByID: " + Ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Returns the largest ID_Texto, or 0 on an empty table, because ISNULL replaces the null
        /// MAX. Update adds 1 to this value to number new rows.
        /// </summary>
        public int getIdMax()
        {
           
                string myQuery;

                myQuery = "SELECT ISNULL(MAX(ID_Texto),0) FROM dbo.Textos";

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = myQuery;
                try               {
                int numMaxTextos = Convert.ToInt32(ExecuteScalar(sqlCommand));
                return numMaxTextos;
               
            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.getIdMax: " + Ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Queries for a row whose OrdenTexto equals orden and returns true when the converted
        /// scalar differs from -1.
        /// </summary>
        public bool buscarOrdenTexto(int orden)
        {
            try
            {
                string query = "";
                query += "Select OrdenTexto from dbo.Textos where OrdenTexto = " + orden + "";

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = query;

                int ordenActual = Convert.ToInt32(ExecuteScalar(sqlCommand));

                if (ordenActual != -1)
                {
                    return true;
                }
                else { 
                    return false;
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.buscarOrdenTexto: " + Ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Sets the text's OrdenTexto to one more than the entity's OrdenTexto and records
        /// ModificadoPor. For example, an OrdenTexto of 4 stores 5. Returns the row count reported
        /// by ExecuteNoneQuery.
        /// </summary>
        public int UpdateTodo(TextoDL objTextoEntidad)
        {
            int registrosAfectados;
            string query;
            query = "";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;

            query += "Update dbo.Textos SET OrdenTexto = @orden + 1, ModificadoPor = @modificadoPor " +
                     " WHERE ID_Texto = @Id";

            sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;
            try
            {

                sqlCommand.Parameters.Add("@Id", SqlDbType.Int).Value = objTextoEntidad.ID_Texto.Equals(string.Empty) ? (object)DBNull.Value : objTextoEntidad.ID_Texto;

                sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = objTextoEntidad.OrdenTexto.Equals(string.Empty) ? (object)DBNull.Value : objTextoEntidad.OrdenTexto;
                // An empty ModificadoPor is sent as DBNull, so the column is stored as NULL.
                sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = (!objTextoEntidad.ModificadoPor.Equals(string.Empty) ? (object)objTextoEntidad.ModificadoPor : DBNull.Value);


                registrosAfectados = ExecuteNoneQuery(sqlCommand);

                return registrosAfectados;

            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.UpdateTodo: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Inserts one text with the ID_Texto the caller supplies. An empty name, memo or
        /// ModificadoPor is stored as NULL. ID_TextoPadre and NivelCapitulo are not part of this
        /// insert. Returns the number of rows inserted.
        /// </summary>
        public int Insert(TextoDL objTextoEntidad)
        {
            int registrosAfectados;
            string query;
            query = "";

            query += "Insert Into dbo.Textos (ID_Texto, NombreTexto, OrdenTexto, MemoTexto, ModificadoPor ) " +
                     "Values (@Id, @nombre, @orden, @memo, @modificadoPor) ";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;
            try
            {

                sqlCommand.Parameters.Add("@Id", SqlDbType.Int).Value = objTextoEntidad.ID_Texto.Equals(string.Empty) ? (object)DBNull.Value : objTextoEntidad.ID_Texto;
                sqlCommand.Parameters.Add("@nombre", SqlDbType.NVarChar).Value = (!objTextoEntidad.NombreTexto.Equals(string.Empty) ? (object)objTextoEntidad.NombreTexto : DBNull.Value);
                sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = objTextoEntidad.OrdenTexto.Equals(string.Empty) ? (object)DBNull.Value : objTextoEntidad.OrdenTexto;
                sqlCommand.Parameters.Add("@memo", SqlDbType.NVarChar).Value = (!objTextoEntidad.MemoTexto.Equals(string.Empty) ? (object)objTextoEntidad.MemoTexto : DBNull.Value);
                sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = (!objTextoEntidad.ModificadoPor.Equals(string.Empty) ? (object)objTextoEntidad.ModificadoPor : DBNull.Value);

                registrosAfectados = ExecuteNoneQuery(sqlCommand);

                return registrosAfectados;

            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.Insert: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Deletes the row with the given ID_Texto and returns the number of rows removed, which is
        /// 0 when none matched.
        /// </summary>
        public int Delete(int idTexto)
        {
            int registrosAfectados;
            string query;
            query = "";

            query += "Delete From Textos where ID_Texto = @id";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;
            try
            {
                
                sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = idTexto;
                registrosAfectados = ExecuteNoneQuery(sqlCommand);

                return registrosAfectados;
            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.Delete: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns true when the lookup yields a nonzero ID_Texto. With no matching row, the null
        /// scalar converts to 0 and the result is false.
        /// </summary>
        public Boolean comprobarExiste(int codTexto)
        {
            string query = "";
            query += "SELECT ID_Texto from dbo.Textos where ID_Texto = " + codTexto + "";


            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;

            try
            {
                int registrosAfectados = Convert.ToInt32(ExecuteScalar(sqlCommand));

                if (registrosAfectados != 0)
                {
                    return true;
                }
                else
                {
                    return false;

                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.comprobarExiste: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Rewrites the name, order, memo and ModificadoPor of the text with the matching ID_Texto,
        /// leaving its parent and chapter level unchanged. Empty strings are written as NULL, not
        /// skipped, so the caller must pass the full values.
        /// </summary>
        public int Modificar(TextoDL objTextoEntidad)
        {
            int registrosAfectados;
            string query;
            query = "Update Textos SET NombreTexto = @nombre, OrdenTexto = @orden, MemoTexto = @memo, ModificadoPor = @modificadoPor " +
                     " WHERE ID_Texto = @Id";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;
            try
            {

                sqlCommand.Parameters.Add("@Id", SqlDbType.Int).Value = objTextoEntidad.ID_Texto.Equals(string.Empty) ? (object)DBNull.Value : objTextoEntidad.ID_Texto;
                sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = (!objTextoEntidad.NombreTexto.Equals(string.Empty) ? (object)objTextoEntidad.NombreTexto : DBNull.Value);
                sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = objTextoEntidad.OrdenTexto.Equals(string.Empty) ? (object)DBNull.Value : objTextoEntidad.OrdenTexto;
                sqlCommand.Parameters.Add("@memo", SqlDbType.NVarChar).Value = (!objTextoEntidad.MemoTexto.Equals(string.Empty) ? (object)objTextoEntidad.MemoTexto : DBNull.Value);
                sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = (!objTextoEntidad.ModificadoPor.Equals(string.Empty) ? (object)objTextoEntidad.ModificadoPor : DBNull.Value);

                registrosAfectados = ExecuteNoneQuery(sqlCommand);

                return registrosAfectados;

            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.Modificar: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Saves every pending change of a DataTable shaped like dbo.Textos. Rows in Added state
        /// first receive consecutive ids after the current maximum. A SqlCommandBuilder then
        /// derives the INSERT, UPDATE and DELETE commands, and the adapter applies them. Returns 1
        /// on success and 0 if any step throws.
        /// </summary>
        public int Update(DataTable dt)
        {
            try
            {

                // The query is lazy and is evaluated again by the foreach below. Setting ID_Texto
                // does not change the Added row state, so the same rows are enumerated both times.
                var modifiedRows = from row in dt.AsEnumerable()
                                   where row.RowState == DataRowState.Added
                                   select row;


                // MoveNext only checks that at least one row was added, so getIdMax is queried
                // only when there is something to number.
                if (modifiedRows.GetEnumerator().MoveNext())
                {
                    // For example, with a maximum ID_Texto of 40 and three added rows, the rows
                    // receive 41, 42 and 43 in table order.
                    int newIdClase = this.getIdMax() + 1;
                    foreach (var row in modifiedRows)
                    {
                        row.BeginEdit();
                        row["ID_Texto"] = newIdClase;
                        row.EndEdit();

                        newIdClase++;
                    }
                }

                OpenSqlConnection();

                SqlCommand sqlCommand = new SqlCommand();
                // The command uses the connection opened just above, so the adapter and the
                // command builder work on SqlConn.
                sqlCommand.Connection = base.SqlConn;
                // The condition 1=2 returns no rows. The adapter only needs the column schema so
                // the command builder can generate the write commands.
                sqlCommand.CommandText = "Select * from dbo.Textos where 1=2";

                SqlDataAdapter adapter = new SqlDataAdapter(sqlCommand);

                SqlCommandBuilder Cb = new SqlCommandBuilder(adapter);
                // OverwriteChanges makes the generated UPDATE and DELETE commands match rows by
                // primary key only, so they overwrite the stored values instead of raising a
                // concurrency error. SetAllValues false makes UPDATE send only the changed
                // columns.
                Cb.ConflictOption = ConflictOption.OverwriteChanges;
                Cb.SetAllValues = false;

                // Rows are sent one by one without a transaction shown here, so if a later row
                // fails, earlier rows may already be saved when the method returns 0.
                adapter.Update(dt);

                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static void OnRowUpdated(object sender, SqlRowUpdatedEventArgs e)
        {
            string opcion = "";
            switch (e.StatementType)
            {
                case StatementType.Delete:
                    opcion = "D";
                    break;
                case StatementType.Insert:
                    opcion = "I";
                    break;
                case StatementType.Update:
                    opcion = "U";
                    break;
            }
            // e.Row must contain a ModificadoPor column, or the indexer throws.
            var track = new TrackQuery(e.Row["ModificadoPor"].ToString(), DateTime.Now, "Textos", TrackDBDAL.getGeneratedSql(e.Command), opcion);
            TrackQueryDAL.SaveTrackQuery(track);
        }

        /// <summary>
        /// Returns NombreTexto for the given id. The int id is formatted straight into the SQL
        /// text.
        /// </summary>
        public string ObtenerNombreTexto(int id_texto)
        {
            string nombreTexto = string.Empty;
            string sqlCommand = String.Format(@"SELECT NombreTexto FROM Textos WHERE ID_Texto = {0}", id_texto);
            try
            {
                SqlCommand command = new SqlCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = sqlCommand;
                nombreTexto = ExecuteScalar(command).ToString();
            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.ObtenerNombreTexto: " + Ex.Message, new Exception());
            }
            return nombreTexto;
        }

        /// <summary>
        /// WHERE is always written, so pWhereClause must be a nonempty condition, and it may refer
        /// to the alias t. Each row becomes a TextoDL, and a null or empty column leaves its
        /// property at the default.
        /// </summary>
        public List<TextoDL> ObtenerTextos(string pWhereClause)
        {
            List<TextoDL> textos = new List<TextoDL>();
            string sqlCommand = String.Format(@"SELECT ID_Texto, NivelCapitulo, NombreTexto, OrdenTexto, MemoTexto, ID_TextoPadre FROM Textos t WHERE {0}", pWhereClause);

            try
            {
                DataTable textosDB = GetDataTable(sqlCommand);
                if (textosDB == null || textosDB.Rows.Count.Equals(0))
                    return textos;

                foreach (DataRow text in textosDB.Rows)
                {
                    TextoDL textoDL = new TextoDL();
                    // ID_Texto is converted without a check, so every returned row must have one.
                    textoDL.ID_Texto = Convert.ToInt32(text["ID_Texto"].ToString());
                    if (text["ID_TextoPadre"] != null && text["ID_TextoPadre"].ToString() != string.Empty)
                        textoDL.ID_TextoPadre = Convert.ToInt32(text["ID_TextoPadre"].ToString());
                    if (text["NivelCapitulo"] != null && text["NivelCapitulo"].ToString() != string.Empty)
                        textoDL.NivelCapitulo = Convert.ToInt16(text["NivelCapitulo"].ToString());
                    if (text["NombreTexto"] != null && text["NombreTexto"].ToString() != string.Empty)
                        textoDL.NombreTexto = text["NombreTexto"].ToString();
                    if (text["MemoTexto"] != null && text["MemoTexto"].ToString() != string.Empty)
                        textoDL.MemoTexto = text["MemoTexto"].ToString();
                    if (text["OrdenTexto"] != null && text["OrdenTexto"].ToString() != string.Empty)
                        textoDL.OrdenTexto = Convert.ToInt32(text["OrdenTexto"].ToString());

                    textos.Add(textoDL);
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.ObtenerTextos: " + Ex.Message, new Exception());
            }
            return textos;
        }

        /// <summary>
        /// Collects the matching ID_Texto values in the order the reader returns them.
        /// </summary>
        public List<Int32> ObtenerIDTextos(string pWhereClause)
        {
            List<int> idTextos = new List<int>();
            string sqlCommand = String.Format(@"SELECT ID_Texto FROM Textos t WHERE {0}", pWhereClause);

            try
            {
                SqlCommand command = new SqlCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = sqlCommand;
                using (SqlDataReader reader = ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        // GetInt32 needs the first column to be a non-null int, or the read throws
                        // and is rethrown with the method name.
                        idTextos.Add(reader.GetInt32(0));
                    }
                    reader.Close();
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.ObtenerIDTextos: " + Ex.Message, new Exception());
            }
            return idTextos;
        }

        /// <summary>
        /// Calls the table-valued function fnObtenerIDTextosHijos with the given id. It returns one
        /// TextoDL per result row, with only ID_Texto filled, from the first column. The connection
        /// is opened on BaseDAL's SqlConn, and this method does not close it.
        /// </summary>
        public List<TextoDL> ObtenerIDTextosHijos(int ID_Texto)
        {
            List<TextoDL> textos = new List<TextoDL>();
            string sqlCommand = @"select * from fnObtenerIDTextosHijos(@ID_Texto)";

            OpenSqlConnection();
            SqlCommand command = new SqlCommand();
            command.Connection = SqlConn;
            command.CommandText = sqlCommand;
            command.Parameters.Add("@ID_Texto", SqlDbType.Int).Value = ID_Texto;

            try
            {
                SqlDataReader reader = command.ExecuteReader();
                // An empty result skips the loop and returns an empty list.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        TextoDL texto = new TextoDL();
                        texto.ID_Texto = reader.GetInt32(0);

                        textos.Add(texto);
                    }
                }
                reader.Close();
            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.ObtenerIDTextosHijos: " + Ex.Message, new Exception());
            }
            return textos;
        }

        /// <summary>
        /// Counts Reglas_Resultados rows whose Id_ValorResultado is this text, limited to rules
        /// whose relation has the type TipoRelacionEnum.AsociadoATextoIndividual. A nonzero count
        /// means such a rule result refers to the text.
        /// </summary>
        public int TextoAsociado_A_ReglasResultados(int pIDTexto)
        {
            try
            {
                int registrosAfectados = 0;
                string query = @"  SELECT count(rr.ID)
                                      FROM Reglas_Resultados rr  
                                      INNER JOIN Reglas reg on rr.Id_Regla = reg.ID
                                      INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                      WHERE rr.Id_ValorResultado= @idTexto  
                                      AND rel.ID_Tipo_Relacion = @tipoRelacion";

                SqlCommand command = new SqlCommand();
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = query;

                command.Parameters.Add("@idTexto", SqlDbType.Int).Value = (pIDTexto.Equals(string.Empty) ? (object)DBNull.Value : pIDTexto);
                command.Parameters.Add("@tipoRelacion", SqlDbType.Int).Value = ObsaVio.Enums.TipoRelacionEnum.AsociadoATextoIndividual;

                registrosAfectados = Convert.ToInt32(ExecuteScalar(command));

                return registrosAfectados;

            }
            catch (Exception Ex)
            {
                throw new Exception("Textos_DAL.TextoAsociado_A_ReglasResultados: " + Ex.Message, new Exception());
            }
        }
        #endregion

    }
}
