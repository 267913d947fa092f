/*
 * Forwards project operations to one ProyectosDAL created in the constructor; every result,
 * including the integers returned by delete and copy, comes straight from the DAL.
 */
using System;
using GalleRel;
using NorveVia;
using ObsaVio;
using System.Data;

namespace LanvoTor
{
    public class ProyectosBL
    {

        #region FIELDS

        GalleRel.ProyectosDAL proyectoDAL;

        #endregion

        #region CONSTRUCTORS

        public ProyectosBL()
        {
            proyectoDAL = new ProyectosDAL();
        }

        #endregion

        #region METHODS

        public void setUsuarioLogin(string usuarioLogin)
        {
            proyectoDAL.usuarioLogin = usuarioLogin;
        }

        public DataTable CargaProyectos()
        {
            return proyectoDAL.CargaProyectos();
        }
        /// <summary>
        /// Both dates are passed through as given; this method does not check that fechaDesde
        /// precedes fechaHasta.
        /// </summary>
        public DataTable FiltroFechaProyectos(DateTime fechaDesde, DateTime fechaHasta)
        {
            return proyectoDAL.FiltroFechaProyectos(fechaDesde, fechaHasta);
        }

        public int EliminarProyecto(int id)
        {
            return proyectoDAL.EliminarProyecto(id);
        }

        public int NumeroMaximoProyectos()
        {
            return proyectoDAL.NumeroMaximoProyectos();
        }

        /// <summary>
        /// The whole ProyectosDL object is handed to the DAL untouched.
        /// </summary>
        public int CopiarProyecto(ProyectosDL proyectosDL)
        {
            return proyectoDAL.CopiarProyecto(proyectosDL);
        }


        #endregion METHODS
    }
}
