/*
 * Loads the chapter list through MaterialesBL and, for each chapter, picks from the given
 * materials those whose family belongs to one of the chapter's lines. The picks are then converted
 * into presupuesto UI objects. Materials are matched to chapters by ID_Familia and ordered by line
 * and then by model. A separate converter maps chapter data objects to the same chapter UI type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


using NorveVia;
using LanvoTor;

namespace LanvoTor
{
    public class Presupuestos_BL
    {
        /// <summary>
        /// The returned list is the one MaterialesBL produced, with each chapter's Materiales
        /// replaced in place when matches exist.
        /// </summary>
        public List<NorveVia.Presupuestos_UI> ObtenerPresupuestosDeMateriales(List<NorveVia.MaterialDL> plstMateriales)
        {
            List<NorveVia.Presupuestos_UI> lstCapitulos_UI = null;

            MaterialesBL objMaterialesBL = new MaterialesBL();
            lstCapitulos_UI = objMaterialesBL.ObtenerListaCapitulos();

            // With no chapter list, null is returned and the materials are never read.
            if (lstCapitulos_UI == null) return lstCapitulos_UI;
            foreach (Presupuestos_UI itemCapitulo_UI in lstCapitulos_UI)
            {
                // Flattens the families of every line in the chapter into new FamiliasDL copies
                // sorted by Orden; a null Lineas or Familias would throw here.
                List<FamiliasDL> lstFamilias = itemCapitulo_UI.Lineas.SelectMany(lineas =>
                {
                    return lineas.Familias;
                }).OrderBy(o => o.Orden).Select(familia => new FamiliasDL()
                {
                    ID_Familia = familia.ID_Familia,
                    ID_Linea = familia.ID_Linea,
                    ModificadoPor = familia.ModificadoPor,
                    Nombre = familia.Nombre,
                    Orden = familia.Orden
                }).ToList();

                var materiales = plstMateriales.Join(lstFamilias, m => m.ID_Familia, f => f.ID_Familia,
                    (m, f) => new { m, f }).OrderBy(a => a.f.ID_Linea).ThenBy(a => a.m.ID_Modelo).Select(a => a.m).ToList();

                // Chapters without any matching material keep the Materiales value they already
                // had.
                if (materiales != null && materiales.Count > 0)
                {
                    itemCapitulo_UI.Materiales = ConvertToMateriales_UI(materiales);
                }

            }


            return lstCapitulos_UI;
        }


        /// <summary>
        /// Builds a new UI object for each material; a null list yields null and an empty list
        /// yields an empty collection.
        /// </summary>
        private ObservableCollection<NorveVia.PresupuestoMaterial_UI> ConvertToMateriales_UI(List<MaterialDL> pListMateriales)
        {
            ObservableCollection<NorveVia.PresupuestoMaterial_UI> objObservableCollection_Materiales = null;

            if (pListMateriales == null) return objObservableCollection_Materiales;

            objObservableCollection_Materiales = new ObservableCollection<PresupuestoMaterial_UI>();

            foreach (NorveVia.MaterialDL item in pListMateriales)
            {
                PresupuestoMaterial_UI obj = new PresupuestoMaterial_UI();
                obj.ID_Material = item.ID_Material;
                obj.ID_Familia = item.ID_Familia;
                obj.Nombre_Material = item.Nombre_Material;
                obj.ID_Modelo = item.ID_Modelo;
                obj.Importe = item.Importe;
                obj.ImporteReglas = item.ImporteReglas;
                obj.Orden = item.Orden;
                obj.TipoEsquema = item.TipoEsquema;
                obj.Dibujo = item.Dibujo;
                obj.ModificadoPorMaterial = item.ModificadoPorMaterial;
                // Both lists are assigned as they are, while FamiliaDL and EsquemaDL below are
                // rebuilt as new objects.
                obj.LstMaterialNecesidadDL = item.LstMaterialNecesidadDL;
                obj.LstMaterialCaracteristicaDL = item.LstMaterialCaracteristicaDL;

                // The presupuesto amount comes from ImporteTotal, separately from Importe and
                // ImporteReglas.
                obj.ImporteMaterialPresupuesto = item.ImporteTotal;

                //Propiedad FamiliaDL
                if (item.FamiliaDL != null)
                {
                    obj.FamiliaDL = new NorveVia.FamiliasDL();
                    obj.FamiliaDL.ID_Familia = item.FamiliaDL.ID_Familia;
                    obj.FamiliaDL.ID_Linea = item.FamiliaDL.ID_Linea;
                    obj.FamiliaDL.ModificadoPor = item.FamiliaDL.ModificadoPor;
                    obj.FamiliaDL.Nombre = item.FamiliaDL.Nombre;
                    obj.FamiliaDL.Orden = item.FamiliaDL.Orden;
                }
                //Propiedad EsquemaDL
                if (item.EsquemaDL != null)
                {
                    obj.EsquemaDL = new NorveVia.EsquemaDL();
                    obj.EsquemaDL.Esquema = item.EsquemaDL.Esquema;
                    obj.EsquemaDL.Estado = item.EsquemaDL.Estado;
                    obj.EsquemaDL.ID = item.EsquemaDL.ID;
                    obj.EsquemaDL.ID_Material = item.EsquemaDL.ID_Material;
                    obj.EsquemaDL.ModificadoPor = item.EsquemaDL.ModificadoPor;
                }

                objObservableCollection_Materiales.Add(obj);
            }
            return objObservableCollection_Materiales;
        }


        /// <summary>
        /// Maps each chapter data object to a chapter UI object, copying five fields and assigning
        /// Lineas directly; null input returns null.
        /// </summary>
        private List<NorveVia.Presupuestos_UI> ConvertToPresupuestos_UI(List<CapitulosDL> pListCapitulos)
        {
            List<NorveVia.Presupuestos_UI> objList_Capitulos_UI = null;

            if (pListCapitulos == null) return objList_Capitulos_UI;

            objList_Capitulos_UI = new List<Presupuestos_UI>();
            foreach (NorveVia.CapitulosDL item in pListCapitulos)
            {
                Presupuestos_UI obj = new Presupuestos_UI();
                obj.IDCapitulo = item.IDCapitulo;
                obj.Lineas = item.Lineas;
                obj.ModificadoPor = item.ModificadoPor;
                obj.Nombre = item.Nombre;
                obj.Orden = item.Orden;

                objList_Capitulos_UI.Add(obj);
            }


            return objList_Capitulos_UI;
        }

    }



}
