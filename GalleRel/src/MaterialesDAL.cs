/*
 * Serves as the data layer for a materials catalogue, sending every read and write to SQL Server
 * either through inherited helpers (GetDataTable, ExecuteScalar, ExecuteNoneQuery, ExecuteReader)
 * or through commands bound to the inherited SqlConn and opened with OpenSqlConnection. Flat
 * lookups return DataTables, counts or single values. The tree-shaped readers pass a SqlDataReader
 * by ref to private Convert_ methods, which group the joined rows by ID into nested objects.
 * Insert methods expect the caller to supply the new key, taken first from the matching MAX-based
 * ID helper. The function-check methods read an argument list from the Funciones table, replace
 * each listed entity ID with the caller's preferred value, and build a database function call.
 * They format each argument by the entity type held in the dtEntidades cache, which the first such
 * call fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using NorveVia;
using System.ComponentModel;
using ObsaVio;
using TorsaLia;
using System.Globalization;

namespace GalleRel
{
    /// <summary>
    /// Data access for the materials catalogue: chapters, lines, families, models, materials,
    /// non-substitutable material rules, transformer positions and the database functions that
    /// check whether components fit. Every public method wraps a failure in a new Exception whose
    /// message starts with "Materiales_DAL.&lt;method&gt;: " and whose inner exception is an empty
    /// Exception. The original exception type and stack trace therefore never reach the caller;
    /// only its message does.
    /// </summary>
    public class MaterialesDAL : BaseDAL
    {
        /// <summary>
        /// Cache of entity IDs and their Tipo_Entidad, shared by every method that builds a
        /// database-function call. It starts empty and is filled from EntidadesDAL the first time
        /// any of those methods runs. After that it is reused for the life of this instance, so
        /// entity types added later are not seen.
        /// </summary>
        DataTable dtEntidades = new DataTable();
        /// <summary>
        /// Supplies the entity-type table that fills dtEntidades. It is created with each
        /// MaterialesDAL and is used only when the cache still has no rows, so it normally runs
        /// once per instance.
        /// </summary>
        EntidadesDAL entidadesDAL = new EntidadesDAL();

        /// <summary>
        /// Does no work: both fields are set by their initializers, and the connection used by the
        /// methods below comes from the base class through SqlConn.
        /// </summary>
        public MaterialesDAL()
        {
        }

        #region Capitulos y líneas

        /// <summary>
        /// Obtener Nombres y ordenes de todos los Capitulos
        /// </summary>
        public DataTable ObtenerCapitulos()
        {
            // Rows come back sorted by Orden, so callers get chapters in display order without
            // sorting again.
            string strSelect = "SELECT ID_Capitulo, Nombre, Orden FROM Capitulos ORDER BY Orden";

            try
            {
                // Uses the GetDataTable overload that takes the SQL text directly, because the
                // statement has no parameters. A failure inside the helper is caught below and
                // reaches the caller with only its message kept.
                DataTable DT = GetDataTable(strSelect);

                return DT;
            }
            catch (Exception ex)
            {
                // The message is kept but the original exception is replaced by an empty inner
                // Exception; this wrapping is repeated in every method of the class.
                throw new Exception("Materiales_DAL.ObtenerCapitulos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Loads chapters with their lines and families as a tree. A pIDCapitulo of 0 means all
        /// chapters; any other value filters to that one chapter. Because both joins are inner
        /// joins, a chapter with no lines, or a line with no families, is left out of the result.
        /// Returns null, not an empty list, when nothing matches.
        /// </summary>
        public List<Presupuestos_UI> ObtenerListaCapitulos(int pIDCapitulo = 0)
        {
            // Stays null unless the converter finds rows. That is how the method returns null
            // rather than an empty list when no chapter has both a line and a family.
            List<Presupuestos_UI> listaCapitulosDL = null;

            // This command is bound to the inherited SqlConn because it is run here with
            // cmd.ExecuteReader and not through a base helper, so the connection has to be opened
            // explicitly before it executes.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;
            string sqlCommand = "";

            // Si el ID a buscar es 0. A obtener todos
            if (pIDCapitulo == 0)
            {
                // Every column gets a prefix alias (c_, l_, f_). Convert_DT_To_CapitulosDL looks
                // columns up by these exact names, so renaming an alias breaks the conversion.
                sqlCommand = @"SELECT c.ID_Capitulo c_ID_Capitulo, c.Nombre c_Nombre, c.Orden c_Orden, c.ModificadoPor c_ModificadoPor, 
 l.ID_Capitulo l_ID_Capitulo, l.ID_Linea l_ID_Linea, l.ModificadoPor l_ModificadoPor, l.Nombre l_Nombre, l.Orden l_Orden,
 f.ID_Familia f_ID_Familia, f.ID_Linea f_ID_Linea, f.ModificadoPor f_ModificadoPor, f.Nombre f_Nombre, f.Orden f_Orden
 FROM Capitulos c 
 inner join Lineas l on c.ID_Capitulo = l.ID_Capitulo
 inner join Familias f on l.ID_Linea = f.ID_Linea
 ORDER BY c_Orden, l_Orden";
            }
            else // Si el ID es <> 0 -> a por el registro seleccionado
                sqlCommand = String.Format(@"SELECT c.ID_Capitulo c_ID_Capitulo, c.Nombre c_Nombre, c.Orden c_Orden, c.ModificadoPor c_ModificadoPor,
 l.ID_Capitulo l_ID_Capitulo, l.ID_Linea l_ID_Linea, l.ModificadoPor l_ModificadoPor, l.Nombre l_Nombre, l.Orden l_Orden,
 f.ID_Familia f_ID_Familia, f.ID_Linea f_ID_Linea, f.ModificadoPor f_ModificadoPor, f.Nombre f_Nombre, f.Orden f_Orden
 FROM Capitulos c 
 inner join Lineas l on c.ID_Capitulo = l.ID_Capitulo
 inner join Familias f on l.ID_Linea = f.ID_Linea
 where c.ID_Capitulo = {0}
 ORDER BY c_Orden, l_Orden", pIDCapitulo);

            // Hacer Select y cargar en objetos
            try
            {
                cmd.CommandText = sqlCommand;

                // Opened just before execution because the reader needs an open connection on
                // SqlConn. The reader keeps that connection busy until it is closed after the
                // conversion.
                OpenSqlConnection();

                // The reader is handed by ref to Convert_DT_To_CapitulosDL, which calls Read until
                // the rows run out. When control returns here, the reader is positioned past the
                // last row.
                SqlDataReader dataReader = cmd.ExecuteReader();
                // Rows sorted by chapter order and then line order keep the output in display
                // order. The grouping in the converter looks items up by ID, so it does not depend
                // on this ordering.
                listaCapitulosDL = Convert_DT_To_CapitulosDL(ref dataReader);
                // Closing the reader frees SqlConn for the next command that uses it directly. The
                // connection itself is not closed in this method.
                dataReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerListaCapitulos: " + ex.Message, new Exception());
            }

            // Reached only when the query and the conversion succeed. A null here means the query
            // returned no rows, for example for a chapter ID that has no line with a family.
            return listaCapitulosDL;
        }

        /// <summary>
        /// Returns the single chapter tree for an ID, or null when the ID does not exist or the
        /// chapter has no line and family.
        /// </summary>
        public Presupuestos_UI ObtenerCapitulo(int pIDCapitulo)
        {
            // Delegates to the list loader. A non-zero ID takes the filtered branch there. An ID
            // of 0 would take the unfiltered branch and return the first chapter by Orden, not an
            // empty result.
            List<Presupuestos_UI> listaCapitulosDL = ObtenerListaCapitulos(pIDCapitulo);

            if (listaCapitulosDL != null && listaCapitulosDL.Count > 0)
                return listaCapitulosDL[0];
            else
                return null;
        }

        /// <summary>
        /// Returns the next free chapter ID, computed on the client side as MAX + 1. For example, a
        /// highest ID of 7 gives 8, and an empty table gives 1. Nothing reserves the number, so two
        /// callers running at the same time can receive the same ID, and the INSERT that uses it
        /// then fails on the key.
        /// </summary>
        public int ObtenerIDMaximoCapitulos()
        {
            // The int.MinValue start value is never returned. The try block either assigns the
            // converted scalar or the catch rethrows.
            int maximoID = int.MinValue;
            // When the table is empty, the CASE returns the text '1'. SQL Server converts it to
            // int, the type of the other branch, so ExecuteScalar returns 1.
            string strSelect = "SELECT CASE WHEN MAX(ID_Capitulo) IS NULL THEN '1' ELSE MAX(ID_Capitulo) + 1 END FROM Capitulos";
            // The command is built without a connection and handed to the inherited ExecuteScalar,
            // unlike the reader-based methods, which bind SqlConn themselves.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                // Convert.ToInt32 accepts the boxed int that SQL Server returns. With a highest
                // chapter ID of 41, the CASE yields 42 and that is returned.
                maximoID = System.Convert.ToInt32(ExecuteScalar(cmd));
                return maximoID;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerIDMaximoCapitulos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// The caller must supply ID_Capitulo, usually from ObtenerIDMaximoCapitulos, because the
        /// INSERT writes the ID explicitly.
        /// </summary>
        public int AñadirCapitulos(MaterialDL materialesDL)
        {
            // Parameters are bound by name, so the order of the Add calls below does not have to
            // match the order of the columns in the INSERT.
            string strSentencia =
                    "INSERT INTO Capitulos ( ID_Capitulo, Nombre, Orden, ModificadoPor ) Values ( @id, @nombre, @orden, @modificadoPor) ";
            
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            // The ID and, below, Orden are assigned without the empty-string test that the text
            // fields get, so their values are written exactly as they stand on the object.
            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Capitulo;
            // An empty name is stored as NULL rather than as an empty string. A null name makes
            // .Equals throw, and that surfaces as a NullReferenceException outside the try block.
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Capitulo.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Capitulo;
            sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = materialesDL.Orden_Capitulo;
            // The user name follows the same empty-to-NULL rule as the chapter name, so an empty
            // ModificadoPorCapitulos leaves the column NULL rather than blank. A null value makes
            // Equals throw before the try block is reached.
            sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorCapitulos.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorCapitulos;

            try
            {
                // The row count from the inherited helper is returned as it is. The caller gets
                // the count, or the wrapped exception when SQL Server rejects the row.
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.AñadirCapitulos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the number of rows updated; 0 means no chapter has that ID.
        /// </summary>
        public int EditarCapitulos(MaterialDL materialesDL)
        {
            // Name, order and user are overwritten on every call, so the caller has to pass the
            // whole chapter as it should end up, not only the fields that changed.
            string strSentencia = @"UPDATE Capitulos SET Nombre = @nombre, Orden = @orden, ModificadoPor = @modificadoPor WHERE ID_Capitulo = @id";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            // The ID goes only into the WHERE clause. This statement never changes the chapter's
            // key, only the columns listed in SET.
            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Capitulo;
            // Uses the same empty-to-NULL handling as AñadirCapitulos for the name and, two lines
            // below, for the user.
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Capitulo.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Capitulo;
            sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = materialesDL.Orden_Capitulo;
            sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorCapitulos.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorCapitulos;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EditarCapitulos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Deletes only the chapter row. TieneLineas reports how many lines still point to it.
        /// </summary>
        public int EliminarCapitulos(int IDCapitulo)
        {
            // Returns the row count. A result of 0 tells the caller that no chapter had that ID,
            // as opposed to 1 for a deleted row.
            string strDelete = "DELETE FROM Capitulos WHERE ID_Capitulo = @id";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strDelete;

            cmd.Parameters.Add("@id", SqlDbType.Int).Value = IDCapitulo;
            try
            {
                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EliminarCapitulos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns how many lines belong to the chapter; 0 means it has none.
        /// </summary>
        public int TieneLineas(int IDCapitulo)
        {
            int intResult = 0;
            // COUNT(*) always produces exactly one row, even when nothing matches, so an unknown
            // chapter ID gives 0 and never a null scalar.
            string strSelect = "SELECT COUNT(*) FROM Lineas WHERE ID_Capitulo = @id";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            cmd.Parameters.Add("@id", SqlDbType.Int).Value = IDCapitulo;

            try
            {
                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TieneLineas: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerLineas()
        {
            try
            {
                // Lines from every chapter are returned together and sorted only by Orden. Lines
                // of different chapters that share an Orden value are therefore interleaved.
                string strSelect = "SELECT ID_Linea, ID_Capitulo, Nombre, Orden FROM Lineas ORDER BY Orden";
                DataTable DT = GetDataTable(strSelect);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerLineas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Lines of a single chapter, in Orden order; an unknown ID gives an empty table.
        /// </summary>
        public DataTable ObtenerLineasDeCapitulo(int idCapitulo)
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;

                // The chapter ID is passed as a typed Int parameter, so the statement text is the
                // same for every call and only the parameter value changes.
                string strSQL = @"SELECT ID_Linea, ID_Capitulo, Nombre, Orden FROM Lineas WHERE ID_Capitulo =  @idCapitulo order by Orden";

                cmd.CommandText = strSQL;
                cmd.Parameters.Add("@idCapitulo", SqlDbType.Int).Value = idCapitulo;
                // Uses the GetDataTable overload that takes a prepared command, so the parameter
                // collection set above goes with the query.
                DataTable DT = GetDataTable(cmd);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerLineasDeCapitulo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Next free line ID as MAX + 1, or 1 on an empty table; see ObtenerIDMaximoCapitulos for
        /// the same rule.
        /// </summary>
        public int ObtenerIDMaximoLineas()
        {
            int maximoID = Int32.MinValue;
            // SQL Server converts the '1' text branch to int because the other branch is an int
            // expression. With a highest line ID of 12, this returns 13.
            string strSelect = @"SELECT CASE WHEN MAX(ID_Linea) IS NULL THEN '1' ELSE MAX(ID_Linea) + 1 END FROM Lineas";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                maximoID = System.Convert.ToInt32(ExecuteScalar(cmd));
                return maximoID;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerIDMaximoLineas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// ID_Linea, ID_Capitulo and Orden are numeric. Comparing them with string.Empty is always
        /// false, so their values are always sent; only Nombre and ModificadoPor can become NULL.
        /// </summary>
        public int AñadirLineas(MaterialDL materialesDL)
        {
            string strSentencia =
                    "INSERT INTO Lineas ( ID_Linea, ID_Capitulo, Nombre, Orden, ModificadoPor ) Values ( @id, @id_capitulo, @nombre, @orden, @modificadoPor) ";
            
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Linea.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ID_Linea;
            // The chapter ID ties the new line to its chapter. It is written as given, so whether
            // an unknown chapter ID is accepted is decided by the database, not by this method.
            sqlCommand.Parameters.Add("@id_capitulo", SqlDbType.Int).Value = materialesDL.ID_Capitulo.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ID_Capitulo;
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Linea.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Linea;
            sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = materialesDL.Orden_Linea.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Orden_Linea;
            sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorLineas.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorLineas;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.AñadirLineas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Can also move the line to another chapter, because ID_Capitulo is part of the SET.
        /// </summary>
        public int EditarLineas(MaterialDL materialesDL)
        {
            // ID_Linea appears only in the WHERE clause, so the line's key stays fixed while its
            // chapter, name, order and user are all replaced.
            string strSentencia = @"UPDATE Lineas SET ID_Capitulo = @id_capitulo, Nombre = @nombre, Orden = @orden, ModificadoPor = @modificadoPor WHERE ID_Linea = @id";
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Linea.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ID_Linea;
            sqlCommand.Parameters.Add("@id_capitulo", SqlDbType.Int).Value = materialesDL.ID_Capitulo.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ID_Capitulo;
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Linea.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Linea;
            sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = materialesDL.Orden_Linea.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Orden_Linea;
            sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorLineas.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorLineas;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EditarLineas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Deletes one line by ID and returns the number of rows removed. The statement touches
        /// only Lineas. TieneFamilias counts the families that still point at the line.
        /// </summary>
        public int EliminarLineas(int IDLinea)
        {
            string strDelete = "DELETE FROM Lineas WHERE ID_Linea = @id";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strDelete;

            cmd.Parameters.Add("@id", SqlDbType.Int).Value = IDLinea;
            try
            {
                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EliminarLineas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns how many families belong to the line; 0 means it has none.
        /// </summary>
        public int TieneFamilias(int IDLinea)
        {
            int intResult = 0;
            // COUNT(*) over Familias filtered by line always returns one row. The result is 0 both
            // for an unknown line and for a line that has no families.
            string strSelect = "SELECT COUNT(*) FROM Familias WHERE ID_Linea = @id";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            cmd.Parameters.Add("@id", SqlDbType.Int).Value = IDLinea;

            try
            {
                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TieneFamilias: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns only ID_Linea and Nombre for every line, sorted by Orden across all chapters, so
        /// lines of different chapters with the same Orden are interleaved.
        /// </summary>
        public DataTable SelectNombreLineas()
        {
            string strSelect = "SELECT ID_Linea , Nombre FROM Lineas ORDER BY Orden";
            try
            {
                DataTable DT = GetDataTable(strSelect);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.SelectNombreLineas: " + ex.Message, new Exception());
            }
        }
        #endregion

        #region Familias

        public DataTable ObtenerFamilias()
        {
            try
            {
                // Families of every line are returned together, sorted only by Orden, so families
                // from different lines that share an Orden value are interleaved.
                string strSelect = "SELECT ID_Familia, ID_Linea, Nombre, Orden FROM Familias ORDER BY Orden";
                DataTable DT = GetDataTable(strSelect);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerFamilias: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// The LEFT JOIN keeps families whose line is missing; those rows come back with a NULL
        /// Linea.
        /// </summary>
        public DataTable SelectAnalisisFamilias()
        {
            try
            {
                // Only the line name comes from Lineas. The family's ID, name and order come from
                // Familias, with the two names aliased as Linea and Familia.
                string strSelect = @"SELECT f.ID_Familia, l.Nombre AS Linea, f.Nombre AS Familia, f.Orden 
 FROM Familias f
 LEFT JOIN Lineas l ON f.ID_Linea = l.ID_Linea
 ORDER BY Orden";
                DataTable DT = GetDataTable(strSelect);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.SelectAnalisisFamilias: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerFamiliasDeLinea(int idLinea)
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;

                // Filtered by line through a typed parameter and sorted by Orden within that line.
                // An unknown line ID gives an empty table, not an error.
                string strSQL = @"SELECT ID_Familia, ID_Linea, Nombre, Orden FROM Familias WHERE ID_Linea =  @idLinea ORDER by Orden";

                cmd.CommandText = strSQL;
                cmd.Parameters.Add("@idLinea", SqlDbType.Int).Value = idLinea;
                DataTable DT = GetDataTable(cmd);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerFamiliasDeLinea: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Next free family ID as MAX + 1, or 1 on an empty table.
        /// </summary>
        public int ObtenerIDMaximoFamilias()
        {
            int maximoID = Int32.MinValue;
            // Same MAX + 1 rule as the chapter and line helpers. A highest family ID of 20 gives
            // 21, and an empty Familias table gives 1.
            string strSelect = @"SELECT CASE WHEN MAX(ID_Familia) IS NULL THEN '1' ELSE MAX(ID_Familia) + 1 END FROM Familias";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                maximoID = System.Convert.ToInt32(ExecuteScalar(cmd));
                return maximoID;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerIDMaximoFamilias: " + ex.Message, new Exception());
            }
        }

        public int AñadirFamilias(MaterialDL materialesDL)
        {
            string strSentencia = @"INSERT INTO Familias ( ID_Familia, ID_Linea, Nombre, Orden, ModificadoPor ) Values ( @id, @id_linea, @nombre, @orden, @modificadoPor) ";
            
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            // The ID, the line and, below, the order are written without the empty-string test.
            // Only the name and the user can therefore become NULL in a new family row.
            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Familia;
            sqlCommand.Parameters.Add("@id_linea", SqlDbType.Int).Value = materialesDL.ID_Linea;
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Familia.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Familia;
            sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = materialesDL.Orden_Familia;
            sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorFamilias.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorFamilias;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.AñadirFamilias: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Can move the family to another line through ID_Linea.
        /// </summary>
        public int EditarFamilias(MaterialDL materialesDL)
        {
            string strSentencia = @"UPDATE Familias SET ID_Linea = @id_linea, Nombre = @nombre, Orden = @orden, ModificadoPor = @modificadoPor WHERE ID_Familia = @id";
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            // ID_Familia selects the row. The line, name, order and user are replaced with the
            // object's current values, so one call can move a family and rename it.
            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Familia;
            sqlCommand.Parameters.Add("@id_linea", SqlDbType.Int).Value = materialesDL.ID_Linea;
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Familia.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Familia;
            sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = materialesDL.Orden_Familia;
            sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorFamilias.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorFamilias;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EditarFamilias: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Deletes one family by ID and returns the row count. TieneMaterialesFamilia and
        /// Familia_Asociada_A_MaterialesNoSustituibles count the rows in other tables that still
        /// refer to it.
        /// </summary>
        public int EliminarFamilias(int IDFamilia)
        {
            string strDelete = "DELETE FROM Familias WHERE ID_Familia = @id";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strDelete;

            cmd.Parameters.Add("@id", SqlDbType.Int).Value = IDFamilia;
            try
            {
                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EliminarFamilias: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns how many materials belong to the family.
        /// </summary>
        public int TieneMaterialesFamilia(int IDFamilia)
        {
            int intResult = 0;
            // COUNT(*) yields a single row whatever matches, so a family with no materials and an
            // unknown family ID both give 0.
            string strSelect = @"SELECT COUNT(*) FROM Materiales WHERE ID_Familia = @id";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            cmd.Parameters.Add("@id", SqlDbType.Int).Value = IDFamilia;

            try
            {
                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TieneMaterialesFamilia: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns only ID and name of the families of one line, sorted by Orden. An unknown line
        /// ID gives an empty table.
        /// </summary>
        public DataTable SelectNombresFamilias(int idLinea)
        {
            DataTable DT = null;
            string strSelect = @"SELECT ID_Familia, Nombre FROM Familias WHERE ID_Linea = @idLinea ORDER BY Orden ";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;
            cmd.Parameters.Add("@idLinea", SqlDbType.Int).Value = idLinea;
            try
            {
                DT = GetDataTable(cmd);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.SelecNombresFamilias: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// If no family has that name, ExecuteScalar returns null and Convert.ToInt32 turns it into
        /// 0. If several families share the name, the ID from the first row returned is used.
        /// </summary>
        public int ObtenerIDFamilia(string nombreFamilia)
        {
            int idFamilia = 0;
            // The name is compared with = against a VarChar parameter, so case and trailing spaces
            // are matched according to the column's collation and SQL Server's padding rules, not
            // by exact byte comparison.
            string strSelect = @"SELECT ID_Familia FROM Familias WHERE Nombre = @nombre";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            cmd.Parameters.Add("@nombre", SqlDbType.VarChar).Value = nombreFamilia;
            try
            {
                idFamilia = System.Convert.ToInt32(ExecuteScalar(cmd));
                return idFamilia;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerIDFamilia: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts non-substitutable rules that refer to the family. The int is sent as a VarChar
        /// parameter and converted back by SQL Server when it is compared.
        /// </summary>
        public int Familia_Asociada_A_MaterialesNoSustituibles(int idFamilia)
        {
            int numFamilias = 0;
            // COUNT(ID_Familia) counts only rows whose ID_Familia is not NULL. The WHERE clause
            // already keeps only rows equal to the given ID, so the count is the number of
            // matching rules.
            string strSelect = @"SELECT COUNT(ID_Familia) FROM MaterialesNoSustituibles WHERE ID_Familia = @idFamilia";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            cmd.Parameters.Add("@idFamilia", SqlDbType.VarChar).Value = idFamilia;
            try
            {
                numFamilias = System.Convert.ToInt32(ExecuteScalar(cmd));
                return numFamilias;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.Familia_Asociada_A_MaterialesNoSustituibles: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts rules where the material appears either as the material or as the building
        /// material.
        /// </summary>
        public int Material_Asociado_A_MaterialesNoSustituibles(int idMaterial)
        {
            int numMateriales = 0;
            // One parameter feeds both sides of the OR. A rule that names the material in both
            // columns is still one row, so it is counted once.
            string strSelect = @"SELECT COUNT(*) FROM MaterialesNoSustituibles WHERE Id_Material = @idMaterial or Id_MaterialEdificio = @idMaterial";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            // Sent as VarChar like the family check above, and converted back to int by SQL Server
            // when it is compared with the two integer columns.
            cmd.Parameters.Add("@idMaterial", SqlDbType.VarChar).Value = idMaterial;
            try
            {
                numMateriales = System.Convert.ToInt32(ExecuteScalar(cmd));
                return numMateriales;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.Material_Asociado_A_MaterialesNoSustituibles: " + ex.Message, new Exception());
            }
        }

        #endregion

        #region Modelos

        /// <summary>
        /// Next free model ID as MAX + 1, or 1 on an empty table. The command has no CommandType
        /// set, so it runs with the SqlCommand default, Text.
        /// </summary>
        public int ObtenerMaxIDModelos()
        {
            SqlCommand cmd = new SqlCommand();
            // A highest model ID of 9 gives 10. An empty Modelos table gives 1 through the '1'
            // branch, which SQL Server converts to int.
            string sql = "select case when max(ID_Modelo) is null then '1' else max(ID_Modelo) + 1 end from Modelos";
            cmd.CommandText = sql;
            try
            {
                int maximaID = System.Convert.ToInt32(ExecuteScalar(cmd));
                return maximaID;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerMaxIDModelos: " + ex.Message, new Exception());
            }
        }

        public DataTable SelectAllModelos()
        {
            // Models are sorted alphabetically by Nombre. The model insert and update in this
            // class write no order column, so the name is the only sort key used here.
            string sql = "SELECT ID_Modelo, Nombre FROM Modelos ORDER BY Nombre";
            try
            {
                DataTable DT = GetDataTable(sql);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.SelectAllModelos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns how many materials use the model.
        /// </summary>
        public int TieneMaterialesModelo(int IDModelo)
        {
            int intResult = 0;
            // COUNT(ID_Modelo) skips NULL model IDs. With the WHERE filter, every counted row
            // already holds the given ID, so the result is the number of materials using the
            // model.
            string strSelect = @"SELECT COUNT(ID_Modelo) FROM Materiales where ID_Modelo = @idModelo";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            cmd.Parameters.Add("@idModelo", SqlDbType.Int).Value = IDModelo;

            try
            {
                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TieneMaterialesModelo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Takes a whole MaterialDL but uses only its ID_Modelo. No dependent materials are checked
        /// here; TieneMaterialesModelo gives that count separately.
        /// </summary>
        public int DeleteModelo(MaterialDL materialesDL)
        {
            string sql = "DELETE From Modelos WHERE ID_Modelo = @id";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            cmd.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Modelo;
            try
            {
                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.DeleteModelo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// The caller supplies ID_Modelo, normally from ObtenerMaxIDModelos.
        /// </summary>
        public int InsertModelo(MaterialDL materialesDL)
        {
            string strSentencia =
                    "INSERT INTO Modelos ( ID_Modelo, Nombre, ModificadoPor) VALUES (@id,@nombre, @modificadoPor) ";
            
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            // ID_Modelo is sent as it stands, while the name and the user are turned into NULL
            // when they hold an empty string. A null in either makes Equals throw before the try
            // block.
            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Modelo;
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Modelo.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Modelo;
            sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorModelos.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorModelos;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertModelo: " + ex.Message, new Exception());
            }
        }

        public int UpdateAllModelo(MaterialDL materialesDL)
        {
            // Replaces the name and the user of one model. The returned count is 0 when no model
            // has the given ID.
            string strSentencia = @"UPDATE Modelos SET Nombre = @nombre, ModificadoPor = @modificadoPor WHERE ID_Modelo = @id";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Modelo;
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Modelo.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Modelo;
            sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorModelos.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorModelos;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.UpdateAllModelo: " + ex.Message, new Exception());
            }
        }
        #endregion

        #region Materiales

        /// <summary>
        /// Next free material ID as MAX + 1, or 1 on an empty table.
        /// </summary>
        public int ObtenerMaxIDMaterial()
        {
            SqlCommand cmd = new SqlCommand();
            // A highest material ID of 150 gives 151, and an empty Materiales table gives 1. The
            // CASE returns a single row in both cases.
            string sql = "SELECT CASE WHEN MAX(ID_Material) IS NULL THEN '1' ELSE MAX(ID_Material) + 1 END FROM Materiales";
            cmd.CommandText = sql;
            try
            {
                int maximoID = System.Convert.ToInt32(ExecuteScalar(cmd));
                return maximoID;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerMaxIDMaterial: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerMateriales()
        {
            // Returns only the ID and name of every material, ordered by the material's Orden
            // across all families. Materials of different families that share an Orden are
            // interleaved.
            string sql = "SELECT ID_Material, Nombre FROM Materiales ORDER BY Orden ";
            try
            {
                DataTable dt = GetDataTable(sql);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerMateriales: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// SELECT * returns every column of Materiales, including the Dibujo, Esquema, Plano and
        /// Imagen text columns that the narrower lists in this class leave out.
        /// </summary>
        public DataTable ObteneTodosrMateriales()
        {
            string sql = "SELECT * FROM Materiales";
            try
            {
                DataTable dt = GetDataTable(sql);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerTodosMateriales: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// LEFT JOINs keep materials whose family or model is missing; their Familia or Modelo
        /// comes back NULL and those rows sort first.
        /// </summary>
        public DataTable SelectAnalisis()
        {
            // Because m.ID_Material comes before m.Orden in the ORDER BY, materials within a
            // family appear in ID order. m.Orden only decides between rows that share the same
            // material ID.
            string sql = @"SELECT m.ID_Material,f.Nombre AS Familia, m.Nombre AS Material,mo.Nombre AS Modelo, m.Importe, m.TipoEsquemaGrafico, m.Esquema, m.Dibujo, m.Plano
 FROM Materiales m
 LEFT JOIN Familias f ON m.ID_Familia = f.ID_Familia
 LEFT JOIN Modelos mo ON M.ID_Modelo = mo.ID_Modelo
 ORDER BY f.ID_Familia ASC, m.ID_Material ASC, m.Orden ASC";
            try
            {
                DataTable dt = GetDataTable(sql);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.SelectAnalisis: " + ex.Message, new Exception());
            }
        }

        public DataTable FiltrarGridMateriales(int idFamilia)
        {
            DataTable dt = null;

            // Importe is cast to float for the grid, so the value in this table is a double, not a
            // decimal. The INNER JOIN leaves out materials that have no model.
            string sql = @"SELECT ma.ID_Material, ma.ID_Familia, ma.ID_Modelo AS ID_Modelo, ma.Nombre AS NombreMaterial, mo.Nombre AS NombreModelo, (cast(ma.Importe as float)) as Importe , ma.TipoEsquemaGrafico, ma.Orden
 FROM Materiales ma
 INNER JOIN Modelos mo ON ma.ID_Modelo = mo.ID_Modelo
 WHERE ma.ID_Familia = @idFamilia ORDER BY ma.Orden ";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            // The family is passed as a typed parameter. The rows come back in the materials' own
            // Orden within that family.
            cmd.Parameters.Add("@idFamilia", SqlDbType.Int).Value = idFamilia;
            try
            {
                dt = GetDataTable(cmd);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.FiltrarGridMateriales: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Deletes only the Materiales row for ID_Material and returns its count. The Tiene… and
        /// …Asociado… counters in this class report links in other tables, which the caller can
        /// check before deleting.
        /// </summary>
        public int DeleteMaterial(MaterialDL materialesDL)
        {
            string sql = "DELETE From Materiales WHERE ID_Material = @id";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            cmd.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Material;
            try
            {
                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.DeleteMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// The caller supplies ID_Material, normally from ObtenerMaxIDMaterial.
        /// </summary>
        public int InsertMaterial(MaterialDL materialesDL)
        {
            string strSentencia =
                    @"INSERT INTO Materiales ( ID_Material, ID_Familia, Nombre, ID_Modelo, Importe, TipoEsquemaGrafico, Orden, ModificadoPor) 
 VALUES (@idMaterial, @idFamilia, 
 @nombre, @idModelo, @importe, @tipoEsquema, @orden, @slqParam_modificadoPor) ";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            sqlCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = materialesDL.ID_Material;
            sqlCommand.Parameters.Add("@idFamilia", SqlDbType.Int).Value = materialesDL.ID_Familia;
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Material.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Material;
            sqlCommand.Parameters.Add("@idModelo", SqlDbType.Int).Value = materialesDL.ID_Modelo;
            // Importe is sent as Decimal with no precision or scale set on the parameter.
            // Precision and scale are inferred from the value, and SQL Server then converts the
            // value to the column's own type.
            sqlCommand.Parameters.Add("@importe", SqlDbType.Decimal).Value = materialesDL.Importe;
            // A TipoEsquema of 0 is stored as NULL, so 0 works as "no diagram type" and never
            // reaches the column.
            sqlCommand.Parameters.Add("@tipoEsquema", SqlDbType.Int).Value = materialesDL.TipoEsquema.Equals(0) ? DBNull.Value : (object)materialesDL.TipoEsquema;
            // Orden is sent even when it is 0. Only TipoEsquema, on the line above, treats 0 as
            // "no value" and turns it into NULL.
            sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = materialesDL.Orden;
            // The parameter name differs in style from the others, but it is bound by name and
            // matches the placeholder in the statement text, so the user ends up in ModificadoPor.
            sqlCommand.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorMateriales.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorMateriales;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertMaterial: " + ex.Message, new Exception());
            }
        }
        
        /// <summary>
        /// ID_Familia is not part of the SET, so this update never moves a material to another
        /// family.
        /// </summary>
        public int UpdateAllMaterial(MaterialDL materialesDL)
        {
            string strSentencia = @"UPDATE Materiales SET Nombre = @nombre, ID_Modelo = @idModelo, Importe = @importe, TipoEsquemaGrafico = @TipoEsquema, Orden = @orden, ModificadoPor = @slqParam_modificadoPor WHERE ID_Material = @id";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            // The ID selects the row. The name, model, amount, diagram type, order and user are
            // all overwritten with the object's values.
            sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = materialesDL.ID_Material;
            sqlCommand.Parameters.Add("@idModelo", SqlDbType.Int).Value = materialesDL.ID_Modelo;
            sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = materialesDL.Nombre_Material.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.Nombre_Material;
            sqlCommand.Parameters.Add("@orden", SqlDbType.Int).Value = materialesDL.Orden;
            sqlCommand.Parameters.Add("@importe", SqlDbType.Decimal).Value = materialesDL.Importe;
            // Same 0-to-NULL rule as InsertMaterial, so editing a material to diagram type 0
            // clears TipoEsquemaGrafico instead of storing 0.
            sqlCommand.Parameters.Add("@tipoEsquema", SqlDbType.Int).Value = materialesDL.TipoEsquema.Equals(0) ? DBNull.Value : (object)materialesDL.TipoEsquema;
            sqlCommand.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = materialesDL.ModificadoPorMateriales.Equals(string.Empty) ? DBNull.Value : (object)materialesDL.ModificadoPorMateriales;

            try
            {
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.UpdateAllMaterial: " + ex.Message, new Exception());
            }
        }

        #region Dibujo

        /// <summary>
        /// Stores the drawing as text in the Dibujo column. A null user is written as an empty
        /// string, not as NULL.
        /// </summary>
        public int InsertarDibujo(int id, string imagen, string usuario)
        {
            // Changes only Dibujo and ModificadoPor. The returned count is 0 when no material has
            // the ID, so the caller can tell a missing row from a stored drawing.
            string sql = "UPDATE Materiales SET Dibujo = @prDibujo, ModificadoPor = @slqParam_modificadoPor WHERE ID_Material = @idMaterial";
            
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                // The drawing text is bound as VarChar without an explicit Size, so the
                // parameter's length is taken from the value assigned.
                cmd.Parameters.Add("@prDibujo", SqlDbType.VarChar).Value = imagen;
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = id;
                cmd.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = usuario ?? string.Empty;

                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertarDibujo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the text of the Dibujo column. A NULL column gives an empty string. If no
        /// material has that ID, ExecuteScalar returns null and ToString throws; the caller sees
        /// that as the wrapped exception.
        /// </summary>
        public string ObtenerDibujo(int IDMaterial)
        {
            string img;
            string sqlSelect = "SELECT Dibujo FROM Materiales WHERE ID_Material = @idMaterial";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlSelect;

            cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = IDMaterial;

            try
            {
                img = ExecuteScalar(cmd).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerDibujo: " + ex.Message, new Exception());
            }

            // img is always assigned before this line, because the only path that skips the
            // assignment ends in the catch, which rethrows. The compiler accepts the read for that
            // reason.
            return img;
        }

        #endregion

        #region Imagen

        /// <summary>
        /// Writes image text into the Imagen column. It works like InsertarDibujo, including the
        /// empty-string user when usuario is null, and returns the row count.
        /// </summary>
        public int InsertarImagen(int id, string imagen, string usuario)
        {
            // The @prDibujo placeholder name is reused for the image value. The only difference
            // from InsertarDibujo is the target column, Imagen.
            string sql = @"UPDATE Materiales SET Imagen = @prDibujo, ModificadoPor = @slqParam_modificadoPor WHERE ID_Material = @idMaterial";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                cmd.Parameters.Add("@prDibujo", SqlDbType.VarChar).Value = imagen;
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = id;
                cmd.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = usuario ?? string.Empty;

                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertarImagen: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Same rules as ObtenerDibujo, applied to the Imagen column.
        /// </summary>
        public string ObtenerImagen(int IDMaterial)
        {
            string img;
            string sqlSelect = "SELECT Imagen FROM Materiales WHERE ID_Material = @idMaterial";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlSelect;

            cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = IDMaterial;

            try
            {
                img = ExecuteScalar(cmd).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerImagen: " + ex.Message, new Exception());
            }

            return img;
        }
        #endregion

        /// <summary>
        /// Returns ID and name of the materials in one family, by Orden. Unlike
        /// FiltrarGridMateriales, there is no join to Modelos, so materials without a model are
        /// included.
        /// </summary>
        public DataTable SelectMaterialesPorFamilia(int idFamilia)
        {
            DataTable DT = null;
            string strSelect = @"SELECT ID_Material, Nombre FROM Materiales WHERE ID_Familia = @idfamilia ORDER BY Orden ";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;
            cmd.Parameters.Add("@idfamilia", SqlDbType.Int).Value = idFamilia;
            try
            {
                DT = GetDataTable(cmd);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.SelectMaterialesPorFamilia: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Throws the wrapped exception when the ID does not exist, because ToString is called on a
        /// null result.
        /// </summary>
        public string ObtenerNombreMaterial(int IDMaterial)
        {
            string nombre;
            string sqlSelect = @"SELECT Nombre FROM Materiales WHERE ID_Material = @idMaterial";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlSelect;

            cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = IDMaterial;

            try
            {
                // A NULL Nombre comes back as DBNull, whose ToString is an empty string. A
                // material with no name therefore returns "", while a missing ID ends in the
                // wrapped exception.
                nombre = ExecuteScalar(cmd).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerNombreMaterial: " + ex.Message, new Exception());
            }

            return nombre;
        }

        /// <summary>
        /// Returns 0 when no material has that name; with duplicate names, the ID from the first
        /// row returned is used.
        /// </summary>
        public int ObtenerIDMaterialPorNombre(string nombreMaterial)
        {
            int idMaterial;
            string sqlSelect = @"SELECT ID_Material FROM Materiales WHERE Nombre = @nombre";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlSelect;

            cmd.Parameters.Add("@nombre", SqlDbType.VarChar).Value = nombreMaterial;

            try
            {
                idMaterial = System.Convert.ToInt32(ExecuteScalar(cmd));
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerIDMaterialPorNombre: " + ex.Message, new Exception());
            }

            return idMaterial;
        }

        /// <summary>
        /// Only materials that cover at least one need are returned.
        /// </summary>
        public DataTable CargarTodosMaterialesNecesidades()
        {
            DataTable dataTable = null;
            try
            {
                // The DISTINCT in the subquery does not change what IN matches. Each material
                // appears once in the result, however many needs it covers.
                string strSQL = @"SELECT ID_Material AS ID_MATERIAL, Nombre AS MATERIAL FROM Materiales WHERE ID_Material IN (SELECT DISTINCT ID_Material FROM MaterialesNecesidades)";

                dataTable = GetDataTable(strSQL);

                return dataTable;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.CargarTodosMaterialesNecesidades: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerTipoEsquema()
        {
            DataTable dataTable = null;
            try
            {
                // DISTINCT keeps a single NULL, so the result includes one row with NULL whenever
                // at least one material has no diagram type.
                string strSQL = @"SELECT distinct(TipoEsquemaGrafico) From Materiales";

                dataTable = GetDataTable(strSQL);

                return dataTable;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerTipoEsquema: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Loads the materials that cover any of the given needs, with family and
        /// transformer-position data. Returns an empty list when pLstNecesidades is empty, but null
        /// when the query finds no rows, so callers have to handle both. A null list throws.
        /// </summary>
        public List<MaterialDL> CargarListaMaterialesDeNecesidades(List<NecesidadDL> pLstNecesidades)
        {
            // Starts as an empty list, so an empty need list returns it unchanged. Only the
            // converter can replace it, and it returns null when the query has no rows.
            List<MaterialDL> lstMateriales = new List<MaterialDL>();
            try
            {
                // A null list throws NullReferenceException here. This is inside the try block, so
                // the caller receives it as the wrapped exception.
                if (pLstNecesidades.Count > 0)
                {
                    // Crear la parte del where con las necesidades
                    string strIDNecesidadesIN = string.Empty;
                    // Builds the comma-separated IN list from the need IDs; for needs 3, 8 and 12
                    // this gives "3,8,12".
                    pLstNecesidades.ForEach(itemIdNecesidad =>
                    {
                        if (!strIDNecesidadesIN.Equals(string.Empty))
                            strIDNecesidadesIN += ",";

                        strIDNecesidadesIN += itemIdNecesidad.IdNecesidad;
                    });

                    // The m.Dibujo column appears twice, once with the m_Dibujo alias and once
                    // without. The converter only reads m_Dibujo.
                    string sql = String.Format(@"select m.ID_Material m_ID_Material, m.ID_Familia m_ID_Familia, m.Nombre m_Nombre, m.ID_Modelo m_ID_Modelo, m.Importe m_Importe,
m.Orden m_Orden, m.TipoEsquemaGrafico m_TipoEsquemaGrafico,
m.Dibujo, m.Esquema m_Esquema, m.Dibujo m_Dibujo, m.Plano m_Plano, m.Imagen m_Imagen,
mn.ID_Necesidad mn_ID_Necesidad, mn.OrdenMaterial mn_OrdenMaterial, mn.Cubierto mn_Cubierto, 
f.ID_Familia f_ID_Familia, f.ID_Linea f_ID_Linea, f.Nombre f_Nombre, f.Orden f_Orden, 
ptc.ID ptc_ID, ptc.Id_Necesidad ptc_Id_Necesidad, ptc.Posicion ptc_Posicion
 from Materiales m
 inner join MaterialesNecesidades mn  on m.ID_Material = mn.ID_Material
 inner join Familias f on m.ID_Familia = f.ID_Familia
 left join PosicionTrafoCbt ptc on mn.ID_Necesidad = ptc.Id_Necesidad
 where mn.ID_Necesidad in ({0}) 
 order by m.ID_Material, mn.ID_Necesidad, mn.OrdenMaterial", strIDNecesidadesIN);

                    // The command is bound to SqlConn because it is run directly with
                    // ExecuteReader and not through a base helper.
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = SqlConn;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = sql;

                    // Opened explicitly for the same reason. The reader created on the next line
                    // needs an open connection on SqlConn.
                    OpenSqlConnection();
                    // The converter call passes false for the need columns, which this query does
                    // not select, and true for the transformer-position and family columns, which
                    // it does select under the ptc_ and f_ aliases.
                    SqlDataReader sqlReaderResult = cmd.ExecuteReader();
                    // The caller's need objects are passed in so that each MaterialNecesidadDL
                    // points to the caller's own NecesidadDL, not to a new copy.
                    lstMateriales = Convert_DT_Materiales_Materiales_Necesidades(pLstNecesidades, ref sqlReaderResult, false, true, true);

                    sqlReaderResult.Close();
                }

                // Returns the empty list when no needs were given, otherwise the converter's
                // result, which is null when no material covers any of the listed needs.
                return lstMateriales;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.CargarListaMaterialesDeNecesidades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the family of a material, or null when the material does not exist. ID_Familia
        /// and ID_Linea are read without a NULL check, so a NULL in either column throws.
        /// </summary>
        public FamiliasDL CargarFamilia(int pID_Material)
        {
            FamiliasDL familiaDL = null;
            // The INNER JOIN means a material whose family row is missing also produces no rows,
            // so that case returns null just like an unknown material.
            string sql = String.Format(@"SELECT f.ID_Familia f_ID_Familia, f.ID_Linea f_ID_Linea, f.Nombre f_Nombre, f.Orden f_Orden, f.ModificadoPor f_ModificadoPor
 FROM Familias f
 INNER JOIN Materiales m on m.ID_Familia = f.ID_Familia
 WHERE m.ID_Material = {0}", pID_Material);

            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = SqlConn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                OpenSqlConnection();
                SqlDataReader sqlReaderResult = cmd.ExecuteReader();

                // HasRows is checked first, so an unknown material returns null without creating a
                // FamiliasDL object.
                if (sqlReaderResult.HasRows)
                {
                    // Only the first row is read. Any further rows are ignored, and the reader is
                    // closed below.
                    sqlReaderResult.Read();
                    familiaDL = new FamiliasDL();

                    // Columns are read by position, so the SELECT list must keep this order:
                    // family ID, line ID, name, order, user.
                    familiaDL.ID_Familia = sqlReaderResult.GetInt32(0);
                    familiaDL.ID_Linea = sqlReaderResult.GetInt32(1);
                    if(!sqlReaderResult.IsDBNull(2))
                        familiaDL.Nombre = sqlReaderResult.GetString(2);
                    if (!sqlReaderResult.IsDBNull(3))
                        familiaDL.Orden = sqlReaderResult.GetInt32(3);
                    if (!sqlReaderResult.IsDBNull(4))
                        familiaDL.ModificadoPor = sqlReaderResult.GetString(4);
                }

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.CargarFamilia: " + ex.Message, new Exception());
            }

            return familiaDL;
        }

        /// <summary>
        /// All materials with every need they cover, grouped one MaterialDL per material. Returns
        /// null when there are no rows.
        /// </summary>
        public List<MaterialDL> ObtenerListaMateriales()
        {
            List<MaterialDL> lstMateriales = null;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;
            // Each material appears once for every need it covers. The inner joins drop materials
            // with no needs, links to needs missing from Necesidades, and materials whose family
            // is missing.
            cmd.CommandText = @"SELECT m.ID_Material m_ID_Material, m.ID_Familia m_ID_Familia, m.Nombre m_Nombre, m.ID_Modelo m_ID_Modelo, m.Importe m_Importe, m.Orden m_Orden, 
m.TipoEsquemaGrafico m_TipoEsquemaGrafico, m.Dibujo m_Dibujo, m.Esquema m_Esquema, m.Plano m_Plano, m.Imagen m_Imagen, 
mn.ID_Necesidad mn_ID_Necesidad, mn.ID_Material mn_ID_Material, mn.OrdenMaterial mn_OrdenMaterial, mn.Cubierto mn_Cubierto, 
n.ID_Necesidad n_ID_Necesidad, n.ID_GrupoNecesidades n_ID_GrupoNecesidades, n.Nombre n_Nombre, n.Compuesta n_Compuesta, n.Orden n_Orden, Familias.ID_Linea f_ID_Linea
 FROM Materiales m 
 INNER JOIN MaterialesNecesidades mn on m.ID_Material = mn.ID_Material
 INNER JOIN Necesidades n on mn.ID_Necesidad = n.ID_Necesidad
 inner join Familias on Familias.ID_Familia = m.ID_Familia
 ORDER BY m_Orden";

            try
            {
                // Opened here because the command is bound to SqlConn and run directly with
                // ExecuteReader.
                OpenSqlConnection();
                // The converter call asks for the n_ need columns but not the family columns. With
                // o_f_ID_Familia left at 0, the converter fills MaterialDL.ID_Linea from
                // f_ID_Linea instead of building a FamiliaDL.
                SqlDataReader sqlReaderResult = cmd.ExecuteReader();
                // Uses the overload that requires an f_ID_Linea column, selected from Familias.
                lstMateriales = Convert_DT_Materiales_Materiales_Necesidades(ref sqlReaderResult, true);

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerListaMateriales: " + ex.Message, new Exception());
            }

            return lstMateriales;
        }

        /// <summary>
        /// Despite the name, the second argument filters by line: the query keeps materials whose
        /// family belongs to line pID_Linea. Returns null, not an empty list, when none match.
        /// </summary>
        public List<int> ObtenerIDsMaterialesPorNecesidadYFamilia(int pID_Necesidad, int pID_Linea)
        {
            List<int> lst = null;
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;
            // DISTINCT collapses repeated rows, so each material ID appears at most once, even if
            // the material is linked to the need more than once.
            cmd.CommandText = String.Format(@"SELECT DISTINCT mns.ID_Material mns_ID_Material 
 FROM MaterialesNecesidades mns
 INNER JOIN Materiales m on m.ID_Material = mns.ID_Material
 INNER JOIN Familias f on f.ID_Familia = m.ID_Familia
 WHERE mns.ID_Necesidad={0}
    AND f.ID_Linea={1}", pID_Necesidad, pID_Linea);

            try
            {
                OpenSqlConnection();
                SqlDataReader sqlReaderResult = cmd.ExecuteReader();
                // The list is created only when rows exist. That is why the method returns null,
                // not an empty list, when nothing matches the need and the line.
                if (sqlReaderResult.HasRows)
                {
                    lst = new List<int>();
                    // The ordinal is looked up by alias once, before the loop, and reused for
                    // every row.
                    int o_ID_Material = sqlReaderResult.GetOrdinal("mns_ID_Material");

                    while (sqlReaderResult.Read())
                    {
                        lst.Add(sqlReaderResult.GetInt32(o_ID_Material));
                    }
                }

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerIDsMaterialesPorNecesidadYFamilia: " + ex.Message, new Exception());
            }

            return lst;
        }

        /// <summary>
        /// Lists the materials that cover needs not yet in the budget. An empty
        /// plstNecesidadesPresupuesto produces "not in ()", which SQL Server rejects, so the caller
        /// must pass at least one ID.
        /// </summary>
        public List<MaterialDL> ObtenerListaMaterialesExceptoPresupuesto(List<int> plstNecesidadesPresupuesto, Enums.PantallaActivaEnum pOrigen)
        {
            List<MaterialDL> lstMateriales = null;

            // Crear la parte del where con las necesidades
            string strIDNecesidadesNOT_IN = string.Empty;
            // Joins the budget need IDs with commas. For needs 4, 9 and 15, the filter becomes
            // "not in (4,9,15)".
            plstNecesidadesPresupuesto.ForEach(itemIdNecesidad =>
            {
                if (!strIDNecesidadesNOT_IN.Equals(string.Empty))
                    strIDNecesidadesNOT_IN += ",";

                strIDNecesidadesNOT_IN += itemIdNecesidad;
            });

             // The LEFT JOIN to PosicionTrafoCbt keeps needs that have no transformer position.
             // Their ptc_ columns come back NULL, and the converter then leaves PosicionTrafoDL
             // unset for those rows.
             string sql = string.Format(@"SELECT m.ID_Material m_ID_Material, m.ID_Familia m_ID_Familia, m.Nombre m_Nombre, m.ID_Modelo m_ID_Modelo, m.Importe m_Importe, 
m.Orden m_Orden, m.TipoEsquemaGrafico m_TipoEsquemaGrafico, m.Dibujo m_Dibujo, m.Esquema m_Esquema, m.Plano m_Plano, m.Imagen m_Imagen, 
mn.ID_Necesidad mn_ID_Necesidad, mn.ID_Material mn_ID_Material, mn.OrdenMaterial mn_OrdenMaterial, mn.Cubierto mn_Cubierto, 
n.ID_Necesidad n_ID_Necesidad, n.ID_GrupoNecesidades n_ID_GrupoNecesidades, n.Nombre n_Nombre, n.Compuesta n_Compuesta, n.Orden n_Orden, 
ptc.ID ptc_ID, ptc.Id_Necesidad ptc_Id_Necesidad, ptc.Posicion ptc_Posicion, Familias.ID_Linea f_ID_Linea
 FROM Materiales m 
 INNER JOIN MaterialesNecesidades mn on m.ID_Material = mn.ID_Material
 INNER JOIN Necesidades n on mn.ID_Necesidad = n.ID_Necesidad
 left JOIN PosicionTrafoCbt ptc on ptc.Id_Necesidad = n.ID_Necesidad
 inner join Familias on Familias.ID_Familia = m.ID_Familia
 where mn.ID_Necesidad not in ({0})", strIDNecesidadesNOT_IN);


            // From the sectioning screen, only materials with diagram type 1 to 4 are offered.
            if (pOrigen == Enums.PantallaActivaEnum.Seccionamiento)
            {
                // The condition is joined to the WHERE with AND, so it narrows the not-in filter.
                // It is appended before the ORDER BY, which is added next.
                sql += " and m.TipoEsquemaGrafico in (1,2,3,4) ";
            }

            // ORDER BY has to be appended after the optional filter, because SQL Server requires
            // it to come last.
            sql += " ORDER BY m_Orden, N.Orden";

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;
            // @sql is C#'s verbatim-identifier prefix, so it refers to the sql variable itself. It
            // adds nothing to the SQL text.
            cmd.CommandText = @sql;

            try
            {
                OpenSqlConnection();
                SqlDataReader sqlReaderResult = cmd.ExecuteReader();

                // Need and transformer-position columns are requested, but family columns are not.
                // Each MaterialDL therefore gets ID_Linea from f_ID_Linea rather than a FamiliaDL.
                lstMateriales = Convert_DT_Materiales_Materiales_Necesidades(ref sqlReaderResult, true, true);

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerListaMaterialesExceptoPresupuesto: " + ex.Message, new Exception());
            }

            return lstMateriales;
        }

        /// <summary>
        /// For the budget needs that are composite (Compuesta = 1), returns the needs declared
        /// incompatible with them; the name treats those as already covered. Returns null when
        /// there are none, and an empty input list produces invalid SQL.
        /// </summary>
        public List<int> obtenerListaNecesidadesYacubiertas(List<int> plstNecesidadesPresupuesto)
        {
            List<int> lstNecesidadesCubiertas = null;

            // Crear la parte del where con las necesidades
            string strIDNecesidadesNOT_IN = string.Empty;
            // Despite the variable name, this list feeds an IN filter, which selects the budget
            // needs themselves. Needs 2 and 6 give "in (2,6)".
            plstNecesidadesPresupuesto.ForEach(itemIdNecesidad =>
            {
                if (!strIDNecesidadesNOT_IN.Equals(string.Empty))
                    strIDNecesidadesNOT_IN += ",";

                strIDNecesidadesNOT_IN += itemIdNecesidad;
            });

            // Only needs from the list with Compuesta = 1 contribute. There is no DISTINCT, so an
            // ID appears twice when two composite needs share the same incompatible need.
            string sql = string.Format(@"select ID_NecesidadIncompatible from NecesidadesIncompatibles 
 where ID_Necesidad in ( select Id_Necesidad from Necesidades where id_necesidad in ({0}) and Compuesta = 1 ) ", strIDNecesidadesNOT_IN);

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = @sql;

            try
            {
                OpenSqlConnection();
                SqlDataReader sqlReaderResult = cmd.ExecuteReader();

                // Stays null, not an empty list, when no composite need in the list has an
                // incompatible need.
                if (sqlReaderResult.HasRows)
                {
                    lstNecesidadesCubiertas = new List<int>();

                    int o_ID_NecesidadIncompatible = sqlReaderResult.GetOrdinal("ID_NecesidadIncompatible");
                    while (sqlReaderResult.Read())
                    {
                        // GetInt32 throws when ID_NecesidadIncompatible is NULL. The exception is
                        // raised inside the try and reaches the caller wrapped.
                        lstNecesidadesCubiertas.Add(sqlReaderResult.GetInt32(o_ID_NecesidadIncompatible));
                    }
                }

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.obtenerListaNecesidadesYacubiertas: " + ex.Message, new Exception());
            }

            return lstNecesidadesCubiertas;
        }

        /// <summary>
        /// Cogemos el primer registro que nos devuelva puesto que el ID_Material en la tabla MaterialesNoSustituibles no es único.
        /// </summary>
        public MaterialesNoSustituiblesDL ObtenerMaterialesNoSustituiblesAnadir(int pIDFamilia)
        {
            MaterialesNoSustituiblesDL materialesNoSustituiblesDL = null;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;
            // The select list supplies the mns_ aliases that Convert_DT_MaterialesNoSustituibles
            // looks up. ID_Familia and Añadir are used for filtering but are not returned.
            string sql = string.Format(@"SELECT ID_MaterialesNoSustituibles mns_MaterialesNoSustituibles, ID_Material mns_ID_Material, ID_Necesidad mns_ID_Necesidad, 
 NoSustituible mns_NoSustituible, TipoCentro mns_TipoCentro, NumTrafos mns_NumTrafos, ID_Linea mns_ID_Linea,
 NoBorrar mns_NoBorrar, ModificadoPor mns_ModificadoPor, Id_MaterialEdificio mns_Id_MaterialEdificio,
 TipoAparamenta mns_TipoAparamenta
 FROM MaterialesNoSustituibles mns
 WHERE Añadir = 1 
 AND ID_Familia = {0}", pIDFamilia);
        
            try
            {
                List<MaterialesNoSustituiblesDL> lstMaterialesNoSustituiblesDL = null;
                OpenSqlConnection();

                cmd.CommandText = sql;

                SqlDataReader sqlReaderResult = cmd.ExecuteReader();
                lstMaterialesNoSustituiblesDL = Convert_DT_MaterialesNoSustituibles(ref sqlReaderResult);
                // There is no ORDER BY, so when several rules match, which one comes first, and is
                // therefore returned, is decided by SQL Server.
                if (lstMaterialesNoSustituiblesDL != null && !lstMaterialesNoSustituiblesDL.Count.Equals(0))
                    materialesNoSustituiblesDL = lstMaterialesNoSustituiblesDL[0];

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerMaterialesNoSustituiblesAnadir: " + ex.Message, new Exception());
            }

            return materialesNoSustituiblesDL;
        }

        /// <summary>
        /// Cogemos el primer registro que nos devuelva
        /// </summary>
        public MaterialesNoSustituiblesDL ObtenerMaterialesNosAnadirEdificio(MaterialDL pIDMaterial)
        {
            MaterialesNoSustituiblesDL materialesNoSustituiblesDL = null;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;
            // Filters on Añadir = 0, the fixed need ID 49, and the given material in the
            // building-material column. Only ID_Material is read from the MaterialDL argument.
            string sql = string.Format(@"SELECT ID_MaterialesNoSustituibles mns_MaterialesNoSustituibles, ID_Material mns_ID_Material, ID_Necesidad mns_ID_Necesidad, 
 NoSustituible mns_NoSustituible, TipoCentro mns_TipoCentro, NumTrafos mns_NumTrafos, ID_Linea mns_ID_Linea,
 NoBorrar mns_NoBorrar, ModificadoPor mns_ModificadoPor, Id_MaterialEdificio mns_Id_MaterialEdificio,
 TipoAparamenta mns_TipoAparamenta 
 FROM MaterialesNoSustituibles mns
 WHERE Añadir = 0
 AND ID_Necesidad = 49
 AND ID_MaterialEdificio = {0}", pIDMaterial.ID_Material);

            try
            {
                OpenSqlConnection();
                cmd.CommandText = sql;

                SqlDataReader sqlReaderResult = cmd.ExecuteReader();
                List<MaterialesNoSustituiblesDL> lstMaterialesNoSustituiblesDL = Convert_DT_MaterialesNoSustituibles(ref sqlReaderResult);
                // Same first-row rule as ObtenerMaterialesNoSustituiblesAnadir. With several
                // matches and no ORDER BY, which row is chosen is not fixed by this query.
                if (lstMaterialesNoSustituiblesDL != null && !lstMaterialesNoSustituiblesDL.Count.Equals(0))
                    materialesNoSustituiblesDL = lstMaterialesNoSustituiblesDL[0];

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerMaterialesNosAnadirEdificio: " + ex.Message, new Exception());
            }

            return materialesNoSustituiblesDL;
        }

        /// <summary>
        /// Every rule whose ID_Material is in the list. An empty list produces "IN ()", which SQL
        /// Server rejects. Returns null when there are no rows.
        /// </summary>
        public List<MaterialesNoSustituiblesDL> ObtenerMaterialesNoSustituiblesByIdMaterial(List<MaterialDL> pListMateriales)
        {
            List<MaterialesNoSustituiblesDL> lstMaterialesNoSustituiblesDL = null;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;

            // Crear parte del where
            string strIDMateriales_IN = string.Empty;
            // Builds the IN list from each material's ID. Materials 5 and 7 give "IN (5,7)". A
            // material listed twice simply repeats its ID, which does not change the rows matched.
            pListMateriales.ForEach(itemMaterial =>
            {
                if (!strIDMateriales_IN.Equals(string.Empty))
                    strIDMateriales_IN += ",";

                strIDMateriales_IN += itemMaterial.ID_Material;
            });

            // Only ID_Material is matched. Rules that name one of these materials only in
            // Id_MaterialEdificio are not returned.
            string sql = string.Format(@"SELECT ID_MaterialesNoSustituibles mns_MaterialesNoSustituibles, ID_Material mns_ID_Material, ID_Necesidad mns_ID_Necesidad, 
 NoSustituible mns_NoSustituible, TipoCentro mns_TipoCentro, NumTrafos mns_NumTrafos, ID_Linea mns_ID_Linea,
 NoBorrar mns_NoBorrar, ModificadoPor mns_ModificadoPor, Id_MaterialEdificio mns_Id_MaterialEdificio,
 TipoAparamenta mns_TipoAparamenta
 FROM MaterialesNoSustituibles mns
 WHERE (ID_Material IN ({0}))", strIDMateriales_IN);

            try
            {
                OpenSqlConnection();
                cmd.CommandText = sql;

                SqlDataReader sqlReaderResult = cmd.ExecuteReader();
                // The converter returns null when the reader has no rows, and that null becomes
                // the method's result.
                lstMaterialesNoSustituiblesDL = Convert_DT_MaterialesNoSustituibles(ref sqlReaderResult);

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerMaterialesNoSustituiblesByIdMaterial: " + ex.Message, new Exception());
            }

            return lstMaterialesNoSustituiblesDL;
        }

        /// <summary>
        /// Non-substitutable building rules for one line, covering either of the two building
        /// needs, and only those that name a building material.
        /// </summary>
        public List<MaterialesNoSustituiblesDL> ObtenerMaterialesNoSustituiblesPorEdificio(Enums.IdLineaMaterialEnum pIdLineaMaterialEnum)
        {
            List<MaterialesNoSustituiblesDL> lstMaterialesNoSustituiblesDL = null;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;

            // Both need IDs come from enum members and the line from the caller's enum. Each is
            // cast to its numeric value before being formatted into the text.
            string sql = string.Format(@"SELECT ID_MaterialesNoSustituibles mns_MaterialesNoSustituibles, ID_Material mns_ID_Material, ID_Necesidad mns_ID_Necesidad, 
 NoSustituible mns_NoSustituible, TipoCentro mns_TipoCentro, NumTrafos mns_NumTrafos, ID_Linea mns_ID_Linea,
 NoBorrar mns_NoBorrar, ModificadoPor mns_ModificadoPor, Id_MaterialEdificio mns_Id_MaterialEdificio,
 TipoAparamenta mns_TipoAparamenta
 FROM MaterialesNoSustituibles mns
 WHERE (mns.ID_Necesidad = {0} or mns.ID_Necesidad = {1})
 AND mns.NoSustituible = 1
 AND mns.Id_MaterialEdificio is not null
 AND mns.ID_Linea = {2}", (int)Enums.NecestidadEnum.Edificio, (int)Enums.NecestidadEnum.EdificioEntradaSeccionamiento, Convert.ToInt16(pIdLineaMaterialEnum));

            try
            {
                OpenSqlConnection();
                cmd.CommandText = sql;

                SqlDataReader sqlReaderResult = cmd.ExecuteReader();
                lstMaterialesNoSustituiblesDL = Convert_DT_MaterialesNoSustituibles(ref sqlReaderResult);
                
                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerMaterialesNoSustituiblesPorEdificio: " + ex.Message, new Exception());
            }

            return lstMaterialesNoSustituiblesDL;
        }

        /// <summary>
        /// True only for a general rule for the material: NoSustituible set, and no need, centre
        /// type or transformer count attached.
        /// </summary>
        public bool ExisteEnNoSustituible(int pID_Material)
        {
            bool existe = false;

            // All three IS NULL conditions must hold. A NoSustituible rule that is tied to a need,
            // a centre type or a transformer count does not make this method return true.
            string sql = string.Format(@"SELECT ID_MaterialesNoSustituibles 
 FROM MaterialesNoSustituibles mns
 WHERE ID_Material = {0}
 and NoSustituible = 1
 and ID_Necesidad is null
 and TipoCentro is null
 and NumTrafos is null", pID_Material);

            try
            {
                // Only the row count of the table is used. The rule IDs themselves are not read.
                DataTable DT = GetDataTable(sql);
                if (DT != null && DT.Rows.Count > 0)
                    existe = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ExisteEnNoSustituible: " + ex.Message, new Exception());
            }

            return existe;
        }

        /// <summary>
        /// Alternative materials for a budget row: same need, same chapter, excluding the material
        /// already chosen.
        /// </summary>
        public List<MaterialDL> ObtenerListaMaterialesSustitucion(NorveVia.InterfazUsuario.cGridPresupuestos pPresupuestos, Enums.PantallaActivaEnum pOrigen)
        {
            List<MaterialDL> lstMateriales = null;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.Text;

            // The INNER JOIN chain through Lineas to Capitulos limits alternatives to materials in
            // the row's chapter. l.id_linea is selected without an alias and is not read; the
            // converter takes the line from f_ID_Linea.
            string sql = string.Format(@"SELECT m.ID_Material m_ID_Material, m.ID_Familia m_ID_Familia, l.id_linea, m.Nombre m_Nombre, m.ID_Modelo m_ID_Modelo,
m.Importe m_Importe, m.Orden m_Orden, m.TipoEsquemaGrafico m_TipoEsquemaGrafico, 
m.Dibujo m_Dibujo, m.Esquema m_Esquema, m.Plano m_Plano, m.Imagen m_Imagen, 
mn.ID_Necesidad mn_ID_Necesidad, mn.ID_Material mn_ID_Material, mn.OrdenMaterial mn_OrdenMaterial, mn.Cubierto mn_Cubierto, 
n.ID_Necesidad n_ID_Necesidad, n.ID_GrupoNecesidades n_ID_GrupoNecesidades, n.Nombre n_Nombre, n.Compuesta n_Compuesta, n.Orden n_Orden, 
ptc.ID ptc_ID, ptc.Id_Necesidad ptc_Id_Necesidad, ptc.Posicion ptc_Posicion, f.ID_Linea f_ID_Linea
 FROM Materiales m 
 INNER JOIN MaterialesNecesidades mn on m.ID_Material = mn.ID_Material
 INNER JOIN Necesidades n on mn.ID_Necesidad = n.ID_Necesidad
 INNER JOIN Familias f on f.id_familia = m.id_familia
 INNER JOIN Lineas l on l.id_linea = f.id_linea 
 INNER JOIN Capitulos c on l.ID_Capitulo = c.ID_Capitulo 
 left JOIN PosicionTrafoCbt ptc on ptc.Id_Necesidad = n.ID_Necesidad 
 WHERE mn.ID_Necesidad = {0} AND m.ID_Material <> {1} AND c.id_capitulo = {2}", pPresupuestos.ID_NECESIDAD, pPresupuestos.ID_MATERIAL, pPresupuestos.IDCAPITULO);

            // For switchgear (Aparamenta) materials, alternatives are also limited to the current
            // family. A Material whose FamiliaDL is null throws here.
            if (pPresupuestos.Material != null
                && pPresupuestos.Material.FamiliaDL.ID_Linea == Convert.ToInt16(Enums.IdLineaMaterialEnum.Aparamenta))
            {
                // The family ID of the current material is added with AND, so for these materials
                // an alternative has to belong to exactly that family.
                sql += string.Format(@" AND f.id_familia = {0}", pPresupuestos.Material.FamiliaDL.ID_Familia);
            }

            if (pOrigen == Enums.PantallaActivaEnum.Seccionamiento)
            {
                // Same diagram-type limit as ObtenerListaMaterialesExceptoPresupuesto when the
                // request comes from the sectioning screen.
                sql += " and m.TipoEsquemaGrafico in (1,2,3,4)";
            }

            try
            {
                // The ORDER BY is added inside the try block, after every optional filter, because
                // SQL Server requires it to come last.
                sql += " ORDER BY m.ID_Material, mn.ID_Necesidad, mn.OrdenMaterial";

                OpenSqlConnection();
                cmd.CommandText = sql;

                SqlDataReader sqlReaderResult = cmd.ExecuteReader();
                // Need and transformer columns are read, but family columns are not. Each result
                // therefore has ID_Linea filled from f_ID_Linea and no FamiliaDL.
                lstMateriales = Convert_DT_Materiales_Materiales_Necesidades(ref sqlReaderResult, true, true);

                sqlReaderResult.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerListaMaterialesSustitucion: " + ex.Message, new Exception());
            }

            return lstMateriales;
        }
        #endregion

        #region Convert

        /// <summary>
        /// Convierte un SqlDataReader con MaterialesNoSustituibles en una lista de MaterialesNoSustituiblesDL
        /// </summary>
        private List<MaterialesNoSustituiblesDL> Convert_DT_MaterialesNoSustituibles(ref SqlDataReader sqlReader)
        {
            // Stays null when the reader has no rows. Every caller in this class checks for null,
            // or passes the null straight on to its own caller.
            List<MaterialesNoSustituiblesDL> lstMaterialesNoSustituiblesDL = null;
            if (sqlReader.HasRows)
            {
                
                lstMaterialesNoSustituiblesDL = new List<MaterialesNoSustituiblesDL>();

                // GetOrdinal throws IndexOutOfRangeException for a missing alias, so every query
                // feeding this method must select all eleven mns_ columns under these exact names.
                int o_MaterialesNoSustituibles = sqlReader.GetOrdinal("mns_MaterialesNoSustituibles");
                int o_ID_Material = sqlReader.GetOrdinal("mns_ID_Material");
                int o_ID_Necesidad = sqlReader.GetOrdinal("mns_ID_Necesidad");
                int o_NoSustituible = sqlReader.GetOrdinal("mns_NoSustituible");
                int o_Id_MaterialEdificio = sqlReader.GetOrdinal("mns_Id_MaterialEdificio");
                int o_TipoCentro = sqlReader.GetOrdinal("mns_TipoCentro");
                int o_NumTrafos = sqlReader.GetOrdinal("mns_NumTrafos");
                int o_ID_Linea = sqlReader.GetOrdinal("mns_ID_Linea");
                int o_NoBorrar = sqlReader.GetOrdinal("mns_NoBorrar");
                int o_ModificadoPor = sqlReader.GetOrdinal("mns_ModificadoPor");
                int o_TipoAparamenta = sqlReader.GetOrdinal("mns_TipoAparamenta");

                while (sqlReader.Read())
                {
                    MaterialesNoSustituiblesDL materialesNoSustituiblesDL = new MaterialesNoSustituiblesDL();
                    // The key, NoSustituible and NoBorrar are read without a NULL check, so a NULL
                    // in any of them throws. All the other columns are optional.
                    materialesNoSustituiblesDL.ID_MaterialesNoSustituibles = sqlReader.GetInt32(o_MaterialesNoSustituibles);

                    // A NULL optional column leaves the property at whatever default
                    // MaterialesNoSustituiblesDL gives it.
                    if(!sqlReader.IsDBNull(o_ID_Material))
                        materialesNoSustituiblesDL.ID_Material = sqlReader.GetInt32(o_ID_Material);

                    if (!sqlReader.IsDBNull(o_ID_Necesidad))
                        materialesNoSustituiblesDL.ID_Necesidad = sqlReader.GetInt32(o_ID_Necesidad);

                    materialesNoSustituiblesDL.NoSustituible = sqlReader.GetBoolean(o_NoSustituible);

                    if (!sqlReader.IsDBNull(o_Id_MaterialEdificio))
                        materialesNoSustituiblesDL.ID_MaterialEdificio = sqlReader.GetInt32(o_Id_MaterialEdificio);

                    if (!sqlReader.IsDBNull(o_TipoCentro))
                        materialesNoSustituiblesDL.TipoCentro = sqlReader.GetInt32(o_TipoCentro);

                    if (!sqlReader.IsDBNull(o_NumTrafos))
                        materialesNoSustituiblesDL.NumTrafos = sqlReader.GetInt32(o_NumTrafos);

                    if (!sqlReader.IsDBNull(o_ID_Linea))
                        materialesNoSustituiblesDL.ID_Linea = sqlReader.GetInt32(o_ID_Linea);

                    materialesNoSustituiblesDL.NoBorrar = sqlReader.GetBoolean(o_NoBorrar);

                    if (!sqlReader.IsDBNull(o_TipoAparamenta))
                        materialesNoSustituiblesDL.TipoAparamenta = sqlReader.GetInt32(o_TipoAparamenta);

                    lstMaterialesNoSustituiblesDL.Add(materialesNoSustituiblesDL);
                }
            }

            return lstMaterialesNoSustituiblesDL;
        }

        /// <summary>
        /// pConNecesidades = true, incluimos las necesidades en la lista
        /// pConNecesidades = false, NO incluimos las necesidades en la lista
        /// </summary>
        private List<MaterialDL> Convert_DT_Materiales_Materiales_Necesidades(List<NecesidadDL> pLstNecesidades, ref SqlDataReader sqlReader, bool conNecesidades, bool conPosicionTrafoCbt = false, bool conFamilia = false)
        {
            List<MaterialDL> lstMateriales = null;
            if (sqlReader.HasRows)
            {
                lstMateriales = new List<MaterialDL>();

                // The eleven m_ columns and the three mn_ columns are required in every query
                // passed here. A missing alias makes GetOrdinal throw before any row is read.
                int o_m_ID_Material = sqlReader.GetOrdinal("m_ID_Material");
                int o_m_ID_Familia = sqlReader.GetOrdinal("m_ID_Familia");
                int o_m_Nombre = sqlReader.GetOrdinal("m_Nombre");
                int o_m_ID_Modelo = sqlReader.GetOrdinal("m_ID_Modelo");
                int o_m_Importe = sqlReader.GetOrdinal("m_Importe");
                int o_m_Orden = sqlReader.GetOrdinal("m_Orden");
                int o_m_TipoEsquemaGrafico = sqlReader.GetOrdinal("m_TipoEsquemaGrafico");
                int o_m_Esquema = sqlReader.GetOrdinal("m_Esquema");
                int o_m_Dibujo = sqlReader.GetOrdinal("m_Dibujo");
                int o_m_Plano = sqlReader.GetOrdinal("m_Plano");
                int o_m_Imagen = sqlReader.GetOrdinal("m_Imagen");

                int o_mn_ID_Necesidad = sqlReader.GetOrdinal("mn_ID_Necesidad");
                int o_mn_OrdenMaterial = sqlReader.GetOrdinal("mn_OrdenMaterial");
                int o_mn_Cubierto = sqlReader.GetOrdinal("mn_Cubierto");

                // Ordinals of the optional column groups start at 0 and are looked up only when
                // their flag is set. A value of 0 is later read as "this group was not requested".
                int o_n_ID_GrupoNecesidades = 0;
                int o_n_Nombre=0;
                int o_n_Compuesta=0;
                int o_n_Orden=0;

                if (conNecesidades)
                {
                    o_n_ID_GrupoNecesidades = sqlReader.GetOrdinal("n_ID_GrupoNecesidades");
                    o_n_Nombre = sqlReader.GetOrdinal("n_Nombre");
                    o_n_Compuesta = sqlReader.GetOrdinal("n_Compuesta");
                    o_n_Orden = sqlReader.GetOrdinal("n_Orden");
                }

                // Using 0 as "not requested" works because m_ID_Material comes first in every
                // query that sets this flag, so ptc_ID never sits at ordinal 0.
                int o_ptc_ID = 0;
                int o_ptc_Id_Necesidad = 0;
                int o_ptc_Posicion = 0;

                if (conPosicionTrafoCbt)
                {
                    o_ptc_ID = sqlReader.GetOrdinal("ptc_ID");
                    o_ptc_Id_Necesidad = sqlReader.GetOrdinal("ptc_Id_Necesidad");
                    o_ptc_Posicion = sqlReader.GetOrdinal("ptc_Posicion");
                }

                int o_f_ID_Familia = 0;
                int o_f_ID_Linea = 0;
                int o_f_Nombre = 0;
                int o_f_Orden = 0;

                // The only call to this overload passes true. The family block below reads
                // f_ID_Familia and f_ID_Linea for each new material without testing the flag, so
                // with the flag off both ordinals would stay 0.
                if (conFamilia)
                {
                    o_f_ID_Familia = sqlReader.GetOrdinal("f_ID_Familia");
                    o_f_ID_Linea = sqlReader.GetOrdinal("f_ID_Linea");
                    o_f_Nombre = sqlReader.GetOrdinal("f_Nombre");
                    o_f_Orden = sqlReader.GetOrdinal("f_Orden");
                }

                int m_ID_Material = 0;
                int mn_ID_Necesidad = 0;

                while(sqlReader.Read()) 
                {
                    // Both IDs are read without NULL checks. In the calling query, the IN filter
                    // on mn.ID_Necesidad and the join on ID_Material exclude NULLs.
                    m_ID_Material = sqlReader.GetInt32(o_m_ID_Material);
                    mn_ID_Necesidad = sqlReader.GetInt32(o_mn_ID_Necesidad);

                    // Crear MaterialNecesidad
                    MaterialNecesidadDL materialNecesidadDL = new MaterialNecesidadDL();

                    materialNecesidadDL.IdNecesidad = mn_ID_Necesidad;
                    materialNecesidadDL.IDMaterial = m_ID_Material;

                    if(!sqlReader.IsDBNull(o_mn_OrdenMaterial))
                        materialNecesidadDL.OrdenMaterial = sqlReader.GetInt32(o_mn_OrdenMaterial);
                    if (!sqlReader.IsDBNull(o_mn_Cubierto))
                        materialNecesidadDL.Cubierto = sqlReader.GetBoolean(o_mn_Cubierto);
                    materialNecesidadDL.NecesidadDL = new NecesidadDL();

                    // Find returns the caller's own NecesidadDL, or null when the need is not in
                    // the list. That null makes the PosicionTrafoDL assignment below throw. The
                    // new NecesidadDL created just above is thrown away.
                    materialNecesidadDL.NecesidadDL = pLstNecesidades.Find(item => item.IdNecesidad == mn_ID_Necesidad);
                    
                    // PosicionTrafoDL
                    if (o_ptc_ID != 0)
                    { 
                        // Runs only for rows where the LEFT JOIN found a position. A need with no
                        // position keeps whatever PosicionTrafoDL its shared object already had
                        // from earlier work.
                        if (!sqlReader.IsDBNull(o_ptc_ID))
                        {
                            // This writes PosicionTrafoDL onto the shared need object from
                            // pLstNecesidades, so the caller's list is changed too.
                            materialNecesidadDL.NecesidadDL.PosicionTrafoDL = new PosicionTrafoDL();
                            // ID is set to the need ID, not to the ptc.ID column.
                            materialNecesidadDL.NecesidadDL.PosicionTrafoDL.ID = mn_ID_Necesidad;

                            if (!sqlReader.IsDBNull(o_ptc_Id_Necesidad))
                                materialNecesidadDL.NecesidadDL.PosicionTrafoDL.ID_Necesidad = sqlReader.GetInt32(o_ptc_Id_Necesidad);

                            if (!sqlReader.IsDBNull(o_ptc_Posicion))
                                materialNecesidadDL.NecesidadDL.PosicionTrafoDL.Posicion = sqlReader.GetInt32(o_ptc_Posicion);
                        }
                    }

                    // Buscar Material
                    MaterialDL materialDLFound = lstMateriales.Find(item => item.ID_Material == m_ID_Material && item.ID_NecesidadMaterial == mn_ID_Necesidad);

                    // Si no se ha encontrado ninguno Material.
                    if (materialDLFound == null)
                    {
                        // Reached for each new pair of material ID and need ID. A material
                        // covering needs 3 and 8 yields two MaterialDL objects, each with its own
                        // ID_NecesidadMaterial, whereas the other overload groups by material
                        // only.
                        MaterialDL materialDLNew = new MaterialDL();

                        materialDLNew.ID_Material = m_ID_Material;
                        materialDLNew.ID_NecesidadMaterial = mn_ID_Necesidad;
                        // ID_Familia is read without a NULL check. The INNER JOIN on Familias in
                        // the calling query means it cannot be NULL.
                        materialDLNew.ID_Familia = sqlReader.GetInt32(o_m_ID_Familia);
                        if (!sqlReader.IsDBNull(o_m_Nombre))
                            materialDLNew.Nombre_Material = sqlReader.GetString(o_m_Nombre);
                        if (!sqlReader.IsDBNull(o_m_ID_Modelo))
                            materialDLNew.ID_Modelo = sqlReader.GetInt32(o_m_ID_Modelo);
                        if (!sqlReader.IsDBNull(o_m_Importe))
                            materialDLNew.Importe = sqlReader.GetDecimal(o_m_Importe);
                        if (!sqlReader.IsDBNull(o_m_Orden))
                            materialDLNew.Orden = sqlReader.GetInt32(o_m_Orden);
                        if (!sqlReader.IsDBNull(o_m_TipoEsquemaGrafico))
                            materialDLNew.TipoEsquema = sqlReader.GetInt32(o_m_TipoEsquemaGrafico);
                        if (!sqlReader.IsDBNull(o_m_Dibujo))
                            materialDLNew.Dibujo = sqlReader.GetString(o_m_Dibujo);
                        if (!sqlReader.IsDBNull(o_m_Esquema))
                            materialDLNew.Esquema = sqlReader.GetString(o_m_Esquema);
                        if (!sqlReader.IsDBNull(o_m_Plano))
                            materialDLNew.Plano = sqlReader.GetString(o_m_Plano);
                        if (!sqlReader.IsDBNull(o_m_Imagen))
                            materialDLNew.Imagen = sqlReader.GetString(o_m_Imagen);

                        // The link runs both ways: the MaterialNecesidadDL points to its
                        // MaterialDL, and it also becomes the first entry in that material's
                        // LstMaterialNecesidadDL.
                        materialNecesidadDL.MaterialDL = materialDLNew;

                        materialDLNew.LstMaterialNecesidadDL = new List<MaterialNecesidadDL>();
                        materialDLNew.LstMaterialNecesidadDL.Add(materialNecesidadDL);

                        // FamiliaDL is built for every new material from the f_ columns.
                        // ID_Familia and ID_Linea are read without NULL checks; the name and order
                        // are optional.
                        materialDLNew.FamiliaDL = new FamiliasDL();
                        materialDLNew.FamiliaDL.ID_Familia = sqlReader.GetInt32(o_f_ID_Familia);
                        materialDLNew.FamiliaDL.ID_Linea = sqlReader.GetInt32(o_f_ID_Linea);

                        if (!sqlReader.IsDBNull(o_f_Nombre))
                            materialDLNew.FamiliaDL.Nombre = sqlReader.GetString(o_f_Nombre);
                        if (!sqlReader.IsDBNull(o_f_Orden))
                            materialDLNew.FamiliaDL.Orden = sqlReader.GetInt32(o_f_Orden);

                        lstMateriales.Add(materialDLNew);
                    }
                    else
                    {
                        // Si ya existe lo añadimos a la MaterialNecesidad lista
                        materialNecesidadDL.MaterialDL = materialDLFound;
                        // Reached only when the same pair of material and need appears again. This
                        // happens, for example, when the LEFT JOIN returns several transformer
                        // positions for one need.
                        materialDLFound.LstMaterialNecesidadDL.Add(materialNecesidadDL);
                    }
                }
            }

            return lstMateriales;
        }

        /// <summary>
        /// pConNecesidades = true, incluimos las necesidades en la lista
        /// pConNecesidades = false, NO incluimos las necesidades en la lista
        /// </summary>
        private List<MaterialDL> Convert_DT_Materiales_Materiales_Necesidades(ref SqlDataReader sqlReader, bool conNecesidades, bool conPosicionTrafoCbt = false, bool conFamilia = false)
        {
            List<MaterialDL> lstMateriales = null;
            if (sqlReader.HasRows)
            {
                lstMateriales = new List<MaterialDL>();

                // These material and mn_ aliases are required in every query that uses this
                // overload. GetOrdinal throws for any that is missing.
                int o_m_ID_Material = sqlReader.GetOrdinal("m_ID_Material");
                int o_m_ID_Familia = sqlReader.GetOrdinal("m_ID_Familia");
                int o_m_Nombre = sqlReader.GetOrdinal("m_Nombre");
                int o_m_ID_Modelo = sqlReader.GetOrdinal("m_ID_Modelo");
                int o_m_Importe = sqlReader.GetOrdinal("m_Importe");
                int o_m_Orden = sqlReader.GetOrdinal("m_Orden");
                int o_m_TipoEsquemaGrafico = sqlReader.GetOrdinal("m_TipoEsquemaGrafico");
                int o_m_Esquema = sqlReader.GetOrdinal("m_Esquema");
                int o_m_Plano = sqlReader.GetOrdinal("m_Plano");
                int o_m_Dibujo = sqlReader.GetOrdinal("m_Dibujo");
                int o_m_Imagen = sqlReader.GetOrdinal("m_Imagen");

                int o_mn_ID_Necesidad = sqlReader.GetOrdinal("mn_ID_Necesidad");
                int o_mn_OrdenMaterial = sqlReader.GetOrdinal("mn_OrdenMaterial");
                int o_mn_Cubierto = sqlReader.GetOrdinal("mn_Cubierto");

                int o_n_ID_GrupoNecesidades = 0;
                int o_n_Nombre = 0;
                int o_n_Compuesta = 0;
                int o_n_Orden = 0;

                if (conNecesidades)
                {
                    o_n_ID_GrupoNecesidades = sqlReader.GetOrdinal("n_ID_GrupoNecesidades");
                    o_n_Nombre = sqlReader.GetOrdinal("n_Nombre");
                    o_n_Compuesta = sqlReader.GetOrdinal("n_Compuesta");
                    o_n_Orden = sqlReader.GetOrdinal("n_Orden");
                }

                int o_ptc_ID = 0;
                int o_ptc_Id_Necesidad = 0;
                int o_ptc_Posicion = 0;

                if (conPosicionTrafoCbt)
                {
                    o_ptc_ID = sqlReader.GetOrdinal("ptc_ID");
                    o_ptc_Id_Necesidad = sqlReader.GetOrdinal("ptc_Id_Necesidad");
                    o_ptc_Posicion = sqlReader.GetOrdinal("ptc_Posicion");
                }

                int o_f_ID_Familia = 0;
                int o_f_ID_Linea = 0;
                int o_f_Nombre = 0;
                int o_f_Orden = 0;
                // f_ID_Linea is required here, unlike the other family columns, because it fills
                // either FamiliaDL.ID_Linea or MaterialDL.ID_Linea below.
                o_f_ID_Linea = sqlReader.GetOrdinal("f_ID_Linea");
                
                // The other family columns are optional. When the flag is off, o_f_ID_Familia
                // stays 0, and that later selects the branch that fills MaterialDL.ID_Linea.
                if (conFamilia)
                {
                    o_f_ID_Familia = sqlReader.GetOrdinal("f_ID_Familia");
                    o_f_Nombre = sqlReader.GetOrdinal("f_Nombre");
                    o_f_Orden = sqlReader.GetOrdinal("f_Orden");
                }

                int m_ID_Material = 0;
                int mn_ID_Necesidad = 0;
                // Holds the material for the current row, either the one already in the list or a
                // new one. It is reassigned at the start of every iteration.
                MaterialDL materialDLNew = null;

                while (sqlReader.Read())
                {
                    m_ID_Material = sqlReader.GetInt32(o_m_ID_Material);
                    mn_ID_Necesidad = sqlReader.GetInt32(o_mn_ID_Necesidad);

                    
                    // Buscar Material
                    MaterialDL materialDLFound = lstMateriales.Find(m => m.ID_Material == m_ID_Material);

                    // Si ya existe en la lista
                    if (materialDLFound != null)
                    {
                        // Rows are grouped by material ID only. A material covering needs 3 and 8
                        // becomes one MaterialDL with two entries in LstMaterialNecesidadDL, and
                        // its ID_NecesidadMaterial is 3, the first need seen.
                        materialDLNew = materialDLFound;
                    }
                    else
                    {
                        // Material fields are taken from the first row seen for the material.
                        // Later rows for that material only add need entries.
                        materialDLNew = new MaterialDL();
                        materialDLNew.LstMaterialNecesidadDL = new List<MaterialNecesidadDL>();
                        
                        materialDLNew.ID_Material = m_ID_Material;
                        materialDLNew.ID_Familia = sqlReader.GetInt32(o_m_ID_Familia);
                        if(!sqlReader.IsDBNull(o_m_Nombre))
                            materialDLNew.Nombre_Material = sqlReader.GetString(o_m_Nombre);
                        if(!sqlReader.IsDBNull(o_m_ID_Modelo))
                            materialDLNew.ID_Modelo = sqlReader.GetInt32(o_m_ID_Modelo);
                        if(!sqlReader.IsDBNull(o_m_Importe))
                            materialDLNew.Importe = sqlReader.GetDecimal(o_m_Importe);
                        if (!sqlReader.IsDBNull(o_m_Orden))
                            materialDLNew.Orden = sqlReader.GetInt32(o_m_Orden);
                        if (!sqlReader.IsDBNull(o_m_TipoEsquemaGrafico))
                            materialDLNew.TipoEsquema = sqlReader.GetInt32(o_m_TipoEsquemaGrafico);
                        if (!sqlReader.IsDBNull(o_m_Dibujo))
                            materialDLNew.Dibujo = sqlReader.GetString(o_m_Dibujo);
                        if(!sqlReader.IsDBNull(o_m_Esquema))
                            materialDLNew.Esquema = sqlReader.GetString(o_m_Esquema);
                        if (!sqlReader.IsDBNull(o_m_Plano))
                            materialDLNew.Plano = sqlReader.GetString(o_m_Plano);
                        if (!sqlReader.IsDBNull(o_m_Imagen))
                            materialDLNew.Imagen = sqlReader.GetString(o_m_Imagen);

                        // ID_Necesidad
                        materialDLNew.ID_NecesidadMaterial = mn_ID_Necesidad;

                    }

                    // Crear MaterialNecesidad
                    MaterialNecesidadDL materialNecesidadDL = new MaterialNecesidadDL();

                    // A new MaterialNecesidadDL is built for every row, including rows for a
                    // material that is already in the list.
                    materialNecesidadDL.IDMaterial = m_ID_Material;
                    materialNecesidadDL.IdNecesidad = mn_ID_Necesidad;

                    if (!sqlReader.IsDBNull(o_mn_OrdenMaterial))
                        materialNecesidadDL.OrdenMaterial = sqlReader.GetInt32(o_mn_OrdenMaterial);
                    if (!sqlReader.IsDBNull(o_mn_Cubierto))
                        materialNecesidadDL.Cubierto = sqlReader.GetBoolean(o_mn_Cubierto);

                    // Necesidad
                    NecesidadDL necesidadDL = new NecesidadDL();
                    // Each row gets its own NecesidadDL. Two materials that cover the same need
                    // therefore hold separate need objects, unlike the list-based overload, which
                    // reuses the caller's objects.
                    necesidadDL.IdNecesidad = mn_ID_Necesidad;
                    // A zero ordinal means the need columns were not requested. In that case the
                    // NecesidadDL carries only its ID.
                    if (o_n_ID_GrupoNecesidades != 0)
                    {
                        // The group ID gates the rest: when it is NULL, the name, Compuesta and
                        // Orden are not read either, and the need carries only its ID.
                        if (!sqlReader.IsDBNull(o_n_ID_GrupoNecesidades))
                        {
                            necesidadDL.ID_GrupoNecesidad = sqlReader.GetInt32(o_n_ID_GrupoNecesidades);
                            if (!sqlReader.IsDBNull(o_n_Nombre))
                                necesidadDL.NombreNecesidad = sqlReader.GetString(o_n_Nombre);
                            if(!sqlReader.IsDBNull(o_n_Compuesta))
                                necesidadDL.Compuesta = sqlReader.GetBoolean(o_n_Compuesta);
                            if (!sqlReader.IsDBNull(o_n_Orden))
                            {
                                necesidadDL.Orden = sqlReader.GetInt32(o_n_Orden);
                            }
                        }
                    }
                    
                    // Meter en MaterialNecesidadDL la necesidad
                    materialNecesidadDL.NecesidadDL = necesidadDL;
             
                    // PosicionTrafoDL
                    if (o_ptc_ID != 0)
                    {
                        if (!sqlReader.IsDBNull(o_ptc_ID))
                        {
                            // Set on this row's own NecesidadDL, so no other row's need object and
                            // none of the caller's objects are changed.
                            materialNecesidadDL.NecesidadDL.PosicionTrafoDL = new PosicionTrafoDL();
                            materialNecesidadDL.NecesidadDL.PosicionTrafoDL.ID = mn_ID_Necesidad;

                            if (!sqlReader.IsDBNull(o_ptc_Id_Necesidad))
                                materialNecesidadDL.NecesidadDL.PosicionTrafoDL.ID_Necesidad = sqlReader.GetInt32(o_ptc_Id_Necesidad);

                            if (!sqlReader.IsDBNull(o_ptc_Posicion))
                                materialNecesidadDL.NecesidadDL.PosicionTrafoDL.Posicion = sqlReader.GetInt32(o_ptc_Posicion);
                        }
                    }

                    // Añadir a materiles la MaterialNecesidad
                    materialDLNew.LstMaterialNecesidadDL.Add(materialNecesidadDL);

                    // Añadir la familia a Materiales
                    if (o_f_ID_Familia != 0)
                    {
                        // With family columns requested, FamiliaDL is built when the family ID is
                        // not NULL. Without them, the else branch stores only the line in
                        // MaterialDL.ID_Linea, read without a NULL check.
                        if (!sqlReader.IsDBNull(o_f_ID_Familia))
                        {
                            // Replaced on every row of the material, not only on the first. All
                            // rows of one material carry the same m.ID_Familia, so the values
                            // written stay the same.
                            materialDLNew.FamiliaDL = new FamiliasDL();
                            materialDLNew.FamiliaDL.ID_Familia = sqlReader.GetInt32(o_f_ID_Familia);
                            materialDLNew.FamiliaDL.ID_Linea = sqlReader.GetInt32(o_f_ID_Linea);

                            if (!sqlReader.IsDBNull(o_f_Nombre))
                                materialDLNew.FamiliaDL.Nombre = sqlReader.GetString(o_f_Nombre);
                            if (!sqlReader.IsDBNull(o_f_Orden))
                                materialDLNew.FamiliaDL.Orden = sqlReader.GetInt32(o_f_Orden);
                        }
                    }
                    else
                        materialDLNew.ID_Linea = sqlReader.GetInt32(o_f_ID_Linea);

                    // Si NO existe en la lista la añadimos
                    if (materialDLFound == null)
                        lstMateriales.Add(materialDLNew);
                }
            }

            return lstMateriales;
        }

        /// <summary>
        /// Convierte el SqlDataReader de la consulta que une la tablas de Capitulos, Lineas, Familias en una lista de CapitulosDL
        /// </summary>
        private List<Presupuestos_UI> Convert_DT_To_CapitulosDL(ref SqlDataReader sqlReader)
        {
            List<Presupuestos_UI> lstCapitulos = null;
            if (sqlReader.HasRows)
            {
                lstCapitulos = new List<Presupuestos_UI>();

                // Ordinals are resolved once by alias, so the SELECT can list the columns in any
                // order as long as every alias used here is present.
                int o_c_ID_Capitulo = sqlReader.GetOrdinal("c_ID_Capitulo");
                int o_c_Nombre = sqlReader.GetOrdinal("c_Nombre");
                int o_c_Orden = sqlReader.GetOrdinal("c_Orden");

                int o_l_ID_Capitulo = sqlReader.GetOrdinal("l_ID_Capitulo");
                int o_l_ID_Linea = sqlReader.GetOrdinal("l_ID_Linea");
                int o_l_Nombre = sqlReader.GetOrdinal("l_Nombre");
                int o_l_Orden = sqlReader.GetOrdinal("l_Orden");

                int o_f_ID_Familia = sqlReader.GetOrdinal("f_ID_Familia");
                int o_f_ID_Linea = sqlReader.GetOrdinal("f_ID_Linea");
                int o_f_Nombre = sqlReader.GetOrdinal("f_Nombre");
                int o_f_Orden = sqlReader.GetOrdinal("f_Orden");

                int c_ID_Capitulo = 0;
                int l_ID_Capitulo = 0;
                int l_ID_Linea = 0;
                int f_ID_Familia = 0;
                Presupuestos_UI capituloDL_Found = null;
                Presupuestos_UI capituloDL_New = null;
                FamiliasDL famDL_Found = null;
                FamiliasDL famDL_New = null;
                LineasDL lineaDL_Found = null;
                LineasDL lineaDL_New = null;

                while (sqlReader.Read())
                {
                    c_ID_Capitulo = sqlReader.GetInt32(o_c_ID_Capitulo);

                    // Buscamos en la lista el capitulo por si ya ha sido añadido
                    capituloDL_Found = lstCapitulos.Find(m => m.IDCapitulo == c_ID_Capitulo);

                    // Si ya está en la lista está en un objeto predefinido y sólo añadimos las líneas
                    if (capituloDL_Found != null)
                        capituloDL_New = capituloDL_Found;
                    else
                    {
                        // Si no creamos el capítulo
                        capituloDL_New = new Presupuestos_UI();
                        // Chapter name and order come from the first row seen for the chapter.
                        // Later rows for the same chapter only add lines and families.
                        capituloDL_New.IDCapitulo = c_ID_Capitulo;
                        if (!sqlReader.IsDBNull(o_c_Nombre))
                            capituloDL_New.Nombre = sqlReader.GetString(o_c_Nombre);
                        if (!sqlReader.IsDBNull(o_c_Orden))
                            capituloDL_New.Orden = sqlReader.GetInt32(o_c_Orden);
                    }

                    // Miramos si las líneas ya han sido añadidas
                    c_ID_Capitulo = sqlReader.GetInt32(o_l_ID_Capitulo);
                    // Lines are looked up by ID only inside the current chapter's Lineas list,
                    // never across chapters.
                    l_ID_Linea = sqlReader.GetInt32(o_l_ID_Linea);

                    // Lineas is null on a chapter just created. Creating the list here means that
                    // the first line of a chapter is always treated as new.
                    if (capituloDL_New.Lineas == null)
                    {
                        capituloDL_New.Lineas = new List<LineasDL>();
                        lineaDL_Found = null;
                    }
                    else
                        lineaDL_Found = capituloDL_New.Lineas.Find(m => m.IDLinea == l_ID_Linea);

                    // Buscamos en la lista de lineas la línea puesto que estaba en Familias puede estar repetida
                    if (lineaDL_Found != null)
                        lineaDL_New = lineaDL_Found;
                    else
                    {
                        // Sino las añadimos
                        lineaDL_New = new LineasDL();

                        l_ID_Capitulo = sqlReader.GetInt32(o_l_ID_Capitulo);
                        lineaDL_New.IDLinea = l_ID_Linea;
                        lineaDL_New.IDCapitulo = l_ID_Capitulo;
                        if (!sqlReader.IsDBNull(o_l_Nombre))
                            lineaDL_New.Nombre = sqlReader.GetString(o_l_Nombre);
                        if (!sqlReader.IsDBNull(o_l_Orden))
                            lineaDL_New.Orden = sqlReader.GetInt32(o_l_Orden);

                        // Each new line starts with an empty family list, so the family lookup
                        // below never runs against null.
                        lineaDL_New.Familias = new List<FamiliasDL>();
                        capituloDL_New.Lineas.Add(lineaDL_New);
                    }

                    // Miramos si la Familia ya ha sido añadida
                    f_ID_Familia = sqlReader.GetInt32(o_f_ID_Familia);

                    // Buscamos en la lista de Familias la familia
                    famDL_Found = lineaDL_New.Familias.Find(m => m.ID_Familia == f_ID_Familia);

                    if (famDL_Found != null)
                        famDL_New = famDL_Found;
                    else
                    {
                        // Sino las añadimos
                        famDL_New = new FamiliasDL();

                        // Family fields come from the current row. f_ID_Linea is read without a
                        // NULL check, and the INNER JOIN on ID_Linea means it cannot be NULL.
                        famDL_New.ID_Familia = f_ID_Familia;
                        famDL_New.ID_Linea = sqlReader.GetInt32(o_f_ID_Linea);
                        if (!sqlReader.IsDBNull(o_f_Nombre))
                            famDL_New.Nombre = sqlReader.GetString(o_f_Nombre);
                        if (!sqlReader.IsDBNull(o_f_Orden))
                            famDL_New.Orden = sqlReader.GetInt32(o_f_Orden);

                        lineaDL_New.Familias.Add(famDL_New);
                    }

                    // Añadimos el nuevo capitulo a la lista de Capitulos
                    if (capituloDL_Found == null) 
                        lstCapitulos.Add(capituloDL_New);
                }
            }

            return lstCapitulos;
        }

        #endregion

        #region Grid Necesidades

        /// <summary>
        /// Every material is returned as a grid row with Estado 1 and not selected. A NULL name
        /// leaves Nombre unset.
        /// </summary>
        public BindingList<NecesidadMaterialVentanaDL> ObtenerListaGridVentanaNecesidadesMateriales()
        {
            // A BindingList raises ListChanged when items are added or removed, so a bound grid
            // picks up the rows as they are added.
            BindingList<NecesidadMaterialVentanaDL> lista = new BindingList<NecesidadMaterialVentanaDL>();
            string sql = "SELECT ID_Material, Nombre FROM Materiales ORDER BY Orden ";
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                // The using block disposes the reader even when a row fails to read. The reader
                // comes from the inherited ExecuteReader helper, not from a command bound here.
                using (SqlDataReader dr = ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        NecesidadMaterialVentanaDL necesidadMaterialVentanaDL = new NecesidadMaterialVentanaDL();
                        // Columns are read by position: 0 is ID_Material and 1 is Nombre, matching
                        // the SELECT above. GetInt32 throws on a NULL ID.
                        necesidadMaterialVentanaDL.ID_Material = dr.GetInt32(0);
                        if (!dr.IsDBNull(1))
                            necesidadMaterialVentanaDL.Nombre = dr.GetString(1);
                        necesidadMaterialVentanaDL.Estado = 1;
                        necesidadMaterialVentanaDL.Seleccionado = false;
                        lista.Add(necesidadMaterialVentanaDL);
                    }
                }

                return lista;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerListaGridVentanaNecesidadesMateriales: " + ex.Message, new Exception());
            }
        }
        #endregion

        #region Dibujos y Planos

        public int InsertarImagenEsquemaBBDD(int id, string imagen, string usuario)
        {
            // Stores the diagram text in the Esquema column. Unlike the other image setters, a
            // null user is passed through as it is.
            string sql = "UPDATE Materiales SET Esquema = @prDibujo, ModificadoPor = @slqParam_modificadoPor WHERE ID_Material = @idMaterial";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            try
            {
                // All three parameters are added inside the try block, so an error while binding
                // them is wrapped the same way as a database error.
                cmd.Parameters.Add("@prDibujo", SqlDbType.VarChar).Value = imagen;
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = id;
                cmd.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = usuario;

                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertarImagenEsquemaBBDD: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Same result rules as ObtenerDibujo, applied to the Esquema column: a NULL column gives
        /// an empty string, and an unknown ID ends in the wrapped exception.
        /// </summary>
        public string ObtenerImagenEsquema(int IDMaterial)
        {
            string img;
            string sqlSelect = "SELECT Esquema FROM Materiales WHERE ID_Material = @idMaterial ";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlSelect;

            cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = IDMaterial;

            try
            {
                img = ExecuteScalar(cmd).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerImagenEsquema: " + ex.Message, new Exception());
            }

            return img;
        }

        /// <summary>
        /// Same result rules as ObtenerDibujo, applied to the Plano column. ObtenerPlanoDeMaterial
        /// reads the same column but builds its filter by concatenation.
        /// </summary>
        public string ObtenerImagenPlano(int IDMaterial)
        {
            string img;
            string sqlSelect = "SELECT Plano FROM Materiales WHERE ID_Material = @idMaterial ";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlSelect;

            cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = IDMaterial;

            try
            {
                img = ExecuteScalar(cmd).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerImagenPlano: " + ex.Message, new Exception());
            }

            return img;
        }

        /// <summary>
        /// Counts the characteristics linked to the material; 0 means none.
        /// </summary>
        public int TieneCaracteristica(int id_material)
        {
            int intResult = 0;
            // COUNT over the link table filtered by material counts every characteristic row for
            // it. An unknown material gives 0, because COUNT always returns a row.
            string strSelect = $"SELECT COUNT(ID_Material) FROM MaterialesCaracteristicas WHERE ID_Material = {id_material}";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TieneCaracteristica: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts the Elementos rows that reference the material. 0 means none, and also covers an
        /// unknown material ID.
        /// </summary>
        public int TieneElemento(int id_material)
        {
            int intResult = 0;
            string strSelect = $"SELECT COUNT(ID_Material) FROM Elementos WHERE ID_Material = {id_material}";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TieneElemento: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts the MaterialesNecesidades links for the material. A material with none is left
        /// out of CargarTodosMaterialesNecesidades and of the lists that inner-join
        /// MaterialesNecesidades.
        /// </summary>
        public int TieneNecesidad(int id_material)
        {
            int intResult = 0;
            string strSelect = $"SELECT COUNT(ID_Material) FROM MaterialesNecesidades WHERE ID_Material = {id_material}";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TieneNecesidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Writes plan text into Plano. Unlike UpdatePlanoDeMaterial, an empty plan is kept as an
        /// empty string, and the row count is returned.
        /// </summary>
        public int InsertarImagenPlanoBBDD(int id, string imagen, string usuario)
        {
            string sql = "";

            sql = @"UPDATE Materiales SET Plano = @prDibujo, ModificadoPor = @slqParam_modificadoPor WHERE ID_Material = @idMaterial";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                cmd.Parameters.Add("@prDibujo", SqlDbType.VarChar).Value = imagen;
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = id;
                cmd.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = usuario ?? string.Empty;

                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertarImagenPlanoBBDD: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtener el nombre de la familia
        /// </summary>
        public string ObtenerNombreFamilia(int id_familia)
        {
            string nombre_familia = string.Empty;
            string sql = $"SELECT Nombre FROM Familias WHERE ID_Familia = { id_familia }";

            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                // A NULL name gives an empty string through DBNull.ToString. A missing family ends
                // in the wrapped exception, because ToString is then called on a null scalar.
                nombre_familia = ExecuteScalar(cmd).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerNombreFamilia: " + ex.Message, new Exception());
            }

            return nombre_familia;
        }

        /// <summary>
        /// Sets the material's plan, storing an empty plan as NULL. An UPDATE returns no result
        /// set, so ExecuteScalar gives null and the method returns 0 whatever the number of rows
        /// changed.
        /// </summary>
        public int UpdatePlanoDeMaterial(int idMaterial, string plano, string usuario)
        {
            int resultado;
            // The material ID is concatenated into the text as an int, while the plan and the user
            // are bound as parameters.
            string sql = @"UPDATE Materiales SET Plano = @plano , ModificadoPor = @slqParam_modificadoPor WHERE ID_Material = " + idMaterial;
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                // A null plano throws on Equals. This happens inside the try block, so the caller
                // sees it as the wrapped exception.
                cmd.Parameters.Add("@plano", SqlDbType.VarChar).Value = plano.Equals(string.Empty) ? DBNull.Value : (object)plano;
                cmd.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = usuario ?? string.Empty;
                resultado = System.Convert.ToInt32(ExecuteScalar(cmd));
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.UpdatePlanoDeMaterial: " + ex.Message, new Exception());
            }

            return resultado;
        }

        /// <summary>
        /// Throws the wrapped exception when the material does not exist; a NULL plan gives an
        /// empty string.
        /// </summary>
        public string ObtenerPlanoDeMaterial(int idMaterial)
        {
            string plano;
            // Reads the same column as ObtenerImagenPlano, but puts the ID into the text by
            // concatenation instead of binding it as a parameter.
            string sql = @"SELECT Plano FROM Materiales WHERE ID_Material = " + idMaterial;
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                plano = ExecuteScalar(cmd).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerPlanoDeMaterial: " + ex.Message, new Exception());
            }

            return plano;
        }

        public DataTable ObtenerPlanosDeMateriales()
        {
            try
            {
                // Returns ID and plan for every material, with no filter and no ORDER BY, so the
                // row order is whatever SQL Server produces.
                string strSQL = "SELECT ID_Material, Plano FROM Materiales";

                DataTable DT = GetDataTable(strSQL);

                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerPlanosDeMateriales: " + ex.Message, new Exception());
            }
        }
        #endregion

        #region Reglas Funcionales

        /// <summary>
        /// Counts rule conditions on the material, limited to the four relation types listed, which
        /// are sent as an IN list of their numeric enum values.
        /// </summary>
        public int MaterialAsociado_A_ReglasCondiciones(int pIDMaterial)
        {
            try
            {
                // Each enum member is converted to Int16 and then to text, and the results are
                // joined with commas. For example, members with values 5, 6, 7 and 8 give
                // "5,6,7,8" for the IN filter.
                string idsRelacion = (Convert.ToInt16(Enums.TipoRelacionEnum.STBAD)).ToString() + "," 
                                + (Convert.ToInt16(Enums.TipoRelacionEnum.STBPD)).ToString() + ","
                                + (Convert.ToInt16(Enums.TipoRelacionEnum.STCCI)).ToString() + ","
                                + (Convert.ToInt16(Enums.TipoRelacionEnum.STCCD)).ToString();
                int resultado = 0;

                // Counts only conditions whose rule's relation type is in the list. COUNT(rc.id)
                // skips rows where rc.id is NULL.
                string sql = string.Format(@" 
							SELECT COUNT(rc.id) numero  
                                                    FROM Reglas_Condiciones rc 
                                                		INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
                                                		INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                                	WHERE rc.ID_Material = @idMaterial
                                                		AND rel.ID_Tipo_Relacion in ({0})", idsRelacion);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                // An int never equals string.Empty, so the material ID is always sent and never
                // NULL.
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = pIDMaterial.Equals(string.Empty) ? DBNull.Value : (object)pIDMaterial;

                resultado = System.Convert.ToInt32(ExecuteScalar(cmd));
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.MaterialAsociado_A_ReglasCondiciones: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts "Cubrir" rules whose result is this material for the given target need.
        /// </summary>
        public int MaterialAsociado_A_ReglasResultados(int pIDMaterial, int pIDNecesidad)
        {
            try
            {
                int resultado = 0;

                // The material is matched against the result value of the rule, and the need
                // against the relation's target entity. Only relations of the type bound below are
                // counted.
                string sql = @"SELECT count(rr.ID)
 FROM Reglas_Resultados rr  
 INNER JOIN Reglas reg on rr.Id_Regla = reg.ID
 INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
 WHERE rr.Id_ValorResultado= @idMaterial  
 AND rel.ID_Tipo_Relacion = @tipoRelacion and rel.ID_Entidad_Objetivo = @idNecesidad";

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = pIDMaterial.Equals(string.Empty) ? DBNull.Value : (object)pIDMaterial;
                cmd.Parameters.Add("@tipoRelacion", SqlDbType.Int).Value = Enums.TipoRelacionEnum.Cubrir;
                cmd.Parameters.Add("@idNecesidad", SqlDbType.Int).Value = pIDNecesidad.Equals(string.Empty) ? DBNull.Value : (object)pIDNecesidad;

                resultado = System.Convert.ToInt32(ExecuteScalar(cmd));
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.MaterialAsociado_A_ReglasResultados: " + ex.Message, new Exception());
            }
        }
        #endregion

        /// <summary>
        /// Counts the Planos rows that reference the material. 0 means no plan row refers to it.
        /// </summary>
        public int PlanosAsociados_A_Material(int pIDMaterial)
        {
            try
            {
                int resultado = 0;
                string sql = @"SELECT COUNT(p.ID_Material) FROM Planos p WHERE P.ID_Material = @idMaterial";

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = pIDMaterial.Equals(string.Empty) ? DBNull.Value : (object)pIDMaterial;
                resultado = System.Convert.ToInt32(ExecuteScalar(cmd));
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.PlanosAsociados_A_Material: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts the EsquemasMateriales rows that reference the material. An unknown ID gives 0.
        /// </summary>
        public int EsquemasAsoaciados_A_Material(int pIDMaterial)
        {
            try
            {
                int resultado = 0;
                string sql = @"SELECT COUNT(em.ID_Material) 
 FROM EsquemasMateriales em
 WHERE em.ID_Material = @idMaterial";

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = pIDMaterial.Equals(string.Empty) ? DBNull.Value : (object)pIDMaterial;
                resultado = System.Convert.ToInt32(ExecuteScalar(cmd));
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EsquemasAsoaciados_A_Material: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts the TextoPrestoMateriales rows that reference the material. An unknown ID gives
        /// 0.
        /// </summary>
        public int TextPrestoAsociado_A_Material(int pIDMaterial)
        {
            try
            {
                int resultado = 0;
                string sql = @"SELECT COUNT(em.ID_Material) 
 FROM TextoPrestoMateriales em
 WHERE em.ID_Material = @idMaterial";

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = pIDMaterial.Equals(string.Empty) ? DBNull.Value : (object)pIDMaterial;

                resultado = System.Convert.ToInt32(ExecuteScalar(cmd));
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TextPrestoAsociado_A_Material: " + ex.Message, new Exception());
            }
        }


        public int TieneRelacionesDeMaterial(int pIDMaterial)
        {
            try
            {
                // Same four relation types as MaterialAsociado_A_ReglasCondiciones, listed in a
                // different order, which does not change what an IN filter matches.
                string idsRelacion = (Convert.ToInt16(Enums.TipoRelacionEnum.STBAD)).ToString() + "," 
                                    + (Convert.ToInt16(Enums.TipoRelacionEnum.STBPD)).ToString() + "," 
                                    + (Convert.ToInt16(Enums.TipoRelacionEnum.STCCD)).ToString() + ","
                                    + (Convert.ToInt16(Enums.TipoRelacionEnum.STCCI)).ToString();
                
                int resultado = 0;

                // Counts relations whose target entity equals the material ID. The parameter is
                // named for an entity value, but it is the material ID that is bound to it.
                string sql = string.Format(@"SELECT COUNT(ID_Entidad_Objetivo) FROM Relaciones r
 WHERE r.ID_Entidad_Objetivo = @idEntidadValor AND r.ID_Tipo_Relacion in ({0})", idsRelacion);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                cmd.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = pIDMaterial.Equals(string.Empty) ? DBNull.Value : (object)pIDMaterial;

                resultado = System.Convert.ToInt32(ExecuteScalar(cmd));
                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TieneRelacionesDeMaterial: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Unlike the other ID helpers, this returns MAX itself without adding 1. A highest ID of 7
        /// returns 7 and an empty table returns 1, so callers must add 1 before inserting.
        /// </summary>
        public int SelectIDMaximoMaterialesNoSustituibles()
        {
            int maximoID = int.MinValue;
            // On an empty table this returns 1, and the caller's +1 then gives 2, so the first
            // rule created gets ID 2 rather than 1.
            string strSelect = "SELECT CASE WHEN MAX(ID_MaterialesNoSustituibles) IS NULL THEN '1' ELSE MAX(ID_MaterialesNoSustituibles) END FROM MaterialesNoSustituibles";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                maximoID = Convert.ToInt32(ExecuteScalar(cmd));
                return maximoID;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.SelectIDMaximoMaterialesNoSustituibles: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Lists the non-substitutable rules for the grid, replacing IDs with readable names. The
        /// LEFT JOINs keep rules whose related rows are missing. Values are looked up by the fixed
        /// entity-value IDs 12, 18 and 15, and the transformer count is matched against the numeric
        /// value, not against the value ID.
        /// </summary>
        public BindingList<MaterialNoSustituible_UI> DataReaderMaterialesNoSustituiblesToList()
        {
            BindingList<MaterialNoSustituible_UI> pLista = new BindingList<MaterialNoSustituible_UI>();

            try
            {
                // Materiales is joined twice under two aliases, once for the rule's material and
                // once for its building material, so both names come back in one row.
                string sql = @"SELECT  mns.ID_MaterialesNoSustituibles,
 m.Nombre AS Material,
 mn.Nombre AS MaterialEdificio,
 n.Nombre AS Necesidad,
 v.Descripcion AS TipoCentro,
 va.Descripcion AS NumTrafos, 
 l.Nombre AS Linea,
 val.descripcion AS Aparamenta,
 f.Nombre AS Familia,
 mns.NoSustituible,mns.NoBorrar,mns.Añadir,mns.ModificadoPor 
 FROM MaterialesNoSustituibles mns
 LEFT JOIN Materiales m ON m.ID_Material = mns.ID_Material
 LEFT JOIN Materiales mn ON mn.ID_Material = mns.Id_MaterialEdificio
 LEFT JOIN Familias f ON mns.ID_Familia = f.ID_Familia
 LEFT JOIN Necesidades n ON n.ID_Necesidad = mns.ID_Necesidad 
 LEFT JOIN Valores v ON mns.TipoCentro = v.ID_Valor AND v.ID_EntidadValor = 12 
 LEFT JOIN Valores va ON  mns.NumTrafos = convert(int,va.ValorNumerico) AND va.ID_EntidadValor = 18
 LEFT JOIN Valores val ON mns.TipoAparamenta = val.ID_Valor AND val.ID_EntidadValor = 15 
 LEFT JOIN Lineas l ON l.ID_Linea = mns.ID_Linea";

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                // Columns are read by name through the reader's indexer, which gives DBNull.Value
                // for NULL cells. That is what the checks below compare against.
                using (SqlDataReader dr = ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        MaterialNoSustituible_UI materialReglasUsuarioDL = new MaterialNoSustituible_UI();
                        // The key is converted without a NULL check. It comes from
                        // MaterialesNoSustituibles itself, not from one of the LEFT JOINs.
                        materialReglasUsuarioDL.ID_MaterialesNoSustituibles = Convert.ToInt32(dr["ID_MaterialesNoSustituibles"]);
                        // Material is read with ToString, so a missing material becomes an empty
                        // string, not null.
                        materialReglasUsuarioDL.Material = dr["Material"].ToString();
                        if(dr["MaterialEdificio"] != System.DBNull.Value)
                            materialReglasUsuarioDL.Nombre_MaterialEdificio = dr["MaterialEdificio"].ToString();
                        if(dr["Necesidad"] != System.DBNull.Value)
                            materialReglasUsuarioDL.Necesidad = dr["Necesidad"].ToString();
                        if (dr["TipoCentro"] != System.DBNull.Value)
                            materialReglasUsuarioDL.TipoCentro = dr["TipoCentro"].ToString();
                        if (dr["NumTrafos"] != System.DBNull.Value)
                            materialReglasUsuarioDL.NumTrafos = dr["NumTrafos"].ToString();
                        if (dr["Linea"] != System.DBNull.Value)
                            materialReglasUsuarioDL.Linea = dr["Linea"].ToString();
                        if(dr["Aparamenta"] != System.DBNull.Value)
                            materialReglasUsuarioDL.Aparamento = dr["Aparamenta"].ToString();
                        if (dr["Familia"] != System.DBNull.Value)
                            materialReglasUsuarioDL.NombreFamilia = dr["Familia"].ToString();
                        
                        // The three flags are converted directly, so a NULL in any of them makes
                        // Convert.ToBoolean throw. The exception is wrapped.
                        materialReglasUsuarioDL.NoSustituible = Convert.ToBoolean(dr["NoSustituible"]);
                        materialReglasUsuarioDL.NoBorrar = Convert.ToBoolean(dr["NoBorrar"]);
                        materialReglasUsuarioDL.Añadir = Convert.ToBoolean(dr["Añadir"]);
                        // Estado is set to 1 for every row loaded, the same value
                        // ObtenerListaGridVentanaNecesidadesMateriales sets on its rows.
                        materialReglasUsuarioDL.Estado = 1;
                        pLista.Add(materialReglasUsuarioDL);
                    }

                    // The reader would also be closed when the using block disposes it at the end
                    // of the block.
                    dr.Close();
                }

                return pLista;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.DataReaderMaterialesNoSustituiblesToList: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerValoresPorEntidadValor(int idEntidadValor)
        {
            DataTable DT = null;
            // ValorNumerico is converted to int inside the query, so any fraction is dropped. A
            // stored 2.9 comes back as 2.
            string strSelect = @"SELECT ID_Valor, convert(int, ValorNumerico) AS ValorNumerico, Descripcion FROM Valores WHERE ID_EntidadValor = @idEntidadValor";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;
            cmd.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = idEntidadValor;
            try
            {
                DT = GetDataTable(cmd);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerValoresPorEntidadValor: " + ex.Message, new Exception());
            }
        }

        public DataTable ObtenerCantidadValoresPorEntidadValor(int idEntidadValor)
        {
            DataTable DT = null;
            // The count comes back as a table with one row and one unnamed column, not as a
            // scalar. The caller reads it from the first cell.
            string strSelect = @"SELECT count(ID_Valor) FROM Valores WHERE ID_EntidadValor = @idEntidadValor";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;
            cmd.Parameters.Add("@idEntidadValor", SqlDbType.Int).Value = idEntidadValor;
            try
            {
                DT = GetDataTable(cmd);
                return DT;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerCantidadValoresPorEntidadValor: " + ex.Message, new Exception());
            }
        }

        public int DeleteMaterialNoSustituible(MaterialesNoSustituiblesDL objMaterial)
        {
            string sql = "DELETE FROM MaterialesNoSustituibles WHERE ID_MaterialesNoSustituibles = @id";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                // Only the rule's key is taken from the object. The statement removes that single
                // row and returns the count.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = objMaterial.ID_MaterialesNoSustituibles;

                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.DeleteMaterialNoSustituible: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// The rule ID is supplied by the caller, usually SelectIDMaximoMaterialesNoSustituibles
        /// plus 1.
        /// </summary>
        public int InsertMaterialNoSustituible(MaterialesNoSustituiblesDL objMaterial)
        {
            string strSentencia =
                    @"INSERT INTO MaterialesNoSustituibles (ID_MaterialesNoSustituibles, ID_Material, Id_MaterialEdificio,
 ID_Necesidad, TipoCentro, NumTrafos, ID_Linea, TipoAparamenta, ID_Familia, NoSustituible, NoBorrar, Añadir) 
 Values (@ID_MaterialesNoSustituibles, @ID_Material, @ID_MaterialEdificio, 
 @ID_Necesidad, @TipoCentro, @NumTrafos, @ID_Linea,
 @TipoAparamenta, @ID_Familia, @NoSustituible, @NoBorrar, @Añadir) ";
            
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            try
            {
                // The parameters are added inside the try block, so an exception while reading a
                // property of objMaterial is wrapped too.
                sqlCommand.Parameters.Add("@ID_MaterialesNoSustituibles", SqlDbType.Int).Value = objMaterial.ID_MaterialesNoSustituibles;
                // Equals(null) on a value-type property is always false, so each value is sent as
                // it stands. Only a nullable property that holds no value becomes NULL.
                sqlCommand.Parameters.Add("@ID_Material", SqlDbType.Int).Value = objMaterial.ID_Material.Equals(null) ? DBNull.Value : (object)objMaterial.ID_Material;
                sqlCommand.Parameters.Add("@ID_MaterialEdificio", SqlDbType.Int).Value = objMaterial.ID_MaterialEdificio.Equals(null) ? DBNull.Value : (object)objMaterial.ID_MaterialEdificio;
                sqlCommand.Parameters.Add("@ID_Necesidad", SqlDbType.Int).Value = objMaterial.ID_Necesidad.Equals(null) ? DBNull.Value : (object)objMaterial.ID_Necesidad;
                // NoSustituible and, below, Añadir are sent as bits with no NULL alternative, so
                // every new rule gets explicit values for both.
                sqlCommand.Parameters.Add("@NoSustituible", SqlDbType.Bit).Value = objMaterial.NoSustituible;
                sqlCommand.Parameters.Add("@TipoCentro", SqlDbType.Int).Value = objMaterial.TipoCentro.Equals(null) ? DBNull.Value : (object)objMaterial.TipoCentro;
                sqlCommand.Parameters.Add("@NumTrafos", SqlDbType.Int).Value = objMaterial.NumTrafos.Equals(null) ? DBNull.Value : (object)objMaterial.NumTrafos;
                sqlCommand.Parameters.Add("@ID_Linea", SqlDbType.Int).Value = objMaterial.ID_Linea.Equals(null) ? DBNull.Value : (object)objMaterial.ID_Linea;
                sqlCommand.Parameters.Add("@NoBorrar", SqlDbType.Bit).Value = objMaterial.NoBorrar.Equals(null) ? DBNull.Value : (object)objMaterial.NoBorrar;
                sqlCommand.Parameters.Add("@TipoAparamenta", SqlDbType.Int).Value = objMaterial.TipoAparamenta.Equals(null) ? DBNull.Value : (object)objMaterial.TipoAparamenta;
                sqlCommand.Parameters.Add("@ID_Familia", SqlDbType.Int).Value = objMaterial.ID_Familia.Equals(null) ? DBNull.Value : (object)objMaterial.ID_Familia;
                sqlCommand.Parameters.Add("@Añadir", SqlDbType.Bit).Value = objMaterial.Añadir;

                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertMaterialNoSustituible: " + ex.Message, new Exception());
            }
        }

        public int UpdateMaterialNoSustituible(MaterialesNoSustituiblesDL objMaterial)
        {
            // Every column except the key is replaced, so the caller has to pass the complete rule
            // and not only the changed fields.
            string strSentencia = @"Update MaterialesNoSustituibles SET ID_Material = @ID_Material,  Id_MaterialEdificio = @ID_MaterialEdificio, TipoAparamenta = @TipoAparamenta, ID_Familia = @ID_Familia, ID_Necesidad = @ID_Necesidad, NoSustituible = @NoSustituible, TipoCentro = @TipoCentro, NumTrafos = @NumTrafos, ID_Linea = @ID_Linea, NoBorrar = @NoBorrar, Añadir = @Añadir WHERE ID_MaterialesNoSustituibles = @ID_MaterialesNoSustituibles ";
            
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            try
            {
                sqlCommand.Parameters.Add("@ID_MaterialesNoSustituibles", SqlDbType.Int).Value = objMaterial.ID_MaterialesNoSustituibles;
                sqlCommand.Parameters.Add("@ID_Material", SqlDbType.Int).Value = objMaterial.ID_Material.Equals(null) ? DBNull.Value : (object)objMaterial.ID_Material;
                sqlCommand.Parameters.Add("@ID_MaterialEdificio", SqlDbType.Int).Value = objMaterial.ID_MaterialEdificio.Equals(null) ? DBNull.Value : (object)objMaterial.ID_MaterialEdificio;
                sqlCommand.Parameters.Add("@ID_Necesidad", SqlDbType.Int).Value = objMaterial.ID_Necesidad.Equals(null) ? DBNull.Value : (object)objMaterial.ID_Necesidad;
                sqlCommand.Parameters.Add("@NoSustituible", SqlDbType.Bit).Value = objMaterial.NoSustituible;
                sqlCommand.Parameters.Add("@TipoCentro", SqlDbType.Int).Value = objMaterial.TipoCentro.Equals(null) ? DBNull.Value : (object)objMaterial.TipoCentro;
                sqlCommand.Parameters.Add("@NumTrafos", SqlDbType.Int).Value = objMaterial.NumTrafos.Equals(null) ? DBNull.Value : (object)objMaterial.NumTrafos;
                sqlCommand.Parameters.Add("@ID_Linea", SqlDbType.Int).Value = objMaterial.ID_Linea.Equals(null) ? DBNull.Value : (object)objMaterial.ID_Linea;
                sqlCommand.Parameters.Add("@NoBorrar", SqlDbType.Bit).Value = objMaterial.NoBorrar.Equals(null) ? DBNull.Value : (object)objMaterial.NoBorrar;
                sqlCommand.Parameters.Add("@TipoAparamenta", SqlDbType.Int).Value = objMaterial.TipoAparamenta.Equals(null) ? DBNull.Value : (object)objMaterial.TipoAparamenta;
                sqlCommand.Parameters.Add("@ID_Familia", SqlDbType.Int).Value = objMaterial.ID_Familia.Equals(null) ? DBNull.Value : (object)objMaterial.ID_Familia;
                sqlCommand.Parameters.Add("@Añadir", SqlDbType.Bit).Value = objMaterial.Añadir;
                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.UpdateMaterialNoSustituible: " + ex.Message, new Exception());
            }
        }

        public int MaterialNoSustituibleAsociado_A_Linea(int IDLinea)
        {
            int intResult = 0;
            // COUNT(Id_Linea) with the line filter counts the rules tied to that line. 0 means
            // none.
            string strSelect = @"SELECT COUNT(Id_Linea) FROM MaterialesNoSustituibles mns WHERE mns.Id_Linea = @idLinea";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                cmd.Parameters.Add("@idLinea", SqlDbType.Int).Value = IDLinea;
                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.MaterialNoSustituibleAsociado_A_Linea: " + ex.Message, new Exception());
            }
        }

        #region Posiciones Transformador

        public DataTable CargarGridPosicionTrafo()
        {
            DataTable dt = null;
            // The LEFT JOIN keeps positions whose need row is missing; their Nombre comes back
            // NULL. The rows are sorted by position.
            string strSelect = @"SELECT p.ID, n.Nombre, p.Posicion FROM PosicionTrafoCbt p
                                LEFT JOIN Necesidades n ON n.ID_Necesidad = p.Id_Necesidad
                                ORDER BY p.Posicion";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                dt = GetDataTable(cmd);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.CargarGridPosicionTrafo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns MAX(ID) without adding 1, or 1 on an empty table. Callers must add 1 before
        /// inserting.
        /// </summary>
        public int SelectIDMaximoPosicionTrafoCbt()
        {
            int maximoID = int.MinValue;
            // A highest ID of 6 returns 6. The next free ID, 7, exists only after the caller adds
            // 1.
            string strSelect = "SELECT CASE WHEN MAX(ID) IS NULL THEN '1' ELSE MAX(ID) END FROM PosicionTrafoCbt";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                maximoID = Convert.ToInt32(ExecuteScalar(cmd));
                return maximoID;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.SelectIDMaximoPosicionTrafoCbt: " + ex.Message, new Exception());
            }
        }

        public int DeletePosicionTrafo(PosicionTrafoDL objPosicionTrafo)
        {
            string sql = "DELETE FROM PosicionTrafoCbt WHERE ID = @id";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            try
            {
                // Only the object's ID is used. The count is 0 when no position has it.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = objPosicionTrafo.ID;

                int intResult = ExecuteNoneQuery(cmd);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.DeletePosicionTrafo: " + ex.Message, new Exception());
            }
        }

        public int InsertPosicionTrafo(PosicionTrafoDL objPosicionTrafo)
        {
            string strSentencia = "INSERT INTO PosicionTrafoCbt (ID, Id_Necesidad, Posicion, ModificadoPor) Values (@ID, @ID_Necesidad, @Posicion, @ModificadoPor) ";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            try
            {
                // The key comes from the caller, normally the maximum plus 1. The need, the
                // position and the user are written as the object holds them.
                sqlCommand.Parameters.Add("@ID", SqlDbType.Int).Value = objPosicionTrafo.ID;
                sqlCommand.Parameters.Add("@ID_Necesidad", SqlDbType.Int).Value = objPosicionTrafo.ID_Necesidad.Equals(null) ? DBNull.Value : (object)objPosicionTrafo.ID_Necesidad;
                sqlCommand.Parameters.Add("@Posicion", SqlDbType.Int).Value = objPosicionTrafo.Posicion.Equals(null) ? DBNull.Value : (object)objPosicionTrafo.Posicion;
                // ModificadoPor is sent without the empty-to-NULL conversion used for materials,
                // so an empty user is stored as an empty string.
                sqlCommand.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = objPosicionTrafo.ModificadoPor;

                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertPosicionTrafo: " + ex.Message, new Exception());
            }
        }

        public int UpdatePosicionTrafo(PosicionTrafoDL objPosicionTrafo)
        {
            // Replaces the need, the position and the user of the row with the given ID. The count
            // is 0 when the ID is unknown.
            string strSentencia = @"Update PosicionTrafoCbt SET ID_Necesidad = @ID_Necesidad, Posicion = @Posicion, ModificadoPor = @ModificadoPor WHERE ID = @ID ";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = strSentencia;

            try
            {
                sqlCommand.Parameters.Add("@ID", SqlDbType.Int).Value = objPosicionTrafo.ID;
                sqlCommand.Parameters.Add("@ID_Necesidad", SqlDbType.Int).Value = objPosicionTrafo.ID_Necesidad.Equals(null) ? DBNull.Value : (object)objPosicionTrafo.ID_Necesidad;
                sqlCommand.Parameters.Add("@Posicion", SqlDbType.Int).Value = objPosicionTrafo.Posicion.Equals(null) ? DBNull.Value : (object)objPosicionTrafo.Posicion;
                sqlCommand.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = objPosicionTrafo.ModificadoPor;

                int intResult = ExecuteNoneQuery(sqlCommand);
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.UpdatePosicionTrafo: " + ex.Message, new Exception());
            }
        }
        #endregion

        #region Grid Localizar Caracteristicas

        /// <summary>
        /// Empties the whole temporary table, for every material and need.
        /// </summary>
        public int VaciarTempElementosMateriales()
        {
            string sql = "DELETE FROM TempElementosMateriales";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            try
            {
                // The returned count is the number of rows removed, 0 when the table was already
                // empty.
                int intResult = ExecuteNoneQuery(cmd);

                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.VaciarTempElementosMateriales: " + ex.Message, new Exception());
            }
        }

        public void InsertTempElementosMateriales(TempElementosMateriales tempElementosMateriales)
        {
            string sql = "INSERT INTO TempElementosMateriales (id_material, id_caracteristica, id_elemento, id_necesidad, id_linea)" +
                " VALUES (@id_material, @id_caracteristica, @id_elemento, @id_necesidad,  @id_linea)";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            // The parameters are declared with their types first and get their values inside the
            // try block below.
            cmd.Parameters.Add("@id_material", SqlDbType.Int);
            cmd.Parameters.Add("@id_caracteristica", SqlDbType.Int);
            cmd.Parameters.Add("@id_elemento", SqlDbType.Int);
            cmd.Parameters.Add("@id_necesidad", SqlDbType.Int);
            cmd.Parameters.Add("@id_linea", SqlDbType.Int);

            try
            {
                // Material, need and line are sent as they stand. Only the characteristic and the
                // element go through the Equals(null) test.
                cmd.Parameters["@id_material"].Value = tempElementosMateriales.ID_material;
                cmd.Parameters["@id_caracteristica"].Value = tempElementosMateriales.ID_caracteristica.Equals(null) ? DBNull.Value : (object)tempElementosMateriales.ID_caracteristica;
                cmd.Parameters["@id_elemento"].Value = tempElementosMateriales.ID_elemento.Equals(null) ? DBNull.Value : (object)tempElementosMateriales.ID_elemento;
                cmd.Parameters["@id_necesidad"].Value = tempElementosMateriales.ID_necesidad;
                cmd.Parameters["@id_linea"].Value = tempElementosMateriales.ID_linea;

                // The row count is kept in a local variable and not returned. The method reports
                // only success, or the wrapped exception.
                int intResult = ExecuteNoneQuery(cmd);
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertTempElementosMateriales: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Inserts each item with the same command, changing only the parameter values. A failure
        /// stops the loop, and rows already inserted stay because there is no transaction. A null
        /// or empty list does nothing.
        /// </summary>
        public void InsertTempElementosMateriales(List<TempElementosMateriales> plstTempElementosMateriales)
        {
            if (plstTempElementosMateriales == null || plstTempElementosMateriales.Count==0) return;

            int intResult = 0;

            string sql = "INSERT INTO TempElementosMateriales (id_material, id_caracteristica, id_elemento, id_necesidad, id_linea)" +
                " VALUES (@id_material, @id_caracteristica, @id_elemento, @id_necesidad,  @id_linea)";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            cmd.Parameters.Add("@id_material", SqlDbType.Int);
            cmd.Parameters.Add("@id_caracteristica", SqlDbType.Int);
            cmd.Parameters.Add("@id_elemento", SqlDbType.Int);
            cmd.Parameters.Add("@id_necesidad", SqlDbType.Int);
            cmd.Parameters.Add("@id_linea", SqlDbType.Int);

            try
            {
                // Items are inserted in list order. If the third item fails, the first two stay in
                // the table and the exception is wrapped.
                foreach (TempElementosMateriales itemTempElementosMateriales in plstTempElementosMateriales)
                {
                    cmd.Parameters["@id_material"].Value = itemTempElementosMateriales.ID_material;
                    cmd.Parameters["@id_caracteristica"].Value = itemTempElementosMateriales.ID_caracteristica.Equals(null) ? DBNull.Value : (object)itemTempElementosMateriales.ID_caracteristica;
                    cmd.Parameters["@id_elemento"].Value = itemTempElementosMateriales.ID_elemento.Equals(null) ? DBNull.Value : (object)itemTempElementosMateriales.ID_elemento;
                    cmd.Parameters["@id_necesidad"].Value = itemTempElementosMateriales.ID_necesidad;
                    cmd.Parameters["@id_linea"].Value = itemTempElementosMateriales.ID_linea;

                    // intResult is overwritten on each pass and is not returned, so the per-row
                    // counts are not reported.
                    intResult = ExecuteNoneQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.InsertTempElementosMateriales: " + ex.Message, new Exception());
            }
        }


        #endregion

        #region Copiar Material

        public DataTable ObtenerMaterial(int id_material)
        {
            DataTable dt = null;
            // Returns the ID and name of one material as a table. An unknown ID gives an empty
            // table rather than an error.
            string strSQL = $"SELECT ID_Material, Nombre FROM Materiales WHERE ID_Material = {id_material}";
            try
            {
                dt = GetDataTable(strSQL);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ObtenerMaterial: " + ex.Message, new Exception());
            }
        }

        #endregion

        #region Necesidades

        /// <summary>
        /// Calls the table function named in Constantes.NombreFuncion_Consta_De, passing the two
        /// panel IDs followed by one argument for each configured Param column from Param3 onward.
        /// The Funciones row lists, in order, the entity IDs whose preferred values become
        /// arguments. Returns null when the function is not configured or returns no rows.
        /// </summary>
        public List<Consta_de> Consta_De(int pIdPanelArriba, int pIdPaneAbajo, List<TVPEntidadValorDL> pPreferentes)
        {
            List<Consta_de> lstConsta_de = null;
            // Builds the query that reads the function's configuration row: its id, name, comment
            // and the Param1 to Param33 columns.
            string strSelect = @"select id, funcion, comentario";
            int i = 1;
            // Param1 to Param33 are selected, but the loop below stops once contador reaches 33,
            // so Param33 is never used as an argument.
            for (; i <= 33; i++)
            {
                strSelect += ", Param" + i;
            }

            // The function name comes from a constant and is placed between quotes in the WHERE
            // clause.
            strSelect += " from funciones where Funcion='" + Constantes.NombreFuncion_Consta_De + "'";
            // This lookup runs outside the try block, so a database error here reaches the caller
            // unwrapped.
            DataTable dtFuncion = GetDataTable(strSelect);

            if (dtFuncion == null || dtFuncion.Rows == null || dtFuncion.Rows.Count.Equals(0))
                return lstConsta_de;

            // Only the first configuration row is used when several rows share the function name.
            DataRow itemDRFuncion = dtFuncion.Rows[0];


            // Starts the table-function call with the two panel IDs as its first two arguments and
            // leaves the parenthesis open for the rest.
            strSelect = String.Format(@"select NecesidadPadre, NecesidadHija, orden from " + Constantes.NombreFuncion_Consta_De + "({0},{1}", pIdPanelArriba, pIdPaneAbajo);

            bool continuar = true;
            // Param1 and Param2 are skipped because the two panel IDs already fill the first two
            // arguments.
            int contador = 3; // Comienza en Param3
            string tipoEntidad = string.Empty;

            // The entity-type cache is loaded once and reused, because each argument's format
            // depends on its Tipo_Entidad.
            if (dtEntidades.Rows.Count < 1) dtEntidades = entidadesDAL.ObtenerIDConTipoEntidad();

            do
            {
                // Builds the column name of the current argument: Param3, then Param4, and so on.
                string strCampo = string.Format("Param{0}", contador);

                // The first empty ParamN ends the argument list. The function's parameter count
                // has to match the number of filled columns.
                if (itemDRFuncion[strCampo] == null || itemDRFuncion[strCampo].ToString() == string.Empty)
                {
                    break;
                }

                // A Param value that is not numeric makes Convert.ToInt16 throw here, outside the
                // try block.
                TVPEntidadValorDL tmp = pPreferentes.Where(w => w.IDEntidad == Convert.ToInt16(itemDRFuncion[strCampo].ToString())).FirstOrDefault();

                // When the caller has no preferred value for the entity, ", 0" is added instead,
                // so later arguments keep their positions.
                if (tmp != null)
                {
                    // An entity without a row in the cache makes FirstOrDefault return null, and
                    // Field then throws. An unknown Tipo_Entidad adds no argument at all, which
                    // shifts every later argument by one position.
                    tipoEntidad = dtEntidades.AsEnumerable().Where(ent => ent.Field<int>("ID_Entidad") == tmp.IDEntidad).FirstOrDefault().Field<string>("Tipo_Entidad");

                    switch (tipoEntidad)
                    {
                        case "enumeradoTexto":
                            // For text enumerations, the ID of the preferred value is passed, not
                            // a numeric value.
                            strSelect += ", " + tmp.IDValorPreferente.ToString();
                            break;
                        case "numerico":
                        case "enumerado":
                            // Invariant culture keeps the decimal point as '.', so 2.5 becomes
                            // "2.5" and not "2,5", which SQL would read as two arguments.
                            strSelect += ", " + tmp.ValorNumerico.ToString(CultureInfo.InvariantCulture.NumberFormat);
                            break;
                    }

                }
                else
                    strSelect += ", 0";

                contador++;

                // The loop ends after Param32, so at most 30 preferred values (Param3 to Param32)
                // follow the two panel IDs.
                if (contador == 33)
                    continuar = false;
            } while (continuar);

            // Closes the argument list and sorts the rows by parent need and then by order.
            strSelect += ") order by NecesidadPadre, orden";

            try
            {
                // Runs the finished call. From here on, errors are wrapped.
                DataTable DT = GetDataTable(strSelect);

                if (DT == null || DT.Rows == null || DT.Rows.Count.Equals(0))
                    return lstConsta_de;

                lstConsta_de = new List<Consta_de>();
                foreach (DataRow itemDR in DT.Rows)
                {
                    Consta_de consta_de = new Consta_de();

                    // Each cell is checked for null and empty text before conversion.
                    // DBNull.ToString gives empty text, so a NULL cell leaves the property unset.
                    if (itemDR["NecesidadPadre"] != null && itemDR["NecesidadPadre"].ToString() != "")
                        consta_de.NecesidadPadre = Convert.ToInt32(itemDR["NecesidadPadre"].ToString());

                    if (itemDR["NecesidadHija"] != null && itemDR["NecesidadHija"].ToString() != "")
                        consta_de.NecesidadHija = Convert.ToInt32(itemDR["NecesidadHija"].ToString());

                    if (itemDR["orden"] != null && itemDR["orden"].ToString() != "")
                        consta_de.Orden = Convert.ToInt32(itemDR["orden"].ToString());

                    lstConsta_de.Add(consta_de);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.Consta_De: " + ex.Message, new Exception());
            }

            return lstConsta_de;
        }

        /// <summary>
        /// Same argument building as Consta_De, but every argument comes from Param1 onward and
        /// each one is followed by a trailing comma that is removed afterwards. For example, Param1
        /// numeric 2.5 and Param2 missing give "...(2.5,0)".
        /// </summary>
        public List<Conecta_con> Conecta_con(List<TVPEntidadValorDL> pPreferentes)
        {
            List<Conecta_con> lstConecta_con = null;
            // Same configuration lookup as Consta_De, here for the function named in
            // Constantes.NombreFuncion_Conecta_con.
            string strSelect = @"select id, funcion, comentario";
            int i = 1;
            for (; i <= 33; i++)
            {
                strSelect += ", Param" + i;
            }

            strSelect += " from funciones where Funcion='" + Constantes.NombreFuncion_Conecta_con + "' ";
            DataTable dtFuncion = GetDataTable(strSelect);


            if (dtFuncion == null || dtFuncion.Rows == null || dtFuncion.Rows.Count.Equals(0))
                return lstConecta_con;

            DataRow itemDRFuncion = dtFuncion.Rows[0];


            // There are no fixed leading arguments: every argument comes from the Param columns,
            // starting at Param1.
            strSelect = "select id_necesidad1, Punto1, id_necesidad2, Punto2 from " + Constantes.NombreFuncion_Conecta_con + "(";

            bool continuar = true;
            int contador = 1; // Comienza en Param1
            string tipoEntidad = string.Empty;

            if (dtEntidades.Rows.Count < 1) dtEntidades = entidadesDAL.ObtenerIDConTipoEntidad();
            string strCampo = "";

            do
            {
                strCampo = string.Format("Param{0}", contador);

                if (itemDRFuncion[strCampo] == null || itemDRFuncion[strCampo].ToString() == string.Empty)
                {
                    break;
                }

                // Each ParamN holds an entity ID. The caller's preferred value for that entity is
                // looked up, and "0," is added when there is none.
                TVPEntidadValorDL tmp = pPreferentes.Where(w => w.IDEntidad == Convert.ToInt16(itemDRFuncion[strCampo].ToString())).FirstOrDefault();

                if (tmp != null)
                {
                    tipoEntidad = dtEntidades.AsEnumerable().Where(ent => ent.Field<int>("ID_Entidad") == tmp.IDEntidad).FirstOrDefault().Field<string>("Tipo_Entidad");

                    switch (tipoEntidad)
                    {
                        case "enumeradoTexto":
                            strSelect += tmp.IDValorPreferente.ToString() + ",";
                            break;
                        case "numerico":
                        case "enumerado":
                            strSelect += tmp.ValorNumerico.ToString(CultureInfo.InvariantCulture.NumberFormat) + ",";
                            break;
                    }
                }
                else
                    strSelect += "0,";

                contador++;

                // Stops after Param32, so at most 32 arguments are added before the trailing comma
                // is removed.
                if (contador == 33)
                    continuar = false;
            } while (continuar);

            // Removes the comma after the last argument. If no argument was added, this strips the
            // "(" instead.
            strSelect = strSelect.Remove(strSelect.Length - 1);
            // Closes the call. There is no ORDER BY, so rows come back in the order the function
            // returns them.
            strSelect += ")";

            try
            {
                DataTable DT = GetDataTable(strSelect);

                if (DT == null || DT.Rows == null || DT.Rows.Count.Equals(0))
                    return lstConecta_con;

                lstConecta_con = new List<Conecta_con>();
                foreach (DataRow itemDR in DT.Rows)
                {
                    Conecta_con conecta_con = new Conecta_con();

                    // These column names are capitalised differently from the SELECT. DataRow
                    // lookup falls back to a case-insensitive match when there is no exact match,
                    // so "Id_necesidad1" finds "id_necesidad1".
                    if (itemDR["Id_necesidad1"] != null && itemDR["Id_necesidad1"].ToString() != "")
                        conecta_con.Id_necesidad1 = Convert.ToInt32(itemDR["Id_necesidad1"].ToString());

                    if (itemDR["Punto1"] != null && itemDR["Punto1"].ToString() != "")
                        conecta_con.Punto1 = itemDR["Punto1"].ToString();

                    if (itemDR["Id_necesidad2"] != null && itemDR["Id_necesidad2"].ToString() != "")
                        conecta_con.Id_necesidad2 = Convert.ToInt32(itemDR["Id_necesidad2"].ToString());

                    if (itemDR["Punto2"] != null && itemDR["Punto2"].ToString() != "")
                        conecta_con.Punto2 = itemDR["Punto2"].ToString();

                    lstConecta_con.Add(conecta_con);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.Conecta_con: " + ex.Message, new Exception());
            }

            return lstConecta_con;
        }

        #endregion
        #region Menu Reglas Funcionales. Componentes Materiales

        /// <summary>
        /// Runs on SqlConn directly with an 80-second timeout and always returns 0, whatever the
        /// number of rows deleted.
        /// </summary>
        public int DeleteFromTempElementosMaterialesByIdMaterial(int pIdmaterial)
        {
            string strDELETE = string.Format("Delete from TempElementosMateriales where id_material={0}", pIdmaterial);

            OpenSqlConnection();
            SqlCommand cmd = new SqlCommand(strDELETE, SqlConn);
            cmd.CommandTimeout = 80;

            try
            {
                cmd.ExecuteNonQuery();

                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.DeleteFromTempElementosMaterialesByIdMaterial: " + ex.Message, new Exception());
            }
        }

        public int UpdateTempElementosMaterialesByIdMaterialAndIdCaract(int pIdmaterial, int pIdNecesidad, int pIdcaracteristica, int pIdElemento)
        {
            string strUpdate = string.Format("Update TempElementosMateriales set id_elemento = {3} from TempElementosMateriales where id_material={0} and id_necesidad={1} and id_caracteristica={2}", pIdmaterial, pIdNecesidad, pIdcaracteristica, pIdElemento);

            OpenSqlConnection();
            SqlCommand cmd = new SqlCommand(strUpdate, SqlConn);
            cmd.CommandTimeout = 80;

            try
            {
                cmd.ExecuteNonQuery();

                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.UpdateTempElementosMaterialesByIdMaterialAndIdCaract: " + ex.Message, new Exception());
            }
        }

        public int DeleteFromTempElementosMaterialesByIdNecesidad(int pIdNecesidad)
        {
            string DELETE = string.Format("Delete from TempElementosMateriales where id_necesidad={0}", pIdNecesidad);
            OpenSqlConnection();
            SqlCommand cmd = new SqlCommand(DELETE, SqlConn);
            cmd.CommandTimeout = 80;
            try
            {
                cmd.ExecuteNonQuery();

                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.DeleteFromTempElementosMaterialesByIdNecesidad: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// An empty list produces "in ()", which SQL Server rejects.
        /// </summary>
        public int DeleteFromTempElementosMaterialesByIdMaterial(List<int> pListIdMaterial)
        {
            // Crear parte del where
            string strIDMaterialIN = string.Empty;
            pListIdMaterial.ForEach(itemIdMaterial =>
            {
                if (!strIDMaterialIN.Equals(string.Empty))
                    strIDMaterialIN += ",";

                strIDMaterialIN += itemIdMaterial;
            });

            string DELETE = string.Format("Delete from TempElementosMateriales where id_material in ({0})", strIDMaterialIN);

            OpenSqlConnection();
            SqlCommand cmd = new SqlCommand(DELETE, SqlConn);
            cmd.CommandTimeout = 80;

            try
            {
                cmd.ExecuteNonQuery();

                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.DeleteFromTempElementosMaterialesByIdMaterial: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Ejecutar una función que devuelve un entero o el valor 1 si es true y 0 si es false
        /// </summary>
        public int EdificioCabenCeldas(List<TVPEntidadValorDL> pPreferentes, int pIdnecesidad, int pIdmaterial, int pIdElemento)
        {
            // Receives the entity ID parsed from the current ParamN. It is used only when TryParse
            // succeeds.
            int valor;
            int result = 0;
            string strSelect = @"select id, funcion, comentario";
            int i = 1;
            for (; i <= 33; i++)
            {
                strSelect += ", Param" + i;
            }

            strSelect += " from funciones where Funcion='" + Constantes.NombreFuncion_EdificioCabenCeldas + "' ";
            DataTable dtFuncion = GetDataTable(strSelect);

            // Without a configuration row the method returns 0, the same value as a negative
            // answer from the function.
            if (dtFuncion == null || dtFuncion.Rows == null || dtFuncion.Rows.Count.Equals(0))
                return 0;

            DataRow itemDRFuncion = dtFuncion.Rows[0];

            // A scalar user-defined function has to be called with its schema in T-SQL, hence the
            // dbo. prefix before the name.
            strSelect = "select dbo." + Constantes.NombreFuncion_EdificioCabenCeldas + "(";

            bool continuar = true;
            int contador = 1; // Comienza en Param1
            string tipoEntidad = string.Empty;

            if (dtEntidades.Rows.Count < 1) dtEntidades = entidadesDAL.ObtenerIDConTipoEntidad();
            string strCampo = "";

            do
            {
                strCampo = string.Format("Param{0}", contador);

                if (itemDRFuncion[strCampo] == null || itemDRFuncion[strCampo].ToString() == string.Empty)
                {
                    break;
                }

                // A non-numeric Param value adds no argument and does not stop the loop.
                if (int.TryParse(itemDRFuncion[strCampo].ToString(), out valor))
                {

                    // valor is the parsed entity ID. The caller's preferred values are searched
                    // for it, and "0," is added when it is missing.
                    TVPEntidadValorDL tmp = pPreferentes.Where(w => w.IDEntidad == valor).FirstOrDefault();

                    if (tmp != null)
                    {
                        tipoEntidad = dtEntidades.AsEnumerable().Where(ent => ent.Field<int>("ID_Entidad") == tmp.IDEntidad).FirstOrDefault().Field<string>("Tipo_Entidad");

                        switch (tipoEntidad)
                        {
                            case "enumeradoTexto":
                                strSelect += tmp.IDValorPreferente.ToString() + ",";
                                break;
                            case "numerico":
                            case "enumerado":
                                strSelect += tmp.ValorNumerico.ToString(CultureInfo.InvariantCulture.NumberFormat) + ",";
                                break;
                        }

                    }
                    else
                        strSelect += "0,";
                }

                contador++;

                // Ends after Param32, so at most 32 preferred-value arguments come before the
                // three IDs.
                if (contador == 33)
                    continuar = false;
            } while (continuar);

            // Worked example: preferred arguments "3,0," plus need 10, material 20 and element 5
            // give "select dbo.F(3,0,10,20,5)".
            strSelect = strSelect.Remove(strSelect.Length - 1) + "," + pIdnecesidad + "," + pIdmaterial + "," + pIdElemento + ")";

            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = SqlConn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strSelect;

                OpenSqlConnection();

                // ExecuteScalar here is SqlCommand's own method, which returns the first column of
                // the first row, or null when there are no rows.
                Object oResult = sqlCmd.ExecuteScalar();

                if (oResult != null && !oResult.Equals(System.DBNull.Value))
                {

                    // A direct unboxing cast: the function must return int. Any other SQL type,
                    // such as bit or bigint, throws InvalidCastException, which is wrapped.
                    result = (int)oResult;
                }
                else
                    result = 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EdificioCabenCeldas: " + ex.Message, new Exception());
            }

            return result;
        }


        /// <summary>
        /// Ejecutar una función que devuelve un entero o el valor 1 si es true y 0 si es false
        /// </summary>
        public int CeldasCabenEdificio(List<TVPEntidadValorDL> pPreferentes, int id_necesidadCelda, int id_materialcelda, int id_materialNuevo, int elementoNuevo)
        {
            int valor;
            int result = 0;
            string strSelect = @"select id, funcion, comentario";
            int i = 1;
            for (; i <= 33; i++)
            {
                strSelect += ", Param" + i;
            }
            // Unlike the other callers, the function name is written literally here and in the
            // call below, not taken from Constantes.
            strSelect += " from funciones where Funcion='CeldasCabenEdificio' ";
            DataTable dtFuncion = GetDataTable(strSelect);

            if (dtFuncion == null || dtFuncion.Rows == null || dtFuncion.Rows.Count.Equals(0))
                return 0;

            DataRow itemDRFuncion = dtFuncion.Rows[0];

            strSelect = "select dbo.CeldasCabenEdificio(";

            bool continuar = true;
            int contador = 1; // Comienza en Param1
            string tipoEntidad = string.Empty;

            if (dtEntidades.Rows.Count < 1) dtEntidades = entidadesDAL.ObtenerIDConTipoEntidad();
            string strCampo = "";

            do
            {
                strCampo = string.Format("Param{0}", contador);

                // TryParse runs before the empty check. An empty ParamN therefore fails to parse
                // and is skipped without ending the loop, so every column up to Param32 is
                // scanned.
                if (int.TryParse(itemDRFuncion[strCampo].ToString(), out valor))
                {

                    if (itemDRFuncion[strCampo] == null || itemDRFuncion[strCampo].ToString() == string.Empty)
                    {
                        break;
                    }
                    // valor, the parsed entity ID, selects the caller's preferred value. A missing
                    // entity becomes "0,".
                    TVPEntidadValorDL tmp = pPreferentes.Where(w => w.IDEntidad == valor).FirstOrDefault();

                    if (tmp != null)
                    {
                        tipoEntidad = dtEntidades.AsEnumerable().Where(ent => ent.Field<int>("ID_Entidad") == tmp.IDEntidad).FirstOrDefault().Field<string>("Tipo_Entidad");

                        switch (tipoEntidad)
                        {
                            case "enumeradoTexto":
                                strSelect += tmp.IDValorPreferente.ToString() + ",";
                                break;
                            case "numerico":
                            case "enumerado":
                                strSelect += tmp.ValorNumerico.ToString(CultureInfo.InvariantCulture.NumberFormat) + ",";
                                break;
                        }

                    }
                    else
                        strSelect += "0,";
                }

                contador++;

                if (contador == 33)
                    continuar = false;
            } while (continuar);

            // The four IDs follow the preferred values. With "2,0," from the loop and IDs 11, 22,
            // 33 and 4, the call is dbo.CeldasCabenEdificio(2,0,11,22,33,4).
            strSelect = strSelect.Remove(strSelect.Length - 1) + "," + id_necesidadCelda + "," + id_materialcelda + "," + id_materialNuevo + "," + elementoNuevo + ")";

            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = SqlConn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strSelect;

                OpenSqlConnection();

                Object oResult = sqlCmd.ExecuteScalar();

                if (oResult != null && !oResult.Equals(System.DBNull.Value))
                {

                    // Same unboxing rule as EdificioCabenCeldas: the function's result has to be
                    // an int, or the cast throws and the exception is wrapped.
                    result = (int)oResult;
                }
                else
                    result = 0;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.CeldasCabenEdificio: " + ex.Message, new Exception());
            }

            return result;
        }

        /// <summary>
        /// True when a NoBorrar rule without a need exists for the material; despite the name, true
        /// means deletion is blocked by that rule.
        /// </summary>
        public bool EsBorrable(int pID_Material)
        {
            bool resultado = false;
            // Only rules with no need attached count. A NoBorrar rule tied to a need does not
            // affect this result.
            string sql = string.Format(@"SELECT ID_MaterialesNoSustituibles 
 FROM MaterialesNoSustituibles mns
 WHERE ID_Material = {0}
 and NoBorrar = 1
 and ID_Necesidad is null", pID_Material);
            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = SqlConn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = sql;

                OpenSqlConnection();

                // The scalar is the first rule ID found. Any non-NULL value makes the result true;
                // the ID itself is not used.
                Object oResult = sqlCmd.ExecuteScalar();

                if (oResult != null && !oResult.Equals(System.DBNull.Value))
                {
                    resultado = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EsBorrable: " + ex.Message, new Exception());
            }

            return resultado;
        }

        /// <summary>
        /// True only when the function returns exactly the int 1. NULL, 0, any other value, or a
        /// missing Funciones row all give false.
        /// </summary>
        public bool CabeMaterialEdificioAnadir(List<TVPEntidadValorDL> pPreferentes, int id_necesidadNuevaCelda, int id_materialNuevo, int elementoNuevo)
        {
            int valor;
            bool result = false;
            string strSelect = @"select id, funcion, comentario";
            int i = 1;
            for (; i <= 33; i++)
            {
                strSelect += ", Param" + i;
            }
            strSelect += " from funciones where Funcion='" + Constantes.NombreFuncion_CabeMaterialEdificioAnadir + "' ";
            DataTable dtFuncion = GetDataTable(strSelect);

            // Without a configuration row, false is returned and the function is never called.
            if (dtFuncion == null || dtFuncion.Rows == null || dtFuncion.Rows.Count.Equals(0))
                return result;

            DataRow itemDRFuncion = dtFuncion.Rows[0];

            strSelect = "select dbo." + Constantes.NombreFuncion_CabeMaterialEdificioAnadir + "(";

            bool continuar = true;
            int contador = 1; // Comienza en Param1
            string tipoEntidad = string.Empty;

            if (dtEntidades.Rows.Count < 1) dtEntidades = entidadesDAL.ObtenerIDConTipoEntidad();
            string strCampo = "";

            do
            {
                strCampo = string.Format("Param{0}", contador);

                if (itemDRFuncion[strCampo] == null || itemDRFuncion[strCampo].ToString() == string.Empty)
                {
                    break;
                }

                // A ParamN that is not numeric is skipped: it adds no argument and does not end
                // the loop.
                if (int.TryParse(itemDRFuncion[strCampo].ToString(), out valor))
                {

                    TVPEntidadValorDL tmp = pPreferentes.Where(w => w.IDEntidad == valor).FirstOrDefault();

                    if (tmp != null)
                    {
                        tipoEntidad = dtEntidades.AsEnumerable().Where(ent => ent.Field<int>("ID_Entidad") == tmp.IDEntidad).FirstOrDefault().Field<string>("Tipo_Entidad");

                        switch (tipoEntidad)
                        {
                            case "enumeradoTexto":
                                strSelect += tmp.IDValorPreferente.ToString() + ",";
                                break;
                            case "numerico":
                            case "enumerado":
                                strSelect += tmp.ValorNumerico.ToString(CultureInfo.InvariantCulture.NumberFormat) + ",";
                                break;
                        }

                    }
                    else
                        strSelect += "0,";
                }

                contador++;

                if (contador == 33)
                    continuar = false;
            } while (continuar);

            // Appends need, material and element after the preferred values. With "1,0," and IDs
            // 7, 30 and 2, the call ends "(1,0,7,30,2)".
            strSelect = strSelect.Remove(strSelect.Length - 1) + "," + id_necesidadNuevaCelda + "," + id_materialNuevo + "," + elementoNuevo + ")";

            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = SqlConn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strSelect;

                OpenSqlConnection();

                Object oResult = sqlCmd.ExecuteScalar();

                if (oResult != null && !oResult.Equals(System.DBNull.Value))
                {
                    // Object.Equals with a boxed int 1 fails for a bit or bigint result, so the
                    // function must return int.
                    if (oResult.Equals(1))
                        result = true;
                    else
                        result = false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.CabeMaterialEdificioAnadir: " + ex.Message, new Exception());
            }

            return result;
        }

        /// <summary>
        /// Checks the voltage through the function named in
        /// Constantes.NombreFuncion_TensionCorrecta, with material and element appended after the
        /// preferred values. It is false unless the result is the int 1.
        /// </summary>
        public bool TensionCorrecta(List<TVPEntidadValorDL> pPreferentes, int pMaterial, int pElemento)
        {
            int valor;
            bool result = false;
            string strSelect = @"select id, funcion, comentario";
            int i = 1;
            for (; i <= 33; i++)
            {
                strSelect += ", Param" + i;
            }
            strSelect += " from funciones where Funcion='" + Constantes.NombreFuncion_TensionCorrecta + "' ";
            DataTable dtFuncion = GetDataTable(strSelect);

            if (dtFuncion == null || dtFuncion.Rows == null || dtFuncion.Rows.Count.Equals(0))
                return result;

            strSelect = "select dbo." + Constantes.NombreFuncion_TensionCorrecta + "(";

            DataRow itemDRFuncion = dtFuncion.Rows[0];
            bool continuar = true;
            int contador = 1; // Comienza en Param1
            string tipoEntidad = string.Empty;

            if (dtEntidades.Rows.Count < 1) dtEntidades = entidadesDAL.ObtenerIDConTipoEntidad();
            string strCampo = "";

            do
            {
                strCampo = string.Format("Param{0}", contador);

                if (itemDRFuncion[strCampo] == null || itemDRFuncion[strCampo].ToString() == string.Empty)
                {
                    break;
                }

                if (int.TryParse(itemDRFuncion[strCampo].ToString(), out valor))
                {

                    TVPEntidadValorDL tmp = pPreferentes.Where(w => w.IDEntidad == valor).FirstOrDefault();

                    if (tmp != null)
                    {
                        tipoEntidad = dtEntidades.AsEnumerable().Where(ent => ent.Field<int>("ID_Entidad") == tmp.IDEntidad).FirstOrDefault().Field<string>("Tipo_Entidad");

                        switch (tipoEntidad)
                        {
                            case "enumeradoTexto":
                                strSelect += tmp.IDValorPreferente.ToString() + ",";
                                break;
                            case "numerico":
                            case "enumerado":
                                strSelect += tmp.ValorNumerico.ToString(CultureInfo.InvariantCulture.NumberFormat) + ",";
                                break;
                        }

                    }
                    else
                        strSelect += "0,";
                }

                contador++;

                if (contador == 33)
                    continuar = false;
            } while (continuar);

            // Material and element are the last two arguments. With "5," from the loop and IDs 40
            // and 3, the call ends "(5,40,3)".
            strSelect = strSelect.Remove(strSelect.Length - 1) + "," + pMaterial + "," + pElemento + ")";

            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = SqlConn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strSelect;

                OpenSqlConnection();

                Object oResult = sqlCmd.ExecuteScalar();

                if (oResult != null && !oResult.Equals(System.DBNull.Value))
                {
                    // A result of 0, or any int other than 1, gives false. A NULL result also
                    // leaves false, through the outer check.
                    if (oResult.Equals(1))
                        result = true;
                    else
                        result = false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.TensionCorrecta: " + ex.Message, new Exception());
            }

            return result;
        }

        /// <summary>
        /// True when a NoBorrar rule with need 49 names this material as its building material.
        /// </summary>
        public bool EsBorrableMaterial(MaterialDL pID_Material)
        {
            bool resultado = false;
            // Looks for a NoBorrar rule that names the material in the building-material column
            // with the fixed need ID 49. Only ID_Material is read from the argument.
            string sql = string.Format(@"SELECT ID_MaterialesNoSustituibles 
 FROM MaterialesNoSustituibles mns
 WHERE ID_MaterialEdificio = {0}
 and NoBorrar = 1
 and ID_Necesidad = 49", pID_Material.ID_Material);
            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = SqlConn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = sql;

                OpenSqlConnection();

                // Any non-NULL first ID means such a rule exists. The value itself is not used.
                Object oResult = sqlCmd.ExecuteScalar();

                if (oResult != null && !oResult.Equals(System.DBNull.Value))
                {
                    resultado = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EsBorrableMaterial: " + ex.Message, new Exception());
            }

            return resultado;
        }

        /// <summary>
        /// Only the preferred values are passed; no IDs are appended. A missing Funciones row
        /// returns false.
        /// </summary>
        public bool EsBorrableEdificioSeccionamiento(List<TVPEntidadValorDL> pPreferentes)
        {
            bool result = false;
            string strSelect = @"select id, funcion, comentario";
            int i = 1;
            for (; i <= 33; i++)
            {
                strSelect += ", Param" + i;
            }

            strSelect += " from funciones where Funcion='" + Constantes.NombreFuncion_EsBorrableEdificioSeccionamiento + "'";
            DataTable dtFuncion = GetDataTable(strSelect);

            if (dtFuncion == null || dtFuncion.Rows == null || dtFuncion.Rows.Count.Equals(0))
                return false;

            strSelect = "select dbo." + Constantes.NombreFuncion_EsBorrableEdificioSeccionamiento + "(";

            DataRow itemDRFuncion = dtFuncion.Rows[0];

            int contador = 1; // Comienza en Param1
            bool continuar = true;

            if (dtEntidades.Rows.Count < 1) dtEntidades = entidadesDAL.ObtenerIDConTipoEntidad();
            string tipoEntidad = string.Empty;
            string strCampo = "";

            do
            {
                strCampo = string.Format("Param{0}", contador);
                
                if (itemDRFuncion[strCampo] == null || itemDRFuncion[strCampo].ToString() == string.Empty)
                {
                    break;
                }

                // Here the ParamN text goes through Convert.ToInt16 rather than TryParse, so a
                // value that is not numeric throws outside the try block.
                TVPEntidadValorDL tmp = pPreferentes.Where(w => w.IDEntidad == Convert.ToInt16(itemDRFuncion[strCampo].ToString())).FirstOrDefault();

                if (tmp != null)
                {
                    tipoEntidad = dtEntidades.AsEnumerable().Where(ent => ent.Field<int>("ID_Entidad") == tmp.IDEntidad).FirstOrDefault().Field<string>("Tipo_Entidad");

                    switch (tipoEntidad)
                    {
                        case "enumeradoTexto":
                            strSelect += tmp.IDValorPreferente.ToString() + ",";
                            break;
                        case "numerico":
                        case "enumerado":
                            strSelect += tmp.ValorNumerico.ToString(CultureInfo.InvariantCulture.NumberFormat) + ",";
                            break;
                    }

                }
                else
                    strSelect += "0,";

                contador++;

                if (contador == 33)
                    continuar = false;
            } while (continuar);

            // Removes the comma after the last argument and closes the call. No IDs are appended
            // for this function.
            strSelect = strSelect.Remove(strSelect.Length - 1) + ")";

            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = SqlConn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strSelect;

                OpenSqlConnection();

                Object oResult = sqlCmd.ExecuteScalar();

                if (oResult != null && !oResult.Equals(System.DBNull.Value))
                {
                    if (oResult.Equals(1))
                        result = true;
                    else
                        result = false;
                }
            }
            catch (Exception ex)
            {
                // The message uses the prefix BorradoEdificioSeccionamiento, not the method name.
                throw new Exception("Materiales_DAL.BorradoEdificioSeccionamiento: " + ex.Message, new Exception());
            }

            return result;
        }
        #endregion



        /// <summary>
        /// Returns how many times the characteristic is linked to the material; 0 means it is not
        /// linked.
        /// </summary>
        public int ComprobarMaterialCaracteristica(int idCaracteristica, int idMaterial)
        {
            int intResult = 0;
            string strSelect = null;
            // Appending to a null string with += gives just the appended text, because string
            // concatenation treats null as empty.
            strSelect += "SELECT COUNT(*) FROM MaterialesCaracteristicas " +
                          "WHERE ID_Caracteristica = @idCaracteristica AND ID_Material = @idMaterial";
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSelect;

            try
            {
                cmd.Parameters.Add("@idCaracteristica", SqlDbType.Int).Value = idCaracteristica;
                cmd.Parameters.Add("@idMaterial", SqlDbType.Int).Value = idMaterial;

                intResult = System.Convert.ToInt32(ExecuteScalar(cmd));
                return intResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.ComprobarMaterialCaracteristica: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Invoca un procedimiento almacenado que copia un material con un nuevo nombre y devuelve el ID del material nuevo.
        /// </summary>
        public int CopiarMaterial(int id_material, string nombreMaterialNuevo)
        {
            int intResult = 0;

            // The connection is opened before the try block, so a failure to open is not wrapped.
            OpenSqlConnection();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = SqlConn;
            cmd.CommandType = CommandType.StoredProcedure;
            // A long timeout is set because the stored procedure copies the material together with
            // its related data in one call.
            cmd.CommandTimeout = 360; //Tiempo de expiración en segundos
            cmd.CommandText = "spCopiarMaterial";
            // The source material ID and the new name are inputs. @id_materialNew is declared as
            // an output parameter and read after execution.
            cmd.Parameters.Add("@id_material", SqlDbType.Int).Value = id_material;
            cmd.Parameters.Add("@NombreMaterial", SqlDbType.VarChar).Value = nombreMaterialNuevo;
            cmd.Parameters.Add("@id_materialNew", SqlDbType.Int).Direction = ParameterDirection.Output;

            try
            {
                // The output parameter holds its value only after ExecuteNonQuery returns, which
                // is why it is read on the next line.
                cmd.ExecuteNonQuery();
                // The new ID comes from the output parameter. A DBNull output makes
                // Convert.ToInt32 throw, which is wrapped.
                intResult = System.Convert.ToInt32(cmd.Parameters["@id_materialNew"].Value);
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.CopiarMaterial: " + ex.Message, new Exception());
            }

            return intResult;
        }

        /// <summary>
        /// Ejecuta la función de tabla EdificiosConTrafosLaterales, ordenada por edificio y número de trafos.
        /// </summary>
        public DataTable EdificiosConTrafosLaterales()
        {
            DataTable dataTable;
            try
            {
                // Selects every column returned by the table function, sorted by building ID and
                // then by number of transformers.
                dataTable = GetDataTable("SELECT * from EdificiosConTrafosLaterales() order by id_edificio, nTrafos");
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.EdificiosConTrafosLaterales: " + ex.Message, new Exception());
            }
            return dataTable;
        }

        /// <summary>
        /// True only when the function named in Constantes.NombreFuncion_VerificarTierras returns
        /// the int 1 in its first cell.
        /// </summary>
        public bool VerificarTierras(List<TVPEntidadValorDL> pPreferentes)
        {
            int valor;
            bool result = false;
            string strSelect = @"select id, funcion, comentario";
            int i = 1;
            for (; i <= 33; i++)
            {
                // Builds the same Param1 to Param33 column list as the other function callers,
                // here with interpolated strings.
                strSelect += $", Param{i}";
            }
            strSelect += $@" 
                          from funciones 
                          where Funcion='" + Constantes.NombreFuncion_VerificarTierras + "' ";
            DataTable dtFuncion = GetDataTable(strSelect);

            if (dtFuncion == null || dtFuncion.Rows == null || dtFuncion.Rows.Count.Equals(0))
                return result;

            strSelect = "select dbo." + Constantes.NombreFuncion_VerificarTierras + "(";

            DataRow itemDRFuncion = dtFuncion.Rows[0];

            bool continuar = true;
            int contador = 1; // Comienza en Param1
            string tipoEntidad = string.Empty;

            if (dtEntidades.Rows.Count < 1) dtEntidades = entidadesDAL.ObtenerIDConTipoEntidad();

            do
            {
                string strCampo = string.Format("Param{0}", contador);

                // The first empty ParamN ends the argument list here, as in the other function
                // callers that check for it first.
                if (itemDRFuncion[strCampo] == null || itemDRFuncion[strCampo].ToString() == string.Empty)
                {
                    break;
                }

                if(int.TryParse(itemDRFuncion[strCampo].ToString(), out valor))
                {

                    TVPEntidadValorDL tmp = pPreferentes.Where(w => w.IDEntidad == valor).FirstOrDefault();

                    if (tmp != null)
                    {
                        tipoEntidad = dtEntidades.AsEnumerable().Where(ent => ent.Field<int>("ID_Entidad") == tmp.IDEntidad).FirstOrDefault().Field<string>("Tipo_Entidad");

                        switch (tipoEntidad)
                        {
                            case "enumeradoTexto":
                                strSelect += tmp.IDValorPreferente.ToString() + ",";
                                break;
                            case "numerico":
                            case "enumerado":
                                // Unlike the other function callers, numbers are written with two
                                // decimals: 2.5 becomes "2.50" and 3 becomes "3.00".
                                strSelect += tmp.ValorNumerico.ToString(@"0.00", CultureInfo.InvariantCulture) + ",";
                                break;
                        }

                    }
                    else
                        strSelect += "0,";
                }

                contador++;

                if (contador == 33)
                    continuar = false;
            } while (continuar);

            // Closes the call after removing the trailing comma. No IDs are appended for this
            // function.
            strSelect = strSelect.Remove(strSelect.Length - 1) + ")";

            try
            {
                // The scalar function is read through GetDataTable rather than ExecuteScalar, so
                // its answer is taken from the first cell of the first row.
                DataTable DT = GetDataTable(strSelect);

                // Equals(1) needs a boxed int, so a bit result of true still gives false.
                if (DT != null && DT.Rows != null && DT.Rows.Count > 0 && DT.Rows[0][0].Equals(1)) result = true;
                
            }
            catch (Exception ex)
            {
                throw new Exception("Materiales_DAL.VerificarTierras: " + ex.Message, new Exception());
            }

            return result;
        }
    }
}
