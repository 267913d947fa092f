/*
 * Reads and writes rows of the Usuarios table through BaseDAL's GetDataTable, ExecuteScalar and
 * ExecuteNoneQuery helpers. Lookups return DataTables, either for every user or filtered by login,
 * with or without the password also matched. Writes map a UsuarioDL to command parameters, send
 * empty strings as NULL and return the number of affected rows. SelectIDMaximo computes the next
 * id value, while Insert writes whatever ID_Usuario the entity carries. Traza appends timestamped
 * lines to a per-day text file in a folder beside the entry assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using NorveVia;

namespace GalleRel
{
    public class UsuariosDAL : BaseDAL
    {
        public UsuariosDAL()
            : base()
        {
        }

        #region Metodos Selects

        /// <summary>
        /// The email, idioma and ID_PerfilAcceso columns are aliased to upper-case names, so code
        /// reading this DataTable must use those names.
        /// </summary>
        public DataTable SelectAll()
        {
            try
            {
                string myQuery;

                myQuery = "SELECT ID_Usuario, Nombre, Apellidos, Login, email AS 'EMAIL', idioma AS 'IDIOMA', ID_PerfilAcceso AS 'ID_PERFILACCESO' From Usuarios";

                DataTable dt = GetDataTable(myQuery);

                return dt;

            }
            catch (Exception Ex)
            {
                throw new Exception("Usuarios_DAL.SelectAll: " + Ex.Message, new Exception());
            }
        }
               
        /// <summary>
        /// Returns only the id and login of every user, without the names or the password.
        /// </summary>
        public DataTable Select_ID_Login()
        {
            try
            {
                string myQuery;

                myQuery = "SELECT ID_Usuario, Login " + 
                           "FROM Usuarios";

                DataTable dt = GetDataTable(myQuery);
                
                return dt;

            }
            catch (Exception Ex)
            {
                throw new Exception("Usuarios_DAL.Select_ID_Login: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Appends one line of the form date, time, arrow and text to a file in a Traza folder next
        /// to the entry assembly, creating the folder on first use. The file name ends with today's
        /// date in yyyyMMdd form, so a new file starts each day.
        /// </summary>
        private void Traza(string texto)
        {
            string traza;
            traza = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + "Traza";

            if (!Directory.Exists(traza))
            {
                //Si no existe, la creamos
                Directory.CreateDirectory(traza);
            }

            string strLinea = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " -> " + texto;
            // The true argument opens the file in append mode, so earlier lines of the same day
            // are kept.
            StreamWriter archivo = new StreamWriter(traza + "\\" + "Pribevia" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true);
            archivo.WriteLine(strLinea);
            archivo.Close();
        }

        #endregion

        #region Metodos del Usuario

        /// <summary>
        /// Returns the user rows whose Login and Contraseña both equal the arguments, and an empty
        /// table means no match. An empty argument is sent as NULL, and under SQL Server's default
        /// ANSI_NULLS setting a comparison with NULL is never true, so it matches no row.
        /// </summary>
        public DataTable Select(string login, string contraseña)
        {
            try
            {
                string myQuery;

                myQuery = "SELECT * From Usuarios where Login = @login AND Contraseña = @contraseña" ;

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = myQuery;
                sqlCommand.Parameters.Add("@login", SqlDbType.VarChar).Value = (!login.Equals(string.Empty) ? (object)login : DBNull.Value);
                sqlCommand.Parameters.Add("@contraseña", SqlDbType.VarChar).Value = (!contraseña.Equals(string.Empty) ? (object)contraseña : DBNull.Value);

                DataTable dt = GetDataTable(sqlCommand);

                return dt;

            }
            catch (Exception Ex)
            {
                throw new Exception("Usuarios_DAL.Select: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// The same lookup by login alone, returning every column of the matching rows.
        /// </summary>
        public DataTable SelectUsuario(string login)
        {
            try
            {
                string myQuery;

                myQuery = "SELECT * From Usuarios where Login = @login";

                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = System.Data.CommandType.Text;
                sqlCommand.CommandText = myQuery;
                sqlCommand.Parameters.Add("@login", SqlDbType.VarChar).Value = (!login.Equals(string.Empty) ? (object)login : DBNull.Value);
               
                DataTable dt = GetDataTable(sqlCommand);

                return dt;

            }
            catch (Exception Ex)
            {
                throw new Exception("Usuarios_DAL.SelectUsuario: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Inserts one user with the id and fields the entity carries. Each empty string is stored
        /// as NULL. Returns the number of rows inserted.
        /// </summary>
        public int Insert(UsuarioDL objUsuarioEntidad)
        {
            int registrosAfectados;
            string query = "";

            query += "Insert Into Usuarios (ID_Usuario, Nombre, Apellidos, Login, Contraseña, ModificadoPor ) " +
                     "Values (@idUsuario, @nombre, @apellido, @login, @contraseña, @modificadoPor) ";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;

            try
            {
                sqlCommand.Parameters.Add("@idUsuario", SqlDbType.VarChar).Value = objUsuarioEntidad.ID_Usuario.Equals(string.Empty) ? (object)DBNull.Value : objUsuarioEntidad.ID_Usuario;

                sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = (!objUsuarioEntidad.Nombre.Equals(string.Empty) ? (object)objUsuarioEntidad.Nombre : DBNull.Value);
                sqlCommand.Parameters.Add("@apellido", SqlDbType.VarChar).Value = (!objUsuarioEntidad.Apellidos.Equals(string.Empty) ? (object)objUsuarioEntidad.Apellidos : DBNull.Value);
                sqlCommand.Parameters.Add("@login", SqlDbType.VarChar).Value = (!objUsuarioEntidad.Login.Equals(string.Empty) ? (object)objUsuarioEntidad.Login : DBNull.Value);
                sqlCommand.Parameters.Add("@contraseña", SqlDbType.VarChar).Value = (!objUsuarioEntidad.Contraseña.Equals(string.Empty) ? (object)objUsuarioEntidad.Contraseña : DBNull.Value);
                sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = (!objUsuarioEntidad.ModificadoPor.Equals(string.Empty) ? (object)objUsuarioEntidad.ModificadoPor : DBNull.Value);

                registrosAfectados = ExecuteNoneQuery(sqlCommand);

                return registrosAfectados;

            }
            catch (Exception Ex)
            {
                throw new Exception("Usuarios_DAL.Insert: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Deletes the user whose ID_Usuario matches and returns the number of rows removed. The
        /// entity's other fields are ignored.
        /// </summary>
        public int Delete(UsuarioDL objUsuarioEntidad)
        {
            int registrosAfectados;
            string query;
            query = "";

            query += "Delete From Usuarios where ID_Usuario = @id";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;

            try
            {
                sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = objUsuarioEntidad.ID_Usuario.Equals(string.Empty) ? (object)DBNull.Value : objUsuarioEntidad.ID_Usuario;
                registrosAfectados = ExecuteNoneQuery(sqlCommand);

                return registrosAfectados;
            }
            catch (Exception Ex)
            {
                throw new Exception("Usuarios_DAL.Delete: " + Ex.Message, new Exception());
            }

        }

        /// <summary>
        /// Overwrites the name, surnames, login, password and ModificadoPor of the matching user.
        /// Every empty field is stored as NULL rather than left unchanged, so callers must pass the
        /// full record.
        /// </summary>
        public int Update(UsuarioDL objUsuarioEntidad)
        {
            int registrosAfectados;
            string query = "";

            query += "Update Usuarios SET Nombre = @nombre, Apellidos = @apellidos, Login = @login, Contraseña = @contraseña, ModificadoPor = @modificadoPor " +
                     "WHERE ID_Usuario = @id";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;

            try
            {
                sqlCommand.Parameters.Add("@nombre", SqlDbType.VarChar).Value = (!objUsuarioEntidad.Nombre.Equals(string.Empty) ? (object)objUsuarioEntidad.Nombre : DBNull.Value);
                sqlCommand.Parameters.Add("@apellidos", SqlDbType.VarChar).Value = (!objUsuarioEntidad.Apellidos.Equals(string.Empty) ? (object)objUsuarioEntidad.Apellidos : DBNull.Value);
                sqlCommand.Parameters.Add("@login", SqlDbType.VarChar).Value = (!objUsuarioEntidad.Login.Equals(string.Empty) ? (object)objUsuarioEntidad.Login : DBNull.Value);
                sqlCommand.Parameters.Add("@contraseña", SqlDbType.VarChar).Value = (!objUsuarioEntidad.Contraseña.Equals(string.Empty) ? (object)objUsuarioEntidad.Contraseña : DBNull.Value);
                sqlCommand.Parameters.Add("@id", SqlDbType.Int).Value = objUsuarioEntidad.ID_Usuario.Equals(string.Empty) ? (object)DBNull.Value : objUsuarioEntidad.ID_Usuario;
                sqlCommand.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = (!objUsuarioEntidad.ModificadoPor.Equals(string.Empty) ? (object)objUsuarioEntidad.ModificadoPor : DBNull.Value);

                registrosAfectados = ExecuteNoneQuery(sqlCommand);

                return registrosAfectados;

            }
            catch (Exception Ex)
            {
                throw new Exception("Usuarios_DAL.Update: " + Ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the next id to use: 1 on an empty table, otherwise the maximum plus one. For
        /// example, a maximum ID_Usuario of 7 gives 8. Convert.ToInt32 yields an int from either
        /// branch.
        /// </summary>
        public int SelectIDMaximo()
        {
            int ID_MaximoPadre = Int32.MinValue;
            string query = "";

            query += "SELECT CASE WHEN MAX(ID_Usuario) IS NULL THEN '1' ELSE MAX(ID_Usuario) + 1 END FROM Usuarios";

            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = System.Data.CommandType.Text;
            sqlCommand.CommandText = query;

            try
            {
                ID_MaximoPadre = Convert.ToInt32(ExecuteScalar(sqlCommand));

                return ID_MaximoPadre;
            }
            catch (Exception Ex)
            {
                throw new Exception("Usuarios_DAL.SelectIDMaximo: " + Ex.Message, new Exception());
            }
        }
        #endregion
    }
}
