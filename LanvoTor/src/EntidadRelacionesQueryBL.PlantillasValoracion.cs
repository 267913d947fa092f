/*
 * Fills in a material's characteristics by rewriting the material's stored rule condition and
 * querying with it. The rule condition is SQL WHERE text with placeholder tokens. The public entry
 * loads the material's base characteristics, takes its CompuestoAR rule text from
 * dtEntidadRelacionesQuery, and puts values from the budget materials, their needs and the
 * preferred entity values into the placeholders. Any OR term that still holds an unresolved
 * placeholder is then dropped, and the merged result is written back onto the material. The
 * helpers share the class-level errores builder, where each unresolved token is logged as a "name
 * = ?" line. Substitution must run before removal, or resolvable terms would be dropped as well.
 */
using GalleRel;
using NorveVia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using TipoRelacionEnum = ObsaVio.Enums.TipoRelacionEnum;


namespace LanvoTor
{
    public partial class EntidadRelacionesQueryBL
    {
        #region Metodos relativos a las plantillas de valoración


        //ELEMENTO. ID_Material-Necesidad
        public void ObtenerCaracteristicasDeMaterialAlAñadir(MaterialDL pMaterial, int pNecesidad, List<TVPEntidadValorDL> pEntidadesValorPreferente, List<MaterialDL> pLstMaterialPresupuesto)
        {
            // Starts as the unfiltered base characteristics. The rule-filtered rows are appended
            // to it later and win over these when both exist.
            List<MaterialCaracteristicaDL> lstMaterialesCaracteristicas;
            string errores;

            // The characteristic loaders take a list, so the single material is wrapped in one.
            List<MaterialDL> lstMateriales = new List<MaterialDL>();
            lstMateriales.Add(pMaterial);
            // dtEntidadRelacionesQuery must be loaded before the Select below reads it.
            cargarDTEntidadRelacionesQuery();

            CaracteristicaBL objCaracteristicaBL = new CaracteristicaBL();
            ValoresBL objValoresBL = new ValoresBL();

            // The local string hides the class-level errores builder. Each loader writes its
            // messages here by ref, and they are then copied into this.errores.
            errores = "";
            // If the material has no CompuestoAR rule text, the method ends without assigning this
            // list, so pMaterial keeps whatever characteristics it already had.
            lstMaterialesCaracteristicas = objCaracteristicaBL.CargarCaracteristicasDeMateriales(lstMateriales, true, ref errores);
            this.errores.Append(errores);


            // DataTable.Select with a filter built from two integers returns the rule rows for
            // this material and relation type. Only the first row's whereQuery is used.
            DataRow[] rows = dtEntidadRelacionesQuery.Select(string.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}", pMaterial.ID_Material, Convert.ToInt32(TipoRelacionEnum.CompuestoAR)));
            if (rows.GetLength(0) > 0 && rows[0]["whereQuery"].ToString() != "")
            {
                string whereQuery = rows[0]["whereQuery"].ToString();
                // When the need id is 0, MaterialesNecesidades.ID_Valor stays in the text.
                // Quitar_MaterialesNecesidades then removes those terms and logs them.
                if (pMaterial.ID_NecesidadMaterial != 0)
                {
                    whereQuery = whereQuery.Replace("MaterialesNecesidades.ID_Valor", pMaterial.ID_NecesidadMaterial.ToString());
                }
                //Sustituimos el "Material.ID_Valor"
                int pos = whereQuery.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                StringBuilder buffer = new StringBuilder();

                // Material_ID_Valor gets the tail that starts at the placeholder and returns it
                // rewritten. The text before the placeholder moves into buffer, so each new search
                // only scans the rewritten tail. The loop runs until that tail holds no
                // placeholder.
                while (pos != -1)
                {
                    buffer.Append(whereQuery.Substring(0, pos));
                    whereQuery = Material_ID_Valor(whereQuery.Substring(pos), pLstMaterialPresupuesto);
                    pos = whereQuery.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                }
                // Joins the copied prefix and the rewritten tail back into one condition.
                whereQuery = buffer.ToString() + whereQuery;

                // The need id passed by the caller replaces the pNecesidad placeholder.
                whereQuery = whereQuery.Replace("pNecesidad", pNecesidad.ToString());
                // Turns each MaterialNeces{id}.ID_Valor into the id of a budget material that has
                // that need, or into 0 if none has it.
                whereQuery = Sustituir_MaterialNeces(whereQuery, pLstMaterialPresupuesto);

                //Sustituimos el "Necesidades.ID_Valor"
                List<NecesidadDL> lstNecesidades = new List<NecesidadDL>();
                // Collects the needs of all budget materials with no repeats by IdNecesidad,
                // keeping the first seen. Necesidades_ID_Valor resolves its placeholders against
                // this list.
                foreach (MaterialDL itemMaterial in pLstMaterialPresupuesto)
                {
                    foreach (MaterialNecesidadDL itemMaterialNecesidad in itemMaterial.LstMaterialNecesidadDL)
                    {
                        if (lstNecesidades.Find(item => item.IdNecesidad == itemMaterialNecesidad.NecesidadDL.IdNecesidad) == null)
                        {
                            lstNecesidades.Add(itemMaterialNecesidad.NecesidadDL);
                        }
                    }
                }
                foreach (TVPEntidadValorDL itemEntidadValor in pEntidadesValorPreferente)
                {
                    // Example: IDEntidad 5, IDValorPreferente 31 and ValorNumerico 2.456 turn
                    // Entity5.ID_Valor into 31 and Entity5.Valor into 2.46. The invariant culture
                    // keeps the decimal point inside the SQL text whatever the thread culture is.
                    whereQuery = whereQuery.Replace("Entity" + itemEntidadValor.IDEntidad.ToString() + ".ID_Valor", itemEntidadValor.IDValorPreferente.ToString())
                                           .Replace("Entity" + itemEntidadValor.IDEntidad.ToString() + ".Valor", itemEntidadValor.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
                }
                pos = whereQuery.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                buffer.Clear();
                while (pos != -1)
                {
                    // This skips occurrences that are the tail of MaterialesNecesidades.ID_Valor.
                    // In that token the match starts 10 characters in, right after "Materiales",
                    // so the whole token is copied to buffer unchanged. The pos check keeps
                    // Substring from starting before index 0.
                    if (pos >= "Materiales".Length && whereQuery.Substring(pos - "Materiales".Length, "Materiales".Length).Equals("Materiales", StringComparison.InvariantCultureIgnoreCase))
                    {
                        buffer.Append(whereQuery.Substring(0, pos + "Necesidades.ID_Valor".Length));
                        whereQuery = whereQuery.Substring(pos + "Necesidades.ID_Valor".Length);
                    }
                    else
                    {
                        buffer.Append(whereQuery.Substring(0, pos));
                        // Every other Necesidades.ID_Valor hands its tail to Necesidades_ID_Valor
                        // together with the list of distinct needs.
                        whereQuery = Necesidades_ID_Valor(whereQuery.Substring(pos), lstNecesidades);
                    }
                    pos = whereQuery.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                }
                whereQuery = buffer.ToString() + whereQuery;


                // Any Entity, MaterialNeces or MaterialesNecesidades reference still present has
                // no value. These calls drop the OR terms that hold them and log each token.
                whereQuery = Quitar_Entity(whereQuery);
                whereQuery = Quitar_MaterialNeces(whereQuery);
                whereQuery = Quitar_MaterialesNecesidades(whereQuery);
                // If every term was dropped there is nothing to query, and pMaterial is left
                // unchanged.
                if (whereQuery.Equals(string.Empty)) return;

                //eliminamos la funcion IIF y pillamos el valor universal.
                SustituirFuncionPorValor(ref whereQuery);

                // The loader overload takes the full clause, keyword included.
                whereQuery = " WHERE " + whereQuery;

                List<MaterialDL> lstMaterialesAux = new List<MaterialDL>();
                lstMaterialesAux.Add(pMaterial);

                errores = "";
                List<MaterialCaracteristicaDL> lstValoresCaractMaterial = objCaracteristicaBL.CargarCaracteristicasDeMateriales(lstMaterialesAux, whereQuery, ref errores);
                this.errores.Append(errores);

                //Hay que concatenar las caracteristicas con valores predeterminados y las q tienen ID_Valor.
                if (lstValoresCaractMaterial != null && lstValoresCaractMaterial.Count > 0)
                {
                    // The unfiltered load may return null, so a list is created before the rule
                    // rows are appended.
                    if (lstMaterialesCaracteristicas == null)
                    {
                        lstMaterialesCaracteristicas = new List<MaterialCaracteristicaDL>();
                    }
                    lstMaterialesCaracteristicas.AddRange(lstValoresCaractMaterial);
                }

                // Grouping keeps the groups in first-seen order, and Last picks the row added most
                // recently. Because the rule rows come after the base rows, a pair such as
                // material 10 with characteristic 3 found in both keeps the rule row. The merged
                // rows are then ordered by Orden_Caracteristica and filtered to this material.
                if (lstMaterialesCaracteristicas != null && lstMaterialesCaracteristicas.Count > 0)
                {
                    //Quitamos caracteristicas repetidas
                    lstMaterialesCaracteristicas = (from g in lstMaterialesCaracteristicas
                                                    group g by new { g.ID_Material, g.ID_Caracteristica } into g
                                                    select g.Last()).ToList();

                    //Filtramos las caracteristicas por Id de Material.
                    List<MaterialCaracteristicaDL> lstAux = lstMaterialesCaracteristicas
                                                     .OrderBy(item => item.Caracteristica.Orden_Caracteristica)
                                                     .Where(item => item.ID_Material == pMaterial.ID_Material).ToList();
                    // The material's list is replaced only when something matched. An empty result
                    // keeps its existing characteristics.
                    if (lstAux != null && lstAux.Count > 0)
                    {
                        pMaterial.LstMaterialCaracteristicaDL = lstAux;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the call straight to the data layer and returns its table as is.
        /// </summary>
        public DataTable ObtenerEntidadesDeReglasConFuncion(int id_funcion)
        {
            return objEntidadRelacionesQueryDAL.ObtenerEntidadesDeReglasConFuncion(id_funcion);
        }
        /// <summary>
        /// Settles each ElementoCaract{id}.&lt;field&gt; (list) condition in sql against the
        /// materials that carry characteristic id with an assigned element. A met condition becomes
        /// 1=1. An unmet one is cut out along with its OR term, and a sql left empty becomes 1=0.
        /// When pMaterial is given, only materials with the same need id count.
        /// </summary>
        private void SustituirElementoCaract(ref string sql, List<MaterialDL> pLstMateriales, TipoRelacionEnum tipoRelacion, MaterialDL pMaterial = null)
        {
            string cadenaElementos = "";
            int inicio = 0, fin = 0, pos = 0, punto = 0, idCaractiristicaABuscar = 0;
            string campoID_Sustituir = "";
            List<int> lstCaracteristicasAQuitarError = new List<int>();
            bool ValorOk;
            List<MaterialDL> lstMaterialAux = null;

            // campoID_Sustituir is only used when no material matches and there is no " not ". It
            // marks where the term to remove ends. Relation types not listed leave it empty.
            switch (tipoRelacion)
            {
                case TipoRelacionEnum.Elemento:
                    campoID_Sustituir = "ID_Valor";
                    break;
                case TipoRelacionEnum.ElementoAC:
                case TipoRelacionEnum.ElementoCATE:
                case TipoRelacionEnum.ElementoCAEN:
                    campoID_Sustituir = "ID_EntidadValor";
                    break;
                case TipoRelacionEnum.NecesidadAR:
                case TipoRelacionEnum.NecesidadME:
                    campoID_Sustituir = "ID_Necesidad";
                    break;
                case TipoRelacionEnum.CompuestoAR:
                    campoID_Sustituir = "Elementos";
                    break;
                case TipoRelacionEnum.ReglaAMA:
                    campoID_Sustituir = "Id_Regla";
                    break;
                case TipoRelacionEnum.MedicionTEAR:
                    campoID_Sustituir = "Id_Texto";
                    break;
                case TipoRelacionEnum.TEACCA:
                case TipoRelacionEnum.TEACTEVA:
                    campoID_Sustituir = "ID_Material";
                    break;
            }


            pos = sql.IndexOf("ElementoCaract", 0, StringComparison.InvariantCultureIgnoreCase);
            while (pos != -1)
            {
                // Example "ElementoCaract12.ID_Valor in (3,7)": punto is the dot, and the search
                // for "(" starts 4 characters past it, skipping ".ID_". fin is the ")", and after
                // the increment Substring(inicio, fin - inicio) yields "3,7".
                punto = sql.IndexOf(".", pos + "ElementoCaract".Length, StringComparison.InvariantCultureIgnoreCase);
                inicio = sql.IndexOf("(", punto + 4, StringComparison.InvariantCultureIgnoreCase);
                fin = sql.IndexOf(")", inicio + 1, StringComparison.InvariantCultureIgnoreCase);
                inicio++;

                // The id text must be numeric and fit in Int16, or Convert throws.
                idCaractiristicaABuscar = Convert.ToInt16(sql.Substring(pos + "ElementoCaract".Length, punto - pos - "ElementoCaract".Length));

                // A characteristic that was already logged skips the lookup. A null list marks
                // this case, so the error message below is not repeated.
                if (lstCaracteristicasAQuitarError.Contains(idCaractiristicaABuscar))
                {
                    lstMaterialAux = null;
                }
                else
                {
                    if (pMaterial == null)
                    {
                        lstMaterialAux = pLstMateriales.Where(material => material.LstMaterialCaracteristicaDL != null)
                            .SelectMany(material => material.LstMaterialCaracteristicaDL,
                                    (material, caracteristica) => new { material, caracteristica })
                            .Where(a => a.caracteristica.Caracteristica != null && a.caracteristica.Caracteristica.ElementoAsignado != null && a.caracteristica.ID_Caracteristica == idCaractiristicaABuscar)
                            .Select(a => a.material).ToList();
                    }
                    else
                    {
                        lstMaterialAux = pLstMateriales.Where(material => material.LstMaterialCaracteristicaDL != null && material.ID_NecesidadMaterial == pMaterial.ID_NecesidadMaterial)
                            .SelectMany(material => material.LstMaterialCaracteristicaDL,
                                    (material, caracteristica) => new { material, caracteristica })
                            .Where(a => a.caracteristica.Caracteristica != null && a.caracteristica.Caracteristica.ElementoAsignado != null && a.caracteristica.ID_Caracteristica == idCaractiristicaABuscar)
                            .Select(a => a.material).ToList();
                    }
                }

                //Si los elementos es null o no hay ningun elmento, no sustituimos y quitamos esa expresión
                if (lstMaterialAux == null || lstMaterialAux.Count == 0)
                {
                    // " not " is looked for only within 20 characters after the dot. This IndexOf
                    // overload is case-sensitive, so only lowercase matches. With no matching
                    // material, a negated condition counts as true.
                    if (sql.IndexOf(" not ", punto + 1, Math.Min(20, sql.Length - punto - 1)) != -1)
                    {
                        sql = sql.Remove(pos, fin + 1 - pos).Insert(pos, "1=1");
                    }
                    else
                    {
                        int pos2, pos3;

                        // The cut runs from the " or " before the condition, or from the start, to
                        // the next " or " after the first campoID_Sustituir found past the ")".
                        // Example with ID_Valor: "A or ElementoCaract2.ID_Valor in (5) and
                        // ID_Valor = 1 or B" becomes "A or B".
                        pos2 = sql.IndexOf(campoID_Sustituir, fin + 1, StringComparison.InvariantCultureIgnoreCase);
                        pos = sql.LastIndexOf(" or ", pos, StringComparison.InvariantCultureIgnoreCase);
                        if (pos == -1)
                        {
                            pos = 0;
                        }
                        //Buscamos el otro or para que nos digas hasta donde tenemos que eliminar
                        pos3 = sql.IndexOf(" or ", pos2 + campoID_Sustituir.Length + 1, StringComparison.InvariantCultureIgnoreCase);
                        if (pos3 == -1)
                        {
                            pos3 = sql.Length;
                        }
                        else
                        {
                            // When the cut starts at index 0, the next " or " is removed as well,
                            // so the text does not begin with a dangling or.
                            if (pos == 0)
                            {
                                pos3 += 4;
                            }
                        }
                        sql = sql.Remove(pos, pos3 - pos);
                        //Añadimos el mensaje de error
                        if (lstMaterialAux != null) // no pongo lstCaracteristicasAQuitarError.Add(idCaractiristicaABuscar) como condición porque me aseguro de añadir sólo 1 vez el mensaje de error por cada caso
                        {
                            errores.Append(" - ElementoCaracteristica" + idCaractiristicaABuscar + ".ID_Valor = ?" + System.Environment.NewLine);
                            lstCaracteristicasAQuitarError.Add(idCaractiristicaABuscar);
                        }
                    }
                }
                else
                {
                    // The list is wrapped in commas so each ID_Elemento is matched as a whole
                    // entry. For example, ",12,7," contains ",7,", while ",12,75," does not.
                    cadenaElementos = "," + sql.Substring(inicio, fin - inicio) + ",";
                    ValorOk = false;
                    // First() cannot fail here, because the query above kept only materials that
                    // have this characteristic with an element.
                    foreach (MaterialDL itemMaterial in lstMaterialAux)
                    {
                        if (cadenaElementos.IndexOf("," + itemMaterial.LstMaterialCaracteristicaDL.Where(x => x.ID_Caracteristica == idCaractiristicaABuscar).First().Caracteristica.ElementoAsignado.ID_Elemento.ToString() + ",") != -1)
                        {
                            ValorOk = true;
                            break;
                        }
                    }

                    if (sql.IndexOf(" not ", punto + 1, Math.Min(20, sql.Length - punto - 1)) != -1)
                    {
                        // A negated condition is met when no material's element is in the list.
                        ValorOk = !ValorOk;
                    }

                    if (ValorOk)
                    {
                        // A met condition becomes 1=1, so any AND around it still parses.
                        sql = sql.Remove(pos, fin + 1 - pos).Insert(pos, "1=1");
                    }
                    else
                    {

                        //De aquí en adelante eliminamos
                        int pos3;

                        // Here the cut ends at the first " or " after the ")", with the same start
                        // and index-0 rules as above.
                        pos = sql.LastIndexOf(" or ", pos, StringComparison.InvariantCultureIgnoreCase);
                        if (pos == -1)
                        {
                            pos = 0;
                        }
                        pos3 = sql.IndexOf(" or ", fin + 1, StringComparison.InvariantCultureIgnoreCase);
                        if (pos3 == -1)
                        {
                            pos3 = sql.Length;
                        }
                        else
                        {
                            if (pos == 0)
                            {
                                pos3 += 4;
                            }
                        }
                        sql = sql.Remove(pos, pos3 - pos);
                    }
                }


                //Buscamos el siguiente
                pos = sql.IndexOf("ElementoCaract", pos, StringComparison.InvariantCultureIgnoreCase);
            }
            // An empty condition becomes 1=0, so the WHERE matches no rows instead of being
            // invalid.
            if (sql.Length == 0)
                sql = "1=0";
        }

        /// <summary>
        /// Puts into pSql the element id that pMaterial's characteristics assign to each
        /// ElementoCaract{id}.ID_Valor. Characteristics pMaterial lacks, and other fields of
        /// ElementoCaract, are cut out with their OR terms. Example: if characteristic 4 has
        /// element 9, "ElementoCaract4.ID_Valor = 9 or X" becomes "9 = 9 or X".
        /// </summary>
        private string ImporteElementoCaract(string pSql, MaterialDL pMaterial)
        {
            int pos;
            int idCaracteristica;
            string strAux;
            bool error;
            bool error2;
            int inicio;
            MaterialCaracteristicaDL AuxMaterialCaracteristica;

            strAux = pSql;

            do
            {
                error = false;
                // This overload compares using the current culture and is case-sensitive, unlike
                // the OR searches below.
                pos = strAux.IndexOf("ElementoCaract");

                // A match at index 0 is processed like any other.
                if (pos != -1)
                {
                    inicio = strAux.IndexOf(".", pos + 1);
                    idCaracteristica = 0;
                    if (inicio > 0)
                    {
                        // The id sits between the prefix and the first dot and must fit in Int16.
                        idCaracteristica = Convert.ToInt16(strAux.Substring(pos + "ElementoCaract".Length, inicio - (pos + "ElementoCaract".Length)));

                        // Matches on Caracteristica.ID_Caracteristica and takes the first hit.
                        // pMaterial.LstMaterialCaracteristicaDL must not be null.
                        AuxMaterialCaracteristica = pMaterial.LstMaterialCaracteristicaDL.Where(item => item.Caracteristica.ID_Caracteristica == idCaracteristica).FirstOrDefault();

                        if (AuxMaterialCaracteristica != null && AuxMaterialCaracteristica.Caracteristica.ElementoAsignado != null)
                        {
                            int idElemento = AuxMaterialCaracteristica.Caracteristica.ElementoAsignado.ID_Elemento;

                            // Replaces every ID_Valor reference to this characteristic at once.
                            strAux = strAux.Replace("ElementoCaract" + idCaracteristica.ToString() + ".ID_Valor", idElemento.ToString());
                            // Any other field of the same characteristic still in the text is
                            // treated as unresolved, so its terms are removed below.
                            error = strAux.Contains("ElementoCaract" + idCaracteristica.ToString() + ".");
                        }
                        else
                        {
                            error = true;
                            // Logs the missing characteristic once per pass through this branch.
                            errores.Append("    ERROR: Falta Caracteristica " + idCaracteristica + Environment.NewLine);
                        }
                    }

                    if (error)
                    {
                        do
                        {
                            error2 = false;
                            // Each pass cuts from the " or " before the reference to the next " or
                            // " at or after it. With no earlier " or ", it drops everything up to
                            // and including the first one, or clears the text.
                            pos = strAux.IndexOf("ElementoCaract" + idCaracteristica.ToString() + ".", StringComparison.InvariantCultureIgnoreCase);
                            int posOr1 = strAux.LastIndexOf(" or ", Math.Max(pos - 1, 0), StringComparison.InvariantCultureIgnoreCase);
                            if (posOr1 != -1)
                            {
                                int posOr2 = strAux.IndexOf(" or ", pos, StringComparison.InvariantCultureIgnoreCase);
                                if (posOr2 != -1)
                                {
                                    strAux = strAux.Substring(0, posOr1) + strAux.Substring(posOr2);
                                }
                                else
                                {
                                    strAux = strAux.Substring(0, posOr1);
                                }
                            }
                            else
                            {
                                int posOr2 = strAux.IndexOf(" or ", StringComparison.InvariantCultureIgnoreCase);
                                if (posOr2 != -1)
                                {
                                    strAux = strAux.Substring(posOr2 + " or ".Length);
                                }
                                else
                                {
                                    strAux = "";
                                }
                            }

                            // The inner loop repeats only while an ID_Valor reference remains past
                            // index 0. A reference at index 0 is handled by the outer loop's next
                            // pass.
                            if (strAux.IndexOf("ElementoCaract" + idCaracteristica.ToString() + ".ID_Valor", StringComparison.InvariantCultureIgnoreCase) > 0)
                            {
                                error2 = true;
                            }
                        } while (error2);
                    }

                }
            } while (strAux.Contains("ElementoCaract"));

            return strAux;
        }

        /// <summary>
        /// Returns an empty string, after logging the material id, when the material lacks needs or
        /// characteristics. Otherwise it returns pSql with Necesidades.ID_Valor filled in.
        /// </summary>
        private string SustituirEsquemasNecesidades_IDValor(string pSql, MaterialDL pMaterial)
        {
            string strAux;

            strAux = pSql;

            // This guards on LstMaterialNecesidadDL or LstMaterialCaracteristicaDL being null and counts
            // LstMaterialCaracteristicaDL. An empty string result tells callers that the rule
            // cannot apply.
            if (pMaterial.LstMaterialNecesidadDL == null || pMaterial.LstMaterialCaracteristicaDL == null || pMaterial.LstMaterialCaracteristicaDL.Count.Equals(0))
            {
                errores.Append(" - ID_Material " + pMaterial.ID_Material + " = ?" + Environment.NewLine);
                strAux = String.Empty;
                return strAux;
            }

            // Without the placeholder the text comes back unchanged, but only after the guard
            // above has passed.
            if (!strAux.Contains("Necesidades.ID_Valor"))
                return strAux;

            if (pMaterial.LstMaterialNecesidadDL.Count.Equals(0))
            {
                errores.Append(" - ID_Material " + pMaterial.ID_Material + " = ?" + Environment.NewLine);
                return String.Empty;
            }


            // Every occurrence gets the first need's id. With needs [8, 11] each one becomes 8.
            strAux = strAux.Replace("Necesidades.ID_Valor", pMaterial.LstMaterialNecesidadDL[0].IdNecesidad.ToString());

            return strAux;
        }

        //eliminamos las partes del where que contienen el la cadena pasada como parámetro
        private string Quitar_Entity(string sql)
        {
            // Drops every OR term that mentions an Entity{token}. reference and logs each distinct
            // token once. The text is treated as a flat list split on " or ", matched
            // case-insensitively, so parentheses and AND are not taken into account.
            bool existeCadena = false;
            List<string> lstCadenas = new List<string>();
            int pos;
            string token;
            int posEntidad;
            int posOr1;
            int posOr2;

            do
            {
                existeCadena = false;
                pos = sql.IndexOf("Entity", StringComparison.InvariantCultureIgnoreCase);

                if (pos != -1)
                {
                    // The token is the text between "Entity" (6 characters) and the next dot. A
                    // dot must follow every Entity match, or Substring throws.
                    token = sql.Substring(pos + 6, sql.IndexOf(".", pos + 6) - (pos + 6));
                    posEntidad = sql.IndexOf("Entity" + token.ToString() + ".", StringComparison.InvariantCultureIgnoreCase);
                    if (!lstCadenas.Contains(token))
                    {
                        lstCadenas.Add(token);
                    }

                    //buscamos el Or para eliminar desde el OR hasta el siguiente 
                    posOr1 = sql.LastIndexOf(" or ", Math.Max(posEntidad - 1, 0), StringComparison.InvariantCultureIgnoreCase);
                    // Example: "a=1 or Entity5.ID_Valor=2 or b=3" finds the " or " after a=1 and
                    // the one before b=3, giving "a=1 or b=3".
                    if (posOr1 != -1)
                    {
                        posOr2 = sql.IndexOf(" or ", posEntidad, StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(0, posOr1) + sql.Substring(posOr2);
                        }
                        else
                        {
                            sql = sql.Substring(0, posOr1);
                        }
                    }
                    else
                    {
                        // When the reference is in the first term, everything through the first "
                        // or " goes. "Entity5.ID_Valor=2 or b=3" becomes "b=3", and a single term
                        // leaves an empty string.
                        posOr2 = sql.IndexOf(" or ", StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(posOr2 + " or ".Length);
                        }
                        else
                        {
                            sql = "";
                        }
                    }
                }

                // Any leftover match, index 0 included, keeps the loop going.
                if (sql.IndexOf("Entity", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    existeCadena = true;
                }
            } while (existeCadena);


            //Creamos el texto de error
            foreach (string item in lstCadenas)
            {
                // The messages follow the order in which tokens were first found.
                errores.Append(" - Entity" + item + ".ID_Valor = ?" + Environment.NewLine);
            }

            return sql;
        }
        //eliminamos las partes del where que contienen el la cadena pasada como parámetro
        private string Quitar_ElementoCaract(string sql)
        {
            // Works like Quitar_Entity with the 14-character ElementoCaract prefix. Its position
            // is taken from the ElementoCaract{token}.ID_Valor form, and it logs under the name
            // ElementoCaracteristica.
            bool existeCadena = false;
            List<string> lstCadenas = new List<string>();
            int pos;
            string token;
            int posEntidad;
            int posOr1;
            int posOr2;

            do
            {
                existeCadena = false;
                pos = sql.IndexOf("ElementoCaract", StringComparison.InvariantCultureIgnoreCase);

                if (pos != -1)
                {
                    token = sql.Substring(pos + 14, sql.IndexOf(".", pos + 14, StringComparison.InvariantCultureIgnoreCase) - (pos + 14));
                    posEntidad = sql.IndexOf("ElementoCaract" + token.ToString() + ".ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    if (!lstCadenas.Contains(token))
                    {
                        lstCadenas.Add(token);
                    }

                    //buscamos el Or para eliminar desde el OR hasta el siguiente 
                    posOr1 = sql.LastIndexOf(" or ", Math.Max(posEntidad - 1, 0), StringComparison.InvariantCultureIgnoreCase);
                    if (posOr1 != -1)
                    {
                        posOr2 = sql.IndexOf(" or ", posEntidad, StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(0, posOr1) + sql.Substring(posOr2);
                        }
                        else
                        {
                            sql = sql.Substring(0, posOr1);
                        }
                    }
                    else
                    {
                        posOr2 = sql.IndexOf(" or ", StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(posOr2 + " or ".Length);
                        }
                        else
                        {
                            sql = "";
                        }
                    }
                }

                if (sql.IndexOf("ElementoCaract", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    existeCadena = true;
                }
            } while (existeCadena);


            //Creamos el texto de error
            foreach (string item in lstCadenas)
            {
                errores.Append(" - ElementoCaracteristica" + item + ".ID_Valor = ?" + Environment.NewLine);
            }

            return sql;
        }
        //eliminamos las partes del where que contienen el la cadena pasada como parámetro
        private string Quitar_MaterialNeces(string sql)
        {
            // Works like Quitar_Entity with the 13-character MaterialNeces prefix. Its position is
            // taken from the MaterialNeces{token}.ID_Valor form.
            bool existeCadena = false;
            List<string> lstCadenas = new List<string>();
            int pos;
            string token;
            int posEntidad;
            int posOr1;
            int posOr2;

            do
            {
                existeCadena = false;
                pos = sql.IndexOf("MaterialNeces");

                if (pos != -1)
                {
                    token = sql.Substring(pos + 13, sql.IndexOf(".", pos + 13, StringComparison.InvariantCultureIgnoreCase) - (pos + 13));
                    posEntidad = sql.IndexOf("MaterialNeces" + token.ToString() + ".ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    if (!lstCadenas.Contains(token))
                    {
                        lstCadenas.Add(token);
                    }

                    //buscamos el Or para eliminar desde el OR hasta el siguiente 
                    posOr1 = sql.LastIndexOf(" or ", Math.Max(posEntidad - 1, 0), StringComparison.InvariantCultureIgnoreCase);
                    if (posOr1 != -1)
                    {
                        posOr2 = sql.IndexOf(" or ", posEntidad, StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(0, posOr1) + sql.Substring(posOr2);
                        }
                        else
                        {
                            sql = sql.Substring(0, posOr1);
                        }
                    }
                    else
                    {
                        posOr2 = sql.IndexOf(" or ", StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(posOr2 + " or ".Length);
                        }
                        else
                        {
                            sql = "";
                        }
                    }
                }

                if (sql.IndexOf("MaterialNeces", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    existeCadena = true;
                }
            } while (existeCadena);


            //Creamos el texto de error
            foreach (string item in lstCadenas)
            {
                errores.Append(" - MaterialNeces" + item + ".ID_Valor = ?" + Environment.NewLine);
            }

            return sql;
        }
        //eliminamos las partes del where que contienen el la cadena pasada como parámetro
        private string Quitar_Literal(string sql, string pstrLiteralAQuitar)
        {
            // Drops every OR term that contains the given literal, matched case-insensitively,
            // without logging anything. An empty result means every term held the literal.
            bool existeCadena = false;
            int posEntidad;
            int posOr1;
            int posOr2;

            do
            {
                existeCadena = false;
                posEntidad = sql.IndexOf(pstrLiteralAQuitar, StringComparison.InvariantCultureIgnoreCase);

                if (posEntidad != -1)
                {
                    //buscamos el Or para eliminar desde el OR hasta el siguiente 
                    posOr1 = sql.LastIndexOf(" or ", Math.Max(posEntidad - 1, 0), StringComparison.InvariantCultureIgnoreCase);
                    if (posOr1 != -1)
                    {
                        posOr2 = sql.IndexOf(" or ", posEntidad, StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(0, posOr1) + sql.Substring(posOr2);
                        }
                        else
                        {
                            sql = sql.Substring(0, posOr1);
                        }
                    }
                    else
                    {
                        posOr2 = sql.IndexOf(" or ", StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(posOr2 + " or ".Length);
                        }
                        else
                        {
                            sql = "";
                        }
                    }
                }

                if (sql.IndexOf(pstrLiteralAQuitar, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    existeCadena = true;
                }
            } while (existeCadena);


            return sql;
        }

        private string Sustituir_MaterialNeces(string sql, List<MaterialDL> pLstMateriales)
        {
            // Puts a material id into each MaterialNeces{id}.ID_Valor: the first material in the
            // list that has need id, or 0 if none has it. Example: material 120 with need 4 turns
            // MaterialNeces4.ID_Valor into 120.
            bool existeCadena = false;
            int pos;
            int idNecesidad;
            int inicio = 0;
            MaterialDL materialAux;
            do
            {
                existeCadena = false;
                pos = sql.IndexOf("MaterialNeces", inicio, StringComparison.InvariantCultureIgnoreCase);

                if (pos != -1)
                {
                    // The need id is the text between the prefix and the next dot and must fit in
                    // Int16.
                    idNecesidad = Convert.ToInt16(sql.Substring(pos + "MaterialNeces".Length, sql.IndexOf(".", pos + "MaterialNeces".Length, StringComparison.InvariantCultureIgnoreCase) - (pos + "MaterialNeces".Length)));

                    // LstMaterialNecesidadDL must be non-null for each material the search
                    // reaches, or the lambda throws.
                    materialAux = pLstMateriales.Find(where => where.LstMaterialNecesidadDL.Any(itemMaterialNecesidad => itemMaterialNecesidad.IdNecesidad == idNecesidad));

                    if (materialAux != null)
                    {
                        sql = sql.Replace("MaterialNeces" + idNecesidad + ".ID_Valor", materialAux.ID_Material.ToString());
                    }
                    else
                    {
                        sql = sql.Replace("MaterialNeces" + idNecesidad + ".ID_Valor", "0");
                    }
                    // Moving the start past this match matters because references not in ID_Valor
                    // form are left by Replace. Without the move, the search would find them again
                    // and never end.
                    inicio = pos + 1;
                }

                if (sql.IndexOf("MaterialNeces", inicio, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    existeCadena = true;
                }
            } while (existeCadena);

            return sql;
        }

        // Equivalente a Quitar_MaterialNeces que trata los queries de las reglas salvo los de Alternativas a materiales
        // el material al que aplica la regla debe estar definido en la clase principal y hacer referencia a el señalizandolo como MaterialesNecesidades + [ id necesidad ] + . + ID_Valor

        private string Quitar_MaterialesNecesidades(string sql)
        {
            // Works like Quitar_Entity with the 21-character MaterialesNecesidades prefix. In
            // ObtenerCaracteristicasDeMaterialAlAñadir the token is usually empty, so the log line
            // reads "MaterialesNecesidades.ID_Valor = ?".
            bool existeCadena = false;
            List<string> lstCadenas = new List<string>();
            int pos;
            string token;
            int posEntidad;
            int posOr1;
            int posOr2;

            do
            {
                existeCadena = false;
                pos = sql.IndexOf("MaterialesNecesidades", StringComparison.InvariantCultureIgnoreCase);

                if (pos != -1)
                {
                    token = sql.Substring(pos + 21, sql.IndexOf(".", pos + 21, StringComparison.InvariantCultureIgnoreCase) - (pos + 21));
                    posEntidad = sql.IndexOf("MaterialesNecesidades" + token.ToString() + ".ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    if (!lstCadenas.Contains(token))
                    {
                        lstCadenas.Add(token);
                    }

                    //buscamos el Or para eliminar desde el OR hasta el siguiente 
                    posOr1 = sql.LastIndexOf(" or ", Math.Max(posEntidad - 1, 0), StringComparison.InvariantCultureIgnoreCase);
                    if (posOr1 != -1)
                    {
                        posOr2 = sql.IndexOf(" or ", posEntidad, StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(0, posOr1) + sql.Substring(posOr2);
                        }
                        else
                        {
                            sql = sql.Substring(0, posOr1);
                        }
                    }
                    else
                    {
                        posOr2 = sql.IndexOf(" or ", StringComparison.InvariantCultureIgnoreCase);
                        if (posOr2 != -1)
                        {
                            sql = sql.Substring(posOr2 + " or ".Length);
                        }
                        else
                        {
                            sql = "";
                        }
                    }
                }

                if (sql.IndexOf("MaterialesNecesidades", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    existeCadena = true;
                }
            } while (existeCadena);


            //Creamos el texto de error
            foreach (string item in lstCadenas)
            {
                errores.Append(" - MaterialesNecesidades" + item + ".ID_Valor = ?" + Environment.NewLine);
            }

            return sql;
        }
        #endregion
    }
}
