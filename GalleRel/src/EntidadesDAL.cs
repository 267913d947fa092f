/*
 * Reads and writes the Entidades table in SQL Server, together with the Valores, Grupos, Rangos,
 * Funciones, Relaciones, ER and Reglas_Condiciones rows that refer to an entity, and returns
 * DataTables, scalars or filled EntidadDL objects. Each query method builds one query text or
 * SqlCommand, passes it to an inherited BaseDAL helper and returns that helper's result. The class
 * declares no fields, so its methods can be called in any order. Failures are caught and rethrown
 * as a plain Exception whose message is a method label, a colon and the original message, with a
 * new empty inner exception, so callers never see the original exception type or stack trace.
 */
using NorveVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace GalleRel
{
    /// <summary>
    /// EntidadesDAL adds no fields to BaseDAL and only calls base() in its constructor, so each
    /// instance carries only what BaseDAL holds.
    /// </summary>
    public class EntidadesDAL : BaseDAL
    {
        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        public EntidadesDAL()
            : base()
        {
        }


        /// <summary>
        /// SelectAll returns every entity with the text of its preferred value. The LEFT JOIN to
        /// Valores keeps entities whose ID_ValorPreferente is NULL or matches no Valores row, and
        /// for those ValorPreferente is NULL. Rows are grouped by ID_GrupoEntidad and, inside each
        /// group, sorted by OrdenEntidad, the same order SelectEntidadesPorGrupo uses for a single
        /// group.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                string strQuery = @"SELECT ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, B.descripcion as ValorPreferente, TieneImagen, TooltipEntidad From Entidades 
left join Valores  B on Entidades.ID_ValorPreferente = B.ID_Valor 
order by Id_GrupoEntidad, OrdenEntidad ";

                // The GetDataTable(string) overload runs plain text, and this query needs no
                // parameters.
                DataTable dtResul = base.GetDataTable(strQuery);
                return dtResul;
            }
            catch (Exception ex)
            {
                // The label prefix identifies the failing method. The caught exception object is
                // discarded and only its Message is carried into the new exception.
                throw new Exception("Entidades_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// SelectAnalisis returns the same set of entities as SelectAll, but with display aliases
        /// (ID, Grupo, Valor_Preferente, Tooltip_Entidad, Tiene_Imagen, Visible_Entidad) and the
        /// group name from Grupos in place of the group id. Both joins are LEFT, so an entity whose
        /// group or preferred value has no matching row still appears, with NULL in Grupo or
        /// Valor_Preferente. The ORDER BY uses Entidades columns that are not in the select list.
        /// </summary>
        public DataTable SelectAnalisis()
        {
            try
            {
                string strQuery = @"SELECT e.ID_Entidad AS ID, e.Entidad, e.Tipo_Entidad, g.NGrupo AS Grupo, v.descripcion as Valor_Preferente, e.TooltipEntidad AS Tooltip_Entidad, e.TieneImagen AS Tiene_Imagen, e.VisibleEntidad AS Visible_Entidad
                                    FROM Entidades e
                                    LEFT JOIN  Grupos g ON e.ID_GrupoEntidad = g.ID_Grupo
                                    LEFT JOIN Valores v ON e.ID_ValorPreferente = v.ID_Valor
                                    ORDER BY Id_GrupoEntidad, OrdenEntidad";
                DataTable dtResul = base.GetDataTable(strQuery);
                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectAnalisis: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// SelectAllOrderByEntidad returns the same columns and join as SelectAll. Only the ORDER
        /// BY differs: rows are sorted by entity name under the database collation. Error messages
        /// from this method begin with the label Pribevia_Entidades_DAL.SelectAllOrderByEntidad.
        /// </summary>
        public DataTable SelectAllOrderByEntidad()
        {
            try
            {
                string strQuery = @"SELECT ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, B.descripcion as ValorPreferente, TieneImagen, TooltipEntidad From Entidades 
                                    left join Valores  B on Entidades.ID_ValorPreferente = B.ID_Valor 
                                    order by Entidad ";

                DataTable dtResul = base.GetDataTable(strQuery);
                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Pribevia_Entidades_DAL.SelectAllOrderByEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene las entidades de un grupo
        /// </summary>
        /// <returns>Tabla con los datos de un grupo</returns>
        public DataTable SelectEntidadesPorGrupo(int id)
        {
            try
            {
                // Returns the same columns as SelectAll, limited to one group through the @idGrupo
                // parameter and sorted by OrdenEntidad. A group id with no entities gives an empty
                // table that still has these columns.
                string strQuery = @"SELECT ID_Entidad, Entidad, Tipo_Entidad , OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, v.descripcion as ValorPreferente, TieneImagen, ToolTipEntidad 
                                    FROM Entidades
                                    LEFT JOIN Valores v on Entidades.ID_ValorPreferente = v.ID_Valor
                                    WHERE ID_GrupoEntidad = @idGrupo 
                                    ORDER BY OrdenEntidad";

                SqlCommand cmdQuery = new SqlCommand();
                cmdQuery.CommandType = CommandType.Text;
                cmdQuery.CommandText = strQuery;
                // The else branch boxes id to object so that both branches of the conditional
                // share a type that can be assigned to the parameter's Value.
                cmdQuery.Parameters.Add("@idGrupo", SqlDbType.Int).Value = (id.Equals(string.Empty) ? DBNull.Value : (object)id);

                // This command has no connection assigned here; the inherited
                // GetDataTable(SqlCommand) overload runs it.
                DataTable dtResul = GetDataTable(cmdQuery);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectEntidadesPorGrupo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene las entidades de un grupo
        /// </summary>
        /// <returns>Tabla con los datos de un grupo</returns>
        public DataTable ComboListBox_SelectEntidadesPorGrupo(int id)
        {
            try
            {
                // Returns only the two columns a combo or list box needs, the id as value and the
                // name as text, for one group in OrdenEntidad order. Unlike
                // SelectEntidadesPorGrupo, it does not join Valores.
                string strQuery = @"SELECT ID_Entidad, Entidad 
                                    FROM Entidades
                                    WHERE ID_GrupoEntidad = @idGrupo 
                                    ORDER BY OrdenEntidad";

                SqlCommand cmdQuery = new SqlCommand();
                cmdQuery.CommandType = CommandType.Text;
                cmdQuery.CommandText = strQuery;
                cmdQuery.Parameters.Add("@idGrupo", SqlDbType.Int).Value = (id.Equals(string.Empty) ? DBNull.Value : (object)id);

                DataTable dtResul = GetDataTable(cmdQuery);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ComboListBox_SelectEntidadesPorGrupo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene las entidades.
        /// </summary>
        /// <returns>Tabla con las entidades que tienen imagen</returns>
        public DataTable ComboListBox_SelectEntidades()
        {
            try
            {
                // Filters on TieneImagen = 1 across all groups. The query has no ORDER BY, so SQL
                // Server does not guarantee a row order. ObtenerEntidadesConImagen applies the
                // same filter with rows sorted by group and then by order.
                string strQuery = @"SELECT ID_Entidad, Entidad 
                                    FROM Entidades
                                    WHERE TieneImagen = 1
                                    ";

                SqlCommand cmdQuery = new SqlCommand();
                cmdQuery.CommandType = CommandType.Text;
                cmdQuery.CommandText = strQuery;

                DataTable dtResul = GetDataTable(cmdQuery);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ComboListBox_SelectEntidades: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerEntidadesVisibles(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            try
            {
                // Runs the stored procedure ObtenerEntidadesVisiblesV2 and passes both lists as
                // table-valued parameters. ListToDataTable turns each list into a DataTable whose
                // columns come from the element type, and SqlDbType.Structured sends that
                // DataTable as a table. The parameter names, spelling included, must match the
                // names the procedure declares, and the DataTable layout must match its table
                // type. The selection rules themselves live in the procedure.
                return base.ExcecuteProcedureWithParams("ObtenerEntidadesVisiblesV2",
                    new StoredProcInTVPParam("@TIDsEntiades", SqlDbType.Structured, Amikit_Helper.Helper.ListToDataTable<TVPIntegerDL>(idsEntidades)),
                    new StoredProcInTVPParam("@TEntidadValorPreferente", SqlDbType.Structured, Amikit_Helper.Helper.ListToDataTable<TVPEntidadValorDL>(entidadesValorPreferente)));
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerEntidadesVisibles: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerEntidadesVisiblePorDefecto()
        {
            try
            {
                // Runs ObtenerEntidadesVisiblesPorDefecto with no parameters and returns whatever
                // the procedure selects as a DataTable.
                return base.ExcecuteProcedureSinParams("ObtenerEntidadesVisiblesPorDefecto");
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerEntidadesVisiblePorDefecto: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerTodasEntidades()
        {
            try
            {
                // Runs the parameterless procedure ObtenerTodasEntidades in the same way; its
                // columns and order are set by the procedure.
                return base.ExcecuteProcedureSinParams("ObtenerTodasEntidades");
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerTodasEntidades: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerImagenesDeEntidades(List<TVPEntidadValorDL> listaEntidadesValor)
        {
            try
            {
                // Calls ObtenerImagenesDeEntidadesV2 with the single table parameter
                // @TEntidadValorPreferente. It is built the same way as the second argument of
                // ObtenerEntidadesVisibles, so the same List<TVPEntidadValorDL> can be passed to
                // both calls.
                return base.ExcecuteProcedureWithParams("ObtenerImagenesDeEntidadesV2",
                   new StoredProcInTVPParam("@TEntidadValorPreferente", SqlDbType.Structured, Amikit_Helper.Helper.ListToDataTable<TVPEntidadValorDL>(listaEntidadesValor)));
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerImagenesDeEntidades: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerTipoEntidad()
        {
            try
            {
                // DISTINCT returns each Tipo_Entidad only once, and the parentheses around the
                // column do not change that. If some entities have a NULL type, they produce one
                // NULL row.
                string strQuery = @"SELECT distinct(Tipo_Entidad) as Tipo_Entidad From Entidades ";
                DataTable dtResul = base.GetDataTable(strQuery);
                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerTipoEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Recupera una tabla con las entidades de un orden mayor que el de la entidad indicada y que no son de tipo texto
        /// </summary>
        public DataTable SelectEntidadesOrdenMayor(int id_entidad)
        {
            try
            {
                // The subquery reads the given entity's OrdenEntidad. The outer query compares
                // that value against every row in the table, not only rows in the entity's group.
                // If the id does not exist, the subquery yields NULL, every comparison is unknown,
                // and the result is empty. Rows with a NULL Tipo_Entidad are also excluded,
                // because NULL != 'texto' is not true. Example: with orders 1, 2 and 3 and the
                // entity at order 2, only the order-3 row is returned, and only if its type is not
                // 'texto'.
                string strQuery = @"select * from entidades where ordenEntidad > (select ordenEntidad  from entidades where id_entidad = @id_entidad) and tipo_entidad != 'texto'";

                SqlCommand cmdQuery = new SqlCommand();
                cmdQuery.CommandType = CommandType.Text;
                cmdQuery.CommandText = strQuery;

                // The (object) cast only boxes the value. No NULL substitution happens here, so
                // the parameter always carries id_entidad.
                cmdQuery.Parameters.Add("@id_entidad", SqlDbType.Int).Value = (object)id_entidad;
                DataTable dtResul = GetDataTable(cmdQuery);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectEntidadesOrdenMayor: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Recupera el grupo y el orden de la entidad con ID_Entidad
        /// </summary>
        public DataTable ObtenerGrupoOrdenEntidad(int id_entidad)
        {
            try
            {
                // Returns Id_GrupoEntidad and OrdenEntidad for the entity. An unknown id gives an
                // empty table, so callers must check Rows.Count before reading Rows[0].
                string strQuery = @"select Id_GrupoEntidad, OrdenEntidad from entidades where id_entidad = @id_entidad ";

                SqlCommand cmdQuery = new SqlCommand();
                cmdQuery.CommandType = CommandType.Text;
                cmdQuery.CommandText = strQuery;

                cmdQuery.Parameters.Add("@id_entidad", SqlDbType.Int).Value = (object)id_entidad;

                DataTable dtResul = GetDataTable(cmdQuery);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerGrupoOrdenEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Busca que entidades son del grupo
        /// </summary>
        public DataTable ObtenerNumeroEntidadesDelGrupo(int id_grupo)
        {
            try
            {
                // Returns every column of the group's entities rather than a number. The count the
                // name refers to is the table's Rows.Count, and rows come back in OrdenEntidad
                // order.
                string strQuery = @"select * from entidades where Id_GrupoEntidad = @id_grupo order by OrdenEntidad ";

                SqlCommand cmdQuery = new SqlCommand();
                cmdQuery.CommandType = CommandType.Text;
                cmdQuery.CommandText = strQuery;

                cmdQuery.Parameters.Add("@id_grupo", SqlDbType.Int).Value = (object)id_grupo;
                DataTable dtResul = GetDataTable(cmdQuery);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerNumeroEntidadesDelGrupo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene la tabla de valores visibles con el identificador de la entidad.
        /// </summary>
        /// <returns>Tabla con los datos</returns>
        public DataTable SelectValoresVisibles(int id_entidad)
        {
            try
            {
                // Returns only the values of the entity that have Valor_Visible = 1. Because of
                // select *, the columns are whatever Valores contains.
                string strQuery = @"select * from Valores where Valor_Visible=1 and  Id_EntidadValor =  @entidad ";

                SqlCommand cmdQuery = new SqlCommand();
                cmdQuery.CommandType = CommandType.Text;
                cmdQuery.CommandText = strQuery;

                cmdQuery.Parameters.Add("@entidad", SqlDbType.Int).Value = (object)id_entidad;
                DataTable dtResul = GetDataTable(cmdQuery);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectValoresVisibles: " + ex.Message, new Exception());
            }
        }

        /// Metodo para escribir traza del programa
        /// PRE: texto: texto que se incluira en el fichero
        /// POS: -
        private void Traza(string texto)
        {
            // The trace folder is a Traza subfolder beside the entry assembly's file. It is
            // created on first use, and CreateDirectory also creates any missing parent folders.
            string ruta = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + @"\Traza";

            if (!System.IO.Directory.Exists(ruta))
            {
                System.IO.Directory.CreateDirectory(ruta);
            }

            // There is one file per day, for example Pribevia20240131.txt. Each call appends a
            // single line prefixed with the local date and time.
            string fileName = ruta + @"\Amikit" + DateTime.Now.ToString("yyyyMMdd") + ".txt";

            // Each line is the short date, the long time, an arrow and the text. Both date and
            // time use the current culture's formats, so the layout changes with regional
            // settings.
            string line = System.DateTime.Now.ToShortDateString() + " " +
            System.DateTime.Now.ToLongTimeString() + " -> " + texto;

            // With append set to true, StreamWriter creates the file if it does not exist and
            // otherwise writes at its end. Close flushes the line to the file.
            System.IO.StreamWriter w = new System.IO.StreamWriter(fileName, true);
            w.WriteLine(line);
            w.Close();
        }

        /// <summary>
        /// Realiza la búsqueda ed la entidad con identificador ID_Entidad
        /// </summary>
        public EntidadDL SelectEntidad(int ID_Entidad)
        {
            try
            {
                // SelectEntidad always returns a new EntidadDL, even when no row matches, so
                // callers get an object with default property values rather than null. Only the
                // seven queried columns are loaded; TieneImagen and Tooltip keep whatever
                // EntidadDL sets by default.
                EntidadDL odlEntidad = new EntidadDL();
                string strQuery = @"SELECT ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente
                                  FROM Entidades
                                  WHERE ID_Entidad = " + ID_Entidad.ToString();

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                DataTable dtResul = GetDataTable(sqlDbommand);
                DataRow Fila = null;

                if (dtResul != null && dtResul.Rows.Count > 0)
                {
                    Fila = dtResul.Rows[0];

                    // Each column is copied only when it is not DBNull, so a database NULL leaves
                    // the matching property at its earlier value. For example, a NULL
                    // ID_ValorPreferente leaves IDValorPreferente unchanged. For SelectEntidad
                    // that earlier value is the EntidadDL default; for Select(EntidadDL) it is
                    // whatever the caller passed in.
                    if (!Convert.IsDBNull(Fila["ID_Entidad"])) odlEntidad.IDEntidad = Convert.ToInt32(Fila["ID_Entidad"]);
                    if (!Convert.IsDBNull(Fila["Entidad"])) odlEntidad.Nombre = Convert.ToString(Fila["Entidad"]);
                    if (!Convert.IsDBNull(Fila["Tipo_Entidad"])) odlEntidad.TipoEntidad = Convert.ToString(Fila["Tipo_Entidad"]);
                    if (!Convert.IsDBNull(Fila["OrdenEntidad"])) odlEntidad.Orden = Convert.ToInt32(Fila["OrdenEntidad"]);
                    if (!Convert.IsDBNull(Fila["ID_GrupoEntidad"])) odlEntidad.IDGrupoEntidad = Convert.ToInt32(Fila["ID_GrupoEntidad"]);
                    if (!Convert.IsDBNull(Fila["VisibleEntidad"])) odlEntidad.Visible = Convert.ToBoolean(Fila["VisibleEntidad"]);
                    if (!Convert.IsDBNull(Fila["ID_ValorPreferente"])) odlEntidad.IDValorPreferente = Convert.ToInt32(Fila["ID_ValorPreferente"]);
                }
                return odlEntidad;
            }
            catch (Exception ex)
            {
                // Errors from this method carry the same Entidades_DAL.Select label that both
                // Select overloads use.
                throw new Exception("Entidades_DAL.Select: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que devuelve los datos de una entidad
        /// </summary>
        public EntidadDL Select(EntidadDL objEntidadesDL)
        {
            try
            {
                // Select(EntidadDL) reads the row for objEntidadesDL.IDEntidad, writes its columns
                // back into that same object and returns it. If no row matches, the object comes
                // back unchanged.
                string strQuery = @"SELECT ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente
                                  FROM Entidades
                                  WHERE ID_Entidad = " + objEntidadesDL.IDEntidad;


                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                DataTable dtResul = GetDataTable(sqlDbommand);
                DataRow Fila = null;

                if (dtResul != null && dtResul.Rows.Count > 0)
                {
                    Fila = dtResul.Rows[0];

                    if (!Convert.IsDBNull(Fila["ID_Entidad"])) objEntidadesDL.IDEntidad = Convert.ToInt32(Fila["ID_Entidad"]);
                    if (!Convert.IsDBNull(Fila["Entidad"])) objEntidadesDL.Nombre = Convert.ToString(Fila["Entidad"]);
                    if (!Convert.IsDBNull(Fila["Tipo_Entidad"])) objEntidadesDL.TipoEntidad = Convert.ToString(Fila["Tipo_Entidad"]);
                    if (!Convert.IsDBNull(Fila["OrdenEntidad"])) objEntidadesDL.Orden = Convert.ToInt32(Fila["OrdenEntidad"]);
                    if (!Convert.IsDBNull(Fila["ID_GrupoEntidad"])) objEntidadesDL.IDGrupoEntidad = Convert.ToInt32(Fila["ID_GrupoEntidad"]);
                    if (!Convert.IsDBNull(Fila["VisibleEntidad"])) objEntidadesDL.Visible = Convert.ToBoolean(Fila["VisibleEntidad"]);
                    if (!Convert.IsDBNull(Fila["ID_ValorPreferente"])) objEntidadesDL.IDValorPreferente = Convert.ToInt32(Fila["ID_ValorPreferente"]);
                }

                return objEntidadesDL;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.Select: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que obtiene los datos de una entidad
        /// </summary>
        /// <returns>Tabla con los datos de la entidad</returns>
        public DataTable Select(int id_entidad)
        {
            try
            {
                // Select(int) returns the same seven columns as a DataTable without mapping them
                // to EntidadDL. The table is empty when no entity has that id.
                string strQuery = @"SELECT ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente FROM Entidades  WHERE ID_Entidad = " + id_entidad;

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                DataTable dtResul = GetDataTable(sqlDbommand);
                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.Select: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método insert
        /// </summary>
        /// <returns>Int Retorna el número de filas afectadas</returns>
        public int Insert(EntidadDL objEntidadesDL)
        {
            string strQuery = "";
            // ID_Entidad is supplied explicitly rather than generated by the database, so the
            // caller must provide an id that is not yet in use. SelectIDMaximo returns the current
            // highest id plus one. ModificadoPor is taken from the object.
            strQuery += "Insert Into Entidades ( ID_Entidad, Entidad, Tipo_Entidad, OrdenEntidad, ID_GrupoEntidad, VisibleEntidad, ID_ValorPreferente, TieneImagen, ToolTipEntidad, ModificadoPor ) Values (@id,\r\n" +
                                              "            @nombre,@tipo, @orden,@idgrupo,@visible,@preferente,@imagen, @tooltipentidad, @usuario ) ";

            SqlCommand sqlDbommand = new SqlCommand();
            sqlDbommand.CommandType = CommandType.Text;
            sqlDbommand.CommandText = strQuery;

            try
            {
                sqlDbommand.Parameters.Add("@id", SqlDbType.Int).Value = (objEntidadesDL.IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.IDEntidad);
                // String properties are tested by calling Equals on the instance. An empty string
                // is stored as NULL. A null Nombre, TipoEntidad, Tooltip or ModificadoPor throws
                // NullReferenceException at this point, before any SQL runs, and the catch
                // rethrows it under the Entidades_DAL.Insert label.
                sqlDbommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = (!objEntidadesDL.Nombre.Equals(string.Empty) ? (object)objEntidadesDL.Nombre : DBNull.Value);
                sqlDbommand.Parameters.Add("@tipo", SqlDbType.VarChar).Value = (!objEntidadesDL.TipoEntidad.Equals(string.Empty) ? (object)objEntidadesDL.TipoEntidad : DBNull.Value);
                sqlDbommand.Parameters.Add("@orden", SqlDbType.Int).Value = (objEntidadesDL.Orden.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.Orden);
                sqlDbommand.Parameters.Add("@idgrupo", SqlDbType.Int).Value = (objEntidadesDL.IDGrupoEntidad.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.IDGrupoEntidad);
                sqlDbommand.Parameters.Add("@visible", SqlDbType.Bit).Value = (objEntidadesDL.Visible.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.Visible);
                // Insert treats int.MinValue as the "no preferred value" marker: MinValue is
                // written as NULL, and any other number, 0 included, is written as is.
                // UpdatePreferente uses 0 as its marker instead.
                sqlDbommand.Parameters.Add("@preferente", SqlDbType.Int).Value = (objEntidadesDL.IDValorPreferente.Equals(int.MinValue) ? DBNull.Value : (object)objEntidadesDL.IDValorPreferente);
                sqlDbommand.Parameters.Add("@imagen", SqlDbType.Bit).Value = (objEntidadesDL.TieneImagen.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.TieneImagen);
                sqlDbommand.Parameters.Add("@tooltipentidad", SqlDbType.VarChar).Value = (!objEntidadesDL.Tooltip.Equals(string.Empty) ? (object)objEntidadesDL.Tooltip : DBNull.Value);
                sqlDbommand.Parameters.Add("@usuario", SqlDbType.VarChar).Value = (!objEntidadesDL.ModificadoPor.Equals(string.Empty) ? (object)objEntidadesDL.ModificadoPor : DBNull.Value);

                // ExecuteNoneQuery returns the affected-row count that Insert passes back to its
                // caller.
                int iResul = ExecuteNoneQuery(sqlDbommand);

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.Insert: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método update que actualiza todos los campos por ID
        /// </summary>
        /// <returns>Int Retorna el número de filas afectadas</returns>
        public int UpdateAll(EntidadDL objEntidadesDL)
        {
            string strQuery = "";
            // Updates name, type, order, visibility, tooltip, image flag and ModificadoPor,
            // matched by ID_Entidad. ID_GrupoEntidad and ID_ValorPreferente are not in the SET
            // list, so this method does not move an entity to another group, and the preferred
            // value changes only through UpdatePreferente. An id that matches no row affects zero
            // rows.
            strQuery += @"Update Entidades SET Entidad = @nombre, Tipo_Entidad = @tipo, OrdenEntidad = @orden, VisibleEntidad = @visible, ToolTipEntidad = @tooltipentidad, TieneImagen = @tieneImagen, ModificadoPor = @usuario WHERE ID_Entidad = @id";

            SqlCommand sqlDbommand = new SqlCommand();
            sqlDbommand.CommandType = CommandType.Text;
            sqlDbommand.CommandText = strQuery;

            try
            {
                // The same string rule as in Insert applies here: an empty Nombre, TipoEntidad,
                // Tooltip or ModificadoPor becomes NULL, and a null one throws before the update
                // runs.
                sqlDbommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = (!objEntidadesDL.Nombre.Equals(string.Empty) ? (object)objEntidadesDL.Nombre : DBNull.Value);
                sqlDbommand.Parameters.Add("@tipo", SqlDbType.VarChar).Value = (!objEntidadesDL.TipoEntidad.Equals(string.Empty) ? (object)objEntidadesDL.TipoEntidad : DBNull.Value);
                sqlDbommand.Parameters.Add("@orden", SqlDbType.Int).Value = (objEntidadesDL.Orden.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.Orden);
                sqlDbommand.Parameters.Add("@visible", SqlDbType.Bit).Value = (objEntidadesDL.Visible.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.Visible);
                sqlDbommand.Parameters.Add("@tooltipentidad", SqlDbType.VarChar).Value = (!objEntidadesDL.Tooltip.Equals(string.Empty) ? (object)objEntidadesDL.Tooltip : DBNull.Value);
                // TieneImagen is bound directly, with no NULL substitution.
                sqlDbommand.Parameters.Add("@tieneImagen", SqlDbType.Bit).Value = objEntidadesDL.TieneImagen;
                sqlDbommand.Parameters.Add("@usuario", SqlDbType.VarChar).Value = (!objEntidadesDL.ModificadoPor.Equals(string.Empty) ? (object)objEntidadesDL.ModificadoPor : DBNull.Value);
                sqlDbommand.Parameters.Add("@id", SqlDbType.Int).Value = (objEntidadesDL.IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.IDEntidad);

                int iResul = ExecuteNoneQuery(sqlDbommand);

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.UpdateAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Metodo delete 
        /// </summary>
        /// <returns>Int Retorna el número de filas afectadas</returns>
        public int Delete(EntidadDL objEntidadesDL)
        {
            string strQuery = "";
            // Removes only the Entidades row with this id; this class does not touch rows
            // elsewhere that point to it. TieneValores, EntidadAsociada_A_Rango,
            // EntidadAsociada_A_Funcion, EntidadAsociada_A_Relaciones and
            // EntidadAsociada_A_ReglasCondiciones report such links. Whether the delete fails
            // while links exist depends on the database's constraints. An unknown id affects zero
            // rows.
            strQuery += "Delete From Entidades where ID_Entidad = @id";

            SqlCommand sqlDbommand = new SqlCommand();
            sqlDbommand.CommandType = CommandType.Text;
            sqlDbommand.CommandText = strQuery;

            try
            {
                sqlDbommand.Parameters.Add("@id", SqlDbType.Int).Value = (objEntidadesDL.IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.IDEntidad);

                int iResul = ExecuteNoneQuery(sqlDbommand);

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.Delete: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que recupera el número de valores asociados a una entidad
        /// </summary>
        /// <returns>Int que indica el número de valores de la entidad</returns> 
        public int TieneValores(int IDEntidad)
        {
            try
            {
                int iResul = 0;

                // Returns how many Valores rows belong to the entity, not a true/false flag: 0
                // means none, and an entity with three values gives 3.
                string strQuery = @"SELECT count(*) From Valores where ID_EntidadValor = @idEntidadValor";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = (IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)IDEntidad);

                iResul = Convert.ToInt32(ExecuteScalar(sqlDbommand));

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.TieneValores: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que recupera el valor máximo del identificador de la tabla entidades.
        /// </summary>
        /// <returns>Int con el valor máximo + 1</returns>        
        public int SelectIDMaximo()
        {
            int iResult = int.MinValue;
            string strQuery = "";
            // When the table is empty, MAX is NULL and the CASE returns 1; otherwise it returns
            // the highest id plus one, so ids 3, 7 and 41 give 42. SQL Server converts the '1'
            // literal to the integer type of the other branch, and Convert.ToInt32 turns the
            // scalar into an int. Gaps left by deleted ids are not reused.
            strQuery = "SELECT CASE WHEN MAX(ID_Entidad) IS NULL THEN '1' ELSE MAX(ID_Entidad) + 1 END FROM Entidades";

            SqlCommand cmdQuery = new SqlCommand();
            cmdQuery.CommandType = CommandType.Text;
            cmdQuery.CommandText = strQuery;

            try
            {
                iResult = Convert.ToInt32(ExecuteScalar(cmdQuery));
                return iResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectIDMaximo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método para saber si una entidad esta asociada a alguna dimension
        /// </summary>
        /// <returns>Int con el id de la dimension (0 si no hay ninguna dimensión asociada)</returns>    
        public int AsociadaARelacion(int IDEntidad)
        {
            try
            {
                int iResul = 0;

                // ExecuteScalar keeps only the first column of the first row. If the entity has
                // several ER rows, one ID_Relacion is returned, and with no ORDER BY which one is
                // not fixed. If the helper passes on null, as SqlCommand.ExecuteScalar returns
                // when there are no rows, Convert.ToInt32 turns it into 0.
                string strQuery = @"SELECT ID_Relacion From ER where ID_Entidad= @idEntidadValor";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = (IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)IDEntidad);

                iResul = Convert.ToInt32(ExecuteScalar(sqlDbommand));

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.AsociadaARelacion: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que devuelve la tabla con las entidades del tipo numerico y enumerado.       
        /// </summary>
        /// <returns>Tabla con los datos</returns>
        public DataTable ObtenerEntidadesNoTexto()
        {
            try
            {
                // Returns only entities whose Tipo_Entidad is one of the three listed strings,
                // 'enumeradoTexto' included, compared under the database collation and sorted by
                // id.
                string strQuery = @"SELECT ID_Entidad, Entidad, Id_GrupoEntidad, OrdenEntidad From Entidades where Tipo_Entidad in ('enumerado', 'numerico', 'enumeradoTexto') order by ID_Entidad ";

                DataTable dtResul = base.GetDataTable(strQuery);
                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerEntidadesNoTexto: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que devuelve la tabla con las entidades con imagenes
        /// </summary>
        /// <returns>Tabla con los datos</returns>
        public DataTable ObtenerEntidadesConImagen()
        {
            try
            {
                // Uses the same TieneImagen = 1 filter as ComboListBox_SelectEntidades, but rows
                // are sorted by group and then by order within the group.
                string strQuery = @"SELECT ID_Entidad, Entidad From Entidades where TieneImagen = 1 order by ID_GrupoEntidad,OrdenEntidad ";

                DataTable dtResul = base.GetDataTable(strQuery);
                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerEntidadesConImagen: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que obtiene los valores de una entidad
        /// </summary>
        /// <returns>Tabla con los datos de un valor</returns>
        public DataTable SelectValores(int IDEntidad)
        {
            try
            {
                // Returns every Valores row of the entity as id and description, with no
                // visibility filter and no ORDER BY. SelectValoresVisibles limits the result to
                // visible values.
                string strQuery = @"select Id_Valor, Descripcion from Valores where ID_EntidadValor = @idEntidadValor";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = (IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)IDEntidad);

                DataTable dtResul = GetDataTable(sqlDbommand);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectValores: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Método que obtiene los valores de una entidad incluido el valor vacio
        /// </summary>
        /// <returns>Tabla con los datos de un valor</returns>
        public DataTable SelectPreferente(int IDEntidad)
        {
            try
            {
                string strQuery = @"select Id_Valor, Descripcion from Valores where ID_EntidadValor = @idEntidadValor";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = (IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)IDEntidad);

                DataTable dtResul = GetDataTable(sqlDbommand);
                // Runs the same query as SelectValores, then inserts a first row with Id_Valor 0
                // and a single-space Descripcion, which gives a list an empty choice at the top.
                // Choosing that row yields 0, and UpdatePreferente stores 0 as NULL. Fila[0] and
                // Fila[1] are set by position, so they depend on Id_Valor and Descripcion staying
                // in that order in the SELECT.
                DataRow Fila = dtResul.NewRow();
                Fila[0] = 0;
                Fila[1] = " ";
                dtResul.Rows.InsertAt(Fila, 0);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectPreferente: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene el id del valor por defecto 
        /// </summary>
        /// <param name="valordefecto">Datos del valor por defecto</param>
        /// <returns>Id del valor</returns>
        public int ObtenerIDValorDefecto(string valordefecto)
        {
            SqlCommand cmdQuery = new SqlCommand();
            string sqlQuery = null;

            try
            {
                // sqlQuery starts as null, and += on a null string produces just the right-hand
                // text. CommandType is never set, so it stays at the SqlCommand default, Text. The
                // value is sent as VarChar and compared with ID_Valor, and the matching ID_Valor
                // is returned, or 0 if the scalar is null.
                sqlQuery += "SELECT ID_Valor FROM Valores WHERE ID_Valor = @valordefecto";
                cmdQuery.CommandText = sqlQuery;
                cmdQuery.Parameters.Add("@valordefecto", SqlDbType.VarChar).Value = (object)valordefecto;
                int iResul = Convert.ToInt32(ExecuteScalar(cmdQuery));

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerIDValorDefecto: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que recupera las funciones
        /// </summary>
        /// <returns>Descrpcion de la función</returns>
        public DataTable SelectFunciones()
        {
            try
            {
                // Returns Funcion and ID from Funciones. The all-DBNull row inserted at index 0
                // puts an empty entry at the top of a bound list and makes Rows.Count one more
                // than the number of functions.
                string strQuery = @"select Funcion, ID from Funciones";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                DataTable dtResul = GetDataTable(sqlDbommand);
                DataRow Fila = dtResul.NewRow();
                dtResul.Rows.InsertAt(Fila, 0);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectFunciones: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Recupera la entidad por ID para porder actualziar su nombre
        /// </summary>
        /// <returns>Tabla con los datos de la entidad</returns>
        public DataTable SelectEntidadByID(int id_entidad)
        {
            try
            {
                // Returns every column for the entity. The id is concatenated into the text rather
                // than passed as a parameter. An unknown id gives an empty table.
                string strQuery = @"select * From Entidades where ID_Entidad=" + id_entidad;

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                DataTable dtResul = GetDataTable(sqlDbommand);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectEntidadByID: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Recupera el id de la entidad para poder compobar que si existe
        /// </summary>
        /// <returns>Tabla con el id de la entidad</returns>
        public DataTable SelectIDEntidad(string Entidad)
        {
            try
            {
                string strQuery = @"select ID_Entidad From Entidades where Entidad = @entidad";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@entidad", SqlDbType.VarChar).Value = (!Entidad.Equals(string.Empty) ? (object)Entidad : DBNull.Value);

                DataTable dtResul = GetDataTable(sqlDbommand);
                // An all-DBNull row is placed at index 0, so the table always has at least one
                // row. Rows.Count is one plus the number of matches, and any real match starts at
                // index 1; a name that exists once gives two rows. An empty name is sent as NULL
                // and matches nothing. A null Entidad throws on Equals before the query runs.
                DataRow Fila = dtResul.NewRow();
                dtResul.Rows.InsertAt(Fila, 0);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectIDEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Recupera una tabla con la Entidad i el Tipo de Entidad
        /// </summary>
        public DataTable SelectEntidadesGrupo(int id)
        {
            try
            {
                // Returns names and types of only the visible entities (VisibleEntidad = 1) in a
                // group, in OrdenEntidad order. Unlike SelectEntidadesPorGrupo, hidden entities
                // are left out.
                string strQuery = @"SELECT Entidad, Tipo_Entidad From Entidades Where ID_GrupoEntidad = @idGrupo AND VisibleEntidad = 1 order by OrdenEntidad";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@idGrupo", SqlDbType.Int).Value = (id.Equals(string.Empty) ? DBNull.Value : (object)id);

                DataTable dtResul = GetDataTable(sqlDbommand);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.SelectEntidadesGrupo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene el id de una entidad dada
        /// </summary>
        /// <returns>Id de la entidad</returns>
        public int ObtenerIDEntidad(string nombre)
        {
            int iResul;
            string strQuery = "";
            strQuery = strQuery + "SELECT ID_Entidad from Entidades WHERE Entidad = @nombre";

            SqlCommand cmdQuery = new SqlCommand();
            cmdQuery.CommandType = CommandType.Text;
            cmdQuery.CommandText = strQuery;
            // A null name is sent as an empty string rather than NULL. The scalar is the first
            // matching ID_Entidad; if several entities share the name, which id comes back is not
            // fixed. If the helper returns null because nothing matched, Convert.ToInt32 gives 0.
            cmdQuery.Parameters.Add("@nombre", SqlDbType.VarChar).Value = nombre ?? string.Empty;

            try
            {
                iResul = Convert.ToInt32(ExecuteScalar(cmdQuery));
                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerIDEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene el tipo de una entidad dada el id
        /// </summary>
        /// <returns>Tipo de la entidad</returns>
        public string ObtenerEntidadTipo(int id_entidad)
        {
            string strTipoEntidad = string.Empty;
            string strQuery = string.Empty;

            // The id is placed inside quotes, so SQL Server compares ID_Entidad with a string
            // literal containing the digits.
            strQuery = strQuery + "SELECT Tipo_Entidad FROM Entidades WHERE ID_Entidad = '" + id_entidad + "'";

            SqlCommand cmdQuery = new SqlCommand();
            cmdQuery.CommandType = CommandType.Text;
            cmdQuery.CommandText = strQuery;

            try
            {
                // The (string) cast passes a null scalar through as null, while a DBNull
                // Tipo_Entidad throws InvalidCastException, which the catch below wraps.
                strTipoEntidad = (string)ExecuteScalar(cmdQuery);
                return strTipoEntidad;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerEntidadTipo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Delvuelve todas las entidades con su id y su nombre
        /// </summary>
        /// <returns>Tabla con los datos de la entidad</returns>
        public DataTable ObtenerEntidadesFunciones()
        {
            try
            {
                // Returns the id and name of every entity sorted by id, with no blank first row,
                // unlike SelectFunciones.
                string strQuery = @"SELECT ID_Entidad, Entidad From Entidades ORDER BY ID_Entidad";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                DataTable dtResul = GetDataTable(sqlDbommand);

                return dtResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerEntidadesFunciones: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método update que actualiza el preferenete de una entidad por Id
        /// </summary>
        /// <returns>Int Retorna el número de filas afectadas</returns>
        public int UpdatePreferente(EntidadDL objEntidadesDL)
        {
            string strQuery = "";
            // Changes only ID_ValorPreferente and ModificadoPor. An IDValorPreferente of 0, such
            // as the blank row from SelectPreferente, is written as NULL; any other value is
            // written as is. An empty ModificadoPor becomes NULL.
            strQuery += @"Update Entidades SET ID_ValorPreferente = @preferente, ModificadoPor = @usuario WHERE ID_Entidad = @id";

            SqlCommand sqlDbommand = new SqlCommand();
            sqlDbommand.CommandType = CommandType.Text;
            sqlDbommand.CommandText = strQuery;

            try
            {
                sqlDbommand.Parameters.Add("@preferente", SqlDbType.Int).Value = (objEntidadesDL.IDValorPreferente.Equals(0) ? DBNull.Value : (object)objEntidadesDL.IDValorPreferente);
                sqlDbommand.Parameters.Add("@usuario", SqlDbType.VarChar).Value = (!objEntidadesDL.ModificadoPor.Equals(string.Empty) ? (object)objEntidadesDL.ModificadoPor : DBNull.Value);
                sqlDbommand.Parameters.Add("@id", SqlDbType.Int).Value = (objEntidadesDL.IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)objEntidadesDL.IDEntidad);

                int iResul = ExecuteNoneQuery(sqlDbommand);

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.UpdatePreferente: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que recupera el número de valores preferente de una entidad.        
        /// </summary>
        /// <returns>Int que indica el número de valores preferente de la entidad</returns> 
        public int TienePreferente(int IDEntidad)
        {
            try
            {
                int iResul = 0;

                // This counts rows in Entidades with the given id, so the result is 0 or 1. It
                // says whether the entity exists and has a preferred value.
                string strQuery = @"SELECT count(*) From Entidades where ID_Entidad = @idEntidad and ID_ValorPreferente is not null";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                // An entity whose ID_ValorPreferente is NULL and an id that does not exist both
                // give 0, so a 0 result alone does not tell these two cases apart.
                sqlDbommand.Parameters.Add("@idEntidad", SqlDbType.Int).Value = (IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)IDEntidad);

                iResul = Convert.ToInt32(ExecuteScalar(sqlDbommand));

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.TienePreferente: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerEntidadesPreferentes(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            try
            {
                // Sends the same two table parameters as ObtenerEntidadesVisibles to
                // ObtenerValoresPreferentesEntidadesV2. ObtenerEntidadesPreferentes3 builds
                // identical arguments and differs only in calling the V3 procedure.
                return base.ExcecuteProcedureWithParams("ObtenerValoresPreferentesEntidadesV2",
                    new StoredProcInTVPParam("@TIDsEntiades", SqlDbType.Structured, Amikit_Helper.Helper.ListToDataTable<TVPIntegerDL>(idsEntidades)),
                    new StoredProcInTVPParam("@TEntidadValorPreferente", SqlDbType.Structured, Amikit_Helper.Helper.ListToDataTable<TVPEntidadValorDL>(entidadesValorPreferente)));
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerEntidadesPreferentes: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerEntidadesPreferentes3(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            try
            {
                return base.ExcecuteProcedureWithParams("ObtenerValoresPreferentesEntidadesV3",
                    new StoredProcInTVPParam("@TIDsEntiades", SqlDbType.Structured, Amikit_Helper.Helper.ListToDataTable<TVPIntegerDL>(idsEntidades)),
                    new StoredProcInTVPParam("@TEntidadValorPreferente", SqlDbType.Structured, Amikit_Helper.Helper.ListToDataTable<TVPEntidadValorDL>(entidadesValorPreferente)));
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerEntidadesPreferentes3: " + ex.Message, new Exception());
            }
        }



        /// <summary>
        /// Método que recupera las entidades que todavia no estan asociadas a relaciones.
        /// </summary>
        /// <returns>Lista de entidades</returns>
        public List<int> EntitiesNotInRules(string vista)
        {
            try
            {
                List<int> listaEntidancesNotUsed = new List<int>();

                // vista is appended to the text as an object name, so it must name a view or table
                // the connection can read. All of its columns are selected, but only the first one
                // is read.
                string sqlEntidades = @"SELECT * from " + vista;
               
                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = sqlEntidades;

                // The using block disposes the reader even when Read or GetInt32 throws partway
                // through the rows.
                using (SqlDataReader dr = ExecuteReader(sqlDbommand))
                {

                    while (dr.Read())
                    {
                        // GetInt32(0) requires the first column to be a non-NULL int; a NULL or
                        // another type throws, and the error is wrapped under the label
                        // EntitiesNotInRulesParametros. The list keeps the reader's row order,
                        // duplicates included.
                        listaEntidancesNotUsed.Add(dr.GetInt32(0));
                    }

                    dr.Close();
                }
               
                return listaEntidancesNotUsed;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.EntitiesNotInRulesParametros: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Obtiene los Id de Entidades con su respectivo Tipo.
        /// </summary>
        /// <returns>Tabla con los Id de todas las entidades</returns>
        public DataTable ObtenerIDConTipoEntidad()
        {
            try
            {
                // Returns the id and type of every entity sorted by id. This gives an id-to-type
                // lookup in one query, where ObtenerEntidadTipo needs one scalar query per entity.
                string strQuery = @"SELECT ID_Entidad, Tipo_Entidad from Entidades ORDER BY ID_Entidad";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                DataTable dtResul = GetDataTable(sqlDbommand);

                return dtResul;
            }

            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerIDConTipoEntidad: " + ex.Message, new Exception());
            }
        }

        public string ObtenerNombreEntidad(int id_entidad)
        {
            string strResult = string.Empty;

            string strQuery = string.Format("SELECT Entidad FROM Entidades WHERE ID_Entidad = {0}", id_entidad);

            try
            {
                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                // If the scalar is null, as SqlCommand.ExecuteScalar returns when no row matches,
                // ToString throws NullReferenceException and the catch wraps it. A NULL Entidad
                // arrives as DBNull, whose ToString is an empty string.
                strResult = ExecuteScalar(sqlDbommand).ToString();

            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.ObtenerNombreEntidad: " + ex.Message, new Exception());
            }

            return strResult;
        }

        /// <summary>
        /// Método que recupera el número de rangos asociados a una entidad
        /// </summary>
        /// <returns>Int que indica el número de rangos de la entidad</returns> 
        public int EntidadAsociada_A_Rango(int IDEntidad)
        {
            try
            {
                int iResul = 0;

                // Counts Rangos rows whose ID_Entidad equals the id. COUNT of the column skips
                // NULLs, but the WHERE clause already excludes them, so the result equals the
                // number of matching rows.
                string strQuery = @"SELECT COUNT(r.ID_ENTIDAD) 
                                    FROM Rangos r
                                    WHERE R.ID_Entidad = @idEntidadValor";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = (IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)IDEntidad);
                iResul = Convert.ToInt32(ExecuteScalar(sqlDbommand));

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.EntidadAsociada_A_Rango: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que recupera el número de funciones asociadas a una entidad
        /// </summary>
        /// <returns>Int que indica el número de funciones de la entidad</returns> 
        public int EntidadAsociada_A_Funcion(string IDEntidad)
        {
            try
            {
                int iResul = 0;

                // The entity id arrives as a string and is compared with Param1 through Param33 of
                // each Funciones row. A row is counted once no matter how many of its parameters
                // match: one function with the id in Param1 and Param5 and another with it in
                // Param33 give 2. An empty string is sent as NULL, and because comparisons with
                // NULL are never true the count is then 0. A null IDEntidad throws on Equals.
                string strQuery = @"SELECT COUNT(f.ID) 
                                    FROM Funciones f
                                    WHERE 
                                    f.Param1 = @idEntidadValor OR
                                    f.Param2 = @idEntidadValor OR 
                                    f.Param3 = @idEntidadValor OR
                                    f.Param4 = @idEntidadValor OR
                                    f.Param5 = @idEntidadValor OR
                                    f.Param6 = @idEntidadValor OR
                                    f.Param7 = @idEntidadValor OR
                                    f.Param8 = @idEntidadValor OR
                                    f.Param9 = @idEntidadValor OR
                                    f.Param10 = @idEntidadValor OR
                                    f.Param11 = @idEntidadValor OR
                                    f.Param12 = @idEntidadValor OR
                                    f.Param13 = @idEntidadValor OR
                                    f.Param14 = @idEntidadValor OR
                                    f.Param15 = @idEntidadValor OR
                                    f.Param16 = @idEntidadValor OR
                                    f.Param17 = @idEntidadValor OR
                                    f.Param18 = @idEntidadValor OR
                                    f.Param19 = @idEntidadValor OR
                                    f.Param20 = @idEntidadValor OR
                                    f.Param21 = @idEntidadValor OR
                                    f.Param22 = @idEntidadValor OR
                                    f.Param23 = @idEntidadValor OR
                                    f.Param24 = @idEntidadValor OR
                                    f.Param25 = @idEntidadValor OR
                                    f.Param26 = @idEntidadValor OR
                                    f.Param27 = @idEntidadValor OR
                                    f.Param28 = @idEntidadValor OR
                                    f.Param29 = @idEntidadValor OR
                                    f.Param30 = @idEntidadValor OR
                                    f.Param31 = @idEntidadValor OR
                                    f.Param32 = @idEntidadValor OR
                                    f.Param33 = @idEntidadValor";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@idEntidadValor", SqlDbType.VarChar).Value = (IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)IDEntidad);
                iResul = Convert.ToInt32(ExecuteScalar(sqlDbommand));

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.EntidadAsociada_A_Funcion: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que indica si la entidad esta asociada a relaciones
        /// </summary>
        /// <returns>Int que indica el número de relaciones de la entidad</returns> 
        public int EntidadAsociada_A_Relaciones(int IDEntidad)
        {
            try
            {
                // tipos holds the numeric values of four TipoRelacionEnum members (Carrito,
                // Productos, Usuario, Territorio), each converted to Int16 and joined with commas
                // into text such as a,b,c,d. string.Format then places that text in the IN clause.
                // Convert.ToInt16 throws OverflowException if a member's value is outside the
                // Int16 range. Relations of any other type are not counted.
                string tipos = Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Carrito).ToString() + "," + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Productos).ToString() + "," + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Usuario).ToString() + "," + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Territorio).ToString();
                int iResul = 0;

                // Counts Relaciones rows whose ID_Entidad_Objetivo is this entity and whose type
                // is one of those four. The id is sent as a parameter, while the type list is
                // literal text inside the SQL.
                string strQuery = string.Format(@"SELECT COUNT(ID_Entidad_Objetivo) FROM Relaciones r
	                                WHERE r.ID_Entidad_Objetivo = @idEntidadValor AND r.ID_Tipo_Relacion in ({0})", tipos);

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                sqlDbommand.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = (IDEntidad.Equals(string.Empty) ? DBNull.Value : (object)IDEntidad);

                iResul = Convert.ToInt32(ExecuteScalar(sqlDbommand));

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.EntidadAsociada_A_Relaciones: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que indica si la entidad esta asociada a las condiciones de las reglas
        /// </summary>
        /// <returns>Int que indica el número de condiciones de reglas</returns> 
        public int EntidadAsociada_A_ReglasCondiciones(int pIDEntidad)
        {
            try
            {
                // Uses eleven TipoRelacionEnum members: the four from EntidadAsociada_A_Relaciones
                // plus Hoy, Sesion, Dispositivos, Empresa, Evento, Politica and Idioma, formatted
                // the same way. The numbers come from the enum at run time, so changing the enum's
                // values changes both lists without editing the SQL.
                string tipos = Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Carrito).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Productos).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Usuario).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Territorio).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Hoy).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Sesion).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Dispositivos).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Empresa).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Evento).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Politica).ToString() + ","
                        + Convert.ToInt16(ObsaVio.Enums.TipoRelacionEnum.Idioma).ToString();

                int iResul = 0;
                // Counts rule conditions on the entity whose rule belongs to a relation of one of
                // those types. Reglas_Condiciones joins Reglas through ID_Regla, and Reglas joins
                // Relaciones through ID_Relacion. The INNER JOINs drop conditions whose rule or
                // relation row is missing. The alias numero is never read, because ExecuteScalar
                // takes the first column by position.
                string query = string.Format(@" 
							SELECT COUNT(rc.id) numero  
                                                    FROM Reglas_Condiciones rc 
                                                		INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
                                                		INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                                	WHERE rc.ID_Entidad = @idEntidad
                                                		AND rel.ID_Tipo_Relacion in ({0})", tipos);

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = query;

                sqlDbommand.Parameters.Add("@idEntidad", SqlDbType.Int).Value = (pIDEntidad.Equals(string.Empty) ? DBNull.Value : (object)pIDEntidad);

                iResul = Convert.ToInt32(ExecuteScalar(sqlDbommand));

                return iResul;
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.EntidadAsociada_A_ReglasCondiciones: " + ex.Message, new Exception());
            }
        }

        public string EntidadesAExcluirDelAnalisis()
        {
            try
            {
                // Calls the scalar function dbo.EntidadesAExcluirDelAnalisis with no arguments and
                // returns its value as text; the function decides what that text contains. A NULL
                // result arrives as DBNull, whose ToString is an empty string.
                string strQuery = "Select dbo.EntidadesAExcluirDelAnalisis()";

                SqlCommand sqlDbommand = new SqlCommand();
                sqlDbommand.CommandType = CommandType.Text;
                sqlDbommand.CommandText = strQuery;

                return ExecuteScalar(sqlDbommand).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Entidades_DAL.EntidadesAExcluirDelAnalisis: " + ex.Message, new Exception());
            }
        }
    }
}
