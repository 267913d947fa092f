/*
 * Turns rule strings stored in a relations table into SQL filters that pick texts, drawings and
 * schemas for a set of materials, and also works out transformer count and total power from the
 * centre's configuration values. Each lookup method first calls cargarDTEntidadRelacionesQuery and
 * then reads the matching row's whereQuery from dtEntidadRelacionesQuery. It then rewrites the
 * rule's placeholders in a fixed order: entity values, element features, needs, material needs and
 * functions. The finished filter is passed to the text, drawing or schema business class. Progress
 * and gaps are appended to the shared errores builder, and drawings and schemas are written back
 * onto the MaterialDL objects passed in.
 */
using LanvoTor;
using TorsaLia;
using NorveVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Globalization;
using ObsaVio;

namespace LanvoTor
{
    public partial class EntidadRelacionesQueryBL
    {
        /// <summary>Calcula la potencia total sumando la potencia de todos los 
        /// trafos que forman el centro</summary>
        public double pot_tot(List<TVPEntidadValorDL> pEntidadesValorPreferente)
        {
            // The transformer count decides how many extra power entries (T2 to T4) are added on
            // top of T1.
            double potencia = 0;
            int nTansfos = num_trafos(pEntidadesValorPreferente);
            // T1 power is only counted when a centre-type entry exists and its preferred value is
            // not 653; otherwise the total starts at zero.
            int indexTipoCentro = pEntidadesValorPreferente.FindIndex(x => x.IDEntidad == Constantes.idTipodeCentro);
            if (indexTipoCentro != -1 && pEntidadesValorPreferente[indexTipoCentro].IDValorPreferente != 653)
            {
                if (pEntidadesValorPreferente.FindIndex(x => x.IDEntidad == Constantes.idPotenciaT1) != -1)
                {
                    potencia = pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idPotenciaT1).FirstOrDefault().ValorNumerico;
                }
            }
            // Example: with 3 transformers, T1=400, T2=250 and T3=250, the result is 900. If the
            // centre-type entry is missing, T1 is skipped and the result is 500. Counts of 0, 1 or
            // above 4 add nothing beyond T1.
            switch (nTansfos)
            {
                // Every required power entry must be present before any is added, so a missing T4
                // leaves the total at T1 alone even when T2 and T3 exist.
                case 4:
                   
                    if (pEntidadesValorPreferente.FindIndex(x => x.IDEntidad == Constantes.idPotenciaT2) != -1)
                    {
                        if (pEntidadesValorPreferente.FindIndex(x => x.IDEntidad == Constantes.idPotenciaT3) != -1)
                        {
                            if (pEntidadesValorPreferente.FindIndex(x => x.IDEntidad == Constantes.idPotenciaT4) != -1)
                            {
                                potencia += pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idPotenciaT2).FirstOrDefault().ValorNumerico;
                                potencia += pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idPotenciaT3).FirstOrDefault().ValorNumerico;
                                potencia += pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idPotenciaT4).FirstOrDefault().ValorNumerico;
                            }
                        }
                    }
                    break;

                case 3:
                    if (pEntidadesValorPreferente.FindIndex(x => x.IDEntidad == Constantes.idPotenciaT2) != -1)
                    {
                        if (pEntidadesValorPreferente.FindIndex(x => x.IDEntidad == Constantes.idPotenciaT3) != -1)
                        {
                            potencia += pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idPotenciaT2).FirstOrDefault().ValorNumerico;
                            potencia += pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idPotenciaT3).FirstOrDefault().ValorNumerico;
                        }
                    }
                    break;
                // Each FirstOrDefault in this switch follows a FindIndex check on the same id, so
                // it never returns null here.
                case 2:
                    if (pEntidadesValorPreferente.FindIndex(x => x.IDEntidad == Constantes.idPotenciaT2) != -1)
                    {
                        potencia += pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idPotenciaT2).FirstOrDefault().ValorNumerico;
                    }
                    break;

            }

            // The power values are added as stored, with no unit conversion or rounding.
            return potencia;
        }

        /// <summary>Devuelve los trafos que forman el centro
        /// </summary>
        public int num_trafos(List<TVPEntidadValorDL> pEntidadesValorPreferente, bool incluirReserva = true)
        {
            // The count is the sum of the ValorNumerico of the matching entries, truncated to int.
            // For example, 2 transformers plus 1 in reserve gives 3, or 2 when incluirReserva is
            // false. pot_tot uses the default, which includes reserve units.
            if (incluirReserva)
            {
                return (int)pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idEntidadTrafo
                || x.IDEntidad == Constantes.idEntidadReservaTrafo).Sum(x => x.ValorNumerico);
            }
            else
                return (int)pEntidadesValorPreferente.Where(x => x.IDEntidad == Constantes.idEntidadTrafo).Sum(x => x.ValorNumerico);
		}

        /// <summary>Relaciones con textos</summary>
        /// <param name="pEntidadesValorPreferente">Valores de la configuración del centro</param>
		public List<TextoDL> ObtenerTextosDeMateriales(List<TextoDL> pLstTextos, List<MaterialDL> pLstMateriales
            , List<TVPEntidadValorDL> pEntidadesValorPreferente, List<NecesidadPropiedades> lstNecesidadPropiedades = null)
        {
            // A null or empty material list returns an empty list before the relations table is
            // loaded and before anything is logged.
            List<TextoDL> lstTextosDevuelta = new List<TextoDL>();

            if (pLstMateriales == null || pLstMateriales.Count.Equals(0))
            {
                return lstTextosDevuelta;
            }
            // The relations table must be loaded before the Select calls below read
            // dtEntidadRelacionesQuery.
            cargarDTEntidadRelacionesQuery();

            // Collects each distinct need (by IdNecesidad, excluding 0) across all materials,
            // skipping materials with a null need list; Necesidades_ID_Valor later resolves
            // placeholders against this set.
            List<NecesidadDL> lstNecesidades = new List<NecesidadDL>();
            foreach (MaterialDL itemMaterial in pLstMateriales)
            {
                if (itemMaterial.LstMaterialNecesidadDL != null)
                {
                    foreach (MaterialNecesidadDL itemMaterialNecesidad in itemMaterial.LstMaterialNecesidadDL.Where(m => 
                    m.NecesidadDL.IdNecesidad != 0))
                    {
                        if (lstNecesidades.Find(delegate (NecesidadDL n)
                                 {
                                     return n.IdNecesidad == itemMaterialNecesidad.NecesidadDL.IdNecesidad;
                                 }) == null)
                        {
                            lstNecesidades.Add(itemMaterialNecesidad.NecesidadDL);
                        }
                    }
                }
            }

            // Each pair records a text id and whether it had a non-empty rule (1) or not (0), and
            // is used only for the log at the end.
            var listTextos = new List<KeyValuePair<int, int>>();
            TextosBL textosBL = new TextosBL();
            StringBuilder sbTextosQuery = new StringBuilder();
            var txtsQueryPasar = new StringBuilder(20000);
            int index = 0;
            string sqlTextosQuery = "";
            // Builds a single filter that covers every requested text. A text with a rule
            // contributes "rule or (ID_Texto=id)", and one without contributes "ID_Texto=id". The
            // pieces are joined with " or ", so one query fetches every text.
            foreach (TextoDL textoDL in pLstTextos)
            {
                sqlTextosQuery = "";
                // Only the first matching row's whereQuery is used if several rows share the text
                // id and relation type.
                DataRow[] drr = dtEntidadRelacionesQuery.Select(string.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}"
                    , textoDL.ID_Texto, (int)Enums.TipoRelacionEnum.RelacionTextoConMaterial));
                if (drr.Length > 0 && drr[0]["whereQuery"].ToString() != "")
                {
                    listTextos.Add(new KeyValuePair<int, int>(textoDL.ID_Texto, 1));
                    sqlTextosQuery = drr[0]["whereQuery"].ToString();
                }
                else
                {
                    listTextos.Add(new KeyValuePair<int, int>(textoDL.ID_Texto, 0));
                } if (sqlTextosQuery.Length > 0)
                {
                    // Example: text 5 with the rule "Entity12.ID_Valor = 3" becomes
                    // "Entity12.ID_Valor = 3 or (ID_Texto=5)". A following text 7 with no rule
                    // makes the whole filter "… or (ID_Texto=5) or ID_Texto=7".
                    sqlTextosQuery = sqlTextosQuery + " or (ID_Texto=" + textoDL.ID_Texto + ")";
                }
                else
                {
                    sqlTextosQuery = "ID_Texto=" + textoDL.ID_Texto;
                }
                // The first piece is appended without a leading " or " so the combined filter
                // starts with a condition.
                if (sbTextosQuery.Length == 0)
                {
                    sbTextosQuery.Append(sqlTextosQuery);
                }
                else
                {
                    sbTextosQuery.Append(" or " + sqlTextosQuery);
                }

            }
            // From here on, the placeholders in the combined filter are replaced in steps, and
            // each step works on the output of the previous one.
            sqlTextosQuery = sbTextosQuery.ToString();

            // "EntityN.ID_Valor" becomes the preferred value id and "EntityN.Valor" becomes the
            // number with two decimals in invariant culture. For example, 250 becomes "250.00", so
            // the SQL always gets a dot as decimal separator.
            foreach (TVPEntidadValorDL itemEntidadValor in pEntidadesValorPreferente)
            {
                sqlTextosQuery = sqlTextosQuery
                    .Replace("Entity" + itemEntidadValor.IDEntidad + ".ID_Valor", itemEntidadValor.IDValorPreferente.ToString())
                    .Replace("Entity" + itemEntidadValor.IDEntidad + ".Valor", itemEntidadValor.ValorNumerico.ToString("0.00",
                    System.Globalization.CultureInfo.InvariantCulture));
            }
            // Entity placeholders that no configuration value matched are handed to Quitar_Entity
            // after substitution, so they must not be removed before this loop.
            sqlTextosQuery = Quitar_Entity(sqlTextosQuery);
            SustituirElementoCaract(ref sqlTextosQuery, pLstMateriales, Enums.TipoRelacionEnum.RelacionTextoConMaterial);

            // The search is case-insensitive. Each found occurrence splits the string: the text
            // before it is kept in txtsQueryPasar and the rest goes to Necesidades_ID_Valor.
            index = sqlTextosQuery.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
            txtsQueryPasar.Clear();
            // The loop only ends if the helper's result no longer contains the token at the
            // position it starts from, so that helper must consume or replace each occurrence it
            // is given.
            while (index != -1)
            {
                txtsQueryPasar.Append(sqlTextosQuery.Substring(0, index));
                sqlTextosQuery = Necesidades_ID_Valor(sqlTextosQuery.Substring(index), lstNecesidades);
                index = sqlTextosQuery.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
            }
            sqlTextosQuery = txtsQueryPasar.ToString() + sqlTextosQuery;

            // Same split-and-rewrite pattern as above, for material placeholders resolved against
            // the material list.
            index = sqlTextosQuery.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
            txtsQueryPasar.Clear();
            while (index != -1)
            {
                txtsQueryPasar.Append(sqlTextosQuery.Substring(0, index));
                sqlTextosQuery = Material_ID_Valor(sqlTextosQuery.Substring(index), pLstMateriales);
                index = sqlTextosQuery.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
            }

            sqlTextosQuery = txtsQueryPasar.ToString() + sqlTextosQuery;
            // Material-need placeholders are substituted first and any left over are then handed
            // to Quitar_MaterialNeces.
            sqlTextosQuery = Sustituir_MaterialNeces(sqlTextosQuery, pLstMateriales);
            sqlTextosQuery = Quitar_MaterialNeces(sqlTextosQuery);


            // Property placeholders are resolved from the optional need-properties list, which may
            // be null when the caller does not pass it.
            SustituirPropiedadMaterial(ref sqlTextosQuery, lstNecesidadPropiedades);

            //reemplazar familias
            SustituirFamiliaNecesidad(ref sqlTextosQuery, pLstMateriales);

            // Function placeholders are evaluated last, after every other substitution has
            // produced concrete values.
            SustituirFuncionPorValor(ref sqlTextosQuery);

            // One database call fetches all texts matched by the combined filter.
            List<TextoDL> lstTextos = textosBL.ObtenerTextos(sqlTextosQuery);
            if (lstTextos.Count > 0)
            {
                // The union with TextoDLComparer removes duplicate texts according to that
                // comparer.
                lstTextosDevuelta = lstTextosDevuelta.Union(lstTextos, new TextoDLComparer()).ToList();
            }

            index = 0;
            // Logs one line per requested text. The name is "?" when the text did not come back,
            // and " (0 reglas)" is added when it had no rule.
            foreach (KeyValuePair<int, int> item in listTextos)
            {
                index = lstTextos.FindIndex(x => x.ID_Texto == item.Key);
                if (index == -1)
                {
                    errores.Append("Texto (" + item.Key + ") ?"
                        + (item.Value == 0 ? " (0 reglas)" : "") + Environment.NewLine);
                }
                else
                {
                    errores.Append("Texto (" + item.Key + ") " + lstTextos[index].NombreTexto
                        + (item.Value == 0 ? " (0 reglas)" : "") + Environment.NewLine);
                }
            }
            return lstTextosDevuelta;
        }

		/// <summary>
		/// Assigns drawings to each material that has a non-zero TipoEsquema. It uses the drawing
		/// rule when one exists and yields results, and otherwise falls back to the drawing name
		/// stored on the material. Results are written into each material's PlanosDL and nothing is
		/// returned.
		/// </summary>
		public void ObtenerPlanosDeMateriales(List<MaterialDL> pLstMateriales
            , List<TVPEntidadValorDL> pEntidadesValorPreferente)
        {
            // A null or empty material list returns without loading the table or logging anything.
            if (pLstMateriales == null || pLstMateriales.Count.Equals(0))
            {
                return;
            }
            cargarDTEntidadRelacionesQuery();

            // Unlike the text lookup, this loop needs every material's LstMaterialNecesidadDL to
            // be non-null.
            List<NecesidadDL> lstNecesidades = new List<NecesidadDL>();
            foreach (MaterialDL itemMaterial in pLstMateriales)
            {
                foreach (MaterialNecesidadDL itemMaterialNecesidad in itemMaterial.LstMaterialNecesidadDL
                    .Where(m => m.NecesidadDL.IdNecesidad != 0))
                {
                    if (lstNecesidades.Find(delegate (NecesidadDL n)
                             {
                                 return n.IdNecesidad == itemMaterialNecesidad.NecesidadDL.IdNecesidad;
                             }) == null)
                    {
                        lstNecesidades.Add(itemMaterialNecesidad.NecesidadDL);
                    }
                }
            }

            PlanosBL planoBL = new PlanosBL();
            StringBuilder txtsQueryPasar = new StringBuilder();
            int index = 0;
            string sqlPlanosQuery = "";
            foreach (MaterialDL itemMaterialDL in pLstMateriales)
            {
                // A material whose TipoEsquema is 0 is skipped entirely, is not logged and keeps
                // whatever PlanosDL it already had.
                if (itemMaterialDL.TipoEsquema == 0)
                {
                    continue;
                }
                DataRow[] drr = dtEntidadRelacionesQuery.Select(string.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}"
                        , itemMaterialDL.ID_Material, (int)Enums.TipoRelacionEnum.RelacionMaterialConPlano));

                // Starts this material's log line. Each branch below finishes it with drawing
                // names, a fixed drawing or "sin planos".
                errores.Append("Necesidad/Material: " + itemMaterialDL.ID_NecesidadMaterial + "/"
                        + itemMaterialDL.ID_Material + " " + itemMaterialDL.Nombre_Material);

                //Si no hay relación ya sabemos que el material tendrá un plano que tenemos guardado en el propio material
                if (!(drr.Length > 0 && drr[0]["whereQuery"].ToString() != ""))
                {
                    // A material with no rule, or with an empty one, gets its fixed drawing.
                    ObtenerPlanoFijo(pLstMateriales, itemMaterialDL);
                    continue;
                }
                // Each material starts from its own rule string, so substitutions never carry over
                // from the previous material.
                sqlPlanosQuery = drr[0]["whereQuery"].ToString();
                foreach (TVPEntidadValorDL itemEntidadValor in pEntidadesValorPreferente)
                {
                    sqlPlanosQuery = sqlPlanosQuery
                        .Replace("Entity" + itemEntidadValor.IDEntidad + ".ID_Valor", itemEntidadValor.IDValorPreferente.ToString())
                        .Replace("Entity" + itemEntidadValor.IDEntidad + ".Valor", itemEntidadValor.ValorNumerico
                        .ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
                }
                sqlPlanosQuery = Quitar_Entity(sqlPlanosQuery);

                // An empty result from ImporteElementoCaract means the rule cannot be applied, so
                // the fixed drawing is used instead.
                sqlPlanosQuery = ImporteElementoCaract(sqlPlanosQuery, itemMaterialDL);
                if (sqlPlanosQuery.Equals(string.Empty))
                {
                    ObtenerPlanoFijo(pLstMateriales, itemMaterialDL);
                    continue;
                }

                // The material-need id is substituted before the Necesidades loop because
                // "Necesidades.ID_Valor" is a case-insensitive substring of
                // "MaterialesNecesidades.ID_Valor", and that loop would otherwise match inside the
                // longer token.
                if (itemMaterialDL.ID_NecesidadMaterial != 0)
                {
                    sqlPlanosQuery = sqlPlanosQuery.Replace("MaterialesNecesidades.ID_Valor"
                    , itemMaterialDL.ID_NecesidadMaterial.ToString());
                }

                sqlPlanosQuery = Sustituir_MaterialNeces(sqlPlanosQuery, pLstMateriales);

                // "pNecesidad" takes the id of the material's first need entry, so the list must
                // have at least one element here.
                sqlPlanosQuery = sqlPlanosQuery
                    .Replace("pNecesidad", itemMaterialDL.LstMaterialNecesidadDL[0].IdNecesidad.ToString());

                // Same split-and-rewrite loop as in the text lookup, run separately for each
                // material's filter.
                index = sqlPlanosQuery.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                txtsQueryPasar.Clear();
                while (index != -1)
                {
                    txtsQueryPasar.Append(sqlPlanosQuery.Substring(0, index));
                    sqlPlanosQuery = Necesidades_ID_Valor(sqlPlanosQuery.Substring(index), lstNecesidades);
                    index = sqlPlanosQuery.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                }
                sqlPlanosQuery = txtsQueryPasar.ToString() + sqlPlanosQuery;

                SustituirFuncionPorValor(ref sqlPlanosQuery);

                // Old drawings are cleared before the query, so a material that then falls back
                // with no stored drawing name ends up with an empty list.
                if (itemMaterialDL.PlanosDL != null) itemMaterialDL.PlanosDL.Clear();
                // A non-empty result replaces the material's drawing list and logs each name. An
                // empty result falls back to the fixed drawing.
                List<PlanoDL> lstPlanosEnvio = planoBL.ObtenerPlanos(sqlPlanosQuery);
                if (lstPlanosEnvio.Count > 0)
                {
                    itemMaterialDL.PlanosDL = lstPlanosEnvio;
                    foreach (PlanoDL itemPlano in lstPlanosEnvio)
                    {
                        errores.Append("; " + itemPlano.Nombre);
                    }
                    errores.Append(Environment.NewLine);
                }
                else {
                    ObtenerPlanoFijo(pLstMateriales, itemMaterialDL);
                }
            }
        }
        /// <summary>
        /// Builds a single drawing from the material's own Plano name, with no insertion point, and
        /// logs it. When Plano is null it only logs "sin planos" and leaves PlanosDL unchanged.
        /// </summary>
        private void ObtenerPlanoFijo(List<MaterialDL> pLstMateriales, MaterialDL itemMaterialDL)
        {
            PlanoDL pl;
            if (itemMaterialDL.Plano != null)
            {
                pl = new PlanoDL();
                pl.Nombre = itemMaterialDL.Plano;
                pl.PuntoInsercion = null;
                List<PlanoDL> lstPl = new List<PlanoDL>();
                lstPl.Add(pl);
                // The list is assigned to the material being processed.
                itemMaterialDL.PlanosDL = lstPl;

                errores.Append("; Plano = " + pl.Nombre
                   + Environment.NewLine);
            }
            else
            {
                errores.Append("; sin planos" + Environment.NewLine);
            }
        }


        /// <summary>
        /// Wraps a single material in a list and runs the batch schema lookup. That method returns
        /// the same list, so the result is pMaterial itself with EsquemaDL set. An empty MaterialDL
        /// is returned only if the batch method returns null or an empty list.
        /// </summary>
        public MaterialDL ObtenerEsquemaDeMaterial(MaterialDL pMaterial, List<TVPEntidadValorDL> pEntidadesValorPreferente)
        {
            MaterialDL materialDLDevuelta = new MaterialDL();
            List<MaterialDL> lstMateriales = new List<MaterialDL>();
            lstMateriales.Add(pMaterial);
            lstMateriales = ObtenerEsquemasDeMateriales(lstMateriales, pEntidadesValorPreferente);
            if (lstMateriales != null && lstMateriales.Count > 0) {
                materialDLDevuelta = lstMateriales[0];
            }
            return materialDLDevuelta;
        }

        /// <summary>Busca y sustituye los measurements de las relaciones
        /// y devuelve el MaterialDL con el texto del measurement en el Esquema
        /// </summary>
        public List<MaterialDL> ObtenerEsquemasDeMateriales(List<MaterialDL> pLstMateriales, List<TVPEntidadValorDL> pEntidadesValorPreferente)
        {
            // The section header is logged before the empty-input check, so it appears even when
            // no materials are given.
            errores.Append("// Calculo Reglas Esquemas" + Environment.NewLine);

            if (pLstMateriales == null || pLstMateriales.Count.Equals(0))
            {
                return pLstMateriales;
            }
            cargarDTEntidadRelacionesQuery();

            // The same distinct-need collection as in the drawing lookup, and it also needs
            // non-null need lists.
            List<NecesidadDL> lstNecesidades = new List<NecesidadDL>();
            foreach (MaterialDL itemMaterial in pLstMateriales)
            {
                foreach (MaterialNecesidadDL itemMaterialNecesidad in itemMaterial.LstMaterialNecesidadDL
                    .Where(m => m.NecesidadDL.IdNecesidad != 0))
                {
                    if (lstNecesidades.Find(delegate (NecesidadDL n)
                             {
                                 return n.IdNecesidad == itemMaterialNecesidad.NecesidadDL.IdNecesidad;
                             }) == null)
                    {
                        lstNecesidades.Add(itemMaterialNecesidad.NecesidadDL);
                    }
                }
            }

            EsquemasBL esquemasBL = new EsquemasBL();
            StringBuilder txtsQueryPasar = new StringBuilder();
            int index = 0;
            string sqlEsquemasQuery = "";
            foreach (MaterialDL itemMaterialDL in pLstMateriales)
            {
                // Materials with TipoEsquema 0 are skipped, and their EsquemaDL is left untouched.
                if (itemMaterialDL.TipoEsquema == 0)
                {
                    continue;
                }
                DataRow[] drr = dtEntidadRelacionesQuery.Select(string.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}"
                    , itemMaterialDL.ID_Material, (int)Enums.TipoRelacionEnum.RelacionMaterialConEsquema));
                // With no rule, the material keeps its current EsquemaDL, and the gap is logged
                // only when the material already names a schema.
                if (drr.Length <= 0 || drr[0]["whereQuery"].ToString() == "")
                {
                    if (itemMaterialDL.Esquema != null){
                        errores.Append(" - Esquema sin Reglas: " + itemMaterialDL.Esquema
                            + " del Material " + itemMaterialDL.ID_Material
                            + Environment.NewLine);
                    }
                    continue;
                }
                // Substitution follows the same order as for drawings: entities, then element
                // features with this material as context, then material needs and needs.
                sqlEsquemasQuery = drr[0]["whereQuery"].ToString();
                foreach (TVPEntidadValorDL itemEntidadValor in pEntidadesValorPreferente)
                {
                    sqlEsquemasQuery = sqlEsquemasQuery
                        .Replace("Entity" + itemEntidadValor.IDEntidad + ".ID_Valor", itemEntidadValor.IDValorPreferente.ToString())
                        .Replace("Entity" + itemEntidadValor.IDEntidad + ".Valor", itemEntidadValor.ValorNumerico
                        .ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
                }
                sqlEsquemasQuery = Quitar_Entity(sqlEsquemasQuery);

                // SustituirElementoCaract can empty the filter, and in that case the material is
                // skipped with no query and no change to EsquemaDL.
                SustituirElementoCaract(ref sqlEsquemasQuery, pLstMateriales, Enums.TipoRelacionEnum.RelacionMaterialConEsquema, itemMaterialDL);
                if (sqlEsquemasQuery.Equals(string.Empty))
                {
                    continue;
                }

                // As with drawings, this replacement must come before the Necesidades loop so the
                // longer token is not split by it.
                if (itemMaterialDL.ID_NecesidadMaterial != 0)
                {
                    sqlEsquemasQuery = sqlEsquemasQuery.Replace("MaterialesNecesidades.ID_Valor"
                    , itemMaterialDL.ID_NecesidadMaterial.ToString());
                }

                sqlEsquemasQuery = Quitar_Entity(sqlEsquemasQuery);
                sqlEsquemasQuery = Quitar_MaterialesNecesidades(sqlEsquemasQuery);
                sqlEsquemasQuery = Sustituir_MaterialNeces(sqlEsquemasQuery, pLstMateriales);

                index = sqlEsquemasQuery.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                txtsQueryPasar.Clear();
                while (index != -1)
                {
                    txtsQueryPasar.Append(sqlEsquemasQuery.Substring(0, index));
                    sqlEsquemasQuery = Necesidades_ID_Valor(sqlEsquemasQuery.Substring(index), lstNecesidades);
                    index = sqlEsquemasQuery.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                }
                sqlEsquemasQuery = txtsQueryPasar.ToString() + sqlEsquemasQuery;

                // An empty filter at this point also skips the material instead of sending an
                // empty query.
                if (sqlEsquemasQuery.Equals(string.Empty))
                {
                    continue;
                }

                // Functions are evaluated only after all placeholders are resolved, right before
                // the query.
                SustituirFuncionPorValor(ref sqlEsquemasQuery);

                // Only one schema is fetched per material, unlike drawings, where a list is
                // stored.
                EsquemaDL esquemaResultado = esquemasBL.ObtenerEsquemaPresupuesto(sqlEsquemasQuery);
                // The result, including null, goes to the first entry with the same
                // ID_NecesidadMaterial and ID_Material. That entry is this material unless an
                // earlier entry shares both ids. A null result therefore clears any previous
                // schema.
                pLstMateriales.Where(m => m.ID_NecesidadMaterial == itemMaterialDL.ID_NecesidadMaterial
                    && m.ID_Material == itemMaterialDL.ID_Material).First().EsquemaDL = esquemaResultado;
                
                // Only schemas that were found are logged, so a rule that matched nothing leaves
                // no trace in errores.
                if (esquemaResultado != null)
                {
                    errores.Append(" - Esquema con Reglas: " + esquemaResultado.Esquema
                       + " del Material " + esquemaResultado.ID_Material
                       + Environment.NewLine);
                }
            }
            // The input list is returned with its materials updated in place, and no new list is
            // created.
            return pLstMateriales;
        }


    }
}
