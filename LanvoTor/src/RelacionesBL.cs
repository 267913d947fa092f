/*
 * Forwards relation operations to one RelacionesDAL created in the constructor. Relations are
 * handled both as RelacionDL objects and by raw ids. Insert, Delete and the Select methods that
 * take a RelacionDL pass the object on, while InsertER, DeleteEREntidad, DeleteReglasCondiciones
 * and UpdateReglasActivo take separate relation and entity ids. Several public names map to
 * differently named DAL methods, so a search by name must cover both layers. The login name set
 * through setUsuarioLogin stays on the shared DAL for this object's lifetime.
 */
using System.Data;
using System.Collections.Generic;
using GalleRel;
using NorveVia;
using ObsaVio;

namespace LanvoTor
{
    public class RelacionesBL
    {

        #region FIELDS

        /// <summary>
        /// The only data-access object used; it is assigned once in the constructor and never
        /// replaced.
        /// </summary>
        RelacionesDAL objRelacionesDAL;


        #endregion

        #region CONSTRUCTORS

        public RelacionesBL()
        {
            objRelacionesDAL = new RelacionesDAL();
        }

        #endregion


        #region METHODS

        /// <summary>
        /// Writes the name to this instance's DAL only; a new RelacionesBL starts with its own DAL.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objRelacionesDAL.usuarioLogin = usuarioLogin;
        }

        public int SelectIDMaximo()
        {
            return objRelacionesDAL.SelectIDMaximo();

        }

        /// <summary>
        /// Select, SelectNecesidad, SelectMaterial and SelectTexto each take a RelacionDL and
        /// return whatever RelacionDL the DAL hands back; this layer does not copy it.
        /// </summary>
        public RelacionDL Select(RelacionDL objRelacionesDL)
        {
            return objRelacionesDAL.Select(objRelacionesDL);
        }

        public RelacionDL SelectRelacion(int id_relacion)
        {
            return objRelacionesDAL.SelectRelacion(id_relacion);
        }

        public RelacionDL SelectNecesidad(RelacionDL objRelacionesDL)     
        {
            return objRelacionesDAL.SelectNecesidad(objRelacionesDL);
        }

   

        public DataTable SelectAll()
        {
            return objRelacionesDAL.SelectAll();
        }

        /// <summary>
        /// Both ids go to the DAL unchanged, and a list of integers comes back.
        /// </summary>
        public List<int> SelectOrdenEntidadesEnReglas(int id_entidad, int ID_Tipo_Relacion)
        {
            return objRelacionesDAL.SelectOrdenEntidadesEnReglas(id_entidad, ID_Tipo_Relacion);
        }

        /// <summary>
        /// Three overloads exist: by entity, by entity and relation type, and with no filter; each
        /// calls the DAL overload of the same shape.
        /// </summary>
        public DataTable SelectRelacionesEntidad(int id_entidad)
        {
            return objRelacionesDAL.SelectRelacionesEntidad(id_entidad);
        }

        /// <summary>
        /// The public name differs from the DAL call, which is
        /// SelectRelacionesExcelCaracteristicas.
        /// </summary>
        public DataTable SelectRelacionesCaracteristicas(int id_tipo_relacion)
        {
            return objRelacionesDAL.SelectRelacionesExcelCaracteristicas(id_tipo_relacion);
        }

        public DataTable SelectRelacionesEntidad(int id_entidad, int id_tipo_relacion)
        {
            return objRelacionesDAL.SelectRelacionesEntidad(id_entidad, id_tipo_relacion);
        }

        public DataTable SelectRelacionesEntidad()
        {
            return objRelacionesDAL.SelectRelacionesEntidad();
        }

        public int Insert(RelacionDL objRelacionesDL)
        {
            return objRelacionesDAL.Insert(objRelacionesDL);
        }

        /// <summary>
        /// Takes the relation id, entity id and user name as separate values rather than as a
        /// RelacionDL.
        /// </summary>
        public int InsertER(int Relacion, int Entidad, string Usuario)
        {
            return objRelacionesDAL.InsertER(Relacion, Entidad, Usuario);
        }

        public DataTable FiltrarRelaciones(string TipoR, string EntidadR)
        {
            return objRelacionesDAL.FiltrarRelaciones(TipoR, EntidadR);
        }

        public int TieneReglas(int idRelacion)
        {
            return objRelacionesDAL.TieneReglas(idRelacion);
        }

        public int Delete(RelacionDL objRelacionesDL)
        {
            return objRelacionesDAL.Delete(objRelacionesDL);
        }

        public int DeleteER(RelacionDL objRelacionesDL)
        {
            return objRelacionesDAL.DeleteER(objRelacionesDL);
        }

        public int DeleteEREntidad(int Relacion, int Entidad)
        {
            return objRelacionesDAL.DeleteEREntidad(Relacion, Entidad);
        }

        /// <summary>
        /// Both the relation id and the entity id reach the DAL unchanged; nothing here checks that
        /// they belong together.
        /// </summary>
        public int DeleteReglasCondiciones(int Relacion, int Entidad)
        {
            return objRelacionesDAL.DeleteReglasCondiciones(Relacion, Entidad);
        }

        public int UpdateReglasActivo(int Relacion, int Entidad, string Usuario)
        {
            return objRelacionesDAL.UpdateReglasActivo(Relacion, Entidad, Usuario);
        }

        public int UpdateRelaciones(int Relacion, string Usuario)
        {
            return objRelacionesDAL.UpdateRelaciones(Relacion, Usuario);
        }

        public int UpdateNombreRelacion(int Relacion, string NombreRelacion)
        {
            return objRelacionesDAL.UpdateNombreRelacion(Relacion, NombreRelacion);
        }

        /// <summary>
        /// Returns the DAL's DataTable as is, so callers work with rows rather than a boolean.
        /// </summary>
        public System.Data.DataTable CompruebaExisteRelaciones(int EntidadObjetivo, int TipoRelacion, int IDRelacion)
        {
            return objRelacionesDAL.CompruebaExisteRelaciones(EntidadObjetivo, TipoRelacion, IDRelacion);
        }

        public System.Data.DataTable CompruebaExisteER(int idRelacion) 
        {
            return objRelacionesDAL.CompruebaExisteER(idRelacion);
        }

        public DataTable SelectTiposRelacionEntidades()
        {
            return objRelacionesDAL.SelectTiposRelacionEntidades();
        }

        public DataTable SelectTiposRelacion()
        {
            return objRelacionesDAL.SelectTiposRelacion();
        }

        public DataTable SelectRelacionesNecesidad()
        {
            return objRelacionesDAL.SelectRelacionesNecesidad();
        }

        public DataTable SelectRelacionesMaterial()
        {
            return objRelacionesDAL.SelectRelacionesMaterial();
        }

        public DataTable SelectRelacionesCaracteristica()
        {
            return objRelacionesDAL.SelectRelacionesCaracteristica();
        }

        public DataTable SelectRelacionesPrecio()
        {
            return objRelacionesDAL.SelectRelacionesPrecio();
        }

        public DataTable SelectRelacionesTexto()
        {
            return objRelacionesDAL.SelectRelacionesTexto();
        }

        public RelacionDL SelectMaterial(RelacionDL objRelacionesDL)
        {
            return objRelacionesDAL.SelectMaterial(objRelacionesDL);
        }
        
        public RelacionDL SelectTexto(RelacionDL objRelacionesDL)
        {
            return objRelacionesDAL.SelectTexto(objRelacionesDL);
        }

        public DataTable SelectRelacionesPlanos()
        {
            return objRelacionesDAL.SelectRelacionesPlanos();
        }

        public DataTable SelectRelacionesEsquemas()
        {
            return objRelacionesDAL.SelectRelacionesEsquemas();
        }

        /// <summary>
        /// Unlike the other checks here, which return an int or a DataTable, this one returns the
        /// DAL's bool.
        /// </summary>
        public bool ContarRelaciones(int idEntidadObjetivo, int tipoRelacion)
        {
            return objRelacionesDAL.ContarRelaciones(idEntidadObjetivo, tipoRelacion);
        }

        public string ObtenerTipoRelacion(int id_relacion)
        {
            return objRelacionesDAL.ObtenerTipoRelacion(id_relacion);
        }

        public string ObtenerObjetivo(int id_relacion)
        {
            return objRelacionesDAL.ObtenerObjetivo(id_relacion);
        }

        /// <summary>
        /// The relaciones argument is a single string passed to the DAL as given.
        /// </summary>
        public List<string> ObtenerReglas(string relaciones)
        {
            return objRelacionesDAL.ObtenerReglas(relaciones);
        }

        /// <summary>
        /// Forwards to the DAL's CopiarMaterial with both arguments and returns its integer.
        /// </summary>
        public int CopiarRelacion(int id_relacion, string nombreRelacionNuevo)
        {
            return objRelacionesDAL.CopiarMaterial(id_relacion, nombreRelacionNuevo);
        }

        #endregion METHODS

    }

}
