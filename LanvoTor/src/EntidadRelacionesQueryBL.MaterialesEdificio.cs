/*
 * Finds the materials that cover each need of a building project, using per-need rule text stored
 * in the in-memory relation table dtEntidadRelacionesQuery. Materials already flagged as covered
 * go straight into the result. Each need's rule is then rewritten in stages: SaltaMateriales
 * resolves or cuts "@Material" markers, Entity placeholders take the preferred values,
 * Necesidades.ID_Valor and Material.ID_Valor conditions collapse to 1=1 or 0=1, and listed
 * database functions are replaced by scalar values. The rewritten rule is run as a query on
 * MaterialesNecesidades, and the returned ids are matched back to the loaded materials. The
 * errores log, the listFunction2ReplaceInCode value cache and the growing result list are shared
 * across all these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorsaLia;
using NorveVia;
using GalleRel;
using ObsaVio;
using System.Data;
using System.Globalization;

namespace LanvoTor
{
    public partial class EntidadRelacionesQueryBL
    {
        /// <summary>
        /// Returns the covered materials first, then the rule matches for each need in
        /// plstNecesidades order. Because the result list grows during the loop, the
        /// Material.ID_Valor conditions of a later need can see materials matched for earlier
        /// needs.
        /// </summary>
        public List<MaterialDL> ObtenerMaterialesProyectoEdificio(List<NecesidadDL> plstNecesidades, List<TVPEntidadValorDL> pEntidadesValorPreferente)
        {
            List<MaterialDL> lstMaterialesResultante = new List<MaterialDL>();

            NecesidadesBL objNecesidadesBL = new NecesidadesBL();

            // This is the pool that both the covered filter and the rule matches draw from. A
            // material id returned by a rule is kept only if it appears here.
            List<MaterialDL> lstMaterialesCargada = materialesBL.CargarListaMaterialesDeNecesidades(plstNecesidades);

            // A material counts as covered when at least one of its MaterialNecesidad links has
            // Cubierto set to true.
            lstMaterialesResultante.AddRange(lstMaterialesCargada.Where(lMateriales => lMateriales.LstMaterialNecesidadDL.Any(lMaterialnecesidad => lMaterialnecesidad.Cubierto == true)));

            // Characteristics are loaded for the covered materials here, and for rule matches
            // further down.
            foreach (MaterialDL lMaterial in lstMaterialesCargada.Where(lMateriales => lMateriales.LstMaterialNecesidadDL.Any(lMaterialnecesidad => lMaterialnecesidad.Cubierto == true)))
            {
                ObtenerCaracteristicasDeMaterial(lMaterial, pEntidadesValorPreferente, plstNecesidades, false);
            }

            List<NecesidadDL> necesidadesCubiertasSinMaterial = new List<NecesidadDL>();

            StringBuilder sbAux = new StringBuilder(20000);
            int iPos = 0;
            string sqlHijosCubiertos;

            foreach (NecesidadDL itemNecesidadDL in plstNecesidades)
            {
                sqlHijosCubiertos = string.Empty;
                // Only the first matching row is used. The need id is placed straight into the
                // DataTable filter expression.
                DataRow[] drs = dtEntidadRelacionesQuery.Select($"ID_Entidad = {itemNecesidadDL.IdNecesidad} and ID_Tipo_Relacion = {Convert.ToInt32(Enums.TipoRelacionEnum.EntidadMaterial)}");
                if (drs.GetLength(0) > 0 && drs[0]["whereQuery"].ToString() != "")
                {
                    sqlHijosCubiertos = drs[0]["whereQuery"].ToString();

                    // Only rules that mention "dimEdificioValida" go through SaltaMateriales. In
                    // other rules, "@Material" markers are left untouched.
                    if (sqlHijosCubiertos.Contains("dimEdificioValida"))
                    {
                        sqlHijosCubiertos = SaltaMateriales(sqlHijosCubiertos, lstMaterialesCargada, pEntidadesValorPreferente, plstNecesidades);
                    }

                    foreach (TVPEntidadValorDL itemTVPEntidadValorDL in pEntidadesValorPreferente)
                    {
                        // Example: for IDEntidad 5 with ValorNumerico 2.5, "Entity5.Valor" becomes
                        // "2.50". The invariant culture keeps a dot as the decimal separator
                        // whatever the thread culture. "Entity5.ID_Valor" and "Entity5.Valor" do
                        // not overlap, so the two replacements do not interfere.
                        sqlHijosCubiertos = sqlHijosCubiertos.Replace("Entity" + itemTVPEntidadValorDL.IDEntidad + ".ID_Valor", itemTVPEntidadValorDL.IDValorPreferente.ToString());
                        sqlHijosCubiertos = sqlHijosCubiertos.Replace("Entity" + itemTVPEntidadValorDL.IDEntidad + ".Valor", itemTVPEntidadValorDL.ValorNumerico.ToString("0.00",CultureInfo.InvariantCulture));
                    }

                    sqlHijosCubiertos = Quitar_Entity(sqlHijosCubiertos);

                    // Each pass stores the text before the match in sbAux and hands the rest to
                    // Necesidades_ID_Valor. That call returns the rest with the condition
                    // rewritten as a constant. The next search runs only on that returned rest, so
                    // text already handled is never scanned again.
                    iPos = sqlHijosCubiertos.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    sbAux.Clear();
                    while (iPos != -1)
                    {
                        sbAux.Append(sqlHijosCubiertos.Substring(0, iPos));
                        sqlHijosCubiertos = Necesidades_ID_Valor(sqlHijosCubiertos.Substring(iPos), plstNecesidades);
                        iPos = sqlHijosCubiertos.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    }
                    // Joining the stored prefix with the last remainder rebuilds the whole rule
                    // with every Necesidades.ID_Valor condition resolved.
                    sqlHijosCubiertos = sbAux.ToString() + sqlHijosCubiertos;

                    iPos = sqlHijosCubiertos.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    sbAux.Clear();
                    while (iPos != -1)
                    {
                        sbAux.Append(sqlHijosCubiertos.Substring(0, iPos));
                        // The check runs against lstMaterialesResultante, not
                        // lstMaterialesCargada. Only covered materials and materials matched for
                        // earlier needs make a condition true.
                        sqlHijosCubiertos = Material_ID_Valor(sqlHijosCubiertos.Substring(iPos), lstMaterialesResultante);
                        iPos = sqlHijosCubiertos.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                    }
                    sqlHijosCubiertos = sbAux.ToString() + sqlHijosCubiertos;

                    // This runs after all placeholders are replaced, so the function calls it
                    // sends to the database carry literal arguments.
                    SustituirFuncionPorValor(ref sqlHijosCubiertos);

                    // The rule text is placed straight after "and" in the final SQL, so it has to
                    // form a complete boolean expression. A rule whose terms SaltaMateriales has
                    // all cut becomes 0=1.
                    sqlHijosCubiertos = "Select ID_Material from MaterialesNecesidades mn where mn.id_necesidad = "
                        + itemNecesidadDL.IdNecesidad + " and "
                        + sqlHijosCubiertos
                        + " order by OrdenMaterial";

                    // The ids returned are treated as material ids, because they are compared with
                    // ID_Material below.
                    List<int> ListaNecesidades = objNecesidadesBL.ListaNecesidades(sqlHijosCubiertos);

                    if (ListaNecesidades.Count > 0)
                    {
                        for (int index = 0; index < ListaNecesidades.Count; index++)
                        {
                            // The match also requires ID_NecesidadMaterial to equal the current
                            // need. A material loaded for a different need is not picked up, and
                            // returned ids with no match are skipped without a log entry.
                            MaterialDL materialDL = lstMaterialesCargada.Find(m => m.ID_Material == ListaNecesidades[index] && m.ID_NecesidadMaterial == itemNecesidadDL.IdNecesidad);

                            if (materialDL != null)
                            {
                                lstMaterialesResultante.Add(materialDL);
                                errores.Append("   Necesidad: " + itemNecesidadDL.IdNecesidad + " / Material cubierto por Reglas: " + ListaNecesidades[index] + Environment.NewLine);
                                //Obtenemos las características de estos materiales
                                ObtenerCaracteristicasDeMaterial(materialDL, pEntidadesValorPreferente, plstNecesidades, false);
                            }
                        }
                    }
                    else
                    {
                        // A rule that runs but returns no rows leaves the need without a material.
                        // The need is collected in the local list and logged.
                        necesidadesCubiertasSinMaterial.Add(itemNecesidadDL);
                        errores.Append("   Necesidad: " + itemNecesidadDL.IdNecesidad + " cubierta sin material " + Environment.NewLine);
                    }
                }
                else
                {
                    // A need with no relation row, or with an empty whereQuery, is only logged and
                    // adds nothing to the result.
                    errores.Append("   Necesidad cubierta sin Reglas para obtener su material: " + itemNecesidadDL.IdNecesidad + Environment.NewLine);
                }
            }

            return lstMaterialesResultante;
        }


        private string SaltaMateriales(string pSql, List<MaterialDL> pLstMaterialesCargada, List<TVPEntidadValorDL> pEntidadesValorPreferente, List<NecesidadDL> plstNecesidades)
        {
            string sSQL = pSql;
            do
            {
                int idMaterial = 0;
                bool salta = false;

                int iPosMaterial = sSQL.IndexOf("@Material");
                // A "@Material" token at any position, including 0, is handled. The outer
                // do/while repeats while the string still contains one, because the exit
                // condition uses Contains.
                if (iPosMaterial >= 0)
                {
                    // The id runs up to the next "@". Example: in "@Material12@elemento" the id
                    // parsed is 12.
                    int iPosMaterialFin = sSQL.IndexOf("@", iPosMaterial + 1);
                    if (iPosMaterialFin > 0)
                    {
                        // The text between "@Material" and the next "@" is parsed as the material
                        // id. Convert.ToInt32 throws if it is not numeric.
                        idMaterial = Convert.ToInt32(sSQL.Substring(iPosMaterial + "@Material".Length, iPosMaterialFin - (iPosMaterial + "@Material".Length)));

                        // The lookup ignores which need a material was loaded for and takes the
                        // first one with that id.
                        MaterialDL materialDL = pLstMaterialesCargada.Where(item => item.ID_Material == idMaterial).FirstOrDefault();
                        if (materialDL != null)
                        {
                            // Characteristics are loaded first, because
                            // LstMaterialCaracteristicaDL is read right after.
                            ObtenerCaracteristicasDeMaterial(materialDL, pEntidadesValorPreferente, plstNecesidades, false);
                            MaterialCaracteristicaDL materialCaracteristica = null;
                            if (materialDL.LstMaterialCaracteristicaDL != null)
                            {
                                materialCaracteristica = materialDL.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == Constantes.ID_Caracteristica_Transformador).FirstOrDefault();
                            }

                            if (materialCaracteristica != null)
                            {
                                int iIDElemento = materialCaracteristica.Caracteristica.ElementoAsignado.ID_Elemento;
                                // string.Replace swaps every occurrence of this marker, so
                                // repeated uses of the same material are resolved in one step.
                                sSQL = sSQL.Replace("@Material" + idMaterial + "@elemento", iIDElemento.ToString());
                            }
                            else if (materialCaracteristica == null)
                            {
                                errores.Append("    ERROR: Falta Caracteristica " + Constantes.ID_Caracteristica_Transformador.ToString() + " del material " + idMaterial.ToString() + Environment.NewLine);
                                if (materialDL.LstMaterialCaracteristicaDL != null)
                                {
                                    materialCaracteristica = materialDL.LstMaterialCaracteristicaDL.Where(item => item.ID_Caracteristica == Constantes.ID_Caracteristica_TensionNominal).FirstOrDefault();
                                }

                                //Esto no debería suceder
                                if (materialCaracteristica != null)
                                {
                                    int iIDElemento = materialCaracteristica.Caracteristica.ElementoAsignado.ID_Elemento;
                                    sSQL = sSQL.Replace("@Material" + idMaterial + "@elemento", iIDElemento.ToString());
                                }
                                else
                                {
                                    // Neither characteristic exists, so the marker cannot be
                                    // resolved and its term is removed below.
                                    salta = true;
                                    errores.Append("    ERROR: Falta Caracteristica " + Constantes.ID_Caracteristica_TensionNominal.ToString()  + " del material " + idMaterial.ToString() + Environment.NewLine);
                                }
                            }
                        }
                        else
                        {
                            salta = true;
                            errores.Append("    ERROR: Falta Material " + idMaterial.ToString() + Environment.NewLine);
                        }
                    }

                    // A skipped id is removed in full before the outer loop looks for the next
                    // marker.
                    if (salta)
                    {
                        bool otraPasada = false;
                        do
                        {
                            otraPasada = false;
                            int iPosMaterialElemento = sSQL.IndexOf("@Material" + idMaterial + "@elemento", StringComparison.InvariantCultureIgnoreCase);
                            // Skipping a material removes the whole " or " term around its
                            // "@Material<id>@elemento" marker. The cut runs from the previous " or
                            // " up to the next one. When there is no previous " or ", everything
                            // up to and including the first " or " is dropped instead. When there
                            // is no " or " at all, the rule becomes 0=1.
                            int iPosEnElAnd = iPosMaterialElemento > 0 ? sSQL.LastIndexOf(" or ", iPosMaterialElemento - 1, StringComparison.InvariantCultureIgnoreCase) : -1;
                            // Example: cutting material 5 from "x=1 or y=@Material5@elemento or
                            // z=2" joins "x=1" with " or z=2", giving "x=1 or z=2". Without a
                            // later " or ", only "x=1" is kept.
                            if (iPosEnElAnd != -1)
                            {
                                int iPosElAndSiguiente = sSQL.IndexOf(" or ", iPosMaterialElemento, StringComparison.InvariantCultureIgnoreCase);
                                if (iPosElAndSiguiente != -1)
                                {
                                    sSQL = sSQL.Substring(0, iPosEnElAnd) + sSQL.Substring(iPosElAndSiguiente);
                                }
                                else
                                {
                                    //Es el último
                                    sSQL = sSQL.Substring(0, iPosEnElAnd);
                                }
                            }
                            else
                            {
                                // Example: "y=@Material5@elemento or z=2" becomes "z=2".
                                int iPosElAndPrimero = sSQL.IndexOf(" or ", StringComparison.InvariantCultureIgnoreCase);
                                if (iPosElAndPrimero != -1)
                                {
                                    sSQL = sSQL.Substring(iPosElAndPrimero + " or ".Length);
                                }
                                else
                                {
                                    //Es el único AND
                                    sSQL = "0=1";
                                }
                            }

                            // The inner loop repeats only for a marker found after position 0. A
                            // marker at position 0 is left to the outer loop, which parses the
                            // same id again and cuts it again.
                            if (sSQL.IndexOf("@Material" + idMaterial + "@elemento", StringComparison.InvariantCultureIgnoreCase) > 0)
                                otraPasada = true;
                        }
                        while (otraPasada);
                    }
                }

                //Si hemos saltado una parte, vemos si no puede quedar otra parte interesante de la sql de regla
            }
            while (sSQL.Contains("@Material"));



            return sSQL;
        }

        /// <summary>
        /// This method rewrites the first "Material.ID_Valor [not] in (...)" condition in pSql as
        /// the constant "1=1" or "0=1". For example, "Material.ID_Valor in (4,7)" becomes 1=1 when
        /// a material in pLstMateriales has ID_Material 4 or 7. With a null list, the
        /// result is always 0=1, even for "not in".
        /// </summary>
        private string Material_ID_Valor(string pSql, List<MaterialDL> pLstMateriales)
        {
            int iPosMaterialIDValor = pSql.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);

            if (iPosMaterialIDValor == -1)
                return pSql;

            // The first '(' after the name opens the value list, and the first ')' after it closes
            // it.
            int iPosMaterialPri = pSql.IndexOf('(', iPosMaterialIDValor);
            int iPosMaterialSec = pSql.IndexOf(')', iPosMaterialPri);

            bool not = false;
            // The text between the name and '(' is compared after trimming and lower-casing.
            // Anything other than "not in" is treated as "in".
            if (pSql.Substring(iPosMaterialIDValor + "Material.ID_Valor".Length, iPosMaterialPri - iPosMaterialIDValor - "Material.ID_Valor".Length).Trim().ToLower().Equals("not in"))
            {
                not = true;
            }

            bool ejecutar = false;
            string sSQL;

            if (pLstMateriales != null)
            {
                string values = pSql.Substring(iPosMaterialPri + 1, iPosMaterialSec - iPosMaterialPri - 1);

                // Subquery form, for example "Material.ID_Valor in (select x from t where y in
                // (3,4))". The values become the inner list "3,4", which is compared with
                // ID_Familia. iPosMaterialSec then moves one place, so the replacement also
                // consumes the outer ')'.
                int posSelect = values.IndexOf("select", 0, StringComparison.InvariantCultureIgnoreCase);
                if (posSelect != -1)
                {
                    iPosMaterialPri = values.IndexOf('(', posSelect);
                    values = values.Substring(iPosMaterialPri + 1);
                    iPosMaterialSec++;
                }

                // int.Parse throws if any list item is not an integer.
                List<int> ListaEnteros = values.Split(',').Select(valor => int.Parse(valor.Trim())).ToList();

                if (!not)
                {
                    if (posSelect != -1)
                    {
                        ejecutar = pLstMateriales.Select(itemMaterial => itemMaterial.ID_Familia).Distinct().ToList().Intersect(ListaEnteros).Any();
                    }
                    else
                    {
                        ejecutar = pLstMateriales.Select(itemMaterial => itemMaterial.ID_Material).Distinct().ToList().Intersect(ListaEnteros).Any();
                    }
                }
                else
                {
                    //Para el caso de los not buscamos que no exista en la lista de materiales el material.
                    if (posSelect != -1)
                    {
                        if (pLstMateriales.Select(itemMaterial => itemMaterial.ID_Familia).Distinct().ToList().Intersect(ListaEnteros).Count().Equals(0))
                        {
                            ejecutar = true;
                        }
                    }
                    else
                    {
                        if (pLstMateriales.Select(itemMaterial => itemMaterial.ID_Material).Distinct().ToList().Intersect(ListaEnteros).Count().Equals(0))
                        {
                            ejecutar = true;
                        }
                    }
                }
            }

            // The text from the name through the closing ')' is replaced by the constant. The
            // returned string starts with whatever came before the name.
            sSQL = pSql.Substring(0, iPosMaterialIDValor);

            if (ejecutar)
            {
                sSQL += "1=1";
            }
            else
            {
                sSQL += "0=1";
            }

            sSQL += pSql.Substring(iPosMaterialSec + 1);
            return sSQL;
        }

        /// <summary>
        /// Works like Material_ID_Valor but checks the values against IdNecesidad, with no subquery
        /// form. Example: with needs {3,5}, "Necesidades.ID_Valor not in (3,9) and x" becomes "0=1
        /// and x". A null or empty list always gives 0=1, even for "not in".
        /// </summary>
        private string Necesidades_ID_Valor(string pSql, List<NecesidadDL> pLstNecesidades)
        {
            int iPosMaterialIDValor = pSql.IndexOf("Necesidades.ID_Valor", StringComparison.InvariantCultureIgnoreCase);

            if (iPosMaterialIDValor == -1)
                return pSql;

            int iPosMaterialPri = pSql.IndexOf('(', iPosMaterialIDValor);
            // ')' is searched from the name rather than from '('. For a plain list it finds the
            // same closing parenthesis.
            int iPosMaterialSec = pSql.IndexOf(')', iPosMaterialIDValor);

            bool not = false;
            if (pSql.Substring(iPosMaterialIDValor + "Necesidades.ID_Valor".Length, iPosMaterialPri - iPosMaterialIDValor - "Necesidades.ID_Valor".Length).Trim().ToLower().Equals("not in"))
            {
                not = true;
            }

            bool ejecutar = false;
            string sSQL;

            if (pLstNecesidades != null && pLstNecesidades.Count > 0)
            {
                List<int> ListaEnteros = pSql.Substring(iPosMaterialPri + 1, iPosMaterialSec - iPosMaterialPri - 1).Split(',').Select(valor => int.Parse(valor.Trim())).ToList();

                if (!not)
                {
                    ejecutar = pLstNecesidades.Select(itemNecesidad => itemNecesidad.IdNecesidad).Distinct().ToList().Intersect(ListaEnteros).Any();
                }
                else
                {
                    if (pLstNecesidades.Select(itemNecesidad => itemNecesidad.IdNecesidad).Distinct().ToList().Intersect(ListaEnteros).Count().Equals(0))
                    {
                        ejecutar = true;
                    }
                }

            }

            sSQL = pSql.Substring(0, iPosMaterialIDValor);

            if (ejecutar)
            {
                sSQL += "1=1";
            }
            else
            {
                sSQL += "0=1";
            }

            sSQL += pSql.Substring(iPosMaterialSec + 1);
            return sSQL;
        }

        /// <summary>
        /// Replaces each call of the need-family database function with the family of a material
        /// loaded for the given need id, or with NULL when no such material exists. The SQL text is
        /// updated through the ref parameter.
        /// </summary>
        private void SustituirFamiliaNecesidad(ref string sql, List<MaterialDL> pLstMateriales)
        {
            int startIndex = 0;
            int ending = 0;
            int longitud = 0;
            string funcion = "";
            int id_necesidad = 0;

            string nombreFuncion = "dbo." + Constantes.NombreFuncion_familia_neces;

            startIndex = sql.IndexOf(nombreFuncion, startIndex, System.StringComparison.InvariantCultureIgnoreCase);
            while (startIndex != -1)
            {
                // The argument is the text between the first '(' after the name and the next ')'.
                // Convert.ToInt32 throws if it is not an integer.
                longitud = sql.IndexOf("(", startIndex + nombreFuncion.Length, System.StringComparison.InvariantCultureIgnoreCase);
                ending = sql.IndexOf(")", longitud + 1, System.StringComparison.InvariantCultureIgnoreCase);

                funcion = sql.Substring(startIndex, ending + 1 - startIndex);

                string sAux = sql.Substring(longitud + 1, ending - longitud - 1);
                id_necesidad = Convert.ToInt32(sAux);

                // After sorting by Orden, Find returns the material with the lowest Orden for that
                // need.
                MaterialDL mat = pLstMateriales.OrderBy(x => x.Orden).ToList().Find(x => x.ID_NecesidadMaterial == id_necesidad);

                if (mat != null)
                {
                    // Every occurrence of this exact call text is replaced, so repeated identical
                    // calls are handled in one pass.
                    sql = sql.Replace(funcion, mat.ID_Familia.ToString());
                }
                else
                {
                    //Ponemos a nulo, de manera que no entre en ningún calificador, siempre y cuando las consulta se hagan como In o Exist.
                    sql = sql.Replace(funcion, "NULL");
                }

                // The search resumes at startIndex, because the replaced call started there and
                // the text at that position has changed.
                startIndex = sql.IndexOf(nombreFuncion, startIndex, StringComparison.InvariantCultureIgnoreCase);
            }
        }


        /// <summary>
        /// Replaces each call of the material-property database function with the quoted
        /// ValorPropiedad of the NecesidadPropiedades entry that matches both arguments, or with ''
        /// when none matches.
        /// </summary>
        private void SustituirPropiedadMaterial(ref string sql, List<NecesidadPropiedades> lstNecesidadPropiedades)
        {
            int startIndex = 0;
            int ending = 0;
            int longitud = 0;
            string funcion = "";
            int id_necesidad = 0;
            int id_propiedadGeneral = 0;

            string nombreFuncion = "dbo." + Constantes.NombreFuncion_propiedad_material;

            startIndex = sql.IndexOf(nombreFuncion, startIndex, System.StringComparison.InvariantCultureIgnoreCase);
            while (startIndex != -1)
            {
                longitud = sql.IndexOf("(", startIndex + nombreFuncion.Length, System.StringComparison.InvariantCultureIgnoreCase);
                ending = sql.IndexOf(")", longitud + 1, System.StringComparison.InvariantCultureIgnoreCase);

                funcion = sql.Substring(startIndex, ending + 1 - startIndex);

                // The first argument is the need id and the second is the general property id.
                // Convert.ToInt32 accepts surrounding spaces, as in "(12, 3)". Fewer than two
                // arguments makes sAux[1] throw.
                string[] sAux = sql.Substring(longitud + 1, ending - longitud - 1).Split(',');
                id_necesidad = Convert.ToInt32(sAux[0]);
                id_propiedadGeneral = Convert.ToInt32(sAux[1]);

                NecesidadPropiedades nPropiedad = lstNecesidadPropiedades.Where(x => x.ID_Necesidad == id_necesidad && x.ID_PropiedadGeneral == id_propiedadGeneral).FirstOrDefault();

                if (nPropiedad != null)
                {
                    // ValorPropiedad is placed between single quotes exactly as stored.
                    sql = sql.Replace(funcion, "'" + nPropiedad.ValorPropiedad + "'");
                }
                else
                {
                    //Ponemos a '', de manera que no entre en ningún calificador, siempre y cuando las consulta se hagan como In o Exist.
                    sql = sql.Replace(funcion, "''");
                }

                startIndex = sql.IndexOf(nombreFuncion, startIndex, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Devuelve busca la funcion con sus parametros
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="nombreFuncion"></param>
        /// <returns></returns>
        private string GetFuncionConParametros(ref string sql, string nombreFuncion)
        {
            int startIndex = 0;
            int ending = 0;
            string funcion = "";

            // The name has to be followed immediately by '(' to match. The match ignores case.
            nombreFuncion = "dbo." + nombreFuncion + "(";
            startIndex = sql.IndexOf(nombreFuncion, startIndex, System.StringComparison.InvariantCultureIgnoreCase);
            if (startIndex != -1)
            {
                // The call ends at the first ')' after its '('. An empty string signals that no
                // call was found.
                ending = sql.IndexOf(")", startIndex + nombreFuncion.Length, System.StringComparison.InvariantCultureIgnoreCase);
                funcion = sql.Substring(startIndex, ending + 1 - startIndex);
            }
            return funcion;
        }

        /// <summary>
        /// Sustituye las funciones reemplazables por su valor
        /// </summary>
        /// <param name="sql"></param>
        private void SustituirFuncionPorValor(ref string sql)
        {
            string funcion = "";

            //Leo cada función que hay que sustituir hasta que tenga valor
            for (int j = 0; j < listFunction2ReplaceInCode.Count; j++)
            {
                // Each function in the list is replaced completely, one call at a time, before the
                // next function is handled.
                funcion = GetFuncionConParametros(ref sql, listFunction2ReplaceInCode[j].string1);

                // Each pass replaces one distinct call text. The next lookup then finds the next
                // call that still remains, such as one with other arguments.
                while (funcion.Length > 0)
                {
                    object objScalar;

                    //Si el cálculo no es dinamico, con el que haya vendrá para esta consulta y lo guardo para las siguientes que vengan
                    if (listFunction2ReplaceInCode[j].calculoDinamico == 0)
                    {
                        // For non-dynamic functions the cached value is reused for any arguments.
                        // It stays in the shared list across rules and needs.
                        if (listFunction2ReplaceInCode[j].TieneValor())
                        {
                            objScalar = listFunction2ReplaceInCode[j].valor;
                        }
                        else
                        {
                            // The call is run as a scalar "select" through the data-access object.
                            objScalar = objEntidadRelacionesQueryDAL.ExecuteScalar("select " + funcion);

                            // A null result ends the loop for this function and leaves its calls
                            // in the SQL. The outer loop then moves on to the next function.
                            if (objScalar == null)
                                break;

                            listFunction2ReplaceInCode[j].valor = objScalar;
                        }
                    }
                    else //Si el cálculo del campo es dinámico busco valor si no lo tengo todavia o si siendo los mismos parámetros
                    {
                        // For dynamic functions the cache is reused only when the stored call
                        // text, arguments included, matches exactly.
                        if (listFunction2ReplaceInCode[j].TieneValor() && listFunction2ReplaceInCode[j].parametros == funcion)
                        {
                            objScalar = listFunction2ReplaceInCode[j].valor;
                        }
                        else
                        {
                            objScalar = objEntidadRelacionesQueryDAL.ExecuteScalar("select " + funcion);

                            if (objScalar == null)
                                break;

                            listFunction2ReplaceInCode[j].valor = objScalar;
                            listFunction2ReplaceInCode[j].parametros = funcion;
                        }
                    }

                    // The value is inserted as a quoted literal when string2 is "string", and as a
                    // number otherwise.
                    if (listFunction2ReplaceInCode[j].string2 == "string")
                    {
                        sql = sql.Replace(funcion, "'" + objScalar.ToString() + "'");
                    }
                    else
                    {
                        // Example: 3.456 becomes "3.46". Two decimals and a dot separator are used
                        // regardless of culture.
                        sql = sql.Replace(funcion, Convert.ToDouble(objScalar).ToString("0.00", CultureInfo.InvariantCulture));
                    }


                    funcion = GetFuncionConParametros(ref sql, listFunction2ReplaceInCode[j].string1);
                }
            }
        }

    }
}
