/*
 * Reads and writes the Funciones table and answers usage questions about a function id. Each
 * method builds its own SQL text, binds values through SqlCommand parameters and hands the command
 * to the inherited GetDataTable, ExecuteScalar or ExecuteNoneQuery helpers. Two readers return
 * DataTables: one holds the thirty-three Param columns for functions visible to rules, and the
 * other holds every row but only the header columns. The writers insert, update and delete single
 * rows by ID, while counters and a scalar lookup report the next ID, linked condition and range
 * rows, and the ParametrosNoFijos flag. No state is kept between calls, and errors caught in the
 * try blocks are rethrown as a plain Exception whose message starts with the class and method
 * name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ObsaVio;
using NorveVia;

namespace GalleRel
{
    /// <summary>
    /// Data-access class for functions. It opens no connection itself and leaves execution to the
    /// inherited helpers, so its job is shaping SQL text and parameters.
    /// </summary>
    public class FuncionesDAL : BaseDAL
    {
        #region "constructor"
        /// <summary>
        /// Does nothing beyond running the BaseDAL constructor, so any setup the helpers need must
        /// come from the base class.
        /// </summary>
        public FuncionesDAL()
        {

        }
        #endregion "constructor"

        #region "metodos consulta"

        /// <summary>
        /// Returns only functions flagged VisibleReglas = 1, each with its thirty-three Param
        /// columns plus ParametrosNoFijos, in the table GetDataTable fills.
        /// </summary>
        public DataTable ObtenerFunciones()
        {
            try
            {
                // The text is one literal with an embedded CRLF before FROM. The column list must
                // stay in step with any code that reads these columns by name or position.
                string strSQL = "SELECT ID, Funcion, Comentario, Param1, Param2, Param3, Param4, Param5, Param6, Param7, Param8, Param9, Param10, Param11, Param12, Param13, Param14, Param15, Param16, Param17, Param18, Param19, Param20, Param21, Param22, Param23, Param24, Param25, Param26, Param27, Param28, Param29, Param30, Param31, Param32, Param33, VisibleReglas, ParametrosNoFijos \r\n                FROM Funciones WHERE VisibleReglas = 1";

                DataTable dt = this.GetDataTable(strSQL);
                return dt;
            }
            catch (Exception ex)
            {
                // The wrapper keeps only the message text. The original exception type and stack
                // trace are not carried along, and the inner exception is a new empty one, so
                // callers must rely on the prefix to see where it failed. Every method below wraps
                // errors the same way.
                throw new Exception("Funciones_DAL.ObtenerFunciones: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Unlike ObtenerFunciones, no VisibleReglas filter is applied and the Param columns are
        /// left out. Use this one to list every function and the other when parameter definitions
        /// are needed.
        /// </summary>
        public DataTable ObtenerTodasFunciones()
        {
            try
            {
                // Both flag columns come back in each row, so callers can filter or display them
                // without a second query.
                string strSQL = "SELECT ID, Funcion, Comentario, VisibleReglas, ParametrosNoFijos FROM Funciones";

                DataTable dt = this.GetDataTable(strSQL);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.ObtenerTodasFunciones: " + ex.Message, new Exception());
            }
        }


        #endregion "metodos consulta"


        /// <summary>
        /// Computes the next function ID as one more than the current largest ID, or 1 when the
        /// table has no rows. InsertarFuncion writes ID explicitly from its argument, so the caller
        /// has to supply an ID, and this value is one way to get it.
        /// </summary>
        public int ObtenerIDMaximoFunciones()
        {
            // The MinValue start is never returned: either ExecuteScalar's result is converted and
            // returned, or an exception is thrown.
            int intCantidad = Int32.MinValue;
            String strSql = "";

            // MAX over an empty table yields NULL, which the CASE turns into 1. With IDs 3, 5 and
            // 7 present the result is 8, so gaps left by deleted rows are not reused.
            strSql = "SELECT CASE WHEN MAX(ID) IS NULL THEN '1' ELSE MAX(ID) + 1 END FROM Funciones";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSql;
            try
            {
                intCantidad = Convert.ToInt32(this.ExecuteScalar(cmd));
                return intCantidad;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.ObtenerIDMaximoFunciones: " + ex.Message, new Exception());
            }

        }


        /// <summary>
        /// Returns how many Reglas_Condiciones rows reference the function, regardless of the rule
        /// or relation they belong to; zero means no condition uses it.
        /// FuncionAsociada_A_ReglasCondiciones gives the narrower count limited to certain relation
        /// types.
        /// </summary>
        public Int32 TieneReglas(int IDFuncion)
        {
            try
            {
                int iCantidadRegistros = 0;

                // Counts condition rows directly by ID_Funcion with no join, so rows whose rule or
                // relation no longer exists are still counted.
                String strSql = "SELECT COUNT(ID) From Reglas_Condiciones WHERE ID_Funcion = @idFuncion";


                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSql;

                cmd.Parameters.Add("@idFuncion", SqlDbType.Int).Value = IDFuncion.Equals(String.Empty) ? DBNull.Value : (object)IDFuncion;

                // COUNT always yields exactly one row, so the scalar is a number, 0 when no
                // condition matches.
                iCantidadRegistros = Convert.ToInt32(this.ExecuteScalar(cmd));

                return iCantidadRegistros;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.TieneReglas: " + ex.Message, new Exception());
            }

        }


        /// <summary>
        /// Deletes the function row with the given ID and returns the ExecuteNoneQuery result. It
        /// checks no links first, so callers can consult TieneReglas,
        /// FuncionAsociada_A_ReglasCondiciones or FuncionAsociado_A_Rango before deleting.
        /// </summary>
        public int EliminarFuncion(int IDFuncion)
        {
            string strSql = "";

            strSql += "DELETE FROM Funciones WHERE ID = @idFuncion";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSql;

            try
            {
                cmd.Parameters.Add("@idFuncion", SqlDbType.Int).Value = IDFuncion.Equals(String.Empty) ? DBNull.Value : (object)IDFuncion;
                int i = this.ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.EliminarFuncion: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Inserts one Funciones row from a FuncionDL, including its ID, which this method does not
        /// generate. Funcion, Comentario and ModificadoPor are tested with Equals(String.Empty), so
        /// an empty string is stored as NULL. A null property throws NullReferenceException inside
        /// the try, which surfaces as the wrapped Exception.
        /// </summary>
        public int InsertarFuncion(FuncionDL funcionDL)
        {
            string strSql = "";

            // The column and placeholder lists are positional pairs of thirty-nine entries each.
            // Adding a column means adding it to both lists and binding a matching parameter
            // below.
            strSql += @"INSERT INTO Funciones ( ID, Funcion, Comentario, VisibleReglas, ParametrosNoFijos, Param1, Param2, Param3, Param4, Param5, Param6, Param7, Param8, Param9, Param10, 
              Param11, Param12, Param13, Param14, Param15, Param16, Param17, Param18, Param19, Param20, Param21, Param22, Param23, Param24,
              Param25, Param26, Param27, Param28, Param29, Param30, Param31, Param32, Param33, ModificadoPor ) Values 
            ( @id, @funcion, @comentario, @visibleReglas, @parametrosNoFijos, @param1, @param2, @param3, @param4, @param5, @param6, 
            @param7, @param8, @param9, @param10, @param11, @param12, @param13,@param14,
            @param15, @param16, @param17, @param18, @param19, @param20, @param21, @param22, 
            @param23, @param24, @param25, @param26, @param27,@param28, @param29, @param30,
            @param31, @param32, @param33, @modificadoPor) ";


            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSql;

            try
            {
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = funcionDL.ID.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.ID;
                cmd.Parameters.Add("@funcion", SqlDbType.VarChar).Value = funcionDL.Funcion.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.Funcion;
                cmd.Parameters.Add("@comentario", SqlDbType.VarChar).Value = funcionDL.Comentario.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.Comentario;
                // The two flags are bound as SqlDbType.Bit, so the values placed in them must be
                // convertible to a SQL bit.
                cmd.Parameters.Add("@visibleReglas", SqlDbType.Bit).Value = funcionDL.VisibleReglas.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.VisibleReglas;
                cmd.Parameters.Add("@parametrosNoFijos", SqlDbType.Bit).Value = funcionDL.ParametrosNoFijos.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.ParametrosNoFijos;
                // Param1 to Param33 follow a different rule from the header fields: null becomes
                // NULL, while an empty string is stored as an empty string.
                cmd.Parameters.Add("@param1", SqlDbType.VarChar).Value = funcionDL.Param1 != null ? funcionDL.Param1 : (object)DBNull.Value;
                cmd.Parameters.Add("@param2", SqlDbType.VarChar).Value = funcionDL.Param2 != null ? funcionDL.Param2 : (object)DBNull.Value;
                cmd.Parameters.Add("@param3", SqlDbType.VarChar).Value = funcionDL.Param3 != null ? funcionDL.Param3 : (object)DBNull.Value;
                cmd.Parameters.Add("@param4", SqlDbType.VarChar).Value = funcionDL.Param4 != null ? funcionDL.Param4 : (object)DBNull.Value;
                cmd.Parameters.Add("@param5", SqlDbType.VarChar).Value = funcionDL.Param5 != null ? funcionDL.Param5 : (object)DBNull.Value;
                cmd.Parameters.Add("@param6", SqlDbType.VarChar).Value = funcionDL.Param6 != null ? funcionDL.Param6 : (object)DBNull.Value;
                cmd.Parameters.Add("@param7", SqlDbType.VarChar).Value = funcionDL.Param7 != null ? funcionDL.Param7 : (object)DBNull.Value;
                cmd.Parameters.Add("@param8", SqlDbType.VarChar).Value = funcionDL.Param8 != null ? funcionDL.Param8 : (object)DBNull.Value;
                cmd.Parameters.Add("@param9", SqlDbType.VarChar).Value = funcionDL.Param9 != null ? funcionDL.Param9 : (object)DBNull.Value;
                cmd.Parameters.Add("@param10", SqlDbType.VarChar).Value = funcionDL.Param10 != null ? funcionDL.Param10 : (object)DBNull.Value;
                cmd.Parameters.Add("@param11", SqlDbType.VarChar).Value = funcionDL.Param11 != null ? funcionDL.Param11 : (object)DBNull.Value;
                cmd.Parameters.Add("@param12", SqlDbType.VarChar).Value = funcionDL.Param12 != null ? funcionDL.Param12 : (object)DBNull.Value;
                cmd.Parameters.Add("@param13", SqlDbType.VarChar).Value = funcionDL.Param13 != null ? funcionDL.Param13 : (object)DBNull.Value;
                cmd.Parameters.Add("@param14", SqlDbType.VarChar).Value = funcionDL.Param14 != null ? funcionDL.Param14 : (object)DBNull.Value;
                cmd.Parameters.Add("@param15", SqlDbType.VarChar).Value = funcionDL.Param15 != null ? funcionDL.Param15 : (object)DBNull.Value;
                cmd.Parameters.Add("@param16", SqlDbType.VarChar).Value = funcionDL.Param16 != null ? funcionDL.Param16 : (object)DBNull.Value;
                cmd.Parameters.Add("@param17", SqlDbType.VarChar).Value = funcionDL.Param17 != null ? funcionDL.Param17 : (object)DBNull.Value;
                cmd.Parameters.Add("@param18", SqlDbType.VarChar).Value = funcionDL.Param18 != null ? funcionDL.Param18 : (object)DBNull.Value;
                cmd.Parameters.Add("@param19", SqlDbType.VarChar).Value = funcionDL.Param19 != null ? funcionDL.Param19 : (object)DBNull.Value;
                cmd.Parameters.Add("@param20", SqlDbType.VarChar).Value = funcionDL.Param20 != null ? funcionDL.Param20 : (object)DBNull.Value;
                cmd.Parameters.Add("@param21", SqlDbType.VarChar).Value = funcionDL.Param21 != null ? funcionDL.Param21 : (object)DBNull.Value;
                cmd.Parameters.Add("@param22", SqlDbType.VarChar).Value = funcionDL.Param22 != null ? funcionDL.Param22 : (object)DBNull.Value;
                cmd.Parameters.Add("@param23", SqlDbType.VarChar).Value = funcionDL.Param23 != null ? funcionDL.Param23 : (object)DBNull.Value;
                cmd.Parameters.Add("@param24", SqlDbType.VarChar).Value = funcionDL.Param24 != null ? funcionDL.Param24 : (object)DBNull.Value;
                cmd.Parameters.Add("@param25", SqlDbType.VarChar).Value = funcionDL.Param25 != null ? funcionDL.Param25 : (object)DBNull.Value;
                cmd.Parameters.Add("@param26", SqlDbType.VarChar).Value = funcionDL.Param26 != null ? funcionDL.Param26 : (object)DBNull.Value;
                cmd.Parameters.Add("@param27", SqlDbType.VarChar).Value = funcionDL.Param27 != null ? funcionDL.Param27 : (object)DBNull.Value;
                cmd.Parameters.Add("@param28", SqlDbType.VarChar).Value = funcionDL.Param28 != null ? funcionDL.Param28 : (object)DBNull.Value;
                cmd.Parameters.Add("@param29", SqlDbType.VarChar).Value = funcionDL.Param29 != null ? funcionDL.Param29 : (object)DBNull.Value;
                cmd.Parameters.Add("@param30", SqlDbType.VarChar).Value = funcionDL.Param30 != null ? funcionDL.Param30 : (object)DBNull.Value;
                cmd.Parameters.Add("@param31", SqlDbType.VarChar).Value = funcionDL.Param31 != null ? funcionDL.Param31 : (object)DBNull.Value;
                cmd.Parameters.Add("@param32", SqlDbType.VarChar).Value = funcionDL.Param32 != null ? funcionDL.Param32 : (object)DBNull.Value;
                cmd.Parameters.Add("@param33", SqlDbType.VarChar).Value = funcionDL.Param33 != null ? funcionDL.Param33 : (object)DBNull.Value;
                // ModificadoPor is the last column of the insert and follows the same
                // empty-to-NULL rule as Funcion and Comentario.
                cmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = funcionDL.ModificadoPor.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.ModificadoPor;


                // Parameters are added in the same order as the placeholders but are matched by
                // name, so their order does not affect binding.
                int i = this.ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.InsertarFuncion: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Overwrites every column of the row whose ID matches, including all thirty-three Param
        /// values, so a caller that wants to keep a value must send it back unchanged. The result
        /// is whatever ExecuteNoneQuery returns, so an ID that matches no row does not raise an
        /// error here.
        /// </summary>
        public int ActualizarFuncion(FuncionDL funcionDL)
        {
            string strSql = "";

            strSql += @"UPDATE Funciones SET Funcion = @funcion, Comentario = @comentario, VisibleReglas = @visibleReglas, ParametrosNoFijos = @parametrosNoFijos, Param1 = @param1, Param2 = @param2, Param3 = @param3, Param4 = @param4, Param5 = @param5, Param6 = @param6, Param7 = @param7, Param8 = @param8, Param9 = @param9, Param10 = @param10, Param11 = @param11, Param12 = @param12, Param13 = @param13, Param14 = @param14, Param15 = @param15, Param16 = @param16, Param17 = @param17, Param18 = @param18, Param19 = @param19, Param20 = @param20, Param21 = @param21, Param22 = @param22,Param23 = @param23, Param24 = @param24, Param25 = @param25, Param26 = @param26, Param27 = @param27, Param28 = @param28, Param29 = @param29, Param30 = @param30, Param31 = @param31, Param32 = @param32, Param33 = @param33, ModificadoPor = @modificadoPor WHERE ID = @id";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSql;

            try
            {
                // The ID parameter feeds only the WHERE clause: it picks the row to overwrite and
                // is never itself changed.
                cmd.Parameters.Add("@id", SqlDbType.Int).Value = funcionDL.ID.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.ID;
                cmd.Parameters.Add("@funcion", SqlDbType.VarChar).Value = funcionDL.Funcion.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.Funcion;
                // Comentario is checked for null here, not for empty text as in InsertarFuncion,
                // so an update accepts null and keeps an empty string as empty instead of storing
                // NULL. Funcion still needs a non-null value.
                cmd.Parameters.Add("@comentario", SqlDbType.VarChar).Value = funcionDL.Comentario != null ? funcionDL.Comentario : (object)DBNull.Value;
                cmd.Parameters.Add("@visibleReglas", SqlDbType.Bit).Value = funcionDL.VisibleReglas.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.VisibleReglas;
                cmd.Parameters.Add("@parametrosNoFijos", SqlDbType.Bit).Value = funcionDL.ParametrosNoFijos.Equals(String.Empty) ? DBNull.Value : (object)funcionDL.ParametrosNoFijos;
                cmd.Parameters.Add("@param1", SqlDbType.VarChar).Value = funcionDL.Param1 != null ? funcionDL.Param1 : (object)DBNull.Value;
                cmd.Parameters.Add("@param2", SqlDbType.VarChar).Value = funcionDL.Param2 != null ? funcionDL.Param2 : (object)DBNull.Value;
                cmd.Parameters.Add("@param3", SqlDbType.VarChar).Value = funcionDL.Param3 != null ? funcionDL.Param3 : (object)DBNull.Value;
                cmd.Parameters.Add("@param4", SqlDbType.VarChar).Value = funcionDL.Param4 != null ? funcionDL.Param4 : (object)DBNull.Value;
                cmd.Parameters.Add("@param5", SqlDbType.VarChar).Value = funcionDL.Param5 != null ? funcionDL.Param5 : (object)DBNull.Value;
                cmd.Parameters.Add("@param6", SqlDbType.VarChar).Value = funcionDL.Param6 != null ? funcionDL.Param6 : (object)DBNull.Value;
                cmd.Parameters.Add("@param7", SqlDbType.VarChar).Value = funcionDL.Param7 != null ? funcionDL.Param7 : (object)DBNull.Value;
                cmd.Parameters.Add("@param8", SqlDbType.VarChar).Value = funcionDL.Param8 != null ? funcionDL.Param8 : (object)DBNull.Value;
                cmd.Parameters.Add("@param9", SqlDbType.VarChar).Value = funcionDL.Param9 != null ? funcionDL.Param9 : (object)DBNull.Value;
                cmd.Parameters.Add("@param10", SqlDbType.VarChar).Value = funcionDL.Param10 != null ? funcionDL.Param10 : (object)DBNull.Value;
                cmd.Parameters.Add("@param11", SqlDbType.VarChar).Value = funcionDL.Param11 != null ? funcionDL.Param11 : (object)DBNull.Value;
                cmd.Parameters.Add("@param12", SqlDbType.VarChar).Value = funcionDL.Param12 != null ? funcionDL.Param12 : (object)DBNull.Value;
                cmd.Parameters.Add("@param13", SqlDbType.VarChar).Value = funcionDL.Param13 != null ? funcionDL.Param13 : (object)DBNull.Value;
                cmd.Parameters.Add("@param14", SqlDbType.VarChar).Value = funcionDL.Param14 != null ? funcionDL.Param14 : (object)DBNull.Value;
                cmd.Parameters.Add("@param15", SqlDbType.VarChar).Value = funcionDL.Param15 != null ? funcionDL.Param15 : (object)DBNull.Value;
                cmd.Parameters.Add("@param16", SqlDbType.VarChar).Value = funcionDL.Param16 != null ? funcionDL.Param16 : (object)DBNull.Value;
                cmd.Parameters.Add("@param17", SqlDbType.VarChar).Value = funcionDL.Param17 != null ? funcionDL.Param17 : (object)DBNull.Value;
                cmd.Parameters.Add("@param18", SqlDbType.VarChar).Value = funcionDL.Param18 != null ? funcionDL.Param18 : (object)DBNull.Value;
                cmd.Parameters.Add("@param19", SqlDbType.VarChar).Value = funcionDL.Param19 != null ? funcionDL.Param19 : (object)DBNull.Value;
                cmd.Parameters.Add("@param20", SqlDbType.VarChar).Value = funcionDL.Param20 != null ? funcionDL.Param20 : (object)DBNull.Value;
                cmd.Parameters.Add("@param21", SqlDbType.VarChar).Value = funcionDL.Param21 != null ? funcionDL.Param21 : (object)DBNull.Value;
                cmd.Parameters.Add("@param22", SqlDbType.VarChar).Value = funcionDL.Param22 != null ? funcionDL.Param22 : (object)DBNull.Value;
                cmd.Parameters.Add("@param23", SqlDbType.VarChar).Value = funcionDL.Param23 != null ? funcionDL.Param23 : (object)DBNull.Value;
                cmd.Parameters.Add("@param24", SqlDbType.VarChar).Value = funcionDL.Param24 != null ? funcionDL.Param24 : (object)DBNull.Value;
                cmd.Parameters.Add("@param25", SqlDbType.VarChar).Value = funcionDL.Param25 != null ? funcionDL.Param25 : (object)DBNull.Value;
                cmd.Parameters.Add("@param26", SqlDbType.VarChar).Value = funcionDL.Param26 != null ? funcionDL.Param26 : (object)DBNull.Value;
                cmd.Parameters.Add("@param27", SqlDbType.VarChar).Value = funcionDL.Param27 != null ? funcionDL.Param27 : (object)DBNull.Value;
                cmd.Parameters.Add("@param28", SqlDbType.VarChar).Value = funcionDL.Param28 != null ? funcionDL.Param28 : (object)DBNull.Value;
                cmd.Parameters.Add("@param29", SqlDbType.VarChar).Value = funcionDL.Param29 != null ? funcionDL.Param29 : (object)DBNull.Value;
                cmd.Parameters.Add("@param30", SqlDbType.VarChar).Value = funcionDL.Param30 != null ? funcionDL.Param30 : (object)DBNull.Value;
                cmd.Parameters.Add("@param31", SqlDbType.VarChar).Value = funcionDL.Param31 != null ? funcionDL.Param31 : (object)DBNull.Value;
                cmd.Parameters.Add("@param32", SqlDbType.VarChar).Value = funcionDL.Param32 != null ? funcionDL.Param32 : (object)DBNull.Value;
                cmd.Parameters.Add("@param33", SqlDbType.VarChar).Value = funcionDL.Param33 != null ? funcionDL.Param33 : (object)DBNull.Value;
                // ModificadoPor uses the same null test as Comentario in this method, unlike the
                // insert, which turns empty text into NULL.
                cmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = funcionDL.ModificadoPor != null ? funcionDL.ModificadoPor : (object)DBNull.Value;

                int i = this.ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.ActualizarFuncion: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Reads the ParametrosNoFijos flag of one function. An id of 0 is bound as NULL, and
        /// because ID = NULL is not true for any row, the query then finds nothing, just as for an
        /// unknown id.
        /// </summary>
        public bool ObtenerParametrosNoFijos(int idFuncion)
        {
            string strSql = "SELECT ParametrosNoFijos FROM Funciones WHERE ID = @idFuncion";

            SqlCommand cmd = new SqlCommand();
            bool b;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSql;

            try
            {
                cmd.Parameters.Add("@idFuncion", SqlDbType.Int).Value = idFuncion.Equals(0) ? DBNull.Value : (object)idFuncion;
                // Convert.ToBoolean maps a bit value of 1 to true and 0 to false. What arrives
                // when no row is found depends on the inherited ExecuteScalar.
                b = Convert.ToBoolean(this.ExecuteScalar(cmd));
                return b;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.ObtenerParametrosNoFijos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts condition rows that use the function and belong, through their rule, to a
        /// relation whose type is one of eleven listed TipoRelacionEnum members. A nonzero result
        /// means the function is in use for those relation kinds.
        /// </summary>
        public int FuncionAsociada_A_ReglasCondiciones(int pIDFuncion)
        {
            try
            {
                // Builds a comma-separated list of the eleven members' numeric values, each
                // converted to a 16-bit integer and then to text; a member with value 5
                // contributes "5". A value outside the Int16 range would throw OverflowException,
                // which the catch wraps.
                string strTipoRelacionAControlar = Convert.ToInt16(Enums.TipoRelacionEnum.T1C).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T1CP).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T1CSP).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T1PC).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T1PD).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T1PS).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T1SPC).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T1SPD).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T1SPS).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T2C).ToString() + ","
                    + Convert.ToInt16(Enums.TipoRelacionEnum.T3C).ToString();

                int iCantidadRegistros = 0;

                // Only the enum-derived list is spliced into the text through string.Format; the
                // function id stays a bound parameter. Because of the inner joins, a condition
                // whose rule or relation row is missing is not counted.
                String strSql = string.Format(@" 
							SELECT COUNT(rc.id) numero  
                                                    FROM Reglas_Condiciones rc 
                                                		INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
                                                		INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                                	WHERE rc.ID_Funcion = @idFuncion
                                                		AND rel.ID_Tipo_Relacion in ({0})", strTipoRelacionAControlar);

                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = strSql;

                cmd.Parameters.Add("@idFuncion", SqlDbType.Int).Value = pIDFuncion.Equals(String.Empty) ? DBNull.Value : (object)pIDFuncion;

                // COUNT over the joined rows returns one row even when nothing matches, giving 0.
                iCantidadRegistros = Convert.ToInt32(this.ExecuteScalar(cmd));

                return iCantidadRegistros;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.FuncionAsociada_A_ReglasCondiciones: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Counts RANGOS rows that reference the function; 0 means no range uses it.
        /// </summary>
        public int FuncionAsociado_A_Rango(int IDFuncion)
        {
            string strSql = "";

            // COUNT(ID_FUNCION) skips NULLs, but the equality filter already excludes them, so
            // this equals the number of rows for the id.
            strSql += @"  SELECT COUNT(ID_FUNCION)
                            FROM RANGOS
                            WHERE ID_Funcion = @idFuncion";

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = strSql;

            try
            {
                cmd.Parameters.Add("@idFuncion", SqlDbType.Int).Value = IDFuncion.Equals(String.Empty) ? DBNull.Value : (object)IDFuncion;
                int i = Convert.ToInt32(this.ExecuteScalar(cmd));
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("Funciones_DAL.FuncionAsociado_A_Rango: " + ex.Message, new Exception());
            }
        }
    }
}
