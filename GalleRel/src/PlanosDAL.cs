/*
 * Provides data access for the Planos table, where each plano belongs to a material through
 * ID_Material, using the BaseDAL query, reader and command helpers. Reads come back in three
 * shapes. DataTables come from joins with Materiales, List<PlanoDL> is built by Convert_DT_Planos
 * or by an inline loop, and a BindingList or a single PlanoDL is filled from a data reader. A new
 * plano needs an explicit ID, which ObtenerIdMaximo can supply as the current maximum plus one
 * before InsertarPlano runs. Every method rethrows failures as a plain Exception whose message
 * starts with "Planos_DAL." and the method name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using TrackDB;
using ObsaVio;
using System.Data.SqlClient;
using System.Data;
using NorveVia;
namespace GalleRel
{
    public class PlanosDAL : BaseDAL
    {
        public PlanosDAL()
            : base()
        { }
        /// <summary>
        /// Returns one material's planos with Nombre rewritten as "(ID) Nombre", so ID 12 with the
        /// name Base gives "(12) Base". It returns null, not an empty list, when the material has
        /// no planos, because Convert_DT_Planos does so.
        /// </summary>
        public List<PlanoDL> SelectPlanosView(int id_material)
        {
            List<PlanoDL> lstPlano = null;

            // The CAST is needed because ID is numeric. Without it, SQL would treat + between a
            // number and a string as addition and try to convert the text to a number.
            string sSql = string.Format("SELECT ID, ID_Material,'(' + CAST( ID AS varchar) + ') ' + Nombre AS Nombre, PuntoInsercion, PlanoCaracteristica FROM Planos WHERE ID_Material = {0}", id_material);
            try
            {
                DataTable dt = this.GetDataTable(sSql);
                lstPlano = Convert_DT_Planos(dt);
            }
            catch (Exception Ex)
            {
                // Only Ex.Message survives the rethrow, because the inner exception is a new empty
                // Exception.
                throw new Exception("Planos_DAL.SelectPlanosView: " + Ex.Message, new Exception());
            }

            return lstPlano;
        }




        /// <summary>
        /// Consulta que retorna un datatable con cada plano de cada material que este asociado
        /// </summary>
        public DataTable ObtenerTodosPlanosMaterial()
        {
            DataTable dt = null;
            // The INNER JOIN keeps only planos whose ID_Material exists in Materiales. Every
            // Planos column comes through x.*, and the material name is added as the Material
            // column.
            string sSql = "select x.*, m.Nombre Material from Planos x inner join Materiales m on x.ID_Material=m.ID_Material";
            try
            {
                dt = this.GetDataTable(sSql);
            }
            catch (Exception Ex)
            {
                throw new Exception("Planos_DAL.ObtenerTodosPlanosMaterial: " + Ex.Message, new Exception());
            }

            return dt;
        }

        /// <summary>
        /// Returns all planos with renamed columns, ordered by material. Unlike
        /// ObtenerTodosPlanosMaterial, the LEFT JOIN keeps planos whose material is missing and
        /// leaves Material NULL for them.
        /// </summary>
        public DataTable SelectAnalisis()
        {
            DataTable dt = null;
            string sSql = @"SELECT p.ID, p.ID_Material, m.Nombre AS Material, p.Nombre AS Plano, p.PuntoInsercion AS Punto_Insercion, p.PlanoCaracteristica AS Plano_Caracteristica
                                FROM Planos p
                                LEFT JOIN Materiales m  ON p.ID_Material = m.ID_Material
                                ORDER BY P.ID_Material ASC";
            try
            {
                dt = this.GetDataTable(sSql);
            }
            catch (Exception Ex)
            {
                throw new Exception("Planos_DAL.SelectAnalisis: " + Ex.Message, new Exception());
            }

            return dt;

        }




        /// <summary>
        /// Returns the same rows as SelectPlanosView but with Nombre as stored. It also returns
        /// null when the material has no planos.
        /// </summary>
        public List<PlanoDL> ObtenerPlanosMaterial(int id_material)
        {
            List<PlanoDL> lstPlano = null;

            string sSql = string.Format("SELECT ID, ID_Material, Nombre, PuntoInsercion, PlanoCaracteristica FROM Planos WHERE ID_Material = {0}", id_material);
            try
            {
                DataTable dt = this.GetDataTable(sSql);
                lstPlano = Convert_DT_Planos(dt);
            }
            catch (Exception Ex)
            {
                throw new Exception("Planos_DAL.ObtenerPlanosMaterial: " + Ex.Message, new Exception());
            }

            return lstPlano;
        }



        /// <summary>
        /// Reads one material's planos with a data reader into a BindingList. The list is empty
        /// rather than null when nothing matches.
        /// </summary>
        public BindingList<PlanoDL> ObtenerPlanos(int id)
        {
            BindingList<PlanoDL> listaPlanos = new BindingList<PlanoDL>();

            string sSql = string.Format("SELECT ID, ID_Material, Nombre, PuntoInsercion, PlanoCaracteristica FROM Planos where ID_Material=" + id);

            try
            {

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = sSql;
                using (SqlDataReader sqlDataReader = ExecuteReader(sqlCommand))
                {
                    while (sqlDataReader.Read())
                    {
                        PlanoDL objPlanoDL = new PlanoDL();

                        // Columns are read by position, so ordinals 0 to 4 must stay in step with
                        // the SELECT list. ID, ID_Material and PlanoCaracteristica are read
                        // without a DBNull check, so a NULL in any of them makes the typed getter
                        // throw. Nombre and PuntoInsercion keep their defaults when NULL.
                        objPlanoDL.ID = sqlDataReader.GetInt32(0);
                        objPlanoDL.ID_Material = sqlDataReader.GetInt32(1);
                        if (sqlDataReader["Nombre"] != System.DBNull.Value) objPlanoDL.Nombre = sqlDataReader.GetString(2);
                        if (sqlDataReader["PuntoInsercion"] != System.DBNull.Value) objPlanoDL.PuntoInsercion = sqlDataReader.GetString(3);
                        objPlanoDL.PlanoCaracteristica = sqlDataReader.GetBoolean(4);
                        objPlanoDL.Estado = (int)Enums.ADO_Net.Fila_sin_cambios;


                        listaPlanos.Add(objPlanoDL);
                    }
                    sqlDataReader.Close();
                }

                return listaPlanos;
            }
            catch (Exception Ex)
            {
                throw new Exception("Planos_DAL.ObtenerPlanos: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Finds a plano by name with LIKE, and a null name is searched as an empty string. The
        /// same object is overwritten for each row read, so with several matches the last row wins.
        /// With no match, a new PlanoDL with default field values is returned rather than null.
        /// </summary>
        public PlanoDL ObtenerPlanosNombre(string nombre)
        {
            string sSql = "SELECT ID, ID_Material, Nombre, PuntoInsercion, PlanoCaracteristica FROM Planos where Nombre like @nombre";

            PlanoDL objPlanoDL = new PlanoDL();

            try
            {

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = sSql;
                sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = nombre ?? string.Empty;
                SqlDataReader sqlDataReader = ExecuteReader(sqlCommand);
                while (sqlDataReader.Read())
                {

                    objPlanoDL.ID = sqlDataReader.GetInt32(0);
                    objPlanoDL.ID_Material = sqlDataReader.GetInt32(1);
                    if (sqlDataReader["Nombre"] != System.DBNull.Value) objPlanoDL.Nombre = sqlDataReader.GetString(2);
                    if (sqlDataReader["PuntoInsercion"] != System.DBNull.Value) objPlanoDL.PuntoInsercion = sqlDataReader.GetString(3);
                    objPlanoDL.PlanoCaracteristica = sqlDataReader.GetBoolean(4);
                    objPlanoDL.Estado = (int)Enums.ADO_Net.Fila_sin_cambios;

                }
                sqlDataReader.Close();

                return objPlanoDL;
            }
            catch (Exception Ex)
            {
                throw new Exception("Planos_DAL.ObtenerPlanosNombre: " + Ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Computes the next plano ID as MAX(ID) + 1, or 1 when Planos is empty. For example,
        /// existing IDs 3, 8 and 41 give 42.
        /// </summary>
        public int ObtenerIdMaximo()
        {
            int id = Int32.MinValue;

            string sSql = "";
            sSql += "SELECT CASE WHEN MAX(ID) IS NULL THEN '1' ELSE MAX(ID) + 1 END FROM Planos";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = sSql;

            try
            {


                id = Convert.ToInt32(ExecuteScalar(sqlCommand));
                return id;

            }
            catch (System.Exception Ex)
            {

                throw new Exception("Planos_DAL.ObtenerIdMaximo: " + Ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Deletes the plano with the given ID and returns the count from ExecuteNoneQuery.
        /// </summary>
        public int EliminarPlano(int id)
        {

            string sSql = "";

            sSql += @"Delete From dbo.Planos where ID =" + id;


            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = sSql;

            try
            {

                int iRowAffected = ExecuteNoneQuery(sqlCommand);
                return iRowAffected;

            }
            catch (System.Exception Ex)
            {
                throw new Exception("Planos_DAL.EliminarPlano: " + Ex.Message, new Exception());
            }

        }


        /// <summary>
        /// Inserts a plano using the explicit ID from objPlanoDL.ID, so the caller must set it
        /// first, for instance from ObtenerIdMaximo. ModificadoPor is written along with the other
        /// columns.
        /// </summary>
        public int InsertarPlano(PlanoDL objPlanoDL)
        {

            string sSql = "";

            sSql += @"Insert Into Planos (ID, ID_Material, Nombre, PuntoInsercion, PlanoCaracteristica, ModificadoPor) 
                                    Values (@id,@sqlParan_idMaterial,@nombre,@puntoInsercion,@planocaracteristica,@modificadoPor) ";


            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = sSql;

            try
            {
                // As in the other write methods, a field equal to string.Empty is sent as DBNull,
                // and anything else is sent as its own value.
                sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = objPlanoDL.ID.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.ID;

                sqlCommand.Parameters.Add("@sqlParan_idMaterial", SqlDbType.Int).Value = objPlanoDL.ID_Material.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.ID_Material;
                sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objPlanoDL.Nombre.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.Nombre;
                sqlCommand.Parameters.Add("@puntoInsercion", SqlDbType.VarChar).Value = objPlanoDL.PuntoInsercion.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.PuntoInsercion;
                sqlCommand.Parameters.Add("@planocaracteristica", SqlDbType.Bit).Value = objPlanoDL.PlanoCaracteristica.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.PlanoCaracteristica;
                sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = objPlanoDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.ModificadoPor;



                int iRowAffected = ExecuteNoneQuery(sqlCommand);
                return iRowAffected;

            }
            catch (System.Exception Ex)
            {
                throw new Exception("Planos_DAL.InsertarPlano: " + Ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Updates every column except ID for the plano whose ID equals objPlanoDL.ID. Changing
        /// ID_Material moves the plano to another material.
        /// </summary>
        public int ModificarPlano(PlanoDL objPlanoDL)
        {
            string sSql = "";

            sSql = "Update Planos SET ID_Material = @idMaterial, Nombre = @nombre, PuntoInsercion = @puntoInsercion, PlanoCaracteristica = @planocaracteristica, ModificadoPor = @modificadoPor WHERE ID = @id";
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = sSql;

            try
            {
                sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = objPlanoDL.ID.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.ID;

                sqlCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = objPlanoDL.ID_Material.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.ID_Material;
                sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objPlanoDL.Nombre.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.Nombre;
                sqlCommand.Parameters.Add("@puntoInsercion", SqlDbType.VarChar).Value = objPlanoDL.PuntoInsercion.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.PuntoInsercion;
                sqlCommand.Parameters.Add("@planocaracteristica", SqlDbType.Bit).Value = objPlanoDL.PlanoCaracteristica.Equals(null) ? DBNull.Value : (Object)objPlanoDL.PlanoCaracteristica;
                sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = objPlanoDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (Object)objPlanoDL.ModificadoPor;

                // The count from ExecuteNoneQuery is returned as it is, so 0 means that no plano
                // had that ID.
                int iRowAffected = ExecuteNoneQuery(sqlCommand);
                return iRowAffected;
            }
            catch (Exception Ex)
            {
                throw new Exception("Planos_DAL.ModificarPlano: " + Ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Turns a Planos DataTable into PlanoDL objects by parsing the text of each cell. It
        /// returns null, not an empty list, for a null or empty table, and SelectPlanosView and
        /// ObtenerPlanosMaterial pass that null on to their callers.
        /// </summary>
        private List<PlanoDL> Convert_DT_Planos(DataTable dt)
        {
            List<PlanoDL> lstPlanos = null;
            if (dt == null || dt.Rows.Count.Equals(0)) return lstPlanos;

            lstPlanos = new List<PlanoDL>();
            // Cargar los elementos en la entidad
            foreach (DataRow row in dt.Rows)
            {
                PlanoDL objPlanoDL = new PlanoDL();
                objPlanoDL.ID = Convert.ToInt32(row["ID"].ToString());
                objPlanoDL.ID_Material = Convert.ToInt32(row["ID_Material"].ToString());
                // A NULL cell holds DBNull, whose ToString is the empty string, so a NULL Nombre
                // or PuntoInsercion ends up as an empty string.
                if (row["Nombre"] != null) objPlanoDL.Nombre = row["Nombre"].ToString();
                if (row["PuntoInsercion"] != null) objPlanoDL.PuntoInsercion = row["PuntoInsercion"].ToString();
                // The bit value is parsed from its text, "True" or "False". A NULL gives an empty
                // string, which Convert.ToBoolean rejects with an exception.
                objPlanoDL.PlanoCaracteristica = Convert.ToBoolean(row["PlanoCaracteristica"].ToString());

                lstPlanos.Add(objPlanoDL);
            }
            return lstPlanos;
        }

        /// <summary>
        /// Runs a query whose WHERE condition is the caller's text inserted as it is, so it must be
        /// a valid SQL condition over alias p, such as "p.ID_Material = 3". Unlike
        /// Convert_DT_Planos, this returns an empty list when no rows match, and it also fills
        /// ModificadoPor.
        /// </summary>
        public List<PlanoDL> ObtenerPlanos(string pWhereClause)
        {
            List<PlanoDL> retLstPlanoDL = new List<PlanoDL>();
            // Columns get p-prefixed aliases that the row lookups below depend on. Ordering by
            // PlanoCaracteristica puts false (0) rows before true (1) rows.
            string sSql = string.Format(@"SELECT p.ID pID, p.ID_Material p_ID_Material, p.Nombre p_Nombre, p.PuntoInsercion p_PuntoInsercion, p.PlanoCaracteristica p_PlanoCaracteristica, p.ModificadoPor p_ModificadoPor
 FROM Planos p
 WHERE {0} order by PlanoCaracteristica asc", pWhereClause);
            try
            {
                DataTable dt = this.GetDataTable(sSql);
                if (dt == null || dt.Rows.Count.Equals(0)) return retLstPlanoDL;

                foreach (DataRow row in dt.Rows)
                {
                    PlanoDL objPlanoDL = new PlanoDL();
                    objPlanoDL.ID = Convert.ToInt32(row["pID"].ToString());

                    // Comparing ToString with the empty string skips NULL cells, because DBNull
                    // renders as empty, and those properties keep their defaults. pID and
                    // p_PlanoCaracteristica have no such guard, so a NULL there makes the
                    // conversion throw.
                    if (row["p_ID_Material"] != null && row["p_ID_Material"].ToString() != string.Empty) objPlanoDL.ID_Material = Convert.ToInt32(row["p_ID_Material"].ToString());
                    if (row["p_Nombre"] != null && row["p_Nombre"].ToString() != string.Empty) objPlanoDL.Nombre = row["p_Nombre"].ToString();
                    if (row["p_PuntoInsercion"] != null && row["p_PuntoInsercion"].ToString() != string.Empty) objPlanoDL.PuntoInsercion = row["p_PuntoInsercion"].ToString();
                    objPlanoDL.PlanoCaracteristica = Convert.ToBoolean(row["p_PlanoCaracteristica"].ToString());
                    if (row["p_ModificadoPor"] != null && row["p_ModificadoPor"].ToString() != string.Empty) objPlanoDL.ModificadoPor = row["p_ModificadoPor"].ToString();

                    retLstPlanoDL.Add(objPlanoDL);
                }
            }
            catch (Exception Ex)
            {
                throw new Exception("Planos_DAL.ObtenerPlanos: " + Ex.Message, new Exception());
            }

            return retLstPlanoDL;

        }
        /// <summary>
        /// Retorna la cantidad de veces que utiliza el plano como resultado dentro de las reglas.
        /// </summary>
        public int PlanoAsociado_A_ReglasResultados(int pIDPlano)
        {
            try
            {
                int total = 0;
                // Counts the rule results whose Id_ValorResultado is this plano, joining through
                // Reglas to Relaciones so that only relations of type Plano_Select_Resultados are
                // counted. COUNT returns a single row even when nothing matches, so the result is
                // 0 in that case.
                string sSql = @"  SELECT count(rr.ID)
                                      FROM Reglas_Resultados rr  
                                      INNER JOIN Reglas reg on rr.Id_Regla = reg.ID
                                      INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                      WHERE rr.Id_ValorResultado= @idPlano  
                                      AND rel.ID_Tipo_Relacion = @tipoRelacion";

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = sSql;
                sqlCommand.Parameters.Add("@idPlano", SqlDbType.Int).Value = pIDPlano.Equals(string.Empty) ? DBNull.Value : (Object)pIDPlano;
                sqlCommand.Parameters.Add("@tipoRelacion", SqlDbType.Int).Value = Enums.TipoRelacionEnum.Plano_Select_Resultados;
                total = Convert.ToInt32(ExecuteScalar(sqlCommand));
                return total;

            }
            catch (System.Exception Ex)
            {
                throw new Exception("Planos_DAL.PlanoAsociado_A_ReglasResultados: " + Ex.Message, new Exception());
            }
        }
    }

}
