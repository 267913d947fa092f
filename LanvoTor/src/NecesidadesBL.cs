/*
 * Exposes the needs data operations to the rest of the program by forwarding every public call,
 * with its arguments unchanged, to one NecesidadesDAL instance created in the constructor and kept
 * for the object's lifetime. No method here adds checks, conversions or caching, so results,
 * exceptions and empty results come straight from the DAL. The login name set through
 * setUsuarioLogin is stored on that same DAL instance. It therefore stays in place for every later
 * call on this object, but it does not reach other NecesidadesBL objects, each of which builds its
 * own DAL.
 */
using System.Collections.Generic;
using GalleRel;
using NorveVia;
using ObsaVio;
using System.Data;
using System.ComponentModel;

namespace LanvoTor
{

    public class NecesidadesBL
    {

        #region FIELDS

        /// <summary>
        /// The single data-access object behind every method; it is never replaced after
        /// construction, so state set on it, such as the login name, persists across calls.
        /// </summary>
        GalleRel.NecesidadesDAL objNecesidadesDAL;

        #endregion

        #region CONSTRUCTORS

        public NecesidadesBL()
        {
            // Created once here rather than per call, so a login name assigned later is seen by
            // every following call on this instance.
            objNecesidadesDAL = new NecesidadesDAL();
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Writes the name straight onto the DAL field. Call it on this instance before the
        /// operations whose DAL code reads it; nothing here stores or validates the value.
        /// </summary>
        public void setUsuarioLogin(string usuarioLogin)
        {
            objNecesidadesDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// The caller's SQL text is passed through unchanged; this layer does not inspect or build
        /// it.
        /// </summary>
        public DataTable Select(string sql)
        {
            return objNecesidadesDAL.Select(sql);
        }

        public DataTable SelectAll()
        {
            return objNecesidadesDAL.SelectAll();
        }

        public DataTable SelectAllNecesidades(int i)
        {
            return objNecesidadesDAL.SelectAllNecesidades(i);
        }

        /// <summary>
        /// Returns the DAL's integer as is; this layer does not turn it into a yes/no answer, so
        /// callers interpret the value themselves.
        /// </summary>
        public int TieneNecesidades(int id)
        {
            return objNecesidadesDAL.TieneNecesidades(id);
        }

        public int SelectIDMaximo()
        {
            return objNecesidadesDAL.SelectIDMaximo();

        }

        public int delete(NecesidadDL obj)
        {
            return objNecesidadesDAL.delete(obj);
        }

        public int insert(NecesidadDL obj)
        {
            return objNecesidadesDAL.insert(obj);
        }

        /// <summary>
        /// Routes to the DAL's Update method; updateNecesidad below forwards to a different DAL
        /// method, so the two are not interchangeable.
        /// </summary>
        public int update(NecesidadDL obj)
        {
            return objNecesidadesDAL.Update(obj);
        }

        public int updateNecesidad(NecesidadDL obj)
        {
            return objNecesidadesDAL.updateNecesidad(obj);
        }

        public int selectIDMaximoNecesidades()
        {
            return objNecesidadesDAL.SelectIDMaximoNecesidades();
        }

        public int deleteNecesidad(NecesidadDL obj)
        {
            return objNecesidadesDAL.deleteNecesidad(obj);
        }

        /// <summary>
        /// Forwards to the DAL's insertNecesidad, a different method from the one insert uses.
        /// </summary>
        public int insertNecesidades(NecesidadDL obj)
        {
            return objNecesidadesDAL.insertNecesidad(obj);
        }

        public int TieneNecesidadesMaterial(int idMaterial)
        {
            return objNecesidadesDAL.TieneNecesidadesMaterial(idMaterial);
        }

        public DataTable CargarNecesidades()
        {
            return objNecesidadesDAL.CargarNecesidades();
        }

        public DataTable SelectAnalisis()
        {
            return objNecesidadesDAL.SelectAnalisis();
        }

        public DataTable SelectNombresNecesidades()
        {
            return objNecesidadesDAL.SelectNombresNecesidades();
        }

        /// <summary>
        /// Returns the DAL's string unchanged, unlike most lookups here, which return a DataTable
        /// or a list.
        /// </summary>
        public string CargarDatosNecesidad(int id_necesidad)
        {
            return objNecesidadesDAL.CargarDatosNecesidad(id_necesidad);
        }


        /// <summary>
        /// Incompatibility entries are added and removed as NecesidadIncompatibleDL objects, the
        /// same type that GetNecesidadesIncompatibles and DataReaderNecesidadesIncompatiblesToList
        /// return for a need id.
        /// </summary>
        public int EliminarNecesidadIncompatible(NecesidadIncompatibleDL necesidadIncompatible)
        {
            return objNecesidadesDAL.EliminarNecesidadIncompatible(necesidadIncompatible);
        }

        public int AñadirNecesidadIncompatible(NecesidadIncompatibleDL necesidadIncompatible)
        {
            return objNecesidadesDAL.AñadirNecesidadIncompatible(necesidadIncompatible);
        }

        public DataTable CargarNecesidadesMateriales(int id_necesidad)
        {
            return objNecesidadesDAL.CargarNecesidadesMateriales(id_necesidad);
        }

        public DataTable SelectNecesidadesView(int id_necesidad)
        {
            return objNecesidadesDAL.SelectNecesidadesView(id_necesidad);
        }

        public DataTable NecesidadesDeMaterial(int idMaterial)
        {
            return objNecesidadesDAL.NecesidadesDeMaterial(idMaterial);
        }


        /// <summary>
        /// Material links for a need go through NecesidadMaterialDL objects; the remove, add and
        /// update methods forward the object untouched and return the DAL's integer.
        /// </summary>
        public int EliminarNecesidadMaterial(NecesidadMaterialDL necesidadMaterial)
        {
            return objNecesidadesDAL.EliminarNecesidadMaterial(necesidadMaterial);
        }

        public int AñadirNecesidadMaterial(NecesidadMaterialDL necesidadMaterial)
        {
            return objNecesidadesDAL.AñadirNecesidadMaterial(necesidadMaterial);
        }

        public int ActualizarNecesidadMaterial(NecesidadMaterialDL necesidadMaterial)
        {
            return objNecesidadesDAL.ActualizarNecesidadMaterial(necesidadMaterial);
        }

        public DataTable CargarTodasNecesidadesMateriales()
        {
            return objNecesidadesDAL.CargarTodasNecesidadesMateriales();
        }

        public DataTable ObtenerDatosNecesidad(int id_necesidad)
        {
            return objNecesidadesDAL.ObtenerDatosNecesidad(id_necesidad);
        }

        /// <summary>
        /// tipo defaults to an empty string and reaches the DAL unchanged, so omitting it and
        /// passing "" behave the same.
        /// </summary>
        public List<NecesidadDL> ObtenerNecesidadesGruposOrdenado(string tipo = "")
        {
            return objNecesidadesDAL.ObtenerNecesidadesGruposOrdenado(tipo);
        }


        public DataTable CargarNecesidadesMaterialesMaterial(int id_material)
        {
            return objNecesidadesDAL.CargarNecesidadesMaterialesMaterial(id_material);
        }

        public List<NecesidadIncompatibleDL> GetNecesidadesIncompatibles(int id_necesidad)
        {
            return objNecesidadesDAL.GetNecesidadesIncompatibles(id_necesidad);
        }

        public List<MaterialDL> ObtenerMaterialNecesidadFamilia(int id_familia)
        {
            return objNecesidadesDAL.ObtenerMaterialNecesidadFamilia(id_familia);
        }

        public List<NecesidadDL> ObtenerListaDeGrupoNecesidades()
        {
            return objNecesidadesDAL.ObtenerListaDeGrupoNecesidades();
        }

        public List<NecesidadDL> ListaNecesidadesDeGrupoNecesidad(int idGrupoNecesidad)
        {
            return objNecesidadesDAL.ListaNecesidadesDeGrupoNecesidad(idGrupoNecesidad);
        }

        /// <summary>
        /// A BindingList raises list-change notifications, so a grid bound to it updates when items
        /// are added or removed through the list.
        /// </summary>
        public BindingList<NecesidadMaterialDL> ListaGridNecesidadesMateriales(int idNecesidad)
        {
            return objNecesidadesDAL.ListaGridNecesidadesMateriales(idNecesidad);
        }

        public BindingList<NecesidadIncompatibleDL> DataReaderNecesidadesIncompatiblesToList(int idNecesidad)
        {
            return objNecesidadesDAL.DataReaderNecesidadesIncompatiblesToList(idNecesidad);
        }

        /// <summary>
        /// Two overloads share this name: the parameterless one returns a BindingList of
        /// NecesidadVentanaDL, and the string one returns plain integer ids; the compiler picks one
        /// by the argument.
        /// </summary>
        public BindingList<NecesidadVentanaDL> ListaNecesidades()
        {
            return objNecesidadesDAL.ListaNecesidades();
        }

        public System.Collections.Generic.List<int> ListaNecesidades(string strOuery)
        {
            return objNecesidadesDAL.ListaNecesidades(strOuery);
        }

        public int TieneMaterial(int id_necesidad)
        {
            return objNecesidadesDAL.TieneMaterial(id_necesidad);
        }

        public int TieneIncompatibles(int id_necesidad)
        {
            return objNecesidadesDAL.TieneIncompatibles(id_necesidad);
        }

        public string ObtenerNombreNecesidad(int id_necesidad)
        {
            return objNecesidadesDAL.ObtenerNombreNecesidad(id_necesidad);
        }

        public string ObtenerNombreGrupoNecesidades(int id_grupoNecesidad)
        {
            return objNecesidadesDAL.ObtenerNombreGrupoNecesidades(id_grupoNecesidad);
        }

        /// <summary>
        /// These association checks return the DAL's integer unchanged; no threshold or conversion
        /// is applied here.
        /// </summary>
        public int NecesidadAsociada_A_ReglasCondiciones(int pIDNecesidad)
        {
            return objNecesidadesDAL.NecesidadAsociada_A_ReglasCondiciones(pIDNecesidad);
        }

        public int GrupoNecesidadAsociada_A_ReglasCondiciones(int pIDGrupoNecesidad)
        {
            return objNecesidadesDAL.GrupoNecesidadAsociada_A_ReglasCondiciones(pIDGrupoNecesidad);
        }

        public int NecesidadAsociada_A_PosicionTrafoCBT(int idNecesidad)
        {
            return objNecesidadesDAL.NecesidadAsociada_A_PosicionTrafoCBT(idNecesidad);
        }

        public int NecesidadAsociada_A_MaterialesNoSustituibles(int idNecesidad)
        {
            return objNecesidadesDAL.NecesidadAsociada_A_MaterialesNoSustituibles(idNecesidad);
        }

        /// <summary>
        /// Both return lists of integers straight from the DAL, with no filtering or sorting here.
        /// </summary>
        public List<int> NecesidadesTrafos()
        {
            return objNecesidadesDAL.NecesidadesTrafos();
        }

        public List<int> NecesidadesCuadrosBT()
        {
            return objNecesidadesDAL.NecesidadesCuadrosBT();
        }

        #endregion METHODS

    }

}
