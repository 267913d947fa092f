/*
 * Forwards history queries, inserts, updates and date-range deletes to one HistoricoDAL created in
 * the constructor and returns its results unchanged. The date bounds and table name go through as
 * given. Nothing here checks that fechaDesde comes before fechaHasta.
 */
using System;
using System.Data;
using GalleRel;
using NorveVia;
using System.Data.SqlClient;

namespace LanvoTor
{
    public class HistoricoBL
    {
        private HistoricoDAL objHistoricoDAL;

        public HistoricoBL()
        {
            objHistoricoDAL = new HistoricoDAL();
        }

        public void setUsuarioLogin(String usuarioLogin)
        {
            this.objHistoricoDAL.usuarioLogin = usuarioLogin;
        }

        public DataTable ObtenerHistorico(DateTime fechaDesde, DateTime fechaHasta)
        {
            return this.objHistoricoDAL.ObtenerHistorico(fechaDesde, fechaHasta);
        }

        public DataTable ObtenerNombresTablas()
        {
            return this.objHistoricoDAL.ObtenerNombresTablas();
        }

        public DataTable ObtenerHistoricoFecha(String tabla, DateTime fechaDesde, DateTime fechaHasta)
        {
            return this.objHistoricoDAL.ObtenerHistoricoFecha(tabla, fechaDesde, fechaHasta);
        }

        /// <summary>
        /// Takes only a date range, not a HistoricoDL, and returns the DAL's int unchecked.
        /// </summary>
        public int Delete(DateTime fechaDesde, DateTime fechaHasta)
        {
            return this.objHistoricoDAL.Delete(fechaDesde, fechaHasta);
        }

        public int Insert(HistoricoDL objHistoricoDL)
        {
            return this.objHistoricoDAL.Insert(objHistoricoDL);
        }

        public int Update(HistoricoDL objHistoricoDL)
        {
            return this.objHistoricoDAL.Update(objHistoricoDL);
        }
    }
}
