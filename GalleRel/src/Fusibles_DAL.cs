/*
 * Provides create, read, update and delete for the Fusibles table. SelectAll reads the seven data
 * columns ordered by ID_Fusible, and SelectIDMaximo reads the highest ID. Delete, Insert and
 * UpdateAll take a Fusibles_DL and bind its fields as typed parameters. Insert writes the ID
 * carried by the DL rather than letting the database assign one. The write methods return whatever
 * ExecuteNoneQuery reports, and failures are rethrown with a method label.
 */
using NorveVia;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GalleRel
{
    public class Fusibles_DAL : BaseDAL
    {
        public Fusibles_DAL() { }
        /// <summary>
        /// ModificadoPor is written by Insert and UpdateAll but is not among the selected columns.
        /// </summary>
        public DataTable SelectAll()
        {
            string sqlFormat = "SELECT ID_Fusible, Tipo, MinimaTension , Tension, MinimaPotencia, Potencia, CorrienteFusible FROM Fusibles ORDER BY ID_Fusible";
            try
            {
                DataTable dt = GetDataTable(sqlFormat);
                return dt;
            }
            catch (Exception ex)
            { throw new Exception("Fusibles_DAL.SelectAll: " + ex.Message, new Exception()); }
        }
        /// <summary>
        /// Returns MAX(ID_Fusible), or 1 when the table is empty; for example, IDs 3, 8 and 5 give
        /// 8. An empty table and a table whose largest ID is 1 therefore both give 1.
        /// </summary>
        public int SelectIDMaximo()
        {
            int resultado = int.MinValue;
            string strSql = "";
            // The CASE mixes the string '1' with an int column, so SQL Server converts the '1' to
            // int and the scalar comes back as an int for Convert.ToInt32.
            strSql += "SELECT CASE WHEN MAX(ID_Fusible) IS NULL THEN '1' ELSE MAX(ID_Fusible) END FROM Fusibles";
            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = strSql;
            try
            {
                resultado = Convert.ToInt32(ExecuteScalar(objCmd));
                return resultado;
            }
            catch (Exception ex)
            { throw new Exception("Fusibles_DAL.SelectIDMaximo: " + ex.Message, new Exception()); }
        }
        /// <summary>
        /// Deletes by the DL's ID only; every other field of the DL is ignored.
        /// </summary>
        public int Delete(Fusibles_DL fusibleDL)
        {
            string strSql = "";

            strSql += "Delete FROM Fusibles WHERE ID_Fusible = @id";

            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = strSql;

            try
            {
                objCmd.Parameters.Add("@id", SqlDbType.Int).Value = fusibleDL.ID;

                int filasAfectadas = ExecuteNoneQuery(objCmd);
                return filasAfectadas;
            }
            catch (Exception ex)
            { throw new Exception("Fusibles_DAL.Delete: " + ex.Message, new Exception()); }
        }
        public int Insert(Fusibles_DL fusiblesDL)
        {
            string strSql = "";
            strSql += "INSERT INTO Fusibles (ID_Fusible, Tipo, MinimaTension, Tension, MinimaPotencia, Potencia, CorrienteFusible, ModificadoPor) VALUES (@id, @tipo, @MinimaTension,@Tension, @MinimaPotencia,\r\n            @Potencia, @CorrienteFusible, @ModificadoPor)";
            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = strSql;
            try
            {
                objCmd.Parameters.Add("@id", SqlDbType.Int).Value = fusiblesDL.ID;
                // Tipo is bound as Int and the numeric fields as Decimal without precision or
                // scale, so those are taken from each value.
                objCmd.Parameters.Add("@tipo", SqlDbType.Int).Value = fusiblesDL.Tipo;
                objCmd.Parameters.Add("@MinimaTension", SqlDbType.Decimal).Value = fusiblesDL.MinimaTension;
                objCmd.Parameters.Add("@Tension", SqlDbType.Decimal).Value = fusiblesDL.Tension;
                objCmd.Parameters.Add("@MinimaPotencia", SqlDbType.Decimal).Value = fusiblesDL.MinimaPotencia;
                objCmd.Parameters.Add("@Potencia", SqlDbType.Decimal).Value = fusiblesDL.Potencia;
                objCmd.Parameters.Add("@CorrienteFusible", SqlDbType.Decimal).Value = fusiblesDL.CorrienteFusible;
                // An empty ModificadoPor is stored as an empty string, not converted to NULL as in
                // Mensajes_DAL.
                objCmd.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = fusiblesDL.ModificadoPor;
                int filasAfectadas = ExecuteNoneQuery(objCmd);
                return filasAfectadas;
            }
            catch (Exception ex)
            { throw new Exception("Fusibles_DAL.Insert: " + ex.Message, new Exception()); }
        }
        /// <summary>
        /// Overwrites every non-key column of the row whose ID_Fusible matches; the ID itself
        /// cannot be changed through this method.
        /// </summary>
        public int UpdateAll(Fusibles_DL fusiblesDL)
        {
            string strSql = "";

            strSql += "UPDATE Fusibles SET Tipo = @tipo, MinimaTension = @MinimaTension, Tension = @Tension, MinimaPotencia = @MinimaPotencia,\r\n            Potencia = @Potencia, CorrienteFusible = @CorrienteFusible, ModificadoPor = @ModificadoPor\r\n            WHERE ID_Fusible = @id";

            SqlCommand objCmd = new SqlCommand();
            objCmd.CommandType = CommandType.Text;
            objCmd.CommandText = strSql;

            try
            {
                // @id only selects the row in the WHERE clause.
                objCmd.Parameters.Add("@id", SqlDbType.Int).Value = fusiblesDL.ID;

                objCmd.Parameters.Add("@tipo", SqlDbType.Int).Value = fusiblesDL.Tipo;
                objCmd.Parameters.Add("@MinimaTension", SqlDbType.Decimal).Value = fusiblesDL.MinimaTension;
                objCmd.Parameters.Add("@Tension", SqlDbType.Decimal).Value = fusiblesDL.Tension;
                objCmd.Parameters.Add("@MinimaPotencia", SqlDbType.Decimal).Value = fusiblesDL.MinimaPotencia;
                objCmd.Parameters.Add("@Potencia", SqlDbType.Decimal).Value = fusiblesDL.Potencia;
                objCmd.Parameters.Add("@CorrienteFusible", SqlDbType.Decimal).Value = fusiblesDL.CorrienteFusible;
                objCmd.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = fusiblesDL.ModificadoPor;

                int filasAfectadas = ExecuteNoneQuery(objCmd);
                return filasAfectadas;
            }
            catch (Exception ex)
            { throw new Exception("Fusibles_DAL.UpdateAll: " + ex.Message, new Exception()); }
        }
    }
}
