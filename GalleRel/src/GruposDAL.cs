/*
 * Reads and writes rows of the Grupos table through the inherited BaseDAL helpers. Each public
 * method builds one SQL text and binds its values as typed SqlCommand parameters, except
 * SelectAll, which has none, and Select, which places the ID in the text. The command then goes to
 * GetDataTable, GetDataSet, ExecuteScalar, ExecuteReader or ExecuteNoneQuery. Nothing is stored
 * between calls. Reads return DataTables, a DataSet, an open reader, a filled GrupoDL or a single
 * integer, and writes return the affected row count; errors raised in the query step are rethrown
 * with the class and method name in front of the message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.IO;
using NorveVia;

namespace GalleRel
{
    /// <summary>
    /// Capa de acceso a datos de Grupos.
    /// </summary>
    public class GruposDAL : BaseDAL
    {

        /// <summary>
        /// Constructor por defecto del objeto.
        /// </summary>
        public GruposDAL()
            : base()
        {

        }

        #region Queries

        /// <summary>
        /// Obtener la lista Completa de los Grupos.
        /// </summary>
        /// <returns>El Objeto DataTable que contiene los Grupos.</returns>
        /// <history>
        /// </history>
        public DataTable SelectAll()
        {
            try
            {
                // Returns every group of every section, visible or not, ordered by OrdenGrupo
                // alone, so groups of different sections interleave by their order value; callers
                // must read the aliased names IDGrupo, Nombre, IDSeccion, Orden and Visible, not
                // the table column names.
                string strSQL = "SELECT ID_Grupo AS IDGrupo, NGrupo As Nombre,ID_Seccion AS IDSeccion,OrdenGrupo AS Orden,VisibleGrupo AS Visible From Grupos order by OrdenGrupo ";

                // This query binds no parameters, so it uses the GetDataTable overload that takes
                // plain SQL text instead of a command.
                return base.GetDataTable(strSQL);
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception whose message is this prefix plus the original
                // message, so they cannot catch by the original type such as SqlException; every
                // method below follows the same pattern.
                throw new Exception("Grupos_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
		/// Obtener los datos de los Grupos de una sección
		/// </summary>
        public DataTable Datos_SelectGruposPorSeccion(int idSeccion)
        {
            try
            {
                // Same rows as SelectGruposPorSeccion plus the ID_Seccion column; columns keep
                // their table names, unlike SelectAll's aliases, and invisible groups are
                // included.
                string strSQL = @"SELECT ID_Grupo , ID_Seccion, NGrupo , OrdenGrupo , VisibleGrupo
                    FROM Grupos WHERE ID_Seccion = @idSeccion ORDER BY OrdenGrupo";

                SqlCommand sqlcomm = new SqlCommand();
                sqlcomm.CommandType = CommandType.Text;
                sqlcomm.CommandText = strSQL;

                // The section ID is bound as given; unlike ObtenerGruposHijo, a 0 is not turned
                // into NULL, so it matches groups whose ID_Seccion is 0.
                sqlcomm.Parameters.Add("@idSeccion", SqlDbType.Int).Value = idSeccion;

                DataTable dt = this.GetDataTable(sqlcomm);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.Datos_SelectGruposPorSeccion: " + ex.Message, new Exception());
            }
        }

        #region Traza

        /// <summary>
        /// Obtener la traza de ejecución del aplicativo
        /// </summary>
        /// <param name="texto">string</param>
        /// <history>
        /// </history>
        private void Traza(string texto)
        {
            string ruta = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Traza";
            if (!Directory.Exists(ruta))
            {
                Directory.CreateDirectory(ruta);
            }

            string alltexto = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString() + " -> " + texto;

            StreamWriter sw = new StreamWriter(ruta + "\\Amikit" + System.DateTime.Now.ToString("yyyyMMdd") + ".txt", true);
            sw.WriteLine(alltexto);
            sw.Close();
        }
        #endregion

        /// <summary>
        /// Obtener un Grupo.
        /// </summary>
        /// <param name='objGruposDL'>El Objeto Grupo con el identificador a buscar.</param>
        /// <returns>El Objeto Grupo con los datos del Grupo.</returns>
        /// <history>
        /// </history>
        public GrupoDL Select(GrupoDL objGruposDL)
        {
            try
            {
                // The passed object is both the key and the target: its IDGrupo is placed in the
                // WHERE text, and the same instance is then filled and returned.
                string strSQL = "SELECT ID_Grupo, NGrupo, ID_Seccion, OrdenGrupo, VisibleGrupo" +
                                  "\r\n                                  FROM Grupos" +
                                  "\r\n                                  WHERE ID_Grupo = " + objGruposDL.IDGrupo;

                SqlCommand sqlcomm = new SqlCommand();
                sqlcomm.CommandType = CommandType.Text;
                sqlcomm.CommandText = strSQL;

		        DataTable dt = this.GetDataTable(sqlcomm);
        		
		        DataRow dr = null;
                // When no group has that ID the object comes back exactly as passed in, so the
                // return value alone does not tell a miss from a hit.
                if (dt != null && dt.Rows.Count > 0)
                {
			        // Obtenemos la fila
			        dr = dt.Rows[0];

			        // Each column is copied only when it is not NULL, so a NULL column leaves the
			        // property as the caller set it; for example a row with OrdenGrupo NULL keeps
			        // the Orden value passed in.
			        if (!Convert.IsDBNull(dr["ID_Grupo"])) objGruposDL.IDGrupo = Convert.ToInt32(dr["ID_Grupo"]);
			        if (!Convert.IsDBNull(dr["NGrupo"])) objGruposDL.Nombre = Convert.ToString(dr["NGrupo"]);
                    if (!Convert.IsDBNull(dr["ID_Seccion"])) objGruposDL.IDSeccion = Convert.ToInt32(dr["ID_Seccion"]);
			        if (!Convert.IsDBNull(dr["OrdenGrupo"])) objGruposDL.Orden = Convert.ToInt32(dr["OrdenGrupo"]);
                    // Convert.ToBoolean maps a bit value of 1 to true and 0 to false.
                    if (!Convert.IsDBNull(dr["VisibleGrupo"])) objGruposDL.Visible = Convert.ToBoolean(dr["VisibleGrupo"]);
                }

                return objGruposDL;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.Select: " + ex.Message, new Exception());
            }
        }
        
        /// <summary>
        /// Despite the parameter name, the value filters ID_Seccion; only visible groups of that
        /// section are returned, ascending by OrdenGrupo, wrapped in a DataSet rather than a
        /// DataTable.
        /// </summary>
        public DataSet ObtenerGruposHijo(int GrupoPadre)
        {
			string strSQL = "";

			//Tabla Padre
			strSQL = strSQL + "Select * From Grupos where ID_Seccion = @GrupoPadre and VisibleGrupo = 1 order by OrdenGrupo asc";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                // A 0 is sent as NULL, and under the default ANSI_NULLS setting ID_Seccion = NULL
                // matches no row, so 0 yields an empty result rather than the groups of section 0.
                sqlcomm.Parameters.Add("@GrupoPadre", SqlDbType.Int).Value = GrupoPadre.Equals(0) ? DBNull.Value : (object)GrupoPadre;
                
                DataSet ds = this.GetDataSet(sqlcomm);

                return ds;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.ObtenerGruposHijo: " + ex.Message, new Exception());
            }
        }


        public DataTable SelectGruposRelacionadas(int id_entidad)
        {
            DataTable dtGrupos = null;
            // Follows ER from the given entity to its relation IDs, then returns each distinct
            // ID_Entidad_Objetivo of those relations under the name EntidadObjetiva; for example,
            // if entity 5 has ER rows for relations 10 and 11 and both target entity 8, a single
            // row holding 8 comes back.
            string strSQL = "select distinct(ID_Entidad_Objetivo) as EntidadObjetiva from Relaciones where ID in (select ID_Relacion from ER where ID_Entidad = @id_entidad )";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {
                // As in ObtenerGruposHijo, 0 becomes NULL and so returns an empty table.
                sqlcomm.Parameters.Add("@id_entidad", SqlDbType.Int).Value = id_entidad.Equals(0) ? DBNull.Value : (object)id_entidad;

                dtGrupos = this.GetDataTable(sqlcomm);

                return dtGrupos;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.SelectGruposRelacionadas: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectGruposDeSeccion(SeccionDL objSeccionEntidad)
        {
            try
            {
                // The section is matched by its name, not its ID, through the join condition
                // Secciones.ID = Grupos.ID_Seccion; if several sections share that name, groups of
                // all of them are returned, and with no ORDER BY the row order is left to the
                // server.
                string strSQL = "SELECT Grupos.ID_Grupo as ID_Grupo, Grupos.NGrupo as NGrupo, Grupos.OrdenGrupo as OrdenGrupo , Grupos.VisibleGrupo as VisibleGrupo " +
                    "\r\n                    FROM Grupos, Secciones where Secciones.ID = Grupos.ID_Seccion" +
                    "\r\n                    and Secciones.Seccion = @seccion ";

                SqlCommand sqlcomm = new SqlCommand();
                sqlcomm.CommandType = CommandType.Text;
                sqlcomm.CommandText = strSQL;
                // An empty Nombre becomes NULL and matches nothing; a null Nombre throws on Equals
                // inside the try and surfaces as the wrapped exception.
                sqlcomm.Parameters.Add("@seccion", SqlDbType.VarChar).Value = objSeccionEntidad.Nombre.Equals(string.Empty) ? DBNull.Value : (object)objSeccionEntidad.Nombre;
                
                DataTable dt = this.GetDataTable(sqlcomm);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.SelectGruposDeSeccion: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Insertar un Grupo.
        /// </summary>
        /// <param name='objGruposDL'>El Objeto Grupo a insertar en la BD.</param>
        /// <returns>El número de Grupos que han sido afectados.</returns>
        /// <history>
        /// </history>
        public int Insert(GrupoDL objGruposDL)
        {
            string strSQL = "";

            // ID_Grupo is written explicitly, so the caller must supply an ID not yet in use;
            // SelectIDMaximo returns the current highest one. ModificadoPor records who made the
            // change.
            strSQL = strSQL + "Insert Into Grupos ( ID_Grupo, NGrupo, ID_Seccion, OrdenGrupo, VisibleGrupo, ModificadoPor ) Values (@id, @nombre, @idpadre, @orden, @visible,@usuario)";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {

                sqlcomm.Parameters.Add("@id", SqlDbType.Int).Value = objGruposDL.IDGrupo.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.IDGrupo;
                // An empty Nombre or ModificadoPor is stored as NULL; a null one throws on Equals
                // and is reported through the catch below.
                sqlcomm.Parameters.Add("@nombre", SqlDbType.NVarChar).Value = objGruposDL.Nombre.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.Nombre;
                sqlcomm.Parameters.Add("@idpadre", SqlDbType.Int).Value = objGruposDL.IDSeccion.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.IDSeccion;
                sqlcomm.Parameters.Add("@orden", SqlDbType.Int).Value = objGruposDL.Orden.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.Orden;
                sqlcomm.Parameters.Add("@visible", SqlDbType.Bit).Value = objGruposDL.Visible.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.Visible;
                sqlcomm.Parameters.Add("@usuario", SqlDbType.VarChar).Value = objGruposDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.ModificadoPor;

                int intResult = this.ExecuteNoneQuery(sqlcomm);

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.Insert: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        ///  Delete. Método para eliminar un grupo dado su id
        /// </summary>
        public int Delete(GrupoDL objGruposDL)
        {
            string strSQL = "";

            // Only the group row is removed; nothing here checks or removes Entidades rows that
            // point to it, and TieneEntidades gives that count beforehand.
            strSQL = strSQL + "Delete From Grupos where ID_Grupo = @id";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {

                sqlcomm.Parameters.Add("@id", SqlDbType.Int).Value = objGruposDL.IDGrupo.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.IDGrupo;
                // Returns the affected row count, which is 0 when no group has that ID.
                int intResult = this.ExecuteNoneQuery(sqlcomm);

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.Delete: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Actualizar un Grupo.
        /// </summary>
        /// <param name='objGruposDL'>El objeto Grupo a actualizar en la BD.</param>
        /// <returns>Número de Grupos que han sido afectados.</returns>
        /// <history>
        /// </history>
        public int UpdateAll(GrupoDL objGruposDL)
        {
            string strSQL = "";


            // ID_Grupo and ID_Seccion are not changed: the ID only selects the row, so this cannot
            // move a group to another section.
            strSQL = strSQL + "Update Grupos SET NGrupo = @nombre, VisibleGrupo = @visible, OrdenGrupo = @orden, ModificadoPor = @usuario " +
                " WHERE ID_Grupo = @id";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;
            try
            {
                sqlcomm.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objGruposDL.Nombre.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.Nombre;
                sqlcomm.Parameters.Add("@visible", SqlDbType.Bit).Value = objGruposDL.Visible.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.Visible;
                sqlcomm.Parameters.Add("@orden", SqlDbType.Int).Value = objGruposDL.Orden.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.Orden;
                sqlcomm.Parameters.Add("@usuario", SqlDbType.VarChar).Value = objGruposDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.ModificadoPor;

                sqlcomm.Parameters.Add("@id", SqlDbType.Int).Value = objGruposDL.IDGrupo.Equals(string.Empty) ? DBNull.Value : (object)objGruposDL.IDGrupo;

                // A result of 0 means no group had that ID and nothing was written.
                int intResult = this.ExecuteNoneQuery(sqlcomm);

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.UpdateAll: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Obtener el máximo orden existente en la tabla definitiva de Grupos.
        /// </summary>
        /// <returns>El Orden máximo.</returns>
        /// <history>
        /// </history>
        public int SelectOrdenMaximo()
        {
            int intOrdenMaximo = Int32.MinValue;

            string strSQL = "";
            // The maximum is taken over all groups, not per section, so a new order computed from
            // it is global.
            strSQL = strSQL + "select max(OrdenGrupo) as OrdenGrupo from Grupos ";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {

                object objOrdenMaximo = this.ExecuteScalar(sqlcomm);
                // MAX over an empty table returns NULL, which arrives as DBNull and is mapped to
                // 0; for example orders 1, 4 and 9 give 9, and no rows give 0.
                intOrdenMaximo = Convert.IsDBNull(objOrdenMaximo) ? 0 : Convert.ToInt32(objOrdenMaximo);

                return intOrdenMaximo;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.SelectOrdenMaximo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtener si existen entidades para un grupo dado.
        /// </summary>
        /// <returns>El número de entidades.</returns>
        /// <history>
        /// </history>
        public int TieneEntidades(int IDGrupo)
        {
            try
            {
                int intResult = 0;
                // COUNT(*) always yields one row, so a group with no entities gives 0 rather than
                // NULL; any value above 0 means entities exist.
                string strSQL = "SELECT count(*) From Entidades where ID_GrupoEntidad = @idGrupo";

                SqlCommand sqlcomm = new SqlCommand();
                sqlcomm.CommandType = CommandType.Text;
                sqlcomm.CommandText = strSQL;

                sqlcomm.Parameters.Add("@idGrupo", SqlDbType.Int).Value = IDGrupo.Equals(string.Empty) ? DBNull.Value : (object)IDGrupo;

                intResult = Convert.ToInt32(this.ExecuteScalar(sqlcomm));

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.TieneEntidades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtener el ID Máximo de Grupos existentes.
        /// </summary>
        /// <returns>El Id máximo</returns>
        /// <history>
        /// </history>
        public int SelectIDMaximo()
        {
            int intIDMaximo = Int32.MinValue;

            string strSQL = "";


            // Returns the highest existing ID, not the next free one, and SQL Server converts the
            // literal '1' to the integer type of MAX(ID_Grupo). For example IDs 3 and 7 give 7,
            // while an empty table gives 1, the same as a table holding only ID 1.
            strSQL = strSQL + "SELECT CASE WHEN MAX(ID_Grupo) IS NULL THEN '1' ELSE MAX(ID_Grupo) END FROM Grupos";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {

                intIDMaximo = Convert.ToInt32(this.ExecuteScalar(sqlcomm));

                return intIDMaximo;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.SelectIDMaximo: " + ex.Message, new Exception());
            }
        }

        #endregion

        #region propiedades para busqueda

        public int ContarGrupos()
        {
            int intResult;

            string sqlCommand = "";

            // COUNT(ID_Grupo) skips rows whose ID_Grupo is NULL and counts invisible groups too.
            sqlCommand = sqlCommand + "SELECT Count(ID_Grupo) from Grupos";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = sqlCommand;

            try
            {

                intResult = Convert.ToInt32(this.ExecuteScalar(sqlcomm));

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.ContarGrupos: " + ex.Message, new Exception());
            }
        }

        public SqlDataReader SelectNombresGrupo(int id)
        {
            try
            {
                // Returns only the names of visible groups of the section, in OrdenGrupo order.
                string strSQL = "SELECT NGrupo From Grupos Where ID_Seccion = @idSeccion AND VisibleGrupo= 1 order by OrdenGrupo";
                SqlDataReader dtrNombreGrupo;

                SqlCommand sqlcomm = new SqlCommand();
                sqlcomm.CommandType = CommandType.Text;
                sqlcomm.CommandText = strSQL;
                sqlcomm.Parameters.Add("@idSeccion", SqlDbType.Int).Value = id.Equals(string.Empty) ? DBNull.Value : (object)id;

                // The reader is returned still open: the caller owns it and must close or dispose
                // it once read, and errors raised while reading it are not wrapped by the catch
                // below.
                dtrNombreGrupo = this.ExecuteReader(sqlcomm);

                return dtrNombreGrupo;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.SelectNombresGrupo: " + ex.Message, new Exception());
            }
        }

        public int ObtenerIDGrupo(string nombre)
        {

            int intResult;
            string sqlCommand = "";

            // With no ORDER BY, if several groups share the name the scalar result is the ID from
            // whichever matching row comes first.
            sqlCommand = sqlCommand + "SELECT ID_Grupo from Grupos WHERE NGrupo = @nombre";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = sqlCommand;

            try
            {
                // A null name is sent as an empty string, so it only matches groups whose NGrupo
                // is empty.
                sqlcomm.Parameters.Add("@nombre", SqlDbType.NVarChar).Value = nombre ?? string.Empty;

                // Convert.ToInt32 turns a null result into 0, while a DBNull result throws
                // InvalidCastException, which the catch wraps.
                intResult = Convert.ToInt32(this.ExecuteScalar(sqlcomm));

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.ObtenerIDGrupo: " + ex.Message, new Exception());
            }
        }

        public int ObtenerIDSeccionGrupo(int idgrupo)
        {
            int intResult;
            string strSQL = "";


            strSQL = strSQL + "select ID_Seccion from Grupos where ID_Grupo = @idgrupo ";

            SqlCommand sqlcomm = new SqlCommand();
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = strSQL;

            try
            {

                sqlcomm.Parameters.Add("@idgrupo", SqlDbType.Int).Value = idgrupo.Equals(string.Empty) ? DBNull.Value : (object)idgrupo;

                // A group whose ID_Seccion is NULL yields DBNull, which Convert.ToInt32 rejects
                // with InvalidCastException; a null result becomes 0.
                intResult = Convert.ToInt32(ExecuteScalar(sqlcomm));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.ObtenerIDSeccionGrupo: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectGruposPorSeccion(int idSeccion)
        {
            try
            {
                // Like Datos_SelectGruposPorSeccion but without the ID_Seccion column, and
                // likewise including invisible groups.
                string strSQL = @"SELECT ID_Grupo , NGrupo , OrdenGrupo , VisibleGrupo
                    FROM Grupos WHERE ID_Seccion = @idSeccion ORDER BY OrdenGrupo";

                SqlCommand sqlcomm = new SqlCommand();
                sqlcomm.CommandType = CommandType.Text;
                sqlcomm.CommandText = strSQL;

                sqlcomm.Parameters.Add("@idSeccion", SqlDbType.Int).Value = idSeccion;

                DataTable dt = this.GetDataTable(sqlcomm);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Grupos_DAL.SelectGruposPorSeccion: " + ex.Message, new Exception());
            }
        }


        #endregion


    }
}
