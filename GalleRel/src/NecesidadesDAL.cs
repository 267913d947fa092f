/*
 * Reads and writes needs, need groups, need-to-material links and need incompatibilities in a SQL
 * Server database, using SQL text or stored-procedure commands run through helpers inherited from
 * BaseDAL. Read methods return one of three shapes: raw DataTables, typed lists filled from a
 * SqlDataReader by column position, or BindingLists whose items are stamped with the Normal record
 * state for grid editing. Write methods return the affected-row count from ExecuteNoneQuery. Count
 * methods return COUNT results, which callers can check to see whether a need, group or material
 * is still referenced. Each data method builds its own SqlCommand and wraps any failure in a new
 * Exception whose message starts with the class and method name.
 */
using NorveVia;
using ObsaVio;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.ComponentModel;
using System.Reflection;

namespace GalleRel
{
    /// <summary>
    /// Derives from BaseDAL for connection handling and command execution. The class declares no
    /// fields of its own, so one instance carries nothing between calls except what the base class
    /// holds.
    /// </summary>
    public class NecesidadesDAL: BaseDAL
    {
        public NecesidadesDAL() { }

        /// <summary>
        /// Runs caller-supplied SQL text unchanged through the SqlCommand overload of GetDataTable,
        /// so the columns and their order depend entirely on the statement passed in.
        /// </summary>
        public DataTable Select(string sql)
        {
            SqlCommand cmd = new SqlCommand();
            try
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                // The command carries no parameters, so any values the query needs must already be
                // written into the SQL string.
                DataTable dt = this.GetDataTable(cmd);
                return dt;
            }
            catch (Exception ex)
            {
                // Only the original message survives here: it is prefixed with
                // 'NecesidadesDAL.Select: ' and the inner exception is a new empty Exception.
                // Callers that need the cause must read the message text. Every method below wraps
                // errors the same way, each with its own name as the prefix.
                throw new Exception("NecesidadesDAL.Select: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Este método obtendrá todos los datos de la tabla "GrupoNecesidades" desde la base de datos.
        /// <returns>
        /// Un DataTable que contenga los datos obtenidos.
        /// </returns>
        /// </summary>
        public DataTable SelectAll()
        {
            // Groups come back ordered by Orden rather than by id. Rows with equal Orden have no
            // defined relative order.
            string strQuery = @"SELECT ID_GrupoNecesidades, Nombre, Orden
                    FROM dbo.GrupoNecesidades ORDER BY Orden";

            try
            {
                // Uses the string overload of GetDataTable, which takes the SQL text directly
                // instead of a prepared SqlCommand.
                DataTable dataTable = this.GetDataTable(strQuery);

                return dataTable;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectNombresNecesidades() 
        {
            // Returns a single-column table of need names across all groups. The ordering uses
            // Orden alone, without the group, so names from different groups interleave according
            // to their Orden values.
            string strQuery = "SELECT Nombre FROM Necesidades ORDER BY Orden";
            try
            {
                DataTable dataTable = this.GetDataTable(strQuery);

                return dataTable;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.SelectNombresNecesidades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Este método obtendrá todos los datos de la tabla "Necesidades" desde la base de datos.
        /// <returns>
        /// Un DataTable que contenga los datos obtenidos.
        /// </returns>
        /// </summary>
        public DataTable SelectAllNecesidades(int id)
        {
            // The group id is concatenated into the SQL as a number; for id 4 the filter reads
            // 'WHERE ID_GrupoNecesidades = 4'. Rows are in Orden order and include the Compuesta
            // flag, which SelectNombresNecesidades does not return.
            string strQuery = "SELECT ID_Necesidad, ID_GrupoNecesidades, Nombre, Compuesta, Orden FROM dbo.Necesidades WHERE ID_GrupoNecesidades = " + id + " ORDER BY Orden";

            try
            {
                DataTable dataTable = this.GetDataTable(strQuery);

                return dataTable;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.SelectAllNecesidades: " + ex.Message, new Exception());
            }
        }

        

        /// <summary>
        /// Este méotdo obtendá el número de necesidades que tiene un grupo.
        /// <returns>
        /// Devolverá un dato de tipo entero que contendrá el número de necesidades que tiene un grupo.
        /// </returns>
        /// </summary>
        public int TieneNecesidades(int ID)
        {
            int numero = 0;
            // COUNT over the group's needs always yields exactly one row, so ExecuteScalar returns
            // a number even for an empty group. The method therefore returns 0 for a group with no
            // needs and the number of child rows otherwise.
            String strQuery = "SELECT count(ID_Necesidad) From dbo.Necesidades where ID_GrupoNecesidades = " + ID;

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                // Command que ejecuta la consulta y devuelve el número de necesidades que tiene el grupo.
                numero = Convert.ToInt32(this.ExecuteScalar(cmd));

                return numero;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.TieneNecesidades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que devuelve el mayor ID de la tabla de GrupoNecesidades y le suma 1.
        /// </summary
        public int SelectIDMaximo()
        {
            int entero = System.Int32.MinValue;
            string strQuery = ""; 
            // Computes the next group id on the server. With existing ids 1, 2 and 5, MAX is 5 and
            // the result is 6. With an empty table, MAX is NULL and the CASE yields the literal
            // '1', which SQL Server converts to an integer because the other branch is an integer.
            strQuery += "SELECT CASE WHEN MAX(ID_GrupoNecesidades) IS NULL THEN '1' ELSE MAX(ID_GrupoNecesidades) + 1 END FROM GrupoNecesidades";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                // Command que ejecuta la consulta y devuelve el último identificador sumado 1.
                entero = Convert.ToInt32(this.ExecuteScalar(cmd));

                return entero;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.SelectIDMaximo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que devuelve el mayor ID de la tabla de Necesidades y le suma 1.
        /// </summary
        public int SelectIDMaximoNecesidades()
        {
            int entero = System.Int32.MinValue;
            string strQuery = "";
            // Applies the same next-id rule as SelectIDMaximo to ID_Necesidad: ids 3 and 9 give
            // 10, and an empty Necesidades table gives 1. The maximum is taken over all needs in
            // every group, not per group.
            strQuery += "SELECT CASE WHEN MAX(ID_Necesidad) IS NULL THEN '1' ELSE MAX(ID_Necesidad) + 1 END FROM Necesidades";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                // Command que ejecuta la consulta y devuelve el último identificador sumado 1.
                entero = Convert.ToInt32(this.ExecuteScalar(cmd));

                return entero;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.SelectIDMaximoNecesidades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que borra los datos de la tabla "GrupoNecesidades" dependiendo de la ID.
        /// <parameters name="objNecesidadDL">
        /// Set del objeto con los parámetros a insertar en la base de datos.
        /// </parametes>
        /// </summary>
        public int delete(NecesidadDL objNecesidadDL)
        {
            string strQuery = "";
            // Removes only the group row with the matching id; this statement does not touch
            // Necesidades. Needs that still point at the group either stay as they are or cause
            // the database to reject the delete, depending on the schema. TieneNecesidades returns
            // how many such needs exist.
            strQuery += "Delete From dbo.GrupoNecesidades where ID_GrupoNecesidades = @id";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                // The value bound to @id comes from the object's IdNecesidad property.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = (objNecesidadDL.IdNecesidad.Equals(string.Empty))
                        ? (object)DBNull.Value
                        : objNecesidadDL.IdNecesidad;
                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                // Returns whatever ExecuteNoneQuery reports as affected rows; an id with no
                // matching group gives 0.
                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.delete: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que borra los datos de la tabla "Necesidades" dependiendo de la ID de la necesidad.
        /// <parameters name="objNecesidadDL">
        /// Set del objeto con los parámetros a insertar en la base de datos.
        /// </parametes>
        /// </summary>
        public int deleteNecesidad(NecesidadDL objNecesidadDL)
        {
            string strQuery = "";
            // Deletes a single need by ID_Necesidad. Link rows in MaterialesNecesidades and
            // NecesidadesIncompatibles are not removed by this statement; TieneMaterial and
            // TieneIncompatibles count them.
            strQuery += "Delete From dbo.Necesidades where ID_Necesidad = @id";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = (objNecesidadDL.IdNecesidad.Equals(string.Empty))
                        ? (object)DBNull.Value
                        : objNecesidadDL.IdNecesidad;
                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.deleteNecesidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que añade un nuevo grupo de necesidades a la tabla de "GrupoNecesidades".
        /// <parameters name="objNecesidadDL">
        /// Set del objeto con los parámetros a insertar en la base de datos.
        /// </parametes>
        /// </summary>
        public int insert(NecesidadDL objNecesidadDL)
        {
            string strQuery = "";
            // The key column is written from the object rather than generated by the database, so
            // the caller must already hold an id, such as the value from SelectIDMaximo. If the id
            // is already taken and the column is a key, the insert fails and the caller receives
            // the wrapped exception.
            strQuery += @"Insert Into GrupoNecesidades ( ID_GrupoNecesidades, Nombre, Orden, ModificadoPor) 
                                    Values (@id,@nombre,@orden, @modificadoPor) ";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                //Añadimos los datos a los parámetros enlazados.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = (objNecesidadDL.ID_GrupoNecesidad.Equals(string.Empty))
                    ? (object)DBNull.Value
                    : objNecesidadDL.ID_GrupoNecesidad;
                // VarChar parameters here are given no explicit size, so ADO.NET infers the length
                // from the string value when the command runs.
                cmd.Parameters.Add("@nombre", SqlDbType.VarChar).Value = !objNecesidadDL.NombreGrupo.Equals(string.Empty) ? (object)objNecesidadDL.NombreGrupo : DBNull.Value;
                // A group's order is taken from OrdenGrupo, while need inserts and updates use
                // Orden. These are two separate properties on the same NecesidadDL.
                cmd.Parameters.Add("@orden", SqlDbType.Int).Value = (objNecesidadDL.OrdenGrupo.Equals(string.Empty))
                    ? (object)DBNull.Value
                    : objNecesidadDL.OrdenGrupo;
                cmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = !objNecesidadDL.ModificadoPor.Equals(string.Empty) ? (object)objNecesidadDL.ModificadoPor : DBNull.Value;

                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.insert: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que añade una nueva necesidad a la tabla de "Necesidades".
        /// <parameters name="objNecesidadDL">
        /// Set del objeto con los parámetros a insertar en la base de datos.
        /// </parametes>
        /// </summary>
        public int insertNecesidad(NecesidadDL objNecesidadDL)
        {
            string strQuery = "";
            // Both the need id and its parent group id come from the object.
            // SelectIDMaximoNecesidades supplies the next need id, computed as the current maximum
            // plus one.
            strQuery += @"Insert Into Necesidades (ID_Necesidad, ID_GrupoNecesidades, Nombre, Compuesta, Orden, ModificadoPor) 
                                Values (@idNecesidad, @id, @nombre, @Compuesta, @orden, @modificadoPor) ";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                //Añadimos los datos a los parámetros enlazados.
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = (objNecesidadDL.IdNecesidad.Equals(string.Empty))
                    ? (object)DBNull.Value
                    : objNecesidadDL.IdNecesidad;
                // Here @id is the parent group, bound from ID_GrupoNecesidad, and @idNecesidad is
                // the need itself. updateNecesidad binds the same names to the same properties.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = (objNecesidadDL.ID_GrupoNecesidad.Equals(string.Empty))
                    ? (object)DBNull.Value
                    : objNecesidadDL.ID_GrupoNecesidad;
                cmd.Parameters.Add("@nombre", SqlDbType.VarChar).Value = !objNecesidadDL.NombreGrupo.Equals(string.Empty) ? (object)objNecesidadDL.NombreGrupo : DBNull.Value;
                cmd.Parameters.Add("@Compuesta", SqlDbType.VarChar).Value = (objNecesidadDL.Compuesta.Equals(string.Empty))
                    ? (object)DBNull.Value
                    : objNecesidadDL.Compuesta;
                // A need's order is read from Orden, not from OrdenGrupo.
                cmd.Parameters.Add("@orden", SqlDbType.Int).Value = (objNecesidadDL.Orden.Equals(string.Empty))
                    ? (object)DBNull.Value
                    : objNecesidadDL.Orden;
                cmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = !objNecesidadDL.ModificadoPor.Equals(string.Empty) ? (object)objNecesidadDL.ModificadoPor : DBNull.Value;

                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                // Returns the affected-row count reported by ExecuteNoneQuery.
                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.insertNecesidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que actualiza el grupo seleccionado en la tabla de "GrupoNecesidades".
        /// <parameters name="objNecesidadDL">
        /// Set del objeto con los parámetros a insertar en la base de datos.
        /// </parametes>
        /// </summary>
        public int Update(NecesidadDL objNecesidadDL)
        {
            string strQuery = "";
            // The SET clause assigns ID_GrupoNecesidades the same @id used in the WHERE clause, so
            // the key never changes. Only Nombre, Orden and ModificadoPor take new values, which
            // means this method cannot renumber a group.
            strQuery += "Update dbo.GrupoNecesidades SET ID_GrupoNecesidades = @id, Nombre = @nombre, Orden = @orden, ModificadoPor = @modificadoPor WHERE ID_GrupoNecesidades = @id";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                // A single @id parameter serves both the SET and the WHERE clause.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = (objNecesidadDL.ID_GrupoNecesidad.Equals(string.Empty))
                        ? (object)DBNull.Value
                        : objNecesidadDL.ID_GrupoNecesidad;
                cmd.Parameters.Add("@nombre", SqlDbType.VarChar).Value = !objNecesidadDL.NombreGrupo.Equals(string.Empty) ? (object)objNecesidadDL.NombreGrupo : DBNull.Value;
                cmd.Parameters.Add("@orden", SqlDbType.Int).Value = (objNecesidadDL.OrdenGrupo.Equals(string.Empty))
                        ? (object)DBNull.Value
                        : objNecesidadDL.OrdenGrupo;
                cmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = !objNecesidadDL.ModificadoPor.Equals(string.Empty) ? (object)objNecesidadDL.ModificadoPor : DBNull.Value;

                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                // A result of 0 means no group had that id, so nothing was changed.
                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.Update: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que actualiza la necesidad seleccionada en la tabla de "Necesidades".
        /// <parameters name="objNecesidadDL">
        /// Set del objeto con los parámetros a insertar en la base de datos.
        /// </parametes>
        /// </summary>
        public int updateNecesidad(NecesidadDL objNecesidadDL)
        {
            string strQuery = "";
            // As in Update, ID_Necesidad is set to the same value it is matched on, so a need
            // keeps its id. ID_GrupoNecesidades can change, which moves the need into another
            // group.
            strQuery += "Update dbo.Necesidades SET ID_Necesidad = @idNecesidad, ID_GrupoNecesidades = @id, Nombre = @nombre, Compuesta = @Compuesta, Orden = @orden, ModificadoPor = @modificadoPor WHERE ID_Necesidad = @idNecesidad";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = (objNecesidadDL.IdNecesidad.Equals(string.Empty))
                    ? (object)DBNull.Value
                    : objNecesidadDL.IdNecesidad;
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = (objNecesidadDL.ID_GrupoNecesidad.Equals(string.Empty))
                        ? (object)DBNull.Value
                        : objNecesidadDL.ID_GrupoNecesidad;
                cmd.Parameters.Add("@nombre", SqlDbType.VarChar).Value = !objNecesidadDL.NombreGrupo.Equals(string.Empty) ? (object)objNecesidadDL.NombreGrupo : DBNull.Value;
                cmd.Parameters.Add("@Compuesta", SqlDbType.VarChar).Value = (objNecesidadDL.Compuesta.Equals(string.Empty))
                        ? (object)DBNull.Value
                        : objNecesidadDL.Compuesta;
                cmd.Parameters.Add("@orden", SqlDbType.Int).Value = (objNecesidadDL.Orden.Equals(string.Empty))
                        ? (object)DBNull.Value
                        : objNecesidadDL.Orden;
                cmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = !objNecesidadDL.ModificadoPor.Equals(string.Empty) ? (object)objNecesidadDL.ModificadoPor : DBNull.Value;

                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                // A result of 0 affected rows means the need id was not found.
                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.updateNecesidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Este metodo cargará todas las necesidades a DataTable para rellenar el comboBox
        /// </summary>
        public System.Data.DataTable CargarNecesidades()
        {
            string strQuery = "";
            // Loads every need with no WHERE and no ORDER BY, so row order is whatever the server
            // returns. A combo box filled from this table will not follow Orden unless the caller
            // sorts it.
            strQuery += "SELECT ID_Necesidad, ID_GrupoNecesidades, Nombre, Orden ";
            strQuery += "FROM Necesidades";

            try
            {
                System.Data.DataTable objDt;
                objDt = GetDataTable(strQuery);
                return objDt;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.CargarNecesidades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns one row per need with its group name beside it. The two Nombre columns are
        /// aliased Grupo_Necesidad and Necesidad so they can coexist in one table.
        /// </summary>
        public DataTable SelectAnalisis()
        {
            try
            {
                // The comma-style join acts as an inner join: a need whose group id has no
                // GrupoNecesidades row is left out. Rows are sorted by group id, then need id,
                // then Orden.
                string sql = @"SELECT n.ID_Necesidad, gn.Nombre AS Grupo_Necesidad, n.Nombre AS Necesidad, n.Orden 
                                    FROM Necesidades n, GrupoNecesidades gn
                                    WHERE n.ID_GrupoNecesidades = gn.ID_GrupoNecesidades
                                    ORDER BY n.ID_GrupoNecesidades ASC, n.ID_Necesidad ASC, n.Orden ASC";

                DataTable dt = GetDataTable(sql);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.SelectAnalisis: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Este método cargará el nombre de la Necesidad según su ID. 
        /// </summary>
        public string CargarDatosNecesidad(int id_necesidad)
        {
            try
            {
                // Reads a single name by need id. The result is cast with (string), so if
                // ExecuteScalar returns null because no row matches, the method returns null. A
                // NULL Nombre comes back as DBNull, which makes the cast throw
                // InvalidCastException; the catch then wraps it.
                string strQuery = "SELECT Nombre FROM Necesidades WHERE ID_Necesidad = " + id_necesidad;

                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                // Command que ejecuta los datos.
                string cantRegAfectados = (string)ExecuteScalar(cmd);

                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.CargarDatosNecesidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Elimina una necesidad incompatible en la tabla de Necesidades incompatibles.
        /// </summary>
        public int EliminarNecesidadIncompatible(NecesidadIncompatibleDL necesidadIncompatible)
        {
            string strQuery = "";
            // A pair is identified by both ids, and the parameter named @idNecesidadCompatible
            // carries the incompatible need's id. Only the stored direction is removed: a row (5,
            // 8) is deleted, while a row (8, 5), if one exists, stays.
            strQuery += "DELETE FROM NecesidadesIncompatibles " +
                        "WHERE ID_Necesidad = @idNecesidad AND ID_NecesidadIncompatible = @idNecesidadCompatible";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = necesidadIncompatible.ID_Necesidad;
                cmd.Parameters.Add("@idNecesidadCompatible", SqlDbType.Int).Value = necesidadIncompatible.ID_NecesidadIncompatible;

                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                // Returns the affected-row count; 0 means the pair was not stored in that
                // direction.
                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.EliminarNecesidadIncompatible: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Añade una necesidad incompatible en la tabla de NecesidadIncompatible.
        /// </summary>
        public int AñadirNecesidadIncompatible(NecesidadIncompatibleDL necesidadIncompatible)
        {
            string strQuery = "";
            // Inserts one directed pair plus ModificadoPor; writing (5, 8) does not create (8, 5).
            // ID_NecesidadIncompatibleProlog, which GetNecesidadesIncompatibles reads back, is not
            // supplied here, so its value comes from the table definition.
            strQuery += @"INSERT INTO NecesidadesIncompatibles (ID_Necesidad, ID_NecesidadIncompatible, ModificadoPor) " +
                        "VALUES ( @idNecesidad, @idNecesidadCompatible, @ModificadoPor) ";
            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                //Añadimos los datos a los parámetros enlazados.
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = necesidadIncompatible.ID_Necesidad;
                cmd.Parameters.Add("@idNecesidadCompatible", SqlDbType.Int).Value = necesidadIncompatible.ID_NecesidadIncompatible;
                cmd.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = necesidadIncompatible.ModificadoPor;

                // Command que ejecuta los datos.
                int cantRegAfectados = this.ExecuteNoneQuery(cmd);

                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.AñadirNecesidadIncompatible: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the materials linked to a need, in OrdenMaterial order. Nombre is built as the
        /// material id in parentheses followed by the name, so material 12 named 'Cable' becomes
        /// '(12) Cable'. Under SQL Server's default concatenation setting, a NULL material name
        /// makes the whole Nombre NULL.
        /// </summary>
        public DataTable SelectNecesidadesView(int id_necesidad)
        {
            try
            {
                string sql = @"SELECT '(' + CAST(nm.ID_Material AS varchar) + ') ' +m.Nombre AS Nombre, nm.ID_Necesidad, nm.ID_Material, nm.Cubierto AS Cubierto, nm.OrdenMaterial AS Orden " +
                @"FROM Materiales m, MaterialesNecesidades nm " +
                @"WHERE m.ID_Material = nm.ID_Material AND ID_Necesidad = " + id_necesidad +
                @" ORDER BY nm.OrdenMaterial";

                DataTable dt = GetDataTable(sql);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.SelectNecesidadesView: " + ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Este método cargará todos los Materiales que dependan de una Necesidad en el DataTable.
        /// </summary>
        public System.Data.DataTable CargarNecesidadesMateriales(int id_necesidad)
        {
            string strQuery = "";
            // Returns the same material rows for a need as SelectNecesidadesView, but Nombre is
            // the plain material name without the id prefix.
            strQuery += "SELECT m.Nombre AS Nombre, nm.ID_Necesidad, nm.ID_Material, nm.Cubierto AS Cubierto, nm.OrdenMaterial AS Orden ";
            strQuery += "FROM Materiales m, MaterialesNecesidades nm ";
            strQuery += "WHERE m.ID_Material = nm.ID_Material ";
            strQuery += "AND ID_Necesidad = " + id_necesidad;
            strQuery += " ORDER BY nm.OrdenMaterial";

            try
            {
                System.Data.DataTable objDt;
                objDt = GetDataTable(strQuery);
                return objDt;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.CargarNecesidadesMateriales: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Este método cargará todas las Necesidades que dependan de un Material en el DataTable.
        /// </summary>
     
        public System.Data.DataTable NecesidadesDeMaterial(int idMaterial)
        {
            //Creamos la sentencia de consulta
            string strQuery = "";
            // Reverse lookup: returns the names of the needs a material is linked to, ordered by
            // each link's OrdenMaterial.
            strQuery += "SELECT n.Nombre ";
            strQuery += "FROM Necesidades n, MaterialesNecesidades nm ";
            strQuery += "WHERE nm.ID_Necesidad = n.ID_Necesidad ";
            strQuery += "AND ID_Material = " + idMaterial;
            strQuery += " ORDER BY nm.OrdenMaterial";

            try
            {
                System.Data.DataTable objDt;
                objDt = GetDataTable(strQuery);
                return objDt;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.NecesidadesDeMaterial: " + ex.Message, new Exception());
            }
           
        }


        /// <summary>
        /// Este méotdo obtendá el número de necesidades que tiene un mateiral.
        /// <returns>
        /// Devolverá un dato de tipo entero que contendrá el número de necesidades que tiene un material.
        /// </returns>
        /// </summary>
        public int TieneNecesidadesMaterial(int IDMaterial)
        {
            int numero = 0;
            // Counts link rows for the material, with the material id bound as a parameter. COUNT
            // returns one row even when nothing matches, so 0 means the material belongs to no
            // need.
            String strQuery = "SELECT COUNT(ID_Necesidad) FROM MaterialesNecesidades where ID_Material = @idMaterial";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;
            cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = IDMaterial;

            try
            {
                // Command que ejecuta la consulta y devuelve el número de necesidades que tiene el material.
                numero = Convert.ToInt32(this.ExecuteScalar(cmd));

                return numero;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.TieneNecesidadesMaterial: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Elimina una necesidad de Material.
        /// </summary>
        public int EliminarNecesidadMaterial(NecesidadMaterialDL necesidadMaterial)
        {
            string strQuery = "";
            // A link is keyed by the (need, material) pair; both ids must match for the row to be
            // removed.
            strQuery += "DELETE FROM MaterialesNecesidades " +
                        "WHERE ID_Necesidad = @idNecesidad AND ID_Material = @idMaterial";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = necesidadMaterial.ID_Necesidad;
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = necesidadMaterial.ID_Material;
                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                // Returns the affected-row count; 0 means the pair was not linked.
                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.EliminarNecesidadMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Añade una necesidad de Material.
        /// </summary>
        public int AñadirNecesidadMaterial(NecesidadMaterialDL necesidadMaterial)
        {
            string strQuery = string.Empty;
            // Creates one link row with its Cubierto flag, bound as Bit, and its OrdenMaterial.
            // OrdenMaterial is the value the read methods sort a need's materials by.
            strQuery = @"INSERT INTO MaterialesNecesidades (ID_Necesidad, ID_Material, Cubierto, OrdenMaterial, ModificadoPor) " +
            @"VALUES (@idNecesidad, @idMaterial, @cubierto, @orden, @modificadoPor)";

            // Command con la consulta
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                //Añadimos los datos a los parámetros enlazados.
                cmd.Parameters.Add("@cubierto", SqlDbType.Bit).Value = necesidadMaterial.Cubierto;
                // Parameters are matched by name, so adding them in a different order from the
                // VALUES list has no effect.
                cmd.Parameters.Add("@orden", SqlDbType.Int).Value = necesidadMaterial.Orden;
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = necesidadMaterial.ID_Necesidad;
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = necesidadMaterial.ID_Material;
                cmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = necesidadMaterial.ModificadoPor;

                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.AñadirNecesidadMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Actualiza el objeto NecesidadMAterial en la Base de Datos.
        /// </summary>
        public int ActualizarNecesidadMaterial(NecesidadMaterialDL necesidadMaterial)
        {
            string strQuery = "";
            // Changes only Cubierto, OrdenMaterial and ModificadoPor of an existing link; the
            // (need, material) pair in the WHERE clause stays fixed. Moving a link to another need
            // or material takes EliminarNecesidadMaterial followed by AñadirNecesidadMaterial.
            strQuery = @"UPDATE MaterialesNecesidades SET Cubierto = @cubierto, OrdenMaterial = @orden, ModificadoPor = @modificadoPor " +
                        "WHERE ID_Necesidad = @idNecesidad AND ID_Material = @idMaterial";
            try
            {
                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;
                //Añadimos los datos a los parámetros ya enlazados
                cmd.Parameters.Add("@cubierto", SqlDbType.Bit).Value = necesidadMaterial.Cubierto;
                cmd.Parameters.Add("@orden", SqlDbType.Int).Value = necesidadMaterial.Orden;
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = necesidadMaterial.ID_Necesidad;
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = necesidadMaterial.ID_Material;
                cmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = necesidadMaterial.ModificadoPor;

                // Command que ejecuta los datos.
                int cantRegAfectados = ExecuteNoneQuery(cmd);

                // A result of 0 means the pair did not exist, so nothing was updated.
                return cantRegAfectados;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ActualizarNecesidadMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Este método cargará todas las Necesidades que contengan almenos un material a el DataTable.
        /// </summary>
        public System.Data.DataTable CargarTodasNecesidadesMateriales()
        {
            string strQuery = "";
            // Columns are aliased to ID_NECESIDAD and NECESIDAD, so consumers must index the table
            // by those names.
            strQuery += "SELECT ID_Necesidad AS ID_NECESIDAD, Nombre AS NECESIDAD FROM Necesidades ";
            // The IN subquery keeps only needs with at least one MaterialesNecesidades row; a need
            // with three linked materials still appears once. No ORDER BY is applied.
            strQuery += "WHERE ID_Necesidad IN (SELECT DISTINCT ID_Necesidad FROM MaterialesNecesidades)";

            try
            {
                System.Data.DataTable objDt;
                //Ejecutamos la sentencia de sql
                objDt = GetDataTable(strQuery);
                return objDt;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.CargarTodasNecesidadesMateriales: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Obtiene un objeto DataTable con los datos de una necesidad dependiendo de su identificador.
        /// </summary>
        public DataTable ObtenerDatosNecesidad(int id_necesidad)
        {
            //Creamos la sentencia de consulta
            string strQuery = "";
            // Returns the full need row, including ModificadoPor. An unknown id yields an empty
            // table rather than an exception.
            strQuery += "SELECT ID_Necesidad, ID_GrupoNecesidades, Nombre, Compuesta, Orden, ModificadoPor " +
                        "FROM Necesidades " +
                        "WHERE ID_Necesidad = " + id_necesidad;
            try
            {
                //Ejecutamos la sentencia en el DataTable
                DataTable objDt = GetDataTable(strQuery);
                //Devolvemos el DataTable con los datos
                return objDt;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ObtenerDatosNecesidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene un object List<NecesidadDL> donde cargará las necesidades que esten asociadas a un grupo de necesidades.
        /// Solo obtiene los campos: ID_Necesidad, ID_GrupoNecesidades, Compuesta, Nombre.
        /// Ordenado por 'Orden'
        /// </summary>
        public List<NecesidadDL> ObtenerNecesidadesGruposOrdenado(string tipo = "")
        {
            // Fills NecesidadDL objects from one of three stored procedures chosen by tipo,
            // reading columns by position: 0 need id, 1 group id, 2 need name, 3 group name, 4
            // Compuesta. The procedure must return them in that order with matching types. Columns
            // 2 to 4 are left at the object's defaults when NULL.
            var arrayResult = new List<NecesidadDL>(); // Array de resultado.
            NecesidadDL registroActual; // Objeto que trae los datos de la consulta.
            string spName = "";
            // Only '', 'Picas' and 'Edificios' select a procedure. Any other value leaves spName
            // empty, so ExecuteReader has no command text to run and the call ends in the wrapped
            // exception.
            switch (tipo)
            {
                case "":
                    spName = "ObtenerNecesidadesGruposOrdenado";
                    break;
                case "Picas":
                    spName = "ObtenerNecesidadesPicasGruposOrdenado";
                    break;
                case "Edificios": 
                    spName = "ObtenerNecesidadesEdificiosGruposOrdenado";
                    break;

            }
            try
            {
                //Preparamos la sentecia
                SqlCommand cmd = new SqlCommand();
                // Unlike the other reader methods, this one calls SqlCommand.ExecuteReader
                // directly rather than the base helper. It therefore attaches the inherited
                // SqlConn itself and opens it through OpenSqlConnection before executing.
                cmd.Connection = SqlConn;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = spName;
                //Abrimos la conexión
                this.OpenSqlConnection();
                //Obtenemos el SqlDataReader con los datos
                SqlDataReader objSDR = cmd.ExecuteReader();
                //Comprobamos que tenga almenos un registro
                if (objSDR.HasRows)
                {
                    //Por cada registro
                    while (objSDR.Read())
                    {
                        //Creamos un nuevo objeto "NecesidadDL"
                        registroActual = new NecesidadDL();
                        //Asignamos los datos a los campos del objeto
                        registroActual.IdNecesidad = (int)objSDR.GetInt32(0);
                        // Both ids are read with GetInt32 and no NULL check, so a NULL id from the
                        // procedure throws SqlNullValueException, which the catch wraps.
                        registroActual.ID_GrupoNecesidad = (int)objSDR.GetInt32(1);
                        if (!objSDR.IsDBNull(2)) registroActual.NombreNecesidad = (string)objSDR.GetString(2);
                        if (!objSDR.IsDBNull(3)) registroActual.NombreGrupo = (string)objSDR.GetString(3);
                        // Compuesta is read through GetBoolean, so the procedure must return it as
                        // a bit column.
                        if (!objSDR.IsDBNull(4)) registroActual.Compuesta = (bool)objSDR.GetBoolean(4);
                        //Añadimos el objeto "NecesidadDL" a la lista
                        arrayResult.Add(registroActual);
                    }
                }
                // Closing the reader frees the connection for later commands on it.
                objSDR.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ObtenerNecesidadesGruposOrdenado: " + ex.Message, new Exception());
            }
            
            //Devolvemos los objetos obtenidos
            return arrayResult;
        }

        public System.Data.DataTable CargarNecesidadesMaterialesMaterial(int id_material)
        {
            string strQuery = "";
            // Returns the names of the needs linked to a material together with both link ids.
            // Unlike NecesidadesDeMaterial there is no ORDER BY, so row order is unspecified.
            strQuery += "SELECT n.Nombre, nm.ID_Necesidad, nm.ID_Material ";
            strQuery += "FROM Necesidades n, MaterialesNecesidades nm ";
            strQuery += "WHERE n.ID_Necesidad = nm.ID_Necesidad ";
            strQuery += "AND ID_Material = " + id_material;

            try
            {
                System.Data.DataTable objDt;
                //Ejecutamos la sentencia de sql
                objDt = GetDataTable(strQuery);
                return objDt;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.CargarNecesidadesMaterialesMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Retorna listado de necesidades Incompatibles segun un idNecesidad
        /// </summary>
        public List<NecesidadIncompatibleDL> GetNecesidadesIncompatibles(int id_necesidad)
        {
            // listado stays null unless the query returns rows, so a need with no
            // incompatibilities yields null, not an empty list.
            List<NecesidadIncompatibleDL> listado = null;

            try
            {
                // The need id is written into the SQL with string.Format; for id 7 the filter
                // reads 'Where ID_Necesidad = 7'.
                string consulta = string.Format(@"SELECT ID_Necesidad,ID_NecesidadIncompatible,ID_NecesidadIncompatibleProlog From NecesidadesIncompatibles Where ID_Necesidad = {0}", id_necesidad);

                DataTable dt = this.GetDataTable(consulta);

                if (dt != null && dt.Rows.Count > 0)
                {
                    listado = new List<NecesidadIncompatibleDL>();

                    foreach (DataRow dr in dt.Rows)
                    {
                        NecesidadIncompatibleDL necesidadIncompatible = new NecesidadIncompatibleDL();

                        // Each value goes through ToString and then Convert.ToInt32. A DBNull
                        // becomes an empty string, for which Convert.ToInt32 throws
                        // FormatException, so all three columns must hold values.
                        necesidadIncompatible.ID_Necesidad = System.Convert.ToInt32(dr["ID_Necesidad"].ToString());
                        necesidadIncompatible.ID_NecesidadIncompatible = System.Convert.ToInt32(dr["ID_NecesidadIncompatible"].ToString());
                        necesidadIncompatible.ID_NecesidadIncompatibleProlog = System.Convert.ToInt32(dr["ID_NecesidadIncompatibleProlog"].ToString());

                        listado.Add(necesidadIncompatible);
                    }
                }                
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.GetNecesidadesIncompatibles: " + ex.Message, new Exception());
            }

            return listado;
        }

        public List<MaterialDL> ObtenerMaterialNecesidadFamilia(int id_familia)
        {
            // Returns the distinct materials of one family that appear in at least one need link,
            // as MaterialDL objects with only id and name set. Like GetNecesidadesIncompatibles,
            // it returns null rather than an empty list when nothing matches.
            List<MaterialDL> listado = null;

            try
            {
                // DISTINCT applies to the whole (ID_Material, Nombre) row; the parentheses around
                // mn.ID_Material do not limit it to that column. A material linked to four needs
                // therefore appears once.
                string consulta = string.Format(@"SELECT DISTINCT(mn.ID_Material), m.Nombre FROM  MaterialesNecesidades mn, Materiales m WHERE mn.ID_Material = m.ID_Material AND mn.ID_Material IN (SELECT ID_Material FROM  Materiales WHERE ID_Familia = {0})", id_familia);

                DataTable dt = this.GetDataTable(consulta);

                if (dt != null && dt.Rows.Count > 0)
                {
                    listado = new List<MaterialDL>();

                    foreach (DataRow dr in dt.Rows)
                    {
                        MaterialDL material = new MaterialDL();

                        material.ID_Material = System.Convert.ToInt32(dr["ID_Material"].ToString());
                        material.Nombre_Material = dr["Nombre"].ToString();

                        listado.Add(material);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ObtenerMaterialNecesidadFamilia: " + ex.Message, new Exception());
            }

            return listado;
        }


        public List<NecesidadDL> ObtenerListaDeGrupoNecesidades()
        {
            // Reads all groups by position into NecesidadDL objects, setting only the group
            // fields. Because the list is created up front, it is empty rather than null when
            // there are no groups.
            List<NecesidadDL> listado = new List<NecesidadDL>();
            string strQuery = @"SELECT ID_GrupoNecesidades, Nombre, Orden FROM dbo.GrupoNecesidades ORDER BY Orden";

            try
            {
                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                // The using block disposes the reader even if reading throws. The explicit Close
                // inside it runs first, leaving Dispose nothing further to release.
                using (SqlDataReader objSDR = this.ExecuteReader(cmd))
                {
                    while (objSDR.Read())
                    {
                        NecesidadDL registroActual = new NecesidadDL();

                        registroActual.ID_GrupoNecesidad = (int)objSDR.GetInt32(0);

                        // GetString throws SqlNullValueException on a NULL Nombre before
                        // IsNullOrEmpty runs, so one group without a name makes the whole call
                        // fail through the catch. An empty name leaves NombreGrupo at its default.
                        if (!string.IsNullOrEmpty(objSDR.GetString(1))) registroActual.NombreGrupo = (string)objSDR.GetString(1);

                        if (!string.IsNullOrEmpty((objSDR.GetInt32(2)).ToString())) registroActual.OrdenGrupo = (int)objSDR.GetInt32(2);

                        listado.Add(registroActual);
                    }

                    objSDR.Close();
                }
                return listado;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ObtenerListaDeGrupoNecesidades: " + ex.Message, new Exception());
            }
        }

        public List<NecesidadDL> ListaNecesidadesDeGrupoNecesidad(int idGrupoNecesidad)
        {
            // Typed counterpart of SelectAllNecesidades: the group id is bound as a parameter, and
            // each row becomes a NecesidadDL with need id, group id, name, Compuesta and Orden.
            List<NecesidadDL> listado = new List<NecesidadDL>();
            string strQuery = @"SELECT ID_Necesidad, ID_GrupoNecesidades, Nombre, Compuesta, Orden FROM dbo.Necesidades WHERE ID_GrupoNecesidades = @idGrupoNecesidad ORDER BY Orden";

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                cmd.Parameters.Add("@idGrupoNecesidad", SqlDbType.Int).Value = idGrupoNecesidad;

                using (SqlDataReader objSDR = this.ExecuteReader(cmd))
                {
                    while (objSDR.Read())
                    {
                        NecesidadDL registroActual = new NecesidadDL();

                        registroActual.IdNecesidad = (int)objSDR.GetInt32(0);
                        registroActual.ID_GrupoNecesidad = (int)objSDR.GetInt32(1);
                        if (!string.IsNullOrEmpty(objSDR.GetString(2))) registroActual.NombreNecesidad = (string)objSDR.GetString(2);

                        // Compuesta is read with GetBoolean and no NULL check, so every need in
                        // the group must have a non-NULL bit value there.
                        registroActual.Compuesta = (bool)objSDR.GetBoolean(3);
                        if (!string.IsNullOrEmpty((objSDR.GetInt32(4)).ToString())) registroActual.Orden = (int)objSDR.GetInt32(4);

                        listado.Add(registroActual);
                    }

                    objSDR.Close();
                }
                return listado;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ListaNecesidadesDeGrupoNecesidad: " + ex.Message, new Exception());
            }
        }

        public BindingList<NecesidadMaterialDL> ListaGridNecesidadesMateriales(int idNecesidad)
        {
            // Builds the editable grid source for a need's materials. Every loaded item is stamped
            // with the Normal value of EstadoRegistrosEnum.
            BindingList<NecesidadMaterialDL> listado = new BindingList<NecesidadMaterialDL>();

            // Sentencia a realizar.
            try
            {
                // Although written as a LEFT JOIN, the WHERE test on ID_Necesidad drops materials
                // with no link, because their ID_Necesidad is NULL. The result holds only
                // materials linked to the need, in OrdenMaterial order.
                string strQuery = @"SELECT m.Nombre AS Nombre,
nm.ID_Necesidad,
nm.ID_Material,
nm.Cubierto AS Cubierto,
nm.OrdenMaterial AS Orden
 FROM Materiales m
 LEFT JOIN MaterialesNecesidades nm ON m.ID_Material = nm.ID_Material
 WHERE
 ID_Necesidad = @idNecesidad 
 ORDER BY nm.OrdenMaterial";

                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = idNecesidad;

                using (SqlDataReader objSDR = this.ExecuteReader(cmd))
                {
                    while (objSDR.Read())
                    {
                        NecesidadMaterialDL registroActual = new NecesidadMaterialDL();
                        if (!string.IsNullOrEmpty(objSDR.GetString(0))) registroActual.Nombre = (String)objSDR.GetString(0);
                        // The need and material ids come from the link table. Given the join
                        // filter, they hold values in every returned row.
                        registroActual.ID_Necesidad = (int)objSDR.GetInt32(1);
                        registroActual.ID_Material = (int)objSDR.GetInt32(2);
                        // Cubierto is read without a NULL check, so each link row must have a
                        // value in that column.
                        registroActual.Cubierto = (bool)objSDR.GetBoolean(3);
                        if (!string.IsNullOrEmpty((objSDR.GetInt32(4)).ToString())) registroActual.Orden = (int)objSDR.GetInt32(4);

                        registroActual.Estado = (int)ObsaVio.Enums.EstadoRegistrosEnum.Normal;

                        listado.Add(registroActual);
                    }

                    objSDR.Close();
                }
                return listado;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ListaGridNecesidadesMateriales: " + ex.Message, new Exception());
            }
        }

        public BindingList<NecesidadIncompatibleDL> DataReaderNecesidadesIncompatiblesToList(int idNecesidad)
        {
            // Maps each reader row onto NecesidadIncompatibleDL by reflection. Every public
            // property except Estado is looked up as a column of the same name, so the query must
            // return a column for each such property, or objSDR[name] throws
            // IndexOutOfRangeException.
            BindingList<NecesidadIncompatibleDL> listado = new BindingList<NecesidadIncompatibleDL>();

            // Sentencia a realizar.
            try
            {
                // The join on ni.ID_NecesidadIncompatible makes Nombre the name of the
                // incompatible need, not of the need passed in. For need 5 stored as incompatible
                // with 8, the row carries need 8's name.
                string strQuery = @"SELECT n.Nombre, ni.ID_Necesidad, ni.ID_NecesidadIncompatibleProlog ,ni.ID_NecesidadIncompatible, ni.ModificadoPor FROM NecesidadesIncompatibles ni, Necesidades n WHERE ni.ID_NecesidadIncompatible = n.ID_Necesidad AND ni.ID_Necesidad = @idNecesidad";

                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = idNecesidad;

                using (SqlDataReader objSDR = this.ExecuteReader(cmd))
                {
                    while (objSDR.Read())
                    {
                        NecesidadIncompatibleDL registroActual = new NecesidadIncompatibleDL();
                        foreach (PropertyInfo propiedad in registroActual.GetType().GetProperties())
                        {
                            // Estado is not a column; it is set to Normal for each loaded row.
                            if (propiedad.Name == "Estado")
                            {
                                //Asignamos el Estado
                                propiedad.SetValue(registroActual, (int)ObsaVio.Enums.EstadoRegistrosEnum.Normal, null);
                            }
                            else
                            {
                                //Asignamos el valor de la propiedad
                                if (!objSDR[propiedad.Name].Equals(DBNull.Value))
                                {
                                    // SetValue receives the raw column value, so each property's
                                    // type must match the SQL type, for example int for an int
                                    // column; a mismatch throws ArgumentException. Columns holding
                                    // DBNull are skipped and leave the property at its default.
                                    propiedad.SetValue(registroActual, objSDR[propiedad.Name], null);
                                }
                            }
                        }
                        // The item is added only after all its properties are set, so BindingList
                        // change listeners see it complete.
                        listado.Add(registroActual);
                    }

                    objSDR.Close();
                }
                return listado;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.DataReaderNecesidadesIncompatiblesToList: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Lista de todas las necesidades.
        /// </summary>
        public BindingList<NecesidadVentanaDL> ListaNecesidades()
        {
            BindingList<NecesidadVentanaDL> listado = new BindingList<NecesidadVentanaDL>();
            try
            {
                // Lists every need as id and name only, in Orden order, with each item starting in
                // the Normal state.
                string strQuery = @"SELECT ID_Necesidad, Nombre FROM Necesidades ORDER BY Orden";

                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                using (SqlDataReader objSDR = this.ExecuteReader(cmd))
                {
                    while (objSDR.Read())
                    {
                        NecesidadVentanaDL registro = new NecesidadVentanaDL();
                        registro.ID_Necesidad = (int)objSDR.GetInt32(0);
                        // Nombre is checked for DBNull by column name before GetString(1) reads
                        // the same column, so a need without a name keeps the default Nombre
                        // instead of throwing.
                        if (objSDR["Nombre"] != DBNull.Value) registro.Nombre = (string)objSDR.GetString(1);
                        registro.Estado = (int)ObsaVio.Enums.EstadoRegistrosEnum.Normal;

                        listado.Add(registro);
                    }

                    objSDR.Close();
                }
                return listado;
            }
            catch (Exception exc)
            {
                throw new Exception("NecesidadesDAL.ListaNecesidades: " + exc.Message, new Exception());
            }
        }

        /// <summary>
        /// Lista de todas las necesidades.
        /// </summary>
        public List<int> ListaNecesidades(string strOuery)
        {
            // Runs whatever SQL the caller passes and collects the first column of every row as an
            // int. The statement must put a non-NULL integer column first, or GetInt32 throws. It
            // shares its name with the parameterless ListaNecesidades and its error prefix.
            List<int> listaNecesidades = new List<int>();
            try
            {
                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strOuery;

                using (SqlDataReader objSDR = this.ExecuteReader(cmd))
                {
                    while (objSDR.Read())
                    {
                        listaNecesidades.Add(objSDR.GetInt32(0));
                    }

                    objSDR.Close();
                }
                return listaNecesidades;
            }
            catch (Exception exc)
            {
                throw new Exception("NecesidadesDAL.ListaNecesidades: " + exc.Message, new Exception());
            }
        }

        /// <summary>
        /// Retorna un int que nos indica si la Necesidad tiene Material asociado
        /// </summary>
        public int TieneMaterial(int id_necesidad)
        {
            int cantidad = 0;

            // COUNT yields one row even when nothing matches, so 0 means the need has no linked
            // materials.
            string strQuery = string.Format(@"SELECT COUNT(ID_Necesidad) FROM MaterialesNecesidades WHERE ID_Necesidad = {0}", id_necesidad);

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                cantidad = System.Convert.ToInt32(this.ExecuteScalar(cmd));

                return cantidad;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.TieneMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Retorna un int que nos indica si una Necesidad tiene Necesidades incompatibles
        /// </summary>
        public int TieneIncompatibles(int id_necesidad)
        {
            int cantidad = 0;

            // Counts only rows where the need is the first member of a pair; rows that name it as
            // ID_NecesidadIncompatible are not counted. For a stored pair (8, 5), the call for
            // need 5 gets nothing from that pair.
            string strQuery = string.Format(@"SELECT COUNT(ID_Necesidad) FROM NecesidadesIncompatibles WHERE ID_Necesidad = {0}", id_necesidad);

            // Command con la consulta.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strQuery;

            try
            {
                cantidad = System.Convert.ToInt32(this.ExecuteScalar(cmd));

                return cantidad;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.TieneIncompatibles: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Retorna el nombre de una Necesidad segun el iD
        /// </summary>
        public string ObtenerNombreNecesidad(int id_necesidad)
        {
            string nombre = string.Empty;

            string strQuery = string.Format(@"SELECT Nombre FROM Necesidades WHERE ID_Necesidad = {0}", id_necesidad);

            try
            {
                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                // ToString turns a DBNull name into an empty string. If ExecuteScalar returns null
                // because no need has the id, ToString throws and the catch wraps the error.
                nombre = this.ExecuteScalar(cmd).ToString();               
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ObtenerNombreNecesidad: " + ex.Message, new Exception());
            }

            return nombre;
        }

        /// <summary>
        /// Retorna el nombre de un Grupo de Necesidades segun el iD
        /// </summary>
        public string ObtenerNombreGrupoNecesidades(int id_grupoNecesidad)
        {
            string nombre = string.Empty;

            string strQuery = string.Format(@"SELECT Nombre FROM GrupoNecesidades WHERE ID_GrupoNecesidades = {0}", id_grupoNecesidad);

            try
            {
                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                // Follows the same null and DBNull behaviour as ObtenerNombreNecesidad, applied to
                // GrupoNecesidades.
                nombre = this.ExecuteScalar(cmd).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.ObtenerNombreGrupoNecesidades: " + ex.Message, new Exception());
            }

            return nombre;
        }

        /// <summary>
        /// Método que devuelve un número.  
        /// Verifica si la necesidad esta asociada a algún tipo de relación de reglas.
        /// </summary>
        public int NecesidadAsociada_A_ReglasCondiciones(int pIDNecesidad)
        {
            try
            {
                // Builds the numeric list for the IN clause from four TipoRelacionEnum members,
                // each converted with Convert.ToInt16 and joined with commas; members with values
                // 2 and 9 would contribute '2,9'. Convert.ToInt16 throws OverflowException for a
                // member value outside the Int16 range.
                string tiposRelacion = Convert.ToInt16(Enums.TipoRelacionEnum.Necesidad_Compatibilidad_Material).ToString() + "," +
                                       Convert.ToInt16(Enums.TipoRelacionEnum.Necesidad_Compatibilidad_Material_TipoMaterial).ToString() + "," +                                       
                                       Convert.ToInt16(Enums.TipoRelacionEnum.Admision_Compatibilidad_Material_TipoMaterial).ToString() + "," +
                                       Convert.ToInt16(Enums.TipoRelacionEnum.Publicacion_Compatibilidad_Material_TipoMaterial).ToString();

                int numero = 0;

                // The type list is spliced into the SQL with string.Format, while the need id
                // stays a bound parameter. Inner joins walk Reglas_Condiciones to Reglas to
                // Relaciones and count the conditions whose rule belongs to a relation of one of
                // those types.
                string strQuery = string.Format(@" 
							SELECT COUNT(rc.id) numero  
                                                    FROM Reglas_Condiciones rc 
                                                		INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
                                                		INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                                	WHERE rc.ID_Necesidad = @idNecesidad
                                                		AND rel.ID_Tipo_Relacion in ({0})", tiposRelacion);


                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = (pIDNecesidad.Equals(string.Empty))
                       ? (object)DBNull.Value
                       : pIDNecesidad;

                // Command que ejecuta la consulta y devuelve el número de condiciones de reglas asociadas.
                numero = Convert.ToInt32(this.ExecuteScalar(cmd));

                // A result above zero means at least one rule condition of those relation types
                // refers to the need.
                return numero;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.NecesidadAsociada_A_ReglasCondiciones: " + ex.Message, new Exception());
            }
        }
     
        /// <summary>
        /// Método que devuelve un número.  
        /// Verifica si el grupo de necesidades esta asociado a algún tipo de relación de reglas.
        /// </summary>
        public int GrupoNecesidadAsociada_A_ReglasCondiciones(int pIDGrupoNecesidad)
        {
            try
            {
                // Uses five relation types, a different set from the need check above.
                // Necesidad_Compatibilidad_TipoMaterial and Necesidad_Compatibilidad_Grupos are
                // included; Necesidad_Compatibilidad_Material_TipoMaterial is not.
                string tiposRelacion = Convert.ToInt16(Enums.TipoRelacionEnum.Necesidad_Compatibilidad_Material).ToString() + "," +
                                       Convert.ToInt16(Enums.TipoRelacionEnum.Necesidad_Compatibilidad_TipoMaterial).ToString() + "," +
                                       Convert.ToInt16(Enums.TipoRelacionEnum.Necesidad_Compatibilidad_Grupos).ToString() + "," +
                                       Convert.ToInt16(Enums.TipoRelacionEnum.Admision_Compatibilidad_Material_TipoMaterial).ToString() + "," +
                                       Convert.ToInt16(Enums.TipoRelacionEnum.Publicacion_Compatibilidad_Material_TipoMaterial).ToString();

                int numero = 0;

                // Uses the same join chain as the need version, but filters on rc.ID_GrupoNeces,
                // the condition's group column.
                string strQuery = string.Format(@" 
							SELECT COUNT(rc.id) numero  
                                                    FROM Reglas_Condiciones rc 
                                                		INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
                                                		INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                                	WHERE rc.ID_GrupoNeces = @idGrupoNeces
                                                		AND rel.ID_Tipo_Relacion in ({0})", tiposRelacion);

                
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;
                cmd.Parameters.Add("@idGrupoNeces", SqlDbType.Int).Value = (pIDGrupoNecesidad.Equals(string.Empty))
                       ? (object)DBNull.Value
                       : pIDGrupoNecesidad;

                // Command que ejecuta la consulta y devuelve el número de condiciones de reglas asociadas.
                numero = Convert.ToInt32(this.ExecuteScalar(cmd));

                // A result above zero means rule conditions of those types still reference the
                // group.
                return numero;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.GrupoNecesidadAsociada_A_ReglasCondiciones: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que devuelve un número.  
        /// Verifica si la necesidad esta asociada a algún tipo de ubicación de trafos.
        /// </summary>
        public int NecesidadAsociada_A_PosicionTrafoCBT(int idNecesidad)
        {
            try
            {
                int numero = 0;

                // Counts PosicionTrafoCbt rows for the need; 0 means no position references it.
                string strQuery = @" SELECT COUNT(Id_Necesidad) 
                                     FROM PosicionTrafoCbt 
                                     WHERE Id_Necesidad = @idNecesidad";


                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = (idNecesidad.Equals(string.Empty))
                       ? (object)DBNull.Value
                       : idNecesidad;

                // Command que ejecuta la consulta y devuelve el número de posiciones asociadas a la necesidad.
                numero = Convert.ToInt32(this.ExecuteScalar(cmd));

                return numero;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.NecesidadAsociada_A_PosicionTrafoCBT: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que devuelve un número.  
        /// Verifica si la necesidad esta asociada a algún material no sustituible.
        /// </summary>
        public int NecesidadAsociada_A_MaterialesNoSustituibles(int idNecesidad)
        {
            try
            {
                int numero = 0;

                // Counts MaterialesNoSustituibles rows for the need; 0 likewise means none
                // references it.
                string strQuery = @" SELECT COUNT(ID_Necesidad)
                                     FROM MaterialesNoSustituibles
                                     WHERE ID_Necesidad = @idNecesidad";


                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = (idNecesidad.Equals(string.Empty))
                       ? (object)DBNull.Value
                       : idNecesidad;

                // Command que ejecuta la consulta y devuelve el número de materiales no sustituibles asociados a la necesidad.
                numero = Convert.ToInt32(this.ExecuteScalar(cmd));

                return numero;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.NecesidadAsociada_A_MaterialesNoSustituibles: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Retorna listado con las Necesidades Trafos
        /// </summary>
        public List<int> NecesidadesTrafos()
        {
            var listado = new List<int>();

            // Selects from the table-valued function dbo.NecesidadesTrafos and keeps only the
            // first column as an int. Any other columns are ignored, and a NULL first value makes
            // GetInt32 throw.
            string strQuery = @"SELECT * from dbo.NecesidadesTrafos()";
            try
            {
                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                using (SqlDataReader objSDR = this.ExecuteReader(cmd))
                {
                    while (objSDR.Read())
                    {
                        listado.Add(objSDR.GetInt32(0));
                    }

                    objSDR.Close();
                }

                return listado;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.NecesidadesTrafos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Retorna listado con las Necesidades Cuadros BT
        /// </summary>
        public List<int> NecesidadesCuadrosBT()
        {
            var listado = new List<int>();

            // Follows the same pattern with dbo.NecesidadesCuadrosBT. An empty function result
            // gives an empty list, not null.
            string strQuery = @"SELECT * from dbo.NecesidadesCuadrosBT()";
            try
            {
                // Command con la consulta.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strQuery;

                using (SqlDataReader objSDR = this.ExecuteReader(cmd))
                {
                    while (objSDR.Read())
                    {
                        listado.Add(objSDR.GetInt32(0));
                    }

                    objSDR.Close();
                }

                return listado;
            }
            catch (Exception ex)
            {
                throw new Exception("NecesidadesDAL.NecesidadesCuadrosBT: " + ex.Message, new Exception());
            }
        }
    }
}
