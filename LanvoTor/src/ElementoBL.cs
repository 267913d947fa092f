/*
 * Passes element operations to one ElementoDAL owned by this object: grid and view queries, id and
 * name lookups, lists, insert, update and delete calls, and checks of links to rules and
 * properties. Nothing is filtered, converted or validated here. Each argument reaches the DAL as
 * given, and each result or exception comes back unchanged. setUsuarioLogin is the only method
 * that writes to the DAL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GalleRel;
using NorveVia;
using System.ComponentModel;

namespace LanvoTor
{
    public class ElementoBL
    {
        private ElementoDAL elementosDAL;

        public ElementoBL()
        {
            elementosDAL = new ElementoDAL();
        }

        /// <summary>
        /// Stores the login on the owned ElementoDAL exactly as given, including null.
        /// </summary>
        public void setUsuarioLogin(String usuarioLogin)
        {
            elementosDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// Both ids are forwarded in the same order, characteristic first and material second;
        /// because both are int, swapping them at a call site still compiles.
        /// </summary>
        public DataTable SelectResultadosView(int idCaracteristicas, int idMateriales)
        {
            return elementosDAL.SelectResultadosView(idCaracteristicas, idMateriales);
        }

        public DataTable FiltrarGridElementos(int idCaracteristicas, int idMateriales)
        {
            return elementosDAL.FiltrarGridElementos(idCaracteristicas, idMateriales);
        }

        /// <summary>
        /// The value is only read, not reserved, so nothing in this layer stops a later insert from
        /// changing it.
        /// </summary>
        public int ObtenerIDMaximo()
        {
            return elementosDAL.ObtenerIDMaximo();
        }

        /// <summary>
        /// Delete, insert and update each return the DAL's int without checking it, so the caller
        /// decides what zero or other results mean.
        /// </summary>
        public int DeleteElemento(ElementoDL elementoDL)
        {
            return elementosDAL.DeleteElemento(elementoDL);
        }

        public int InsertElemento(ElementoDL elementoDL)
        {
            return elementosDAL.InsertElemento(elementoDL);
        }

        public int UpdateElemento(ElementoDL elementoDL)
        {
            return elementosDAL.UpdateElemento(elementoDL);
        }

        /// <summary>
        /// The lookup takes the material id along with the name, so the same name under another
        /// material is a separate query.
        /// </summary>
        public int ObtenerIDElementoPorNombre(String nombreElemento, int idMaterial)
        {
            return elementosDAL.ObtenerIDElementoPorNombre(nombreElemento, idMaterial);
        }

        public List<MaterialDL> CargarDatosMaterialesElementos(int id_material)
        {
            return elementosDAL.CargarDatosMaterialesElementos(id_material);
        }

        public List<ElementoDL> cargarDatosElementos(int id_material)
        {
            return elementosDAL.cargarDatosElementos(id_material);
        }

        public string obtenerNombreElemento(int id_elemento)
        {
            return elementosDAL.obtenerNombreElemento(id_elemento);
        }

        public List<ElementoDL> ElementosDeMaterialesCaracteristicas(MaterialDL pMaterial)
        {
            return elementosDAL.ElementosDeMaterialesCaracteristicas(pMaterial);
        }

        public DataTable ObtenerTodosElementosCaracteristica()
        {
            return elementosDAL.ObtenerTodosElementosCaracteristica();
        }

        public DataTable SelectAnalisis()
        {
            return elementosDAL.SelectAnalisis();
        }

        public DataTable ObtenerElementosCaracteristica(int id_caracteristica)
        {
            return elementosDAL.ObtenerElementosCaracteristica(id_caracteristica);
        }

        public string obtenerCaractElemento(int id_elemento)
        {
            return elementosDAL.obtenerCaractElemento(id_elemento);
        }

        /// <summary>
        /// BindingList raises list-change events for data binding; the list is returned as the DAL
        /// builds it.
        /// </summary>
        public BindingList<MaterialElementoVentanaDL> FiltrarGridVentanaElementos()
        {
            return elementosDAL.FiltrarGridVentanaElementos();
        }

        /// <summary>
        /// These association checks return the DAL's int as is; this layer does not interpret it.
        /// </summary>
        public int ElementoAsociado_A_ReglasResultados(int pIDElemento)
        {
            return elementosDAL.ElementoAsociado_A_ReglasResultados(pIDElemento);
        }

        public int ElementoAsociado_A_ReglasCondiciones(int pIDElemento)
        {
            return elementosDAL.ElementoAsociado_A_ReglasCondiciones(pIDElemento);
        }

        public int ComprobarElementosDeCaracteristicaMaterial(int idMaterial, int idCaracteristica)
        {
            return elementosDAL.ComprobarElementosDeCaracteristicaMaterial(idMaterial, idCaracteristica);
        }

        public int TienePropiedades(int pIDElemento)
        {
            return elementosDAL.TienePropiedades(pIDElemento);
        }
    }
}
