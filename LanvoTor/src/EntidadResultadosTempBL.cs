/*
 * Turns a relation's rule definitions into SQL text and uses it to fill the entidadResultadosTemp
 * table, return result DataTables or write CSV files. The ObtenerQuery* builders read the
 * relation, its rules, active conditions and result values. Each emits one SELECT that cross joins
 * a target alias with one alias per condition entity and ORs one clause per rule. Update methods
 * delete a relation's or entity's temp rows and insert new results, either as a DataTable through
 * the DAL or as one delete-plus-insert batch. CSV methods stream each query through the DAL, then
 * write a header at the file start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using GalleRel;
using NorveVia;
using System.IO;

namespace LanvoTor
{
    public class EntidadResultadosTempBL
    {

        /// <summary>
        /// Data access object for the temporary results table and for CSV output. Every delete,
        /// insert, raw SQL batch and CSV write in this class goes through it. It is created in the
        /// constructor, so it exists before setUsuarioLogin or any other method can reach it.
        /// </summary>
        private EntidadResultadosTempDAL objEntidadResultadosTempDAL;

        /// <summary>
        /// Helper objects created once per instance and reused by every method. entidadesBL
        /// supplies the entity rows with name and type, and relacionesBL the relations. reglasBL
        /// supplies rules, conditions and result values, and also runs built SQL. necesidadesBL and
        /// materialesBL supply the lookup tables read by the need and material builders.
        /// </summary>
        private EntidadesBL entidadesBL = new EntidadesBL();
        private ReglasBL reglasBL = new ReglasBL();
        private RelacionesBL relacionesBL = new RelacionesBL();
        private NecesidadesBL necesidadesBL = new NecesidadesBL();
        private MaterialesBL materialesBL = new MaterialesBL();
        /// <summary>
        /// Holds the relation being turned into SQL. Each builder sets its ID, then replaces the
        /// whole object with what relacionesBL.Select returns, and afterwards reads
        /// ID_Entidad_Objetivo and ID_Tipo_Relacion from it. After any builder call the field holds
        /// the last relation loaded.
        /// </summary>
        private RelacionDL relacionDL = new RelacionDL();

        /// <summary>
        /// Record kept for each alias a builder adds to the FROM clause. The builders append to
        /// colEntidadesIn and colIDEntidadList together, so the index found for an id in the first
        /// list is also the index of its record in the second. nameTable then recovers the alias
        /// when the same id appears again. Being a struct, each Add stores a copy of rowRegla as it
        /// is at that moment.
        /// </summary>
        private struct structRegla
        {
            public int id_relacion;
            public int id_entidad;
            public string entidad;
            public int id_familia;
            public string familia;
            public int id_gruponeces;
            public string gruponeces;
            /// <summary>
            /// Bracket-quoted alias with any ']' doubled, exactly as it appears in the SELECT and
            /// FROM text.
            /// </summary>
            public string nameTable;
        }

        /// <summary>
        /// Only the DAL is created here; the helper BL fields are built by their initializers,
        /// which run before this body.
        /// </summary>
        public EntidadResultadosTempBL()
        {
            objEntidadResultadosTempDAL = new EntidadResultadosTempDAL();
        }

        /// <summary>
        /// Copies the login name onto the DAL object; DAL calls made afterwards through this
        /// instance see the new value.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objEntidadResultadosTempDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// Eliminar la entidad de la tabla temporal
        /// </summary>
        /// <returns>Número de filas eliminadas</returns>
        public int EliminarEntidad(int id_entidad)
        {
            // Passes the DAL's row count through unchanged; updateAllEntidades reads any value
            // below zero as a failed delete and stops with 1.
            return objEntidadResultadosTempDAL.EliminarEntidad(id_entidad);
        }

        /// <summary>
        /// Eliminar la relacion de la tabla temporal
        /// </summary>
        /// <returns>Número de filas eliminadas</returns>
        public int EliminarRelacion(int id_relacion)
        {
            // updateRelacion inserts new rows only when this count is zero or more.
            return objEntidadResultadosTempDAL.EliminarRelacion(id_relacion);
        }

        /// <summary>
        /// Actualiza la tabla temporal con las filas del dataTable
        /// </summary>
        /// <param name="dt">Tabla con las filas a insertar en la tabla temporal</param>
        /// <returns>Número de filas insertadas</returns>
        public int Update(DataTable dt)
        {
            // Forwards the filled DataTable to the DAL. updateAllEntidades moves on to the next
            // entity only when this returns 0, and returns 2 otherwise.
            return objEntidadResultadosTempDAL.UpdateDatatable(dt);
        }

        public int Update(string sql)
        {
            // Sends a raw SQL batch to the DAL's string overload. updateRelacionByCommand uses it
            // to run its delete and its insert-select as one text, so no result rows pass through
            // this process.
            return objEntidadResultadosTempDAL.UpdateDatatable(sql);
        }

        /// <summary>
        /// Counts how many times val occurs in str, overlaps included; the ref parameter is only
        /// read, never reassigned. updateRelacionByCommand uses the count to know how many entity
        /// column pairs its INSERT must list.
        /// </summary>
        public int subStringOccurences(ref string str, String val)
        {
            int count = 0, start = 0;

            // IndexOf returns -1 once no match remains at or after start, which ends the loop;
            // otherwise start moves to the match's index. The search is case-sensitive, so 'Cross
            // Join' and 'cross join' count as different strings.
            while ((start = str.IndexOf(val, start)) >= 0)
            {
                count++;
                // Advancing by one instead of by val.Length counts overlapping matches: in 'aaaa',
                // 'aa' is found at 0, 1 and 2, giving 3. With an empty val every step matches at
                // start itself, until start passes the end of str and IndexOf throws
                // ArgumentOutOfRangeException.
                start++;
            }

            return count;
        }

        /// <summary>
        /// Actualiza los datos de la tabla temporal usando la ID de la relación como filtro sin realizar SELECT
        /// </summary>
        /// <param name="id_relacion">ID de la Relación</param>
        public void updateRelacionByCommand(int id_relacion)
        {
            /*Se creará la consulta y se lanzará directamente*/
            string sqlResultados = ObtenerQueryResultadosID(id_relacion);
            // The ID builder returns an empty string when no active condition of the relation's
            // rules names an entity. In that case nothing is deleted and the relation's temp rows
            // stay as they were.
            if (!string.IsNullOrEmpty(sqlResultados))
            {
                // Counts the entity aliases in the built query. The builder joins the target with
                // lowercase 'cross join' and each condition entity with 'Cross Join'. With target
                // T and entities A and B, the FROM text 'from Reglas r cross join valores [T]
                // Cross Join Valores [A] Cross Join Valores [B]' yields 2.
                int int_cross_joined = subStringOccurences(ref sqlResultados, "Cross Join");

                // The first five INSERT columns line up by position with the first five SELECT
                // columns of the ID builder. Those are the literal target entity id, the literal
                // relation id, the literal relation type, r.ID and the target alias's ID_Valor.
                string sqlResultadosInsert = "insert into entidadResultadosTemp (ID_EntidadObjetivo,ID_Relacion,ID_Tipo_Relacion,ID_Regla,ID_ValorResultado";
                // Adds one ID_EntidadN, ID_ValorN pair per alias, in the order the builder appends
                // each alias's ID_EntidadValor and ID_Valor to its SELECT. With a count of 2 the
                // list ends ',ID_Entidad1,ID_Valor1,ID_Entidad2,ID_Valor2)'.
                for (int x = 1; x <= int_cross_joined; x++)
                {
                    sqlResultadosInsert += ",ID_Entidad" + x.ToString() + ",ID_Valor" + x.ToString();
                }
                sqlResultadosInsert += ")";
                // The delete and the INSERT ... SELECT are joined with ';' into one text, so the
                // relation's old rows are removed just before the new ones are written by the same
                // command. For relation 12 the text starts 'Delete from entidadResultadosTemp
                // where id_relacion=12;insert into entidadResultadosTemp (...) Select ...'.
                sqlResultados = "Delete from entidadResultadosTemp where id_relacion=" + id_relacion.ToString()+";"+sqlResultadosInsert + " " + sqlResultados;
                Update(sqlResultados);
            }

        }


        /// <summary>
        /// Actualiza los datos de la tabla temporal usando la ID de la relación como filtro
        /// </summary>
        /// <param name="id_relacion">ID de la Relación</param>
        /// <returns></returns>
        public DataTable updateRelacion(int id_relacion)
        {
            // Unlike updateRelacionByCommand, the results travel through this process as a
            // DataTable. The SELECT runs first, then the old rows are deleted, then the table is
            // inserted through the DAL.
            DataTable dtResultados;
            dtResultados = new DataTable();
            string sqlResultados = ObtenerQueryResultadosID(id_relacion);
            // With no query the table stays empty and without columns, yet the delete below still
            // runs. The relation's temp rows are therefore removed and none are inserted.
            if (!string.IsNullOrEmpty(sqlResultados))
            {
                dtResultados = reglasBL.ObtenerDataTableResultados(sqlResultados);
            }
            // The delete's count only decides whether new rows may be inserted. The same table,
            // filled or empty, is returned on every path, including a negative count.
            if (EliminarRelacion(id_relacion) >= 0)
            {
                // An empty result skips the insert, so after the delete the relation has no temp
                // rows.
                if (dtResultados.Rows.Count > 0)
                {
                    Update(dtResultados);
                    return dtResultados;
                }
                else
                {
                    return dtResultados;
                }
            }
            return dtResultados;
        }

        /// <summary>
        /// Actualiza todas las filas de la tabla temporal usando todas las entidades que hay en la tabla Entidades
        /// Sin realizar SELECT, sólo el UPDATE a la tabla temporal con el UPDATE puesto en BD
        /// </summary>
        /// <returns>Siempre 0</returns>
        public int updateAllEntidadesByCommand()
        {
            // Walks every entity and each relation returned for it, rebuilding each relation's
            // rows in the database with its own delete-plus-insert batch. An exception from one
            // batch ends the walk there, and relations handled before it keep their new rows.
            int id_entidad = 0;
            int id_relacion = 0;
            foreach (DataRow row_entidad in entidadesBL.SelectAllDataTable().Rows)
            {
                // ID_Entidad is read from each entity row to ask relacionesBL for that entity's
                // relations. A relation returned for several entities is rebuilt once for each of
                // them.
                id_entidad = Convert.ToInt32(row_entidad["ID_Entidad"]);
                foreach (DataRow row_relacion in relacionesBL.SelectRelacionesEntidad(id_entidad).Rows)
                {
                    id_relacion = Convert.ToInt32(row_relacion["ID"]);
                    updateRelacionByCommand(id_relacion);
                }
            }

            return 0;
        }


        /// <summary>
        /// Actualiza todas las filas de la tabla temporal usando todas las entidades que hay en la tabla Entidades
        /// </summary>
        /// <returns>0=Borrar filas de la tabla temporal correctamente, 1=Borrado de filas fallido, 2=INSERT en la tabla temporal fallido</returns>
        public int updateAllEntidades()
        {
            // Works entity by entity: all result rows of the entity are computed first, then its
            // temp rows are deleted and the new rows inserted. Entities handled before a return of
            // 1 or 2 keep their new rows.
            int id_entidad = 0;
            foreach (DataRow row_entidad in entidadesBL.SelectAllDataTable().Rows)
            {
                id_entidad = Convert.ToInt32(row_entidad["ID_Entidad"]);
                // Computed before the delete, so an exception while building or running the
                // queries is thrown before this entity's old rows are touched.
                DataTable dtResultados = ObtenerResultadosEntidad(id_entidad);
                // A negative delete count ends the whole walk with 1.
                if (EliminarEntidad(id_entidad) >= 0)
                {
                    if (dtResultados.Rows.Count > 0)
                    {
                        // Only a return of exactly 0 lets the loop go on. Any other value ends the
                        // walk with 2 and leaves later entities untouched.
                        if (Update(dtResultados) == 0)
                        {
                            continue;
                        } else
                        {
                            return 2;
                        }
                    }
                    else
                    {
                        continue;
                    }
                } else
                {
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Obtiene un datatabla con los resultados de la relación indicada
        /// </summary>
        /// <param name="id_relacion">Relación</param>
        /// <param name="id_regla">Regla</param>
        public DataTable ObtenerDataTableResultados(int id_relacion, int id_regla)
        {
            // id_regla 0 asks the builder for every rule of the relation; any other value
            // restricts the query to that one rule. An empty query gives null rather than an empty
            // table.
            string sqlResultados = ObtenerQueryResultados(id_relacion, id_regla);
            if (!string.IsNullOrEmpty(sqlResultados))
            {
                return reglasBL.ObtenerDataTableResultados(sqlResultados);
            } else
            {
                return null;
            }
        }

        /// <summary>
        /// Obtiene un datatabla con los resultados de la relación indicada, con necesidades
        /// </summary>
        /// <param name="id_relacion">Relación</param>
        /// <param name="id_regla">Regla</param>
        public DataTable ObtenerDataTableResultadosNecesidad(int id_relacion, int id_regla)
        {
            // Same flow as ObtenerDataTableResultados, using the builder whose target is a row of
            // the needs table.
            string sqlResultados = ObtenerQueryResultadosNecesidad(id_relacion, id_regla);
            if (!string.IsNullOrEmpty(sqlResultados))
            {
                return reglasBL.ObtenerDataTableResultados(sqlResultados);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Obtiene un datatabla con los resultados de la relación indicada, con materiales y necesidades
        /// </summary>
        /// <param name="id_relacion">Relación</param>
        /// <param name="id_regla">Regla</param>
        public DataTable ObtenerDataTableResultadosMaterial(int id_relacion, int id_regla)
        {
             // Same flow with the material builder, whose query can also filter on families and
             // need groups; null when no SELECT text was produced.
             string sqlResultados = ObtenerQueryResultadosMaterial(id_relacion, id_regla);
             if (!string.IsNullOrEmpty(sqlResultados))
             {
                 return reglasBL.ObtenerDataTableResultados(sqlResultados);
             }
             else
             {
                 return null;
             }
            
           
        }


        /// <summary>
        /// Obtiene un datatable con los resultados la entidad indicada
        /// </summary>
        /// <param name="id_entidad">Entidad</param>
        /// <returns>Datatable</returns>
        public DataTable ObtenerResultadosEntidad(int id_entidad)
        {

            // Starts as a DataTable with no columns. The first Merge copies the schema of the
            // first result, and later results with other column names add those columns, left null
            // in earlier rows.
            DataTable dtResultadosReglas = new DataTable();
            string sqlResultados = string.Empty;
            int id_relacion = 0;
            DataTable dtRelaciones = relacionesBL.SelectRelacionesEntidad(id_entidad);
            foreach (DataRow dr in dtRelaciones.Rows)
            {

                id_relacion = Convert.ToInt32(dr["ID"]);
                // Uses the ID-only builder, so the merged rows have the shape updateAllEntidades
                // inserts into the temp table.
                sqlResultados = ObtenerQueryResultadosID(id_relacion);
                if (!string.IsNullOrEmpty(sqlResultados))
                {
                    // Relations whose query is empty are skipped and the rest are merged into one
                    // table. It has no primary key, so Merge appends each result's rows instead of
                    // matching them to existing ones.
                    dtResultadosReglas.Merge(reglasBL.ObtenerDataTableResultados(sqlResultados));
                }
            }

            return dtResultadosReglas;
        }


        /// <summary>
        /// Obtiene un datatable con los resultados la entidad indicada y en el tipo de relación indicada
        /// </summary>
        /// <param name="id_entidad">Entidad</param>
        /// <param name="id_tipo_relacion">Tipo de Relación</param>
        /// <returns>Datatable</returns>
        public DataTable ObtenerResultadosEntidadRelacion(int id_entidad, int id_tipo_relacion)
        {

            DataTable dtResultadosReglas = new DataTable();
            string sqlResultados = string.Empty;
            int id_relacion = 0;
            // Limits the relations to the given entity and relation type. The descriptive builder
            // is called with id_regla 0, so the merged rows hold descriptions rather than ids.
            DataTable dtRelaciones = relacionesBL.SelectRelacionesEntidad(id_entidad, id_tipo_relacion);
            foreach (DataRow dr in dtRelaciones.Rows)
            {
                id_relacion = Convert.ToInt32(dr["ID"]);
                sqlResultados = ObtenerQueryResultados(id_relacion, 0);
                if (!string.IsNullOrEmpty(sqlResultados))
                {
                    dtResultadosReglas.Merge(reglasBL.ObtenerDataTableResultados(sqlResultados));
                }
            }

            return dtResultadosReglas;
        }


        /// <summary>
        /// Guarda en un fichero CSV los valores que cumplen las reglas de la entidad indicada y en el tipo de relación indicada
        /// </summary>
        /// <param name="id_entidad">Entidad</param>
        /// <param name="id_tipo_relacion">Tipo de Relación</param>
        public void ObtenerResultadosEntidadRelacionGuardarCSV2(int id_entidad, int id_tipo_relacion, string fichero)
        {
            // A local ReglasBL is created here and hides the field of the same name, so every
            // reglasBL call in this method goes to this new instance.
            ReglasBL reglasBL = new ReglasBL();

            string sqlResultados = string.Empty;
            int id_relacion = 0;
            // firstLine is false for the first call to saveToCSV2 and true for every later one;
            // afterwards it tells whether anything was written at all. headerName is passed by
            // ref, and the list built up across the calls becomes the header line.
            bool firstLine = false;
            DataTable dtRelaciones = relacionesBL.SelectRelacionesEntidad(id_entidad, id_tipo_relacion);
            List<string> headerName = new List<string>();
            foreach (DataRow dr in dtRelaciones.Rows)
            {
                id_relacion = Convert.ToInt32(dr["ID"]);
                // Each rule of each relation yields its own query from
                // reglasBL.ObtenerValoresQueCumplenLaRegla. Rules whose query is empty are skipped
                // and do not flip firstLine.
                foreach(DataRow row_regla in reglasBL.SelectReglas(id_relacion).Rows)
                {
                    sqlResultados = reglasBL.ObtenerValoresQueCumplenLaRegla( Convert.ToInt32(row_regla["ID"]) );
                    if (!string.IsNullOrEmpty(sqlResultados))
                    {
                        objEntidadResultadosTempDAL.saveToCSV2(sqlResultados, fichero, firstLine, ref headerName);
                        firstLine = true;
                    }
                }

            }

            // Runs only when at least one query was handed to saveToCSV2. With none, the file is
            // never opened here.
            if (firstLine)
            {
                // Opens the existing file for reading and writing, with read-write sharing and a
                // 32-byte buffer; FileMode.Open throws if the file does not exist.
                FileStream fs = new FileStream(fichero, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 32, FileOptions.RandomAccess);
                StreamWriter outputFile = new StreamWriter(fs, Encoding.UTF8);
                // Writing from offset 0 replaces bytes in place rather than inserting them, so the
                // joined header overwrites the file's first characters. Closing the writer also
                // closes the FileStream.
                fs.Seek(0, SeekOrigin.Begin);
                // Header names are joined with ';', so Regla, Color and Edad become
                // 'Regla;Color;Edad'.
                outputFile.Write(String.Join(";", headerName.ToArray()));
                outputFile.Close();
            }


            
        }

        /// <summary>
        /// Guarda en un fichero CSV los resultados de la entidad indicada y en el tipo de relación indicada
        /// </summary>
        /// <param name="id_entidad">Entidad</param>
        /// <param name="id_tipo_relacion">Tipo de Relación</param>
        public void ObtenerResultadosEntidadRelacionGuardarCSV(int id_entidad, int id_tipo_relacion, string fichero)
        {

            // Unlike ObtenerResultadosEntidadRelacionGuardarCSV2, each relation yields one query
            // built from all its rules by ObtenerQueryResultados, instead of one query per rule
            // from reglasBL.
            string sqlResultados = string.Empty;
            int id_relacion = 0;
            bool firstLine = false;
            DataTable dtRelaciones = relacionesBL.SelectRelacionesEntidad(id_entidad, id_tipo_relacion);
            List<string> headerName = new List<string>();
            foreach (DataRow dr in dtRelaciones.Rows)
            {
                id_relacion = Convert.ToInt32(dr["ID"]);
                sqlResultados = ObtenerQueryResultados(id_relacion, 0);
                if (!string.IsNullOrEmpty(sqlResultados))
                {
                    // The first query with text is written with firstLine false and every later
                    // one with true; each call receives the same headerName list.
                    objEntidadResultadosTempDAL.saveToCSV2(sqlResultados, fichero, firstLine, ref headerName);
                    firstLine = true;
                }
            }

            // Same header step as in ObtenerResultadosEntidadRelacionGuardarCSV2: it runs only
            // when something was written and overwrites the start of the file with the ';'-joined
            // headerName.
            if (firstLine)
            {
                FileStream fs = new FileStream(fichero, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 32, FileOptions.RandomAccess);
                StreamWriter outputFile = new StreamWriter(fs, Encoding.UTF8);
                fs.Seek(0, SeekOrigin.Begin);
                outputFile.Write(String.Join(";", headerName.ToArray()));
                outputFile.Close();
            }



        }

        /// <summary>
        /// Guarda en un fichero CSV los resultados del tipo de relación indicado
        /// </summary>
        /// <param name="id_tipo_relacion">Tipo de Relación</param>
        public void ObtenerResultadosEntidadRelacionGuardarCSV(int id_tipo_relacion, string fichero)
        {

            string sqlResultados = string.Empty;
            int id_relacion = 0;
            bool firstLine = false;
            // Same as the overload above, except that the relations come from the one-argument
            // SelectRelacionesEntidad called with the type id.
            DataTable dtRelaciones = relacionesBL.SelectRelacionesEntidad(id_tipo_relacion);
            List<string> headerName = new List<string>();
            foreach (DataRow dr in dtRelaciones.Rows)
            {
                id_relacion = Convert.ToInt32(dr["ID"]);
                sqlResultados = ObtenerQueryResultados(id_relacion, 0);
                if (!string.IsNullOrEmpty(sqlResultados))
                {
                    objEntidadResultadosTempDAL.saveToCSV2(sqlResultados, fichero, firstLine, ref headerName);
                    firstLine = true;
                }
            }

            if (firstLine)
            {
                // Header written over the start of the file, as in the overloads above.
                FileStream fs = new FileStream(fichero, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 32, FileOptions.RandomAccess);
                StreamWriter outputFile = new StreamWriter(fs, Encoding.UTF8);
                fs.Seek(0, SeekOrigin.Begin);
                outputFile.Write(String.Join(";", headerName.ToArray()));
                outputFile.Close();
            }



        }

        /// <summary>
        /// Davuelve la consulta, a partir de una relación y una regla
        /// </summary>
        /// <param name="id_relacion"></param>
        /// <param name="id_regla"></param>
        /// <returns></returns>
        public string ObtenerQueryResultados(int id_relacion, int id_regla)
        {
            // Builds a SELECT of descriptions for one relation: rule and relation ids, the target
            // value's Descripcion and the Descripcion of each condition entity. The FROM cross
            // joins Reglas with one Valores alias for the target and one per entity used in any
            // condition, and the WHERE ORs one clause per rule. The result is an empty string when
            // no active condition of the chosen rules names an entity.
            int intIdEntidad = 0;
            // Entity id, alias and numeric flag of the previous condition. A change of entity
            // between consecutive conditions triggers the flush that turns the gathered lists into
            // a clause for that previous entity.
            int intIdEntidadAnt = 0;
            int intIdEntidadObjetivo = 0;
            string strEntidadObjetivo = string.Empty;
            bool blnTipoNumerico = false;
            bool blnTipoNumericoAnt = false;
            string strSelect = string.Empty;
            string strFrom = string.Empty;
            string strSelectCampos = string.Empty;
            string strValor = string.Empty;
            string strTableName = string.Empty;
            string strTableNameAnt = string.Empty;
            double dblValor = 0;
            string strWhere = string.Empty;
            string strWhereReglas = string.Empty;
            string strWhereFinal = string.Empty;
            string strValoresResultado = string.Empty;
            // Per-entity accumulators, cleared at each rule and at each change of entity:
            // colIDValores gathers '=' values, colIDValoresNO gathers '<>' values, and colComparar
            // holds ready-made range comparisons.
            List<string> colIDValores = new List<string>();
            List<string> colIDValoresNO = new List<string>();
            List<string> colComparar = new List<string>();

            // Loads the relation by id; the returned object replaces the field and supplies the
            // target entity id.
            relacionDL.ID = id_relacion;
            relacionDL = relacionesBL.Select(relacionDL);
            DataTable dtEntidades = entidadesBL.SelectAllDataTable();
            // All rules and all conditions of the relation are fetched once, then filtered in
            // memory with DataTable.Select for each rule.
            DataTable dtReglas = reglasBL.SelectReglas(id_relacion);
            DataTable dtCondiciones = reglasBL.SelectReglasCondiciones(id_relacion);
            DataRow[] drEntidadObjetivo, drReglas, drCondiciones, drResultadosReglas;

            // Aliases already in the FROM clause, keyed by entity id as text. The list spans the
            // whole query rather than one rule, so an entity used in several rules is joined once
            // and shares one alias.
            List<string> colEntidadesIn = new List<string>();
            List<structRegla> colIDEntidadList = new List<structRegla>();

            // If the target id is not in the entity table the selection is empty and the [0] below
            // throws IndexOutOfRangeException.
            drEntidadObjetivo = dtEntidades.Select("ID_Entidad = " + relacionDL.ID_Entidad_Objetivo);
            intIdEntidadObjetivo = relacionDL.ID_Entidad_Objetivo;
            // The entity name becomes a bracket-quoted SQL alias, and each ']' is doubled, so a
            // name such as 'A]B' becomes '[A]]B]'.
            strEntidadObjetivo = "["+drEntidadObjetivo[0]["Entidad"].ToString().Replace("]", "]]")+"]";
            strSelect = string.Empty;
            strFrom = " from Reglas r";
            // Reglas r supplies r.ID and r.ID_Relacion. The target entity's values come from
            // Valores under the target alias and are narrowed by the ID_EntidadValor test added to
            // each rule clause.
            strFrom = strFrom+" cross join valores " + strEntidadObjetivo;

            // id_regla 0 selects every rule. Any other value keeps only the rule with that ID, and
            // an ID matching no rule leaves no rules, which makes the result an empty string.
            if (id_regla == 0)
            {
                drReglas = dtReglas.Select();
            }
            else
            {
                drReglas = dtReglas.Select("ID=" + id_regla.ToString());
            }
            foreach (DataRow drRegla in drReglas)
            {
                // A fresh structRegla per rule; its fields are set for each new alias before a
                // copy is added to colIDEntidadList.
                structRegla rowRegla = new structRegla();
                colIDValores.Clear();
                colIDValoresNO.Clear();
                colComparar.Clear();
                strWhere = string.Empty;
                strValoresResultado = string.Empty;
                strWhereReglas = string.Empty;
                strTableNameAnt = string.Empty;

                // Takes only this rule's active conditions, sorted by entity and then by id, so
                // all conditions on one entity sit next to each other and form one group. The
                // flush below depends on this order.
                drCondiciones = dtCondiciones.Select("ID_Regla = " + drRegla["ID"] + " and Activo = 1", "ID_Entidad, id asc");
                foreach (DataRow dr in drCondiciones)
                {
                    // Conditions without an entity are skipped and do not end the current group.
                    if (dr["ID_ENTIDAD"].ToString() != string.Empty)
                    {
                        intIdEntidad = Convert.ToInt32(dr["ID_ENTIDAD"]);
                        drEntidadObjetivo = dtEntidades.Select("ID_Entidad = " + intIdEntidad);
                        // Entities typed exactly 'numerico' are compared on ValorNumerico; any
                        // other type is compared on ID_Valor.
                        if (drEntidadObjetivo[0]["Tipo_Entidad"].ToString().Equals("numerico"))
                        {
                            blnTipoNumerico = true;
                        }
                        else
                        {
                            blnTipoNumerico = false;
                        }

                        // First appearance of this entity in the query: its alias goes into the
                        // SELECT list and the FROM clause, and it is recorded in both lists.
                        if (!colEntidadesIn.Exists(element => element == intIdEntidad.ToString()))
                        {
                            strTableName = "[" + drEntidadObjetivo[0]["Entidad"].ToString().Replace("]", "]]") + "]";

                            rowRegla.id_relacion = id_relacion;
                            rowRegla.id_entidad = intIdEntidad;
                            rowRegla.entidad = drEntidadObjetivo[0]["Entidad"].ToString();
                            rowRegla.nameTable = strTableName;
                            colEntidadesIn.Add(intIdEntidad.ToString());
                            colIDEntidadList.Add(rowRegla);

                            // The first alias also opens the column list with r.ID_Relacion, r.ID
                            // aliased ID_Regla and the target's Descripcion. Each later alias adds
                            // only its own Descripcion, and every such column is named after its
                            // alias.
                            if (string.IsNullOrEmpty(strSelectCampos))
                            {
                                strSelectCampos = strSelect + "r.ID_Relacion, r.ID ID_Regla,"+strEntidadObjetivo+".Descripcion " + strEntidadObjetivo + "," + strTableName + ".Descripcion " + strTableName  ;
                            }
                            else
                            {
                                strSelectCampos = strSelectCampos + "," + strTableName + ".Descripcion " + strTableName;
                            }
                            // Each entity gets its own copy of Valores with no join condition. The
                            // WHERE clause is what restricts each copy to its entity and to the
                            // allowed values.
                            strFrom = strFrom + " Cross Join Valores " + strTableName;
                        }
                        else
                        {
                            // The entity was already joined, earlier in this rule or in an earlier
                            // rule, so its alias is looked up through the shared index of the two
                            // lists.
                            int idBuscar = colEntidadesIn.FindIndex(element => element == intIdEntidad.ToString());
                            strTableName = colIDEntidadList[idBuscar].nameTable;
                        }


                        // Group flush: when the entity changes, the lists gathered for the
                        // previous entity become one clause. For example, '=' 10 and '=' 11 on
                        // entity 3 aliased [Color], followed by a condition on entity 5, build
                        // '([Color].ID_Valor in (10,11) and [Color].ID_EntidadValor=3)' at the
                        // entity-5 condition. At the start of a rule the lists are empty, so a
                        // flush adds nothing.
                        if (intIdEntidadAnt != intIdEntidad)
                        {
                            strWhere = string.Empty;
                            if (colIDValoresNO.Count > 0)
                            {
                                // blnTipoNumericoAnt still holds the type of the previous
                                // condition, which belongs to the entity being flushed. The column
                                // therefore matches that entity and not the new one.
                                if (blnTipoNumericoAnt)
                                {
                                    strWhere = strTableNameAnt + ".ValorNumerico not in (";
                                }
                                else
                                {
                                    strWhere = strTableNameAnt + ".ID_Valor not in (";
                                }
                                foreach (string vals in colIDValoresNO)
                                {
                                    strWhere = strWhere + vals + ",";
                                }
                                // Removes the comma after the last value before closing the list,
                                // so 'x not in (4,7,' becomes 'x not in (4,7)'.
                                strWhere = strWhere.Substring(0, strWhere.Length - 1);
                                strWhere = strWhere + ")";
                            }
                            

                            if (colIDValores.Count > 0)
                            {
                                if (strWhere.Length > 0)
                                {
                                    // The '<>' and '=' parts of one entity are ANDed, so '<>' 4
                                    // with '=' 10 gives '[Color].ID_Valor not in (4) and
                                    // [Color].ID_Valor in (10)'.
                                    strWhere = strWhere + " and ";
                                }
                                if (blnTipoNumericoAnt)
                                {
                                    strWhere = strWhere + strTableNameAnt + ".ValorNumerico in (";
                                } else
                                {
                                    strWhere = strWhere + strTableNameAnt + ".ID_Valor in (";
                                }
                                foreach (string valsY in colIDValores)
                                {
                                    strWhere = strWhere + valsY + ",";
                                }
                                strWhere = strWhere.Substring(0, strWhere.Length - 1);
                                strWhere = strWhere + ")";
                            }

                            // Range conditions are already complete parenthesized comparisons and
                            // are ANDed after the lists.
                            if (colComparar.Count > 0)
                            {
                                foreach (string valsX in colComparar)
                                {
                                    if (strWhere.Length == 0)
                                    {
                                        strWhere = strWhere + valsX;
                                    } else
                                    {
                                        strWhere = strWhere + " and " + valsX;
                                    }
                                }
                            }

                            if (strWhere != "")
                            {
                                // The ID_EntidadValor test ties this alias to its entity's rows of
                                // Valores. Clauses for successive entities within one rule are
                                // ANDed.
                                strWhere = strWhere + " and "+ strTableNameAnt + ".ID_EntidadValor=" + intIdEntidadAnt;
                                if (strWhereReglas == "")
                                {
                                    strWhereReglas = strWhereReglas + "(" + strWhere + ")";
                                }
                                else
                                {
                                    strWhereReglas = strWhereReglas + " and (" + strWhere + ")";
                                }
                            }


                            // Starts a new group for the current entity; the lists are cleared
                            // only after the previous group has been written out.
                            intIdEntidadAnt = intIdEntidad;
                            strTableNameAnt = strTableName;
                            strValoresResultado = string.Empty;
                            colIDValores.Clear();
                            colIDValoresNO.Clear();
                            colComparar.Clear();
                        }

                        // Picks the compared value. With a function, the raw ValorManual text is
                        // used as it is. With a picked value, numeric entities use the condition's
                        // ValorNumerico and other entities the picked ID_VALOR. With neither,
                        // ValorManual is read as a number.
                        if (dr["ID_FUNCION"] != System.DBNull.Value)
                        {
                            strValor = dr["ValorManual"].ToString();
                        } else
                        {
                            if (dr["ID_VALOR"] != System.DBNull.Value)
                            {
                                if (blnTipoNumerico)
                                {
                                    dblValor = Convert.ToDouble(dr["ValorNumerico"]);
                                    // The invariant culture keeps a dot as decimal separator, so
                                    // 2.5 is written '2.5' even under a culture that writes '2,5'.
                                    // A comma would break both the SQL and the comma-separated
                                    // in-lists.
                                    strValor = dblValor.ToString("",System.Globalization.CultureInfo.InvariantCulture);
                                } else
                                {
                                    strValor = dr["ID_VALOR"].ToString();
                                }
                            } else
                            {
                                dblValor = Convert.ToDouble(dr["ValorManual"]);
                                strValor = dblValor.ToString("", System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        

                        // '=' and '<>' values are only collected here and are written as in/not in
                        // lists at the flush. Range operators produce their comparison at once
                        // with the current alias. Any other operator text adds nothing.
                        switch (dr["Operando"].ToString()) {
                            case "=":
                                colIDValores.Add(strValor);
                                break;
                            case "<>":
                            colIDValoresNO.Add(strValor);
                            break;
                            case "<=":
                            if (blnTipoNumerico)
                            {
                                colComparar.Add("(" + strTableName + ".ValorNumerico<=" + strValor + ")");
                            }
                            else
                            {
                                colComparar.Add("(" + strTableName + ".ID_Valor<=" + strValor + ")");
                            }
                            break;
                            case ">=":
                            if (blnTipoNumerico)
                            {
                                colComparar.Add("(" + strTableName + ".ValorNumerico>=" + strValor + ")");
                            }else
                            {
                                colComparar.Add("(" + strTableName + ".ID_Valor>=" + strValor + ")");
                            }
                            break;
                            case "<":
                            if (blnTipoNumerico)
                            {
                                colComparar.Add("(" + strTableName + ".ValorNumerico<" + strValor + ")");
                            }
                            else
                            {
                                colComparar.Add("(" + strTableName + ".ID_Valor<" + strValor + ")");
                            }
                            break;
                            case ">":
                            if (blnTipoNumerico)
                            {
                                colComparar.Add("(" + strTableName + ".ValorNumerico>" + strValor + ")");
                            }
                            else
                            {
                                colComparar.Add("(" + strTableName + ".ID_Valor>" + strValor + ")");
                            }
                            break;
                        }

                        // Remembered so that the next flush, or the final one after the loop,
                        // picks ValorNumerico or ID_Valor for the entity just processed.
                        blnTipoNumericoAnt = blnTipoNumerico;
                    }
                }

                // The rule's active result values; they restrict which target values the rule
                // yields.
                drResultadosReglas = reglasBL.SelectReglasResultadosByIDRegla(Convert.ToInt32(drRegla["ID"])).Select("Activo=1");
                foreach (DataRow dr2 in drResultadosReglas)
                {
                    strValoresResultado = strValoresResultado + dr2["ID_ValorResultado"] + ",";
                }

                // Final flush for the rule's last entity group, using strTableName and
                // intIdEntidad, which still hold that last entity. It has the same shape as the
                // flush inside the loop.
                strWhere = string.Empty;
                if (colIDValoresNO.Count > 0)
                {
                    if (blnTipoNumericoAnt)
                    {
                        strWhere = strTableName + ".ValorNumerico not in (";
                    }
                    else {
                        strWhere = strTableName + ".ID_Valor not in (";
                    }
                    foreach (string vals in colIDValoresNO)
                    {
                        strWhere = strWhere + vals + ",";
                    }
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                    strWhere = strWhere + ")";
                }

                if (colIDValores.Count > 0)
                {
                    if (strWhere.Length > 0)
                    {
                        strWhere = strWhere + " and ";
                    }
                    if (blnTipoNumericoAnt) {
                        strWhere = strWhere + strTableName + ".ValorNumerico in (";
                    } else
                    {
                        strWhere = strWhere + strTableName + ".ID_Valor in (";
                    }

                    foreach (string valsY in colIDValores)
                    {
                        strWhere = strWhere + valsY + ",";
                    }
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                    strWhere = strWhere + ")";
                }

                if (colComparar.Count > 0)
                {
                    foreach (string valsX in colComparar)
                    {
                        if (strWhere.Length == 0)
                        {
                            strWhere = strWhere + valsX;
                        }
                        else
                        {
                            strWhere = strWhere + " and " + valsX;
                        }
                    }
                }

                // Result values 40 and 41 with target entity 9 aliased [Meta] give ' and
                // ([Meta].ID_EntidadValor=9 and [Meta].ID_Valor in (40,41))'. With no result
                // values only the entity test remains, so every value of the target entity
                // qualifies.
                if (strValoresResultado != "")
                {
                    strValoresResultado = strValoresResultado.Substring(0, strValoresResultado.Length - 1);
                    strValoresResultado = " and (" + strEntidadObjetivo + ".ID_EntidadValor=" + intIdEntidadObjetivo + " and " + strEntidadObjetivo + ".ID_Valor in (" + strValoresResultado +"))";
                }
                else
                {
                    strValoresResultado = " and (" + strEntidadObjetivo + ".ID_EntidadValor=" + intIdEntidadObjetivo +")";
                }

                if (strWhere != "")
                {
                    // Closes the last group with its entity test and appends the target clause
                    // right after it.
                    strWhere = strWhere + " and " + strTableName + ".ID_EntidadValor=" + intIdEntidad;
                    if (strWhereReglas == "")
                    {
                        strWhereReglas = strWhereReglas + "(" + strWhere + ")" + strValoresResultado;
                    }
                    else
                    {
                        strWhereReglas = strWhereReglas + " and (" + strWhere + ")" + strValoresResultado;
                    }
                }

                // Each rule becomes '(clauses) and r.ID=<id>' and the rules are ORed, so a
                // cross-joined row is kept when any one rule matches it. With rules 7 and 8 the
                // WHERE reads '(A) and r.ID=7 or ((B) and r.ID=8)'.
                if (strWhereFinal == "")
                {
                    strWhereFinal = "(" + strWhereReglas + ") and r.ID=" + drRegla["ID"];
                }
                else
                {
                    strWhereFinal = strWhereFinal + " or ((" + strWhereReglas + ") and r.ID=" + drRegla["ID"] + ")";
                }

            }

            // The SELECT keyword, FROM and WHERE are assembled only when at least one alias and
            // one rule clause exist, and results are ordered by rule id.
            if (strSelectCampos != "" && strWhereFinal != "")
            {
                strSelectCampos = "Select " + strSelectCampos + strFrom + " where " + strWhereFinal + " order by r.ID";
            }

            // With no entity condition the result is the empty string, which every caller in this
            // class treats as no query.
            return strSelectCampos;

        }


        /// <summary>
        /// Davuelve la consulta, a partir de una relación y todas sus reglas, pero sólo con IDS
        /// </summary>
        /// <param name="id_relacion"></param>
        /// <returns></returns>
        public string ObtenerQueryResultadosID(int id_relacion)
        {
            // Same rule-to-WHERE translation as ObtenerQueryResultados, but over all rules of the
            // relation and with id columns only, shaped for insertion into entidadResultadosTemp.
            // The columns are the literal target entity id, relation id and relation type, r.ID,
            // the target's ID_Valor, then an ID_EntidadValor and ID_Valor pair per condition
            // entity in the order each alias was first joined.
            int intIdEntidad = 0;
            int intIdEntidadAnt = 0;
            int intIdEntidadObjetivo = 0;
            string strEntidadObjetivo = string.Empty;
            bool blnTipoNumerico = false;
            bool blnTipoNumericoAnt = false;
            string strSelect = string.Empty;
            string strFrom = string.Empty;
            string strSelectCampos = string.Empty;
            string strValor = string.Empty;
            string strTableName = string.Empty;
            string strTableNameAnt = string.Empty;
            double dblValor = 0;
            string strWhere = string.Empty;
            string strWhereReglas = string.Empty;
            string strWhereFinal = string.Empty;
            string strValoresResultado = string.Empty;
            List<string> colIDValores = new List<string>();
            List<string> colIDValoresNO = new List<string>();
            List<string> colComparar = new List<string>();

            relacionDL.ID = id_relacion;
            relacionDL = relacionesBL.Select(relacionDL);
            DataTable dtEntidades = entidadesBL.SelectAllDataTable();
            DataTable dtReglas = reglasBL.SelectReglas(id_relacion);
            DataTable dtCondiciones = reglasBL.SelectReglasCondiciones(id_relacion);
            DataRow[] drEntidadObjetivo, drCondiciones, drResultadosReglas;

            List<string> colEntidadesIn = new List<string>();
            List<structRegla> colIDEntidadList = new List<structRegla>();


            drEntidadObjetivo = dtEntidades.Select("ID_Entidad = " + relacionDL.ID_Entidad_Objetivo);
            intIdEntidadObjetivo = relacionDL.ID_Entidad_Objetivo;
            List<int> ordenEntidades = relacionesBL.SelectOrdenEntidadesEnReglas(intIdEntidadObjetivo,relacionDL.ID_Tipo_Relacion);
            List<string> orderby_entidades = new List<string>();

            strEntidadObjetivo = "[" + drEntidadObjetivo[0]["Entidad"].ToString().Replace("]", "]]") + "]";
            /*Se incluirá el ID de la entidada Objetivo y el ID de la relación*/
            string extra_fields = intIdEntidadObjetivo.ToString()+" ID_EntidadObjetivo,"+ id_relacion.ToString() +" ID_Relacion,"+relacionDL.ID_Tipo_Relacion+" ID_Tipo_Relacion,";
            strSelect = string.Empty;
            strFrom = "from Reglas r";
            // Lowercase 'cross join' is used for the target and capital 'Cross Join' for every
            // entity below. updateRelacionByCommand counts only the capital form to size its
            // INSERT column list, so changing either spelling changes that count.
            strFrom = strFrom + " cross join valores " + strEntidadObjetivo;

            // No rule filter here: every rule of the relation takes part.
            foreach (DataRow drRegla in dtReglas.Rows)
            {
                structRegla rowRegla = new structRegla();
                colIDValores.Clear();
                colIDValoresNO.Clear();
                colComparar.Clear();
                strWhere = string.Empty;
                strValoresResultado = string.Empty;
                strWhereReglas = string.Empty;
                strTableNameAnt = string.Empty;

                // Sorted by entity and then by id, as in the descriptive builder, so each entity's
                // conditions form one consecutive group.
                drCondiciones = dtCondiciones.Select("ID_Regla = " + drRegla["ID"] + " and Activo = 1", "Id_entidad, id asc");
                foreach (DataRow dr in drCondiciones)
                {
                    if (dr["ID_ENTIDAD"].ToString() != string.Empty)
                    {
                        intIdEntidad = Convert.ToInt32(dr["ID_ENTIDAD"]);
                        drEntidadObjetivo = dtEntidades.Select("ID_Entidad = " + intIdEntidad);
                        if (drEntidadObjetivo[0]["Tipo_Entidad"].ToString() == "numerico")
                        {
                            blnTipoNumerico = true;
                        }
                        else
                        {
                            blnTipoNumerico = false;
                        }

                        /*Se incluyen todas las entidades del WHERE, siempre y cuando no se hayan incluido antes*/
                        if (!colEntidadesIn.Exists(element => element == intIdEntidad.ToString()))
                        {
                            // Registered before the alias is built; the index it gets matches the
                            // record added to colIDEntidadList just below.
                            colEntidadesIn.Add(intIdEntidad.ToString());

                            strTableName = "[" + drEntidadObjetivo[0]["Entidad"].ToString().Replace("]", "]]") + "]";

                            rowRegla.id_relacion = id_relacion;
                            rowRegla.id_entidad = intIdEntidad;
                            rowRegla.entidad = drEntidadObjetivo[0]["Entidad"].ToString();
                            rowRegla.nameTable = strTableName;
                            colIDEntidadList.Add(rowRegla);

                            ordenEntidades.IndexOf(intIdEntidad);

                            if (strSelectCampos == "")
                            {
                                // The fixed columns are written once, with the first alias. The
                                // per-entity columns are held back in orderby_entidades and
                                // appended only when the query is completed.
                                strSelectCampos = strSelect + extra_fields + "r.ID ID_Regla," + strEntidadObjetivo + ".ID_Valor";
                            }

                            strFrom = strFrom + " Cross Join Valores " + strTableName;

                            // Pair kept per alias in join order; its position N in this list is
                            // the N of ID_EntidadN and ID_ValorN in the INSERT built by
                            // updateRelacionByCommand.
                            orderby_entidades.Add(strTableName + ".ID_EntidadValor," + strTableName + ".ID_Valor");

                        }
                        else
                        {
                            int idBuscar = colEntidadesIn.FindIndex(element => element == intIdEntidad.ToString());
                            strTableName = colIDEntidadList[idBuscar].nameTable;
                        }

                        // Flush of the previous entity group, identical to the one in
                        // ObtenerQueryResultados.
                        if (intIdEntidadAnt != intIdEntidad)
                        {
                            strWhere = string.Empty;
                            if (colIDValoresNO.Count > 0)
                            {
                                if (blnTipoNumericoAnt)
                                {
                                    strWhere = strTableNameAnt + ".ValorNumerico not in (";
                                }
                                else
                                {
                                    strWhere = strTableNameAnt + ".ID_Valor not in (";
                                }
                                foreach (string vals in colIDValoresNO)
                                {
                                    strWhere = strWhere + vals + ",";
                                }
                                strWhere = strWhere.Substring(0, strWhere.Length - 1);
                                strWhere = strWhere + ")";
                            }


                            if (colIDValores.Count > 0)
                            {
                                if (strWhere.Length > 0)
                                {
                                    strWhere = strWhere + " and ";
                                }
                                if (blnTipoNumericoAnt)
                                {
                                    strWhere = strWhere + strTableNameAnt + ".ValorNumerico in (";
                                }
                                else
                                {
                                    strWhere = strWhere + strTableNameAnt + ".ID_Valor in (";
                                }
                                foreach (string valsY in colIDValores)
                                {
                                    strWhere = strWhere + valsY + ",";
                                }
                                strWhere = strWhere.Substring(0, strWhere.Length - 1);
                                strWhere = strWhere + ")";
                            }

                            if (colComparar.Count > 0)
                            {
                                foreach (string valsX in colComparar)
                                {
                                    if (strWhere.Length == 0)
                                    {
                                        strWhere = strWhere + valsX;
                                    }
                                    else
                                    {
                                        strWhere = strWhere + " and " + valsX;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(strWhere))
                            {
                                strWhere = strWhere + " and " + strTableNameAnt + ".ID_EntidadValor=" + intIdEntidadAnt;
                                if (strWhereReglas == "")
                                {
                                    strWhereReglas = strWhereReglas + "(" + strWhere + ")";
                                }
                                else
                                {
                                    strWhereReglas = strWhereReglas + " and (" + strWhere + ")";
                                }
                            }


                            intIdEntidadAnt = intIdEntidad;
                            strTableNameAnt = strTableName;
                            strValoresResultado = string.Empty;
                            colIDValores.Clear();
                            colIDValoresNO.Clear();
                            colComparar.Clear();
                        }

                        // The value choice mirrors the descriptive builder: a function takes raw
                        // ValorManual, a picked value takes ValorNumerico or ID_VALOR by entity
                        // type, and otherwise ValorManual is read as an invariant-culture number.
                        if (dr["ID_FUNCION"] != System.DBNull.Value)
                        {
                            strValor = dr["ValorManual"].ToString();
                        }
                        else
                        {
                            if (dr["ID_VALOR"] != System.DBNull.Value)
                            {
                                if (blnTipoNumerico)
                                {
                                    dblValor = Convert.ToDouble(dr["ValorNumerico"]);
                                    strValor = dblValor.ToString("", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    strValor = dr["ID_VALOR"].ToString();
                                }
                            }
                            else
                            {
                                dblValor = Convert.ToDouble(dr["ValorManual"]);
                                strValor = dblValor.ToString("", System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }


                        // Operators are handled as in the descriptive builder; text outside the
                        // six listed operators adds no condition.
                        switch (dr["Operando"].ToString())
                        {
                            case "=":
                                colIDValores.Add(strValor);
                                break;
                            case "<>":
                                colIDValoresNO.Add(strValor);
                                break;
                            case "<=":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico<=" + strValor + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor<=" + strValor + ")");
                                }
                                break;
                            case ">=":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico>=" + strValor + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor>=" + strValor + ")");
                                }
                                break;
                            case "<":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico<" + strValor + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor<" + strValor + ")");
                                }
                                break;
                            case ">":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico>" + strValor + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor>" + strValor + ")");
                                }
                                break;
                        }

                        blnTipoNumericoAnt = blnTipoNumerico;
                    }
                }

                // Active result values filter the target's ID_Valor, which is the column stored as
                // ID_ValorResultado in the temp table.
                drResultadosReglas = reglasBL.SelectReglasResultadosByIDRegla(Convert.ToInt32(drRegla["ID"])).Select("Activo=1");
                foreach (DataRow dr2 in drResultadosReglas)
                {
                    strValoresResultado = strValoresResultado + dr2["ID_ValorResultado"] + ",";
                }

                // Final flush of the rule's last entity group, using the alias and id still held
                // from the last condition.
                strWhere = string.Empty;
                if (colIDValoresNO.Count > 0)
                {
                    if (blnTipoNumericoAnt)
                    {
                        strWhere = strTableName + ".ValorNumerico not in (";
                    }
                    else
                    {
                        strWhere = strTableName + ".ID_Valor not in (";
                    }
                    foreach (string vals in colIDValoresNO)
                    {
                        strWhere = strWhere + vals + ",";
                    }
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                    strWhere = strWhere + ")";
                }

                if (colIDValores.Count > 0)
                {
                    if (strWhere.Length > 0)
                    {
                        strWhere = strWhere + " and ";
                    }
                    if (blnTipoNumericoAnt)
                    {
                        strWhere = strWhere + strTableName + ".ValorNumerico in (";
                    }
                    else
                    {
                        strWhere = strWhere + strTableName + ".ID_Valor in (";
                    }

                    foreach (string valsY in colIDValores)
                    {
                        strWhere = strWhere + valsY + ",";
                    }
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                    strWhere = strWhere + ")";
                }

                if (colComparar.Count > 0)
                {
                    foreach (string valsX in colComparar)
                    {
                        if (strWhere.Length == 0)
                        {
                            strWhere = strWhere + valsX;
                        }
                        else
                        {
                            strWhere = strWhere + " and " + valsX;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strValoresResultado))
                {
                    strValoresResultado = strValoresResultado.Substring(0, strValoresResultado.Length - 1);
                    // Example: result values 40 and 41 with target entity 9 aliased [Meta] give '
                    // and ([Meta].ID_EntidadValor=9 and [Meta].ID_Valor in (40,41))'.
                    strValoresResultado = " and (" + strEntidadObjetivo + ".ID_EntidadValor=" + intIdEntidadObjetivo + " and " + strEntidadObjetivo + ".ID_Valor in (" + strValoresResultado + "))";
                }
                else
                {
                    strValoresResultado = " and (" + strEntidadObjetivo + ".ID_EntidadValor=" + intIdEntidadObjetivo + ")";
                }

                if (!string.IsNullOrEmpty(strWhere))
                {
                    strWhere = strWhere + " and " + strTableName + ".ID_EntidadValor=" + intIdEntidad;
                    if (strWhereReglas == "")
                    {
                        strWhereReglas = strWhereReglas + "(" + strWhere + ")" + strValoresResultado;
                    }
                    else
                    {
                        strWhereReglas = strWhereReglas + " and (" + strWhere + ")" + strValoresResultado;
                    }
                }

                // Rules are ORed, each tied to its r.ID test, exactly as in the descriptive
                // builder.
                if (string.IsNullOrEmpty(strWhereFinal))
                {
                    strWhereFinal = "(" + strWhereReglas + ") and r.ID=" + drRegla["ID"];
                }
                else
                {
                    strWhereFinal = strWhereFinal + " or ((" + strWhereReglas + ") and r.ID=" + drRegla["ID"] + ")";
                }

            }

            if (!string.IsNullOrEmpty(strSelectCampos) && !string.IsNullOrEmpty(strWhereFinal))
            {
                /*Se añaden a la SELECT los campos de cada entidad en el orden en que se han incluido*/
                foreach(var ordenby in orderby_entidades)
                {
                    // Per-entity column pairs are appended in join order. Aliases [Color] then
                    // [Edad] add
                    // ',[Color].ID_EntidadValor,[Color].ID_Valor,[Edad].ID_EntidadValor,[Edad].ID_Valor'.
                    strSelectCampos = strSelectCampos + "," + ordenby;
                }
                // In this builder strFrom starts without a leading space, hence the explicit ' '
                // before it.
                strSelectCampos = "Select " + strSelectCampos + " " + strFrom + " where " + strWhereFinal + " order by r.ID";
            }

            return strSelectCampos;

        }

        /// <summary>
        /// Davuelve la consulta, a partir de una relación y una regla, registros del tipo necesidad
        /// </summary>
        /// <param name="id_relacion"></param>
        /// <param name="id_regla"></param>
        /// <returns></returns>
        public string ObtenerQueryResultadosNecesidad(int id_relacion, int id_regla)
        {
            // Descriptive query like ObtenerQueryResultados for a relation whose target is a need.
            // ID_Entidad_Objetivo is looked up in the needs table, the target alias is the need's
            // Nombre over the necesidades table, and the result clause tests ID_Necesidad instead
            // of ID_EntidadValor. Condition entities are still aliased over Valores.
            int intIdEntidad = 0;
            int intIdEntidadAnt = 0;
            int intIdEntidadObjetivo = 0;
            string strEntidadObjetivo = string.Empty;
            bool blnTipoNumerico = false;
            bool blnTipoNumericoAnt = false;
            string strSelect = string.Empty;
            string strFrom = string.Empty;
            string strSelectCampos = string.Empty;
            string strValor = string.Empty;
            string strTableName = string.Empty;
            string strTableNameAnt = string.Empty;
            double dblValor = 0;
            string strWhere = string.Empty;
            string strWhereReglas = string.Empty;
            string strWhereFinal = string.Empty;
            string strValoresResultado = string.Empty;
            List<string> colIDValores = new List<string>();
            List<string> colIDValoresNO = new List<string>();
            List<string> colComparar = new List<string>();

            relacionDL.ID = id_relacion;
            relacionDL = relacionesBL.Select(relacionDL);
            DataTable dtEntidades = entidadesBL.SelectAllDataTable();
            // The needs table supplies the target's name; the entity table is still read for every
            // condition.
            DataTable dtNecesidades = necesidadesBL.CargarNecesidades();
            DataTable dtReglas = reglasBL.SelectReglas(id_relacion);
            DataTable dtCondiciones = reglasBL.SelectReglasCondiciones(id_relacion);
            DataRow[] drEntidadObjetivo, drReglas, drCondiciones, drResultadosReglas;

            List<string> colEntidadesIn = new List<string>();
            List<structRegla> colIDEntidadList = new List<structRegla>();

            // If no need has this id, the selection is empty and the [0] below throws
            // IndexOutOfRangeException.
            drEntidadObjetivo = dtNecesidades.Select("ID_Necesidad = " + relacionDL.ID_Entidad_Objetivo);
            intIdEntidadObjetivo = relacionDL.ID_Entidad_Objetivo;
            strEntidadObjetivo = "[" + drEntidadObjetivo[0]["Nombre"].ToString().Replace("]", "]]") + "]";
            strSelect = string.Empty;
            strFrom = " from Reglas r";
            // The target need is joined over the necesidades table; the condition entities below
            // are joined over Valores.
            strFrom = strFrom + " cross join necesidades " + strEntidadObjetivo;

            if (id_regla == 0)
            {
                drReglas = dtReglas.Select();
            }
            else
            {
                drReglas = dtReglas.Select("ID=" + id_regla.ToString());
            }
            foreach (DataRow drRegla in drReglas)
            {
                structRegla rowRegla = new structRegla();
                colIDValores.Clear();
                colIDValoresNO.Clear();
                colComparar.Clear();
                strWhere = string.Empty;
                strValoresResultado = string.Empty;
                strWhereReglas = string.Empty;
                strTableNameAnt = string.Empty;

                // Same ordering by entity and then id, so each entity's conditions arrive as one
                // group.
                drCondiciones = dtCondiciones.Select("ID_Regla = " + drRegla["ID"] + " and Activo = 1", "Id_entidad, id asc");
                foreach (DataRow dr in drCondiciones)
                {
                    if (dr["ID_ENTIDAD"].ToString() != string.Empty)
                    {
                        intIdEntidad = Convert.ToInt32(dr["ID_ENTIDAD"]);
                        drEntidadObjetivo = dtEntidades.Select("ID_Entidad = " + intIdEntidad);
                        if (drEntidadObjetivo[0]["Tipo_Entidad"].ToString() == "numerico")
                        {
                            blnTipoNumerico = true;
                        }
                        else
                        {
                            blnTipoNumerico = false;
                        }

                        if (!colEntidadesIn.Exists(element => element == intIdEntidad.ToString()))
                        {
                            colEntidadesIn.Add(intIdEntidad.ToString());

                            strTableName = "[" + drEntidadObjetivo[0]["Entidad"].ToString().Replace("]", "]]") + "]";

                            rowRegla.id_relacion = id_relacion;
                            rowRegla.id_entidad = intIdEntidad;
                            rowRegla.entidad = drEntidadObjetivo[0]["Entidad"].ToString();
                            rowRegla.nameTable = strTableName;
                            colIDEntidadList.Add(rowRegla);

                            if (string.IsNullOrEmpty(strSelectCampos))
                            {
                                // After the ids, the first column is the target need's Nombre,
                                // named after its alias; each entity then adds its Descripcion.
                                strSelectCampos = strSelect + "r.ID_Relacion, r.ID ID_Regla," + strEntidadObjetivo + ".Nombre " + strEntidadObjetivo + "," + strTableName + ".Descripcion " + strTableName;
                            }
                            else
                            {
                                strSelectCampos = strSelectCampos + "," + strTableName + ".Descripcion " + strTableName;
                            }
                            strFrom = strFrom + " Cross Join Valores " + strTableName;
                        }
                        else
                        {
                            int idBuscar = colEntidadesIn.FindIndex(element => element == intIdEntidad.ToString());
                            strTableName = colIDEntidadList[idBuscar].nameTable;
                        }


                        // Flush of the previous entity group, as in the other builders, relying on
                        // blnTipoNumericoAnt to pick the column.
                        if (intIdEntidadAnt != intIdEntidad)
                        {
                            strWhere = string.Empty;
                            if (colIDValoresNO.Count > 0)
                            {
                                if (blnTipoNumericoAnt)
                                {
                                    strWhere = strTableNameAnt + ".ValorNumerico not in (";
                                }
                                else
                                {
                                    strWhere = strTableNameAnt + ".ID_Valor not in (";
                                }
                                foreach (string vals in colIDValoresNO)
                                {
                                    strWhere = strWhere + vals + ",";
                                }
                                strWhere = strWhere.Substring(0, strWhere.Length - 1);
                                strWhere = strWhere + ")";
                            }


                            if (colIDValores.Count > 0)
                            {
                                if (strWhere.Length > 0)
                                {
                                    strWhere = strWhere + " and ";
                                }
                                if (blnTipoNumericoAnt)
                                {
                                    strWhere = strWhere + strTableNameAnt + ".ValorNumerico in (";
                                }
                                else
                                {
                                    strWhere = strWhere + strTableNameAnt + ".ID_Valor in (";
                                }
                                foreach (string valsY in colIDValores)
                                {
                                    strWhere = strWhere + valsY + ",";
                                }
                                strWhere = strWhere.Substring(0, strWhere.Length - 1);
                                strWhere = strWhere + ")";
                            }

                            if (colComparar.Count > 0)
                            {
                                foreach (string valsX in colComparar)
                                {
                                    if (strWhere.Length == 0)
                                    {
                                        strWhere = strWhere + valsX;
                                    }
                                    else
                                    {
                                        strWhere = strWhere + " and " + valsX;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(strWhere))
                            {
                                strWhere = strWhere + " and " + strTableNameAnt + ".ID_EntidadValor=" + intIdEntidadAnt;
                                if (strWhereReglas == "")
                                {
                                    strWhereReglas = strWhereReglas + "(" + strWhere + ")";
                                }
                                else
                                {
                                    strWhereReglas = strWhereReglas + " and (" + strWhere + ")";
                                }
                            }


                            intIdEntidadAnt = intIdEntidad;
                            strTableNameAnt = strTableName;
                            strValoresResultado = string.Empty;
                            colIDValores.Clear();
                            colIDValoresNO.Clear();
                            colComparar.Clear();
                        }

                        // Value choice as in the other builders: function, picked value by entity
                        // type, or ValorManual read as an invariant-culture number.
                        if (dr["ID_FUNCION"] != System.DBNull.Value)
                        {
                            strValor = dr["ValorManual"].ToString();
                        }
                        else
                        {
                            if (dr["ID_VALOR"] != System.DBNull.Value)
                            {
                                if (blnTipoNumerico)
                                {
                                    dblValor = Convert.ToDouble(dr["ValorNumerico"]);
                                    strValor = dblValor.ToString("", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    strValor = dr["ID_VALOR"].ToString();
                                }
                            }
                            else
                            {
                                dblValor = Convert.ToDouble(dr["ValorManual"]);
                                strValor = dblValor.ToString("", System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }


                        switch (dr["Operando"].ToString())
                        {
                            case "=":
                                colIDValores.Add(strValor);
                                break;
                            case "<>":
                                colIDValoresNO.Add(strValor);
                                break;
                            case "<=":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico<=" + strValor + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor<=" + strValor + ")");
                                }
                                break;
                            case ">=":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico>=" + strValor + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor>=" + strValor + ")");
                                }
                                break;
                            case "<":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico<" + strValor + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor<" + strValor + ")");
                                }
                                break;
                            case ">":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico>" + strValor + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor>" + strValor + ")");
                                }
                                break;
                        }

                        blnTipoNumericoAnt = blnTipoNumerico;
                    }
                }

                // The rule's active result values, matched against the target need alias's
                // ID_Valor.
                drResultadosReglas = reglasBL.SelectReglasResultadosByIDRegla(Convert.ToInt32(drRegla["ID"])).Select("Activo=1");
                foreach (DataRow dr2 in drResultadosReglas)
                {
                    strValoresResultado = strValoresResultado + dr2["ID_ValorResultado"] + ",";
                }

                strWhere = string.Empty;
                if (colIDValoresNO.Count > 0)
                {
                    if (blnTipoNumericoAnt)
                    {
                        strWhere = strTableName + ".ValorNumerico not in (";
                    }
                    else
                    {
                        strWhere = strTableName + ".ID_Valor not in (";
                    }
                    foreach (string vals in colIDValoresNO)
                    {
                        strWhere = strWhere + vals + ",";
                    }
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                    strWhere = strWhere + ")";
                }

                if (colIDValores.Count > 0)
                {
                    if (strWhere.Length > 0)
                    {
                        strWhere = strWhere + " and ";
                    }
                    if (blnTipoNumericoAnt)
                    {
                        strWhere = strWhere + strTableName + ".ValorNumerico in (";
                    }
                    else
                    {
                        strWhere = strWhere + strTableName + ".ID_Valor in (";
                    }

                    foreach (string valsY in colIDValores)
                    {
                        strWhere = strWhere + valsY + ",";
                    }
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                    strWhere = strWhere + ")";
                }

                if (colComparar.Count > 0)
                {
                    foreach (string valsX in colComparar)
                    {
                        if (strWhere.Length == 0)
                        {
                            strWhere = strWhere + valsX;
                        }
                        else
                        {
                            strWhere = strWhere + " and " + valsX;
                        }
                    }
                }

                // Example: need 6 aliased [Agua] with result values 2 and 3 gives ' and
                // ([Agua].ID_Necesidad=6 and [Agua].ID_Valor in (2,3))'; without result values
                // only the ID_Necesidad test remains.
                if (strValoresResultado != "")
                {
                    strValoresResultado = strValoresResultado.Substring(0, strValoresResultado.Length - 1);
                    strValoresResultado = " and (" + strEntidadObjetivo + ".ID_Necesidad=" + intIdEntidadObjetivo + " and " + strEntidadObjetivo + ".ID_Valor in (" + strValoresResultado + "))";
                }
                else
                {
                    strValoresResultado = " and (" + strEntidadObjetivo + ".ID_Necesidad=" + intIdEntidadObjetivo + ")";
                }

                if (!string.IsNullOrEmpty(strWhere))
                {
                    strWhere = strWhere + " and " + strTableName + ".ID_EntidadValor=" + intIdEntidad;
                    if (string.IsNullOrEmpty(strWhereReglas))
                    {
                        strWhereReglas = strWhereReglas + "(" + strWhere + ")" + strValoresResultado;
                    }
                    else
                    {
                        strWhereReglas = strWhereReglas + " and (" + strWhere + ")" + strValoresResultado;
                    }
                }

                // Each rule clause is tied to its r.ID and the rules are ORed.
                if (string.IsNullOrEmpty(strWhereFinal))
                {
                    strWhereFinal = "(" + strWhereReglas + ") and r.ID=" + drRegla["ID"];
                }
                else
                {
                    strWhereFinal = strWhereFinal + " or ((" + strWhereReglas + ") and r.ID=" + drRegla["ID"] + ")";
                }

            }

            // Assembled only when an alias and at least one rule clause exist; otherwise the empty
            // string is returned.
            if (!string.IsNullOrEmpty(strSelectCampos) && !string.IsNullOrEmpty(strWhereFinal))
            {
                strSelectCampos = "Select " + strSelectCampos + strFrom + " where " + strWhereFinal + " order by r.ID";
            }

            return strSelectCampos;

        }

        /// <summary>
        /// Devuelve la consulta, a partir de una relación y una regla, registros del tipo material
        /// </summary>
        /// <param name="id_relacion"></param>
        /// <param name="id_regla"></param>
        /// <returns></returns>
        public string ObtenerQueryResultadosMaterial(int id_relacion, int id_regla)
        {
            // Builds the descriptive query for a relation whose target is a need joined over
            // Materiales. Each condition row can carry up to three filters: an entity over
            // Valores, compared as in the other builders, a material family over Materiales
            // compared on ID_Material, and a need group over Necesidades compared on ID_Necesidad.
            // Families and groups are aliased by their Nombre. The final clauses of the three
            // kinds are ANDed per rule, and the rules are ORed.
            int intIdEntidad = 0;
            int intIdEntidadAnt = 0;
            int intIdEntidadObjetivo = 0;
            string strEntidadObjetivo = string.Empty;
            bool blnTipoNumerico = false;
            bool blnTipoNumericoAnt = false;
            string strSelect = string.Empty;
            string strFrom = string.Empty;
            string strSelectCampos = string.Empty;
            string strTableName = string.Empty;
            string strTableNameAnt = string.Empty;
            // The current family alias and need-group alias are kept apart from the entity alias,
            // so each kind's final clause uses its own table.
            string strTableNameFam = string.Empty;
            string strTableNameFamAnt = string.Empty;
            string strTableNameGneces = string.Empty;
            string strTableNameGnecesAnt = string.Empty;
            double dblValor = 0;
            string strValorManual = string.Empty;
            string strWhere = string.Empty;
            string strWhereFam = string.Empty;
            string strWhereGneces = string.Empty;
            // strWhereGeneral is the per-rule clause that collects entity, family and group parts.
            // strWhereReglas holds the ORed clauses of all rules, the role strWhereFinal plays in
            // the other builders.
            string strWhereGeneral = string.Empty;
            string strWhereReglas = string.Empty;
            string strValoresResultado = string.Empty;
            List<string> colIDValores = new List<string>();
            List<string> colIDValoresNO = new List<string>();
            // Family and group accumulators, split by operator like the entity ones.
            List<string> colIDFamilias = new List<string>();
            List<string> colIDFamiliasNO = new List<string>();
            List<string> colIDGrupoNeces = new List<string>();
            List<string> colIDGrupoNecesNO = new List<string>();
            List<string> colComparar = new List<string>();
            List<string> colCompararFam = new List<string>();
            List<string> colCompararGneces = new List<string>();

            relacionDL.ID = id_relacion;
            relacionDL = relacionesBL.Select(relacionDL);
            DataTable dtEntidades = entidadesBL.SelectAllDataTable();
            DataTable dtNecesidades = necesidadesBL.CargarNecesidades();
            DataTable dtReglas = reglasBL.SelectReglas(id_relacion);
            DataTable dtCondiciones = reglasBL.SelectReglasCondiciones(id_relacion);
            // Families and need groups are loaded once so that their Nombre can serve as an alias.
            DataTable dtFamilias = materialesBL.ObtenerFamilias();
            DataTable dtGrupoNecesidades = necesidadesBL.SelectAll();
            DataRow[] drEntidadObjetivo, drReglas, drCondiciones, selEntidad, drResultadosReglas;

            List<string> colEntidadesIn = new List<string>();
            List<structRegla> colIDEntidadList = new List<structRegla>();

            // If no need has this id, the selection is empty and the [0] below throws
            // IndexOutOfRangeException.
            drEntidadObjetivo = dtNecesidades.Select("ID_Necesidad = " + relacionDL.ID_Entidad_Objetivo);
            intIdEntidadObjetivo = relacionDL.ID_Entidad_Objetivo;
            strEntidadObjetivo = "[" + drEntidadObjetivo[0]["Nombre"].ToString().Replace("]", "]]") + "]";
            strSelect = string.Empty;
            strFrom = " from Reglas r";
            // The target need is joined over Materiales here, unlike the necesidades table used by
            // ObtenerQueryResultadosNecesidad.
            strFrom = strFrom + " cross join Materiales " + strEntidadObjetivo;

            if (id_regla == 0)
            {
                drReglas = dtReglas.Select();
            }
            else
            {
                drReglas = dtReglas.Select("ID=" + id_regla.ToString());
            }
            foreach (DataRow drRegla in drReglas)
            {
                structRegla rowRegla = new structRegla();
                colIDValores.Clear();
                colIDValoresNO.Clear();
                colComparar.Clear();
                colIDFamilias.Clear();
                colIDFamiliasNO.Clear();
                colCompararFam.Clear();
                colIDGrupoNeces.Clear();
                colIDGrupoNecesNO.Clear();
                colCompararGneces.Clear();
                strWhere = string.Empty;
                strValoresResultado = string.Empty;
                // strWhereGeneral is reset for each rule; strWhereReglas is not, since it
                // accumulates the clauses of all rules.
                strWhereGeneral = string.Empty;
                strTableNameAnt = string.Empty;

                drCondiciones = dtCondiciones.Select("ID_Regla = " + drRegla["ID"] + " and Activo = 1", "Id_entidad, id asc");
                foreach (DataRow dr in drCondiciones)
                {
                    // The three checks below are not exclusive: one condition row with an entity,
                    // a family and a group feeds all three kinds.
                    if (!string.IsNullOrEmpty(dr["ID_ENTIDAD"].ToString()))
                    {
                        intIdEntidad = Convert.ToInt32(dr["ID_ENTIDAD"]);
                        drEntidadObjetivo = dtEntidades.Select("ID_Entidad = " + intIdEntidad);
                        if (drEntidadObjetivo[0]["Tipo_Entidad"].ToString() == "numerico")
                        {
                            blnTipoNumerico = true;
                        }
                        else
                        {
                            blnTipoNumerico = false;
                        }

                        if (!colEntidadesIn.Exists(element => element == intIdEntidad.ToString()))
                        {
                            colEntidadesIn.Add(intIdEntidad.ToString());

                            strTableName = "[" + drEntidadObjetivo[0]["Entidad"].ToString().Replace("]", "]]") + "]";

                            rowRegla.id_relacion = id_relacion;
                            rowRegla.id_entidad = intIdEntidad;
                            rowRegla.entidad = drEntidadObjetivo[0]["Entidad"].ToString();
                            rowRegla.nameTable = strTableName;
                            colIDEntidadList.Add(rowRegla);

                            if (strSelectCampos == "")
                            {
                                strSelectCampos = strSelect + "r.ID_Relacion, r.ID ID_Regla," + strEntidadObjetivo + ".Nombre " + strEntidadObjetivo + "," + strTableName + ".Descripcion " + strTableName;
                            }
                            else
                            {
                                strSelectCampos = strSelectCampos + "," + strTableName + ".Descripcion " + strTableName;
                            }
                            strFrom = strFrom + " Cross Join Valores " + strTableName;
                        }
                        else
                        {
                            int idBuscar = colEntidadesIn.FindIndex(element => element == intIdEntidad.ToString());
                            strTableName = colIDEntidadList[idBuscar].nameTable;
                        }


                        if (intIdEntidadAnt != intIdEntidad)
                        {
                            strWhere = string.Empty;
                            if (colIDValoresNO.Count > 0)
                            {
                                if (blnTipoNumericoAnt)
                                {
                                    strWhere = strTableNameAnt + ".ValorNumerico not in (";
                                }
                                else
                                {
                                    strWhere = strTableNameAnt + ".ID_Valor not in (";
                                }
                                foreach (string vals in colIDValoresNO)
                                {
                                    strWhere = strWhere + vals + ",";
                                }
                                strWhere = strWhere.Substring(0, strWhere.Length - 1);
                                strWhere = strWhere + ")";
                            }


                            if (colIDValores.Count > 0)
                            {
                                if (strWhere.Length > 0)
                                {
                                    strWhere = strWhere + " and ";
                                }
                                if (blnTipoNumericoAnt)
                                {
                                    strWhere = strWhere + strTableNameAnt + ".ValorNumerico in (";
                                }
                                else
                                {
                                    strWhere = strWhere + strTableNameAnt + ".ID_Valor in (";
                                }
                                foreach (string valsY in colIDValores)
                                {
                                    strWhere = strWhere + valsY + ",";
                                }
                                strWhere = strWhere.Substring(0, strWhere.Length - 1);
                                strWhere = strWhere + ")";
                            }

                            if (colComparar.Count > 0)
                            {
                                foreach (string valsX in colComparar)
                                {
                                    if (strWhere.Length == 0)
                                    {
                                        strWhere = strWhere + valsX;
                                    }
                                    else
                                    {
                                        strWhere = strWhere + " and " + valsX;
                                    }
                                }
                            }

                            // Entity clauses of one rule are ANDed into strWhereGeneral.
                            if (!string.IsNullOrEmpty(strWhere))
                            {
                                strWhere = strWhere + " and " + strTableNameAnt + ".ID_EntidadValor=" + intIdEntidadAnt;
                                if (string.IsNullOrEmpty(strWhereGeneral))
                                {
                                    strWhereGeneral = strWhereGeneral + "(" + strWhere + ")";
                                }
                                else
                                {
                                    strWhereGeneral = strWhereGeneral + " and (" + strWhere + ")";
                                }
                            }


                            intIdEntidadAnt = intIdEntidad;
                            strTableNameAnt = strTableName;
                            strValoresResultado = string.Empty;
                            colIDValores.Clear();
                            colIDValoresNO.Clear();
                            colComparar.Clear();
                        }

                        // In this builder strValorManual holds the compared value for every kind
                        // of filter.
                        if (dr["ID_FUNCION"] != System.DBNull.Value)
                        {
                            strValorManual = dr["ValorManual"].ToString();
                        }
                        else
                        {
                            if (dr["ID_VALOR"] != System.DBNull.Value)
                            {
                                if (blnTipoNumerico)
                                {
                                    dblValor = Convert.ToDouble(dr["ValorNumerico"]);
                                    strValorManual = dblValor.ToString("", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    strValorManual = dr["ID_VALOR"].ToString();
                                }
                            }
                            else
                            {
                                dblValor = Convert.ToDouble(dr["ValorManual"]);
                                strValorManual = dblValor.ToString("", System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }

                        switch (dr["Operando"].ToString())
                        {
                            case "=":
                                colIDValores.Add(strValorManual);
                                break;
                            case "<>":
                                colIDValoresNO.Add(strValorManual);
                                break;
                            case "<=":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico<=" + strValorManual + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor<=" + strValorManual + ")");
                                }
                                break;
                            case ">=":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico>=" + strValorManual + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor>=" + strValorManual + ")");
                                }
                                break;
                            case "<":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico<" + strValorManual + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor<" + strValorManual + ")");
                                }
                                break;
                            case ">":
                                if (blnTipoNumerico)
                                {
                                    colComparar.Add("(" + strTableName + ".ValorNumerico>" + strValorManual + ")");
                                }
                                else
                                {
                                    colComparar.Add("(" + strTableName + ".ID_Valor>" + strValorManual + ")");
                                }
                                break;
                        }

                        blnTipoNumericoAnt = blnTipoNumerico;
                    }

                    // Family filter: the family id is looked up in the families table, and [0]
                    // throws IndexOutOfRangeException if it is missing.
                    if (!string.IsNullOrEmpty(dr["ID_FAMILIA"].ToString()))
                    {
                        intIdEntidad = Convert.ToInt32(dr["ID_FAMILIA"]);
                        selEntidad = dtFamilias.Select("ID_Familia= " + intIdEntidad);

                        if (!colEntidadesIn.Exists(element => element == intIdEntidad.ToString()))
                        {
                            colEntidadesIn.Add(intIdEntidad.ToString());

                            strTableNameFam = "[" + selEntidad[0]["Nombre"].ToString().Replace("]", "]]") + "]";

                            rowRegla.id_relacion = id_relacion;
                            rowRegla.id_familia = intIdEntidad;
                            rowRegla.familia = selEntidad[0]["Nombre"].ToString();
                            rowRegla.nameTable = strTableNameFam;
                            colIDEntidadList.Add(rowRegla);

                            if (string.IsNullOrEmpty(strSelectCampos))
                            {
                                // A family opens or extends the column list with its Nombre
                                // column, named after its alias.
                                strSelectCampos = strSelect + "r.ID_Relacion, r.ID ID_Regla," + strEntidadObjetivo + ".Nombre " + strEntidadObjetivo + "," + strTableNameFam + ".Nombre " + strTableNameFam;
                            }
                            else
                            {
                                strSelectCampos = strSelectCampos + "," + strTableNameFam + ".Nombre " + strTableNameFam;
                            }
                            // Each family gets its own Materiales alias, restricted later by the
                            // ID_Material clause.
                            strFrom = strFrom + " Cross Join Materiales " + strTableNameFam;
                        }
                        else
                        {
                            int idBuscar = colEntidadesIn.FindIndex(element => element == intIdEntidad.ToString());
                            strTableNameFam = colIDEntidadList[idBuscar].nameTable;
                        }


                        if (intIdEntidadAnt != intIdEntidad)
                        {
                            strWhereFam = string.Empty;
                            if (colIDFamiliasNO.Count > 0)
                            {

                                strWhereFam = strTableNameFamAnt + ".ID_Material not in (";

                                foreach (string familiasNO in colIDFamiliasNO)
                                {
                                    strWhereFam = strWhereFam + familiasNO + ",";
                                }
                                strWhereFam = strWhereFam.Substring(0, strWhereFam.Length - 1);
                                strWhereFam = strWhereFam + ")";
                            }


                            if (colIDFamilias.Count > 0)
                            {
                                if (strWhereFam.Length > 0)
                                {
                                    strWhereFam = strWhereFam + " and ";
                                }

                                strWhereFam = strWhereFam + strTableNameFamAnt + ".ID_Material in (";

                                foreach (string familias in colIDFamilias)
                                {
                                    strWhereFam = strWhereFam + familias + ",";
                                }
                                strWhereFam = strWhereFam.Substring(0, strWhereFam.Length - 1);
                                strWhereFam = strWhereFam + ")";
                            }

                            if (colCompararFam.Count > 0)
                            {
                                foreach (string valsX in colCompararFam)
                                {
                                    if (strWhereFam.Length == 0)
                                    {
                                        strWhereFam = strWhereFam + valsX;
                                    }
                                    else
                                    {
                                        strWhereFam = strWhereFam + " and " + valsX;
                                    }
                                }
                            }


                            intIdEntidadAnt = intIdEntidad;
                            strTableNameFamAnt = strTableNameFam;
                            strValoresResultado = string.Empty;
                            colIDFamilias.Clear();
                            colIDFamiliasNO.Clear();
                            colCompararFam.Clear();
                        }

                        // Family comparisons always use ID_Material with the condition's ID_VALOR;
                        // there is no numeric variant for families.
                        if (dr["ID_VALOR"] != System.DBNull.Value)
                        {
                            strValorManual = dr["ID_VALOR"].ToString();
                        }


                        // Range operators produce a ready comparison on ID_Material with the
                        // current family alias, while '=' and '<>' values wait for the list.
                        switch (dr["Operando"].ToString())
                        {
                            case "=":
                                colIDFamilias.Add(strValorManual);
                                break;
                            case "<>":
                                colIDFamiliasNO.Add(strValorManual);
                                break;
                            case "<=":
                                colCompararFam.Add("(" + strTableNameFam + ".ID_Material<=" + strValorManual + ")");
                                break;
                            case ">=":
                                colCompararFam.Add("(" + strTableNameFam + ".ID_Material>=" + strValorManual + ")");
                                break;
                            case "<":
                                colCompararFam.Add("(" + strTableNameFam + ".ID_Material<" + strValorManual + ")");
                                break;
                            case ">":
                                colCompararFam.Add("(" + strTableNameFam + ".ID_Material>" + strValorManual + ")");
                                break;
                        }

                    }

                    // Need-group filter, following the family pattern but over Necesidades and
                    // compared on ID_Necesidad; the group id must exist in the groups table or [0]
                    // throws.
                    if (!string.IsNullOrEmpty(dr["ID_GRUPONECES"].ToString()))
                    {
                        intIdEntidad = Convert.ToInt32(dr["ID_GRUPONECES"]);
                        selEntidad = dtGrupoNecesidades.Select("ID_GrupoNecesidades= " + intIdEntidad);

                        if (!colEntidadesIn.Exists(element => element == intIdEntidad.ToString()))
                        {
                            colEntidadesIn.Add(intIdEntidad.ToString());

                            strTableNameGneces = "[" + selEntidad[0]["Nombre"].ToString().Replace("]", "]]") + "]";

                            rowRegla.id_relacion = id_relacion;
                            rowRegla.id_gruponeces = intIdEntidad;
                            rowRegla.gruponeces = selEntidad[0]["Nombre"].ToString();
                            rowRegla.nameTable = strTableNameGneces;
                            colIDEntidadList.Add(rowRegla);


                            if (string.IsNullOrEmpty(strSelectCampos))
                            {
                                strSelectCampos = strSelect + "r.ID_Relacion, r.ID ID_Regla," + strEntidadObjetivo + ".Nombre " + strEntidadObjetivo + "," + strTableNameGneces + ".Nombre " + strTableNameGneces;
                            }
                            else
                            {
                                strSelectCampos = strSelectCampos + "," + strTableNameGneces + ".Nombre " + strTableNameGneces;
                            }
                            // Each need group gets its own Necesidades alias, named after the
                            // group.
                            strFrom = strFrom + " Cross Join Necesidades " + strTableNameGneces;
                        }
                        else
                        {
                            int idBuscar = colEntidadesIn.FindIndex(element => element == intIdEntidad.ToString());
                            strTableNameGneces = colIDEntidadList[idBuscar].nameTable;
                        }


                        if (intIdEntidadAnt != intIdEntidad)
                        {
                            strWhereGneces = string.Empty;
                            if (colIDGrupoNecesNO.Count > 0)
                            {

                                strWhereGneces = strTableNameGnecesAnt + ".ID_Necesidad not in (";

                                foreach (string gruposNO in colIDGrupoNecesNO)
                                {
                                    strWhereGneces = strWhereGneces + gruposNO + ",";
                                }
                                strWhereGneces = strWhereGneces.Substring(0, strWhereGneces.Length - 1);
                                strWhereGneces = strWhereGneces + ")";
                            }


                            if (colIDGrupoNeces.Count > 0)
                            {
                                if (strWhereGneces.Length > 0)
                                {
                                    strWhereGneces = strWhereGneces + " and ";
                                }

                                strWhereGneces = strWhereGneces + strTableNameGnecesAnt + ".ID_Necesidad in (";

                                foreach (string grupos in colIDGrupoNeces)
                                {
                                    strWhereGneces = strWhereGneces + grupos + ",";
                                }
                                strWhereGneces = strWhereGneces.Substring(0, strWhereGneces.Length - 1);
                                strWhereGneces = strWhereGneces + ")";
                            }

                            if (colCompararGneces.Count > 0)
                            {
                                foreach (string valsX in colCompararGneces)
                                {
                                    if (strWhereGneces.Length == 0)
                                    {
                                        strWhereGneces = strWhereGneces + valsX;
                                    }
                                    else
                                    {
                                        strWhereGneces = strWhereGneces + " and " + valsX;
                                    }
                                }
                            }


                            intIdEntidadAnt = intIdEntidad;
                            strTableNameGnecesAnt = strTableNameGneces;
                            strValoresResultado = string.Empty;
                            colIDGrupoNeces.Clear();
                            colIDGrupoNecesNO.Clear();
                            colCompararGneces.Clear();
                        }

                        if (dr["ID_VALOR"] != System.DBNull.Value)
                        {
                            strValorManual = dr["ID_VALOR"].ToString();
                        }


                        // Range operators compare ID_Necesidad of the current group alias; '=' and
                        // '<>' values are gathered for in/not in lists.
                        switch (dr["Operando"].ToString())
                        {
                            case "=":
                                colIDGrupoNeces.Add(strValorManual);
                                break;
                            case "<>":
                                colIDGrupoNecesNO.Add(strValorManual);
                                break;
                            case "<=":
                                colCompararGneces.Add("(" + strTableNameGneces + ".ID_Necesidad<=" + strValorManual + ")");
                                break;
                            case ">=":
                                colCompararGneces.Add("(" + strTableNameGneces + ".ID_Necesidad>=" + strValorManual + ")");
                                break;
                            case "<":
                                colCompararGneces.Add("(" + strTableNameGneces + ".ID_Necesidad<" + strValorManual + ")");
                                break;
                            case ">":
                                colCompararGneces.Add("(" + strTableNameGneces + ".ID_Necesidad>" + strValorManual + ")");
                                break;
                        }

                    }
                }

                drResultadosReglas = reglasBL.SelectReglasResultadosByIDRegla(Convert.ToInt32(drRegla["ID"])).Select("Activo=1");
                foreach (DataRow dr2 in drResultadosReglas)
                {
                    strValoresResultado = strValoresResultado + dr2["ID_ValorResultado"] + ",";
                }

                // After the conditions, each kind's remaining lists become its final clause:
                // strWhere for the last entity, strWhereFam for the last family and strWhereGneces
                // for the last group.
                strWhere = string.Empty;
                strWhereFam = string.Empty;
                strWhereGneces = string.Empty;
                if (colIDValoresNO.Count > 0)
                {
                    if (blnTipoNumericoAnt)
                    {
                        strWhere = strTableName + ".ValorNumerico not in (";
                    }
                    else
                    {
                        strWhere = strTableName + ".ID_Valor not in (";
                    }
                    foreach (string vals in colIDValoresNO)
                    {
                        strWhere = strWhere + vals + ",";
                    }
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                    strWhere = strWhere + ")";
                }

                if (colIDValores.Count > 0)
                {
                    if (strWhere.Length > 0)
                    {
                        strWhere = strWhere + " and ";
                    }
                    if (blnTipoNumericoAnt)
                    {
                        strWhere = strWhere + strTableName + ".ValorNumerico in (";
                    }
                    else
                    {
                        strWhere = strWhere + strTableName + ".ID_Valor in (";
                    }

                    foreach (string valsY in colIDValores)
                    {
                        strWhere = strWhere + valsY + ",";
                    }
                    strWhere = strWhere.Substring(0, strWhere.Length - 1);
                    strWhere = strWhere + ")";
                }

                if (colComparar.Count > 0)
                {
                    foreach (string valsX in colComparar)
                    {
                        if (strWhere.Length == 0)
                        {
                            strWhere = strWhere + valsX;
                        }
                        else
                        {
                            strWhere = strWhere + " and " + valsX;
                        }
                    }
                }

                // Example: family alias [Metal] with '=' 4 and 5 and '<>' 9 gives
                // '[Metal].ID_Material not in (9) and [Metal].ID_Material in (4,5)'.
                if (colIDFamiliasNO.Count > 0)
                {
                    strWhereFam = strTableNameFam + ".ID_Material not in (";

                    foreach (string familiasNO in colIDFamiliasNO)
                    {
                        strWhereFam = strWhereFam + familiasNO + ",";
                    }
                    strWhereFam = strWhereFam.Substring(0, strWhereFam.Length - 1);
                    strWhereFam = strWhereFam + ")";
                }

                if (colIDFamilias.Count > 0)
                {
                    if (strWhereFam.Length > 0)
                    {
                        strWhereFam = strWhereFam + " and ";
                    }

                    strWhereFam = strWhereFam + strTableNameFam + ".ID_Material in (";

                    foreach (string familias in colIDFamilias)
                    {
                        strWhereFam = strWhereFam + familias + ",";
                    }
                    strWhereFam = strWhereFam.Substring(0, strWhereFam.Length - 1);
                    strWhereFam = strWhereFam + ")";
                }

                if (colCompararFam.Count > 0)
                {
                    foreach (string valsX in colCompararFam)
                    {
                        if (strWhereFam.Length == 0)
                        {
                            strWhereFam = strWhereFam + valsX;
                        }
                        else
                        {
                            strWhereFam = strWhereFam + " and " + valsX;
                        }
                    }
                }

                // Group clause built the same way on ID_Necesidad, '<>' part first, then '=', then
                // range comparisons.
                if (colIDGrupoNecesNO.Count > 0)
                {

                    strWhereGneces = strTableNameGneces + ".ID_Necesidad not in (";

                    foreach (string gruposNO in colIDGrupoNecesNO)
                    {
                        strWhereGneces = strWhereGneces + gruposNO + ",";
                    }
                    strWhereGneces = strWhereGneces.Substring(0, strWhereGneces.Length - 1);
                    strWhereGneces = strWhereGneces + ")";
                }

                if (colIDGrupoNeces.Count > 0)
                {
                    if (strWhereGneces.Length > 0)
                    {
                        strWhereGneces = strWhereGneces + " and ";
                    }

                    strWhereGneces = strWhereGneces + strTableNameGneces + ".ID_Necesidad in (";

                    foreach (string grupos in colIDGrupoNeces)
                    {
                        strWhereGneces = strWhereGneces + grupos + ",";
                    }
                    strWhereGneces = strWhereGneces.Substring(0, strWhereGneces.Length - 1);
                    strWhereGneces = strWhereGneces + ")";
                }

                if (colCompararGneces.Count > 0)
                {
                    foreach (string valsX in colCompararGneces)
                    {
                        if (strWhereGneces.Length == 0)
                        {
                            strWhereGneces = strWhereGneces + valsX;
                        }
                        else
                        {
                            strWhereGneces = strWhereGneces + " and " + valsX;
                        }
                    }
                }


                // With result values the target is narrowed by material id, so 40 and 41 give '
                // and ([Meta].ID_Material in (40,41))'. Without them only the need id is tested on
                // the target alias.
                if (!string.IsNullOrEmpty(strValoresResultado))
                {
                    strValoresResultado = strValoresResultado.Substring(0, strValoresResultado.Length - 1);
                    strValoresResultado = " and (" + strEntidadObjetivo + ".ID_Material in (" + strValoresResultado + "))";
                }
                else
                {
                    strValoresResultado = " and (" + strEntidadObjetivo + ".ID_Necesidad=" + intIdEntidadObjetivo + ")";
                }

                // The entity clause carries the target clause. The family and group clauses are
                // ANDed after it, each in its own parentheses.
                if (!string.IsNullOrEmpty(strWhere))
                {
                    strWhere = strWhere + " and " + strTableName + ".ID_EntidadValor=" + intIdEntidad;
                    if (string.IsNullOrEmpty(strWhereGeneral))
                    {
                        strWhereGeneral = strWhereGeneral + "(" + strWhere + ")" + strValoresResultado;
                    }
                    else
                    {
                        strWhereGeneral = strWhereGeneral + " and (" + strWhere + ")" + strValoresResultado;
                    }
                }

                if (!string.IsNullOrEmpty(strWhereFam))
                {
                    if (string.IsNullOrEmpty(strWhereGeneral))
                    {
                        strWhereGeneral = strWhereGeneral + "(" + strWhereFam + ")";
                    }
                    else
                    {
                        strWhereGeneral = strWhereGeneral + " and (" + strWhereFam + ")";
                    }
                }

                if (!string.IsNullOrEmpty(strWhereGneces))
                {
                    if (string.IsNullOrEmpty(strWhereGeneral))
                    {
                        strWhereGeneral = strWhereGeneral + "(" + strWhereGneces + ")";
                    }
                    else
                    {
                        strWhereGeneral = strWhereGeneral + " and (" + strWhereGneces + ")";
                    }
                }

                // Rules are ORed, each tied to its r.ID, as in the other builders.
                if (string.IsNullOrEmpty(strWhereReglas))
                {
                    strWhereReglas = "(" + strWhereGeneral + ") and r.ID=" + drRegla["ID"];
                }
                else
                {
                    strWhereReglas = strWhereReglas + " or ((" + strWhereGeneral + ") and r.ID=" + drRegla["ID"] + ")";
                }

            }

            // The SELECT is assembled only when a column list and at least one rule clause exist,
            // ordered by rule id.
            if (!string.IsNullOrEmpty(strSelectCampos) && !string.IsNullOrEmpty(strWhereReglas))
            {
                strSelectCampos = "Select " + strSelectCampos + strFrom + " where " + strWhereReglas + " order by r.ID";
            }

            return strSelectCampos;

        }

        public int CalcularValoresPreferentesEntidadPrimera()
        {
            // Any exception is rethrown as a plain Exception whose message is prefixed with this
            // class and method name; the original stays available as InnerException.
            try
            {
                return objEntidadResultadosTempDAL.CalcularValoresPreferentesEntidadPrimera();
            }
            catch (Exception ex)
            {
                throw new Exception("EntidadResultadosTempBL.CalcularValoresPreferentesEntidadPrimera: " + ex.Message, ex);
            }
        }


        /// <summary>
        /// Guarda los registros indicados en el datatable
        /// </summary>
        /// <param name="fichero"></param>
        /// <param name="condiciones"></param>
        public void GuardarDataTableCsv(string fichero, DataTable condiciones)
        {
            // Passes the file path and the DataTable to the DAL's PasarDataTableACsv unchanged.
            objEntidadResultadosTempDAL.PasarDataTableACsv(fichero, condiciones);
        }

    }
}
