/*
 * Turns stored rule definitions into SQL text, and runs the stored filters of entities against the
 * valores table. ObtenerQueryResultadosIDPosibles reads a relation together with its active rules
 * and their active conditions. It emits one SELECT whose WHERE joins one parenthesised clause per
 * rule with OR, and it reports the IDs of matched result rows through its ref parameter.
 * ObtenerValoresPosibleDeEntidades and ObtenerEntidadesVisibles instead gather the whereQuery
 * fragments held in dtEntidadRelacionesQuery for each requested entity. They replace
 * EntityN.ID_Valor and EntityN.Valor references with the caller's preferred values, pass the text
 * through SustituirFuncionPorValor and query through ValoresBL. Those two call
 * cargarDTEntidadRelacionesQuery (and cargarDTEntidades) before reading the class-level tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalleRel;
using NorveVia;
using System.Data;
using System.Globalization;


namespace LanvoTor
{
    public partial class EntidadRelacionesQueryBL
    {
        #region Funciones

        /// <summary>
        /// Builds the WHERE by walking each active rule in turn. Inside a rule, conditions without
        /// a relevant entity column become function calls of the form "dbo.Funcion(args) op value".
        /// The rest are grouped by kind and id, and each group becomes IN, NOT IN and comparison
        /// clauses. These are ANDed into valoresACumplir together with a filter on the rule's
        /// active results. Rule clauses are ORed into selectCumplen. The returned text is "Select
        /// *" plus the FROM picked by id_tipo_relacion, or "" when no active rule exists.
        /// sqlReglasID is overwritten and ends as "in (...)" or "".
        /// </summary>
        public string ObtenerQueryResultadosIDPosibles(int id_relacion, ref string sqlReglasID, int id_tipo_relacion = 0)
        {
            //Variables auxiliares para saber si una entidad ya existía.
            //Id_entidad empezará con numeros negativos para comprobar es materiales y lo mismo para la name_table

            int tipoQuery = 0;
            // tipoQueryAux, cont1EntidadesAux, name_tableAux, name_tableMateriales and
            // esNumericoAux describe the group of entity conditions being collected; a condition
            // whose kind or id differs from them makes that group be written out. Only
            // cont1EntidadesAux and name_tableAux are reset at the start of each rule, so the
            // others carry over from the previous rule.
            int tipoQueryAux = 0;
            int id_entidad = 0;
            int id_entidad_objetivo = 0;
            int cont1EntidadesAux = 0;
            // esNumerico is true for entities whose Tipo_Entidad is "numerico" or "enumerado";
            // such entities are compared on the .Valor column, every other kind on .ID_Valor.
            bool esNumerico = false;
            bool esNumericoAux = false;
            // EsManual selects the function-call path for a condition; it is recomputed for every
            // condition before it is read.
            bool EsManual = false;
            string name_tableAux = "";
            string query_resultado = "";
            string namesTable = "";
            string name_table = "";
            string name_tableMateriales = "";
            string query_familia = "";
            string valor = "";
            double valorNumerico;
            int id;



            // valoresACumplir collects the AND-joined clauses of the current rule, selectCumplen
            // the OR-joined clauses of all rules, and reglaCumplen the single clause being
            // assembled; the capacities are only initial sizes and the builders grow as needed.
            StringBuilder valoresACumplir = new StringBuilder(20000);
            StringBuilder selectCumplen = new StringBuilder(100000);
            StringBuilder reglaCumplen = new StringBuilder(1000);
            string select = "";
            // entidades1Cumplen holds the values of "=" conditions of the current group,
            // entidades1Fallan those of "<>", and setEntidadesAux finished comparison snippets
            // such as "(Entity12.Valor<=5)".
            List<string> entidades1Cumplen = new List<string>();
            List<string> entidades1Fallan = new List<string>();
            List<string> setEntidadesAux = new List<string>();
            List<structRegla> setEntidades = new List<structRegla>();


            RelacionDL relacion = new RelacionDL();
            RelacionesBL relacionBL = new RelacionesBL();
            ElementoBL elementoBL = new ElementoBL();
            // The relation supplies ID_Entidad_Objetivo, the target id every rule's result filter
            // is bound to, and ID_Tipo_Relacion, used for the entity ordering and to decide how
            // sqlReglasID is finished.
            relacion = relacionBL.SelectRelacion(id_relacion);


            EntidadesBL entidadesBL = new EntidadesBL();
            // Entities, functions, rules and conditions are loaded once here and then filtered in
            // memory with DataTable.Select inside the loops, so the loops do not reload them.
            DataTable dtAllEntidades = entidadesBL.SelectAllDataTable();

            FuncionesBL funcionesBL = new FuncionesBL();

            DataTable dtFunciones = funcionesBL.ObtenerFunciones();

            ReglasBL reglasBL = new ReglasBL();
            DataTable dtReglas = reglasBL.SelectReglas(id_relacion);
            DataTable dtReglasCondiciones = reglasBL.SelectReglasCondiciones(id_relacion);
            DataRow[] drEntidad, campo, drResultados;

            List<string> entidadesEnReglas = new List<string>();
            List<string> entidadesValorPreferente = new List<string>();
            List<string> entidadesNecesidad = new List<string>();
            string entidadValorPreferente = "";

            // Both branches look up the target entity the same way; the row must exist, because
            // drEntidad[0] throws IndexOutOfRangeException on an empty result. Only for
            // ElementoValorPreferente is its ID_ValorPreferente text kept, for use after the loop.
            if (id_tipo_relacion != (int)TIE_TipoRelacion.ElementoValorPreferente)
                drEntidad = dtAllEntidades.Select("ID_Entidad = " + relacion.ID_Entidad_Objetivo);
            else
            {
                drEntidad = dtAllEntidades.Select("ID_Entidad = " + relacion.ID_Entidad_Objetivo);
                entidadValorPreferente = drEntidad[0]["ID_ValorPreferente"].ToString();
            }

            //Ordenamos las entidades dentro de las reglas

            id_entidad_objetivo = relacion.ID_Entidad_Objetivo;
            List<int> listadoOrdenEntidades = relacionBL.SelectOrdenEntidadesEnReglas(id_entidad_objetivo, relacion.ID_Tipo_Relacion);

            // "*" makes the final statement return every column of the chosen table.
            query_resultado = "*";
            // The FROM table depends on the id_tipo_relacion argument; any type not listed,
            // including the default 0, reads from valores.
            switch (id_tipo_relacion)
            {
                case (int)TIE_TipoRelacion.ReglaMaterial:
                    namesTable = " from MaterialesNecesidades ";
                    break;
                case (int)TIE_TipoRelacion.ReglaElemento:
                    namesTable = " from Elementos ";
                    break;
                case (int)TIE_TipoRelacion.ReglaResultado:
                    namesTable = " from Reglas_Resultados ";
                    break;
                case (int)TIE_TipoRelacion.ReglaTexto:
                    namesTable = " from Textos ";
                    break;
                case (int)TIE_TipoRelacion.PlanoMaterial:
                    namesTable = " from Planos ";
                    break;
                case (int)TIE_TipoRelacion.EsquemaMaterial:
                    namesTable = " from EsquemasMateriales ";
                    break;
                default:
                    namesTable = " from valores ";
                    break;
            }
            // sqlReglasID is cleared here and then accumulates "ID," entries for rule results
            // added at the bottom of each rule iteration.
            sqlReglasID = "";
            try
            {
                // Only rules with Activo=1 contribute, and each one adds exactly one OR branch to
                // selectCumplen.
                foreach (DataRow drRegla in dtReglas.Select("Activo=1"))
                {

                    // Per-rule state is cleared so values and clauses from the previous rule do
                    // not leak into this one.
                    entidades1Cumplen.Clear();
                    entidades1Fallan.Clear();
                    setEntidadesAux.Clear();
                    reglaCumplen.Clear();
                    select = "";
                    valoresACumplir.Clear();

                    cont1EntidadesAux = 0;
                    name_tableAux = "";


                    // Sorting by entity, characteristic and need before id keeps conditions on the
                    // same target next to each other, which the grouping below depends on; two
                    // runs of the same target split by another kind would be written as two
                    // separate clauses.
                    foreach (DataRow drCondicion in dtReglasCondiciones.Select("ID_Regla = " + drRegla["ID"] + " and Activo = 1", "Id_entidad, id_caracteristica , id_necesidad, id asc"))
                    {
                        // A condition with an entity is never manual. Without one, it is manual
                        // only when every column the relation type can use is empty; under
                        // ReglaMaterial, for example, it is manual when both ID_GRUPONECES and
                        // ID_FAMILIA are empty. Types not listed here treat every entity-less
                        // condition as manual.
                        if (drCondicion["ID_ENTIDAD"].ToString() == string.Empty)
                        {
                            if (id_tipo_relacion == (int)TIE_TipoRelacion.ReglaMaterial)
                            {
                                if (drCondicion["ID_GRUPONECES"].ToString() == string.Empty && drCondicion["ID_FAMILIA"].ToString() == string.Empty)
                                {
                                    EsManual = true;
                                }
                                else
                                {
                                    EsManual = false;
                                }
                            }
                            else if (id_tipo_relacion == (int)TIE_TipoRelacion.ReglaElemento)
                            {
                                if (drCondicion["ID_GRUPONECES"].ToString() == string.Empty && drCondicion["ID_MATERIAL"].ToString() == string.Empty && drCondicion["ID_NECESIDAD"].ToString() == string.Empty && drCondicion["ID_FAMILIA"].ToString() == string.Empty)
                                {
                                    EsManual = true;
                                }
                                else
                                {
                                    EsManual = false;
                                }
                            }
                            else if (id_tipo_relacion == (int)TIE_TipoRelacion.ReglaResultado)
                            {
                                if (drCondicion["ID_CARACTERISTICA"].ToString() == string.Empty && drCondicion["ID_FAMILIA"].ToString() == string.Empty && drCondicion["ID_MATERIAL"].ToString() == string.Empty
                                    && drCondicion["ID_NECESIDAD"].ToString() == string.Empty)
                                {
                                    EsManual = true;
                                }
                                else
                                {
                                    EsManual = false;
                                }
                            }
                            else if (id_tipo_relacion == (int)TIE_TipoRelacion.ReglaTexto)
                            {
                                if (drCondicion["ID_GRUPONECES"].ToString() == string.Empty && drCondicion["ID_CARACTERISTICA"].ToString() == string.Empty && drCondicion["ID_FAMILIA"].ToString() == string.Empty
                               && drCondicion["ID_NECESIDAD"].ToString() == string.Empty && drCondicion["ID_MATERIAL"].ToString() == string.Empty)
                                {
                                    EsManual = true;
                                }
                                else
                                {
                                    EsManual = false;
                                }
                            }
                            else if (id_tipo_relacion == (int)TIE_TipoRelacion.PlanoMaterial)
                            {
                                if (drCondicion["ID_CARACTERISTICA"].ToString() == string.Empty && drCondicion["ID_NECESIDAD"].ToString() == string.Empty
                                    && drCondicion["ID_MATERIAL"].ToString() == string.Empty && drCondicion["ID_GRUPONECES"].ToString()== string.Empty)
                                {
                                    EsManual = true;
                                }
                                else
                                {
                                    EsManual = false;
                                }
                            }
                            else if (id_tipo_relacion == (int)TIE_TipoRelacion.EsquemaMaterial)
                            {
                                if (drCondicion["ID_GRUPONECES"].ToString() == string.Empty && drCondicion["ID_NECESIDAD"].ToString() == string.Empty && drCondicion["ID_CARACTERISTICA"].ToString() == string.Empty
                                    && drCondicion["ID_MATERIAL"].ToString() == string.Empty)
                                {
                                    EsManual = true;
                                }
                                else
                                {
                                    EsManual = false;
                                }
                            }
                            else
                            {
                                EsManual = true;
                            }
                        }
                        else
                        {
                            EsManual = false;
                        }


                        // Function condition: builds "dbo.<Funcion>(<arguments>)<Operando><value>"
                        // and ANDs it straight onto the rule, without passing through the group
                        // lists.
                        if (EsManual)   //En estas reglas no aparece familia
                        {
                            reglaCumplen.Clear();
                            // The function row is looked up by ID_FUNCION and must exist, since
                            // campo[0] throws otherwise.
                            campo = dtFunciones.Select("ID =" + drCondicion["ID_FUNCION"]);

                            reglaCumplen.Append("dbo." + campo[0]["Funcion"].ToString() + "(");

                            string reglaCumplen2 = "";
                            // When ParametrosNoFijos is set, the condition's own Parametros text
                            // is used verbatim as the argument list; otherwise the arguments come
                            // from the function's parameter columns.
                            if (campo[0]["ParametrosNoFijos"] != System.DBNull.Value && Convert.ToBoolean(campo[0]["ParametrosNoFijos"]))
                            {
                                reglaCumplen2 = drCondicion["Parametros"].ToString() + ",";
                            }
                            else
                            {
                                // Reads up to 33 consecutive parameter columns starting at
                                // TIFU_FUNCIONES.pEntidad1 and stops at the first DBNull, so
                                // parameters must be stored without gaps.
                                for (int i = 0; i < 33; i++)
                                {
                                    if (System.DBNull.Value.Equals(campo[0][(int)TIFU_FUNCIONES.pEntidad1 + i]))
                                    {
                                        break;
                                    }

                                    // A parameter column holds either one of the names pNecesidad,
                                    // pMaterial, pElemento or pCaracteristica, or an entity id.
                                    // pNecesidad becomes the target id only for ReglaMaterial; for
                                    // other types the literal name is written into the SQL text.
                                    if (campo[0][(int)TIFU_FUNCIONES.pEntidad1 + i].ToString().Trim() == "pNecesidad")
                                    {
                                        if (id_tipo_relacion == (int)TIE_TipoRelacion.ReglaMaterial)
                                        {
                                            reglaCumplen2 += id_entidad_objetivo + ",";
                                        }
                                        else
                                        {
                                            reglaCumplen2 += "pNecesidad,";
                                        }
                                    }
                                    else if (campo[0][(int)TIFU_FUNCIONES.pEntidad1 + i].ToString().Trim() == "pMaterial")
                                    {
                                        // pMaterial takes the ID_ValorResultado of the first
                                        // active result of this rule, or stays as the literal name
                                        // when the rule has no active result.
                                        DataTable dTable2 = reglasBL.SelectReglasResultadosByIDRegla(Convert.ToInt32(drRegla["ID"]));

                                        drResultados = dTable2.Select("Activo=1");
                                         if (drResultados.Length > 0)
                                        {
                                            reglaCumplen2 += drResultados[0]["ID_ValorResultado"] + ",";
                                        }
                                        else
                                        {
                                            reglaCumplen2 += "pMaterial,";
                                        }
                                    }
                                    else if (campo[0][(int)TIFU_FUNCIONES.pEntidad1 + i].ToString().Trim() == "pElemento")
                                    {
                                        // pElemento becomes "@Material<id>@elemento" from the
                                        // first active result; with no active result no argument
                                        // is added at all, so the call gets one argument fewer.
                                        DataTable dTable2 = reglasBL.SelectReglasResultadosByIDRegla(Convert.ToInt32(drRegla["ID"]));
                                        drResultados = dTable2.Select("Activo=1");
                                        

                                        if (drResultados.Length > 0)
                                        {
                                            reglaCumplen2 += "@Material" + drResultados[0]["ID_ValorResultado"] + "@elemento,";
                                        }
                                    }
                                    else if (campo[0][(int)TIFU_FUNCIONES.pEntidad1 + i].ToString().Trim() == "pCaracteristica")
                                    {
                                        DataTable dTable2 = reglasBL.SelectReglasResultadosByIDRegla(Convert.ToInt32(drRegla["ID"]));
                                        drResultados = dTable2.Select("Activo=1");

                                        if (drResultados.Length > 0)
                                        {
                                            // The result value goes through Convert.ToInt16, so it
                                            // must lie within -32768..32767 or an
                                            // OverflowException is thrown; the argument text
                                            // itself comes from obtenerCaractElemento.
                                            id = Convert.ToInt16(drResultados[0]["ID_ValorResultado"].ToString());
                                            reglaCumplen2 += elementoBL.obtenerCaractElemento(id) + ",";
                                        }
                                    }
                                    else
                                    {
                                        // Any other parameter is read as an entity id. It becomes
                                        // "Entity<id>.Valor" for numerico or enumerado entities
                                        // and "Entity<id>.ID_Valor" otherwise, the same column
                                        // forms the grouped conditions produce.
                                        drEntidad = dtAllEntidades.Select("ID_Entidad = " + Convert.ToInt32(campo[0][(int)TIFU_FUNCIONES.pEntidad1 + i]));
                                        if (drEntidad[0]["Tipo_Entidad"].ToString() == "numerico" || drEntidad[0]["Tipo_Entidad"].ToString() == "enumerado")
                                        {
                                            reglaCumplen2 += "Entity" + campo[0][(int)TIFU_FUNCIONES.pEntidad1 + i].ToString().Trim() + ".Valor,";
                                        }
                                        else
                                        {
                                            reglaCumplen2 += "Entity" + campo[0][(int)TIFU_FUNCIONES.pEntidad1 + i].ToString().Trim() + ".ID_Valor,";
                                        }
                                    }
                                }
                            }

                            // Replaces the trailing comma with the closing parenthesis, so
                            // "Entity12.Valor,5," becomes "Entity12.Valor,5)". With no arguments
                            // only ")" is added, giving "dbo.F()".
                            if (reglaCumplen2 != "")
                            {
                                reglaCumplen2 = reglaCumplen2.Substring(0, reglaCumplen2.Length - 1) + ")";
                            }
                            else
                            {
                                reglaCumplen2 += ")";
                            }


                            // ValorManual is inserted raw; ValorTexto is wrapped in single quotes
                            // with inner quotes doubled. If both are DBNull, valor keeps whatever
                            // the previous condition left in it.
                            if (drCondicion["ValorManual"] != System.DBNull.Value)
                            {
                                valor = drCondicion["ValorManual"].ToString();
                            }
                            else if (drCondicion["ValorTexto"] != System.DBNull.Value)
                            {
                                valor = "'" + drCondicion["ValorTexto"].ToString().Replace("'", "''") + "'";
                            }

                            // Every comma becomes a dot, turning decimal commas into SQL decimals
                            // ("2,5" to "2.5"); this also applies inside quoted text values.
                            valor = valor.Replace(',', '.');

                            // For a function F with arguments Entity12.Valor and 5, Operando ">"
                            // and ValorManual "2,5", the clause is "dbo.F(Entity12.Valor,5)>2.5".
                            reglaCumplen2 = reglaCumplen2 + drCondicion["Operando"].ToString() + valor;

                            reglaCumplen.Append(reglaCumplen2);

                            // The first clause of the rule opens valoresACumplir; later ones are
                            // joined with " and ".
                            if (valoresACumplir.Length == 0)
                            {
                                valoresACumplir.Append("(" + reglaCumplen + ")");
                            }
                            else
                            {

                                valoresACumplir.Append(" and (" + reglaCumplen + ")");
                            }
                        }
                        else
                        {
                            // Grouped path. esNumerico and query_familia are reset so that only
                            // the entity and family branches below set them; characteristic, need,
                            // group and material conditions therefore compare on .ID_Valor.
                            esNumerico = false;
                            query_familia = "";

                            // The first non-null of ID_ENTIDAD, ID_NECESIDAD, ID_CARACTERISTICA,
                            // ID_FAMILIA, ID_GRUPONECES and ID_MATERIAL, checked in that order,
                            // decides the kind (tipoQuery 1 to 6) and the table alias.
                            if (drCondicion["ID_ENTIDAD"] != System.DBNull.Value)
                            {
                                tipoQuery = 1;
                                id_entidad = Convert.ToInt32(drCondicion["ID_ENTIDAD"]);
                                drEntidad = dtAllEntidades.Select("ID_Entidad = " + id_entidad);
                                if (drEntidad[0]["Tipo_Entidad"].ToString() == "numerico" || drEntidad[0]["Tipo_Entidad"].ToString() == "enumerado")
                                {
                                    esNumerico = true;
                                }
                                else
                                {
                                    esNumerico = false;
                                }
                                // When the id is not yet in entidadesEnReglas a structRegla is
                                // recorded. That list is not cleared per rule, so later rules
                                // reuse the alias without recording it again; either way the alias
                                // is "Entity<id>".
                                if (!entidadesEnReglas.Exists(element => element == (id_entidad.ToString())))  //Si es la primera vez que se usa en la condición
                                {
                                    entidadesEnReglas.Add(id_entidad.ToString());
                                    name_table = "Entity" + id_entidad.ToString();

                                    structRegla reglaElemento = new structRegla();
                                    reglaElemento.id_relacion = id_relacion;
                                    reglaElemento.id_entidad = id_entidad;
                                    reglaElemento.entidad = "";
                                    reglaElemento.nameTable = name_table;
                                    
                                    setEntidades.Add(reglaElemento);
                                   

                                    //En este caso no es necesario indicar el tipo de entidad, ya que está todo en una sola tabla.
                                    int ordenEntidadActual = listadoOrdenEntidades.IndexOf(id_entidad);
                                }
                                else
                                {
                                    name_table = "Entity" + id_entidad.ToString();
                                }
                            }
                            else if (drCondicion["ID_NECESIDAD"] != System.DBNull.Value)
                            {
                                tipoQuery = 2;
                                id_entidad = Convert.ToInt32(drCondicion["ID_NECESIDAD"]);


                                // The alias "MaterialNeces<id>" is the same on both branches; only
                                // the structRegla record depends on the list check.
                                if (!entidadesNecesidad.Exists(element => element == (id_entidad.ToString())))  //Si es la primera vez que se usa en la condición
                                {
                                    entidadesValorPreferente.Add(id_entidad.ToString());

                                    name_table = "MaterialNeces" + id_entidad.ToString();
                                    structRegla reglaElemento = new structRegla();

                                    reglaElemento.id_relacion = id_relacion;
                                    reglaElemento.id_entidad = id_entidad;
                                    reglaElemento.entidad = "";
                                    reglaElemento.nameTable = name_table;
                                    setEntidades.Add(reglaElemento);
                                }
                                else
                                {
                                    name_table = "MaterialNeces" + id_entidad.ToString();
                                }
                            }
                            else if (drCondicion["ID_CARACTERISTICA"] != System.DBNull.Value)
                            {
                                tipoQuery = 3;
                                id_entidad = Convert.ToInt32(drCondicion["ID_CARACTERISTICA"]);


                                // Same pattern for characteristics with alias
                                // "ElementoCaract<id>"; entidadesValorPreferente is the list
                                // checked and filled here.
                                if (!entidadesValorPreferente.Exists(element => element == (id_entidad.ToString())))  //Si es la primera vez que se usa en la condición
                                {
                                    entidadesValorPreferente.Add(id_entidad.ToString());

                                    name_table = "ElementoCaract" + id_entidad.ToString();
                                    structRegla reglaElemento = new structRegla();

                                    reglaElemento.id_relacion = id_relacion;
                                    reglaElemento.id_entidad = id_entidad;
                                    reglaElemento.entidad = "";
                                    reglaElemento.nameTable = name_table;
                                    setEntidades.Add(reglaElemento);
                                }
                                else
                                {
                                    name_table = "ElementoCaract" + id_entidad.ToString();
                                }
                            }
                            else if (drCondicion["ID_FAMILIA"] != System.DBNull.Value)
                            {
                                tipoQuery = 4;

                                // Family, group and material conditions carry no entity id, so
                                // fixed negative ids (-3, -1, -2) serve as their group keys; these
                                // never equal a positive entity id, so each of these kinds forms
                                // its own group in the comparison below.
                                id_entidad = -3;
                                name_table = "Material";
                                // For families the values are family ids, so the IN list is
                                // wrapped in this subquery; values 8 and 9 give "Material.ID_Valor
                                // in (select ID_Material from Materiales where ID_Familia in
                                // (8,9))".
                                query_familia = "select ID_Material from Materiales where ID_Familia in ("; //idEntidadValorUnion como especialCampo
                            }
                            else if (drCondicion["ID_GRUPONECES"] != System.DBNull.Value)
                            {
                                tipoQuery = 5;

                                id_entidad = -1;
                                name_table = "Necesidades";
                            }
                            else if (drCondicion["ID_MATERIAL"] != System.DBNull.Value)
                            {
                                tipoQuery = 6;

                                id_entidad = -2;
                                name_table = "MaterialesNecesidades";
                            }
                            else
                            {
                                // A condition with none of these columns set is skipped entirely,
                                // and tipoQuery keeps its previous value.
                                name_table = "";
                            }

                            if (name_table != "")
                            {
                               
                                // A new kind or id closes the current group: its NOT IN list, IN
                                // list and comparisons are ANDed into one clause and appended to
                                // valoresACumplir, then the new condition starts a fresh group. On
                                // the first grouped condition of a rule the lists are empty, so
                                // nothing is written.
                                if ((tipoQuery != tipoQueryAux) || (cont1EntidadesAux != id_entidad)) //Si ya teniamos entidadesAux
                                {
                                    reglaCumplen.Clear();

                                    // For numeric entity 12 with conditions "= 3", "= 4" and "<>
                                    // 7" this yields "Entity12.Valor not in (7) and Entity12.Valor
                                    // in (3,4)". The clause uses the group's saved alias and
                                    // numeric flag, not those of the incoming condition.
                                    if (entidades1Fallan.Count > 0)
                                    {
                                        if (esNumericoAux)
                                        {
                                            reglaCumplen.Append(name_tableAux + ".Valor not in (");
                                        }
                                        else
                                        {
                                            reglaCumplen.Append(name_tableAux + ".ID_Valor not in (");

                                            // For families the subquery text is inserted after
                                            // "not in (" and closed by the extra parenthesis added
                                            // after the values.
                                            if (name_tableMateriales.Length > 0)
                                                reglaCumplen.Append(name_tableMateriales);
                                        }

                                        foreach (string valores in entidades1Fallan)
                                        {
                                            reglaCumplen.Append(valores + ",");
                                        }
                                        // Drops the comma after the last value; the list is
                                        // non-empty here, so Remove always has a character to
                                        // take.
                                        reglaCumplen.Remove(reglaCumplen.Length - 1, 1);

                                        reglaCumplen.Append(")");

                                        if (name_tableMateriales.Length > 0)
                                            reglaCumplen.Append(")");
                                    }

                                    if (entidades1Cumplen.Count > 0)
                                    {
                                        if (reglaCumplen.Length > 0)
                                        {
                                            reglaCumplen.Append(" and ");
                                        }

                                        if (esNumericoAux)
                                        {
                                            reglaCumplen.Append(name_tableAux + ".Valor in (");
                                        }
                                        else
                                        {
                                            reglaCumplen.Append(name_tableAux + ".ID_Valor in (");

                                            if (name_tableMateriales.Length > 0)
                                                reglaCumplen.Append(name_tableMateriales);
                                        }

                                        foreach (string valores in entidades1Cumplen)
                                        {
                                            reglaCumplen.Append(valores + ",");
                                        }
                                        reglaCumplen.Remove(reglaCumplen.Length - 1, 1);

                                        reglaCumplen.Append(")");

                                        if (name_tableMateriales.Length > 0)
                                            reglaCumplen.Append(")");
                                    }

                                    //Exitos Equals y NotEqual!!
                                    if (setEntidadesAux.Count > 0)
                                    {
                                        // Comparisons follow the IN/NOT IN parts, joined with "
                                        // and ", each already wrapped in its own parentheses.
                                        foreach (string valores in setEntidadesAux)
                                        {
                                            if (reglaCumplen.Length == 0)
                                                reglaCumplen.Append(valores);
                                            else
                                                reglaCumplen.Append(" and " + valores);
                                        }
                                    }

                                    // A group whose conditions all used operators other than the
                                    // six handled yields no text, and this check keeps an empty
                                    // "()" out of the rule.
                                    if (reglaCumplen.Length != 0)
                                    {
                                        if (valoresACumplir.Length == 0)
                                        {
                                            valoresACumplir.Append("(" + reglaCumplen + ")");
                                        }
                                        else
                                        {
                                            valoresACumplir.Append(" and (" + reglaCumplen + ")");
                                        }
                                    }
                                    select = "";

                                    // Saves the incoming condition's kind, id, alias and family
                                    // subquery as the new group, whose lists start empty.
                                    cont1EntidadesAux = id_entidad;
                                    tipoQueryAux = tipoQuery;
                                    name_tableAux = name_table;
                                    name_tableMateriales = query_familia;
                                    entidades1Cumplen.Clear();
                                    entidades1Fallan.Clear();
                                    setEntidadesAux.Clear();
                                }

                                // With ID_VALOR set, numeric entities compare on ValorNumerico
                                // formatted with the invariant culture (dot as decimal separator),
                                // others on the ID_VALOR id itself. Without ID_VALOR, ValorManual
                                // must hold a number, since it is converted to double.
                                if (drCondicion["ID_VALOR"] != System.DBNull.Value)
                                {
                                    if (esNumerico)
                                    {
                                        valorNumerico = Convert.ToDouble(drCondicion["ValorNumerico"]);
                                        valor = valorNumerico.ToString("", CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        valor = drCondicion["ID_VALOR"].ToString();
                                    }
                                }
                                else
                                {
                                    valorNumerico = Convert.ToDouble(drCondicion["ValorManual"]);
                                    valor = valorNumerico.ToString("", CultureInfo.InvariantCulture);
                                }

                                // "=" and "<>" values are collected into lists for IN and NOT IN;
                                // the four ordering operators produce ready comparisons on the
                                // alias. Any other operator text adds nothing.
                                switch (drCondicion["Operando"].ToString())
                                {
                                    case ("="):
                                        entidades1Cumplen.Add(valor);

                                        break;
                                    case ("<>"):
                                        entidades1Fallan.Add(valor);

                                        break;
                                    // Numeric entity 12 with "<=" 10 gives "(Entity12.Valor<=10)";
                                    // a non-numeric alias compares its ID_Valor instead.
                                    case ("<="):
                                        if (esNumerico)
                                        {
                                            setEntidadesAux.Add("(" + name_table + ".Valor<=" + valor + ")");
                                        }
                                        else
                                        {
                                            setEntidadesAux.Add("(" + name_table + ".ID_Valor<=" + valor + ")");
                                        }

                                        break;
                                    case (">="):
                                        if (esNumerico)
                                        {
                                            setEntidadesAux.Add("(" + name_table + ".Valor>=" + valor + ")");
                                        }
                                        else
                                        {
                                            setEntidadesAux.Add("(" + name_table + ".ID_Valor>=" + valor + ")");
                                        }

                                        break;
                                    case ("<"):
                                        if (esNumerico)
                                        {
                                            setEntidadesAux.Add("(" + name_table + ".Valor<" + valor + ")");
                                        }
                                        else
                                        {
                                            setEntidadesAux.Add("(" + name_table + ".ID_Valor<" + valor + ")");
                                        }

                                        break;
                                    case (">"):
                                        if (esNumerico)
                                        {
                                            setEntidadesAux.Add("(" + name_table + ".Valor>" + valor + ")");
                                        }
                                        else
                                        {
                                            setEntidadesAux.Add("(" + name_table + ".ID_Valor>" + valor + ")");
                                        }

                                        break;
                                    default:
                                        break;
                                }
                                // esNumericoAux follows the latest grouped condition, which equals
                                // the group's flag because a group only holds conditions of one
                                // kind and id.
                                esNumericoAux = esNumerico;
                            }
                        }
                    }


                    // Each active result of the rule adds its id to select: the rule id for
                    // ReglaResultado, and ID_ValorResultado for every other type.
                    foreach (DataRow drReglaTrue in reglasBL.SelectReglasResultadosByIDRegla(Convert.ToInt32(drRegla["ID"])).Select("Activo=1"))
                    {
                        if (id_tipo_relacion == (int)TIE_TipoRelacion.ReglaResultado)
                            select += drReglaTrue["ID_Regla"] + ",";
                        else
                            select += drReglaTrue["ID_ValorResultado"] + ",";

                        // Result row ids are collected into sqlReglasID only for relation types
                        // outside these six.
                        if ((id_tipo_relacion != (int)TIE_TipoRelacion.ReglaMaterial) &&
                            (id_tipo_relacion != (int)TIE_TipoRelacion.ReglaElemento) &&
                            (id_tipo_relacion != (int)TIE_TipoRelacion.ReglaResultado) &&
                            (id_tipo_relacion != (int)TIE_TipoRelacion.ReglaTexto) &&
                            (id_tipo_relacion != (int)TIE_TipoRelacion.PlanoMaterial)&&
                            (id_tipo_relacion != (int)TIE_TipoRelacion.EsquemaMaterial) )
                        {
                            sqlReglasID += drReglaTrue["ID"] + ",";
                        }
                    }

                    // Writes out the last group of the rule with the same layout as above, using
                    // name_table, the alias of the last grouped condition seen. When the rule had
                    // no grouped conditions the lists are empty and nothing is written.
                    reglaCumplen.Clear();
                    if (entidades1Fallan.Count > 0)
                    {
                        if (esNumericoAux)
                        {
                            reglaCumplen.Append(name_table + ".Valor not in (");
                        }
                        else
                        {
                            reglaCumplen.Append(name_table + ".ID_Valor not in (");

                            if (name_tableMateriales.Length > 0)
                                reglaCumplen.Append(name_tableMateriales);
                        }

                        foreach (string valores in entidades1Fallan)
                        {
                            reglaCumplen.Append(valores + ",");
                        }
                        reglaCumplen.Remove(reglaCumplen.Length - 1, 1);

                        reglaCumplen.Append(")");

                        if (name_tableMateriales.Length > 0)
                            reglaCumplen.Append(")");
                    }


                    if (entidades1Cumplen.Count > 0)
                    {
                        if (reglaCumplen.Length > 0)
                        {
                            reglaCumplen.Append(" and ");
                        }

                        if (esNumericoAux)
                        {
                            reglaCumplen.Append(name_table + ".Valor in (");
                        }
                        else
                        {
                            reglaCumplen.Append(name_table + ".ID_Valor in (");

                            if (name_tableMateriales.Length > 0)
                                reglaCumplen.Append(name_tableMateriales);
                        }

                        foreach (string valores in entidades1Cumplen)
                        {
                            reglaCumplen.Append(valores + ",");
                        }
                        reglaCumplen.Remove(reglaCumplen.Length - 1, 1);

                        reglaCumplen.Append(")");

                        if (name_tableMateriales.Length > 0)
                            reglaCumplen.Append(")");
                    }

                    if (setEntidadesAux.Count > 0)
                    {
                        foreach (string valores in setEntidadesAux)
                        {
                            if (reglaCumplen.Length == 0)
                                reglaCumplen.Append(valores);
                            else
                                reglaCumplen.Append(" and " + valores);
                        }
                    }

                    // ReglaMaterial with target 5 and results 10 and 11 yields " and
                    // (ID_Necesidad=5 and ID_Material in (10,11))"; the leading " and " joins it
                    // to the condition clauses.
                    if (select != "")
                    {
                        select = select.Substring(0, select.Length - 1);
                        switch (id_tipo_relacion)
                        {
                            case (int)TIE_TipoRelacion.ReglaMaterial: //Necesidad/Material
                                select = " and (ID_Necesidad=" + id_entidad_objetivo + " and ID_Material in (" + select + "))";
                                break;
                            case (int)TIE_TipoRelacion.ReglaElemento://Material/Elemento
                                select = " and (Elementos.ID_Material=" + id_entidad_objetivo + " and ID_Elemento in (" + select + "))";
                                break;
                            case (int)TIE_TipoRelacion.ReglaResultado://Elementos reglas
                                select = " and (Id_Regla in (" + select + "))";
                                break;
                            case (int)TIE_TipoRelacion.ReglaTexto://Texto estructura
                                select = " and (Id_Texto in (" + select + "))";
                                break;
                            case (int)TIE_TipoRelacion.PlanoMaterial:
                                select = " and (ID_Material=" + id_entidad_objetivo + " and ID in (" + select + "))";
                                break;
                            case (int)TIE_TipoRelacion.EsquemaMaterial:
                                select = " and (ID_Material=" + id_entidad_objetivo + " and ID in (" + select + "))";
                                break;
                            default:
                                select = " and (ID_EntidadValor=" + id_entidad_objetivo + " and ID_Valor in (" + select + "))";
                                break;
                        }
                    }
                    else
                    {
                        // Without active results the rule is tied only to the target: through
                        // ID_Necesidad for ElementoNecesidad, and through ID_EntidadValor for all
                        // other types.
                        if (id_tipo_relacion == (int)TIE_TipoRelacion.ElementoNecesidad)
                            select = " and (ID_Necesidad=" + id_entidad_objetivo + ")";
                        else
                            select = " and (ID_EntidadValor=" + id_entidad_objetivo + ")";
                    }
                    if (reglaCumplen.Length != 0)
                    {
                        // When NegarRegla is set, "not " prefixes the clause of the final group
                        // only; groups and function calls appended earlier keep their sense.
                        // NegarRegla must not be DBNull, since Convert.ToBoolean throws on it.
                        string neg = Convert.ToBoolean(drRegla["NegarRegla"]) ? "not " : "";
                        if (valoresACumplir.Length == 0)
                        {
                            valoresACumplir.Append(neg + "(" + reglaCumplen + ")");
                        }
                        else
                        {
                            valoresACumplir.Append(" and " + neg + "(" + reglaCumplen + ")");
                        }
                    }

                    // Each rule becomes one branch "(conditions and result filter)" joined with "
                    // or ", so a row matches when it satisfies any active rule.
                    if (selectCumplen.Length == 0)
                    {
                        selectCumplen.Append("(" + valoresACumplir + select + ")");
                    }
                    else
                    {
                        selectCumplen.Append(" or (" + valoresACumplir + select + ")");
                    }
                }

                // The type checked here is the stored relation's, not the id_tipo_relacion
                // argument. For ElementoValorPreferente, sqlReglasID becomes the preferred value
                // read at the start, such as "in (40)", or "" when none was read.
                if (relacion.ID_Tipo_Relacion == (int)TIE_TipoRelacion.ElementoValorPreferente)
                {
                    if (entidadValorPreferente != "")
                    {
                        sqlReglasID = "in (" + entidadValorPreferente + ")";
                    }
                    else
                        sqlReglasID = "";
                }
                else if (sqlReglasID != "")
                {
                    // Otherwise the collected ids lose their trailing comma, so "4,9," becomes "in
                    // (4,9)".
                    sqlReglasID = "in (" + sqlReglasID.Substring(0, sqlReglasID.Length - 1) + ")";
                }

                // Result shape: "Select * from MaterialesNecesidades where (...) or (...)"; with
                // no active rule the method returns "".
                if (selectCumplen.Length != 0)
                {
                    query_resultado = "Select " + query_resultado + namesTable + "where " + selectCumplen.ToString();
                }
                else
                {
                    query_resultado = "";
                }
            }
            catch (Exception)
            {
                // throw; rethrows, so any exception reaches the caller with its original stack
                // trace.
                throw;
            }
            return query_resultado;

        }

        /// <summary>
        /// Obtiene los valores posibles de las entidades indicadas, aplicando las condiciones
        /// guardadas de sus relaciones y sustituyendo los valores preferentes de las entidades.
        /// </summary>
        /// <param name="idsEntidades">IdsEntidades</param>
        /// <param name="entidadesValorPreferente">Valores preferentes de las entidades</param>
        /// <returns>Listado de valores posibles</returns>
        public List<ValorPosibleDL> ObtenerValoresPosibleDeEntidades(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            // builderQueryEntidades ORs together, for each requested entity, all of its non-empty
            // stored whereQuery fragments plus a term admitting that entity's own visible values.
            string queryEntidades = "";
            StringBuilder builderQueryEntidades = new StringBuilder(130000);

            //Selecciono el where de las entidades
            cargarDTEntidadRelacionesQuery();
            // Entities are processed in the order given, and each entity's fragments and
            // visibility term end with " or ".
            foreach (TVPIntegerDL entity in idsEntidades)
            {
              
                // Rows with an empty whereQuery are filtered out before the conversion; the rest
                // must have an id_entidad within Int16 range, or Convert.ToInt16 throws.
                foreach (DataRow dr in dtEntidadRelacionesQuery.AsEnumerable()
                                                               .Cast<DataRow>()
                                                               .Where(x => x["whereQuery"].ToString() != "" && Convert.ToInt16(x["id_entidad"]) == entity.ID))
                {
                    builderQueryEntidades.Append(dr["whereQuery"].ToString() + " or ");    
                }

                // Entity 7 with one fragment F contributes "F or (ID_EntidadValor=7 and
                // Valor_Visible=1) OR ".
                builderQueryEntidades.Append("(ID_EntidadValor=" + entity.ID.ToString() + " and Valor_Visible=1) OR ");
           
            }

            queryEntidades = builderQueryEntidades.ToString();
            // Cuts the final " OR " (four characters). An empty idsEntidades leaves the builder
            // empty, and Substring then throws ArgumentOutOfRangeException.
            queryEntidades = queryEntidades.Substring(0, queryEntidades.Length - 4);


            //Sustituyo los valores preferentes
            foreach (TVPEntidadValorDL entidad in entidadesValorPreferente)
            {
                // "Entity<id>.ID_Valor" becomes the preferred value id and "Entity<id>.Valor" its
                // number with two decimals; entity 12 with value id 40 and number 3.5 turns
                // "Entity12.Valor>2.5" into "3.50>2.5". The dot after the id keeps Entity1 from
                // matching Entity12.
                queryEntidades = queryEntidades.Replace("Entity" + entidad.IDEntidad.ToString() + ".ID_Valor", entidad.IDValorPreferente.ToString())
                                           .Replace("Entity" + entidad.IDEntidad.ToString() + ".Valor", entidad.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
            }

            // entidadesANegar collects "(id)," for each entity whose remaining references caused a
            // term to be removed.
            string entidadesANegar = "";
            string idEntidad = "";
            int posicionEntidad = 0;
            int posicionFin = 0;
            int posicion = 0;

            //Obtenemos las entidades a negar y tambien le modificamos su query asignado
            while ((posicionEntidad = queryEntidades.IndexOf("Entity", StringComparison.InvariantCultureIgnoreCase)) >= 0)
            {
                // Any "Entity" text still present belongs to an entity with no preferred value, so
                // the OR term containing it is cut out. Each pass removes at least the occurrence
                // found, so the loop ends when none remain, and the search ignores case. The id is
                // the text between "Entity" and the next dot, such as "7" in "Entity7.ID_Valor".
                idEntidad = queryEntidades.Substring(posicionEntidad + 6, queryEntidades.IndexOf(".", posicionEntidad + 6) - (posicionEntidad + 6));
                // The term starts at the nearest " or " before the reference; the posicionEntidad
                // > 0 guard avoids calling LastIndexOf with a start index of -1.
                posicionFin = posicionEntidad > 0 ? queryEntidades.LastIndexOf(" or ", posicionEntidad - 1, StringComparison.InvariantCultureIgnoreCase) : -1;

                if (posicionFin == -1)
                {
                    // Without a preceding " or ", the term starts just after a preceding WHERE
                    // (five characters), or else at the start of the text.
                    posicionFin = posicionEntidad > 0 ? queryEntidades.LastIndexOf("WHERE", posicionEntidad - 1, StringComparison.InvariantCultureIgnoreCase) : -1;
                    if (posicionFin != -1)
                        posicionFin += 5;
                    else
                        posicionFin = 0;
                }

                if (posicionFin != -1)
                {
                    posicion = queryEntidades.IndexOf(" or ", posicionEntidad + 6, StringComparison.InvariantCultureIgnoreCase);

                    // When another " or " follows, the text up to it is removed. When none
                    // follows, everything from the term start to the end is dropped, and that
                    // entity is not added to entidadesANegar.
                    if (posicion != -1)
                    {
                        // If the term is the first one and so does not start with " or ", the
                        // following " or " is removed too, so the remaining text does not begin
                        // with " or ".
                        if (!queryEntidades.Substring(posicionFin).StartsWith(" or ", StringComparison.InvariantCultureIgnoreCase))
                            posicion += 4;

                        // "(Entity7.ID_Valor in (3)) or (ID_EntidadValor=7 and Valor_Visible=1)"
                        // has its term start at 0 and the next " or " at 25, so 29 characters go
                        // and "(ID_EntidadValor=7 and Valor_Visible=1)" remains. For "X or
                        // (Entity7.Valor>1) or Y" the leading " or " goes with the term, leaving
                        // "X or Y".
                        queryEntidades = queryEntidades.Remove(posicionFin, posicion - posicionFin);

                        // Each entity id is listed once, even when several of its terms are
                        // removed.
                        if (entidadesANegar.IndexOf("(" + idEntidad + ")") == -1)
                            entidadesANegar = entidadesANegar + "(" + idEntidad + "),";
                    }
                    else
                        queryEntidades = queryEntidades.Remove(posicionFin);
                }

            }

            // "1=0" keeps the WHERE valid and matches no row when every term was removed.
            if (queryEntidades.Length == 0)
                queryEntidades = "1=0";

            // SustituirFuncionPorValor rewrites queryEntidades in place through ref, after the
            // removal loop and the empty check.
            SustituirFuncionPorValor(ref queryEntidades);

            //Hacemos un union para ajustar con las entidades a negar por si las mantenemos.
            if (entidadesANegar != "")
            {
                // Each removed entity gets one extra row (id, 0, '', 0, '', '', 0) with the same
                // seven columns as the main select, so the UNION lines up. Entities 7 and 9 give "
                // union select Id_EntidadValor,0,'',0,'','',0 from (values (7),(9)) as
                // v(Id_EntidadValor)".
                entidadesANegar = entidadesANegar.Substring(0, entidadesANegar.Length - 1);
                entidadesANegar = " union select Id_EntidadValor,0,'',0,'','',0 from (values " + entidadesANegar + ") as v(Id_EntidadValor)";
            }

            // DISTINCT and ORDER BY apply to the whole union, so rows come grouped by entity and
            // ordered by OrdenValor; the extra rows have OrdenValor 0.
            queryEntidades = "Select distinct Id_EntidadValor,ID_Valor,Valor,ValorNumerico,Descripcion,ToolTip,OrdenValor from valores where " + queryEntidades + entidadesANegar + " order by Id_EntidadValor,OrdenValor";

            ValoresBL valoresBL = new ValoresBL();
            // ValoresBL.getListValores executes the text and builds the list; the connection of
            // objEntidadRelacionesQueryDAL is closed after it returns.
            List<ValorPosibleDL> listValoresBL = valoresBL.getListValores(queryEntidades);
            objEntidadRelacionesQueryDAL.CloseSqlConnection();
            return listValoresBL;
        }

        /// <summary>
        /// Obtiene las entidades visibles o no visibles de las entidades con sus valores preferentes asociados
        /// </summary>
        /// <param name="idsEntidades">IdsEntidades</param>
        /// <param name="entidadesValorPreferente">Valores preferentes de las entidades</param>
        /// <returns>Listado de entidades</returns>
        public List<TVPIntegerDL> ObtenerEntidadesVisibles(List<TVPIntegerDL> idsEntidades, List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            // Entities with a nonzero VisibleEntidad are added directly through a UNION; the
            // others contribute their stored whereQuery fragments, and the Id_EntidadValor of
            // valores rows matching any fragment are returned.
            string queryEntidades = "";
            string idEntidadesCompleto = "";
            StringBuilder builderQueryEntidades = new StringBuilder(8192);
            StringBuilder builderIdEntidades = new StringBuilder(8192);
            int idEntidadValor = 0;


            //Selecciono el where de las entidades
            cargarDTEntidadRelacionesQuery();
            // cargarDTEntidades fills dtEntidades, which is read right below.
            cargarDTEntidades();

            foreach (TVPIntegerDL entity in idsEntidades)
            {
                DataRow[] entidad;

                // Ids missing from dtEntidades are skipped, so they appear in neither part of the
                // query.
                entidad = dtEntidades.Select("ID_Entidad=" + entity.ID.ToString());

                if (entidad.GetLength(0) > 0)
                {
                    // With VisibleEntidad 0 the entity contributes its fragments; any other value
                    // lists its id for the UNION instead.
                    if (Convert.ToInt32(entidad[0]["VisibleEntidad"]) == 0)
                    {
                        foreach (DataRow dr in dtEntidadRelacionesQuery.AsEnumerable()
                                                                       .Cast<DataRow>()
                                                                       .Where(x => x["whereQuery"].ToString() != "" && Convert.ToInt16(x["id_entidad"]) == entity.ID))
                        {
                            builderQueryEntidades.Append(dr["whereQuery"].ToString() + " or ");
                        }
                    }
                    else
                    {
                        builderIdEntidades.Append("(" + entity.ID.ToString() + "),");
                    }
                }
            }

            // Without any fragment the method returns an empty list at once, even when some
            // entities were flagged visible.
            if (builderQueryEntidades.Length == 0)
                return new List<TVPIntegerDL>();

            queryEntidades = builderQueryEntidades.ToString();
            // Removes the last " or " so the fragments form a valid OR chain.
            queryEntidades = queryEntidades.Substring(0, queryEntidades.Length - 4);


            //Sustituyo los valores preferentes
            foreach (TVPEntidadValorDL entidad in entidadesValorPreferente)
            {
                // Consecutive entries with the same IDEntidad are applied once, since the first
                // already replaced every reference to that entity. idEntidadValor starts at 0, so
                // an entry with IDEntidad 0 at the head of the list is skipped.
                if (idEntidadValor != entidad.IDEntidad)
                {
                    queryEntidades = queryEntidades.Replace("Entity" + entidad.IDEntidad.ToString() + ".ID_Valor", entidad.IDValorPreferente.ToString())
                                                   .Replace("Entity" + entidad.IDEntidad.ToString() + ".Valor", entidad.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture));
                    idEntidadValor = entidad.IDEntidad;
                }
            }

            // Runs after the preferred values are in place, the same order as in
            // ObtenerValoresPosibleDeEntidades.
            SustituirFuncionPorValor(ref queryEntidades);

            if (builderIdEntidades.Length > 0)
            {
                // Visible entities 3 and 5 give " union select id_entidad from (values (3),(5)) as
                // e(id_entidad)"; ToString(0, Length - 1) drops the trailing comma.
                idEntidadesCompleto = " union select id_entidad from (values " + builderIdEntidades.ToString(0, builderIdEntidades.Length - 1) + ") as e(id_entidad)";
            }

            queryEntidades = "Select distinct Id_EntidadValor from valores where " + queryEntidades + idEntidadesCompleto +  " order by Id_EntidadValor";

            ValoresBL valoresBL = new ValoresBL();

            // ValoresBL.ListaValores runs the query and builds the list returned to the caller.
            return valoresBL.ListaValores(queryEntidades);

        }
        
        #endregion
    }
}
