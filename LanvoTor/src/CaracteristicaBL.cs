/*
 * Passes every characteristic query and change straight to a single CaracteristicasDAL created in
 * the constructor, adding no logic and returning the DAL's results unchanged. The calls cover the
 * characteristics themselves, their links to materials through MaterialCaracteristicaDL, analysis
 * lookups, and checks for associated materials or rule conditions. setUsuarioLogin stores the
 * login on that one DAL instance, so it is shared by all later calls through the same object.
 */
using System.Collections.Generic;
using GalleRel;
using NorveVia;
using System.Data;
using System.ComponentModel;

namespace LanvoTor
{
    public class CaracteristicaBL
    {
        /// <summary>
        /// Assigned once in the constructor; the null initializer is never observed by the methods
        /// below.
        /// </summary>
        private CaracteristicasDAL caracteristicasDAL = null;
        public CaracteristicaBL()
        {
            caracteristicasDAL = new CaracteristicasDAL();
        }

        /// <summary>
        /// Writes straight onto the DAL field with no validation.
        /// </summary>
        public void setUsuarioLogin( string usuarioLogin)
        {
            caracteristicasDAL.usuarioLogin = usuarioLogin;
        }

        public DataTable SelectAll()
        {
            return caracteristicasDAL.SelectAll();
        }

        public int ObtenerIDMaximo()
        {
            return caracteristicasDAL.ObtenerIDMaximo();
        }

        /// <summary>
        /// Returns the DAL's int unchanged; no meaning is given to the value in this class.
        /// </summary>
        public int TieneElementos(int IdCaracteristica)
        {
            return caracteristicasDAL.TieneElementos(IdCaracteristica);
        }

        public int EliminarCaracteristica(CaracteristicaDL objCaracteristica) 
        {
            return caracteristicasDAL.EliminarCaracteristica(objCaracteristica);
        }

        public int InsertCaracteristica(CaracteristicaDL objCaracteristica)
        {
            return caracteristicasDAL.InsertCaracteristica(objCaracteristica);
        }

        public int UpdateAllCaracteristica(CaracteristicaDL objCaracteristica)
        {
            return caracteristicasDAL.UpdateAllCaracteristica(objCaracteristica);
        }

        /// <summary>
        /// Keyed by characteristic id, unlike CargarCaracteristicasMaterialesMaterial, which takes
        /// a material id.
        /// </summary>
        public DataTable CargarCaracteristicasMateriales(int id_caracteristica)
        {
            return caracteristicasDAL.CargarCaracteristicasMateriales(id_caracteristica);
        }

        public int EliminarCaracteristicaMaterial(MaterialCaracteristicaDL caracteristicaAEliminar)
        {
            return caracteristicasDAL.EliminarCaracteristicaMaterial(caracteristicaAEliminar);
        }

        public int AñadirCaracteristicaMaterial(MaterialCaracteristicaDL caracteristicaAAñadir)
        {
            return caracteristicasDAL.AñadirCaracteristicaMaterial(caracteristicaAAñadir);
        }

        public DataTable CargarCaracteristicas()
        {
            return caracteristicasDAL.CargarCaracteristicas();
        }

        public DataTable SelectAnalisis()
        {
            return caracteristicasDAL.SelectAnalisis();
        }

        public DataTable CargarCaracteristicasMaterialesMaterial(int id_material)
        {
            return caracteristicasDAL.CargarCaracteristicasMaterialesMaterial(id_material);
        }

        public BindingList<CaracteristicaDL> ListaCaracteristicas()
        {
            return caracteristicasDAL.ListaCaracteristicas();
        }

        public DataTable DTListaCaracteristicas()
        {
            return caracteristicasDAL.DTListaCaracteristicas();
        }

        public BindingList<MaterialCaracteristicaDL> ListaGridNecesidadesCaracteristicas(int idCaracteristica)
        {
            return caracteristicasDAL.ListaGridNecesidadesCaracteristicas(idCaracteristica);
        }

        /// <summary>
        /// Like TieneElementos, the int result is passed back without interpretation.
        /// </summary>
        public int TieneMaterial(int id_caracteristica)
        {
            return caracteristicasDAL.TieneMaterial(id_caracteristica);
        }

        /// <summary>
        /// Overload chosen by a bool flag; errores is passed by ref, so any text the DAL assigns to
        /// it ends up in the caller's variable.
        /// </summary>
        public List<MaterialCaracteristicaDL> CargarCaracteristicasDeMateriales(List<MaterialDL> pLstmateriales, bool pCubierta, ref string errores)
        {
            return caracteristicasDAL.CargarCaracteristicasDeMateriales(pLstmateriales, pCubierta, ref errores);
        }

        /// <summary>
        /// Same as the bool overload but takes a where clause string, forwarded as is; errores
        /// again reaches the caller by ref.
        /// </summary>
        public List<MaterialCaracteristicaDL> CargarCaracteristicasDeMateriales(List<MaterialDL> pLstmateriales, string pstrWhere, ref string errores)
        {
            return caracteristicasDAL.CargarCaracteristicasDeMateriales(pLstmateriales, pstrWhere, ref errores);
        }

        public List<MaterialCaracteristicaDL> CargarCaracteristicasDeMaterial(MaterialDL pMaterial)
        {
            return caracteristicasDAL.CargarCaracteristicasDeMaterial(pMaterial);
        }

        public string ObtenerNombreCaracteristica(int id_caracteristica)
        {
            return caracteristicasDAL.ObtenerNombreCaracteristica(id_caracteristica);
        }

        public DataTable ObtenerCaracteristicasDeMaterial(int idMaterial)
        {
            return caracteristicasDAL.ObtenerCaracteristicasDeMaterial(idMaterial);
        }

        /// <summary>
        /// Returns the DAL's count or flag as an int with no further checks here.
        /// </summary>
        public int CaracteristicaAsociada_A_ReglasCondiciones(int pIDCaracteristica)
        {
            return caracteristicasDAL.CaracteristicaAsociada_A_ReglasCondiciones(pIDCaracteristica);
        }
    }


}
