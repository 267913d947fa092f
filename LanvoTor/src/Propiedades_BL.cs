/*
 * Forwards property operations to a single Propiedades_DAL created in the constructor, adding no
 * logic of its own. Two object types are handled. Propiedad_DL goes through insert, delete and
 * update, while Propiedad goes through InsertPropiedad, DeletePropiedad and UpdatePropiedad; each
 * method is routed to its own DAL method. The login name set with setUsuarioLogin stays on that
 * DAL for the life of this object.
 */
using System.Collections.Generic;
using GalleRel;
using NorveVia;
using ObsaVio;
using System.Data;

namespace LanvoTor
{
    public class Propiedades_BL
    {

        GalleRel.Propiedades_DAL objPropiedadesDAL;

        #region CONSTRUCTORS

        public Propiedades_BL()
        {
            objPropiedadesDAL = new Propiedades_DAL();
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Stores the name on this instance's DAL; other Propiedades_BL objects hold their own DAL
        /// and do not see it.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objPropiedadesDAL.usuarioLogin = usuarioLogin;
        }

        public int SelectIDMaximo()
        {
            return objPropiedadesDAL.SelectIDMaximo();
        }

        public DataTable SelectAllPropiedadesGenerales()
        {
            return objPropiedadesDAL.SelectAllPropiedadesGenerales();
        }

        public DataTable SelectPropiedadesDePropiedadesGeneral(int idPropiedadGeneral)
        {
            return objPropiedadesDAL.SelectPropiedadesDePropiedadesGeneral(idPropiedadGeneral);
        }

        public int insert(Propiedad_DL objPropiedadDL)
        {
            return objPropiedadesDAL.insert(objPropiedadDL);
        }

        public int delete(Propiedad_DL objPropiedadDL)
        {
            return objPropiedadesDAL.delete(objPropiedadDL);
        }

        public int update(Propiedad_DL objPropiedadDL)
        {
            return objPropiedadesDAL.update(objPropiedadDL);
        }

        public int TienePropiedades(int idPropiedadGeneral)
        {
            return objPropiedadesDAL.TienePropiedades(idPropiedadGeneral);



        }



        /// <summary>
        /// The list of material ids and the general-property enum value go to the DAL unchanged; no
        /// null or empty-list check is made here.
        /// </summary>
        public List<Propiedad> ObtenerPropiedad(List<int> plstIdsMateriales, ObsaVio.Enums.PropiedadGeneralEnum pPropiedadGeneral)
        {
            return objPropiedadesDAL.ObtenerPropiedad(plstIdsMateriales, pPropiedadGeneral);
        }

        public List<NecesidadPropiedades> ObtenerNecesidadPropiedades()
        {
            return objPropiedadesDAL.ObtenerNecesidadPropiedades();
        }


        public int DeletePropiedad(Propiedad objPropiedadDL)
        {
            return objPropiedadesDAL.DeletePropiedad(objPropiedadDL);
        }

        public int InsertPropiedad(Propiedad objPropiedadDL)
        {
            return objPropiedadesDAL.InsertPropiedad(objPropiedadDL);
        }

        public int UpdatePropiedad(Propiedad objPropiedadDL)
        {
            return objPropiedadesDAL.UpdatePropiedad(objPropiedadDL);
        }

        /// <summary>
        /// Distinct from SelectIDMaximo, which forwards to a different DAL method.
        /// </summary>
        public int SelectIDMaximoPropiedadesGenerales()
        {
            return objPropiedadesDAL.SelectIDMaximoPropiedadesGenerales();
        }



        #endregion METHODS
    }
}
