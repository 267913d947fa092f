/*
 * Reads, inserts, updates and deletes rows of the Picas table through the BaseDAL helpers. Insert
 * and UpdateAll share AñadirParametros, so both send the same twelve parameters and differ only in
 * their SQL text. Each public method catches any failure and throws a new Exception whose message
 * is the class and method name followed by the original message.
 */
using NorveVia;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GalleRel
{
    /// <summary>
    /// Data access for the Picas table of earthing electrodes (picas).
    /// </summary>
    public class Picas_DAL : BaseDAL
    {
        public Picas_DAL() { }
        public DataTable SelectAll()
        {
            try
            {
                // Columns come back in this fixed order, sorted by ascending ID, so callers can
                // rely on both column position and row order.
                return GetDataTable("SELECT ID, X, Y, H, N, L, KR, KP, KC, Designacion, Geometria FROM Picas ORDER BY ID");
            }
            catch (Exception ex)
            { throw new Exception("Picas_DAL.SelectAll: " + ex.Message, new Exception()); }
        }
        public int SelectIDMaximo()
        {
            // When the table is empty, MAX(ID) is NULL and the CASE yields '1', which SQL Server
            // converts to int because the other branch is int. An empty table therefore returns 1,
            // the same result as a table whose highest ID is 1. A table whose highest ID is 7
            // returns 7. The method gives the current maximum, not the next free ID.
            SqlCommand objCmd = new SqlCommand("SELECT CASE WHEN MAX(ID) IS NULL THEN '1' ELSE MAX(ID) END FROM Picas");
            try
            {
                return Convert.ToInt32(ExecuteScalar(objCmd));
            }
            catch (Exception ex)
            { throw new Exception("Picas_DAL.SelectIDMaximo: " + ex.Message, new Exception()); }
        }
        /// <summary>
        /// Only picasDL.ID is read here; every other field of the object is ignored.
        /// </summary>
        public int Delete(Picas_DL picasDL)
        {
            SqlCommand objCmd = new SqlCommand("DELETE FROM Picas WHERE ID = @id");
            try
            {
                objCmd.Parameters.Add("@id", SqlDbType.Int).Value = picasDL.ID;
                return ExecuteNoneQuery(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("Picas_DAL.Delete: " + ex.Message, new Exception()); }
        }
        public int Insert(Picas_DL picasDL)
        {
            SqlCommand objCmd = new SqlCommand("INSERT INTO Picas (ID, X, Y, H, N, L, KR, KP, KC, Designacion, Geometria, ModificadoPor) VALUES (@id, @x, @y, @h, @n, @l, @kr, @kp, @kc, @designacion, @geometria, @ModificadoPor)");
            try
            {
                AñadirParametros(objCmd, picasDL);
                return ExecuteNoneQuery(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("Picas_DAL.Insert: " + ex.Message, new Exception()); }
        }
        /// <summary>
        /// Every column except ID is overwritten from the object. A null Designacion, Geometria or
        /// ModificadoPor is stored as NULL rather than keeping the old value.
        /// </summary>
        public int UpdateAll(Picas_DL picasDL)
        {
            SqlCommand objCmd = new SqlCommand("UPDATE Picas SET X = @x, Y = @y, H = @h, N = @n, L = @l, KR = @kr, KP = @kp, KC = @kc, Designacion = @designacion, Geometria = @geometria, ModificadoPor = @ModificadoPor WHERE ID = @id");
            try
            {
                AñadirParametros(objCmd, picasDL);
                return ExecuteNoneQuery(objCmd);
            }
            catch (Exception ex)
            { throw new Exception("Picas_DAL.UpdateAll: " + ex.Message, new Exception()); }
        }
        private static void AñadirParametros(SqlCommand objCmd, Picas_DL picasDL)
        {
            objCmd.Parameters.Add("@id", SqlDbType.Int).Value = picasDL.ID;
            objCmd.Parameters.Add("@x", SqlDbType.Decimal).Value = picasDL.X;
            objCmd.Parameters.Add("@y", SqlDbType.Decimal).Value = picasDL.Y;
            objCmd.Parameters.Add("@h", SqlDbType.Decimal).Value = picasDL.H;
            objCmd.Parameters.Add("@n", SqlDbType.Decimal).Value = picasDL.N;
            objCmd.Parameters.Add("@l", SqlDbType.Decimal).Value = picasDL.L;
            objCmd.Parameters.Add("@kr", SqlDbType.Decimal).Value = picasDL.KR;
            objCmd.Parameters.Add("@kp", SqlDbType.Decimal).Value = picasDL.KP;
            objCmd.Parameters.Add("@kc", SqlDbType.Decimal).Value = picasDL.KC;
            objCmd.Parameters.Add("@designacion", SqlDbType.VarChar).Value = (object)picasDL.Designacion ?? DBNull.Value;
            objCmd.Parameters.Add("@geometria", SqlDbType.VarChar).Value = (object)picasDL.Geometria ?? DBNull.Value;
            objCmd.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = (object)picasDL.ModificadoPor ?? DBNull.Value;
        }
    }
}
