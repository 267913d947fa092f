/*
 * Queries and maintains EsquemasMateriales, the schemas attached to each material, and also reads
 * the Materiales list and counts links into the rule results. Read methods take two forms.
 * DataTable-based ones pass their rows through Convert_DT_Planos into a List<EsquemaDL>, which is
 * null when nothing matches. Reader-based ones fill a BindingList directly, which is empty when
 * nothing matches. Inserts and updates bind parameters, while EliminarEsquema and the by-material
 * reads put integer values straight into the SQL text and ObtenerEsquemaPresupuesto puts in a
 * condition built by the caller. Schema IDs are chosen by the caller, and ObtenerIdMaximo gives
 * the current maximum plus one.
 */
using NorveVia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.ComponentModel;
using ObsaVio;



namespace GalleRel
{
    public class Esquemas_DAL : BaseDAL
    {

        #region ---------------------FUNCIONES--------------------------------



        /// <summary>
        /// Returns the schemas of one material, with a display label in ESQUEMA made of the ID in
        /// parentheses followed by the schema text: ID 12 with Esquema Base gives (12) Base. A
        /// material with no schemas yields null, not an empty list.
        /// </summary>
        public List<EsquemaDL> SelectEsquemasView(int id_material)
        {
            List<EsquemaDL> ListaEsquemas = null;
            // id_material is an int, so formatting puts a plain number into the WHERE clause, as
            // in WHERE ID_Material = 5. Under SQL Server's default settings a NULL Esquema makes
            // the whole label NULL.
            string sqlText = string.Format(@"SELECT ID, ID_Material,'(' + CAST(ID AS varchar) + ') ' +  Esquema AS ESQUEMA FROM EsquemasMateriales WHERE ID_Material = {0}", id_material);

            try
            {

                // GetDataTable runs the SQL text; any failure is rewrapped by the catch below with
                // this method's name.
                DataTable dt = GetDataTable(sqlText);//ejecuta la consulta y la pasa a una tabla

                ListaEsquemas = Convert_DT_Planos(dt);//convierte la tabla en la lista 


                return ListaEsquemas;
            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.SelectEsquemasView: " + ex.Message, new Exception());
            }
        }



        /// <summary>
        /// Returns every schema with its material name in an extra Material column. The inner join
        /// drops schemas whose ID_Material has no row in Materiales.
        /// </summary>
        public DataTable ObtenerTodosEsquemasMaterial()
        {
            DataTable dt = null;
            string sqlText = string.Format(@"select x.*, m.Nombre Material from EsquemasMateriales x inner join Materiales m on x.ID_Material=m.ID_Material");

            try
            {
                dt = GetDataTable(sqlText);//ejecuta la consulta y la pasa a una tabla

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.ObtenerTodosEsquemasMaterial: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Gives the same data as ObtenerTodosEsquemasMaterial but uses a left join, so schemas
        /// without a matching material stay in the result with Material NULL. Rows are sorted by
        /// ID_Material.
        /// </summary>
        public System.Data.DataTable SelectAnalisis()
        {
            DataTable dt = null;//crear una variable que reciba todo lo que trae la consulta 


            string sqlText = string.Format(@"SELECT em.ID, em.ID_Material, m.Nombre AS Material, em.Esquema
                                              FROM EsquemasMateriales em
                                              LEFT JOIN Materiales m ON em.ID_Material = m.ID_Material
                                              ORDER BY em.ID_Material ASC");

            try
            {
                dt = GetDataTable(sqlText);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.SelectAnalisis: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Like SelectEsquemasView, but returns the raw schema text without the ID prefix; the
        /// result is null when the material has no schemas.
        /// </summary>
        public List<EsquemaDL> ObtenerEsquemasMaterial(int id_material)
        {
            List<EsquemaDL> listaEsquemas = null;
            string sqlText = string.Format(@"SELECT ID, ID_Material, Esquema AS ESQUEMA FROM EsquemasMateriales WHERE ID_Material = {0}", id_material);

            try
            {

                DataTable dt = GetDataTable(sqlText);//ejecuta la consulta y la pasa a una tabla

                listaEsquemas = Convert_DT_Planos(dt);//convierte la tabla en la lista 

                return listaEsquemas;
            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.ObtenerEsquemasMaterial: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Looks up a schema by its text with LIKE, so % and _ inside nombre act as wildcards. If
        /// several rows match, each one overwrites the same object and the last row read is
        /// returned. With no match the new EsquemaDL comes back unchanged, and its Estado keeps its
        /// default instead of 1.
        /// </summary>
        public EsquemaDL ObtenerEsquemaNombre(string nombre)
        {
            string cadenaSQL = @"SELECT ID, ID_Material, Esquema AS ESQUEMA, ModificadoPor FROM EsquemasMateriales WHERE Esquema like @nombre";

            EsquemaDL objEsquemaDL = new EsquemaDL();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = cadenaSQL;
                // A null name is sent as SQL NULL, and LIKE NULL matches no row.
                cmd.Parameters.Add("@nombre", System.Data.SqlDbType.VarChar).Value = nombre == null ? (object)System.DBNull.Value : nombre;

                System.Data.SqlClient.SqlDataReader dr = ExecuteReader(cmd);
                while (dr.Read())
                {
                    objEsquemaDL.ID = dr.GetInt32(0);

                    objEsquemaDL.ID_Material = dr.GetInt32(1);

                    // The lookup by name finds the ESQUEMA alias because SqlDataReader falls back
                    // to a case-insensitive match when no exact one exists.
                    if (dr["Esquema"] != DBNull.Value) objEsquemaDL.Esquema = dr.GetString(2);
                    if (!dr.IsDBNull(3)) objEsquemaDL.ModificadoPor = dr.GetString(3);

                    objEsquemaDL.Estado = 1;
                }
                dr.Close();
                return objEsquemaDL;

            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.ObtenerEsquemaNombre: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Loads every material as an ID and name pair for binding; the list is empty when the
        /// table has no rows.
        /// </summary>
        public BindingList<MaterialDL> ListaMateriales()
        {
            BindingList<MaterialDL> listaMaterialesDL = new BindingList<MaterialDL>();

            string cadenaSQL = string.Format(@"SELECT ID_Material, Nombre FROM Materiales");
            try
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = cadenaSQL;

                using (System.Data.SqlClient.SqlDataReader dr = ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        MaterialDL objMaterial = new MaterialDL();

                        objMaterial.ID_Material = dr.GetInt32(0);
                        objMaterial.Nombre_Material = dr.GetString(1);

                        listaMaterialesDL.Add(objMaterial);
                    }
                    dr.Close();
                }

                return listaMaterialesDL;

            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.ListaMateriales: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Reader-based counterpart of ObtenerEsquemasMaterial. It returns a BindingList that is
        /// empty, not null, when nothing matches, and marks each item with Estado 1.
        /// </summary>
        public BindingList<EsquemaDL> ObtenerEsquemas(int id)
        {
            BindingList<EsquemaDL> EsquemasList = new BindingList<EsquemaDL>();

            // The int id is joined onto the SQL text. string.Format has no placeholders here, so
            // it returns the string as built, for example ...where ID_Material=7.
            string cadenaSQL = string.Format("SELECT ID, ID_Material, Esquema AS ESQUEMA FROM EsquemasMateriales where ID_Material=" + id);

            try
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = cadenaSQL;

                using (System.Data.SqlClient.SqlDataReader dr = ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {

                        EsquemaDL objEsquemaDL = new EsquemaDL();
                        objEsquemaDL.ID = dr.GetInt32(0);
                        objEsquemaDL.ID_Material = dr.GetInt32(1);
                        // NULL and empty schema text both leave Esquema at its EsquemaDL default.
                        if (!dr.IsDBNull(2) && !string.IsNullOrEmpty(dr.GetString(2))) objEsquemaDL.Esquema = dr.GetString(2);
                        objEsquemaDL.Estado = 1;
                        EsquemasList.Add(objEsquemaDL);
                    }
                    dr.Close();
                }
                return EsquemasList;

            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.ObtenerEsquemas: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Maps GetDataTable results to EsquemaDL objects. A missing or empty table gives null, so
        /// callers of SelectEsquemasView and ObtenerEsquemasMaterial must handle a null list.
        /// </summary>
        private List<EsquemaDL> Convert_DT_Planos(DataTable dt)
        {
            List<EsquemaDL> ListaEsquemas = null;//lista destino

            if (dt == null || dt.Rows.Count.Equals(0))//verifica que la tabla contenga algo
            {
                return ListaEsquemas;//retorna null
            }
            else
            {
                ListaEsquemas = new List<EsquemaDL>();//crea la lista

                foreach (DataRow drow in dt.Rows)
                {
                    EsquemaDL objEsquema = new EsquemaDL();//inicia un objeto

                    objEsquema.ID = Convert.ToInt32(drow["ID"].ToString());
                    objEsquema.ID_Material = Convert.ToInt32(drow["ID_Material"].ToString());
                    // The Esquema lookup matches the ESQUEMA alias because DataTable column names
                    // are found without regard to case. A database NULL arrives as DBNull, which
                    // is not null, so it becomes an empty string here.
                    if (drow["Esquema"] != null) objEsquema.Esquema = drow["Esquema"].ToString();

                    ListaEsquemas.Add(objEsquema);//Agrega la linea a la lista
                }
                return ListaEsquemas;//retorna los datos en la lista
            }
        }


        /// <summary>
        /// Next schema ID: 1 on an empty table, otherwise the highest ID plus one, so IDs up to 30
        /// give 31.
        /// </summary>
        public int ObtenerIdMaximo()
        {
            int idAnalisis = int.MinValue;

            string sqlText = "";

            sqlText += "SELECT CASE WHEN MAX(ID) IS NULL THEN '1' ELSE MAX(ID) + 1 END FROM EsquemasMateriales";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlText;

            try
            {
                idAnalisis = Convert.ToInt32(ExecuteScalar(cmd));

                return idAnalisis;

            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.ObtenerIdMaximo: " + ex.Message, new Exception());
            }
        }


        public int EliminarEsquema(int id)
        {
            string sqlText = "";

            sqlText += @"Delete From dbo.EsquemasMateriales where ID =";

            // The int id is appended to the text, so 9 gives ...where ID =9.
            sqlText = sqlText + id;

            try
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sqlText ;

                // Returns the integer that ExecuteNoneQuery reports for the delete.
                int i = ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.EliminarEsquema: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Inserts a schema with an ID chosen by the caller, because ID is written explicitly;
        /// ObtenerIdMaximo in this class gives the next value after the current maximum.
        /// </summary>
        public int InsertarEsquema(EsquemaDL objEsquemaDL)
        {
            string sqlText = "";

            sqlText += @"Insert Into EsquemasMateriales (ID, ID_Material, Esquema) 
                                    Values (@id,@sqlParan_idMaterial,@Esquema) ";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlText;


            try
            {
                cmd.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = objEsquemaDL.ID.Equals(string.Empty) ? (object)System.DBNull.Value : objEsquemaDL.ID;

                cmd.Parameters.Add("@sqlParan_idMaterial", System.Data.SqlDbType.Int).Value = objEsquemaDL.ID_Material.Equals(string.Empty) ? (object)System.DBNull.Value : objEsquemaDL.ID_Material;

                // An empty schema text is stored as NULL rather than as an empty string.
                cmd.Parameters.Add("@Esquema", System.Data.SqlDbType.VarChar).Value = objEsquemaDL.Esquema.Equals(string.Empty) ? (object)System.DBNull.Value : objEsquemaDL.Esquema;

                int i = ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.InsertarEsquema: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Rewrites both the material and the schema text of the row with the given ID; only one
        /// row is targeted per ID.
        /// </summary>
        public int ModificarEsquema(EsquemaDL objEsquemaDL)
        {
            string sqlText = "";

            sqlText += @"Update EsquemasMateriales SET ID_Material=@idMaterial,
                            Esquema=@Esquema where ID=@id";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlText;

            try
            {
                cmd.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = objEsquemaDL.ID.Equals(string.Empty) ? (object)System.DBNull.Value : objEsquemaDL.ID;

                cmd.Parameters.Add("@idMaterial", System.Data.SqlDbType.Int).Value = objEsquemaDL.ID_Material.Equals(string.Empty) ? (object)System.DBNull.Value : objEsquemaDL.ID_Material;

                cmd.Parameters.Add("@Esquema", System.Data.SqlDbType.VarChar).Value = objEsquemaDL.Esquema.Equals(string.Empty) ? (object)System.DBNull.Value : objEsquemaDL.Esquema;

                int i = ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.ModificarEsquema: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Returns the first schema that matches a condition built by the caller, or null when none
        /// matches.
        /// </summary>
        public EsquemaDL ObtenerEsquemaPresupuesto(string pWhereClause)
        {
            EsquemaDL objEsquemaDL = null;

            // pWhereClause is placed as-is after WHERE and must be a complete condition on the
            // alias em, such as em.ID = 3. The em-prefixed column aliases are the names that the
            // reads below depend on.
            string sqlText = string.Format(@"SELECT em.ID emID, em.ID_Material em_ID_Material, em.Esquema em_Esquema, em.ModificadoPor em_ModificadoPor
                                        FROM EsquemasMateriales em
                                        WHERE {0}", pWhereClause);

            try
            {
                DataTable dt = GetDataTable(sqlText);

                if (dt == null || dt.Rows.Count.Equals(0))
                {
                    return objEsquemaDL;
                }

                // Only the first row is used; any further matches are ignored.
                DataRow dr = dt.Rows[0];//regitro en linea
                objEsquemaDL = new EsquemaDL();
                objEsquemaDL.ID = Convert.ToInt32(dr["emID"].ToString());

                // NULL and empty values both turn into an empty string through ToString, and
                // either one leaves the property at its default.
                if (dr["em_ID_Material"] != null && dr["em_ID_Material"].ToString() != string.Empty) objEsquemaDL.ID_Material = Convert.ToInt32(dr["em_ID_Material"].ToString());

                if (dr["em_Esquema"] != null && dr["em_Esquema"].ToString() != string.Empty) objEsquemaDL.Esquema = dr["em_Esquema"].ToString();

                if (dr["em_ModificadoPor"] != null && dr["em_ModificadoPor"].ToString() != string.Empty) objEsquemaDL.ModificadoPor = dr["em_ModificadoPor"].ToString();

            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.ObtenerEsquemaPresupuesto: " + ex.Message, new Exception());
            }
            return objEsquemaDL;
        }

        /// <summary>
        /// Counts rule results that point to this schema through a relation of type PreEsq; zero
        /// means no such rule result refers to it.
        /// </summary>
        public int EsquemaAsociado_A_ReglasResultados(int pIDEsquema)
        {

            try
            {
                //=== Se usan parametros por recomendacion de seguridad 

                int temCount = 0;

                // The joins from Reglas_Resultados through Reglas to Relaciones limit the count to
                // results whose relation has the given type. In those rows Id_ValorResultado holds
                // the schema ID.
                string vsSQL = @"  SELECT count(rr.ID)
                                      FROM Reglas_Resultados rr  
                                      INNER JOIN Reglas reg on rr.Id_Regla = reg.ID
                                      INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                      WHERE rr.Id_ValorResultado= @idEsquema  
                                      AND rel.ID_Tipo_Relacion = @tipoRelacion";

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = vsSQL;

                cmd.Parameters.Add("@idEsquema", System.Data.SqlDbType.Int).Value = pIDEsquema.Equals(string.Empty) ? (object)System.DBNull.Value : pIDEsquema;

                cmd.Parameters.Add("@tipoRelacion", System.Data.SqlDbType.Int).Value = Enums.TipoRelacionEnum.PreEsq;

                // ExecuteScalar returns the single COUNT value, and Convert.ToInt32 turns it into
                // the int result.
                temCount = Convert.ToInt32(ExecuteScalar(cmd));

                return temCount;                
            }
            catch (Exception ex)
            {
                throw new Exception("Esquemas_DAL.EsquemaAsociado_A_ReglasResultados: " + ex.Message, new Exception());
            }
        }


        #endregion------------------------------------------------------------

    }
}
