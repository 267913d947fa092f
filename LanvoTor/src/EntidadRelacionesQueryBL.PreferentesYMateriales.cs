/*
 * Picks a preferred value for each entity, collects entity images and prices materials by building
 * SQL filter text from rule rows in dtEntidadRelacionesQuery, and runs the full material
 * calculation for a project. Rule text holds placeholders such as EntityN.ID_Valor and
 * EntityN.Valor. These are replaced with values from the caller's list of preferred values before
 * SustituirFuncionPorValor runs and the text goes to the data-layer classes. The methods share
 * instance state: the relation table loaded by cargarDTEntidadRelacionesQuery, the errores log,
 * listFunction2ReplaceInCode and materialesBL. ObtenerMaterialesProyecto calls the other steps in
 * a fixed order, so later steps can read the results of earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Globalization;
using GalleRel;
using ObsaVio;
using NorveVia;

namespace LanvoTor
{
    public partial class EntidadRelacionesQueryBL
    {
        #region "Obtencion Entidades Preferentes"
        /// <summary>
        /// Works out one preferred value per id in idsEntidades and writes it into the matching
        /// element of entidadesValorPreferente. The list is changed in place and also returned.
        /// Because substitution reads the same list, a value picked for an earlier id is already
        /// used when later ids' rules are resolved, so the order of idsEntidades matters.
        /// </summary>
        public List<TVPEntidadValorDL> ObtenerEntidadesPreferentes(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            string whereQuery = "";
            StringBuilder whereQueryConcat = new StringBuilder(1024 * 8);
            ValoresBL valoresBL = new ValoresBL();
            // ret is the caller's list itself, not a copy, so every assignment below is visible to
            // the caller.
            List<TVPEntidadValorDL> ret = entidadesValorPreferente;
            List<ValorPosibleDL> valoresPosibles;
            string comp = "";
            string ent;
            int indW;
            int desW;
            int indWHere;

            // Both calls run before the loop: the relation table must be loaded before
            // dtEntidadRelacionesQuery is read, and the function-replacement values are reset
            // before SustituirFuncionPorValor uses them.
            cargarDTEntidadRelacionesQuery();
            resetValuesInlistFunction2ReplaceInCode();

            foreach (TVPIntegerDL idEntidad in idsEntidades)
            {
                whereQuery = "";
                whereQueryConcat.Clear();

                // Picks relation rows whose comma-separated "entidadesReglas" list contains this
                // id as a whole item, so id 12 matches "5,12," but not "112". Empty pieces from
                // leading or trailing commas are dropped.
                foreach (DataRow item in dtEntidadRelacionesQuery.AsEnumerable().Cast<DataRow>().Where(ht => ((from id in ht.Field<string>("entidadesReglas").Split(',') where id.Length > 0 select id).Contains(idEntidad.ID.ToString()))))
                {
                    if (item["whereQuery"].ToString() != "")
                        whereQueryConcat.Append(item["whereQuery"].ToString() + " or ");
                }

                // Each rule was appended with a trailing " or ". Once the text is not empty, it
                // always ends with that four-character separator, and the next step removes it.
                whereQuery = whereQueryConcat.ToString();
                if (whereQuery != "")
                {
                    //Concatenamos todas las entidades con ValorPreferente
                    whereQuery = whereQuery.Substring(0, whereQuery.Length - 4);
                    // Each substitution fills in one entity's values. For example, with IDEntidad
                    // 7, IDValorPreferente 31 and ValorNumerico 3.5, "Entity7.ID_Valor" becomes
                    // "31" and "Entity7.Valor" becomes "3.50". Invariant culture keeps the decimal
                    // point a dot.
                    foreach (TVPEntidadValorDL id in ret)
                    {
                        whereQuery = whereQuery.Replace("Entity" + id.IDEntidad.ToString() + ".ID_Valor", id.IDValorPreferente.ToString()).Replace("Entity" + id.IDEntidad.ToString() + ".Valor", id.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
                    }
                    //Buscamos la entidad segun la Query calculada
                    //query Final
                    comp = "";
                    ent = "";
                    indW = 0;
                    desW = 0;
                    indWHere = 0;
                    // Keeps the entity numbers already logged for this id, so each missing entity
                    // adds only one message to errores.
                    string error = "";
                    // The loop stops only when "Entity" is absent. Any placeholder still
                    // present here has no preferred value, so the whole OR term that holds it is
                    // cut out of the query.
                    while ((indW = whereQuery.IndexOf("Entity", StringComparison.InvariantCultureIgnoreCase)) >= 0)
                    {
                        // Reads the entity number between "Entity" and the next dot. For example,
                        // "Entity12.Valor>1" gives "12".
                        ent = whereQuery.Substring(indW + 6, whereQuery.IndexOf(".", indW + 6) - (indW + 6));

                        // Finds where the term holding the placeholder starts: the nearest " or "
                        // before it. If there is none, the start is just after a preceding "WHERE"
                        // (its five letters are skipped), or else position 0.
                        desW = indW > 0 ? whereQuery.LastIndexOf(" or ", indW - 1, StringComparison.InvariantCultureIgnoreCase) : -1;
                        if (desW == -1)
                        {
                            desW = indW > 0 ? whereQuery.LastIndexOf("WHERE", indW - 1, StringComparison.InvariantCultureIgnoreCase) : -1;
                            if (desW != -1)
                                desW = desW + 5;
                            else
                                desW = 0;
                        }

                        if (!error.Contains(ent + " "))
                        {
                            error += ent + " ";
                            errores.Append("Entidad " + ent + " sin valor, se elimina del calculo de la regla de la entidad " + idEntidad.ID.ToString() + Environment.NewLine);
                        }
                        if (desW != -1)
                        {
                            // Finds the end of the term: the next " or " after the placeholder. If
                            // there is none, everything from desW to the end is dropped. For
                            // example, "A=1 or Entity5.Valor>1" becomes "A=1".
                            indWHere = whereQuery.IndexOf(" or ", indW + 6, StringComparison.InvariantCultureIgnoreCase);
                            if (indWHere != -1)
                            {
                                // When the cut does not start at an " or " (at 0 or after WHERE)
                                // the following " or " is removed with the term, e.g.
                                // "Entity5.Valor>1 or A=2" becomes "A=2". Otherwise the cut keeps
                                // the following " or " and drops the one before the term.
                                if (!whereQuery.Substring(desW).StartsWith(" or ", StringComparison.InvariantCultureIgnoreCase))
                                    indWHere = indWHere + 4;
                                whereQuery = whereQuery.Remove(desW, indWHere - desW);
                            }
                            else
                                whereQuery = whereQuery.Remove(desW);
                        }
                    }

                    // If every term was removed, "1=0" keeps the WHERE clause valid while matching
                    // no values.
                    if (whereQuery.Length == 0)
                        whereQuery = "1=0";

                    //Me sustituye las Fx y valores en ves de enitdades
                    SustituirFuncionPorValor(ref whereQuery);

                    //query Final
                    // La query es Cada ENTIDAD y su valor
                    // Los valores de la entidad de los VALORES
                    // Los valores preferentes de las ENTIDADES
                    // de ahi la query le añade todas las entiendades que no tienen valor preferente con un 0 para saber si tiene valor preferente o no
                    whereQuery = "select * from (Select Id_EntidadValor,ID_Valor,Valor,ValorNumerico,OrdenValor,null ID_ValorPreferente from valores where " + whereQuery + comp +
                        " union Select Id_EntidadValor,ID_Valor,Valor,ValorNumerico,OrdenValor,ID_ValorPreferente from Valores v inner join Entidades e on v.ID_EntidadValor=e.ID_Entidad and v.ID_Valor=e.ID_ValorPreferente where e.ID_Entidad=" + idEntidad.ID.ToString() + ") v order by Id_EntidadValor,ID_ValorPreferente,OrdenValor";
                }
                else
                    whereQuery = "Select Id_EntidadValor,ID_Valor,Valor,ValorNumerico,OrdenValor,ID_ValorPreferente from Valores v inner join Entidades e on v.ID_EntidadValor=e.ID_Entidad and v.ID_Valor=e.ID_ValorPreferente where e.ID_Entidad=" + idEntidad.ID.ToString();
                    

                //Obtenemos los valores preferentes segun la query
                valoresPosibles = valoresBL.getListValoresPreferentes(whereQuery);
                // valoresPosibles has the values matched by the rules, with a null
                // ID_ValorPreferente, joined by union to the value stored as the entity's
                // preferred value in Entidades. The rows are ordered by entity, then
                // ID_ValorPreferente, then OrdenValor. When no rule text was found, only the
                // stored preferred value is queried.
                if (valoresPosibles.Count > 0)
                {
                    //Buscamos posicion preferente para sustituir los valores por defecto 
                    int indexPreferente = ret.FindIndex(v => v.IDEntidad == idEntidad.ID);
                    // Only an entity that already has an element in ret is updated. Result rows
                    // for ids not in the list are ignored.
                    if (indexPreferente != -1)
                    {
                        //Crear log de mas de 1 valor preferente
                        if ((from v in valoresPosibles
                             where v.Descripcion == null || v.Descripcion.Length == 0
                             select v).Count() > 1)
                        {
                            // If more than one candidate has an empty Descripcion, the result is
                            // ambiguous. The entity is marked with IDValorPreferente 0, Valor "-1"
                            // and ValorNumerico -1, and the ids of the ambiguous candidates are
                            // logged.
                            ret[indexPreferente].IDValorPreferente = 0;
                            ret[indexPreferente].Valor = "-1";
                            ret[indexPreferente].ValorNumerico = -1;
                            errores.Append("Error: Mas de un valor Preferente" + Environment.NewLine);
                            errores.Append("  ID_Entidad (" + idEntidad.ID.ToString() + ") ID_Valor (");
                            for (int i = 0; i < valoresPosibles.Count; i++)
                            {
                                if (valoresPosibles[i].Descripcion == null || valoresPosibles[i].Descripcion.Length == 0)
                                    errores.Append(valoresPosibles[i].IDValor + ",");
                            }
                            // Removes the trailing comma from the logged id list. At least two ids
                            // were appended, because the count was checked to be above one.
                            errores.Remove(errores.Length - 1, 1);
                            errores.Append(")" + Environment.NewLine);
                        }
                        else
                        {
                            // Otherwise the first row in query order becomes the preferred value.
                            ret[indexPreferente].IDValorPreferente = valoresPosibles[0].IDValor;
                            ret[indexPreferente].Valor = valoresPosibles[0].Valor;
                            ret[indexPreferente].ValorNumerico = valoresPosibles[0].ValorNumerico;
                        }
                    }
                }
                else
                {
                    // If no value was found, the entity is marked with 0, "0" and 0. This keeps it
                    // apart from the -1 marking used for an ambiguous result.
                    errores.Append("Error: ID_Entidad (" + idEntidad.ID.ToString() + ") ID_Valor (0) sin valor Preferente" + Environment.NewLine);
                    int indexPreferente = ret.FindIndex(v => v.IDEntidad == idEntidad.ID);
                    if (indexPreferente != -1)
                    {
                        ret[indexPreferente].IDValorPreferente = 0;
                        ret[indexPreferente].Valor = "0";
                        ret[indexPreferente].ValorNumerico = 0;
                    }
                }

            }//foreach (TVPIntegerDL id in idsEntidades)

            // The caller's own list is returned, now holding the updated preferred values.
            return ret;
        }
        #endregion

        #region "Obtencion Imagenes"
        /// <summary>
        /// Builds one OR-joined filter covering all given entities and returns their value images
        /// through ValoresBL.ListaValoresImagenes. An image stored on the value is used first, and
        /// otherwise the image of a rule result joined through the "reglasID" conditions.
        /// </summary>
        public List<EntidadImagenValorDL> ObtenerImagenesDeEntidades(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            string whereQuery = "";
            string leftJoinQuery = "";
            StringBuilder whereQueryConcat = new StringBuilder(8000);
            StringBuilder reglasIDConcat = new StringBuilder(8000);
            
            cargarDTEntidadRelacionesQuery();
            
            foreach (TVPIntegerDL entidad in idsEntidades)
            {
                // Relation rows are matched to each entity the same way as in
                // ObtenerEntidadesPreferentes. Their where text and reglasID conditions are
                // collected into two separate builders.
                foreach (DataRow item in dtEntidadRelacionesQuery.AsEnumerable().Cast<DataRow>().Where(ht => ((from id in ht.Field<string>("entidadesReglas").Split(',') where id.Length > 0 select id).Contains(entidad.ID.ToString()))))
                {
                    string whereq = item["whereQuery"].ToString();
                    string reglasIDConcatString = item["reglasID"].ToString();
                    if (whereq != "")
                        whereQueryConcat.Append(whereq + " or ");
                    if (reglasIDConcatString != "")
                        reglasIDConcat.Append("(" + reglasIDConcatString + ") OR ");
                }
                // Each entity always adds its own term for values with a non-null image, so its
                // images are returned even when no rule row applies to it.
                whereQueryConcat.Append("(ID_EntidadValor=" + entidad.ID.ToString() + " and v.Imagen IS NOT NULL) OR ");
            }
            whereQuery = whereQueryConcat.ToString();
            // Because every id adds a term ending in " OR ", the last four characters are that
            // separator whenever idsEntidades has at least one element.
            whereQuery = whereQuery.Substring(0, whereQuery.Length - 4);
                
            // Fills in the EntityN placeholders from the preferred values. Placeholders for
            // entities not in the list remain in the text.
            foreach (TVPEntidadValorDL id in entidadesValorPreferente)
            {
                whereQuery = whereQuery.Replace("Entity" + id.IDEntidad.ToString() + ".ID_Valor", id.IDValorPreferente.ToString()).Replace("Entity" + id.IDEntidad.ToString() + ".Valor", id.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
            }

            SustituirFuncionPorValor(ref whereQuery);
            //query Final
            leftJoinQuery = reglasIDConcat.ToString();
            // If no relation row had "reglasID", the join matches no rule results.
            if (leftJoinQuery.Length >= 4)
                leftJoinQuery= leftJoinQuery.Substring(0, leftJoinQuery.Length - 4);
            else
                leftJoinQuery = "1=0";

            leftJoinQuery = "left join Reglas_Resultados r on " + leftJoinQuery;
            // isnull takes v.imagen when it is present and otherwise falls back to r.imagen from
            // the left-joined Reglas_Resultados. The distinct keyword removes repeated rows.
            whereQuery = "Select distinct isnull(v.imagen, r.imagen) imagen,id_valor,0,id_entidadValor from valores v " + leftJoinQuery+ " where " + whereQuery;

            ValoresBL valoresBL = new ValoresBL();
            return valoresBL.ListaValoresImagenes(whereQuery);
        }
        #endregion


        #region "Obtener Materiales Proyecto"
        /// <summary>
        /// Runs the project's material calculation in a fixed order. It works out the needs, splits
        /// off the building and "picas" needs, and gets the materials and characteristics for each
        /// set. It then merges the materials, runs the second pass of needs, marks
        /// non-substitutable materials, and finally prices the whole list and attaches the schemes.
        /// </summary>
        public List<MaterialDL> ObtenerMaterialesProyecto(List<TVPEntidadValorDL> pListaPreferentes)
        {
            resetValuesInlistFunction2ReplaceInCode();
            // num_trafos is computed from the preferred values only when its replacement entry
            // already holds a value. It is set before any rule text is resolved.
            ListaStringString num_trafosToReplace = listFunction2ReplaceInCode.Where(x => x.string1 == "num_trafos" && x.valor != null).FirstOrDefault(); // Controlamos que sea diferente de cuando está como primera pasada
            if (num_trafosToReplace != null)
                num_trafosToReplace.valor = num_trafos(pListaPreferentes,true);

            List<NecesidadDL> lstNecesidadesPicas;
            List<NecesidadDL> lstNecesidadesEdificio;
            // Starts empty and is handed to ObtenerNecesidadesProyecto. It is given to the
            // second-pass step only after all materials are merged.
            List<NecesidadDL> lstNecesidadesSegundaPasada = new List<NecesidadDL>();

            errores.Append("// Calculo Reglas Necesidades" + Environment.NewLine);
            //Obtenemos las necesidades que le afectan al proyecto
            List<NecesidadDL> lstNecesidades = ObtenerNecesidadesProyecto(lstNecesidadesTodos, pListaPreferentes, lstNecesidadesSegundaPasada);
            // Needs are split by group: groups listed in listEdificioTodos go to the building
            // list, and groups in listPicasTodos go to the "picas" list, each ordered by
            // OrdenGrupo. A group listed in both ends up in both.
            lstNecesidadesEdificio = (from x in lstNecesidades
                                      where listEdificioTodos.FindIndex(y => y.ID_GrupoNecesidad == x.ID_GrupoNecesidad) != -1
                                      orderby x.OrdenGrupo
                                      select x).ToList();
            lstNecesidadesPicas = (from x in lstNecesidades
                                   where listPicasTodos.FindIndex(y => y.ID_GrupoNecesidad == x.ID_GrupoNecesidad) != -1
                                   orderby x.OrdenGrupo
                                   select x).ToList();

            // The loop walks backwards so that RemoveAt does not shift items that are still to be
            // checked. It leaves lstNecesidades with only needs that belong to neither special
            // group.
            for (int i = lstNecesidades.Count - 1; i >= 0; i--)
            {
                if (lstNecesidadesPicas.FindIndex(x => x.ID_GrupoNecesidad == lstNecesidades[i].ID_GrupoNecesidad) != -1)
                    lstNecesidades.RemoveAt(i);
                else if (lstNecesidadesEdificio.FindIndex(x => x.ID_GrupoNecesidad == lstNecesidades[i].ID_GrupoNecesidad) != -1)
                    lstNecesidades.RemoveAt(i);
            }


            errores.Append("// Calculo Reglas Materiales" + Environment.NewLine);

            List<MaterialDL> lstMateriales;
            List<MaterialDL> lstMaterialesEdificio;
            List<MaterialDL> lstMaterialesPicas;
            //Obtenemos los materiales que le afectan al proyecto
            lstMateriales = ObtenerMaterialesProyecto(lstNecesidades, pListaPreferentes, true);
            
            // Añadimos Las Caracteristicas para monatrlos el importe
            Caracteristicas(pListaPreferentes, lstMateriales, lstNecesidades);

            // EdificiosCalcular runs after the general materials and their characteristics, and
            // before the building materials are worked out.
            EdificiosCalcular(pListaPreferentes);

            errores.Append("// Calculo Reglas Materiales de ObraCivil" + Environment.NewLine);
            lstMaterialesEdificio = ObtenerMaterialesProyectoEdificio(lstNecesidadesEdificio, pListaPreferentes);
            // Each building material is written as temporary element rows under its own
            // ID_NecesidadMaterial. This happens before the "picas" calculations below run.
            foreach (var item in lstMaterialesEdificio)
            {
                CargarTempElementosMaterial(item, item.ID_NecesidadMaterial);
            }

            errores.Append("// Calculo Reglas Materiales de Picas " + Environment.NewLine);
            // PicasCalculosPostMateriales runs before the "picas" materials are requested. These
            // materials use false as the flag, where the general materials used true.
            PicasCalculosPostMateriales(pListaPreferentes);
            lstMaterialesPicas = ObtenerMaterialesProyecto(lstNecesidadesPicas, pListaPreferentes, false);

            errores.Append("// Calculo Reglas Caracteristicas" + Environment.NewLine);
            Caracteristicas(pListaPreferentes, lstMaterialesPicas, lstNecesidadesPicas);


            // All three lists are merged into lstMateriales. Later steps therefore see every
            // material, including the price step, where Material.ID_Valor references resolve
            // against this whole list.
            if (lstMaterialesEdificio != null)
                lstMateriales.AddRange(lstMaterialesEdificio);
            if (lstMaterialesPicas != null)
                lstMateriales.AddRange(lstMaterialesPicas);

            errores.Append("// Calculo Necesidades Segunda Pasada" + Environment.NewLine);
            ObtenerNecesidadesProyecto2Pasada(lstNecesidadesSegundaPasada, pListaPreferentes, lstMateriales);

            MaterialesNoSustituiblesDL(lstMateriales);

            errores.Append("// Calculo Reglas Precios" + Environment.NewLine);
            ObtenerImportesDeMateriales(lstMateriales, pListaPreferentes);
            lstMateriales = ObtenerEsquemasDeMateriales(lstMateriales, pListaPreferentes);

            return lstMateriales;
        }


        /// <summary>
        /// Returns the data layer's VerificarTierras result unchanged.
        /// </summary>
        public bool VerificarTierras()
        {
           return objEntidadRelacionesQueryDAL.VerificarTierras();
        }
        #endregion

        /// <summary>
        /// Attaches a non-substitutable record to each material-need link that has a need. It does
        /// nothing when no records come back for the given materials.
        /// </summary>
        private void MaterialesNoSustituiblesDL(List<MaterialDL> pMateriales)
        {
            MaterialesBL materialesBL = new MaterialesBL();

            List<MaterialesNoSustituiblesDL> listMaterialesNoSustituibles = materialesBL.ObtenerMaterialesNoSustituiblesByIdMaterial(pMateriales);
            if (listMaterialesNoSustituibles == null || listMaterialesNoSustituibles.Count.Equals(0))
                return;

            foreach (MaterialDL itemMaterialDL in pMateriales)
            {
                if (itemMaterialDL.LstMaterialNecesidadDL != null)
                {
                    if (!itemMaterialDL.LstMaterialNecesidadDL.Count.Equals(0))
                    {
                        foreach (MaterialNecesidadDL itemMaterialNecesidadDL in itemMaterialDL.LstMaterialNecesidadDL)
                        {
                            if (itemMaterialNecesidadDL.NecesidadDL != null)
                            {
                                // A record matches only by material id and need id, and only when
                                // its TipoCentro and NumTrafos are both null. Records with either
                                // field set are never attached here, and the first match wins.
                                MaterialesNoSustituiblesDL noSustituible = listMaterialesNoSustituibles
                                        .Where(itemNoSusti => itemNoSusti.ID_Material == itemMaterialDL.ID_Material &&
                                                                itemNoSusti.ID_Necesidad == itemMaterialNecesidadDL.NecesidadDL.IdNecesidad &&
                                                                itemNoSusti.TipoCentro == null && itemNoSusti.NumTrafos == null).FirstOrDefault();
                                if (noSustituible != null)
                                    itemMaterialNecesidadDL.MaterialesNoSustituiblesDL = noSustituible;
                            }
                        }
                    }
                }
            }
        }
        #region "Materiales Caracteristicas e Importes"
        /// <summary>
        /// Works out the characteristics and prices of one material, using the needs of every
        /// material in plstTodosMateriales. Characteristics are computed with insertar false.
        /// Results reach the caller only through changes made to the object it passed in.
        /// </summary>
        public void Caracteristicas_E_Importes_Material(List<TVPEntidadValorDL> pListaPreferentes, MaterialDL pMaterial, List<MaterialDL> plstTodosMateriales)
        {
            if (pMaterial == null)
                return;

            // The family is loaded only when it is missing, so a family already set is kept.
            if(pMaterial.FamiliaDL==null)
            {
                MaterialesBL materialesBL = new MaterialesBL();
                pMaterial.FamiliaDL= materialesBL.CargarFamilia(pMaterial.ID_Material);
            }
            List<MaterialDL> lstMateriales = new List<MaterialDL>();
            lstMateriales.Add(pMaterial);

            List<NecesidadDL> lstNecesidades = new List<NecesidadDL>();
            // Collects the distinct needs of all materials, keyed by IdNecesidad. When two links
            // share a need, the first one found is kept.
            foreach (MaterialDL itemMaterial in plstTodosMateriales)
            {
                foreach (MaterialNecesidadDL itemMaterialNecesidad in itemMaterial.LstMaterialNecesidadDL
                                                                .Where(itemMaterialNecesidad => itemMaterialNecesidad.NecesidadDL != null))
                {
                    if (lstNecesidades.Find(x => x.IdNecesidad == itemMaterialNecesidad.NecesidadDL.IdNecesidad) == null)
                        lstNecesidades.Add(itemMaterialNecesidad.NecesidadDL);
                }
            }
            ObtenerCaracteristicasDeMateriales(lstMateriales, pListaPreferentes, lstNecesidades, false);
            // Passes plstTodosMateriales so that Material.ID_Valor references in the price rule
            // resolve against all materials, not just this one.
            ObtenerImportesDeMateriales(lstMateriales, pListaPreferentes, plstTodosMateriales);
            
            if (lstMateriales != null)
            {
                // This reassigns only the local parameter. It is not passed by ref, so the
                // caller's variable is not replaced.
                if (!lstMateriales.Count.Equals(0))
                {
                    // Ponemos Resultado en la variable enviada como parametro
                    pMaterial = lstMateriales[0];
                }
            }
        }
        /// <summary>
        /// Gets characteristics for the whole list with insertar true. This is the form used by
        /// ObtenerMaterialesProyecto.
        /// </summary>
        private void Caracteristicas(List<TVPEntidadValorDL> pListaPreferentes, List<MaterialDL> lstMateriales, List<NecesidadDL> lstNecesidades)
        {
            ObtenerCaracteristicasDeMateriales(lstMateriales, pListaPreferentes, lstNecesidades, true);
        }
        #endregion
        #region "Insertar Elementos temporales de Materiales"
        /// <summary>
        /// Writes temporary element rows for a list of materials in a single call to
        /// InsertTempElementosMateriales. It returns without writing when the list is null. Every
        /// material must have FamiliaDL set, because its ID_Linea is read.
        /// </summary>
        public void GrabarTempElementosMaterial(List<MaterialDL> plstMateriales)
        {
            if (plstMateriales == null)
                return;

            List<TempElementosMateriales> lstTempElementosMateriales = new List<TempElementosMateriales>();
            foreach (MaterialDL it in plstMateriales)
            {
                // A material with no characteristics gives one row without a characteristic or
                // element.
                if (it.LstMaterialCaracteristicaDL == null || it.LstMaterialCaracteristicaDL.Count.Equals(0))
                {
                    TempElementosMateriales itTempElementosMateriales = new TempElementosMateriales();
                    itTempElementosMateriales.ID_material = it.ID_Material;
                    itTempElementosMateriales.ID_necesidad = it.ID_NecesidadMaterial;
                    itTempElementosMateriales.ID_linea = it.FamiliaDL.ID_Linea;
                    lstTempElementosMateriales.Add(itTempElementosMateriales);
                }
                else
                {
                    // Otherwise one row is written per characteristic that has an assigned
                    // element. A material whose characteristics all lack an element adds no rows.
                    foreach (MaterialCaracteristicaDL itLstCarac in it.LstMaterialCaracteristicaDL)
                    {
                        if (itLstCarac.Caracteristica != null)
                        {
                            if (itLstCarac.Caracteristica.ElementoAsignado != null)
                            {
                                TempElementosMateriales itTempElementosMateriales = new TempElementosMateriales();
                                itTempElementosMateriales.ID_material = it.ID_Material;
                                itTempElementosMateriales.ID_necesidad = it.ID_NecesidadMaterial;
                                itTempElementosMateriales.ID_caracteristica = itLstCarac.ID_Caracteristica;
                                itTempElementosMateriales.ID_elemento = itLstCarac.Caracteristica.ElementoAsignado.ID_Elemento;
                                itTempElementosMateriales.ID_linea = it.FamiliaDL.ID_Linea;
                                lstTempElementosMateriales.Add(itTempElementosMateriales);
                            }
                        }
                    }
                }
            }

            materialesBL.InsertTempElementosMateriales(lstTempElementosMateriales);
        }
        /// <summary>
        /// Works like GrabarTempElementosMaterial for one material, but the need id comes from
        /// pNecesidad instead of the material. The list sent to the insert can be empty when no
        /// characteristic has an assigned element.
        /// </summary>
        private void CargarTempElementosMaterial(MaterialDL plstMateriales, int pNecesidad)
        {
            if (plstMateriales == null)
                return;

            List<TempElementosMateriales> lstTempElementosMateriales = new List<TempElementosMateriales>();
            if (plstMateriales.LstMaterialCaracteristicaDL == null || plstMateriales.LstMaterialCaracteristicaDL.Count.Equals(0))
            {
                TempElementosMateriales itTempElementosMateriales = new TempElementosMateriales();
                itTempElementosMateriales.ID_material = plstMateriales.ID_Material;
                itTempElementosMateriales.ID_necesidad = pNecesidad;
                itTempElementosMateriales.ID_linea = plstMateriales.FamiliaDL.ID_Linea;
                lstTempElementosMateriales.Add(itTempElementosMateriales);
            }
            else
            {
                foreach (MaterialCaracteristicaDL itLstCarac in plstMateriales.LstMaterialCaracteristicaDL)
                {
                    if (itLstCarac.Caracteristica != null)
                    {
                        if (itLstCarac.Caracteristica.ElementoAsignado != null)
                        {
                            TempElementosMateriales itTempElementosMateriales = new TempElementosMateriales();
                            itTempElementosMateriales.ID_material = plstMateriales.ID_Material;
                            itTempElementosMateriales.ID_necesidad = pNecesidad;
                            itTempElementosMateriales.ID_caracteristica = itLstCarac.ID_Caracteristica;
                            itTempElementosMateriales.ID_elemento = itLstCarac.Caracteristica.ElementoAsignado.ID_Elemento;
                            itTempElementosMateriales.ID_linea = plstMateriales.FamiliaDL.ID_Linea;
                            lstTempElementosMateriales.Add(itTempElementosMateriales);
                        }
                    }
                }
            }

            materialesBL.InsertTempElementosMateriales(lstTempElementosMateriales);
        }
        #endregion
        #region "Obtener Precios de Materiales"
        /// <summary>
        /// For each material with a PreciosMaterial relation row, resolves that row's where text
        /// and stores ImporteMaterial's result in ImporteReglas. Materials with no row, or whose
        /// text ends up empty, keep their current ImporteReglas.
        /// </summary>
        public void ObtenerImportesDeMateriales(List<MaterialDL> pLstMateriales, List<TVPEntidadValorDL> pEntidadesValorPreferente, List<MaterialDL> plstTodosMateriales = null)
        {
            if (pLstMateriales == null || pLstMateriales.Count.Equals(0))
                return;

            ReglasBL reglaBL = new ReglasBL();
            cargarDTEntidadRelacionesQuery();
            cargarDTEntidades();
            string whereQuery = "";
            StringBuilder whereQueryConcat = new StringBuilder(20000);

            DataRow[] foundRows;
            int ind = 0;
            foreach (MaterialDL itemMaterialDL in pLstMateriales)
            {
                // Only the first matching relation row for the material is used.
                foundRows = dtEntidadRelacionesQuery.Select(String.Format("ID_Entidad = {0} and ID_Tipo_Relacion = {1}", itemMaterialDL.ID_Material, Convert.ToInt32(ObsaVio.Enums.TipoRelacionEnum.PreciosMaterial)));
                if (foundRows.GetLength(0) > 0)
                {
                    if (foundRows[0]["whereQuery"].ToString() != "")
                    {
                        whereQuery = foundRows[0]["whereQuery"].ToString();// Obtenemos la query y volvemos a mirar el maximo tamaño
                        // When a material has several needs, each copy carries its own
                        // ID_NecesidadMaterial. That id is put in place of
                        // MaterialesNecesidades.ID_Valor, and 0 leaves the placeholder as it is.
                        if (itemMaterialDL.ID_NecesidadMaterial != 0)  // Sustituimos el id valor de la necesidad si un material tiene varias necesiddaes asignadas
                            whereQuery = whereQuery.Replace("MaterialesNecesidades.ID_Valor", itemMaterialDL.ID_NecesidadMaterial.ToString());
                        foreach (TVPEntidadValorDL id in pEntidadesValorPreferente)
                        {
                            whereQuery = whereQuery.Replace("Entity" + id.IDEntidad.ToString() + ".ID_Valor", id.IDValorPreferente.ToString()).Replace("Entity" + id.IDEntidad.ToString() + ".Valor", id.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
                        }
                        // Each occurrence of Material.ID_Valor is resolved from left to right. The
                        // text before it goes to the builder, and Material_ID_Valor rewrites the
                        // rest starting at the token. The loop moves on only if the returned text
                        // no longer starts with an unresolved token.
                        ind = whereQuery.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                        whereQueryConcat.Clear();
                        while (ind != -1)
                        {
                            whereQueryConcat.Append(whereQuery.Substring(0, ind));
                            whereQuery = Material_ID_Valor(whereQuery.Substring(ind), plstTodosMateriales == null ? pLstMateriales : plstTodosMateriales);
                            ind = whereQuery.IndexOf("Material.ID_Valor", StringComparison.InvariantCultureIgnoreCase);
                        }
                        whereQuery = whereQueryConcat.ToString() + whereQuery;

                        // Element placeholders for characteristics are filled only when the
                        // material has characteristics. The Quitar_ calls that follow then handle
                        // the placeholders that are still left.
                        if (itemMaterialDL.LstMaterialCaracteristicaDL != null && itemMaterialDL.LstMaterialCaracteristicaDL.Count > 0)
                            whereQuery = ImporteElementoCaract(whereQuery, itemMaterialDL);

                        whereQuery = Quitar_Entity(whereQuery);
                        whereQuery = Quitar_ElementoCaract(whereQuery);
                        whereQuery = Sustituir_MaterialNeces(whereQuery, plstTodosMateriales == null ? pLstMateriales : plstTodosMateriales);

                        SustituirFuncionPorValor(ref whereQuery);

                        // An empty filter skips the price call, so no bare " WHERE " is sent.
                        if (whereQuery != string.Empty)
                        {
                            whereQuery = " WHERE " + whereQuery;
                            /// Llamamos a los importes
                            itemMaterialDL.ImporteReglas = reglaBL.ImporteMaterial(itemMaterialDL, whereQuery);
                        }
                    }
                }
            }
        }
        #endregion
        #region "Obtener Caracteristicas de materiales"
        /// <summary>
        /// Wraps one material in a list and passes it, with the other arguments unchanged, to
        /// ObtenerCaracteristicasDeMateriales.
        /// </summary>
        public void ObtenerCaracteristicasDeMaterial(MaterialDL pMaterial, List<TVPEntidadValorDL> pEntidadesValorPreferente, List<NecesidadDL> lstNecesidades, bool insertar)
        {
            List<MaterialDL> pMateriales= new List<MaterialDL>();
            pMateriales.Add(pMaterial);
            ObtenerCaracteristicasDeMateriales(pMateriales, pEntidadesValorPreferente, lstNecesidades, insertar);
        }
        #endregion
    }
}
