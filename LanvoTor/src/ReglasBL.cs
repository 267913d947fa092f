/*
 * Forwards rule, rule-condition and rule-result operations to one ReglasDAL. Most methods pass
 * their arguments through untouched. The bulk update and delete methods instead walk a DataTable
 * row by row, call the DAL once per row and add up the integers it returns. The three next-id
 * methods wrap DAL failures in a new exception whose message carries a method prefix.
 * ObtenerDatosRegla chains two DAL calls: it first fetches the query text for a rule, then runs
 * that text.
 */
using System;
using LanvoTor;
using GalleRel;
using NorveVia;
using ObsaVio;
using System.Data;


namespace LanvoTor
{
    public class ReglasBL
    {
        /// <summary>
        /// Created once in the constructor and shared by every method, so the login name set below
        /// applies to all later calls on this object.
        /// </summary>
        ReglasDAL objReglasDAL;

        public ReglasBL()
        {
            objReglasDAL = new ReglasDAL();
        }

        public void setUsuarioLogin(string usuarioLogin)
        {
            objReglasDAL.usuarioLogin = usuarioLogin;
        }

        /// <summary>
        /// On failure the caller gets a plain Exception whose message is the fixed prefix followed
        /// by the DAL's message. Its inner exception is a new empty Exception, so the DAL
        /// exception's type and stack trace are not carried along.
        /// </summary>
        public int SelectReglasNextID()
        {
            try
            {
                return objReglasDAL.SelectReglasNextID();

            }
            catch (Exception e)
            {
                throw new Exception("Amikit_Reglas_BL.SelectReglasNextID: " + e.Message, new Exception());

            }
        }

        /// <summary>
        /// Same wrapping as SelectReglasNextID, with this method's own prefix.
        /// </summary>
        public int SelectReglasCondicionesNextID()
        {
            try
            {
                return objReglasDAL.SelectReglasCondicionesNextID();

            }
            catch (Exception e)
            {
                throw new Exception("Amikit_Reglas_BL.SelectReglasCondicionesNextID: " + e.Message, new Exception());

            }
        }

        /// <summary>
        /// Same wrapping as SelectReglasNextID, with this method's own prefix.
        /// </summary>
        public int SelectReglasResultadosNextID()
        {
            try
            {
                return objReglasDAL.SelectReglasResultadosNextID();

            }
            catch (Exception e)
            {
                throw new Exception("Amikit_Reglas_BL.SelectReglasResultadosNextID: " + e.Message, new Exception());

            }
        }

        public DataTable SelectReglas(int idRelacion)
        {
            return objReglasDAL.SelectReglas(idRelacion);
        }

        /// <summary>
        /// Each Buscar method takes the id or name as a string and returns the DAL's DataSet, which
        /// can hold several tables, unchanged.
        /// </summary>
        public DataSet BuscarEntidadEnTablas(string id_entidad)
        {
            return objReglasDAL.BuscarEntidadEnTablas(id_entidad);
        }

        public DataSet BuscarMaterialEnTablas(string id_material)
        {
            return objReglasDAL.BuscarMaterialEnTablas(id_material);
        }

        public DataSet BuscarNecesidadEnTablas(string id_necesidad)
        {
            return objReglasDAL.BuscarNecesidadEnTablas(id_necesidad);
        }

        public DataSet BuscarGrupoNecesidadEnTablas(string id_gruponecesidades)
        {
            return objReglasDAL.BuscarGrupoNecesidadEnTablas(id_gruponecesidades);
        }

        public DataSet BuscarFuncionEnTablas(string id_funcion)
        {
            return objReglasDAL.BuscarFuncionEnTablas(id_funcion);
        }

        public DataSet BuscarCaracteristicaEnTablas(string id_caracteristica)
        {
            return objReglasDAL.BuscarCaracteristicaEnTablas(id_caracteristica);
        }

        public DataSet BuscarFamiliaEnTablas(string id_familia)
        {
            return objReglasDAL.BuscarFamiliaEnTablas(id_familia);
        }

        public DataSet BuscarElementoEnTablas(string id_elemento)
        {
            return objReglasDAL.BuscarElementoEnTablas(id_elemento);
        }

        public DataSet BuscarEsquemaEnTablas(string esquema)
        {
            return objReglasDAL.BuscarEsquemaEnTablas(esquema);
        }

        
        public DataSet BuscarPlanoEnTablas(string plano)
        {
            return objReglasDAL.BuscarPlanoEnTablas(plano);
        }

        public DataSet BuscarTextoEnTablas(string id_texto)
        {
            return objReglasDAL.BuscarTextoEnTablas(id_texto);
        }

        public DataTable SelectReglasCondiciones(int idRelacion)
        {
            return objReglasDAL.SelectCondicionesRegla(idRelacion);
        }

        /// <summary>
        /// Calls the DAL overload that takes id and tipo, whereas the int overload above passes a
        /// relation id instead.
        /// </summary>
        public DataTable SelectReglasCondiciones(string id, string tipo, string filtrarBy)
        {

            return objReglasDAL.SelectCondicionesRegla(id, tipo);

        }

        public DataTable SelectReglasResultados(string id, string tipo)
        {
            return objReglasDAL.SelectResultadosRegla(id, tipo);
        }

        public DataTable SelectReglasResultados(int idRelacion)
        {
            return objReglasDAL.SelectResultadosRegla(idRelacion);
        }

        public DataTable SelectReglasResultadosByIDRegla(int idRegla)
        {
            return objReglasDAL.SelectResultadosReglaByIDRegla(idRegla);
        }

        /// <summary>
        /// Builds one ReglaDL per row, updates it through the DAL and sums the returned counts. An
        /// empty table returns 0, and three rows that each report 1 return 3. The table must have
        /// the columns ID, ID_RELACION, DESCRIPCION, ACTIVO, MODIFICADOPOR and NegarRegla.
        /// </summary>
        public int ActualizarReglas(DataTable dtReglas)
        {
            int filasAfectadas = 0;

            DataTable dt = dtReglas;

            foreach (DataRow row in dt.Rows)
            {

                ReglaDL objReglasDL = new ReglaDL();

                // These direct casts need exact types: ID and ID_RELACION must hold Int32 and the
                // flags Boolean. A DBNull in any of these columns or in MODIFICADOPOR throws
                // InvalidCastException and stops the loop, and reading a row in the Deleted state
                // also throws.
                objReglasDL.ID = (int)row["ID"];
                objReglasDL.ID_Relacion = (int)row["ID_RELACION"];
                // ToString turns a DBNull description into an empty string instead of failing.
                objReglasDL.Descripcion = row["DESCRIPCION"].ToString();
                objReglasDL.Activo = (bool)row["ACTIVO"];
                objReglasDL.ModificadoPor = (string)row["MODIFICADOPOR"];
                objReglasDL.NegarRegla = (bool)row["NegarRegla"];

                // This method opens no transaction. A row that throws ends the loop, and no count
                // is returned for the rows already sent.
                filasAfectadas = filasAfectadas + objReglasDAL.ActualizarRegla(objReglasDL);

            }

            return filasAfectadas;
        }

        /// <summary>
        /// Condition rows reuse ReglaDL but fill only ID, ACTIVO and MODIFICADOPOR, leaving the
        /// other properties at the values a new ReglaDL has. The casts and the summing work as in
        /// ActualizarReglas.
        /// </summary>
        public int ActualizarReglasCondiciones(DataTable dtReglasCondiciones)
        {
            int filasAfectadas = 0;

            DataTable dt = dtReglasCondiciones;

            foreach (DataRow row in dt.Rows)
            {
                ReglaDL objReglasDL = new ReglaDL();

                objReglasDL.ID = (int)row["ID"];
                objReglasDL.Activo = (bool)row["ACTIVO"];
                objReglasDL.ModificadoPor = (string)row["MODIFICADOPOR"];

                filasAfectadas = filasAfectadas + objReglasDAL.ActualizarReglaCondicion(objReglasDL);
            }

            return filasAfectadas;
        }

        /// <summary>
        /// Same as the condition version, but each row goes to ActualizarReglaResultado.
        /// </summary>
        public int ActualizarReglasResultados(DataTable dtReglasResultados)
        {
            int filasAfectadas = 0;

            DataTable dt = dtReglasResultados;

            foreach (DataRow row in dt.Rows)
            {
                ReglaDL objReglasDL = new ReglaDL();

                objReglasDL.ID = (int)row["ID"];
                objReglasDL.Activo = (bool)row["ACTIVO"];
                objReglasDL.ModificadoPor = (string)row["MODIFICADOPOR"];

                filasAfectadas = filasAfectadas + objReglasDAL.ActualizarReglaResultado(objReglasDL);
            }

            return filasAfectadas;
        }

        /// <summary>
        /// Only this insert checks its input: a null or empty table returns without calling the
        /// DAL. The other insert methods forward whatever they receive, null included.
        /// </summary>
        public void InsertarReglas(DataTable datos)
        {
            if (datos != null && datos.Rows.Count > 0)
            {
                objReglasDAL.InsertarReglas(datos);
            }
        }

        public void InsertarReglasMasivo(DataTable datos)
        {
            objReglasDAL.InsertarReglasMasivo(datos);
        }

        public void InsertarReglasCondiciones(DataTable datos)
        {
            objReglasDAL.InsertarReglascondiciones(datos);
        }

        public void InsertarReglasCondicionesMasivo(DataTable datos)
        {
            objReglasDAL.InsertarReglascondicionesMasivo(datos);
        }

        public void InsertarReglasResultados(DataTable datos)
        {
            objReglasDAL.InsertarReglasResultados(datos);
        }

        public void InsertarReglasResultadosMasivo(DataTable datos)
        {
            objReglasDAL.InsertarReglasResultadosMasivo(datos);
        }

        /// <summary>
        /// Deletes by the ID column only, with one DAL call per row, and sums the counts. ID must
        /// be an Int32 and no row may be in the Deleted state, otherwise the cast or the read
        /// throws.
        /// </summary>
        public int DeleteReglas(DataTable dtReglas)
        {
            int filasAfectadas = 0;

            DataTable dt = dtReglas;

            foreach (DataRow row in dt.Rows)
            {
                filasAfectadas = filasAfectadas + objReglasDAL.DeleteReglaByID((int)row["ID"]);
            }

            return filasAfectadas;
        }

        /// <summary>
        /// Same pattern as DeleteReglas, applied to condition records.
        /// </summary>
        public int DeleteReglasCondiciones(DataTable dtReglasCondiciones)
        {
            int filasAfectadas = 0;

            DataTable dt = dtReglasCondiciones;

            foreach (DataRow row in dt.Rows)
            {
                filasAfectadas = filasAfectadas + objReglasDAL.DeleteReglaCondicionesByID((int)row["ID"]);
            }

            return filasAfectadas;
        }

        /// <summary>
        /// Same pattern as DeleteReglas, applied to result records.
        /// </summary>
        public int DeleteReglasResultados(DataTable dtReglasResultados)
        {
            int filasAfectadas = 0;

            DataTable dt = dtReglasResultados;

            foreach (DataRow row in dt.Rows)
            {
                filasAfectadas = filasAfectadas + objReglasDAL.DeleteReglaResultadoByID((int)row["ID"]);
            }

            return filasAfectadas;
        }

        /// <summary>
        /// The SQL text is passed to the DAL unchanged.
        /// </summary>
        public DataTable ObtenerDataTableResultados(string sqlQuerry)
        {
            return objReglasDAL.ObtenerDataTableResultados(sqlQuerry);
        }

        public DataTable SelectReglasResultadosMateriales(int idRelacion)
        {
            return objReglasDAL.SelectReglasResultadosMateriales(idRelacion);
        }

        public DataTable SelectResultadosReglaElementos(int idRelacion)
        {
            return objReglasDAL.SelectResultadosReglaElementos(idRelacion);
        }

        public DataTable SelectReglasResultadosTextos(int idRelacion)
        {
            return objReglasDAL.SelectReglasResultadosTextos(idRelacion);
        }

        public DataTable SelectResultadosReglaPlanos(int idRelacion)
        {
            return objReglasDAL.SelectResultadosReglaPlanos(idRelacion);
        }

        public DataTable SelectResultadosReglaEsquemas(int idRelacion)
        {
            return objReglasDAL.SelectResultadosReglaEsquemas(idRelacion);
        }

        /// <summary>
        /// The material and the where-clause text go to the DAL unchanged, and its decimal comes
        /// back as is.
        /// </summary>
        public decimal ImporteMaterial(MaterialDL pMaterial, string pstrWhere)
        {
            decimal resultado;
            resultado = objReglasDAL.ImporteMaterial(pMaterial, pstrWhere);
            return resultado;
        }
        public string ObtenerValoresQueCumplenLaRegla(int id_regla)
        {
            return objReglasDAL.ObtenerValoresQueCumplenLaRegla(id_regla);
        }
        /// <summary>
        /// The two steps run in order: the DAL first supplies the query text for the rule, then
        /// GetDataTable executes that text.
        /// </summary>
        public DataTable ObtenerDatosRegla(int id_regla)
        {
            string sqlQuerry = ObtenerValoresQueCumplenLaRegla(Convert.ToInt32(id_regla));
            return objReglasDAL.GetDataTable(sqlQuerry);
        }

        /// <summary>
        /// All five values go to the DAL unchanged; ObtenerParametros takes the same idRegla and
        /// idFuncion pair.
        /// </summary>
        public int InsertarParametros(int id, int idRegla, int idFuncion, string parametros, string modificadoPor)
        {
            return objReglasDAL.InsertarParametros(id, idRegla, idFuncion, parametros, modificadoPor);

        }

        public string ObtenerParametros(int idRegla, int idFuncion)
        {
            return objReglasDAL.ObtenerParametros(idRegla, idFuncion);
        }
    }
}
