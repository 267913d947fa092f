/*
 * Data access for version records in the Versiones table and for images stored in the
 * Actualizacion table, built on BaseDAL's GetDataTable and ExecuteNoneQuery helpers. Reads return
 * DataTables, while writes build a parameterised SqlCommand from a VersionDL or Actualizacion_DL
 * and return ExecuteNoneQuery's result. In each write parameter, a field equal to the empty string
 * is sent as SQL NULL instead. MaxVersion and maxActualizacion read a single aggregate value.
 * insertImagen chains borrarImagen and then guardarImagen so that a stored image is replaced
 * rather than duplicated. Each query method rethrows failures as a plain Exception prefixed with a
 * method tag.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using NorveVia;

namespace GalleRel
{
    public class VersionesDAL : BaseDAL
    {
        public VersionesDAL()
            : base()
        {
        }

        public DataTable SelectAll()
        {
            DataTable dtVersiones;

            try
            {
                string strQuery;

                strQuery = "SELECT * From Versiones";
                dtVersiones = base.GetDataTable(strQuery);

                return dtVersiones;
            }

            catch (Exception ex)
            {
                // The rethrown exception keeps the original message text only; the original type
                // and stack trace are not chained, since the inner exception is a new empty one.
                throw new Exception("Versiones_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Appends one timestamped line to a daily text file in a Traza folder next to the entry
        /// assembly, creating the folder on first use. The file name carries the current date as
        /// yyyyMMdd, so each day starts a new file, and earlier lines are kept because the writer
        /// opens in append mode.
        /// </summary>
        private void Traza(string texto)
        {
            string ruta = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\Traza";
            if (!System.IO.Directory.Exists(ruta))
            {
                System.IO.Directory.CreateDirectory(ruta);

            }
            // Date and time use the current culture's short date and long time formats, so the
            // prefix varies with the machine's regional settings.
            string cadenaTraza = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " -> " + texto;
            System.IO.StreamWriter sw = new System.IO.StreamWriter(ruta + "\\Amikit" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true);
            sw.WriteLine(cadenaTraza);
            sw.Close();
        }

        /// <summary>
        /// Returns the Versiones rows whose ID_Version equals the object's ID_Version, limited to
        /// five columns; ModificadoPor is not included here, unlike in ObtenerVersionesFecha.
        /// </summary>
        public DataTable Select(VersionDL objVersionesDL)
        {
            DataTable dtVersiones;

            try
            {
                string strQuery;

                strQuery = "SELECT ID_Version, Version, Observaciones, Fecha, Link " +
                    "From Versiones " +
                    "WHERE ID_Version = @id_version";

                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;
                // The ID is sent as an int parameter, so a value that cannot be converted fails
                // when the command runs and surfaces through the catch as Versiones_DAL.Select.
                sqlCmd.Parameters.Add("@id_version", SqlDbType.Int).Value = objVersionesDL.ID_Version;

                dtVersiones = base.GetDataTable(sqlCmd);
                return dtVersiones;
            }

            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.Select: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Returns one column holding each distinct Version text once, with no order set by the
        /// query.
        /// </summary>
        public DataTable ObtenerVersiones()
        {
            DataTable dtVersiones;

            try
            {
                string strQuery;

                strQuery = "SELECT DISTINCT Version FROM Versiones";
                dtVersiones = base.GetDataTable(strQuery);

                return dtVersiones;
            }
            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.ObtenerVersiones: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Both bounds are inclusive and compared with their time part, so a fechaHasta at 00:00
        /// leaves out a version stamped 10:00 on that same day; if fechaDesde is later than
        /// fechaHasta, no rows come back.
        /// </summary>
        public DataTable ObtenerVersionesFecha(DateTime fechaDesde, DateTime fechaHasta)
        {
            DataTable dtVersiones;

            try
            {
                string strQuery;

                strQuery = "SELECT  ID_Version, Version, Observaciones, Fecha, Link, ModificadoPor FROM Versiones WHERE Fecha >= @fechaDesde AND Fecha <= @fechaHasta";

                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;
                sqlCmd.Parameters.Add("@fechaDesde", SqlDbType.DateTime).Value = fechaDesde;
                sqlCmd.Parameters.Add("@fechaHasta", SqlDbType.DateTime).Value = fechaHasta;

                dtVersiones = base.GetDataTable(sqlCmd);
                return dtVersiones;
            }
            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.ObtenerVersionesFecha: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Inserts one version using the ID_Version carried by the object, so the caller supplies
        /// the key and this insert does not generate it.
        /// </summary>
        public int InsertVersion(VersionDL objVersionesDL)
        {
            try
            {
                string strQuery;


                strQuery = "";
                strQuery += "Insert Into Versiones " +
                          "(ID_Version, Version, Observaciones, Fecha, Link, ModificadoPor) " +
                          "Values " +
                           "(@id_version, @version, @observaciones, @fecha, @link, @modificadoPor) ";

                SqlCommand sqlCmd = new SqlCommand();

                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;


                // Each field equal to the empty string goes to the database as NULL; any other
                // value is boxed and sent as is, converted to the declared SqlDbType when the
                // command runs.
                sqlCmd.Parameters.Add("@id_version", SqlDbType.Int).Value = objVersionesDL.ID_Version.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.ID_Version;
                sqlCmd.Parameters.Add("@version", SqlDbType.VarChar).Value = objVersionesDL.Version.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.Version;
                sqlCmd.Parameters.Add("@observaciones", SqlDbType.VarChar).Value = objVersionesDL.Observaciones.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.Observaciones;
                sqlCmd.Parameters.Add("@fecha", SqlDbType.DateTime).Value = objVersionesDL.Fecha.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.Fecha;
                sqlCmd.Parameters.Add("@link", SqlDbType.VarChar).Value = objVersionesDL.Link.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.Link;
                sqlCmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = objVersionesDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.ModificadoPor;

                int retVal = base.ExecuteNoneQuery(sqlCmd);
                return retVal;
            }

            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.InsertVersion: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Overwrites every non-key column of the version whose ID_Version matches and passes back
        /// ExecuteNoneQuery's value; the query text is built before the try, so the catch covers
        /// only the command work.
        /// </summary>
        public int UpdateVersion(VersionDL objVersionesDL)
        {
            string strQuery;

            strQuery = "";
            strQuery += "Update Versiones SET " +
                        "Version = @version, " +
                        "Observaciones = @observaciones, " +
                        "Fecha = @fecha, " +
                        "Link = @link, " +
                        "ModificadoPor = @modificadoPor " +
                        "WHERE ID_Version = @id_version";

            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;

                // An ID equal to the empty string is sent as NULL, and ID_Version = NULL is never
                // true, so no row is updated.
                sqlCmd.Parameters.Add("@id_version", SqlDbType.Int).Value = objVersionesDL.ID_Version.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.ID_Version;
                sqlCmd.Parameters.Add("@version", SqlDbType.VarChar).Value = objVersionesDL.Version.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.Version;
                sqlCmd.Parameters.Add("@observaciones", SqlDbType.VarChar).Value = objVersionesDL.Observaciones.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.Observaciones;
                sqlCmd.Parameters.Add("@fecha", SqlDbType.DateTime).Value = objVersionesDL.Fecha.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.Fecha;
                sqlCmd.Parameters.Add("@link", SqlDbType.VarChar).Value = objVersionesDL.Link.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.Link;
                sqlCmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = objVersionesDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.ModificadoPor;

                int retVal = base.ExecuteNoneQuery(sqlCmd);
                return retVal;
            }

            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.UpdateVersion: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Deletes the version with the matching ID_Version; its images in Actualizacion are not
        /// touched by this command.
        /// </summary>
        public int DeleteVersion(VersionDL objVersionesDL)
        {
            string strQuery;

            strQuery = "";
            strQuery += "Delete From Versiones where ID_Version = @id_version";

            try
            {
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;

                // An empty ID becomes NULL, which matches no row, so nothing is deleted.
                sqlCmd.Parameters.Add("@id_version", SqlDbType.Int).Value = objVersionesDL.ID_Version.Equals(string.Empty) ? DBNull.Value : (object)objVersionesDL.ID_Version;

                int retVal = base.ExecuteNoneQuery(sqlCmd);
                return retVal;
            }

            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.DeleteVersion: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns the highest ID_Version, or 0 when Versiones has no rows: MAX over an empty table
        /// is NULL, and the CASE swaps in '0', which SQL Server converts to int to match the other
        /// branch, so the cast to Int32 works either way.
        /// </summary>
        public int MaxVersion()
        {
            try
            {
                string strQuery;

                strQuery = "SELECT CASE WHEN MAX(ID_Version) IS NULL THEN '0' ELSE MAX(ID_Version) END FROM Versiones";
                DataTable dtVersion = base.GetDataTable(strQuery);
                // The result is read from the loaded DataTable after closing, which needs no open
                // connection.
                base.CloseSqlConnection();
                return (Int32)dtVersion.Rows[0][0];
            }
            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.MaxVersion: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Returns a single int from Actualizacion; an empty table yields 0 because MAX(ID_Version)
        /// is NULL then and the CASE takes its first branch.
        /// </summary>
        public int maxActualizacion()
        {
            try
            {
                string strQuery;
                strQuery = "SELECT CASE WHEN MAX(ID_Version) IS NULL THEN '0' ELSE MAX(ID) END FROM Actualizacion";
                DataTable dtVersion = base.GetDataTable(strQuery);
                return (Int32)dtVersion.Rows[0][0];
            }
            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.maxActualizacion: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Replaces an image. Any stored image with the same Nombre, Formato, Tipo and ID_Version is deleted
        /// first, then the new one is inserted. The two commands run separately, so if the insert
        /// fails the old image is already gone. Always returns 0.
        /// </summary>
        public int insertImagen(Actualizacion_DL objActualizacion, string logueado)
        {
            try
            {
                borrarImagen(objActualizacion);
                guardarImagen(objActualizacion, logueado);

                return 0;
            }

            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.insertImagen: " + ex.Message, new Exception());
            }
        }
        /// <summary>
        /// Inserts one image row with the ID given in the object. ModificadoPor comes from the
        /// logueado argument rather than from the object, and Imagen is sent as varbinary.
        /// </summary>
        public int guardarImagen(Actualizacion_DL objActualizacion, string logueado)
        {
            try
            {
                string strQuery = "";


                strQuery += "INSERT INTO Actualizacion " +
                          "(ID, Nombre, Imagen, Formato, Tipo, ID_Version, ModificadoPor) " +
                          "VALUES " +
                           "(@id, @nombre, @imagen, @formato, @tipo, @id_version, @modificadoPor) ";

                SqlCommand sqlCmd = new SqlCommand();

                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;


                sqlCmd.Parameters.Add("@id", SqlDbType.Int).Value = objActualizacion.ID.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.ID;
                sqlCmd.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objActualizacion.Nombre.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.Nombre;
                sqlCmd.Parameters.Add("@imagen", SqlDbType.VarBinary).Value = objActualizacion.Imagen.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.Imagen;
                sqlCmd.Parameters.Add("@formato", SqlDbType.VarChar).Value = objActualizacion.Formato.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.Formato;
                sqlCmd.Parameters.Add("@tipo", SqlDbType.VarChar).Value = objActualizacion.Tipo.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.Tipo;
                sqlCmd.Parameters.Add("@id_version", SqlDbType.Int).Value = objActualizacion.ID_Version.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.ID_Version;
                // An empty logueado is stored as NULL.
                sqlCmd.Parameters.Add("@modificadoPor", SqlDbType.VarChar).Value = logueado.Equals(string.Empty) ? DBNull.Value : (object)logueado;

                int retVal = base.ExecuteNoneQuery(sqlCmd);
                return retVal;
            }

            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.guardarImagen: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Only exact matches on Nombre, Formato, Tipo and ID_Version are deleted. A parameter sent
        /// as NULL makes its comparison never true, and then nothing is deleted.
        /// </summary>
        public int borrarImagen(Actualizacion_DL objActualizacion)
        {
            string strQuery = "";

            try
            {
                // ID is not part of the match, so every row sharing these four values is removed,
                // whatever its ID.
                strQuery += "DELETE FROM Actualizacion " +
                "WHERE Nombre = @nombre AND Formato = @formato AND Tipo = @tipo AND ID_Version = @id_version";

                SqlCommand sqlCmd = new SqlCommand();

                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.CommandText = strQuery;

                sqlCmd.Parameters.Add("@nombre", SqlDbType.VarChar).Value = objActualizacion.Nombre.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.Nombre;
                sqlCmd.Parameters.Add("@formato", SqlDbType.VarChar).Value = objActualizacion.Formato.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.Formato;
                sqlCmd.Parameters.Add("@tipo", SqlDbType.VarChar).Value = objActualizacion.Tipo.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.Tipo;
                sqlCmd.Parameters.Add("@id_version", SqlDbType.Int).Value = objActualizacion.ID_Version.Equals(string.Empty) ? DBNull.Value : (object)objActualizacion.ID_Version;

                int retVal = base.ExecuteNoneQuery(sqlCmd);
                return retVal;
            }

            catch (Exception ex)
            {
                throw new Exception("Versiones_DAL.borrarImagen: " + ex.Message, new Exception());
            }
        }

    }
}
