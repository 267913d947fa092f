using NorveVia;
using GalleRel;
using System.Data;

namespace LanvoTor
{
    /// <summary>
    /// Business layer for statistics; one EstadisticasDAL per instance.
    /// </summary>
    public class EstadisticasBL
    {
        private EstadisticasDAL objEstadisticasDAL;

        //Metodo constructor
        public EstadisticasBL()
        {
            objEstadisticasDAL = new EstadisticasDAL();
        }

        /// <summary>
        /// The DAL keeps this login for the writes that follow.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objEstadisticasDAL.usuarioLogin = usuarioLogin;
        }
        //Metodo select de la BD
        public DataTable SelectAll()
        {
            return objEstadisticasDAL.SelectAll();
        }

        //Metodo Insert de la BD
        public int Insert(EstadisticaDL objEstadisticaDL)
        {
            return objEstadisticasDAL.Insert(objEstadisticaDL);
        }

        //Metodo Update de la BD
        public void Update(DataTable dtEstadisticas)
        {
            objEstadisticasDAL.Update(dtEstadisticas);
        }

         //Metodo Update de la BD
        public int Update(EstadisticaDL objEstadisticaDL)
        {
            return objEstadisticasDAL.Update(objEstadisticaDL);
        }

        //Metodo Delete de la BD
        public int Delete(EstadisticaDL objEstadisticaDL)
        {
            return objEstadisticasDAL.Delete(objEstadisticaDL);
        }
    }
}
