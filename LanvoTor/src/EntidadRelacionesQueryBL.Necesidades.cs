using GalleRel;
using NorveVia;
using ObsaVio;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace LanvoTor
{
    public partial class EntidadRelacionesQueryBL
    {
        public void ObtenerCaracteristicasDeMateriales(List<MaterialDL> pLstMateriales, List<TVPEntidadValorDL> pEntidadesValorPreferente, List<NecesidadDL> lstNecesidades,bool insertar)
        {
            // A null or empty list is treated as nothing to do, before the relations table is
            // loaded.
            if (pLstMateriales == null || pLstMateriales.Count.Equals(0))
                return;
            cargarDTEntidadRelacionesQuery();
            CaracteristicaBL caracteristicaBL = new CaracteristicaBL();
            ValoresBL valoresBL=new ValoresBL();
            StringBuilder sbLista = new StringBuilder(20000);
            string whereQueryEntidadRelaciones = "";
            int index = 0;
            string errores = "";
            List<MaterialDL> lstMaterialesAux = new List<MaterialDL>();
            List<MaterialCaracteristicaDL> lstMaterialCaracteristicaDL = caracteristicaBL.CargarCaracteristicasDeMateriales(pLstMateriales, true, ref errores);
            List<MaterialCaracteristicaDL> lstMateriasCaracteristicasASalvar = new List<MaterialCaracteristicaDL>();
            if (lstMaterialCaracteristicaDL != null)
            {
                foreach (var item in lstMaterialCaracteristicaDL)
                {
                    // Deep copies, so that regrouping and removing from the save list leaves the
                    // loaded list untouched. That loaded list is compared against later.
                    lstMateriasCaracteristicasASalvar.Add(item.DeepCopy());
                }
            }

            this.errores.Append(errores);
            foreach (var itemMaterialDL in pLstMateriales)
            {
                DataRow[] result = dtEntidadRelacionesQuery.Select(string.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}", itemMaterialDL.ID_Material, Convert.ToInt32(Enums.TipoRelacionEnum.Caracteristica)));
                // With no row, or an empty whereQuery, the material takes every characteristic
                // loaded for it and no rule is evaluated.
                if (result.GetLength(0) <= 0 || result[0]["whereQuery"].ToString() == "")
                {
                    /// Si no hay ninguna relaci√≥n entre el material y sus caracter√≠sticas, cargamos TODAS las caracter√≠sticas del material.
                    /// Esta carga est√° organizada por entidades(de momento Material y Proyecto) para poder discriminar el c√°lculo de informes por entidades
                    if (lstMaterialCaracteristicaDL != null && lstMaterialCaracteristicaDL.Count > 0)
                    {
                        ///Elimina caracteristicas repetidas del mismo material y se queda con la √∫ltima que se ha insertado.
                        // es muy interesante para la fusi√≥n por reglas, ya que las caracter√≠sticas que eliminadas seguir√°n siendo las que ten√≠a
                        // el material inicialemente, y en caso de fusi√≥n, no se le afectar√°n las caracter√≠sticas que vengan del objeto al que se haya
                        //fusionado.
                        lstMateriasCaracteristicasASalvar = lstMateriasCaracteristicasASalvar.GroupBy(g => new { g.ID_Material, g.ID_Caracteristica }).Select(g => g.Last()).ToList();

                        // Ordena por Orden_caracteristica (campo calculado en database a partir del idiom y el idframe recogidos en la default)
                        List<MaterialCaracteristicaDL> lstMaterialCaracteristicaByIdMaterial = lstMateriasCaracteristicasASalvar.OrderBy(item => item.Caracteristica.Orden_Caracteristica).Where(item => item.ID_Material == itemMaterialDL.ID_Material).ToList();

                        if (lstMaterialCaracteristicaByIdMaterial != null && lstMaterialCaracteristicaByIdMaterial.Count > 0)
                        {
                            itemMaterialDL.LstMaterialCaracteristicaDL = new List<MaterialCaracteristicaDL>();
                            lstMaterialCaracteristicaByIdMaterial.ForEach(x => itemMaterialDL.LstMaterialCaracteristicaDL.Add(x.DeepCopy()));

                            //guardamos cada una de las caracterisitcas en la tabla TempElementosMaterial                            
                            if (insertar)
                                CargarTempElementosMaterial(itemMaterialDL, itemMaterialDL.ID_NecesidadMaterial);
                        }
                    }
                }
                else
                {
                    /// Si hay alguna regla para ese material, se ejecutan las instrucciones correspondientes para obtener el grupo de caracter√≠sticas
                    /// que se deben facturar para ese material.

                    /// Se obtiene el whereQuery asociado a este material y se le aplican las consideraciones oportunas, sustituyendo las variables
                    /// de los elementos constructivos que vienen de la geometr√≠a y calculando los valores de las funciones que correspondan
                    /// a partir de esos ID_Valor.
                    /// Se obtiene el <entityQuery_ValorReplaceado+whereQuery_funcionesEjecutadas> que ser√° el que se tenga que pasar para que salga la relaci√≥n entre materiales y caracter√≠sticas que corresponda.

                    whereQueryEntidadRelaciones = result[0]["whereQuery"].ToString();

                    /// Si tenemos la necesidad como par√°metro de el campo calculado, debemos sustituirlo por el idnecesidad que le corresponde al material
                    if (itemMaterialDL.ID_NecesidadMaterial != 0)
                        whereQueryEntidadRelaciones = whereQueryEntidadRelaciones.Replace("MaterialesNecesidades.ID_Valor", itemMaterialDL.ID_NecesidadMaterial.ToString());

                    index = whereQueryEntidadRelaciones.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    sbLista.Clear();
                    // Each pass copies the text before the token into sbLista and hands the rest
                    // to Material_ID_Valor. The loop relies on that call consuming the token,
                    // otherwise IndexOf finds it again and never ends.
                    while (index != -1)
                    {
                        sbLista.Append(whereQueryEntidadRelaciones.Substring(0, index));
                        whereQueryEntidadRelaciones = Material_ID_Valor(whereQueryEntidadRelaciones.Substring(index), pLstMateriales);
                        index = whereQueryEntidadRelaciones.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    }
                    // The finished prefix is joined to whatever remains after the last token, so
                    // the whole condition is rebuilt in its original order.
                    whereQueryEntidadRelaciones = sbLista.ToString() + whereQueryEntidadRelaciones;

                    // Takes only the first entry of LstMaterialNecesidadDL. A material with an
                    // empty list throws here, so rule-driven materials must carry at least one
                    // need.
                    whereQueryEntidadRelaciones = whereQueryEntidadRelaciones.Replace("pNecesidad", itemMaterialDL.LstMaterialNecesidadDL[0].IdNecesidad.ToString());
                    //////////////////////////////
                    whereQueryEntidadRelaciones = Sustituir_MaterialNeces(whereQueryEntidadRelaciones, pLstMateriales);
                    ////Reemplaza entity por el valor pasado por parametro

                    foreach (var item in pEntidadesValorPreferente)
                    {
                        // The rule text holds Entity{id}.ID_Valor and Entity{id}.Valor
                        // placeholders. Numbers are written with two decimals and a dot whatever
                        // the current culture, so 3.5 becomes "3.50" and the SQL parses.
                        whereQueryEntidadRelaciones = whereQueryEntidadRelaciones.Replace("Entity" + item.IDEntidad.ToString() + ".ID_Valor", item.IDValorPreferente.ToString())
                            .Replace("Entity" + item.IDEntidad.ToString() + ".Valor", item.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
                    }

                    index = whereQueryEntidadRelaciones.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    sbLista.Clear();
                    while (index != -1)
                    {
                        sbLista.Append(whereQueryEntidadRelaciones.Substring(0, index));
                        whereQueryEntidadRelaciones = Necesidades_ID_Valor(whereQueryEntidadRelaciones.Substring(index), lstNecesidades);
                        index = whereQueryEntidadRelaciones.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    }
                    whereQueryEntidadRelaciones = sbLista.ToString() + whereQueryEntidadRelaciones;
                    //comprobar si es una funcion, y si lo es ejecutar la funcion con los parametros necesarios
                    SustituirFuncionPorValor(ref whereQueryEntidadRelaciones);
                    // Placeholders must be filled before the Quitar_ calls run, since those calls
                    // act on whatever Entity, MaterialNeces and MaterialesNecesidades text is
                    // left.
                    whereQueryEntidadRelaciones = Quitar_Entity(whereQueryEntidadRelaciones);
                    whereQueryEntidadRelaciones = Quitar_MaterialNeces(whereQueryEntidadRelaciones);
                    whereQueryEntidadRelaciones = Quitar_MaterialesNecesidades(whereQueryEntidadRelaciones);

                    // If stripping leaves no condition, this material is skipped and keeps any
                    // characteristics it already had.
                    if (!whereQueryEntidadRelaciones.Equals(string.Empty))
                    {
                        // The leading space and WHERE are added here because
                        // CargarCaracteristicasDeMateriales receives the clause ready to append.
                        whereQueryEntidadRelaciones = " WHERE " + whereQueryEntidadRelaciones;
                        /// Se realiza la carga de las caracter√≠sticas que correspondan a cada material.
                        lstMaterialesAux.Clear();
                        lstMaterialesAux.Add(itemMaterialDL);
                        errores = "";

                        // Loads only this material's characteristics. lstMaterialesAux holds just
                        // one item per pass.
                        List<MaterialCaracteristicaDL> lstMaterialCaracteristicaDLPartial = caracteristicaBL.CargarCaracteristicasDeMateriales(lstMaterialesAux, whereQueryEntidadRelaciones, ref errores);
                        this.errores.Append(errores);

                        //para el dos pasadas se le vuelven a meter las caracter√≠sticas obligatorias del material, pq al ser guardadas antes las anula y genera errores");
                        /// Antes de a√±adir las caracter√≠sticas calculadas mediante las reglas, se eliminan todas las caracter√≠sticas que hubiera en el material antes
                        /// de haber aplicado las reglas (incluidas las caracter√≠sticas de mano de obra).
                        if (itemMaterialDL.LstMaterialCaracteristicaDL != null)
                            itemMaterialDL.LstMaterialCaracteristicaDL.Clear();
                        if (lstMateriasCaracteristicasASalvar != null)
                        {
                            var lstMaterialCaracteristicaByIdMaterial = lstMateriasCaracteristicasASalvar.Where(x => x.ID_Material == itemMaterialDL.ID_Material).ToList();
                            int count = lstMaterialCaracteristicaByIdMaterial.Count - 1;
                            // Walks backwards so that removing from
                            // lstMateriasCaracteristicasASalvar never shifts an entry still to be
                            // visited in the snapshot list.
                            for (int i = count; i >= 0; i--)
                            {
                                // The lookup runs against the freshly loaded list, not the save
                                // list. A saved characteristic whose pair no longer appears there
                                // is dropped before the rule results are added.
                                int indexPresente = lstMaterialCaracteristicaDL.FindIndex(x => x.ID_Material == lstMaterialCaracteristicaByIdMaterial[i].ID_Material &&
                                                                                                   x.ID_Caracteristica == lstMaterialCaracteristicaByIdMaterial[i].ID_Caracteristica);
                                if (indexPresente == -1)
                                    lstMateriasCaracteristicasASalvar.Remove(lstMaterialCaracteristicaByIdMaterial[i]);
                            }
                        }
                        /// Se a√±aden las caracter√≠sticas obtenidas en la carga de este Material.

                        if (lstMaterialCaracteristicaDLPartial != null && lstMaterialCaracteristicaDLPartial.Count > 0)
                            lstMateriasCaracteristicasASalvar.AddRange(lstMaterialCaracteristicaDLPartial);

                        /// Se realiza el copiado de las caracteristicas obtenidas en este Material, al objeto material asociado correspondiente de pLstMateriales")
                        if (lstMateriasCaracteristicasASalvar != null && lstMateriasCaracteristicasASalvar.Count > 0)
                        {
                            /// Elimina caracteristicas repetidas del mismo material y se queda con la √∫ltima que se ha insertado.
                            // es muy interesante para la fusi√≥n por reglas, ya que las caracter√≠sticas que eliminadas seguir√°n siendo las que ten√≠a
                            // el material inicialemente, y en caso de fusi√≥n, no se le afectar√°n las caracter√≠sticas que vengan del objeto al que se haya
                            //fusionado.
                            lstMateriasCaracteristicasASalvar = lstMateriasCaracteristicasASalvar.GroupBy(g => new { g.ID_Material, g.ID_Caracteristica }).Select(g => g.Last()).ToList();

                            // Ordena por Orden_caracteristica (campo calculado en database a partir del idiom y el idframe recogidos en la default)
                            List<MaterialCaracteristicaDL> lstMaterialCaracteristicaByIdMaterial = lstMateriasCaracteristicasASalvar.OrderBy(item => item.Caracteristica.Orden_Caracteristica)
                                .Where(item => item.ID_Material == itemMaterialDL.ID_Material).ToList();


                            if (lstMaterialCaracteristicaByIdMaterial != null && lstMaterialCaracteristicaByIdMaterial.Count > 0)
                            {
                                // Deep copies keep the material's list separate from
                                // lstMateriasCaracteristicasASalvar, which is regrouped and
                                // filtered for the next materials.
                                itemMaterialDL.LstMaterialCaracteristicaDL = new List<MaterialCaracteristicaDL>();
                                lstMaterialCaracteristicaByIdMaterial.ForEach(x => itemMaterialDL.LstMaterialCaracteristicaDL.Add(x.DeepCopy()));

                                //guardamos cada una de las caracterisitcas en la tabla TempElementosMaterial
                                if (insertar)
                                {
                                    CargarTempElementosMaterial(itemMaterialDL, itemMaterialDL.ID_NecesidadMaterial);
                                }
                            }

                        }
                    }
                    
                }
            }
        }

        public List<NecesidadDL> ObtenerNecesidadesProyecto(List<NecesidadDL> pLstNecesidadDL,
            List<TVPEntidadValorDL> entidadesValorPreferente, List<NecesidadDL> pNecesidadesNoComprobadas)
        {
            List<NecesidadDL> lstNecesidadesReturn = new List<NecesidadDL>();
            DataRow[] result;
            string whereQueryEntidadRelaciones = string.Empty;
            int idTipoRelacion = Convert.ToInt16(Enums.TipoRelacionEnum.Necesidad);
            NecesidadesBL necesidadesBL = new NecesidadesBL();
            cargarDTEntidadRelacionesQuery();
            foreach (var itemNecesidadDL in pLstNecesidadDL)
            {
                result = dtEntidadRelacionesQuery.Select(string.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}", itemNecesidadDL.IdNecesidad.ToString(), idTipoRelacion));
                if (result.GetLength(0) > 0 && result[0]["whereQuery"].ToString() != "")
                {
                    // A condition that mentions ct_vd_cal_prot is not run in this pass. The need
                    // is accepted as is and also put in pNecesidadesNoComprobadas for
                    // ObtenerNecesidadesProyecto2Pasada to check once materials are loaded.
                    if (!result[0]["whereQuery"].ToString().Contains("ct_vd_cal_prot"))
                    {
                        // All plain conditions are joined with OR, so a single query returns every
                        // need whose rule holds.
                        whereQueryEntidadRelaciones += result[0]["whereQuery"] + " or ";
                    }
                    else
                    {
                        pNecesidadesNoComprobadas.Add(itemNecesidadDL);
                        lstNecesidadesReturn.Add(itemNecesidadDL);
                    }
                }
            }

            // Trims the trailing " or " (4 characters) left by the last appended condition. With
            // no plain rule the condition is 1 = 0, so the query finds no need.
            whereQueryEntidadRelaciones = whereQueryEntidadRelaciones.Length == 0 ? "1 = 0" : whereQueryEntidadRelaciones.Substring(0, whereQueryEntidadRelaciones.Length - 4);
            /// ReemplazarEntity por el valor pasado por parametro
            foreach (var item in entidadesValorPreferente)
            {
                whereQueryEntidadRelaciones = whereQueryEntidadRelaciones.Replace("Entity" + item.IDEntidad.ToString() + ".ID_Valor",
                    item.IDValorPreferente.ToString()).Replace("Entity" + item.IDEntidad.ToString() + ".Valor", item.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
            }
            //////
            whereQueryEntidadRelaciones = Quitar_Entity(whereQueryEntidadRelaciones);
            // Functions are run only after the Entity values are filled in and the leftovers
            // stripped, so they see concrete arguments.
            SustituirFuncionPorValor(ref whereQueryEntidadRelaciones);

            /// Se carga la necesidad que corresponda a partir de las condiciones de filtro construidas (whereQueryEntidadRelaciones).
            string sql = "select id_necesidad from Necesidades Nesd\r\n " +
                "INNER JOIN GrupoNecesidades GrpNesd ON Nesd.ID_GrupoNecesidades = GrpNesd.ID_GrupoNecesidades \r\n " +
                "where " + whereQueryEntidadRelaciones + " Order by GrpNesd.Orden,Nesd.Orden";

            List<int> idNecesidades = necesidadesBL.ListaNecesidades(sql);

            for (int i = 0; i < idNecesidades.Count; i++)
            {
                // Only ids present in the input list are kept. The query can return needs the
                // caller did not pass, and those are ignored.
                NecesidadDL pNecesidadDL = pLstNecesidadDL.Find(m => m.IdNecesidad == idNecesidades[i]);
                if (pNecesidadDL != null)
                {
                    lstNecesidadesReturn.Add(pNecesidadDL);
                    errores.Append(string.Format("   Necesidad: {0}-{1}{2}", pNecesidadDL.IdNecesidad, pNecesidadDL.NombreNecesidad, Environment.NewLine));
                }
            }

            // Both the deferred needs and the needs found by the query go through the
            // incompatibility filter.
            lstNecesidadesReturn = QuitarNecesidadesIncompatiblesNoCompuestos(lstNecesidadesReturn);
            return lstNecesidadesReturn;
        }

        public void ObtenerNecesidadesProyecto2Pasada(List<NecesidadDL> pNecesidadesNoComprobadas,
            List<TVPEntidadValorDL> entidadesValorPreferente, List<MaterialDL> pLstmaterialesYaCargados)
        {
            DataRow[] result;
            string whereQueryEntidadRelaciones = string.Empty;
            int idTipoRelacion = Convert.ToInt16(Enums.TipoRelacionEnum.Necesidad);
            NecesidadesBL necesidadesBL = new NecesidadesBL();
            cargarDTEntidadRelacionesQuery();
            foreach (var itemNecesidadDL in pNecesidadesNoComprobadas)
            {
                result = dtEntidadRelacionesQuery.Select(string.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}",
                    itemNecesidadDL.IdNecesidad.ToString(), idTipoRelacion));
                if (result.GetLength(0) > 0 && result[0]["whereQuery"].ToString() != "")
                {
                    whereQueryEntidadRelaciones = result[0]["whereQuery"].ToString();
                    foreach (var item in entidadesValorPreferente)
                    {
                        whereQueryEntidadRelaciones = whereQueryEntidadRelaciones.Replace("Entity" + item.IDEntidad.ToString()
                            + ".ID_Valor", item.IDValorPreferente.ToString()).Replace("Entity" + item.IDEntidad.ToString() + ".Valor",
                            item.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
                    }
                    whereQueryEntidadRelaciones = Quitar_Entity(whereQueryEntidadRelaciones);
                    SustituirFuncionPorValor(ref whereQueryEntidadRelaciones);

                    /// Se carga la necesidad que corresponda a partir de las condiciones de filtro construidas (whereQueryEntidadRelaciones).
                    string sql = "select id_necesidad from Necesidades Nesd \r\n" +
                        "INNER JOIN GrupoNecesidades GrpNesd ON Nesd.ID_GrupoNecesidades = GrpNesd.ID_GrupoNecesidades \r\n" +
                        "where " + whereQueryEntidadRelaciones + " Order by GrpNesd.Orden,Nesd.Orden";

                    List<int> idNecesidades = necesidadesBL.ListaNecesidades(sql);

                    // A deferred need whose rule now returns no rows is uncovered. It is removed
                    // from the first material linked to it and from the temp table, and that
                    // material is dropped once it has no needs left.
                    if (idNecesidades.Count == 0)
                    {
                        // Find returns only the first material linked to the need. Any other
                        // material with the same need keeps its link.
                        MaterialDL materialDL = pLstmaterialesYaCargados.Find(itemMaterial => itemMaterial.LstMaterialNecesidadDL.Any(itemMN => itemMN.IdNecesidad == itemNecesidadDL.IdNecesidad));
                        if (materialDL != null)
                        {
                            materialDL.LstMaterialNecesidadDL.RemoveAll(item => item.IdNecesidad == itemNecesidadDL.IdNecesidad);
                            materialesBL.DeleteFromTempElementosMaterialesByIdNecesidad(itemNecesidadDL.IdNecesidad);
                            errores.Append(string.Format("   Eliminar Necesidad no cubierta: {0}{1}", itemNecesidadDL.IdNecesidad, Environment.NewLine));

                            if (materialDL.LstMaterialNecesidadDL.Count == 0)
                            {
                                pLstmaterialesYaCargados.Remove(materialDL);
                            }
                        }
                    }
                }
            }
        }

        private List<NecesidadDL> QuitarNecesidadesIncompatiblesNoCompuestos(List<NecesidadDL> pListNecesidades)
        {
            // The result starts as a copy of the input and only loses entries, so ordering is
            // kept.
            List<NecesidadDL> ListNecesidadesDef = new List<NecesidadDL>(pListNecesidades);
            pListNecesidades = pListNecesidades.FindAll(m => m.Compuesta);
            if (pListNecesidades == null || pListNecesidades.Count.Equals(0))
                return ListNecesidadesDef;
            NecesidadesBL necesidadesBL = new NecesidadesBL();
            foreach (var itemNecesidadDL in pListNecesidades)
            {
                // Skips a composite need that an earlier composite need already removed as
                // incompatible. Its own incompatibilities then do not apply, so the outcome
                // depends on list order.
                if (ListNecesidadesDef.Find(m => m.IdNecesidad == itemNecesidadDL.IdNecesidad) != null)
                {
                    List<NecesidadIncompatibleDL> lstNecesidadesInc = necesidadesBL.GetNecesidadesIncompatibles(itemNecesidadDL.IdNecesidad);
                    if (lstNecesidadesInc != null && lstNecesidadesInc.Count > 0)
                        foreach (var itemNecesidadIncompatibleDL in lstNecesidadesInc)
                        {
                            ListNecesidadesDef.RemoveAll(m => m.IdNecesidad == itemNecesidadIncompatibleDL.ID_NecesidadIncompatible);
                        }
                }
            }
            return ListNecesidadesDef;
        }

        public List<MaterialDL> ObtenerMaterialesProyecto(List<NecesidadDL> plstNecesidades, List<TVPEntidadValorDL> pEntidadesValorPreferente,
            bool insertar)
        {
            List<MaterialDL> pLstMaterialesDL = new List<MaterialDL>();
            NecesidadesBL necesidadesBL = new NecesidadesBL();
            // The relations table is reloaded and the temp table emptied only when inserting.
            // Otherwise the table already loaded in dtEntidadRelacionesQuery is used.
            if (insertar)
            {
                cargarDTEntidadRelacionesQuery();
                materialesBL.VaciarTempElementosMateriales();
            }
            List<MaterialDL> lstMaterialesCarga = materialesBL.CargarListaMaterialesDeNecesidades(plstNecesidades);
            /// Se inserta los materiales a la lista
            pLstMaterialesDL.AddRange(lstMaterialesCarga.Where(lMateriales => lMateriales.LstMaterialNecesidadDL.Any(lMaterialnecesidad => lMaterialnecesidad.Cubierto)));
            /// Se cargan los materiales asociados a cada necesidad del proyecto.
            /// En la relaci√≥n entre necesidad y material vendr√° el whereQuery del grupo de condiciones que se deber√° cumplir para que el material caracterice la necesidad.
            List<NecesidadDL> listNecesidadSinMaterial = new List<NecesidadDL>();
            StringBuilder sbLista = new StringBuilder(20000);
            int index = 0;
            string whereQueryEntidadRelaciones = "";
            foreach (var itemNecesidadDL in plstNecesidades)
            {
                whereQueryEntidadRelaciones = string.Empty;
                DataRow[] result = dtEntidadRelacionesQuery.Select(string.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}",
                    itemNecesidadDL.IdNecesidad, Convert.ToInt32(Enums.TipoRelacionEnum.Material)));
                if (result.GetLength(0) > 0 && result[0]["whereQuery"].ToString() != "")
                {
                    whereQueryEntidadRelaciones = result[0]["whereQuery"].ToString();
                    /// Si contiene la variable "dimEdificioValida" indica que en la posterior query tenemos que saltar este material, en caso de estar
                    /// marcado con la propiedad de "saltopresupuesto"
                    {
                        // Only conditions that mention dimEdificioValida go through
                        // SaltaMateriales, before any placeholder is replaced.
                        if (whereQueryEntidadRelaciones.Contains("dimEdificioValida"))
                        {
                            whereQueryEntidadRelaciones = SaltaMateriales(whereQueryEntidadRelaciones, lstMaterialesCarga, pEntidadesValorPreferente, plstNecesidades);
                        }
                        /// Se procesan las funciones integradas en la condici√≥n de filtro de la manera habitual
                        /// En el caso de que no se utilicen funciones, la query whereCondition teniendo en cuenta que el campo calculado
                        /// de ID_Material ya formar√° parte de la condici√≥n en la SP de consulta (WHERE MaterialesNecesidades.ID_Material = M.ID_Material OR)

                        foreach (var item in pEntidadesValorPreferente)
                        {
                            whereQueryEntidadRelaciones = whereQueryEntidadRelaciones.Replace("Entity" + item.IDEntidad.ToString() + ".ID_Valor", item.IDValorPreferente.ToString())
                                .Replace("Entity" + item.IDEntidad.ToString() + ".Valor", item.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
                        }
                        whereQueryEntidadRelaciones = Quitar_Entity(whereQueryEntidadRelaciones);

                        //////////////////////////////
                        ///NUMERO DE NECESIDADES CONDICIONADAS DE MATERIAL
                        index = whereQueryEntidadRelaciones.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                        sbLista.Clear();
                        while (index != -1)
                        {
                            sbLista.Append(whereQueryEntidadRelaciones.Substring(0, index));
                            whereQueryEntidadRelaciones = Necesidades_ID_Valor(whereQueryEntidadRelaciones.Substring(index), plstNecesidades);
                            index = whereQueryEntidadRelaciones.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                        }
                        whereQueryEntidadRelaciones = sbLista.ToString() + whereQueryEntidadRelaciones;
                        //////////////////////////////
                        ///NUMERO DE MATERIALES CONDICIONADOS A OTROS MATERIALES
                        index = whereQueryEntidadRelaciones.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                        sbLista.Clear();
                        while (index != -1)
                        {
                            sbLista.Append(whereQueryEntidadRelaciones.Substring(0, index));
                            whereQueryEntidadRelaciones = Material_ID_Valor(whereQueryEntidadRelaciones.Substring(index), pLstMaterialesDL);
                            index = whereQueryEntidadRelaciones.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                        }
                        whereQueryEntidadRelaciones = sbLista.ToString() + whereQueryEntidadRelaciones;


                        SustituirFuncionPorValor(ref whereQueryEntidadRelaciones);

                        /// Se cargan los materiales que correspondan a partir de las condiciones de filtro construidas (whereQueryEntidadRelaciones).
                        string sql = @"Select ID_Material from MaterialesNecesidades mn where mn.id_necesidad = " + itemNecesidadDL.IdNecesidad +
                            " and " + whereQueryEntidadRelaciones + " order by OrdenMaterial";

                        List<int> idMateriales = necesidadesBL.ListaNecesidades(sql);
                        if (idMateriales.Count > 0)
                        { /// Si existe material cubierto mediante la/s regla/s de filtro, se enlaza ese material con la necesidad.
                            for (int i = 0; i < idMateriales.Count; i++)
                            {
                                // The loaded material must match both the id and this need. A
                                // material loaded for another need is not linked here.
                                MaterialDL pMaterialDL = lstMaterialesCarga.Find(m => m.ID_Material == idMateriales[i] && m.ID_NecesidadMaterial == itemNecesidadDL.IdNecesidad);
                                if (pMaterialDL != null)
                                {
                                    pLstMaterialesDL.Add(pMaterialDL);
                                    errores.Append(string.Format("   Necesidad: {0} / Material cubierto por Reglas: {1}{2}", itemNecesidadDL.IdNecesidad, idMateriales[i], Environment.NewLine));
                                }
                            }
                        }
                        else
                        {
                            // A need whose rule matches no material is only logged.
                            // listNecesidadSinMaterial is filled but not returned.
                            listNecesidadSinMaterial.Add(itemNecesidadDL);
                            errores.Append(string.Format("   Necesidad: {0} cubierta sin material {1}", itemNecesidadDL.IdNecesidad, Environment.NewLine));
                        }
                    }
                }
                else
                {
                    errores.Append(string.Format("   Necesidad cubierta sin Reglas para obtener su material: {0}{1}", itemNecesidadDL.IdNecesidad, Environment.NewLine));
                }
            }
            return pLstMaterialesDL;
        }
    }
}
