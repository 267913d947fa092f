/*
 * Filters the candidate replacement materials for a budget line and files them under the line's
 * chapter so that a caller can offer them. It also packs lists of entity and preferred-value pairs
 * into DataTables and passes them to the data layer for three calculations. MaterialesASustituir
 * runs the stages in order: the no-substitution check, fetching the candidates, removing
 * non-substitutable ones, the building and cell fit test in CabenMaterialesEdifico, and then
 * grouping by family. Any stage that leaves nothing returns null rather than an empty list. The
 * three DataTable methods build the same four-column layout and differ only in which data-layer
 * method they call.
 */
using System;
using System.Data;
using System.Collections.Generic;
using NorveVia;
using GalleRel;
using System.Linq;
using ObsaVio;
using static ObsaVio.Enums;
using NorveVia.Tablas;
using System.Collections;
using System.Data.SqlClient;
using NorveVia.InterfazUsuario;

namespace LanvoTor
{
      public partial class EntidadRelacionesQueryBL
    {
        /// <summary>
        /// Treats two TVPEntidadValorDL items as equal when their IDEntidad matches, whatever their
        /// preferred value or numeric value holds.
        /// </summary>
        private class ItemEqualityComparer : IEqualityComparer<TVPEntidadValorDL>
        {
            public bool Equals(TVPEntidadValorDL x, TVPEntidadValorDL y)
            {
                // Both arguments are read directly, so passing null for either one throws
                // NullReferenceException.
                return x.IDEntidad == y.IDEntidad;
            }

            public int GetHashCode(TVPEntidadValorDL obj)
            {
                // Hashes only IDEntidad, which keeps the hash consistent with Equals: items that
                // compare equal always get the same hash.
                return obj.IDEntidad.GetHashCode();
            }
        }

        /// <summary>
        /// Returns a filtered copy of listaMateriales. For each candidate it loads the family and
        /// fetches its characteristics using the preferences and the distinct needs of the rest of
        /// the budget. A candidate on the cell line (Celda) is kept only if EdificioCabenCeldas
        /// returns the candidate's own ID. A candidate on the general materials line (Materiales)
        /// is removed if CeldasCabenEdificio, which is given the need and material of the line
        /// being changed, returns any other ID. Candidates on other lines, and candidates with no
        /// characteristic list, are returned unchanged.
        /// </summary>
        private List<MaterialDL> CabenMaterialesEdifico(cGridPresupuestos pMaterialCambiarPresupuesto, List<TVPEntidadValorDL> listaPreferentes, List<MaterialDL> listaMateriales, List<MaterialDL> pRestoMaterialesPresupuesto)
        {
            // Removals go to this copy because removing from listaMateriales while the foreach
            // below runs over it would throw InvalidOperationException. The copy holds the same
            // MaterialDL objects, so the FamiliaDL values set below also show up in the caller's
            // list.
            List<MaterialDL> listaBorrar = listaMateriales.ToList<MaterialDL>();

            List<NecesidadDL> Necesidad = new List<NecesidadDL>();
            int idElemento;
            bool incluir;
            MaterialCaracteristicaDL materialCaracteristicaTrafos, materialCaracteristicaCeldas;

            foreach (MaterialDL materialPresupuesto in pRestoMaterialesPresupuesto)
            {
                foreach (MaterialNecesidadDL itemMaterialNecesidad in materialPresupuesto.LstMaterialNecesidadDL)
                {
                    // Skips needs that are already collected, using IdNecesidad. If two budget
                    // materials share a need, the result holds a single NecesidadDL for it.
                    if (Necesidad.Find(item => item.IdNecesidad == itemMaterialNecesidad.NecesidadDL.IdNecesidad) == null)
                    {
                        Necesidad.Add(itemMaterialNecesidad.NecesidadDL);
                    }
                }
            }
            
            incluir = false;
            materialCaracteristicaTrafos = null;
            materialCaracteristicaCeldas = null;
            foreach (MaterialDL itemMaterialDL in listaMateriales)
            {
                // Each candidate costs one family lookup, and the family's ID_Linea decides which
                // fit rule applies.
                itemMaterialDL.FamiliaDL = materialesBL.CargarFamilia(itemMaterialDL.ID_Material);

                //Si no es de la linea de celda no es un material valido Y si tien NO necesidad tambien hay que volver a esgregar 
                if (itemMaterialDL.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Celda))
                {
                    // Reset for each candidate so that an earlier candidate's success cannot keep
                    // this one.
                    incluir = false;
                    ObtenerCaracteristicasDeMaterial(itemMaterialDL, listaPreferentes, Necesidad, false);

                    // When no characteristics were found, none of the checks below run and the
                    // candidate stays in the result.
                    if (itemMaterialDL.LstMaterialCaracteristicaDL != null)
                    {
                        //Cabe edificio
                        materialCaracteristicaTrafos = itemMaterialDL.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == (int)PossibleTypeEnum.TrafosCabenEdificio).FirstOrDefault();
                        if (materialCaracteristicaTrafos != null)
                        {
                            idElemento = materialCaracteristicaTrafos.Caracteristica.ElementoAsignado.ID_Elemento;
                            // Uses only the candidate's first need, so an empty
                            // LstMaterialNecesidadDL throws ArgumentOutOfRangeException. The check
                            // passes when the returned ID equals the candidate's ID: for candidate
                            // 57, a result of 57 keeps it, while any other value such as 0 moves
                            // on to the NumeroDeTrafos check.
                            if (materialesBL.EdificioCabenCeldas(listaPreferentes, itemMaterialDL.LstMaterialNecesidadDL[0].IdNecesidad, itemMaterialDL.ID_Material, idElemento) == itemMaterialDL.ID_Material)
                            {
                                incluir = true;
                            }
                        }

                        if (!incluir)
                        {
                            // Second attempt. It runs only when the TrafosCabenEdificio
                            // characteristic was missing or did not fit.
                            materialCaracteristicaCeldas = itemMaterialDL.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == (int)PossibleTypeEnum.NumeroDeTrafos).FirstOrDefault();
                            if (materialCaracteristicaCeldas != null)
                            {
                                idElemento = materialCaracteristicaCeldas.Caracteristica.ElementoAsignado.ID_Elemento;
                                if (materialesBL.EdificioCabenCeldas(listaPreferentes, itemMaterialDL.LstMaterialNecesidadDL[0].IdNecesidad, itemMaterialDL.ID_Material, idElemento) == itemMaterialDL.ID_Material)
                                {
                                    incluir = true;
                                }
                            }
                        }

                        //No encontrado ninguna
                        if (!incluir)
                        {
                            // Last attempt, with element 0. It runs only when neither
                            // characteristic was found at all, not when one was found and failed
                            // the check.
                            if (materialCaracteristicaTrafos == null && materialCaracteristicaCeldas == null)
                            {
                                idElemento = 0;
                                if (materialesBL.EdificioCabenCeldas(listaPreferentes, itemMaterialDL.LstMaterialNecesidadDL[0].IdNecesidad, itemMaterialDL.ID_Material, idElemento) == itemMaterialDL.ID_Material)
                                {
                                    incluir = true;
                                }
                            }
                        }

                        if (!incluir)
                        {
                            // RemoveAll matches by ID, so duplicate entries of the same material
                            // in the copy are all dropped together.
                            listaBorrar.RemoveAll(m => m.ID_Material == itemMaterialDL.ID_Material);
                        }
                    }
                }
                else
                {
                    // For general materials, the fit test is made against the material being
                    // replaced. ID_NECESIDAD.Value and ID_MATERIAL.Value throw
                    // InvalidOperationException if either one is null.
                    if (itemMaterialDL.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Materiales))
                    {
                        ObtenerCaracteristicasDeMaterial(itemMaterialDL, listaPreferentes, Necesidad, false);

                        if (itemMaterialDL.LstMaterialCaracteristicaDL != null)
                        {
                            // TrafosCabenEdificio takes priority. NumeroDeTrafos is consulted only
                            // when TrafosCabenEdificio is absent, not when it fails.
                            materialCaracteristicaTrafos = itemMaterialDL.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == (int)PossibleTypeEnum.TrafosCabenEdificio).FirstOrDefault();
                            if (materialCaracteristicaTrafos != null)
                            {
                                idElemento = materialCaracteristicaTrafos.Caracteristica.ElementoAsignado.ID_Elemento;
                                // This removes on any mismatch, where the cell branch above keeps
                                // on a match. Both mean the candidate stays only when the returned
                                // ID equals its own.
                                if (materialesBL.CeldasCabenEdificio(listaPreferentes, pMaterialCambiarPresupuesto.ID_NECESIDAD.Value, pMaterialCambiarPresupuesto.ID_MATERIAL.Value, itemMaterialDL.ID_Material, idElemento) != itemMaterialDL.ID_Material)
                                {
                                    listaBorrar.RemoveAll(m => m.ID_Material == itemMaterialDL.ID_Material);
                                }
                            }
                            else
                            {
                                if (materialCaracteristicaTrafos == null)
                                {
                                    materialCaracteristicaCeldas = itemMaterialDL.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == (int)PossibleTypeEnum.NumeroDeTrafos).FirstOrDefault();
                                    if (materialCaracteristicaCeldas != null)
                                    {
                                        idElemento = materialCaracteristicaCeldas.Caracteristica.ElementoAsignado.ID_Elemento;
                                        if (materialesBL.CeldasCabenEdificio(listaPreferentes, pMaterialCambiarPresupuesto.ID_NECESIDAD.Value, pMaterialCambiarPresupuesto.ID_MATERIAL.Value, itemMaterialDL.ID_Material, idElemento) != itemMaterialDL.ID_Material)
                                        {
                                            listaBorrar.RemoveAll(m => m.ID_Material == itemMaterialDL.ID_Material);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

          return listaBorrar;
        }

        /// <summary>
        /// Método que devuelve la lista de materiales a sustituir según el material pasado por parámetro
        /// </summary>
        /// <param name="pMaterialCambiarPresupuesto">parámetro de tipo cGridPresupuestos</param>
        /// <returns>Lista tipo List(Presupuestos_UI) con el capítulo y los materiales que pueden ser sustituidos al material pasado por parámetro</returns>
        public List<Presupuestos_UI> MaterialesASustituir(cGridPresupuestos pMaterialCambiarPresupuesto, List<cGridPresupuestos> pRestoMaterialesPresupuesto , int? pTipoCentroPreferente, int? pNumeroTrafosPreferente, PantallaActivaEnum pOrigen, List<TVPEntidadValorDL> listaPreferentes)
        {
            // Stays null unless a chapter is found, so callers must treat null as "no
            // substitutes".
            List<Presupuestos_UI> listPactualCapituloLineaFamilia = null;
            #region Exista en "NoSustituible" el material

            // The no-substitution check applies only when the line has a material ID. Without one,
            // processing goes on to fetch candidates.
            if (pMaterialCambiarPresupuesto.ID_MATERIAL.HasValue)
            {
                if (materialesBL.ExisteEnNoSustituible(pMaterialCambiarPresupuesto.ID_MATERIAL.Value))
                {
                    return listPactualCapituloLineaFamilia;
                }
            }
            #endregion


            //Inicio: Obtener lista materiales a susituir
            List<MaterialDL> ListaMaterialesCambio = materialesBL.ObtenerListaMaterialesSustitucion(pMaterialCambiarPresupuesto, pOrigen);

            // With no candidates, the method returns null before the more costly filtering stages
            // run.
            if (ListaMaterialesCambio == null || ListaMaterialesCambio.Count.Equals(0))
            {
                return listPactualCapituloLineaFamilia;
            }
            //Fin: Obtener lista materiales a susituir


            //Inicio: Eliminar materiales no sustituibles
            materialesBL.QuitarNoSustituibles(ListaMaterialesCambio, pMaterialCambiarPresupuesto, pRestoMaterialesPresupuesto, pTipoCentroPreferente, pNumeroTrafosPreferente);
            //Fin: Eliminar materiales no sustituibles

            List<MaterialDL> listaMaterialesPresupuesto = new List<MaterialDL>();
            // Turns the grid rows of the rest of the budget into MaterialDL objects, because
            // CabenMaterialesEdifico collects needs from their LstMaterialNecesidadDL.
            foreach (var itemCGridMateriales in pRestoMaterialesPresupuesto)
            {
                var materiales = itemCGridMateriales.Material;
                listaMaterialesPresupuesto.Add(materiales);
            }

            //Inicio: No cabe en Edificio/Celda
            ListaMaterialesCambio = CabenMaterialesEdifico(pMaterialCambiarPresupuesto, listaPreferentes, ListaMaterialesCambio, listaMaterialesPresupuesto);

            // Returns null when the building and cell filter removed every candidate.
            if (ListaMaterialesCambio == null || ListaMaterialesCambio.Count.Equals(0))
            {
                return listPactualCapituloLineaFamilia;
            }

            //Fin: No cabe en Edificio/Celda

            Presupuestos_UI objCapitulosDL = materialesBL.ObtenerCapitulo(pMaterialCambiarPresupuesto.IDCAPITULO);

            // A missing chapter leaves the result null, which the check below then returns.
            if (objCapitulosDL != null)
            {
                listPactualCapituloLineaFamilia = new List<Presupuestos_UI>();
                listPactualCapituloLineaFamilia.Add(objCapitulosDL);
            }

            // Once a chapter has been added, the count is 1, so this check exits only in the null
            // case.
            if (listPactualCapituloLineaFamilia == null || listPactualCapituloLineaFamilia.Count.Equals(0))
            {
                return listPactualCapituloLineaFamilia;
            }


            // The foreach declares CapitulosDL, so each Presupuestos_UI item is cast at runtime.
            // An item of another type throws InvalidCastException.
            foreach (CapitulosDL item in listPactualCapituloLineaFamilia)
            {
                if (item.Lineas != null)
                {
                    if (!item.Lineas.Count.Equals(0))
                    {
                        foreach (LineasDL itemLineasDL in item.Lineas)
                        {
                            if (itemLineasDL.Familias != null)
                            {
                                if (!itemLineasDL.Familias.Count.Equals(0))
                                {
                                    foreach (FamiliasDL itemFamiliasDL in itemLineasDL.Familias)
                                    {
                                        // Replaces each family's materials with the candidates
                                        // whose ID_Familia matches. Families with no match get an
                                        // empty list. A candidate whose family is not in the
                                        // chapter appears nowhere in the result.
                                        itemFamiliasDL.Materiales = ListaMaterialesCambio.FindAll(itemMaterial => itemMaterial.ID_Familia == itemFamiliasDL.ID_Familia);
                                    }
                                }
                            }
                        }   
                    }
                }
            }
            // The chapter objects returned here have been changed in place by the assignments
            // above.
            return listPactualCapituloLineaFamilia;
        }
        
        /// <summary>
        /// Tipo de datos struct con extrutura de tabla Reglas de la BD
        /// </summary>
        private struct structRegla
        {
            public int id_relacion;
            public int id_entidad;
            public string entidad;
            public string nameTable;
        }

        /// <summary>
        /// Envia a guardar en BD las tablas de relaciones pico - calculos
        /// </summary>
        /// <param name="entidadesValorPreferente">lista de entidades (List<TVPEntidadValorDL>) con Id_Entidad, Id_ValorPreferente y ValorNumerico</param>
        /// <returns>Ninguno</returns>
        public void PicasCalculos(List<TVPEntidadValorDL> entidadesValorPreferente)
        {

            try
            {
                // The column order must match the value order in Rows.Add below, because rows are
                // filled by position.
                DataTable dtParametros = new DataTable();
                dtParametros.Columns.Add("Id_Entidad", typeof(int));
                dtParametros.Columns.Add("Id_ValorPreferente", typeof(int));
                dtParametros.Columns.Add("Valor", typeof(string));
                dtParametros.Columns.Add("ValorNumerico", typeof(decimal));

                // An empty input list still sends a table with no rows to the data layer.
                foreach (TVPEntidadValorDL itemParametro in entidadesValorPreferente)
                {
                    // Valor is always sent as an empty string. Only the numeric value goes to the
                    // calculation.
                    dtParametros.Rows.Add(itemParametro.IDEntidad, itemParametro.IDValorPreferente, "", itemParametro.ValorNumerico);
                }

                // The whole table goes to the data layer in one call.
                objEntidadRelacionesQueryDAL.PicasCalculos(dtParametros);

            }
            catch (Exception ex)
            {
                // Rethrows with the method name put before the message. The inner exception is a
                // new, empty Exception, so the original exception type and stack trace are not
                // carried along.
                throw new Exception(String.Concat(new object[]
                {
                        "Valores_DAL.PicasCalculos: ",
                        ex.Message
                }), new Exception());
            }
        }



        /// <summary>
        /// Envia a guardar en BD las tablas de relaciones pico - calculosPostMateriales
        /// </summary>
        /// <param name="entidadesValorPreferente">lista de entidades (List<TVPEntidadValorDL>) con Id_Entidad, Id_ValorPreferente y ValorNumerico</param>
        /// <returns>Ninguno</returns>
        public void PicasCalculosPostMateriales(List<TVPEntidadValorDL> entidadesValorPreferente)
        {

            try
            {
                // Same four-column layout as PicasCalculos, filled by position in the same order.
                DataTable dtParametros = new DataTable();
                dtParametros.Columns.Add("Id_Entidad", typeof(int));
                dtParametros.Columns.Add("Id_ValorPreferente", typeof(int));
                dtParametros.Columns.Add("Valor", typeof(string));
                dtParametros.Columns.Add("ValorNumerico", typeof(decimal));

                foreach (TVPEntidadValorDL itemParametro in entidadesValorPreferente)
                {
                    // As in PicasCalculos, Valor is always an empty string.
                    dtParametros.Rows.Add(itemParametro.IDEntidad, itemParametro.IDValorPreferente, "", itemParametro.ValorNumerico);
                }

                // Differs from PicasCalculos only in this data-layer call.
                objEntidadRelacionesQueryDAL.PicasCalculosPostMateriales(dtParametros);

            }
            catch (Exception ex)
            {
                // Same rewrap as in PicasCalculos: the original exception details other than the
                // message are lost.
                throw new Exception(String.Concat(new object[]
                {
                        "Valores_DAL.PicasCalculosPostMateriales: ",
                        ex.Message
                }), new Exception());
            }
        }





        /// <summary>
        /// Envia a guardar en BD las tablas de relaciones edificios - calculos
        /// </summary>
        /// <param name="entidadesValorPreferente">lista de entidades (List<TVPEntidadValorDL>) con Id_Entidad, Id_ValorPreferente y ValorNumerico</param>
        /// <returns>Ninguno</returns>
        public void EdificiosCalcular(List<TVPEntidadValorDL> entidadesValorPreferente)
        {

            try
            {
                // Same four-column layout as the two methods above.
                DataTable dtParametros = new DataTable();
                dtParametros.Columns.Add("Id_Entidad", typeof(int));
                dtParametros.Columns.Add("Id_ValorPreferente", typeof(int));
                dtParametros.Columns.Add("Valor", typeof(string));
                dtParametros.Columns.Add("ValorNumerico", typeof(decimal));

                foreach (TVPEntidadValorDL itemParametro in entidadesValorPreferente)
                {
                    // Rows are added in input order, one per item. Duplicate IDEntidad values are
                    // not merged.
                    dtParametros.Rows.Add(itemParametro.IDEntidad, itemParametro.IDValorPreferente, "", itemParametro.ValorNumerico);
                }

                // Sends the table for the building calculation.
                objEntidadRelacionesQueryDAL.EdificiosCalcular(dtParametros);

            }
            catch (Exception ex)
            {
                // Same message prefix pattern as the other two methods, with the original stack
                // trace dropped.
                throw new Exception(String.Concat(new object[]
                {
                        "Valores_DAL.EdificiosCalcular: ",
                        ex.Message
                }), new Exception());
            }
        }

    }
}
