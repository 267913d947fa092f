using System;
using System.Data.SqlClient;
using GalleRel;
using NorveVia;

namespace TrackDB
{
    /// <summary>
    /// Una sentencia ejecutada sobre una tabla: quién, cuándo, dónde, el SQL y su tipo (I, U, D).
    /// </summary>
    public class TrackQuery
    {
        public string ModificadoPor { get; private set; }
        public DateTime Fecha { get; private set; }
        public string Tabla { get; private set; }
        public string Sql { get; private set; }
        public string Tipo { get; private set; }

        public TrackQuery(string modificadoPor, DateTime fecha, string tabla, string sql, string tipo)
        {
            ModificadoPor = modificadoPor;
            Fecha = fecha;
            Tabla = tabla;
            Sql = sql;
            Tipo = tipo;
        }
    }

    public static class TrackDBDAL
    {
        /// <summary>
        /// El texto del comando con cada parámetro sustituido por su valor, tal como se ejecutó.
        /// </summary>
        public static string getGeneratedSql(SqlCommand command)
        {
            string sql = command.CommandText;
            for (int i = command.Parameters.Count - 1; i >= 0; i--)
            {
                SqlParameter p = command.Parameters[i];
                string valor = p.Value == null || p.Value == DBNull.Value ? "NULL" : "'" + p.Value.ToString().Replace("'", "''") + "'";
                sql = sql.Replace(p.ParameterName, valor);
            }
            return sql;
        }
    }

    public static class TrackQueryDAL
    {
        /// <summary>
        /// Guarda la sentencia en el histórico de cambios (LogHistoricoCambios).
        /// </summary>
        public static void SaveTrackQuery(TrackQuery track)
        {
            HistoricoDL historico = new HistoricoDL();
            historico.Tipo = track.Tipo;
            historico.Tabla = track.Tabla;
            historico.ValorOriginal = "";
            historico.ValorNuevo = track.Sql;
            historico.Fecha = track.Fecha;
            historico.Usuario = track.ModificadoPor;
            new HistoricoDAL().Insert(historico);
        }
    }
}
