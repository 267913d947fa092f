/*
 * Reads and writes SQL Server tables through helpers inherited from BaseDAL. GetDataTable,
 * ExecuteNoneQuery, ExecuteReader and ExecuteScalar take SQL text or a command. The
 * UpdateDatatable overloads and the stored-procedure calls instead open the inherited SqlConn with
 * OpenSqlConnection and run their commands on it directly. The three stored-procedure methods pass
 * a DataTable as a table-valued parameter of type dbo.TEntidadValorPreferente, so the table's
 * shape must match that server type. Public methods catch exceptions from their database work and
 * rethrow a new Exception whose message is a method label followed by the original message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using NorveVia;
using TrackDB;

namespace GalleRel
{
    public class EntidadRelacionesQueryDAL : BaseDAL
    {
        public EntidadRelacionesQueryDAL()
        {
        }

        /// <summary>
        /// Returns every column and row of EntidadRelacionesQuery, with no filter and no ordering.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                DataTable dt = GetDataTable("SELECT * From EntidadRelacionesQuery");
                return dt;
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.SelectAll: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Works like SelectAll, but reads the EntidadRelacionesQueryCache table instead of the
        /// main table.
        /// </summary>
        public DataTable SelectEntidadRelacionesQueryCache()
        {
            try
            {                
                string sql = "SELECT * From EntidadRelacionesQueryCache;";
                DataTable dt = GetDataTable(sql);
                return dt;
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.SelectEntidadRelacionesQueryCache: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Filters on both keys, which are written into the SQL text as integers; for example, 5
        /// and 2 give "where ID_Entidad=5 and ID_Tipo_Relacion=2".
        /// </summary>
        public DataTable Select(int id_entidad, int id_tipo_relacion)
        {
            try
            {
                string sql = "SELECT * From EntidadRelacionesQuery where ID_Entidad=" + id_entidad.ToString() + " and ID_Tipo_Relacion=" + id_tipo_relacion.ToString();
                DataTable dt = GetDataTable(sql);
                return dt;
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.Select: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// This overload filters only by relation type, so it returns the rows of every entity that
        /// has that ID_Tipo_Relacion.
        /// </summary>
        public DataTable Select(int id_tipo_relacion)
        {
            try
            {
                string sql = "SELECT * From EntidadRelacionesQuery where ID_Tipo_Relacion=" + id_tipo_relacion.ToString();
                DataTable dt = GetDataTable(sql);
                return dt;
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.Select: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Deletes all rows of one entity from EntidadRelacionesQuery and returns whatever
        /// ExecuteNoneQuery reports. The command is built without a connection and handed to the
        /// inherited helper.
        /// </summary>
        public int EliminarEntidad(int id_entidad)
        {
            string sql = "DELETE FROM EntidadRelacionesQuery WHERE ID_Entidad = " + id_entidad.ToString();

            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = sql;
            try
            {
                return ExecuteNoneQuery(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.EliminarEntidad: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Touches only the cache table, so clearing an entity from both tables takes a separate
        /// call to EliminarEntidad.
        /// </summary>
        public int EliminarEntidadCache(int id_entidad)
        {
            string sql = "DELETE FROM EntidadRelacionesQueryCache WHERE ID_Entidad = " + id_entidad.ToString();

            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = sql;
            try
            {
                return ExecuteNoneQuery(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.EliminarEntidadCache: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Runs arbitrary SQL text on the inherited connection with an 80-second timeout. It
        /// returns 0 on success rather than a row count. The connection is opened before the try
        /// block, so a failure to open is not wrapped with this method's label.
        /// </summary>
        public int UpdateDatatable(string sql)
        {
            this.OpenSqlConnection();
            SqlCommand command = new SqlCommand(sql, this.SqlConn);
            command.CommandTimeout = 80;

            try
            {
                command.ExecuteNonQuery();
                return 0;
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.UpdateDatatable: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Saves the added, modified and deleted rows of dt to EntidadRelacionesQuery through a
        /// SqlDataAdapter, and returns 0 on success.
        /// </summary>
        public int UpdateDatatable(DataTable dt)
        {
            this.OpenSqlConnection();

            SqlCommand command = new SqlCommand();
            command.Connection = this.SqlConn;
            // The "where 1=2" select never returns rows; it only gives SqlCommandBuilder the table
            // schema from which it derives the INSERT, UPDATE and DELETE commands.
            command.CommandText = "Select * from EntidadRelacionesQuery where 1=2";

            SqlDataAdapter adapter = new SqlDataAdapter(command);

            // Constructing the builder attaches it to the adapter, so Update uses the generated
            // commands. Deriving UPDATE and DELETE needs a primary key or unique column on the
            // table.
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

            try
            {
                // Each row is sent according to its RowState, so rows marked Unchanged are
                // skipped.
                adapter.Update(dt);
                return 0;
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.UpdateDatatable: " + ex.Message, new Exception()); }
        }

        private static void OnRowUpdated(object sender, SqlRowUpdatedEventArgs e)
        {
            String tipoSentencia = "";
            switch(e.StatementType) {
                case StatementType.Delete:
                    tipoSentencia = "D";
                    break;
                case StatementType.Insert:
                    tipoSentencia = "I";
                    break;
                case StatementType.Update:
                    tipoSentencia = "U";
                    break;
              
            }

            // e.Row must have a ModificadoPor column or the indexer throws; the logged SQL is
            // whatever TrackDBDAL.getGeneratedSql returns for e.Command.
            TrackQuery track = new TrackQuery(e.Row["ModificadoPor"].ToString(), DateTime.Now, "Textos", TrackDBDAL.getGeneratedSql(e.Command), tipoSentencia);
            TrackQueryDAL.SaveTrackQuery(track);
        }

        /// <summary>
        /// Returns one row per distinct pair of target entity and relation type among the rules
        /// whose conditions use the given function. The target column comes back renamed as
        /// ID_Entidad.
        /// </summary>
        public DataTable ObtenerEntidadesDeReglasConFuncion(int id_funcion)
        {
            try
            {
                SqlCommand objCmd = new SqlCommand();
                objCmd.CommandType = CommandType.Text;
                // ROW_NUMBER partitioned by target and type keeps only the lowest ID_Relacion of
                // each pair. For example, target 7 with type 2 reached through relations 10 and 12
                // gets counters 1 and 2, and only the row for relation 10 survives the counter = 1
                // filter.
                string sql = 
@"select ID_Entidad_Objetivo ID_Entidad, ID_Tipo_Relacion from (
select distinct ID_Entidad_Objetivo, ID_Tipo_Relacion, ID_Relacion, 
	ROW_NUMBER() OVER (PARTITION BY ID_Entidad_Objetivo,ID_Tipo_Relacion ORDER BY ID_Relacion ASC) [counter]
 from Reglas_Condiciones rc
	inner join Reglas r on r.ID = rc.ID_Regla
	inner join Relaciones rel on rel.ID = r.ID_Relacion
where ID_Funcion=@id_funcion
group by ID_Entidad_Objetivo, ID_Tipo_Relacion, ID_Relacion
) subs where counter = 1";

                objCmd.CommandText = sql;
                // The function id is bound as a typed Int parameter rather than written into the
                // SQL text.
                objCmd.Parameters.Add("@id_funcion", SqlDbType.Int).Value = id_funcion;
                DataTable dt = GetDataTable(objCmd);
                return dt;
            }
            catch (Exception ex)
            { throw new Exception("EntidadRelacionesQueryDAL.ObtenerEntidadesDeReglasConFuncion: " + ex.Message, new Exception()); }
        }

        public void PicasCalculos(DataTable table)
        {
            try
            {
                this.OpenSqlConnection();
                using (SqlCommand cmd = new SqlCommand("PicasCalcular", this.SqlConn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    SqlParameter param = new SqlParameter("@EVP", SqlDbType.Structured);
                    // TypeName must name the user-defined table type on the server; the
                    // DataTable's columns are matched to that type by position.
                    param.TypeName = "dbo.TEntidadValorPreferente";
                    param.Value = table;
                    cmd.Parameters.Add(param);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            { throw new Exception("Valores_DAL.PicasCalculos: " + e.Message, new Exception()); }
        }

        /// <summary>
        /// Builds one ListaStringString per row of vFunction2ReplaceInCode from its first three
        /// columns by position: two strings and an int. A NULL in any of them makes the typed
        /// getter throw, and that exception is wrapped like any other failure.
        /// </summary>
        public List<ListaStringString> cargarFunction2ReplaceInCode()
        {
            try
            {
                List<ListaStringString> lstResult = new List<ListaStringString>();
                string strSql = "SELECT * FROM vFunction2ReplaceInCode";
                SqlCommand objCmd = new SqlCommand();
                objCmd.CommandType = CommandType.Text;
                objCmd.CommandText = strSql;

                using (SqlDataReader dr = ExecuteReader(objCmd))
                {
                    while (dr.Read())
                    {
                        lstResult.Add(new ListaStringString(dr.GetString(0), dr.GetString(1), dr.GetInt32(2)));
                    }

                    dr.Close();
                }
                return lstResult;
            }
            catch (Exception ex)
            { throw new Exception("CaracteristicasDAL.cargarFunction2ReplaceInCode: " + ex.Message, new Exception()); }
        }

        /// <summary>
        /// Same table-valued call as PicasCalculos, but it targets the PicasCalcularPostMateriales
        /// procedure.
        /// </summary>
        public void PicasCalculosPostMateriales(DataTable table)
        {
            try
            {
                this.OpenSqlConnection();
                using (SqlCommand cmd = new SqlCommand("PicasCalcularPostMateriales", this.SqlConn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    SqlParameter param = new SqlParameter("@EVP", SqlDbType.Structured);
                    param.TypeName = "dbo.TEntidadValorPreferente";
                    param.Value = table;
                    cmd.Parameters.Add(param);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            { throw new Exception("Valores_DAL.PicasCalcularPostMateriales: " + e.Message, new Exception()); }
        }

        /// <summary>
        /// Same table-valued call pattern, but it targets the EdificiosCalcular procedure.
        /// </summary>
        public void EdificiosCalcular(DataTable table)
        {
            try
            {
                this.OpenSqlConnection();
                using (SqlCommand cmd = new SqlCommand("EdificiosCalcular", this.SqlConn))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    SqlParameter param = new SqlParameter("@EVP", SqlDbType.Structured);
                    param.TypeName = "dbo.TEntidadValorPreferente";
                    param.Value = table;
                    cmd.Parameters.Add(param);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            { throw new Exception("Valores_DAL.EdificiosCalcular: " + e.Message, new Exception()); }
        }

        /// <summary>
        /// ExecuteScalar yields the Error value of the first row of PicasCalculos, and with no
        /// ORDER BY that is whichever row the server returns first. No rows or a NULL gives false.
        /// Any other value is unboxed as bool, which requires a bit column.
        /// </summary>
        public bool VerificarTierras()
        {
            try
            {
                string sqlFormat = "SELECT Error FROM PicasCalculos";
                SqlCommand objCmd = new SqlCommand();
                objCmd.CommandType = CommandType.Text;
                objCmd.CommandText = sqlFormat;
                object valErrorTierras = ExecuteScalar(objCmd);
                if (valErrorTierras != null && valErrorTierras != DBNull.Value)
                    return (bool) valErrorTierras;
                else
                    return false;
            }
            catch (Exception e)
            { throw new Exception("EntidadRelacionesQueryDAL.VerificarTierras: " + e.Message, new Exception()); }
        }
    }
}
