using System;
using System.Data;
using GalleRel;
using NorveVia;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace LanvoTor
{
    /// <summary>
    /// Business wrapper over EntidadesDAL. Most members delegate unchanged. The list builders turn
    /// DataTable rows into typed objects by column position, so the layout of the DAL result must
    /// stay as read here.
    /// </summary>
    public class EntidadesBL
    {
        private EntidadesDAL objEntidadesDAL;

        /// <summary>
        /// The DAL instance belongs to this object alone, so the login set through setUsuarioLogin
        /// applies only to it.
        /// </summary>
        public EntidadesBL()
        {
            this.objEntidadesDAL = new EntidadesDAL();
        }

        public void setUsuarioLogin(String usuarioLogin)
        {
            this.objEntidadesDAL.usuarioLogin = usuarioLogin;
        }

        public DataTable SelectEntidadesPorGrupo(int idGrupo)
        {
            return this.objEntidadesDAL.SelectEntidadesPorGrupo(idGrupo);
        }

        /// <summary>
        /// Obtiene una entidad por su id.
        /// </summary>
        /// <param name="objEntidadesDL"></param>
        /// <returns>Devuelve una entidad.</returns>
        public EntidadDL Select(EntidadDL objEntidadesDL)
        {
            return objEntidadesDAL.Select(objEntidadesDL);
        }

        public DataTable Select(int id_entidad)
        {
            return objEntidadesDAL.Select(id_entidad);
        }

        public EntidadDL SelectEntidad(int id_entidad)
        {
            return objEntidadesDAL.SelectEntidad(id_entidad);
        }

        public DataTable SelectAllDataTable()
        {
            return objEntidadesDAL.SelectAll();
        }

        public DataTable SelectAnalisis()
        {
            return objEntidadesDAL.SelectAnalisis();
        }

        public DataTable ComboListBox_SelectEntidadesPorGrupo(int idGrupo)
        {
            return this.objEntidadesDAL.ComboListBox_SelectEntidadesPorGrupo(idGrupo);
        }

        public DataTable ComboListBox_SelectEntidades()
        {
            return this.objEntidadesDAL.ComboListBox_SelectEntidades();
        }

        /// <summary>
        /// Obtiene las entidades preferentes no pertinentes para las reglas.
        /// </summary>
        /// <returns>Devuelve una lista de IDs de entidades.</returns>
        public List<int> EntitiesNotInRulesPreferentes()
        {
            // The string names the database view the DAL queries. It must match an existing view
            // name exactly, because nothing here checks it.
            return this.objEntidadesDAL.EntitiesNotInRules("vEntitiesNotInRulesPreferentes");
        }

        /// <summary>
        /// Obtiene las entidades de tipo Parámetro no pertinentes para las reglas.
        /// </summary>
        /// <returns>Devuelve una lista de IDs de entidades.</returns>
        public List<int> EntitiesNotInRulesParametros()
        {
            return this.objEntidadesDAL.EntitiesNotInRules("vEntitiesNotInRulesParametros");
        }

        /// <summary>
        /// Obtiene las entidades de preferentes que no están definidas en ninguna regla.
        /// </summary>
        /// <returns>Devuelve una lista de IDs de entidades.</returns>
        public List<int> EntitiesWithNoRulesPreferentes()
        {
            return this.objEntidadesDAL.EntitiesNotInRules("vEntitiesWithNoRulesPreferentes");
        }


        /// <summary>
        /// Reads the options view in the same way as the other EntitiesWithNoRules methods. Only
        /// the view name differs.
        /// </summary>
        public List<int> EntitiesWithNoRulesOpciones()
        {
            return this.objEntidadesDAL.EntitiesNotInRules("vEntitiesWithNoRulesOpciones");
        }

        /// <summary>
        /// Obtiene las entidades de tipo Parámetro que no están definidas en ninguna regla.
        /// </summary>
        /// <returns>Devuelve una lista de IDs de entidades.</returns>
        public List<int> EntitiesWithNoRulesParametros()
        {
            return this.objEntidadesDAL.EntitiesNotInRules("vEntitiesWithNoRulesParametros");
        }

        /// <summary>
        /// Obtiene las entidades de tipo Imágen que no están definidas en ninguna regla.
        /// </summary>
        /// <returns>Devuelve una lista de IDs de entidades.</returns>
        public List<int> EntitiesWithNoRulesImagenes()
        {
            return this.objEntidadesDAL.EntitiesNotInRules("vEntitiesWithNoRulesImagenes");
        }

        /// <summary>
        /// Obtiene las entidades visibles por defecto.
        /// </summary>
        /// <returns>Devuelve una lista de entidades.</returns>
        public List<EntidadDL> ObtenerEntidadesVisiblePorDefecto()
        {
            // Rows are read by position, not by column name. Reordering the columns in the DAL
            // query silently changes which field feeds each constructor argument.
            DataTable dt_entidades = objEntidadesDAL.ObtenerEntidadesVisiblePorDefecto();
            // Capacity is preset to the row count, so the list never grows while rows are added.
            // An empty table gives an empty list, not null.
            List<EntidadDL> ret = new List<EntidadDL>(dt_entidades.Rows.Count);
            foreach (DataRow dr in dt_entidades.Rows)
            {
                object[] dr_obj = dr.ItemArray;
                // This is the 11-argument EntidadDL overload. Column 6 feeds both boolean
                // arguments, and the following values come from columns 7 to 9. Convert.ToInt16
                // throws OverflowException outside -32768..32767 and InvalidCastException on
                // DBNull.
                EntidadDL entidad = new EntidadDL(
                    Convert.ToInt16(dr_obj[0]),
                    dr_obj[1].ToString(),
                    dr_obj[2].ToString(),
                    Convert.ToInt16(dr_obj[3]),
                    Convert.ToInt16(dr_obj[4]),
                    Convert.ToInt16(dr_obj[5]),
                    Convert.ToBoolean(dr_obj[6]),
                    Convert.ToBoolean(dr_obj[6]),
                    Convert.ToInt16(dr_obj[7]),
                    Convert.ToBoolean(dr_obj[8]),
                    dr_obj[9].ToString()
                    );
                ret.Add(entidad);
            }
            return ret;
        }

        /// <summary>
        /// Obtiene los valores preferentes de una entidad.
        /// </summary>
        /// <param name="idsEntidades">
        /// Lista de IDs de entidades que estaban marcadas como visibles,
        /// pero que se han pasado por parámetro para su evaluación.
        /// </param>
        /// <param name="entidadesValorPreferente">
        /// Lista de entidades y valores seleccionados por el usuario
        /// por los que se buscaran los valores preferenes de las entidades restantes.
        /// </param>
        /// <returns>Una lista de valor entidad preferentes.</returns>
        public List<TVPEntidadValorDL> ObtenerEntidadesPreferentes(
            List<TVPIntegerDL> idsEntidades,
            List<TVPEntidadValorDL> entidadesValorPreferente
            )
        {
            // The two input lists go to the DAL unchanged. Column 0 and column 1 must fit in
            // Int16, column 2 becomes text, and column 3 becomes a double.
            DataTable dt_entidades = objEntidadesDAL.ObtenerEntidadesPreferentes(idsEntidades,entidadesValorPreferente);
            List<TVPEntidadValorDL> ret = new List<TVPEntidadValorDL>(dt_entidades.Rows.Count);
            foreach (DataRow dr in dt_entidades.Rows)
            {
                object[] dr_obj = dr.ItemArray;
                TVPEntidadValorDL entidad = new TVPEntidadValorDL(
                    Convert.ToInt16(dr_obj[0]),
                    Convert.ToInt16(dr_obj[1]),
                    Convert.ToString(dr_obj[2]),
                    Convert.ToDouble(dr_obj[3])
                    );
                ret.Add(entidad);
            }
            return ret;
        }

        /// <summary>
        /// Obtiene los valores preferentes de una entidad.
        /// </summary>
        /// <param name="idsEntidades">
        /// Lista de IDs de entidades que estaban marcadas como visibles,
        /// pero que se han pasado por parámetro para su evaluación.
        /// </param>
        /// <param name="entidadesValorPreferente">
        /// Lista de entidades y valores seleccionados por el usuario
        /// por los que se buscaran los valores preferenes de las entidades restantes.
        /// </param>
        /// <returns>Una lista de valor entidad preferentes.</returns>
        public List<TVPEntidadValorDL> ObtenerEntidadesPreferentes3(
            List<TVPIntegerDL> idsEntidades,
            List<TVPEntidadValorDL> entidadesValorPreferente
            )
        {
            // Maps rows exactly as ObtenerEntidadesPreferentes does. The only difference is the
            // DAL method it calls.
            DataTable dt_entidades = objEntidadesDAL.ObtenerEntidadesPreferentes3(idsEntidades, entidadesValorPreferente);
            List<TVPEntidadValorDL> ret = new List<TVPEntidadValorDL>(dt_entidades.Rows.Count);
            foreach (DataRow dr in dt_entidades.Rows)
            {
                object[] dr_obj = dr.ItemArray;
                TVPEntidadValorDL entidad = new TVPEntidadValorDL(
                    Convert.ToInt16(dr_obj[0]),
                    Convert.ToInt16(dr_obj[1]),
                    Convert.ToString(dr_obj[2]),
                    Convert.ToDouble(dr_obj[3])
                    );
                ret.Add(entidad);
            }
            return ret;
        }


        /// <summary>
        /// Obtiene las entidades visibles teniendo en cuenta el parámetro entidadesValorPreferente.
        /// </summary>
        /// <param name="idsEntidades">
        /// Lista de IDs de entidades que estaban marcadas como visibles,
        /// pero que se han pasado por parámetro para su evaluación.
        /// </param>
        /// <param name="entidadesValorPreferente">
        /// Lista de entidades y valores seleccionados por el usuario
        /// por los que se buscaran los valores preferenes de las entidades restantes.
        /// </param>
        /// <returns>Una lista con los IDs de las entidades visibles.</returns>
        public List<TVPIntegerDL> ObtenerEntidadesVisibles(List<TVPIntegerDL> idsEntidades,List<TVPEntidadValorDL> entidadesValorPreferente)
        {
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // Only column 0 of each row is read, and it is converted with ToInt32. Entity ids here
            // may therefore exceed the Int16 range used by the other builders.
            DataTable tabla = objEntidadesDAL.ObtenerEntidadesVisibles(idsEntidades, entidadesValorPreferente);
            stopwatch.Stop();
            stopwatch.Reset();
            stopwatch.Start();
            List<TVPIntegerDL> ret = new List<TVPIntegerDL>(tabla.Rows.Count);
            foreach (DataRow fila in tabla.Rows)
            {
                object[] row = fila.ItemArray;
                TVPIntegerDL idEntidad = new TVPIntegerDL(System.Convert.ToInt32(row[0]));
                ret.Add(idEntidad);
            }
            stopwatch.Stop();
            return ret;
        }

        public List<EntidadDL> ObtenerTodasEntidades()
        {
            // This is the 12-argument EntidadDL overload. Column 9 is converted to a double and
            // column 10 to a boolean, so this query's layout differs from the one behind
            // ObtenerEntidadesVisiblePorDefecto.
            DataTable dt_entidades = objEntidadesDAL.ObtenerTodasEntidades();
            List<EntidadDL> ret = new List<EntidadDL>(dt_entidades.Rows.Count);
            foreach (DataRow dr in dt_entidades.Rows)
            {
                object[] dr_obj = dr.ItemArray;
                EntidadDL entidad = new EntidadDL(
                    Convert.ToInt16(dr_obj[0]),
                    dr_obj[1].ToString(),
                    dr_obj[2].ToString(),
                    Convert.ToInt16(dr_obj[3]),
                    Convert.ToInt16(dr_obj[4]),
                    Convert.ToInt16(dr_obj[5]),
                    Convert.ToBoolean(dr_obj[6]),
                    Convert.ToBoolean(dr_obj[7]),
                    Convert.ToInt16(dr_obj[8]),
                    Convert.ToDouble(dr_obj[9]),
                    Convert.ToBoolean(dr_obj[10]),
                    dr_obj[11].ToString()
                    );
                ret.Add(entidad);
            }
            return ret;
        }

        /// <summary>
        /// Obtener las imágenes asociadas los valores de las entidades pasados por parámetro. 
        /// </summary>
        /// <param name="listaEntidadesValor">Lista de entidades y sus valores.
        /// De la misma se obtienen las imágenes de todos los valores cuya entidad padre
        /// sea de tipo imagen.</param>
        /// <returns>Lista de entidades con sus valores para tipo imágen (TEXTO=I).
        /// De estos valores se obtienen las imágenes.</returns>
        public List<EntidadImagenValorDL> ObtenerImagenesDeEntidades(List<TVPEntidadValorDL> listaEntidadesValor)
        {
            // Each row yields two Int16 ids and a text value, read from columns 0, 1 and 2 in that
            // order.
            DataTable dt_imagenes = objEntidadesDAL.ObtenerImagenesDeEntidades(listaEntidadesValor);
            List<EntidadImagenValorDL> ret = new List<EntidadImagenValorDL>(dt_imagenes.Rows.Count);
            foreach (DataRow dr in dt_imagenes.Rows)
            {
                object[] dr_obj = dr.ItemArray;
                EntidadImagenValorDL entidadImagenValor = new EntidadImagenValorDL(
                    Convert.ToInt16(dr_obj[0]),
                    Convert.ToInt16(dr_obj[1]),
                    dr_obj[2].ToString()
                    );
                ret.Add(entidadImagenValor);
            }
            return ret;
        }

        public DataTable SelectEntidadesOrdenMayor(int id_entidad)
        {
            return this.objEntidadesDAL.SelectEntidadesOrdenMayor(id_entidad);
        }

        public DataTable ObtenerNumeroEntidadesDelGrupo(int id_grupo)
        {
            return objEntidadesDAL.ObtenerNumeroEntidadesDelGrupo(id_grupo);
        }

        public DataTable SelectValoresVisibles(int id_entidad)
        {
            return this.objEntidadesDAL.SelectValoresVisibles(id_entidad);
        }

        /// <summary>
        /// Calls the same DAL method as ObtenerNumeroEntidadesDelGrupo. The child group id is
        /// passed as an ordinary group id.
        /// </summary>
        public DataTable ObtenerNumeroEntidadesDelGrupoHijo(int grupoHijo)
        {
            return this.objEntidadesDAL.ObtenerNumeroEntidadesDelGrupo(grupoHijo);
        }

        public DataTable ObtenerTipoEntidad()
        {
            return this.objEntidadesDAL.ObtenerTipoEntidad();
        }

        public DataTable ObtenerGrupoOrdenEntidad(int entidadObjetivo)
        {
            return this.objEntidadesDAL.ObtenerGrupoOrdenEntidad(entidadObjetivo);
        }

        public int Delete(EntidadDL objEntidadesDL)
        {
            return this.objEntidadesDAL.Delete(objEntidadesDL);
        }

        public int UpdateAll(EntidadDL objEntidadesDL)
        {
            return this.objEntidadesDAL.UpdateAll(objEntidadesDL);
        }

        public int Insert(EntidadDL objEntidadesDL)
        {
            return this.objEntidadesDAL.Insert(objEntidadesDL);
        }

        public int SelectIDMaximo()
        {
            return this.objEntidadesDAL.SelectIDMaximo();
        }

        public int TieneValores(int IDEntidad)
        {
            return this.objEntidadesDAL.TieneValores(IDEntidad);
        }

        public int AsociadaARelacion(int IDEntidad)
        {
            return this.objEntidadesDAL.AsociadaARelacion(IDEntidad);
        }

        public DataTable ObtenerEntidadesNoTexto()
        {
            return this.objEntidadesDAL.ObtenerEntidadesNoTexto();
        }

        public DataTable ObtenerEntidadesConImagen()
        {
            return this.objEntidadesDAL.ObtenerEntidadesConImagen();
        }

        public DataTable SelectValores(int IDEntidad)
        {
            return this.objEntidadesDAL.SelectValores(IDEntidad);
        }

        public DataTable SelectPreferente(int IDEntidad)
        {
            return this.objEntidadesDAL.SelectPreferente(IDEntidad);
        }

        /// <summary>
        /// Maps to the DAL's ObtenerIDValorDefecto. The lookup is by the default value's text, not
        /// by an id.
        /// </summary>
        public int SelectIDValorDefecto(string valordefecto)
        {
            return this.objEntidadesDAL.ObtenerIDValorDefecto(valordefecto);
        }

        public DataTable SelectFunciones()
        {
            return this.objEntidadesDAL.SelectFunciones();
        }

        public DataTable SelectIDEntidad(string Entidad)
        {
            return this.objEntidadesDAL.SelectIDEntidad(Entidad);
        }

        public DataTable SelectEntidadByID(int Entidad)
        {
            return this.objEntidadesDAL.SelectEntidadByID(Entidad);
        }

        public int ObtenerIDEntidad(string nombre)
        {
            return this.objEntidadesDAL.ObtenerIDEntidad(nombre);
        }

        public DataTable SelectEntidadesGrupo(int id)
        {
            return this.objEntidadesDAL.SelectEntidadesGrupo(id);
        }

        public string ObtenerEntidadTipo(int id_entidad)
        {
            return this.objEntidadesDAL.ObtenerEntidadTipo(id_entidad);
        }

        public DataTable ObtenerEntidadesFunciones()
        {
            return this.objEntidadesDAL.ObtenerEntidadesFunciones();
        }

        public DataTable ObtenerIDConTipoEntidad()
        {
            return this.objEntidadesDAL.ObtenerIDConTipoEntidad();
        }

        public int UpdatePreferente(EntidadDL objEntidadesDL)
        {
            return this.objEntidadesDAL.UpdatePreferente(objEntidadesDL);
        }

        public int TienePreferente(int IDEntidad)
        {
            return this.objEntidadesDAL.TienePreferente(IDEntidad);
        }

        public string ObtenerNombreEntidad(int id_entidad)
        {
            return this.objEntidadesDAL.ObtenerNombreEntidad(id_entidad);
        }

        public int EntidadAsociada_A_Rango(int IDEntidad)
        {
            return this.objEntidadesDAL.EntidadAsociada_A_Rango(IDEntidad);
        }

        /// <summary>
        /// Takes the entity id as a string. The related checks for range, relations and rule
        /// conditions take an int.
        /// </summary>
        public int EntidadAsociada_A_Funcion(string IDEntidad)
        {
            return this.objEntidadesDAL.EntidadAsociada_A_Funcion(IDEntidad);
        }

        public int EntidadAsociada_A_Relaciones(int IDEntidad)
        {
            return this.objEntidadesDAL.EntidadAsociada_A_Relaciones(IDEntidad);
        }

        public int EntidadAsociada_A_ReglasCondiciones(int pIDEntidad)
        {
            return this.objEntidadesDAL.EntidadAsociada_A_ReglasCondiciones(pIDEntidad);
        }

        /// <summary>
        /// Obtiene las entidades que son padres de entidades que tienen más de un hijo
        /// con opciones de ser visibles.
        /// </summary>
        /// <returns>Devuelve los ids de la lista como una cadena separada por comas.</returns>
        public String EntidadesAExcluirDelAnalisis()
        {
            // The result is a single comma-separated string of ids, not a list, so callers must
            // split it themselves.
            return this.objEntidadesDAL.EntidadesAExcluirDelAnalisis();
        }
    }
}
