using NorveVia;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GalleRel
{
    /// <summary>
    /// Data access for numeric validity ranges (Rangos) and the lookup lists they link to:
    /// entities, error messages and functions. Int fields equal to int.MinValue, and decimal bounds
    /// equal to (decimal)int.MinValue (-2147483648), are written as NULL. That makes those two
    /// values unstorable as real data.
    /// </summary>
    public class RangosDAL : BaseDAL
    {
        /// <summary>
        /// Constructor de la clase RangosDAL
        /// </summary>
         public RangosDAL()
             : base()
 		{
 		}

        /// <summary>
        /// Función para obtener la lista de todos los rangos
        /// </summary>
        /// <returns>Tabla de datos</returns>
        public DataTable SelectAll()
        {
            try
            {
                //Construccion del string SQL
                string strSQL = @"select ID, ID_Entidad, (cast(ValorMin as float)) as ValorMin, (cast(ValorMax as float)) as ValorMax, Id_Error, Id_Funcion from Rangos";
                
                //Ejecucion de la Sentencia
                DataTable dt = GetDataTable(strSQL);
                return dt;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para obtener la lista de todas las entidades numéricas
        /// </summary>
        /// <returns>Tabla de datos</returns>
        public DataTable SelectEntidades()
        {
            try
            {
                //Construccion del string SQL
                string strSQL = @"select ID_Entidad, Entidad from Entidades where Tipo_Entidad='numerico'";

                //Ejecucion de la Sentencia
                DataTable dt = GetDataTable(strSQL);
                return dt;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.SelectEntidades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para obtener la lista de todos los errores
        /// </summary>
        /// <returns>Tabla de datos</returns>
        public DataTable SelectErrores()
        {
            try
            {
                //Construccion del string SQL
                string strSQL = @"select ID as ID_Error, Error from Errores";

                //Ejecucion de la Sentencia
                DataTable dt = GetDataTable(strSQL);

                //Crear nueva fila para agregar en blanco
                DataRow nuevaFila = dt.NewRow();
                nuevaFila[1] = " "; //dejar en blanco la segunda columna
                dt.Rows.InsertAt(nuevaFila, 0); //agregar nueva fila vacía al principio de la tabla

                return dt;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.SelectErrores: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para obtener la lista de todas las funciones
        /// </summary>
        /// <returns>Tabla de datos</returns>
        public DataTable SelectFunciones()
        {
            try
            {
                //Construccion del string SQL
                string strSQL = @"select ID as ID_Funcion, Funcion from Funciones";

                //Ejecucion de la Sentencia
                DataTable dt = GetDataTable(strSQL);

                //Crear nueva fila para agregar en blanco
                DataRow nuevaFila = dt.NewRow();
                nuevaFila[1] = " "; //dejar en blanco la segunda columna
                dt.Rows.InsertAt(nuevaFila, 0); //agregar nueva fila vacía al principio de la tabla
                return dt;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.SelectFunciones: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función que obtiene el ID SIGUIENTE PARA LAS Rangos (ID máximo + 1)
        /// </summary>
        /// <returns>ID</returns>
        public int ObtenerMaxID()
        {
            int idRango = 0;
            SqlCommand myCommand = new SqlCommand();
            string strSQLCommand = null;
            try
            {
                strSQLCommand = strSQLCommand + "select case when max(id) is null then '1' else max(id) + 1 end from Rangos";
                // CommandType is left at its default, which is Text for SqlCommand.
                myCommand.CommandText = strSQLCommand;
                idRango = Convert.ToInt32(ExecuteScalar(myCommand));//(obtiene el ID de la Rango)
                return idRango;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.ObtenerMaxID: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para Borrar una Rango de la Tabla Rangos
        /// </summary>
        /// <param name="objRangosDL">Objeto RangosDL</param>
        /// <returns>Entero</returns>
        public int Delete(NorveVia.RangoDL objRangosDL)
        {
            string sqlStr = "";
            sqlStr += "DELETE FROM Rangos WHERE ID = @id";

            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = sqlStr;

            try
            {
                // ID 
                myCommand.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = objRangosDL.ID.Equals(string.Empty) ? System.DBNull.Value : (object)objRangosDL.ID;
                // Ejecución del Comando
                int response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.Delete: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para Actualizar un Rango en la Tabla Rangos
        /// </summary>
        /// <param name="objRangosDL">Objeto RangosDL</param>
        /// <returns>Entero</returns>
        public int Update(NorveVia.RangoDL objRangosDL)
        {
            try
            {
                string sqlStr = "";
                // ID is set to the same @id used in the WHERE clause, so a range's ID never
                // changes through this statement. A return of 0 means no range had that ID.
                sqlStr += "UPDATE Rangos SET ID = @id, ID_Entidad = @id_entidad, ValorMin = @min, ValorMax = @max, ID_Error = @id_error, ID_Funcion = @id_funcion, ModificadoPor = @usuario_rango WHERE ID = @id";

                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = sqlStr;

                // ID
                myCommand.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = objRangosDL.ID_Entidad.Equals(string.Empty) ? System.DBNull.Value : (object)objRangosDL.ID;
                // ID_entidad
                myCommand.Parameters.Add("@id_entidad", System.Data.SqlDbType.Int).Value = objRangosDL.ID_Entidad.Equals(int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ID_Entidad;
                // ValorMin
                myCommand.Parameters.Add("@min", System.Data.SqlDbType.Decimal).Value = objRangosDL.ValorMin.Equals((decimal)int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ValorMin;
                // ValorMax
                myCommand.Parameters.Add("@max", System.Data.SqlDbType.Decimal).Value = objRangosDL.ValorMax.Equals((decimal)int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ValorMax;
                // ID_error
                myCommand.Parameters.Add("@id_error", System.Data.SqlDbType.Int).Value = objRangosDL.ID_Error.Equals(int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ID_Error;
                // ID_funcion
                myCommand.Parameters.Add("@id_funcion", System.Data.SqlDbType.Int).Value = objRangosDL.ID_Funcion.Equals(int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ID_Funcion;
                // Usuario_Rango
                myCommand.Parameters.Add("@usuario_rango", System.Data.SqlDbType.VarChar).Value = (objRangosDL.Usuario_Rango.Equals(string.Empty)) ? System.DBNull.Value : (object)objRangosDL.Usuario_Rango;

                // Ejecución del Comando
                int response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.Update: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para Insertar un Rango en la Tabla Rangos
        /// </summary>
        /// <param name="objRangosDL">Objeto RangosDL</param>
        /// <returns>Entero</returns>
        public int Insert(NorveVia.RangoDL objRangosDL)
        {
            // The caller supplies the range ID, normally taken from ObtenerMaxID.
            try
            {
                string sqlStr = "";
                sqlStr += @"INSERT INTO Rangos (ID, ID_Entidad, ValorMin, ValorMax, ID_Error, ID_Funcion, ModificadoPor) VALUES (@id, @id_entidad, @min, @max, @id_error, @id_funcion, @usuario_rango); ";

                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = sqlStr;

                // ID
                myCommand.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = objRangosDL.ID.Equals(string.Empty) ? System.DBNull.Value : (object)objRangosDL.ID; 
                // ID_entidad
                myCommand.Parameters.Add("@id_entidad", System.Data.SqlDbType.Int).Value = objRangosDL.ID_Entidad.Equals(int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ID_Entidad;
                // ValorMin
                myCommand.Parameters.Add("@min", System.Data.SqlDbType.Decimal).Value = objRangosDL.ValorMin.Equals((decimal)int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ValorMin;
                // ValorMax
                myCommand.Parameters.Add("@max", System.Data.SqlDbType.Decimal).Value = objRangosDL.ValorMax.Equals((decimal)int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ValorMax;
                // ID_error
                myCommand.Parameters.Add("@id_error", System.Data.SqlDbType.Int).Value = objRangosDL.ID_Error.Equals(int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ID_Error;
                // ID_funcion
                myCommand.Parameters.Add("@id_funcion", System.Data.SqlDbType.Int).Value = objRangosDL.ID_Funcion.Equals(int.MinValue) ? System.DBNull.Value : (object)objRangosDL.ID_Funcion;
                // Usuario_Rango
                myCommand.Parameters.Add("@usuario_rango", System.Data.SqlDbType.VarChar).Value = (objRangosDL.Usuario_Rango.Equals(string.Empty)) ? System.DBNull.Value : (object)objRangosDL.Usuario_Rango;

                // Ejecución del Comando
                int response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.Insert: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para Saber si existe la entidad
        /// </summary>
        /// <param name="entidad">String entidad</param>
        /// <returns>Entero</returns>
        public int ExisteEntidad(string entidad)
        {
            int idExiste = 0;
            string strSQLCommand = "";
            strSQLCommand = strSQLCommand + "SELECT Count(Entidad) FROM Entidades WHERE Entidad = @entidad";

            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = strSQLCommand;
            myCommand.Parameters.Add("@entidad", System.Data.SqlDbType.VarChar).Value = entidad ?? string.Empty;

            try
            {
                if (entidad != string.Empty)
                {
                    idExiste = Convert.ToInt32(ExecuteScalar(myCommand));
                }
                return idExiste;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.ExisteEntidad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para Saber si existe el ID_Error
        /// </summary>
        /// <param name="error">String error</param>
        /// <returns>Entero</returns>
        public int ExisteError(string error)
        {
            int idExiste = 0;
            string strSQLCommand = "";
            strSQLCommand = strSQLCommand + "SELECT Count(Error) FROM Errores WHERE Error = @error";

            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = strSQLCommand;
            myCommand.Parameters.Add("@error", System.Data.SqlDbType.VarChar).Value = error ?? string.Empty;

            try
            {
                if (error != string.Empty)
                {
                    idExiste = Convert.ToInt32(ExecuteScalar(myCommand));
                }
                return idExiste;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.ExisteError: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Función para Saber si existe la función
        /// </summary>
        /// <param name="funcion">String función</param>
        /// <returns>Entero</returns>
        public int ExisteFuncion(string funcion)
        {
            int idExiste = 0;
            string strSQLCommand = "";
            strSQLCommand = strSQLCommand + "SELECT Count(Funcion) FROM Funciones WHERE Funcion = @funcion";

            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = strSQLCommand;
            myCommand.Parameters.Add("@funcion", System.Data.SqlDbType.VarChar).Value = funcion ?? string.Empty;

            try
            {
                if (funcion != string.Empty)
                {
                    idExiste = Convert.ToInt32(ExecuteScalar(myCommand));
                }
                return idExiste;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Rangos_DAL.ExisteFuncion: " + ex.Message, new Exception());
            }
        }

    }
}
