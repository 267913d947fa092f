/*
 * Reads and writes rows of the Valores table, which holds the selectable values of each entity,
 * and answers usage checks against the rule tables. Every method builds its own SqlCommand and
 * runs it through an inherited helper (GetDataTable, ExecuteReader, ExecuteScalar,
 * ExecuteNoneQuery or ExcecuteProcedureWithParams), so calls share no state and need no particular
 * order. Most list queries sort by OrdenValor. Several methods run SQL text written by the caller
 * and map its columns by position. Any failure is rethrown as a new Exception whose message is the
 * method's label followed by the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using NorveVia;
using Amikit_Helper;
using ObsaVio;

namespace GalleRel
{
	/// <summary>
	/// Inherits its connection handling and query execution from BaseDAL and declares no fields of
	/// its own.
	/// </summary>
	public class ValoresDAL : BaseDAL
	{
		#region Constructors
        /// <summary>
        /// Sets nothing up, so one instance can be reused for any number of calls.
        /// </summary>
        public ValoresDAL()
		{
		}
		#endregion

		#region †Methods‡

		/// <summary>
		/// Returns every value of every entity with its display and ordering columns, in OrdenValor
		/// order; no filter is applied.
		/// </summary>
		public DataTable SelectAll()
		{
			try
			{
                string strSQL = "SELECT ID_Valor , ID_EntidadValor, Descripcion, Valor, ValorNumerico, Valor_Visible, ValorPreferente, ToolTip, OrdenValor  From Valores ORDER BY OrdenValor ASC";
				DataTable dtb = GetDataTable(strSQL);
				return dtb;
			}
			catch(Exception ex)
			{
                // The caught exception is not kept as the inner exception; only its message text
                // reaches the caller, after the label.
                throw new Exception("Valores_DAL.SelectAll: " + ex.Message, new Exception());
			}
		}
        /// <summary>
        /// Returns every column of the matching rows, in OrdenValor order.
        /// </summary>
        public DataTable SelectWhere(string sqlWhere)
        {
            try
            {
                // The caller's text is placed directly after WHERE, so it must be a complete SQL
                // condition in terms of Valores columns; an empty string leaves a bare WHERE and
                // the query fails.
                string strSQL = "SELECT * From Valores where " + sqlWhere + " ORDER BY OrdenValor ASC";
                DataTable dtb = GetDataTable(strSQL);
                return dtb;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the values together with the ID and name of the entity each one belongs to, for
        /// listing across all entities.
        /// </summary>
        public DataTable SelectAnalisis()
        {
            try
            {
                // The LEFT JOIN keeps a value whose ID_EntidadValor has no row in Entidades; its
                // ID_Entidad and Entidad columns then come back as NULL.
                string strSQL = @"SELECT v.ID_Valor AS ID, e.ID_Entidad ,e.Entidad, v.Descripcion, v.ToolTip, v.Valor_Visible, v.ValorPreferente AS Preferente
                                    FROM Valores v
                                    LEFT JOIN Entidades e ON V.ID_EntidadValor = E.ID_Entidad
                                    ORDER BY OrdenValor ASC";
                DataTable dtb = GetDataTable(strSQL);
                return dtb;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.SelectAnalisis: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Appends one time-stamped line to a log file in a Traza folder beside the running
        /// program.
        /// </summary>
        private void Traza(string texto)
		{
			// The folder is found from the entry assembly's location and is created on the first
			// call if it is missing.
			string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\Traza";
			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
			string Texto = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString() + " -> " + texto;
            // The file name carries the date as yyyyMMdd, so a new file starts each day, and the
            // true argument opens it for appending.
            System.IO.StreamWriter wrFichero = new System.IO.StreamWriter(path + "\\Amikit" + System.DateTime.Now.ToString("yyyyMMdd") + ".txt", true);
			wrFichero.WriteLine(Texto);
			// Closing flushes the line to disk; any exception before this point leaves the writer
			// open until it is collected.
			wrFichero.Close();
        }
		/// <summary>
		/// Returns the values of the entity set in objValoresDL.ID_EntidadValor, with the ID shown
		/// in front of each description.
		/// </summary>
		public DataTable SelectView(ValorDL objValoresDL)
		{
			try
			{
                // The description column is rebuilt as the ID in brackets followed by the text:
                // ID_Valor 7 with Descripcion "Rojo" gives "(7) Rojo".
                string strSQL = "SELECT  ID_Valor, ID_ValorProlog, ID_EntidadValor,'(' + CAST(ID_Valor AS varchar) + ') ' +  Descripcion AS DESCRIPCION, Valor, ToolTip, Imagen, OrdenValor, Valor_Visible From Valores" +
                                 " WHERE ID_EntidadValor = @idEntidad ORDER BY OrdenValor ASC";
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSQL;
                // The entity ID goes in as a typed parameter, so it is never pasted into the SQL
                // text.
                cmd.Parameters.Add("@idEntidad", SqlDbType.Int).Value = objValoresDL.ID_EntidadValor;
                DataTable dtb = GetDataTable(cmd);
				return dtb;
			}
			catch(Exception ex)
			{
                throw new Exception("Valores_DAL.SelectView: " + ex.Message, new Exception());
			}
		}
        /// <summary>
        /// Same rows and filter as SelectView, but DESCRIPCION holds the plain description without
        /// the bracketed ID.
        /// </summary>
        public DataTable SelectViewSinID(ValorDL objValoresDL)
		{
			try
			{
                string strSQL = "SELECT  ID_Valor, ID_ValorProlog, ID_EntidadValor,Descripcion AS DESCRIPCION, Valor, ToolTip, Imagen, OrdenValor, Valor_Visible From Valores" +
                                " WHERE ID_EntidadValor = @idEntidad ORDER BY OrdenValor ASC";
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSQL;
                cmd.Parameters.Add("@idEntidad", SqlDbType.Int).Value = objValoresDL.ID_EntidadValor;
                DataTable dtb = GetDataTable(cmd);
                return dtb;
			}
			catch(Exception ex)
			{
                throw new Exception("Valores_DAL.SelectViewSinID: " + ex.Message, new Exception());
			}
		}
		/// <summary>
		/// Loads one value identified by both its entity and its own ID into a ValorDL.
		/// </summary>
		public ValorDL SelectValor(int ID_EntidadValor, int ID_Valor)
		{
			try
			{
				
				// Created before the query, so when no row matches, the caller gets this object
				// with its default field values rather than null.
				ValorDL objValoresDL = new ValorDL();
                string strSQL = "SELECT ID_Valor, ID_ValorProlog, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, Imagen, OrdenValor, Valor_Visible, ModificadoPor From Valores" +
                                  " WHERE ID_EntidadValor = @idEntidad and ID_Valor = @idValor";
				SqlCommand cmd = new SqlCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = strSQL;
                cmd.Parameters.Add("@idEntidad", SqlDbType.Int).Value = ID_EntidadValor;
                cmd.Parameters.Add("@idValor", SqlDbType.Int).Value = ID_Valor;
                using (SqlDataReader reader = ExecuteReader(cmd))
				{
					// If several rows matched, each pass overwrites the fields and the last row
					// read wins.
					while (reader.Read())
					{
						// Both IDs are copied from the arguments rather than read from columns 0
						// and 2, which is why those ordinals are never read.
						objValoresDL.ID_Valor = ID_Valor;
                        // Each ordinal refers to the position in the SELECT list above, so adding
                        // or reordering columns there means changing these indexes; NULL columns
                        // leave the field at its default.
                        if (!reader.IsDBNull(1)) objValoresDL.ID_ValorProlog = reader.GetInt32(1);
						objValoresDL.ID_EntidadValor = ID_EntidadValor;
						if (!reader.IsDBNull(3)) objValoresDL.Descripcion = reader.GetString(3);
						if (!reader.IsDBNull(4)) objValoresDL.Valor = reader.GetString(4);
                        if (!reader.IsDBNull(5)) objValoresDL.ValorNumerico = reader.GetDecimal(5);
                        if (!reader.IsDBNull(6)) objValoresDL.Valor_Preferente = reader.GetBoolean(6);
                        if (!reader.IsDBNull(7)) objValoresDL.ToolTip = reader.GetString(7);
                        if (!reader.IsDBNull(8)) objValoresDL.Imagen = reader.GetString(8);
                        if (!reader.IsDBNull(9)) objValoresDL.OrdenValor = reader.GetInt32(9);
                        if (!reader.IsDBNull(10)) objValoresDL.Valor_Visible = reader.GetBoolean(10);
                        if (!reader.IsDBNull(11)) objValoresDL.ModificadoPor = reader.GetString(11);
					}
					reader.Close();
				}
				return objValoresDL;
			}
			catch(Exception ex)
			{
                throw new Exception("Valores_DAL.SelectValor: " + ex.Message, new Exception());
			}
		}
		/// <summary>
		/// Returns the values of one entity in OrdenValor order, with the same columns as
		/// SelectViewSinID but the description under its own column name.
		/// </summary>
		public DataTable Select(ValorDL objValoresDL)
		{
			try
			{
                string strSQL = "SELECT ID_Valor, ID_ValorProlog, ID_EntidadValor, Descripcion, Valor, ToolTip, Imagen, OrdenValor, Valor_Visible From Valores" +
                                  " WHERE ID_EntidadValor = @idEntidad ORDER BY OrdenValor ASC";

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSQL;
                cmd.Parameters.Add("@idEntidad", SqlDbType.Int).Value = objValoresDL.ID_EntidadValor;
                DataTable dtb = GetDataTable(cmd);
                return dtb;
			}
			catch(Exception ex)
			{
                throw new Exception("Valores_DAL.Select: " + ex.Message, new Exception());
			}
		}

		/// <summary>
		/// Returns one entity's values shaped for a grid, in OrdenValor order.
		/// </summary>
		public DataTable Valores_ObtenerDatosGrid(ValorDL objValoresDL)
		{
			try
			{
                // The grid column named ValorNumerico carries the text column Valor; the numeric
                // column of the same name is not selected here.
                string strSQL = "SELECT ID_Valor, ID_EntidadValor, Descripcion, Valor AS ValorNumerico, ValorPreferente, ToolTip, OrdenValor, Valor_Visible From Valores" +
                                  " WHERE ID_EntidadValor = @idEntidad ORDER BY OrdenValor ASC";

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSQL;
                cmd.Parameters.Add("@idEntidad", SqlDbType.Int).Value = objValoresDL.ID_EntidadValor;
                DataTable dtb = GetDataTable(cmd);
                return dtb;
			}
			catch (Exception ex)
			{
                throw new Exception("Valores_DAL.Valores_ObtenerDatosGrid: " + ex.Message, new Exception());
			}
		}

        /// <summary>
        /// Obtener los valores de una entidad específica
        /// </summary>
        /// <param name="idEntidad">ID de la entidad</param>
        /// <returns>DataTable con identificador y descripción</returns>
        public DataTable Valores_ValoresPorEntidad(int idEntidad)
        {
            // Shares the filter and ordering of SelectValoresEntidad and returns the same two
            // columns.
            try
            {
                string sql = @"SELECT ID_Valor, Descripcion 
                                    FROM Valores
                                    WHERE ID_EntidadValor = @idEntidad 
                                    ORDER BY OrdenValor ASC";
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Parameters.Add("@idEntidad", SqlDbType.Int).Value = idEntidad;
                DataTable dtb = GetDataTable(cmd);
                return dtb;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.Valores_ValoresPorEntidad: " + ex.Message, new Exception());
            }
        }

		/// <summary>
		/// Runs any SQL text given by the caller and returns its result set as a table.
		/// </summary>
		public DataTable Select(string sql)
		{
			try
			{
				SqlCommand cmd = new SqlCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = sql;
				DataTable dtb = GetDataTable(cmd);
				return dtb;
			}
			catch(Exception ex)
			{
                throw new Exception("Valores_DAL.Select: " + ex.Message, new Exception());
			}
		}

		/// <summary>
		/// Runs caller SQL and turns each row into a ValorPosibleDL, reading the columns purely by
		/// position.
		/// </summary>
		public List<ValorPosibleDL> getListValores(string sql)
		{
            List<ValorPosibleDL> valoresPossiblesDL = new List<ValorPosibleDL>();
            try
            {
				SqlCommand cmd = new SqlCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = sql;
                
                using (SqlDataReader reader = ExecuteReader(cmd))
				{
                    ValorPosibleDL valoresPossibleDL;
					while (reader.Read())
					{
                        valoresPossibleDL = new ValorPosibleDL();                            
                        // Columns 0 and 1 are read without a NULL check and must be non-null
                        // integers: entity ID first, then value ID.
                        valoresPossibleDL.IDEntidad = reader.GetInt32(0);
                        valoresPossibleDL.IDValor = reader.GetInt32(1);
                        if (!reader.IsDBNull(2)) valoresPossibleDL.Valor = reader.GetString(2);
                        // Column 3 must be a SQL decimal; it is read as decimal and then converted
                        // to double for the ValorNumerico field.
                        if (!reader.IsDBNull(3)) valoresPossibleDL.ValorNumerico = Convert.ToDouble(reader.GetDecimal(3));
                        // Column 4 is the description and column 5 the tooltip; NULL in either
                        // leaves the field unset.
                        if (!reader.IsDBNull(4)) valoresPossibleDL.Descripcion = reader.GetString(4);
                        if (!reader.IsDBNull(5)) valoresPossibleDL.ToopTip = reader.GetString(5);

                        // A new object is created per row, so each list entry is independent; a
                        // query with no rows returns an empty list.
                        valoresPossiblesDL.Add(valoresPossibleDL);
					}
					reader.Close();
				}
                return valoresPossiblesDL;
			}
			catch(Exception ex)
			{
                throw new Exception("Valores_DAL.getListValores: " + ex.Message, new Exception());
			}
		}

        /// <summary>
        /// Like getListValores, but expects an integer in column 5 and does not read column 4.
        /// </summary>
        public List<ValorPosibleDL> getListValoresPreferentes(string sql)
        {
            List<ValorPosibleDL> valoresPossiblesDL = new List<ValorPosibleDL>();
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                using (SqlDataReader reader = ExecuteReader(cmd))
                {
                    ValorPosibleDL valoresPossibleDL;
                    while (reader.Read())
                    {
                        valoresPossibleDL = new ValorPosibleDL();
                        valoresPossibleDL.IDEntidad = reader.GetInt32(0);
                        valoresPossibleDL.IDValor = reader.GetInt32(1);
                        if (!reader.IsDBNull(2)) valoresPossibleDL.Valor = reader.GetString(2);
                        if (!reader.IsDBNull(3)) valoresPossibleDL.ValorNumerico = Convert.ToDouble(reader.GetDecimal(3));
                        // Column 5 is read as an int and stored as text in Descripcion; ToolTip is
                        // never filled here.
                        if (!reader.IsDBNull(5)) valoresPossibleDL.Descripcion = reader.GetInt32(5).ToString();

                        valoresPossiblesDL.Add(valoresPossibleDL);
                    }
                    reader.Close();
                }
                return valoresPossiblesDL;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.getListValoresPreferentes: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Runs caller SQL and wraps the integer in the first column of each row in a TVPIntegerDL,
        /// for later use as a table-valued parameter.
        /// </summary>
        public List<TVPIntegerDL> ListaValores(string strOuery)
        {
            try
            {
                List<TVPIntegerDL> listaIds = new List<TVPIntegerDL>();
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strOuery;
                using (SqlDataReader reader = ExecuteReader(cmd))
                {
                    TVPIntegerDL id;
                    while (reader.Read())
                    {
                        // Column 0 must be a non-null int; the row's other columns are ignored.
                        id = new TVPIntegerDL(reader.GetInt32(0));
                        listaIds.Add(id);
                    }
                    reader.Close();
                }
                return listaIds;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ListaValores: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Runs caller SQL and builds one EntidadImagenValorDL per row from three of its columns.
        /// </summary>
        public List<EntidadImagenValorDL> ListaValoresImagenes(string strOuery)
        {
            try
            {
                List<EntidadImagenValorDL> listaImagenes = new List<EntidadImagenValorDL>();
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strOuery;

                using (SqlDataReader reader = ExecuteReader(cmd))
                {
                    EntidadImagenValorDL imagen;
                    while (reader.Read())
                    {
                        // Arguments come from columns 3, 1 and 0 in that order; columns 3 and 1
                        // must be non-null ints, column 2 is not read, and a NULL in column 0
                        // becomes an empty string.
                        imagen = new EntidadImagenValorDL(reader.GetInt32(3), reader.GetInt32(1), reader.IsDBNull(0) ? "": reader.GetString(0));
                        listaImagenes.Add(imagen);
                    }
                    reader.Close();
                }
                return listaImagenes;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ListaValores: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the largest OrdenValor across the whole table, not per entity.
        /// </summary>
        public int SelectOrdenMaximo()
        {
            int total = int.MinValue;
            string sql = "";
            sql += "select max(OrdenValor) as Orden from Valores ";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                // If the inherited ExecuteScalar passes the NULL that MAX yields on an empty table
                // through as DBNull, Convert.ToInt32 throws and the call fails with the labelled
                // exception.
                total = Convert.ToInt32(ExecuteScalar(cmd));
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.SelectOrdenMaximo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Sets the Imagen column and the ModificadoPor user of one value, identified by ID_Valor
        /// alone.
        /// </summary>
        public int InsertarImagenBBDD(int id, string imagen, string usuario)
		{
			string sql = "";
            sql = "update Valores set Imagen = @prImagen, ModificadoPor=@prUsuario where Id_Valor = @id";
			try
			{
				SqlCommand cmd = new SqlCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = sql;
                // An empty image or user string is stored as NULL; a null string throws on Equals,
                // and the call fails.
                cmd.Parameters.Add("@prImagen", SqlDbType.VarChar).Value = !imagen.Equals(string.Empty) ? (object)imagen : System.DBNull.Value;
                cmd.Parameters.Add("@prUsuario", SqlDbType.VarChar).Value = !usuario.Equals(string.Empty) ? (object)usuario : System.DBNull.Value;
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = id.Equals(string.Empty) ? System.DBNull.Value : (object)id;
				int result = ExecuteNoneQuery  (cmd);
				return result;

			}
			catch (Exception ex)
			{
                throw new Exception("Valores_DAL.InsertarImagenBBDD: " + ex.Message, new Exception());
			}

        }

        /// <summary>
        /// Adds one value row; the ID_Valor comes from the object and is not generated by this
        /// method.
        /// </summary>
        public int Insert(ValorDL objValoresDL)
        {
            string sql = "";
            // The literal carries an embedded line break inside the VALUES list, which SQL Server
            // treats as whitespace.
            sql += "Insert Into Valores ( ID_Valor, ID_EntidadValor, Descripcion, Valor, ValorNumerico, ValorPreferente, ToolTip, OrdenValor, Valor_Visible, ModificadoPor ) Values (@id,\r\n            @id_entidadvalor,@descripcion,@Valor,@ValorNumerico,@ValorPreferente, @tooltip,@ordenvalor,@valor_visible, @usuario) ";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                // An ID or entity of 0 is sent as NULL, so the insert then depends on whether
                // those columns accept NULL.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = objValoresDL.ID_Valor.Equals(0) ? System.DBNull.Value : (object)objValoresDL.ID_Valor;
                cmd.Parameters.Add("@id_entidadvalor", SqlDbType.Int).Value = objValoresDL.ID_EntidadValor.Equals(0) ? System.DBNull.Value : (object)objValoresDL.ID_EntidadValor;
                // Descripcion, Valor, ToolTip and ModificadoPor must not be null, because Equals
                // is called on them; empty strings are sent as NULL.
                cmd.Parameters.Add("@descripcion", SqlDbType.VarChar).Value = !objValoresDL.Descripcion.Equals(string.Empty) ? (object)objValoresDL.Descripcion : System.DBNull.Value;
                cmd.Parameters.Add("@Valor", SqlDbType.VarChar).Value = !objValoresDL.Valor.Equals(string.Empty) ? (object)objValoresDL.Valor : System.DBNull.Value;
                cmd.Parameters.Add("@ValorNumerico", SqlDbType.Decimal).Value = objValoresDL.ValorNumerico.Equals(0d) ? System.DBNull.Value : (object)objValoresDL.ValorNumerico;
                cmd.Parameters.Add("@ValorPreferente", SqlDbType.Bit).Value = objValoresDL.Valor_Preferente.Equals(string.Empty) ? System.DBNull.Value : (object)objValoresDL.Valor_Preferente;
                cmd.Parameters.Add("@tooltip", SqlDbType.VarChar).Value = !objValoresDL.ToolTip.Equals(string.Empty) ? (object)objValoresDL.ToolTip : System.DBNull.Value;
				// An OrdenValor of 0 is stored as NULL instead of 0.
				cmd.Parameters.Add("@ordenvalor", SqlDbType.Int).Value = objValoresDL.OrdenValor.Equals(0) ? System.DBNull.Value : (object)objValoresDL.OrdenValor;
                cmd.Parameters.Add("@valor_visible", SqlDbType.Bit).Value = objValoresDL.Valor_Visible.Equals(string.Empty) ? System.DBNull.Value : (object)objValoresDL.Valor_Visible;
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar).Value = !objValoresDL.ModificadoPor.Equals(string.Empty) ? (object)objValoresDL.ModificadoPor : System.DBNull.Value;
                int result = ExecuteNoneQuery(cmd);
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.Insert: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Deletes by ID_Valor alone, regardless of entity; the return is whatever ExecuteNoneQuery
        /// reports for the statement.
        /// </summary>
        public int Delete(ValorDL objValoresDL)
        {
            string sql = "";
            sql += "Delete From Valores where ID_Valor = @id";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = objValoresDL.ID_Valor.Equals(string.Empty) ? System.DBNull.Value : (object)objValoresDL.ID_Valor;
                int result = ExecuteNoneQuery(cmd);
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.Delete: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Overwrites the editable columns of one value, located by ID_Valor.
        /// </summary>
        public int UpdateAll(ValorDL objValoresDL)
        {
            string sql = "";
            // ID_EntidadValor, ID_ValorProlog and Imagen are not in the SET list, so an update
            // never moves a value to another entity or touches its image.
            sql += "Update Valores SET Descripcion = @descripcion, Valor = @Valor, ValorNumerico = @ValorNumerico, ValorPreferente = @ValorPreferente, ToolTip = @tooltip,  OrdenValor = @ordenvalor, Valor_Visible = @valor_visible, ModificadoPor = @usuario WHERE ID_Valor = @id";
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Parameters.Add("@descripcion", SqlDbType.VarChar).Value = !objValoresDL.Descripcion.Equals(string.Empty) ? (object)objValoresDL.Descripcion : System.DBNull.Value;
                cmd.Parameters.Add("@Valor", SqlDbType.VarChar).Value = !objValoresDL.Valor.Equals(string.Empty) ? (object)objValoresDL.Valor : System.DBNull.Value;
                // Unlike Insert, this line never sends NULL: it passes either 0 or the field,
                // which is itself 0 in the first case.
                cmd.Parameters.Add("@ValorNumerico", SqlDbType.Decimal).Value = objValoresDL.ValorNumerico.Equals(0) ? 0 : (object)objValoresDL.ValorNumerico;
                cmd.Parameters.Add("@ValorPreferente", SqlDbType.Bit).Value = objValoresDL.Valor_Preferente.Equals(string.Empty) ? System.DBNull.Value : (object)objValoresDL.Valor_Preferente;
                cmd.Parameters.Add("@tooltip", SqlDbType.VarChar).Value = !objValoresDL.ToolTip.Equals(string.Empty) ? (object)objValoresDL.ToolTip : System.DBNull.Value;
				cmd.Parameters.Add("@ordenvalor", SqlDbType.Int).Value = objValoresDL.OrdenValor.Equals(0) ? System.DBNull.Value : (object)objValoresDL.OrdenValor;
                cmd.Parameters.Add("@valor_visible", SqlDbType.Bit).Value = objValoresDL.Valor_Visible.Equals(string.Empty) ? System.DBNull.Value : (object)objValoresDL.Valor_Visible;
                // An ID_Valor of 0 becomes NULL, and since "ID_Valor = NULL" is never true, the
                // update then changes no rows.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = objValoresDL.ID_Valor.Equals(0) ? System.DBNull.Value : (object)objValoresDL.ID_Valor;
                // SqlClient binds these parameters by name, so their order here need not match the
                // order they appear in the SQL.
                cmd.Parameters.Add("@usuario", SqlDbType.VarChar).Value = !objValoresDL.ModificadoPor.Equals(string.Empty) ? (object)objValoresDL.ModificadoPor : System.DBNull.Value;
                int result = ExecuteNoneQuery(cmd);
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.UpdateAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Looks up Entidades rows that name this value as their preferred value and returns the
        /// first column of the result as an int.
        /// </summary>
        public int AsociadoAEntidades(int IDValor)
        {
            try
            {
                int total = 0;
                string sql = "SELECT * FROM Entidades WHERE ID_ValorPreferente = @idvalor";
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Parameters.Add("@idvalor", SqlDbType.Int).Value = IDValor.Equals(string.Empty) ? System.DBNull.Value : (object)IDValor;
                total = Convert.ToInt32(ExecuteScalar(cmd));
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.AsociadoAEntidades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts how many rule conditions and rule results use this value, only within rules whose
        /// relation is of one of four types.
        /// </summary>
        public int AsociadoA_ReglasResultados_O_ReglasCondiciones(int pIDValor)
        {
            try
            {
                // Builds a comma list of the four relation-type codes, each enum converted to
                // Int16, for the IN clauses below.
                string sIDsTiposRelacion = Convert.ToInt16(Enums.TipoRelacionEnum.ProfiloProyecto) + "," + Convert.ToInt16(Enums.TipoRelacionEnum.ProfiloPlanta) + "," + Convert.ToInt16(Enums.TipoRelacionEnum.Pais) + "," + Convert.ToInt16(Enums.TipoRelacionEnum.Proyecto);

                int total = 0;
                // The same list fills both IN clauses through {0}. UNION ALL keeps both counts
                // even when equal: with 2 conditions and 2 results SUM gives 4, whereas UNION
                // would drop one row and give 2.
                string sql = string.Format(@"SELECT     SUM(numero) FROM 
                    (
                     SELECT count(rc.id) numero
                     FROM Reglas_Condiciones rc 
		                INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
		                INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
	                WHERE rc.ID_Valor = @idvalor 
		                and rel.ID_Tipo_Relacion in({0})
                     UNION ALL
                     SELECT count(rr.ID) numero
                     FROM Reglas_Resultados rr 
		                INNER JOIN Reglas reg on rr.Id_Regla = reg.ID 
		                INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
	                WHERE rr.Id_ValorResultado= @idvalor 
		                and rel.ID_Tipo_Relacion in({0})
                    ) suma",sIDsTiposRelacion);
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Parameters.Add("@idvalor", SqlDbType.Int).Value = pIDValor.Equals(string.Empty) ? System.DBNull.Value : (object)pIDValor;
                total = Convert.ToInt32(ExecuteScalar(cmd));
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.AsociadoA_ReglasResultados_O_ReglasCondiciones: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts the rule conditions on this value that also name an entity, for any relation
        /// type.
        /// </summary>
        public int ReglasCondicionesConEntidad(int pIDValor)
        {
            try
            {
                int total = 0;

                // The inner joins count a condition only when its rule and that rule's relation
                // exist; string.Format has no arguments here, so the text passes through
                // unchanged.
                string sql = string.Format(@"SELECT count(rc.id) numero FROM Reglas_Condiciones rc INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
                                  INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID WHERE rc.ID_Valor = @idvalor and rc.ID_Entidad is not null");
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Parameters.Add("@idvalor", SqlDbType.Int).Value = pIDValor.Equals(string.Empty) ? System.DBNull.Value : (object)pIDValor;
                total = Convert.ToInt32(ExecuteScalar(cmd));
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ReglasCondicionesConEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the current highest ID_Valor, or 1 when the table is empty; it is not the next
        /// free ID.
        /// </summary>
        public int SelectIDMaximo()
        {
            int total = Int32.MinValue;
            string sql = "";
            // The '1' literal is converted to int by SQL Server's type rules, so both branches
            // give an integer: IDs 3 and 8 yield 8, an empty table yields 1.
            sql += "SELECT CASE WHEN MAX(ID_Valor) IS NULL THEN '1' ELSE MAX(ID_Valor) END FROM Valores";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                total = Convert.ToInt32(ExecuteScalar(cmd));
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.SelectIDMaximo: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Returns the Imagen text stored for one value.
        /// </summary>
        public string ObtenerValorImagen(int IDValor)
        {
            string sql = "";
            sql += "select Imagen from Valores where ID_Valor = @idvalor ";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                cmd.Parameters.Add("@idvalor", SqlDbType.Int).Value = IDValor.Equals(string.Empty) ? System.DBNull.Value : (object)IDValor;
                // ToString is called on the scalar directly, so whether a missing row yields text
                // or an exception depends on what the inherited ExecuteScalar returns.
                string total = ExecuteScalar(cmd).ToString();
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ObtenerValorImagen: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Finds the ID of the value whose description exactly matches the given text within one
        /// entity.
        /// </summary>
        public int ObtenerIDValor(string valor, int IDEntidad)
        {
            SqlCommand cmd = new SqlCommand();
            string sql = null;

            try
            {
                // sql starts as null, and C# concatenation treats null as empty, so it ends up
                // holding just this query; CommandType is left at its default of Text.
                sql += "SELECT ID_Valor FROM Valores WHERE Descripcion = @valor and ID_EntidadValor= @IDEntidad";
                cmd.CommandText = sql;
                cmd.Parameters.Add("@valor", SqlDbType.VarChar).Value = valor;
                cmd.Parameters.Add("@IDEntidad", SqlDbType.Int).Value = IDEntidad.Equals(string.Empty) ? System.DBNull.Value : (object)IDEntidad;
                // When several values of the entity share the description, the scalar comes from
                // the first row SQL Server returns.
                int id = Convert.ToInt32(ExecuteScalar(cmd));
                return id;

            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ObtenerIDValor: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Returns the Descripcion column of one value.
        /// </summary>
        public string ObtenerValorTitulo(int IDValor)
        {
            string sql = "";
            sql += "select Descripcion from Valores where ID_Valor = @idvalor ";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                cmd.Parameters.Add("@idvalor", SqlDbType.Int).Value = IDValor.Equals(string.Empty) ? System.DBNull.Value : (object)IDValor;
                string total = ExecuteScalar(cmd).ToString();
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ObtenerValorTitulo: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Returns the ToolTip column of one value, not its Descripcion.
        /// </summary>
        public string ObtenerValorDescripcion(int IDValor)
        {
            string sql = "";
            sql += "select ToolTip from Valores where ID_Valor = @idvalor ";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                cmd.Parameters.Add("@idvalor", SqlDbType.Int).Value = IDValor.Equals(string.Empty) ? System.DBNull.Value : (object)IDValor;
                string total = ExecuteScalar(cmd).ToString();
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ObtenerValorDescripcion: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Returns a description of a value belonging to the given entity, provided that entity's
        /// Entidad name also matches the given string.
        /// </summary>
        public string ObtenerValorEntidad(int IdEntidad, string entidad)
        {
            string sql = "";
            // The @idvalor parameter holds the entity ID; with several values in the entity, the
            // scalar is the description of the first row returned.
            sql += "select Descripcion from Valores INNER JOIN Entidades ON Valores.ID_EntidadValor = Entidades.ID_Entidad where Valores.ID_EntidadValor = @idvalor AND Entidades.Entidad = @entidad";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                cmd.Parameters.Add("@idvalor", SqlDbType.Int).Value = IdEntidad.Equals(string.Empty) ? System.DBNull.Value : (object)IdEntidad;
                cmd.Parameters.Add("@entidad", SqlDbType.VarChar).Value = !IdEntidad.Equals(string.Empty) ? (object)entidad : System.DBNull.Value;
                string total = ExecuteScalar(cmd).ToString();
                return total;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ObtenerValorEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtener las descripiciones de los valores posibles dada una entidad y un valor.
        /// </summary>
        public DataTable ObtnerValoresPosibleDeEntidades(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            // Sends both lists to the stored procedure ObtenerValoresPosibilesV2 and returns its
            // result set as a table.
            try
            {
                // Each list is turned into a DataTable by Helper.ListToDataTable and passed as a
                // Structured table-valued parameter, so the DataTable's columns must match the
                // procedure's table type.
                return ExcecuteProcedureWithParams("ObtenerValoresPosibilesV2",
                                new StoredProcInTVPParam("@IDsEntiades", SqlDbType.Structured, Helper.ListToDataTable(idsEntidades)),
                                new StoredProcInTVPParam("@TEntidadValorPreferente", SqlDbType.Structured, Helper.ListToDataTable(entidadesValorPreferente)));
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ObtnerValoresPosibleDeEntidades: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Runs the stored procedure ComprobarElRango with the value list as a table-valued
        /// parameter and the entity ID as a plain int, returning its result set.
        /// </summary>
        public DataTable ComprobarElRango(List<TVPEntidadValorDL> entidadesValorPreferente,int idEntidad)
        {
            try
            {
                return ExcecuteProcedureWithParams("ComprobarElRango", new StoredProcInTVPParam("@TEntidadValorPreferente", SqlDbType.Structured, Helper.ListToDataTable(entidadesValorPreferente)),
                        new StoredProcInTVPParam("@IDEntidad", SqlDbType.Int, idEntidad));
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ComprobarElRango: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Returns only ID_Valor and Descripcion for one entity, sorted by OrdenValor.
        /// </summary>
        public DataTable SelectValoresEntidad(int idEntidad)
        {
            try
            {
                string strSQL = "SELECT ID_Valor,Descripcion FROM Valores" +
                                  " WHERE ID_EntidadValor = @idEntidad ORDER BY OrdenValor";
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSQL;
                cmd.Parameters.Add("@idEntidad", SqlDbType.Int).Value = idEntidad;
                DataTable dtb = GetDataTable(cmd);
                return dtb;
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.SelectValoresEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the Valor text column of one value, looked up by ID_Valor alone.
        /// </summary>
        public string ObtenerValor(int id_valor)
        {
            string valor = string.Empty;
            string strSQL = "SELECT Valor FROM Valores WHERE ID_Valor = @idvalor";
            
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSQL;
                cmd.Parameters.Add("@idvalor", SqlDbType.Int).Value = id_valor;
                // The starting empty string is replaced here on success; on failure the method
                // throws before reaching the return.
                valor = ExecuteScalar(cmd).ToString();    
            }
            catch (Exception ex)
            {
                throw new Exception("Valores_DAL.ObtenerValor: " + ex.Message, new Exception());
            }
   
            return valor;
        }

        #endregion
    }
}
