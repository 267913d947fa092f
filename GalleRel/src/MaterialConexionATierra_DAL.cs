/*
 * Reads and writes the MaterialConexionATierra table and looks up rows in Materiales, all through
 * the query helpers inherited from BaseDAL. A row is identified by the combination of ID_Material,
 * Picas and Profundidad. delete matches on all three values, and update takes the old three values
 * as separate arguments, so the key columns themselves can be changed. The write methods copy the
 * fields of a MaterialConexionATierraDL into typed SQL parameters and return the count that
 * ExecuteNoneQuery reports. Every method rethrows failures as a plain Exception whose message
 * starts with the class and method name.
 */
using ObsaVio;
using System;
using System.Linq;
using TrackDB;
using System.Data.SqlClient;
using System.Data;
using NorveVia;
namespace GalleRel
{
    public class MaterialConexionATierra_DAL : BaseDAL
    {

        /// <summary>
        /// Returns every MaterialConexionATierra row with its material's Nombre as the first
        /// column. The INNER JOIN drops any row whose ID_Material has no entry in Materiales.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                string sSql = @" SELECT Materiales.Nombre, MaterialConexionATierra.ID_Material, Picas, Profundidad, Kr, Kc, Kp, Kp_a_t, Kp_t_t, Xedificio, Yedificio, Xelectrodo, Yelectrodo ,MaterialConexionATierra.ModificadoPor 
 FROM dbo.MaterialConexionATierra
 INNER JOIN Materiales on Materiales.ID_Material = MaterialConexionATierra.ID_Material";
                DataTable dt = GetDataTable(sSql);
                return dt;
            }
            catch (System.Exception Ex)
            {
                // Only the original message text is carried up. The inner exception is a new empty
                // Exception, so the original exception type and stack trace are not kept.
                throw new System.Exception("MaterialConexionATierra_DAL.SelectAll: " + Ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Lists every material as a Nombre/ID_Material pair, ordered by ID_Familia and then by
        /// Orden within each family.
        /// </summary>
        public DataTable SelectAllMateriales()
        {
            try
            {
                string sSql = @"SELECT Nombre, ID_Material FROM  dbo.Materiales ORDER BY ID_Familia, Orden";

                DataTable dt = GetDataTable(sSql);
                return dt;
            }
            catch (System.Exception Ex)
            {
                throw new System.Exception("MaterialConexionATierra_DAL.SelectAllMateriales: " + Ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Adds one row with all thirteen columns, including the key triple ID_Material, Picas and
        /// Profundidad, taken from the DL object. It returns the count given by ExecuteNoneQuery.
        /// </summary>
        public int insert( MaterialConexionATierraDL materialConexionATierraDL)
        {

            string sSql = "";
            sSql += @"Insert Into dbo.MaterialConexionATierra (ID_Material, Picas, Profundidad, Kr, Kc, Kp, Kp_a_t, Kp_t_t, Xedificio, Yedificio, Xelectrodo, Yelectrodo, ModificadoPor) 
 Values (@sqlParam_ID, @sqlParam_Picas, @sqlParam_Profundidad, @sqlParam_Kr, @sqlParam_Kc, @sqlParam_Kp, @sqlParam_Kp_a_t, @sqlParam_Kp_t_t, @sqlParam_X_edificio, @sqlParam_Y_edificio, @sqlParam_X_electrodo, @sqlParam_Y_electrodo, @sqlParam_modificadoPor ) ";


            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = sSql;

            try
            {



                // Each field that equals string.Empty is sent as DBNull, and any other value is
                // sent as itself. The SqlDbType sets how the value is converted: Int for the
                // material ID, Picas and the four coordinates, Decimal for Profundidad and the K
                // factors, and VarChar for ModificadoPor.
                sqlCommand.Parameters.Add("@sqlParam_ID", SqlDbType.Int).Value = materialConexionATierraDL.ID_Material.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.ID_Material;
                sqlCommand.Parameters.Add("@sqlParam_Picas", SqlDbType.Int).Value = materialConexionATierraDL.Picas.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Picas;
                sqlCommand.Parameters.Add("@sqlParam_Profundidad", SqlDbType.Decimal).Value = materialConexionATierraDL.Profundidad.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Profundidad;
                sqlCommand.Parameters.Add("@sqlParam_Kr", SqlDbType.Decimal).Value = materialConexionATierraDL.Kr.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kr;
                sqlCommand.Parameters.Add("@sqlParam_Kc", SqlDbType.Decimal).Value = materialConexionATierraDL.Kc.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kc; 
                sqlCommand.Parameters.Add("@sqlParam_Kp", SqlDbType.Decimal).Value = materialConexionATierraDL.Kp.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kp;
                sqlCommand.Parameters.Add("@sqlParam_Kp_a_t", SqlDbType.Decimal).Value = materialConexionATierraDL.Kp_a_t.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kp_a_t;
                sqlCommand.Parameters.Add("@sqlParam_Kp_t_t", SqlDbType.Decimal).Value = materialConexionATierraDL.Kp_t_t.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kp_t_t;
                sqlCommand.Parameters.Add("@sqlParam_X_edificio", SqlDbType.Int).Value = materialConexionATierraDL.Xedificio.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Xedificio;
                sqlCommand.Parameters.Add("@sqlParam_Y_edificio", SqlDbType.Int).Value = materialConexionATierraDL.Yedificio.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Yedificio;
                sqlCommand.Parameters.Add("@sqlParam_X_electrodo", SqlDbType.Int).Value = materialConexionATierraDL.Xelectrodo.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Xelectrodo;
                sqlCommand.Parameters.Add("@sqlParam_Y_electrodo", SqlDbType.Int).Value = materialConexionATierraDL.Yelectrodo.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Yelectrodo;
                sqlCommand.Parameters.Add("@sqlParam_modificadoPor", SqlDbType.VarChar).Value = materialConexionATierraDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.ModificadoPor;



                int iRowAffected = ExecuteNoneQuery(sqlCommand);
                return iRowAffected;

            }
            catch (System.Exception Ex)
            {
                throw new System.Exception("MaterialConexionATierra_DAL.insert: " + Ex.Message, new System.Exception());
            }
        }


        /// <summary>
        /// Deletes the rows whose ID_Material, Profundidad and Picas all equal the DL's values. The
        /// object's other fields are not used. The count from ExecuteNoneQuery is returned as it
        /// is, and a zero is not turned into an error here.
        /// </summary>
        public int delete( MaterialConexionATierraDL materialConexionATierraDL)
        {

            string sSql = "";

            sSql += @"Delete From dbo.MaterialConexionATierra where ID_Material = @ID AND Profundidad = @Profundidad AND Picas=@Picas";


            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = sSql;

            try
            {

                sqlCommand.Parameters.Add("@ID", SqlDbType.Int).Value = materialConexionATierraDL.ID_Material.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.ID_Material;


                sqlCommand.Parameters.Add("@Picas", SqlDbType.Int).Value = materialConexionATierraDL.Picas.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Picas;
                sqlCommand.Parameters.Add("@Profundidad", SqlDbType.Decimal).Value = materialConexionATierraDL.Profundidad.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Profundidad;

                int iRowAffected = ExecuteNoneQuery(sqlCommand);
                return iRowAffected;

            }
            catch (System.Exception Ex)
            {
                throw new System.Exception("MaterialConexionATierra_DAL.delete: " + Ex.Message, new System.Exception());
            }
        }

      


        /// <summary>
        /// Rewrites the row located by its previous key values (idAntiguo, PicasA, ProfundidadA)
        /// with every field of the DL object, so the key columns can change as well. The old key
        /// goes into the WHERE clause as literal text, while the new values are passed as
        /// parameters.
        /// </summary>
        public int update(MaterialConexionATierraDL materialConexionATierraDL, int idAntiguo, int PicasA, decimal ProfundidadA)
        {

            string sSql = "";
            // decimal.ToString follows the current culture, which can use a comma as the decimal
            // separator. The Replace turns 1,5 into 1.5, so the WHERE clause reads Profundidad=1.5
            // and not Profundidad=1,5, which SQL would not parse as one number.
            string ProfundidadAntigua = ProfundidadA.ToString().Replace(',', '.');

            // For example, idAntiguo 4, PicasA 2 and ProfundidadA 1.5 produce WHERE ID_Material =4
            // AND Profundidad=1.5 AND Picas =2.
            sSql += "Update dbo.MaterialConexionATierra SET" +
                    " ID_Material = @sqlParam_ID, Picas = @sqlParam_Picas, Profundidad = @sqlParam_Profundidad, " +
                    @"                                    Kr = @sqlParam_Kr, Kc = @sqlParam_Kc, Kp = @sqlParam_Kp, Kp_a_t = @sqlParam_Kp_a_t, Kp_t_t = @sqlParam_Kp_t_t, Xedificio =  @sqlParam_X_edificio, 
                                       Yedificio = @sqlParam_Y_edificio, Xelectrodo = @sqlParam_X_electrodo, Yelectrodo = @sqlParam_Y_electrodo, ModificadoPor = @sqlParam_modificadoPor 
                                        WHERE ID_Material ="+ idAntiguo+ " AND Profundidad=" + ProfundidadAntigua + " AND Picas =" + PicasA;


            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = sSql;

            try
            {


                sqlCommand.Parameters.Add("@sqlParam_ID", SqlDbType.Int).Value = materialConexionATierraDL.ID_Material.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.ID_Material;
                sqlCommand.Parameters.Add("@sqlParam_Picas", SqlDbType.Int).Value = materialConexionATierraDL.Picas.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Picas;
                sqlCommand.Parameters.Add("@sqlParam_Profundidad", SqlDbType.Decimal).Value = materialConexionATierraDL.Profundidad.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Profundidad;
                sqlCommand.Parameters.Add("@sqlParam_Kr", SqlDbType.Decimal).Value = materialConexionATierraDL.Kr.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kr;
                sqlCommand.Parameters.Add("@sqlParam_Kc", SqlDbType.Decimal).Value = materialConexionATierraDL.Kc.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kc;
                sqlCommand.Parameters.Add("@sqlParam_Kp", SqlDbType.Decimal).Value = materialConexionATierraDL.Kp.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kp; 
                sqlCommand.Parameters.Add("@sqlParam_Kp_a_t", SqlDbType.Decimal).Value = materialConexionATierraDL.Kp_a_t.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kp_a_t;
                sqlCommand.Parameters.Add("@sqlParam_Kp_t_t", SqlDbType.Decimal).Value = materialConexionATierraDL.Kp_t_t.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Kp_t_t;
                sqlCommand.Parameters.Add("@sqlParam_X_edificio", SqlDbType.Int).Value = materialConexionATierraDL.Xedificio.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Xedificio;
                sqlCommand.Parameters.Add("@sqlParam_Y_edificio", SqlDbType.Int).Value = materialConexionATierraDL.Yedificio.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Yedificio;
                sqlCommand.Parameters.Add("@sqlParam_X_electrodo", SqlDbType.Int).Value = materialConexionATierraDL.Xelectrodo.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Xelectrodo;
                sqlCommand.Parameters.Add("@sqlParam_Y_electrodo", SqlDbType.Int).Value = materialConexionATierraDL.Yelectrodo.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.Yelectrodo;
                sqlCommand.Parameters.Add("@sqlParam_modificadoPor", SqlDbType.VarChar).Value = materialConexionATierraDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (Object)materialConexionATierraDL.ModificadoPor;




                // The affected-row count is returned unchanged, so 0 means that no row had the old
                // key triple.
                int iRowAffected = ExecuteNoneQuery(sqlCommand);
                return iRowAffected;

            }
            catch (System.Exception Ex)
            {

                throw new System.Exception("MaterialConexionATierra_DAL.update: " + Ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Looks up a material ID by name with LIKE, so % and _ in nombre act as wildcards, and a
        /// null name is searched as an empty string. ExecuteScalar takes the first column of the
        /// first row, so with several matches the first row the server returns wins. If the helper
        /// yields null because nothing matched, Convert.ToInt32 turns that into 0.
        /// </summary>
        public int idPorNombre(string nombre)
        {
            string sSql = "";

            sSql = "SELECT ID_Material from Materiales where Nombre like @nombre";



            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = sSql;

            try

            {
                    sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = nombre ?? string.Empty;

                    int id = Convert.ToInt32(ExecuteScalar(sqlCommand));
                    return id;
               
                

            }
            catch (System.Exception Ex)
            {

                throw new System.Exception("MaterialConexionATierra_DAL.idPorNombre: " + Ex.Message, new System.Exception());
            }
        }

        
    }


    }
