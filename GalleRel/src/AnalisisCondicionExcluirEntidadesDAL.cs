/*
 * Reads, inserts, updates and deletes rows of AnalisisCondicionExcluirEntidades through the
 * ExecuteReader, ExecuteScalar and ExecuteNoneQuery helpers inherited from BaseDAL. The list
 * method joins each condition to Entidades to add the entity name and returns a BindingList of DL
 * objects. SelectIDMaximo computes the next ID_Condicion, which Insert expects the caller to
 * supply, while Update and Delete find their row by ID_Condicion alone. Every method turns a
 * failure into a new Exception whose message begins with the class and method name.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using NorveVia;
using System.ComponentModel;


namespace GalleRel
{
    /// <summary>
    /// CRUD for the conditions that exclude an entity from analysis, keyed by ID_Condicion.
    /// </summary>
    public class AnalisisCondicionExcluirEntidadesDAL : BaseDAL
    {
        /// <summary>
        /// Initiates a new instance of the AnalisisCondicionExcluirEntidadesDAL class
        /// </summary>
        public AnalisisCondicionExcluirEntidadesDAL()
        {
        }

        #region metodos

        public BindingList<AnalisisCondicionExcluirEntidadesDL> GetAnalisisCondicionExcluirEntidadesTable()
        {
            BindingList<AnalisisCondicionExcluirEntidadesDL> listaAnalisisCondExcluirEntidad = new BindingList<AnalisisCondicionExcluirEntidadesDL>();

            // The comma join with the WHERE filter acts as an inner join, so a condition whose
            // ID_Entidad has no match in Entidades never reaches the list. Rows arrive in
            // ID_Condicion order.
            string cmd_text = @"SELECT a.ID_Condicion, a.ID_Entidad, e.Entidad, a.Condicion 
                                FROM AnalisisCondicionExcluirEntidades a, Entidades e
                                WHERE a.ID_Entidad = e.ID_Entidad
                                ORDER BY a.ID_Condicion ";
            try
            {
                SqlCommand SqlComm = new SqlCommand();
                SqlComm.CommandType = CommandType.Text;
                SqlComm.CommandText = cmd_text;

                // The using block disposes the reader even when a read throws partway. The
                // ordinals 0 to 3 below follow the order of the SELECT list, so reordering the
                // query means changing these indexes too.
                using (SqlDataReader dr = ExecuteReader(SqlComm))
                {
                    while (dr.Read())
                    {
                        AnalisisCondicionExcluirEntidadesDL analisisCondExcluirEntidadesDL = new AnalisisCondicionExcluirEntidadesDL();

                        analisisCondExcluirEntidadesDL.ID_Condicion = dr.GetInt32(0);
                        analisisCondExcluirEntidadesDL.ID_Entidad = dr.GetInt32(1);
                        // Entidad is read without a null check, so a NULL name throws and fails
                        // the whole load.
                        analisisCondExcluirEntidadesDL.Nombre_Entidad = dr.GetString(2);

                        // A NULL or empty condition leaves the property at its default.
                        if (!dr.IsDBNull(3) && !string.IsNullOrEmpty(dr.GetString(3)))
                            analisisCondExcluirEntidadesDL.Condicion = dr.GetString(3);
                        // Every row loaded from the database gets Estado 1.
                        analisisCondExcluirEntidadesDL.Estado = 1;

                        listaAnalisisCondExcluirEntidad.Add(analisisCondExcluirEntidadesDL);
                    }
                    dr.Close();
                }

                return listaAnalisisCondExcluirEntidad;

            }
            catch (Exception ex)
            {
                // Only the message text is carried over with the prefix added, and the
                // InnerException is a new empty exception, so the caller gets neither the original
                // type nor its stack trace.
                throw new Exception("AnalisisCondicionExcluirEntidadesDAL.GetAnalisisCondicionExcluirEntidadesTable: " + ex.Message, new Exception());
            }
        }

        public int SelectIDMaximo()
        {
            // This starting value is always replaced before it is returned, because a failure
            // throws instead of returning.
            int resultado = Int32.MinValue;

            string cmd_text = "";
            // Returns the next free id, starting at 1 for an empty table. It is not reserved, so
            // two callers can receive the same value.
            cmd_text += @"SELECT CASE WHEN MAX(ID_Condicion) IS NULL THEN '1' ELSE MAX(ID_Condicion) + 1 END FROM AnalisisCondicionExcluirEntidades";

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandType = CommandType.Text;
            SqlComm.CommandText = cmd_text;

            try
            {
                // Gaps are not reused. With ids 1, 2 and 5 the CASE gives 6, and on an empty table
                // MAX is NULL, so the string '1' is chosen and converted to the integer 1.
                resultado = Convert.ToInt32(ExecuteScalar(SqlComm));
                return resultado;

            }
            catch (Exception ex)
            {
                throw new Exception("AnalisisCondicionExcluirEntidadesDAL.SelectIDMaximo: " + ex.Message, new Exception());
            }
        }

        public int Insert(AnalisisCondicionExcluirEntidadesDL analisisCondExcluirEntidadesDL)
        {
            string cmd_text = "";

            // The database does not assign ID_Condicion in this statement. The caller supplies it,
            // and SelectIDMaximo is the method in this class that computes the next value.
            cmd_text += @"INSERT INTO AnalisisCondicionExcluirEntidades (ID_Condicion, ID_Entidad, Condicion, ModificadoPor)
                          VALUES
                          (@idCondicion, @idEntidad,@condicion,@modificadoPor) ";

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandType = CommandType.Text;
            SqlComm.CommandText = cmd_text;

            try
            {
                SqlComm.Parameters.Add("@idCondicion", SqlDbType.Int).Value = analisisCondExcluirEntidadesDL.ID_Condicion;
                SqlComm.Parameters.Add("@idEntidad", SqlDbType.Int).Value = analisisCondExcluirEntidadesDL.ID_Entidad;
                // Calling Equals on a null Condicion throws NullReferenceException instead of
                // choosing DBNull, so callers must pass a non-null string.
                SqlComm.Parameters.Add("@condicion", SqlDbType.VarChar).Value = (!analisisCondExcluirEntidadesDL.Condicion.Equals(null)) ? (object)analisisCondExcluirEntidadesDL.Condicion : System.DBNull.Value;
                // An empty ModificadoPor is stored as NULL.
                SqlComm.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = (!analisisCondExcluirEntidadesDL.ModificadoPor.Equals(string.Empty)) ? (object)analisisCondExcluirEntidadesDL.ModificadoPor : System.DBNull.Value;

                // The count from ExecuteNoneQuery is passed back unchanged.
                int resultado = ExecuteNoneQuery(SqlComm);
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("AnalisisCondicionExcluirEntidadesDAL.Insert: " + ex.Message, new Exception());
            }
        }

        public int Update(AnalisisCondicionExcluirEntidadesDL analisisCondExcluirEntidadesDL)
        {
            string cmd_text = "";
            // ID_Entidad is overwritten along with the condition text, so an update can move a
            // condition to another entity. Only ID_Condicion identifies the row.
            cmd_text += @"UPDATE AnalisisCondicionExcluirEntidades 
                         SET ID_Entidad = @idEntidad, Condicion = @condicion, ModificadoPor = @ModificadoPor
                         WHERE ID_Condicion = @idCondicion";

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandType = CommandType.Text;
            SqlComm.CommandText = cmd_text;

            try
            {
                SqlComm.Parameters.Add("@idCondicion", SqlDbType.Int).Value = analisisCondExcluirEntidadesDL.ID_Condicion;
                SqlComm.Parameters.Add("@idEntidad", SqlDbType.Int).Value = analisisCondExcluirEntidadesDL.ID_Entidad;
                // An empty condition is stored as NULL. A null one throws before the query runs.
                SqlComm.Parameters.Add("@condicion", SqlDbType.VarChar).Value = (!analisisCondExcluirEntidadesDL.Condicion.Equals(string.Empty)) ? (object)analisisCondExcluirEntidadesDL.Condicion : System.DBNull.Value;
                SqlComm.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = (!analisisCondExcluirEntidadesDL.ModificadoPor.Equals(string.Empty)) ? (object)analisisCondExcluirEntidadesDL.ModificadoPor : System.DBNull.Value;

                // No exception is raised here when no row has the given ID_Condicion, so a caller
                // that needs to know the row existed must inspect the returned count.
                int resultado = ExecuteNoneQuery(SqlComm);
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("AnalisisCondicionExcluirEntidadesDAL.Update: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Only ID_Condicion is read from the object, so a DL instance holding just the id is
        /// enough to delete its row. Every other property is ignored.
        /// </summary>
        public int Delete(AnalisisCondicionExcluirEntidadesDL analisisCondExcluirEntidadesDL)
        {
            string cmd_text = "";

            cmd_text += @"DELETE FROM AnalisisCondicionExcluirEntidades 
                          WHERE
                          ID_Condicion = @idCondicion";

            SqlCommand SqlComm = new SqlCommand();
            SqlComm.CommandType = CommandType.Text;
            SqlComm.CommandText = cmd_text;

            try
            {
                SqlComm.Parameters.Add("@idCondicion", SqlDbType.Int).Value = analisisCondExcluirEntidadesDL.ID_Condicion;

                int resultado = ExecuteNoneQuery(SqlComm);
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("AnalisisCondicionExcluirEntidadesDAL.Delete: " + ex.Message, new Exception());
            }
        }
        #endregion
    }
}
