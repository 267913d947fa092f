/*
 * Data access over SQL Server for sections (table Secciones) and for Presto texts (TextoPresto)
 * with their links to materials (TextoPrestoMateriales, Materiales). Both classes derive from
 * BaseDAL and pass either a SQL string or a SqlCommand they build to its GetDataTable,
 * ExecuteScalar, ExecuteNoneQuery and ExecuteReader helpers. No state is kept between calls,
 * because each method builds its own command. The insert methods write the key column from the
 * entity as given, so a caller needs a new ID first, which the SelectIDMaximo methods compute as
 * MAX+1. Every public method catches any failure and throws a new plain Exception whose message is
 * prefixed with a class and method label.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using NorveVia;

namespace GalleRel
{
    /// <summary>
    /// Reads and writes rows of Secciones, keyed by ID and ordered by the Orden column, and counts
    /// the Grupos rows that point to a section through ID_Seccion.
    /// </summary>
    public class SeccionesDAL : BaseDAL
    {
        public SeccionesDAL()
        {

        }
        #region SELECTALL
        /// <summary>
        /// Returns every section, visible or not, sorted by Orden. The column Seccion is aliased to
        /// Nombre here, so the DataTable exposes Nombre, whereas Select reads the raw Seccion
        /// column.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                string strSQL = "SELECT ID, Seccion As Nombre, Orden, Visible From Secciones order by Orden ";
                DataTable lstResultado = GetDataTable(strSQL);
                return lstResultado;
            }
            catch (Exception ex)
            {
                // The caller gets only the text "Secciones_DAL.SelectAll: " plus the original
                // message. That label differs from the class name, so log searches must use it as
                // written, and the original exception is not attached; the inner exception is a
                // new empty one.
                throw new Exception("Secciones_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }
        #endregion SELECTALL



        /// <summary>
        /// Appends a timestamped line to a daily text file in a Traza folder beside the entry
        /// assembly, creating the folder first if it does not exist.
        /// </summary>
        private void Traza(string texto)
        {
            //Comprobamos si existe el directorio Traza, si no es as, lo creamos
            string strDirectorio = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + "Traza";
            if (!System.IO.Directory.Exists(strDirectorio))
            {
                System.IO.Directory.CreateDirectory(strDirectorio);
            }
            //Definimos el formato de la la traza
            string strTexto = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " -> " + texto;
            // The file name includes the date as yyyyMMdd, which gives one file per calendar day,
            // and the second argument true appends to that day's file instead of overwriting it.
            StreamWriter stwTraza = new StreamWriter(strDirectorio + "\\" + "Pribevia" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true);

            stwTraza.WriteLine(strTexto);
            stwTraza.Close();
        }
        #region METODOS BASE DE DATOS

        #region METODOS DE SELECT
        #region SELECT
        /// <summary>
        /// Fills the entity passed in, in place, from the row whose ID equals its ID, and returns
        /// that same instance rather than a new object.
        /// </summary>
        public SeccionDL Select(SeccionDL objSeccionEntidad)
        {
            DataRow dtrRow;
            try
            {
                // The ID is concatenated into the SQL text here instead of being passed as a
                // parameter, unlike the write methods below.
                string strSql = @"SELECT ID, Seccion, Orden, Visible 
                                  FROM Secciones
                                  WHERE ID = " + objSeccionEntidad.ID;

                SqlCommand objCommand = new SqlCommand();
                objCommand.CommandType = CommandType.Text;
                objCommand.CommandText = strSql;


                DataTable objResult = GetDataTable(objCommand);

                // When no row matches, the entity is returned unchanged, so the return value alone
                // does not show whether the section exists.
                if (objResult != null && objResult.Rows.Count > 0)
                {
                    dtrRow = objResult.Rows[0];

                    // Each column is copied only when it is not NULL, so a NULL in the database
                    // leaves whatever value the caller's object already held for that property.
                    if (!Convert.IsDBNull(dtrRow["ID"])) objSeccionEntidad.ID = Convert.ToInt32(dtrRow["ID"]);
                    if (!Convert.IsDBNull(dtrRow["Seccion"])) objSeccionEntidad.Nombre = Convert.ToString(dtrRow["Seccion"]);
                    if (!Convert.IsDBNull(dtrRow["Orden"])) objSeccionEntidad.Orden = Convert.ToInt32(dtrRow["Orden"]);
                    if (!Convert.IsDBNull(dtrRow["Visible"])) objSeccionEntidad.Visible = Convert.ToBoolean(dtrRow["Visible"]);

                }

                return objSeccionEntidad;
            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.Select: " + ex.Message, new Exception());
            }
        }
        #endregion SELECT
        #endregion METODOS DE SELTECT
        #region METODOS DE INSERT
        #region INSERT
        /// <summary>
        /// Adds one section row with the ID supplied by the caller. The database does not generate
        /// the key, so an ID such as the one from SelectIDMaximo must be set before this call.
        /// </summary>
        public int Insert(SeccionDL objSeccionEntidad)
        {
            string strQuery = string.Empty;
            strQuery += "Insert Into Secciones ( ID, Seccion, Orden, Visible, ModificadoPor ) Values (@id,@nombre,@orden, @visible,\r\n            @usuario ) ";


            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strQuery;

            try
            {
                // The pattern on these lines sends DBNull when the property equals an empty string
                // and the value otherwise. For Nombre and ModificadoPor an empty string becomes
                // NULL in the table, and a null reference throws here, which surfaces as a
                // Secciones_DAL.Insert error.
                objCommand.Parameters.Add("@id", SqlDbType.Int).Value = objSeccionEntidad.ID.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.ID;
                objCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objSeccionEntidad.Nombre.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.Nombre;
                objCommand.Parameters.Add("@orden", SqlDbType.Int).Value = objSeccionEntidad.Orden.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.Orden;
                objCommand.Parameters.Add("@visible", SqlDbType.Bit).Value = objSeccionEntidad.Visible.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.Visible;
                objCommand.Parameters.Add("@usuario", SqlDbType.VarChar).Value = objSeccionEntidad.ModificadoPor.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.ModificadoPor;

                // The int from ExecuteNoneQuery is returned as it comes, with no check here on how
                // many rows were written.
                int intResult = ExecuteNoneQuery(objCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.Insert: " + ex.Message, new Exception());
            }
        }
        #endregion INSERT
        #endregion METODOS DE INSERT
        #region METODOS DE DELETE
        #region DELETE
        /// <summary>
        /// Removes the section whose ID matches the entity's ID; only the ID property is read.
        /// </summary>
        public int Delete(SeccionDL objSeccionEntidad)
        {
            string strQuery = string.Empty;
            strQuery += "Delete From Secciones where ID = @id";

            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strQuery;

            try
            {
                objCommand.Parameters.Add("@id", SqlDbType.Int).Value = objSeccionEntidad.ID.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.ID;

                int intResult = ExecuteNoneQuery(objCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.Delete: " + ex.Message, new Exception());
            }
        }
        #endregion DELETE
        #endregion METODOS DE DELETE
        #region METODOS DE UPDATE
        #region UPDATE
        /// <summary>
        /// Overwrites Seccion, Orden, Visible and ModificadoPor for the row matching the entity's
        /// ID. The ID itself is only used in the WHERE clause, so this cannot renumber a section.
        /// </summary>
        public int UpdateAll(SeccionDL objSeccionEntidad)
        {
            string strQuery = string.Empty;
            strQuery += "Update Secciones SET Seccion = @nombre, Orden = @orden, Visible = @visible, ModificadoPor = @usuario WHERE ID = @id";

            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strQuery;

            try
            {
                // The parameters are added in a different order from the SQL text, which is
                // harmless because SqlClient binds them by name.
                objCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objSeccionEntidad.Nombre.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.Nombre;
                objCommand.Parameters.Add("@orden", SqlDbType.Int).Value = objSeccionEntidad.Orden.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.Orden;
                objCommand.Parameters.Add("@visible", SqlDbType.Bit).Value = objSeccionEntidad.Visible.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.Visible;
                objCommand.Parameters.Add("@usuario", SqlDbType.VarChar).Value = objSeccionEntidad.ModificadoPor.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.ModificadoPor;
                objCommand.Parameters.Add("@id", SqlDbType.Int).Value = objSeccionEntidad.ID.Equals(string.Empty) ? System.DBNull.Value : (object)objSeccionEntidad.ID;

                int intResult = ExecuteNoneQuery(objCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.UpdateAll: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Returns the highest Orden value in Secciones, or 0 when the table is empty because
        /// ISNULL replaces the NULL from MAX. For example, orders 1, 3 and 7 give 7, so a new
        /// section placed last would take 8.
        /// </summary>
        public int SelectOrdenMaximo()
        {
            // The int.MinValue start value is overwritten before any return; the method either
            // returns the query result or throws.
            int n = int.MinValue;
            string strSql = "";
            strSql += "select isnull(max(Orden), 0) as Orden from Secciones ";


            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strSql;


            try
            {
                n = Convert.ToInt32(ExecuteScalar(objCommand));
                return n;

            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.SelectOrdenMaximo: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Computes the next section ID as MAX(ID)+1, or 1 for an empty table. For example,
        /// existing IDs 4 and 9 give 10.
        /// </summary>
        public int SelectIDMaximo()
        {
            int n = int.MinValue;
            string strSql = "";
            // The '1' literal in the CASE is converted to int by SQL Server because int has higher
            // type precedence, and Convert.ToInt32 accepts the result in either case.
            strSql += "SELECT CASE WHEN MAX(ID) IS NULL THEN '1' ELSE MAX(ID) + 1 END FROM Secciones";


            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strSql;


            try
            {
                n = Convert.ToInt32(ExecuteScalar(objCommand));
                return n;

            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.SelectIDMaximo: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Returns the number of Grupos rows whose ID_Seccion is the given section, not a boolean,
        /// so 0 means the section has no groups and any positive value is the count.
        /// </summary>
        public int TieneGrupos(int IDSeccion)
        {

            try
            {
                int resultado = 0;
                string strSql = "SELECT count(ID_Grupo) From Grupos where ID_Seccion = @idSeccion";


                SqlCommand objCommand = new SqlCommand();
                objCommand.CommandType = CommandType.Text;
                objCommand.CommandText = strSql;
                // Because IDSeccion is an int, comparing it with an empty string is always false,
                // so the section number itself is always sent.
                objCommand.Parameters.Add("@idSeccion", SqlDbType.Int).Value = IDSeccion.Equals(string.Empty) ? System.DBNull.Value : (object)IDSeccion;


                resultado = Convert.ToInt32(ExecuteScalar(objCommand));
                return resultado;

            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.TieneGrupos: " + ex.Message, new Exception());

            }

        }

        /// <summary>
        /// Returns an open reader over the visible sections (Visible = 1) as ID and Seccion pairs
        /// in Orden order. The caller owns the reader and must close or dispose it, as
        /// ObtenerDescripcionesPresto does with its own reader.
        /// </summary>
        public SqlDataReader SelectNombresSecciones()
        {

            try
            {
                string strSql = "SELECT ID,Seccion From Secciones where Visible = 1 order by Orden ";
                SqlDataReader drResult;

                SqlCommand objCommand = new SqlCommand();
                objCommand.CommandType = CommandType.Text;
                objCommand.CommandText = strSql;

                drResult = ExecuteReader(objCommand);

                return drResult;

            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.SelectNombresSecciones: " + ex.Message, new Exception());

            }

        }



        /// <summary>
        /// Looks up a section's name by ID. When no row matches, the scalar comes back null and
        /// Convert.ToString turns it into an empty string rather than throwing.
        /// </summary>
        public string ObtenerNombreSecciones(int idSeccion)
        {
            string resultado;
            string strSQL = "";
            strSQL += "SELECT Seccion from Secciones WHERE ID = @idseccion";
            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strSQL;


            try
            {
                objCommand.Parameters.Add("@idseccion", SqlDbType.Int).Value = idSeccion.Equals(string.Empty) ? System.DBNull.Value : (object)idSeccion;

                resultado = Convert.ToString(ExecuteScalar(objCommand));
                return resultado;

            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.ObtenerNombreSecciones: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Returns the ID of the section with exactly this name. A null name is sent as an empty
        /// string, a name with no match yields 0 through Convert.ToInt32(null), and if several
        /// sections share the name, the ID from the first returned row is used.
        /// </summary>
        public int ObtenerIDSeccion(string nombre)
        {
            int resultado;
            string strSQL = "";
            strSQL += "SELECT ID from Secciones WHERE Seccion = @nombre";
            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strSQL;
            objCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = nombre ?? string.Empty;


            try
            {
                resultado = Convert.ToInt32(ExecuteScalar(objCommand));
                return resultado;

            }
            catch (Exception ex)
            {
                throw new Exception("Secciones_DAL.ObtenerIDSeccion: " + ex.Message, new Exception());
            }

        }
        #endregion UPDATE
        #endregion METODOS DE UPDATE
        #endregion METODOS BASE DE DATOS
    }

    /// <summary>
    /// Manages Presto texts (ID_Texto, Nombre, Descripcion) and their many-to-many links to
    /// Materiales through the TextoPrestoMateriales table.
    /// </summary>
    public class TextoPresto_DAL : BaseDAL
    {
        public TextoPresto_DAL()
        {

        }
        #region SELECTALL
        /// <summary>
        /// Returns every text row, unsorted. Its error label is "TextosPresto_DAL", with an extra s
        /// compared with the class name.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                string strSQL = "SELECT ID_Texto, Nombre, Descripcion FROM dbo.TextoPresto ";
                DataTable lstResultado = GetDataTable(strSQL);
                return lstResultado;
            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Returns the materials linked to one text, by joining the link table to Materiales. A
        /// text with no links gives an empty table.
        /// </summary>
        public DataTable SelectAllMateriales(int id)
        {
            try
            {
                string strSQL = @"SELECT Materiales.ID_Material, Materiales.Nombre
                                        FROM  TextoPrestoMateriales 
                                        INNER JOIN Materiales ON Materiales.ID_Material = TextoPrestoMateriales.ID_Material
                                        WHERE TextoPrestoMateriales.ID_Texto = " + id;
                DataTable lstResultado = GetDataTable(strSQL);
                return lstResultado;
            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.SelectAllMateriales: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Returns the full material catalogue, whether or not a material is linked to any text.
        /// </summary>
        public DataTable SelectMateriales()
        {
            try
            {
                string strSQL = @"SELECT ID_Material, Nombre
                                        FROM  Materiales";
                DataTable lstResultado = GetDataTable(strSQL);
                return lstResultado;
            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.SelectMateriales: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Next text ID, computed as MAX(ID_Texto)+1 or 1 when TextoPresto is empty. For example,
        /// texts 1, 2 and 5 give 6.
        /// </summary>
        public int SelectIDMaximo()
        {
            int n = int.MinValue;
            string strSql = "";
            strSql += "SELECT CASE WHEN MAX(ID_Texto) IS NULL THEN '1' ELSE MAX(ID_Texto) + 1 END FROM TextoPresto ";


            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strSql;


            try
            {
                n = Convert.ToInt32(ExecuteScalar(objCommand));
                return n;

            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.SelectIDMaximo: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Counts the link rows for a text. A return of 0 means the text has no materials, so the
        /// caller can use it before deciding whether link rows must be handled before delete.
        /// </summary>
        public int TieneMateriales(int ID)
        {

            try
            {
                int resultado = 0;
                string strSql = "SELECT count(ID_Material) From dbo.TextoPrestoMateriales where ID_Texto = " + ID;


                SqlCommand objCommand = new SqlCommand();
                objCommand.CommandType = CommandType.Text;
                objCommand.CommandText = strSql;


                resultado = Convert.ToInt32(ExecuteScalar(objCommand));
                return resultado;

            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.TieneMateriales: " + ex.Message, new Exception());

            }

        }



        #endregion SELECTALL
        #region INSERT
        /// <summary>
        /// Adds one text row with the caller-chosen ID_Texto. Empty Nombre, Descripcion or
        /// ModificadoPor strings are stored as NULL.
        /// </summary>
        public int insert(TextoPresto_DL objTextoPrestoDL)
        {
            string strQuery = string.Empty;
            strQuery += @"Insert Into TextoPresto ( ID_Texto, Nombre, Descripcion, ModificadoPor) 
                                Values (@id,@nombre,@desc,@modificadoPor) ";

            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strQuery;

            try
            {
                objCommand.Parameters.Add("@id", SqlDbType.Int).Value = objTextoPrestoDL.ID_Texto.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ID_Texto;
                objCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objTextoPrestoDL.Nombre.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.Nombre;
                objCommand.Parameters.Add("@desc", SqlDbType.VarChar).Value = objTextoPrestoDL.Descripcion.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.Descripcion;
                objCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = objTextoPrestoDL.ModificadoPor.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ModificadoPor;

                int intResult = ExecuteNoneQuery(objCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.insert: " + ex.Message, new Exception());
            }
        }
        #endregion INSERT

        #region DELETE
        /// <summary>
        /// Removes only the TextoPresto row. Rows in TextoPrestoMateriales that point to the same
        /// ID_Texto are not touched by this method.
        /// </summary>
        public int delete(TextoPresto_DL objTextoPrestoDL)
        {
            string strQuery = string.Empty;
            strQuery += "Delete From dbo.TextoPresto where ID_Texto = @id";

            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strQuery;

            try
            {
                objCommand.Parameters.Add("@id", SqlDbType.Int).Value = objTextoPrestoDL.ID_Texto.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ID_Texto;

                int intResult = ExecuteNoneQuery(objCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.delete: " + ex.Message, new Exception());
            }
        }
        #endregion DELETE

        #region UPDATE
        public int Update(TextoPresto_DL objTextoPrestoDL)
        {
            string strQuery = string.Empty;
            strQuery += "Update dbo.TextoPresto SET ID_Texto = @id, Nombre = @nombre, Descripcion = @desc, ModificadoPor = @modificadoPor WHERE ID_Texto = @id";

            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strQuery;

            try
            {
                objCommand.Parameters.Add("@id", SqlDbType.Int).Value = objTextoPrestoDL.ID_Texto.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ID_Texto;
                objCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objTextoPrestoDL.Nombre.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.Nombre;
                objCommand.Parameters.Add("@desc", SqlDbType.VarChar).Value = objTextoPrestoDL.Descripcion.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.Descripcion;
                objCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = objTextoPrestoDL.ModificadoPor.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ModificadoPor;

                int intResult = ExecuteNoneQuery(objCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.Update: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Adds a single link between the entity's ID_Texto and ID_Material. Linking several
        /// materials takes one call per material, each with ID_Material set accordingly.
        /// </summary>
        public int insertarMateriales(TextoPresto_DL objTextoPrestoDL)
        {
            string strQuery = string.Empty;
            strQuery += @"Insert Into TextoPrestoMateriales ( ID_Texto, ID_Material, ModificadoPor) 
                                Values (@idTexto,@idMaterial,@modificadoPor) ";

            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strQuery;

            try
            {
                objCommand.Parameters.Add("@idTexto", SqlDbType.Int).Value = objTextoPrestoDL.ID_Texto.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ID_Texto;
                objCommand.Parameters.Add("@idMaterial", SqlDbType.VarChar).Value = objTextoPrestoDL.ID_Material.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ID_Material;
                objCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = objTextoPrestoDL.ModificadoPor.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ModificadoPor;

                int intResult = ExecuteNoneQuery(objCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.insertarMateriales: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Deletes the link rows for exactly this text and material pair, leaving the text's other
        /// materials and the text itself in place.
        /// </summary>
        public int eliminarMateriales(TextoPresto_DL objTextoPrestoDL)
        {
            string strQuery = string.Empty;
            strQuery += "Delete From dbo.TextoPrestoMateriales where ID_Texto = @idTexto and ID_Material = @idMaterial";

            SqlCommand objCommand = new SqlCommand();
            objCommand.CommandType = CommandType.Text;
            objCommand.CommandText = strQuery;

            try
            {
                objCommand.Parameters.Add("@idTexto", SqlDbType.Int).Value = objTextoPrestoDL.ID_Texto.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ID_Texto;
                objCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = objTextoPrestoDL.ID_Material.Equals(string.Empty) ? System.DBNull.Value : (object)objTextoPrestoDL.ID_Material;

                int intResult = ExecuteNoneQuery(objCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.eliminarMateriales: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Builds one entry per link row, pairing each linked material's ID with its text's
        /// description. A text linked to three materials therefore yields three entries with the
        /// same Descripcion, and texts with no links yield none because of the inner join.
        /// </summary>
        public List<TextoPresto_DL> ObtenerDescripcionesPresto()
        {
            List<TextoPresto_DL> listaDescripcionesPresto = new List<TextoPresto_DL>();
            try
            {
                string strSQL = @"SELECT ID_Material, Descripcion FROM TextoPresto tp
                                        INNER JOIN TextoPrestoMateriales tpm
                                            ON tp.ID_Texto = tpm.ID_Texto";


                SqlCommand objCommand = new SqlCommand();
                objCommand.CommandType = CommandType.Text;
                objCommand.CommandText = strSQL;



                // The using block disposes the reader even if reading throws partway through; the
                // explicit Close inside only runs on the normal path.
                using (SqlDataReader dr = ExecuteReader(objCommand))
                {
                    while (dr.Read())
                    {
                        TextoPresto_DL t = new TextoPresto_DL();
                        // Columns are read by position, with 0 for ID_Material and 1 for
                        // Descripcion, so reordering the SELECT list breaks this. GetInt32 throws
                        // if ID_Material is NULL or not an int.
                        t.ID_Material = dr.GetInt32(0);
                        // A NULL description becomes an empty string, so consumers never receive
                        // null in Descripcion from this list.
                        if (dr["Descripcion"] != System.DBNull.Value)
                        {
                            t.Descripcion = dr.GetString(1);
                        }
                        else
                        {
                            t.Descripcion = string.Empty;
                        }
                        listaDescripcionesPresto.Add(t);
                    }
                    dr.Close();
                }
                return listaDescripcionesPresto;

            }
            catch (Exception ex)
            {
                throw new Exception("TextosPresto_DAL.ObtenerDescripcionesPresto: " + ex.Message, new Exception());
            }
        }
        #endregion UPDATE



    }
}
