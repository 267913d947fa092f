/*
 * Reads and writes relation records in a SQL Server database by building SqlCommand objects or SQL
 * text and handing them to the inherited BaseDAL helpers GetDataTable, ExecuteScalar and
 * ExecuteNoneQuery. A few methods instead open base.SqlConn themselves. A relation row holds a
 * target id (ID_Entidad_Objetivo) and a type id (ID_Tipo_Relacion), and the table that target id
 * is joined against depends on the type: Entidades, Necesidades, Materiales or Textos. Rows in ER
 * link a relation to entities, and rows in Reglas and reglas_condiciones hang off a relation.
 * Relation ids are not generated by the insert: SelectIDMaximo computes the next one and Insert
 * writes it explicitly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using NorveVia;
using System.Data.Common;
using System.IO;
using System.Reflection;

namespace GalleRel
{
    /// <summary>
    /// Data-access class for the Relaciones table and its dependent ER, Reglas and
    /// reglas_condiciones rows. It keeps no state of its own; connection handling comes from
    /// BaseDAL. Every public method catches any exception and rethrows a new plain Exception whose
    /// message starts with a method label.
    /// </summary>
    public class RelacionesDAL : BaseDAL
    {
        public RelacionesDAL()
            : base()
        {
        }

        #region : Select's

        #region : SelectAll

        /// <summary>
        /// Returns every relation with only its four own columns and no joined names. An empty
        /// table means there are no relations.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                String cadena = "select ID, NOMBRE, ID_ENTIDAD_OBJETIVO, ID_TIPO_RELACION" +
                                  " FROM Relaciones";

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;


            }
            catch (Exception e)
            {
                // The rethrown exception carries only the original message text behind the method
                // label, and its inner exception is a fresh empty one. The original exception type
                // and stack trace are therefore not available to callers, who can only inspect the
                // message string.
                throw new Exception("Relaciones_DAL.SelectAll: " + e.Message, new Exception());
            }
        }

        #endregion

        #region: Traza
        /// <summary>
        /// Guarda un texto en el fichero de traza
        /// </summary>
        /// <param name="texto">Texto a guardar</param>
        private void Traza(String texto)
        {
            // The trace folder is a Traza subfolder next to the entry assembly's file. It is
            // created on first use, so that the StreamWriter below does not fail with a missing
            // directory.
            String directorio = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Traza";
            if (!Directory.Exists(directorio))
            {
                Directory.CreateDirectory(directorio);
            }

            // Each line is prefixed with the local short date and long time, followed by an arrow,
            // so that entries within one daily file can be ordered.
            String textoaGuardar = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " -> " + texto;
            // The second constructor argument true opens the file in append mode. The yyyyMMdd
            // suffix gives one file per calendar day, so calls on the same day add lines to the
            // same file.
            StreamWriter fichero = new StreamWriter(directorio + "\\Pribevia" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true);
            fichero.WriteLine(textoaGuardar);
            // Closing the writer flushes the line to disk and releases the file, so that the next
            // call can open it again in append mode.
            fichero.Close();
        }
        #endregion

        #region : SelectIDMaximo

        /// <summary>
        /// Computes the id to use for the next Insert as one more than the current highest relation
        /// id. The value is read in a separate query from the insert that uses it.
        /// </summary>
        public int SelectIDMaximo()
        {
            // Int32.MinValue is only an initial value: the method either returns the converted
            // scalar or throws.
            int id = Int32.MinValue;
            String cadena = "";
            // Worked example: with ids 3, 7 and 41 present, MAX(ID) is 41 and the query returns
            // 42. With an empty table MAX(ID) is NULL, so the CASE yields '1', which
            // Convert.ToInt32 turns into 1.
            cadena += "SELECT CASE WHEN MAX(ID) IS NULL THEN '1' ELSE MAX(ID) + 1 END FROM Relaciones";
            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;
            try
            {
                id = Convert.ToInt32(base.ExecuteScalar(comandoSql));
                return id;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectIDMaximo: " + e.Message, new Exception());
            }

        }

        #endregion

        #region : SelectRelacion

        /// <summary>
        /// Loads one relation by id into a new RelacionDL, reading only the four columns stored in
        /// Relaciones, without any joined names.
        /// </summary>
        public RelacionDL SelectRelacion(int id_relacion)
        {
            try
            {
                RelacionDL relacionDL = new RelacionDL();

                // SELECT * returns the table's own column names, and the reads below pick out just
                // ID, Nombre, ID_Entidad_Objetivo and ID_Tipo_Relacion from them.
                String cadena = @"SELECT * FROM Relaciones WHERE ID = @idRelacion";


                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                comandoSql.Parameters.Add("@idRelacion", SqlDbType.Int).Value =
                       id_relacion;


                // The id is sent as a typed Int parameter, so no SQL text is built from the
                // argument.
                DataTable objDT = base.GetDataTable(comandoSql);

                // Creamos objeto DataRow
                DataRow objDR = null;

                // Comprobamos si hay Filas.
                if (objDT != null && objDT.Rows.Count > 0)
                {
                    // Tomamos la primera fila que pertenece al registro actual.
                    objDR = objDT.Rows[0];

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID"]) == false)
                        // Convertimos en Integer.
                        relacionDL.ID = Convert.ToInt32(objDR["ID"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Nombre"]) == false)
                        // Convertimos en String.
                        relacionDL.Nombre = Convert.ToString(objDR["Nombre"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Entidad_Objetivo"]) == false)
                        // Convertimos en Integer.
                        relacionDL.ID_Entidad_Objetivo = Convert.ToInt32(objDR["ID_Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Tipo_Relacion"]) == false)
                        // Convertimos en Integer.
                        relacionDL.ID_Tipo_Relacion =
                            Convert.ToInt32(objDR["ID_Tipo_Relacion"]);

                }
                // When no row matches, the RelacionDL is returned exactly as its constructor left
                // it. An absent id is therefore not reported as an error, and callers must inspect
                // the fields to tell that case apart.
                return relacionDL;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacion: " + e.Message, new Exception());
            }
        }

        #endregion

        #region : Select

        /// <summary>
        /// Fills the passed RelacionDL in place from its own ID, adding the target entity's name
        /// and the type's name through joins with entidades and tipos_relacion.
        /// </summary>
        public RelacionDL Select(RelacionDL objRelacionesDL)
        {
            try
            {
                // Both joins are INNER. A relation whose target is not in entidades, or whose type
                // is not in tipos_relacion, yields no row, and the object is then returned
                // unchanged.
                String cadena = "SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, e.ENTIDAD as ENTIDAD_OBJETIVO, r.ID_TIPO_RELACION, tr.TIPO_RELACION" +
                                " FROM Relaciones r" +
                                " INNER JOIN entidades e ON e.id_entidad = r.id_entidad_objetivo" +
                                " INNER JOIN tipos_relacion tr ON tr.id = r.id_tipo_relacion" +
                                " WHERE r.ID = @idRelacion order by r.id_entidad_objetivo";

                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                // Only the ID of the incoming object is used as input. Every other field it holds
                // is either overwritten from the row or left as it was when the column is NULL.
                comandoSql.Parameters.Add("@idRelacion", SqlDbType.Int).Value =
                       objRelacionesDL.ID;


                // The SQL aliases columns in upper case (NOMBRE, ENTIDAD_OBJETIVO) while the code
                // reads "Nombre" and "Entidad_Objetivo". DataRow lookup falls back to a
                // case-insensitive match, which is what makes these reads work.
                DataTable objDT = base.GetDataTable(comandoSql);

                // Creamos objeto DataRow
                DataRow objDR = null;

                // Comprobamos si hay Filas.
                if (objDT != null && objDT.Rows.Count > 0)
                {
                    // Tomamos la primera fila que pertenece al registro actual.
                    objDR = objDT.Rows[0];

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID = Convert.ToInt32(objDR["ID"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Nombre"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Nombre = Convert.ToString(objDR["Nombre"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Entidad_Objetivo"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID_Entidad_Objetivo = Convert.ToInt32(objDR["ID_Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Entidad_Objetivo"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Entidad_Objetivo = Convert.ToString(objDR["Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Tipo_Relacion"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID_Tipo_Relacion =
                            Convert.ToInt32(objDR["ID_Tipo_Relacion"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Tipo_Relacion"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Tipo_Relacion = Convert.ToString(objDR["Tipo_Relacion"]);
                }
                // The same instance that was passed in is returned, so the caller's object and the
                // result are one object.
                return objRelacionesDL;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.Select: " + e.Message, new Exception());
            }
        }

        #endregion

        #region : SelectNecesidad

        /// <summary>
        /// Same mapping as Select, but the target id is resolved against necesidades. The target's
        /// NOMBRE column is aliased to ENTIDAD_OBJETIVO, so the identical row-reading code fills
        /// Entidad_Objetivo.
        /// </summary>
        public RelacionDL SelectNecesidad(RelacionDL objRelacionesDL)
        {
            try
            {
                // The join uses n.id_necesidad. A relation whose target id has no row in
                // necesidades returns nothing, and the object is left untouched.
                String cadena = "SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, n.NOMBRE as ENTIDAD_OBJETIVO, r.ID_TIPO_RELACION, tr.TIPO_RELACION" +
                                " FROM Relaciones r" +
                                " INNER JOIN necesidades n ON n.id_necesidad = r.id_entidad_objetivo" +
                                " INNER JOIN tipos_relacion tr ON tr.id = r.id_tipo_relacion" +
                                " WHERE r.ID = @idRelacion order by r.id_entidad_objetivo";

                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                comandoSql.Parameters.Add("@idRelacion", SqlDbType.Int).Value =
                       objRelacionesDL.ID;


                DataTable objDT = base.GetDataTable(comandoSql);

                // Creamos objeto DataRow
                DataRow objDR = null;

                // Comprobamos si hay Filas.
                if (objDT != null && objDT.Rows.Count > 0)
                {
                    // Tomamos la primera fila que pertenece al registro actual.
                    objDR = objDT.Rows[0];

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID = Convert.ToInt32(objDR["ID"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Nombre"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Nombre = Convert.ToString(objDR["Nombre"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Entidad_Objetivo"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID_Entidad_Objetivo = Convert.ToInt32(objDR["ID_Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Entidad_Objetivo"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Entidad_Objetivo = Convert.ToString(objDR["Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Tipo_Relacion"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID_Tipo_Relacion =
                            Convert.ToInt32(objDR["ID_Tipo_Relacion"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Tipo_Relacion"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Tipo_Relacion = Convert.ToString(objDR["Tipo_Relacion"]);
                }
                return objRelacionesDL;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectNecesidad: " + e.Message, new Exception());
            }
        }

        #endregion

        #region : SelectMaterial

        /// <summary>
        /// Material variant of Select: the target id is looked up in materiales and its NOMBRE is
        /// returned under the shared ENTIDAD_OBJETIVO alias.
        /// </summary>
        public RelacionDL SelectMaterial(RelacionDL objRelacionesDL)
        {
            try
            {
                // Only the joined table and its key differ from the other Select variants. The
                // column list and aliases are kept identical so that the shared mapping below
                // continues to work.
                String cadena = "SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, m.NOMBRE as ENTIDAD_OBJETIVO, r.ID_TIPO_RELACION, tr.TIPO_RELACION" +
                                " FROM Relaciones r" +
                                " INNER JOIN materiales m ON m.id_material = r.id_entidad_objetivo" +
                                " INNER JOIN tipos_relacion tr ON tr.id = r.id_tipo_relacion" +
                                " WHERE r.ID = @idRelacion order by r.id_entidad_objetivo";

                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                comandoSql.Parameters.Add("@idRelacion", SqlDbType.Int).Value =
                       objRelacionesDL.ID;


                DataTable objDT = base.GetDataTable(comandoSql);

                // Creamos objeto DataRow
                DataRow objDR = null;

                // Comprobamos si hay Filas.
                if (objDT != null && objDT.Rows.Count > 0)
                {
                    // Tomamos la primera fila que pertenece al registro actual.
                    objDR = objDT.Rows[0];

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID = Convert.ToInt32(objDR["ID"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Nombre"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Nombre = Convert.ToString(objDR["Nombre"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Entidad_Objetivo"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID_Entidad_Objetivo = Convert.ToInt32(objDR["ID_Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Entidad_Objetivo"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Entidad_Objetivo = Convert.ToString(objDR["Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Tipo_Relacion"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID_Tipo_Relacion =
                            Convert.ToInt32(objDR["ID_Tipo_Relacion"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Tipo_Relacion"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Tipo_Relacion = Convert.ToString(objDR["Tipo_Relacion"]);
                }
                return objRelacionesDL;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectMaterial: " + e.Message, new Exception());
            }
        }

        #endregion

        #region : SelectTexto

        /// <summary>
        /// Text variant of Select: the target id is joined against textos, and NombreTexto is
        /// exposed as ENTIDAD_OBJETIVO.
        /// </summary>
        public RelacionDL SelectTexto(RelacionDL objRelacionesDL)
        {
            try
            {
                // textos is keyed by id_texto, and its display column is NombreTexto rather than
                // NOMBRE, hence the different source column in the alias.
                String cadena = "SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, t.NombreTexto as ENTIDAD_OBJETIVO, r.ID_TIPO_RELACION, tr.TIPO_RELACION" +
                                " FROM Relaciones r" +
                                " INNER JOIN textos t ON t.id_texto = r.id_entidad_objetivo" +
                                " INNER JOIN tipos_relacion tr ON tr.id = r.id_tipo_relacion" +
                                " WHERE r.ID = @idRelacion order by r.id_entidad_objetivo";

                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                comandoSql.Parameters.Add("@idRelacion", SqlDbType.Int).Value =
                       objRelacionesDL.ID;


                DataTable objDT = base.GetDataTable(comandoSql);

                // Creamos objeto DataRow
                DataRow objDR = null;

                // Comprobamos si hay Filas.
                if (objDT != null && objDT.Rows.Count > 0)
                {
                    // Tomamos la primera fila que pertenece al registro actual.
                    objDR = objDT.Rows[0];

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID = Convert.ToInt32(objDR["ID"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Nombre"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Nombre = Convert.ToString(objDR["Nombre"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Entidad_Objetivo"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID_Entidad_Objetivo = Convert.ToInt32(objDR["ID_Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Entidad_Objetivo"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Entidad_Objetivo = Convert.ToString(objDR["Entidad_Objetivo"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["ID_Tipo_Relacion"]) == false)
                        // Convertimos en Integer.
                        objRelacionesDL.ID_Tipo_Relacion =
                            Convert.ToInt32(objDR["ID_Tipo_Relacion"]);

                    // Comprobamos si es nulo.
                    if (Convert.IsDBNull(objDR["Tipo_Relacion"]) == false)
                        // Convertimos en String.
                        objRelacionesDL.Tipo_Relacion = Convert.ToString(objDR["Tipo_Relacion"]);
                }
                // As in the other variants, the input object is filled in place and returned. It
                // is unchanged when the joins find no row.
                return objRelacionesDL;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectMaterial: " + e.Message, new Exception());
            }
        }

        #endregion

        #region : SelectRelacionesEntidad

        /// <summary>
        /// Returns every relation, with all stored columns, whose target id equals id_entidad,
        /// regardless of type.
        /// </summary>
        public DataTable SelectRelacionesEntidad(int id_entidad)
        {
            try
            {
                // The value is an int, so the concatenated text contains only digits and an
                // optional minus sign. For example, 12 gives "...where id_entidad_objetivo=12".
                String cadena = @"SELECT * FROM Relaciones where id_entidad_objetivo=" + id_entidad.ToString();

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesEntidad(" + id_entidad.ToString() + "): " + e.Message, new Exception());
            }
        }
        #endregion

        #region : SelectRelacionesEntidad (2 parametros)

        /// <summary>
        /// Same as the one-argument overload but also restricted to a single relation type. With
        /// target 12 and type 3, only rows where both columns match are returned.
        /// </summary>
        public DataTable SelectRelacionesEntidad(int id_entidad, int id_tipo_relacion)
        {
            try
            {
                // Both values are ints appended as text, and each condition must hold (AND) for a
                // row to be included.
                String cadena = @"SELECT * FROM Relaciones where id_entidad_objetivo=" + id_entidad.ToString() + " and id_tipo_relacion=" + id_tipo_relacion.ToString();

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesEntidad(" + id_entidad.ToString() + "): " + e.Message, new Exception());
            }
        }
        #endregion
        #region : SelectRelacionesExcelCaracteristicas

        /// <summary>
        /// Returns every relation of one type, across all targets, with all stored columns.
        /// </summary>
        public DataTable SelectRelacionesExcelCaracteristicas(int id_tipo_relacion)
        {
            try
            {
                // An unknown type id simply yields an empty table rather than an error.
                String cadena = @"SELECT * FROM Relaciones where id_tipo_relacion=" + id_tipo_relacion.ToString();

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesExcelCaracteristicas(" + id_tipo_relacion.ToString() + "): " + e.Message, new Exception());
            }
        }
        #endregion

        /// <summary>
        /// Returns, in ascending order and without duplicates, the ids of the entities that ER
        /// links to any relation with the given target and type. It uses a data reader on
        /// base.SqlConn instead of the GetDataTable helper.
        /// </summary>
        public List<int> SelectOrdenEntidadesEnReglas(int id_entidad, int ID_Tipo_Relacion)
        {
            List<int> lista_id_posiciones = new List<int>();

            // The join through Entidades keeps only ER entity ids that exist there. DISTINCT
            // collapses an entity linked to several matching relations into one entry, so an
            // entity linked to relations 4 and 9 appears once.
            String cadena = "select distinct E.ID_Entidad from ER " +
            "inner join Relaciones on Relaciones.ID = ER.ID_Relacion " +
            "inner join Entidades E on ER.ID_Entidad=E.ID_Entidad where ID_Entidad_Objetivo=" + id_entidad.ToString() +
            " and ID_Tipo_Relacion=" + ID_Tipo_Relacion.ToString() + " order by ID_Entidad";

            SqlCommand comandoSql = new SqlCommand();
            // The command is bound directly to the shared base connection, which is why
            // OpenSqlConnection must run before ExecuteReader.
            comandoSql.Connection = base.SqlConn;
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                // Opening happens inside the try, so a connection failure is also rethrown with
                // the method label.
                base.OpenSqlConnection();

                // Ejecutamos búsqueda.
                using (SqlDataReader dr = comandoSql.ExecuteReader())
                {
                    // Mientras haya datos traemos esos
                    while (dr.Read())
                    {
                        // GetInt32 requires the first column to be a SQL int. Any other type makes
                        // the reader throw, and that exception is rethrown with the label.
                        int id_posicion = dr.GetInt32(0);
                        lista_id_posiciones.Add(id_posicion);
                    }

                    // Finalmente cerramos la conexión del Data Reader.
                    dr.Close();
                }

                // When nothing matches, the list is empty, not null.
                return lista_id_posiciones;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectOrdenEntidadesEnReglas: " + e.Message, new Exception());

            }
        }

        #region : SelectRelacionesEntidad

        /// <summary>
        /// Lists the relations whose type id is 1, 2, 3 or 4, with type and target-entity names,
        /// ordered by relation id.
        /// </summary>
        public DataTable SelectRelacionesEntidad()
        {
            try
            {
                // The type ids 1 to 4 are the same set that SelectTiposRelacionEntidades returns.
                // Both lists must change together if that set changes. Relations whose target is
                // missing from entidades are dropped by the INNER JOIN.
                String cadena = "SELECT r.ID, r.NOMBRE, r.ID_Tipo_Relacion, tr.Tipo_Relacion, r.ID_ENTIDAD_OBJETIVO, e.ENTIDAD as ENTIDAD_OBJETIVO" +
                                " FROM Relaciones r" +
                                " INNER JOIN entidades e ON e.id_entidad = r.id_entidad_objetivo" +
                                " INNER JOIN tipos_relacion tr ON tr.id = r.id_tipo_relacion " +
                                " WHERE r.ID_Tipo_Relacion IN (1, 2, 3, 4)" +
                                " order by r.ID ";

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesEntidad: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : SelectTiposRelacionEntidades

        /// <summary>
        /// Returns the id and name of the relation types 1 to 4, the same ids used to filter
        /// SelectRelacionesEntidad().
        /// </summary>
        public DataTable SelectTiposRelacionEntidades()
        {
            try
            {
                // Type ids outside 1 to 4 are excluded even if they exist in Tipos_Relacion.
                String cadena = "select ID, Tipo_Relacion FROM Tipos_Relacion WHERE ID IN (1, 2, 3, 4)";

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectTiposRelacionEntidades: " + e.Message, new Exception());
            }
        }

        #endregion

        #region : SelectTiposRelacion

        /// <summary>
        /// Returns the id and name of relation types 5 and 6 only. Type 5 is the type read by
        /// SelectRelacionesNecesidad and type 6 the one read by SelectRelacionesMaterial.
        /// </summary>
        public DataTable SelectTiposRelacion()
        {
            try
            {
                // The id list is fixed in the SQL text, so adding another type to this list
                // requires changing the query.
                String cadena = "select ID, Tipo_Relacion FROM Tipos_Relacion WHERE ID IN (5, 6)";

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectTiposRelacion: " + e.Message, new Exception());
            }
        }

        #endregion


        #endregion

        #region : Insert

        /// <summary>
        /// Inserts one relation with the ID supplied by the caller, typically the value from
        /// SelectIDMaximo, along with its name, target, type and the user recorded in
        /// ModificadoPor.
        /// </summary>
        public int Insert(RelacionDL objRelacionesDL)
        {
            String cadena = "";
            // ID is listed explicitly among the inserted columns, so the row gets whatever id the
            // object holds. Two inserts with the same id depend on the table's own constraints.
            cadena += "Insert Into Relaciones (ID,Nombre, ID_Entidad_Objetivo, ID_Tipo_Relacion, ModificadoPor)" +
                        " Values (@ID,@nombre,@Entidadobjetivo, @TipoRelacion, @ModificadoPor) ";

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                // Each value is compared with String.Empty to choose between DBNull and the value
                // itself. A value whose Equals returns false for the empty string is sent
                // unchanged.
                comandoSql.Parameters.Add("@ID", SqlDbType.Int).Value = objRelacionesDL.ID.Equals(String.Empty) ? DBNull.Value : (object)objRelacionesDL.ID;
                // If Nombre or ModificadoPor is null, calling Equals on it throws a
                // NullReferenceException inside the try. That exception surfaces as a
                // "Relaciones_DAL.Insert" exception.
                comandoSql.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objRelacionesDL.Nombre.Equals(String.Empty) ? DBNull.Value : (object)objRelacionesDL.Nombre;
                comandoSql.Parameters.Add("@Entidadobjetivo", SqlDbType.Int).Value = objRelacionesDL.ID_Entidad_Objetivo.Equals(String.Empty) ? DBNull.Value : (object)objRelacionesDL.ID_Entidad_Objetivo;
                comandoSql.Parameters.Add("@TipoRelacion", SqlDbType.Int).Value = objRelacionesDL.ID_Tipo_Relacion.Equals(String.Empty) ? DBNull.Value : (object)objRelacionesDL.ID_Tipo_Relacion;
                comandoSql.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = objRelacionesDL.ModificadoPor.Equals(String.Empty) ? DBNull.Value : (object)objRelacionesDL.ModificadoPor;

                // The scalar returned by base.ExecuteScalar is converted to int. Convert.ToInt32
                // turns a null result into 0.
                Object numFilasAfectadas = base.ExecuteScalar(comandoSql);
                return Convert.ToInt32(numFilasAfectadas);
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.Insert: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : InsertER

        /// <summary>
        /// Adds one ER row linking relation Relacion to entity Entidad, recording Usuario as
        /// ModificadoPor.
        /// </summary>
        public int InsertER(int Relacion, int Entidad, String Usuario)
        {
            String cadena = "";
            // The same pair can be inserted twice unless the table itself prevents it. Nothing
            // here checks for an existing link first.
            cadena += "Insert Into ER (Id_Relacion, Id_entidad, ModificadoPor ) Values (@IdRelacion, @IdEntidad, @ModificadoPor) ";

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                // Relacion and Entidad are ints, and an int never equals a string. The value
                // itself is therefore always sent: an id of 0 is sent as 0, not as NULL.
                comandoSql.Parameters.Add("@IdRelacion", SqlDbType.Int).Value = Relacion.Equals(String.Empty) ? DBNull.Value : (object)Relacion;
                comandoSql.Parameters.Add("@IdEntidad", SqlDbType.Int).Value = Entidad.Equals(String.Empty) ? DBNull.Value : (object)Entidad;
                comandoSql.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = Usuario.Equals(String.Empty) ? DBNull.Value : (object)Usuario;

                // Returns the affected-row count reported by base.ExecuteNoneQuery, normally 1 for
                // a single inserted link.
                int numFilasAfectadas = base.ExecuteNoneQuery(comandoSql);
                return numFilasAfectadas;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.InsertER: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : FiltrarRelaciones

        /// <summary>
        /// Lists relations filtered by type name and target-entity name, matched by exact text
        /// equality rather than by ids.
        /// </summary>
        public DataTable FiltrarRelaciones(String TipoR, String EntidadR)
        {
            try
            {
                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                DataTable objDT;

                // An empty filter is passed as NULL and then matches any value.
                // The match is on the type name and the entity name, not on their ids.
                if (TipoR != null && EntidadR != null)
                {
                    // Each (@X IS NULL OR column = @X) clause turns its filter off when the
                    // parameter is NULL. With TipoR "A" and EntidadR "", every relation of type A
                    // is returned whatever its target.
                    String cadena = @"SELECT r.ID, r.NOMBRE, tr.Tipo_Relacion , r.ID_ENTIDAD_OBJETIVO, e.ENTIDAD as ENTIDAD_OBJETIVO
                                FROM Relaciones r
                                INNER JOIN entidades e ON e.id_entidad = r.id_entidad_objetivo
                                INNER JOIN tipos_relacion tr ON tr.id = r.id_tipo_relacion 
                                where (@TipoR IS NULL OR tr.Tipo_Relacion= @TipoR) and (@EntidadR IS NULL OR e.ENTIDAD= @EntidadR)
                                order by r.ID ";
                    comandoSql.CommandText = cadena;
                    // Parameters are sent as VarChar without an explicit size, and the equality
                    // compares whole strings with no wildcard matching.
                    comandoSql.Parameters.Add("@TipoR", SqlDbType.VarChar).Value = TipoR.Equals(String.Empty) ? DBNull.Value : (object)TipoR;
                    comandoSql.Parameters.Add("@EntidadR", SqlDbType.VarChar).Value = EntidadR.Equals(String.Empty) ? DBNull.Value : (object)EntidadR;
                }

                // The query is run through the base helper with the command built above, and its
                // DataTable is returned as is.
                objDT = base.GetDataTable(comandoSql);
                return objDT;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.FiltrarRelaciones: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : TieneReglas

        /// <summary>
        /// Counts the rules attached to a relation. It returns the count itself, not a boolean, so
        /// 0 means the relation has no rules.
        /// </summary>
        public int TieneReglas(int idRelacion)
        {
            try
            {
                int objDT = 0;
                // COUNT(*) always yields exactly one row, so the scalar is never empty for an
                // existing table.
                String cadena = @"SELECT count(*) From Reglas where ID_Relacion = @idRelacion";

                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                comandoSql.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion.Equals(String.Empty) ? DBNull.Value : (object)idRelacion;
                // idRelacion is an int, so the String.Empty comparison is false and the id itself
                // is always sent.
                objDT = Convert.ToInt32(base.ExecuteScalar(comandoSql));

                return objDT;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.TieneReglas: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : Delete

        /// <summary>
        /// Deletes only the Relaciones row for the object's ID. Its ER links and rules are not
        /// touched by this statement; DeleteER and the rule methods handle those separately.
        /// </summary>
        public int Delete(RelacionDL objRelacionesDL)
        {
            String cadena = "";
            // The condition is on the primary id, so at most the matching row is removed, and an
            // unknown id affects 0 rows.
            cadena += "Delete From Relaciones where ID = @relacion";

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                comandoSql.Parameters.Add("@relacion", SqlDbType.VarChar).Value = objRelacionesDL.ID.Equals(String.Empty) ? DBNull.Value : (object)objRelacionesDL.ID;

                int numFilasAfectadas = base.ExecuteNoneQuery(comandoSql);
                return numFilasAfectadas;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.Delete: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : DeleteER

        /// <summary>
        /// Removes every ER link of the relation, whatever entity it points to, and returns the
        /// affected count.
        /// </summary>
        public int DeleteER(RelacionDL objRelacionesDL)
        {
            String cadena = "";
            // Unlike DeleteEREntidad, there is no entity condition here, so all links of the
            // relation are removed at once.
            cadena += "Delete From ER where ID_Relacion = @relacion";

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                comandoSql.Parameters.Add("@relacion", SqlDbType.VarChar).Value = objRelacionesDL.ID.Equals(String.Empty) ? DBNull.Value : (object)objRelacionesDL.ID;

                int numFilasAfectadas = base.ExecuteNoneQuery(comandoSql);
                return numFilasAfectadas;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.DeleteER: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : DeleteEREntidad

        /// <summary>
        /// Removes the single ER link between one relation and one entity. If that pair does not
        /// exist, 0 rows are affected.
        /// </summary>
        public int DeleteEREntidad(int Relacion, int Entidad)
        {
            String cadena = "";
            // Both conditions must match, so links of the same relation to other entities are
            // kept.
            cadena += "Delete From ER where ID_Relacion = @IdRelacion AND ID_Entidad = @IdEntidad";

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                comandoSql.Parameters.Add("@IdRelacion", SqlDbType.Int).Value = Relacion.Equals(String.Empty) ? DBNull.Value : (object)Relacion;
                comandoSql.Parameters.Add("@IdEntidad", SqlDbType.Int).Value = Entidad.Equals(String.Empty) ? DBNull.Value : (object)Entidad;

                int numFilasAfectadas = base.ExecuteNoneQuery(comandoSql);
                return numFilasAfectadas;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.DeleteEREntidad: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : DeleteReglasCondiciones

        /// <summary>
        /// Deletes the conditions that refer to Entidad inside any rule belonging to relation
        /// Relacion.
        /// </summary>
        public int DeleteReglasCondiciones(int Relacion, int Entidad)
        {
            int numFilasAfectadas = 0;
            String cadena = "";
            // The subquery collects every rule id of the relation. Only conditions of those rules
            // that also reference Entidad are removed. For example, with rules 10 and 11 under
            // relation 4, conditions on entity 7 go from both rules.
            cadena += "Delete from reglas_condiciones where ID_Regla IN ( Select ID From Reglas Where ID_Relacion = @IdRelacion) AND ID_Entidad = @IdEntidad";

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                comandoSql.Parameters.Add("@IdRelacion", SqlDbType.Int).Value = Relacion.Equals(String.Empty) ? DBNull.Value : (object)Relacion;
                comandoSql.Parameters.Add("@IdEntidad", SqlDbType.Int).Value = Entidad.Equals(String.Empty) ? DBNull.Value : (object)Entidad;

                // The statement is run through ExecuteScalar, and its result is converted with
                // Convert.ToInt32, which maps a null result to 0.
                numFilasAfectadas = Convert.ToInt32(base.ExecuteScalar(comandoSql));
                return numFilasAfectadas;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.DeleteReglasCondiciones: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : UpdateReglasActivo

        /// <summary>
        /// Marks every rule of the relation inactive (Activo = 0) and stamps the user in
        /// ModificadoPor.
        /// </summary>
        public int UpdateReglasActivo(int Relacion, int Entidad, String Usuario)
        {
            String cadena = "";
            // The WHERE clause filters on the relation only, so all of its rules are deactivated
            // regardless of the Entidad argument.
            cadena += "Update Reglas SET Activo = 0, ModificadoPor = @ModificadoPor WHERE ID_Relacion = @IdRelacion";
            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                comandoSql.Parameters.Add("@IdRelacion", SqlDbType.Int).Value = Relacion.Equals(String.Empty) ? DBNull.Value : (object)Relacion;
                comandoSql.Parameters.Add("@IdEntidad", SqlDbType.Int).Value = Entidad.Equals(String.Empty) ? DBNull.Value : (object)Entidad;
                comandoSql.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = Usuario.Equals(String.Empty) ? DBNull.Value : (object)Usuario;

                int numFilasAfectadas = base.ExecuteNoneQuery(comandoSql);
                return numFilasAfectadas;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.UpdateReglasActivo: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : UpdateRelaciones

        /// <summary>
        /// Updates only the ModificadoPor column of one relation, leaving its name, target and type
        /// unchanged.
        /// </summary>
        public int UpdateRelaciones(int Relacion, String Usuario)
        {
            String cadena = "";
            // An unknown relation id matches no row, so nothing is updated and no error is raised.
            cadena += "Update Relaciones SET ModificadoPor = @ModificadoPor WHERE ID = @IdRelacion";

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                comandoSql.Parameters.Add("@IdRelacion", SqlDbType.Int).Value = Relacion.Equals(String.Empty) ? DBNull.Value : (object)Relacion;
                comandoSql.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = Usuario.Equals(String.Empty) ? DBNull.Value : (object)Usuario;

                int numFilasAfectadas = base.ExecuteNoneQuery(comandoSql);
                return numFilasAfectadas;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.UpdateRelaciones: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : UpdateNombreRelacion

        /// <summary>
        /// Renames one relation and returns the affected-row count: 1 when the id exists, 0
        /// otherwise.
        /// </summary>
        public int UpdateNombreRelacion(int Relacion, String NombreRelacion)
        {
            String cadena = "";
            // Only the Nombre column changes; the relation's target, type and ModificadoPor stay
            // as they were.
            cadena += "Update Relaciones SET Nombre = @NombreRelacion WHERE ID = @IdRelacion";

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.CommandType = CommandType.Text;
            comandoSql.CommandText = cadena;

            try
            {
                comandoSql.Parameters.Add("@IdRelacion", SqlDbType.Int).Value = Relacion.Equals(String.Empty) ? DBNull.Value : (object)Relacion;
                // An empty name is written as NULL, not as an empty string. A null name throws
                // inside the try, and the exception is rethrown with the method label.
                comandoSql.Parameters.Add("@NombreRelacion", SqlDbType.VarChar).Value = NombreRelacion.Equals(String.Empty) ? DBNull.Value : (object)NombreRelacion;

                int numFilasAfectadas = base.ExecuteNoneQuery(comandoSql);
                return numFilasAfectadas;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.UpdateNombreRelacion: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : CompruebaExisteRelaciones

        /// <summary>
        /// Returns the ids of other relations that share the given target and type, so callers can
        /// detect a duplicate before saving. An empty table means there is none.
        /// </summary>
        public DataTable CompruebaExisteRelaciones(int EntidadObjetivo, int TipoRelacion, int idRelacion)
        {
            try
            {
                String cadena = "";
                // idRelacion excludes the relation being edited from the check. Example: with
                // target 7, type 2 and id 15, a row with id 20 and the same target and type is
                // returned, while row 15 itself is not. Passing an id that is not in the table
                // checks all rows.
                cadena += "SELECT ID FROM Relaciones WHERE ID_Entidad_Objetivo = @entidadObjetivo AND ID_Tipo_Relacion = @tipoRelacion AND ID <> " + idRelacion;

                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                comandoSql.Parameters.Add("@entidadObjetivo", SqlDbType.Int).Value = EntidadObjetivo;
                comandoSql.Parameters.Add("@tipoRelacion", SqlDbType.Int).Value = TipoRelacion;

                DataTable objDT = base.GetDataTable(comandoSql);
                return objDT;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.CompruebaExisteRelaciones: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : CompruebaExisteER

        /// <summary>
        /// Returns the ER links, as relation id and entity id pairs, of one relation. An empty
        /// table means it has no linked entities.
        /// </summary>
        public DataTable CompruebaExisteER(int idRelacion)
        {
            try
            {
                String cadena = "";
                // Only the two key columns are selected, which is enough to test for existence or
                // to list the linked entities.
                cadena += "SELECT ID_Relacion, ID_Entidad FROM ER WHERE ID_Relacion = @idRelacion";

                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                comandoSql.Parameters.Add("@idRelacion", SqlDbType.Int).Value = idRelacion;

                DataTable objDT = base.GetDataTable(comandoSql);
                return objDT;
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.CompruebaExisteER: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : SelectRelacionesNecesidad

        /// <summary>
        /// Lists the relations of type 5 with the name of their target taken from Necesidades,
        /// ordered by relation id.
        /// </summary>
        public DataTable SelectRelacionesNecesidad()
        {
            try
            {
                // String.Format inserts the constant 5 into the WHERE clause. tr.ID is returned
                // under the column name Tipo_Relacion, so that column holds the numeric type id,
                // not its name.
                string cadena = String.Format(@"SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, n.Nombre as ENTIDAD_OBJETIVO, tr.ID AS Tipo_Relacion
                                FROM Relaciones r
                                INNER JOIN Necesidades n ON n.ID_Necesidad = r.ID_Entidad_Objetivo
								INNER JOIN Tipos_Relacion tr ON tr.ID = r.ID_Tipo_Relacion
                                WHERE r.ID_Tipo_Relacion = {0}
                                ORDER BY r.ID", 5);

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesEntidad: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : SelectRelacionesMaterial

        /// <summary>
        /// Lists the relations of type 6, with the target name also taken from Necesidades, using
        /// the same column layout as SelectRelacionesNecesidad.
        /// </summary>
        public DataTable SelectRelacionesMaterial()
        {
            try
            {
                // Only the constant 6 differs from the type-5 query. The output columns, including
                // the numeric Tipo_Relacion, are identical, so the same consumer code can read
                // both tables.
                string cadena = String.Format(@"SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, n.Nombre as ENTIDAD_OBJETIVO, tr.ID AS Tipo_Relacion
                                FROM Relaciones r
                                INNER JOIN Necesidades n ON n.ID_Necesidad = r.ID_Entidad_Objetivo
								INNER JOIN Tipos_Relacion tr ON tr.ID = r.ID_Tipo_Relacion
                                WHERE r.ID_Tipo_Relacion = {0}
                                ORDER BY r.ID", 6);

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesMaterial: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : SelectRelacionesCaracteristica

        /// <summary>
        /// Lists the relations of type 7 whose target id exists in Materiales, with the material
        /// name in a column named OBJETIVO.
        /// </summary>
        public DataTable SelectRelacionesCaracteristica()
        {
            try
            {
                // This family of queries names the target column OBJETIVO rather than
                // ENTIDAD_OBJETIVO and returns no type column at all. Readers must use that column
                // name.
                string cadena = String.Format(@"SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, m.Nombre as OBJETIVO
                                FROM Relaciones r
                                INNER JOIN Materiales m ON m.ID_Material = r.ID_Entidad_Objetivo
                                WHERE r.ID_Tipo_Relacion = {0}
                                ORDER BY r.ID", 7);

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesCaracteristica: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : SelectRelacionesPrecio

        /// <summary>
        /// Lists the relations of type 8, joined with Materiales, in the same four-column layout as
        /// SelectRelacionesCaracteristica.
        /// </summary>
        public DataTable SelectRelacionesPrecio()
        {
            try
            {
                string cadena = String.Format(@"SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, m.Nombre as OBJETIVO
                                FROM Relaciones r
                                INNER JOIN Materiales m ON m.ID_Material = r.ID_Entidad_Objetivo
                                WHERE r.ID_Tipo_Relacion = {0}
                                ORDER BY r.ID", 8);

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesPrecio: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : SelectRelacionesTexto

        /// <summary>
        /// Lists the relations of type 9 whose target id exists in Textos, with NombreTexto
        /// returned as OBJETIVO.
        /// </summary>
        public DataTable SelectRelacionesTexto()
        {
            try
            {
                // The INNER JOIN on Textos drops type-9 relations whose target text no longer
                // exists.
                string cadena = String.Format(@"SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, t.NombreTexto as OBJETIVO
                                FROM Relaciones r
                                INNER JOIN Textos t ON t.ID_Texto = r.ID_Entidad_Objetivo
                                WHERE r.ID_Tipo_Relacion = {0}
                                ORDER BY r.ID", 9);

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesTexto: " + e.Message, new Exception());
            }
        }

        #endregion

        #region : SelectRelacionesPlanos

        /// <summary>
        /// Lists the relations of type 10, joined with Materiales, in the same layout as the type 7
        /// and type 8 queries.
        /// </summary>
        public DataTable SelectRelacionesPlanos()
        {
            try
            {
                string cadena = String.Format(@"SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, m.Nombre as OBJETIVO
                                FROM Relaciones r
                                INNER JOIN Materiales m ON m.ID_Material = r.ID_Entidad_Objetivo
                                WHERE r.ID_Tipo_Relacion = {0}
                                ORDER BY r.ID ", 10);

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesPlanos: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : SelectRelacionesEsquemas

        /// <summary>
        /// Lists the relations of type 11, joined with Materiales. Only the type constant differs
        /// from SelectRelacionesPlanos.
        /// </summary>
        public DataTable SelectRelacionesEsquemas()
        {
            try
            {
                string cadena = String.Format(@"SELECT r.ID, r.NOMBRE, r.ID_ENTIDAD_OBJETIVO, m.Nombre as OBJETIVO
                                FROM Relaciones r
                                INNER JOIN Materiales m ON m.ID_Material = r.ID_Entidad_Objetivo
                                WHERE r.ID_Tipo_Relacion = {0}
                                ORDER BY r.ID ", 11);

                DataTable objDT = base.GetDataTable(cadena);

                return objDT;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.SelectRelacionesEsquemas: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : ContarRelaciones

        /// <summary>
        /// Reports whether a relation exists for the given target and type, as a boolean.
        /// </summary>
        public bool ContarRelaciones(int idEntidadObjetivo, int tipoRelacion)
        {
            try
            {
                // The @idRelacion parameter receives the type id, not a relation id. SELECT * is
                // used, so the scalar read below is the first column of the first matching row
                // rather than a count.
                string cadena = @"SELECT * FROM Relaciones WHERE ID_Tipo_Relacion = @idRelacion AND ID_Entidad_Objetivo= @idEntidadObjetivo";

                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                comandoSql.Parameters.Add("@idRelacion", SqlDbType.Int).Value = tipoRelacion;
                comandoSql.Parameters.Add("@idEntidadObjetivo", SqlDbType.Int).Value = idEntidadObjetivo;

                // Convert.ToInt32 maps a null scalar to 0, so finding no row yields false. Any
                // matching row yields true as long as its first column is greater than 0.
                int rows = Convert.ToInt32(base.ExecuteScalar(comandoSql));

                return rows > 0;

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.ContarRelaciones: " + e.Message, new Exception());
            }
        }
        #endregion

        #region : ObtenerTipoRelacion

        /// <summary>
        /// Returns the type id of one relation as text, for example "5".
        /// </summary>
        public string ObtenerTipoRelacion(int id_relacion)
        {
            string tipoRelacion = string.Empty;

            // id_relacion is an int formatted into the SQL, so only digits and an optional minus
            // sign reach the query text.
            string cadena = String.Format(@"SELECT ID_Tipo_Relacion FROM Relaciones WHERE ID = {0}", id_relacion);

            try
            {
                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;

                // ToString is called directly on the scalar. If no row is found and the scalar is
                // null, the resulting exception is rethrown with the method label.
                tipoRelacion = base.ExecuteScalar(comandoSql).ToString();

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.ObtenerTipoRelacion: " + e.Message, new Exception());
            }

            return tipoRelacion;
        }
        #endregion

        #region : ObtenerObjetivo

        /// <summary>
        /// Returns the target id of one relation as text. The caller decides, from the relation's
        /// type, which table that id belongs to.
        /// </summary>
        public string ObtenerObjetivo(int id_relacion)
        {
            string objetivo = string.Empty;

            string cadena = String.Format(@"SELECT ID_Entidad_Objetivo FROM Relaciones WHERE ID = {0}", id_relacion);

            try
            {
                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;

                // Like ObtenerTipoRelacion, this relies on the scalar being non-null before
                // calling ToString.
                objetivo = base.ExecuteScalar(comandoSql).ToString();

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.ObtenerObjetivo: " + e.Message, new Exception());
            }

            return objetivo;
        }
        #endregion

        #region : ObtenerReglas

        /// <summary>
        /// Takes a comma-separated list of relation ids and returns the ids of all rules belonging
        /// to any of them, as strings.
        /// </summary>
        public List<string> ObtenerReglas(string relaciones)
        {
            List<string> reglas = new List<string>();

            // {0} is later replaced by a list of parameter names, never by the raw input text.
            string cadena = @"SELECT ID FROM Reglas WHERE ID_Relacion IN ({0})";

            try
            {
                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;

                // Cada identificador de la lista se pasa como parámetro.
                string[] ids = relaciones.Split(',');
                List<string> nombresParametros = new List<string>();
                // Example: "3, 8,12" splits into "3", " 8" and "12", which are trimmed and bound
                // as @idRelacion0 = 3, @idRelacion1 = 8 and @idRelacion2 = 12. An empty element,
                // such as in "" or "3,,8", makes Convert.ToInt32 throw a FormatException, which is
                // rethrown with the method label.
                for (int indice = 0; indice < ids.Length; indice++)
                {
                    string nombreParametro = "@idRelacion" + indice.ToString();
                    comandoSql.Parameters.Add(nombreParametro, SqlDbType.Int).Value = Convert.ToInt32(ids[indice].Trim());
                    nombresParametros.Add(nombreParametro);
                }
                // The finished text reads "... IN (@idRelacion0, @idRelacion1, @idRelacion2)",
                // with one placeholder for each parsed id.
                comandoSql.CommandText = String.Format(cadena, String.Join(", ", nombresParametros));

                DataTable obj_DT = base.GetDataTable(comandoSql);

                // When no rule matches, the loop is skipped and an empty list is returned. Rows
                // are added in the order the database returns them, which is not fixed because the
                // query has no ORDER BY.
                if (obj_DT != null && obj_DT.Rows.Count > 0)
                {
                    for (int indice = 0; indice < obj_DT.Rows.Count; indice++)
                    {
                        reglas.Add(obj_DT.Rows[indice][0].ToString());
                    }
                }

            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.ObtenerReglas: " + e.Message, new Exception());
            }

            // The return comes after the try block, so it is reached only when the query and
            // mapping succeed.
            return reglas;
        }
        #endregion

        #region : CopiarmMaterial

        /// <summary>
        /// Runs the stored procedure spCopiarRelacion to copy relation id_relacion under a new
        /// name, and returns the id of the new relation that the procedure reports.
        /// </summary>
        public int CopiarMaterial(int id_relacion, string nombreRelacionNuevo)
        {
            int IDRelacionNuevo = 0;

            // The connection is opened before the try. A failure to open therefore propagates
            // unwrapped, without the method label.
            base.OpenSqlConnection();

            SqlCommand comandoSql = new SqlCommand();
            comandoSql.Connection = base.SqlConn;
            comandoSql.CommandType = CommandType.StoredProcedure;
            comandoSql.CommandText = "spCopiarRelacion";
            comandoSql.Parameters.Add("@id_relacion", System.Data.SqlDbType.Int).Value = id_relacion;
            // @id_relacionNew is an output parameter, and its value can only be read after
            // ExecuteNonQuery has completed.
            comandoSql.Parameters.Add("@id_relacionNew", SqlDbType.Int).Direction = System.Data.ParameterDirection.Output;
            comandoSql.Parameters.Add("@nombreRelacionNew", System.Data.SqlDbType.VarChar).Value = nombreRelacionNuevo;

            try
            {
                comandoSql.ExecuteNonQuery();
                // If the procedure leaves the output as DBNull, Convert.ToInt32 throws
                // InvalidCastException, which is rethrown with the method label.
                IDRelacionNuevo = Convert.ToInt32(comandoSql.Parameters["@id_relacionNew"].Value);
            }
            catch (Exception e)
            {
                throw new Exception("Relaciones_DAL.CopiarMaterial: " + e.Message, new Exception());
            }

            // IDRelacionNuevo starts at 0 but is returned only after a successful read of the
            // output parameter.
            return IDRelacionNuevo;
        }

        #endregion

        #region : TamanioCampo

        /// <summary>
        /// Looks up the declared maximum character length of one column through
        /// INFORMATION_SCHEMA.COLUMNS, for example to limit input to the column's size.
        /// </summary>
        public int TamanioCampo(string table, string column)
        {
            int tamanioCampo = 0;
            // Examples: a varchar(50) column yields 50, and a varchar(max) column yields -1. For
            // non-character columns CHARACTER_MAXIMUM_LENGTH is NULL, and converting it throws,
            // which is rethrown with the label.
            string cadena = @"Select  CHARACTER_MAXIMUM_LENGTH from information_schema.columns WHERE TABLE_NAME=@tabla AND COLUMN_NAME=@columna";

            try
            {
                SqlCommand comandoSql = new SqlCommand();
                comandoSql.CommandType = CommandType.Text;
                comandoSql.CommandText = cadena;
                // A null table or column name is sent as an empty string. That matches no column,
                // so the method returns 0.
                comandoSql.Parameters.Add("@tabla", SqlDbType.VarChar).Value = table == null ? (object)String.Empty : table;
                comandoSql.Parameters.Add("@columna", SqlDbType.VarChar).Value = column == null ? (object)String.Empty : column;
                DataTable objDT = base.GetDataTable(comandoSql);

                DataRow objDR = null;

                // The match is on table and column name only, without a schema. If several schemas
                // hold a table of that name, only the first returned row is used.
                if (objDT != null && objDT.Rows.Count > 0)
                {
                    objDR = objDT.Rows[0];
                    // Only the first column of the first row is read. When no row is found,
                    // tamanioCampo stays 0, so 0 means the column was not found.
                    tamanioCampo = Convert.ToInt32(objDT.Rows[0][0]);
                }

                return tamanioCampo;

            }
            catch (Exception e)
            {
                throw new Exception("Pribevia_RelacionesDAL.ObtenerTipoRelacion: " + e.Message, new Exception());
            }
        }
        #endregion
    }
}
