using System;
using System.Linq;
using NorveVia;
using GalleRel;
using System.Data;

namespace LanvoTor
{
    /// <summary>
    /// Business layer for published versions; one VersionesDAL per instance.
    /// </summary>
    public class VersionesBL
    {
        private VersionesDAL objVersionesDAL;

        //Metodo constructor
        public VersionesBL()
        {
            objVersionesDAL = new VersionesDAL();
        }

        /// <summary>
        /// Set the login before Insert, UpdateVersion or DeleteVersion so the DAL holds the right
        /// user.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objVersionesDAL.usuarioLogin = usuarioLogin;
        }
        //Metodo select de la BD
        public DataTable Select(VersionDL objVersionesDL)
        {
            return objVersionesDAL.Select(objVersionesDL);
        }

        //Metodo select de la BD
        public DataTable SelectAll()
        {
            return objVersionesDAL.SelectAll();
        }

        //Metodo para obtener las versiones pero ordenadas por fechapublicacion
        public DataTable ObtenerVersionesVersion()
        {
            return objVersionesDAL.ObtenerVersiones();
        }

        //Metodoo para obtener las versiones entre dos fechas pero ordenado por la fechapublicacion
        public DataTable ObtenerVersionesFecha(DateTime fechaDesde, DateTime fechaHasta)
        {
            return objVersionesDAL.ObtenerVersionesFecha(fechaDesde, fechaHasta);
        }

        //Metodo Insert de la BD
        public int Insert(VersionDL objVersionesDL)
        {
            return objVersionesDAL.InsertVersion(objVersionesDL);
        }

        //Metodo Update de la BD
        public int UpdateVersion(VersionDL objVersionesDL)
        {
            return objVersionesDAL.UpdateVersion(objVersionesDL);
        }

        //Metodo Delete de la BD
        public int DeleteVersion(VersionDL objVersionesDL)
        {
            return objVersionesDAL.DeleteVersion(objVersionesDL);
        }

        //Metodo obtener maximo de la BD
        public int maxVersion()
        {
            return objVersionesDAL.MaxVersion();
        }

        //Metodo obtener maximo de la BD
        public int maxActualizacion()
        {
            return objVersionesDAL.maxActualizacion();
        }

        //Metodo insertar imagen de la BD
        public int insertImagen(Actualizacion_DL objActualizacion, string logueado)
        {
            return objVersionesDAL.insertImagen(objActualizacion, logueado);
        }

    }
}
