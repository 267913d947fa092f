/*
 * Reads and writes rows of the Elementos table on SQL Server, along with lookups that join it to
 * Materiales, Caracteristicas and the rule and property tables. Every public method builds its own
 * SqlCommand with named parameters and passes it to one of the helpers inherited from BaseDAL:
 * ExecuteScalar, GetDataTable, ExecuteNoneQuery or ExecuteReader. The result comes back as a
 * scalar, a DataTable, or a list filled with ElementoDL, MaterialDL or MaterialElementoVentanaDL
 * objects. The class has no fields, so calls share no state and can be made in any order. One
 * exception is InsertElemento, which needs an ID_Elemento supplied by the caller, such as the
 * max+1 value from ObtenerIDMaximo. Any failure inside a try block is rethrown as a plain
 * Exception whose message is "Elemento_DAL.<method>: " followed by the original message.
 */
using NorveVia;
using ObsaVio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;


namespace GalleRel
{
    /// <summary>
    /// Provides data access for elements. Each element belongs to one material and one
    /// characteristic and holds a text value and a numeric value, plus ordering fields and a
    /// Cubierta flag.
    /// </summary>
    public class ElementoDAL : BaseDAL
    {
        public ElementoDAL()
        {

        }


        #region "Metodos Publicos"

        /// <summary>
        /// Returns the next element ID as the current maximum ID_Elemento plus one, and 1 when the
        /// table is empty. Insert calls need this because they send the ID explicitly.
        /// </summary>
        public int ObtenerIDMaximo()
        {
            int autonumerico = int.MinValue;
            string strSQLQuery = "";

            // On an empty table, MAX returns NULL and the CASE yields '1'. SQL Server converts
            // that to int because the other branch is an int. Example: if the largest ID is 41,
            // the query returns 42.
            strSQLQuery = "SELECT CASE WHEN MAX(ID_Elemento) IS NULL THEN '1' ELSE MAX(ID_Elemento) + 1 END FROM Elementos";

            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;
            try
            {

                // The int.MinValue set above is only an initial value. It is always replaced here
                // or the method throws.
                autonumerico = Convert.ToInt32(ExecuteScalar(mySqlConsultaCommand));
                return autonumerico;

            }
            catch (Exception ex)
            {
                // Only the text of the original exception's Message is carried into the new
                // exception. The inner exception attached is a new, empty Exception.
                throw new Exception("Elemento_DAL.ObtenerIDMaximo: " + ex.Message, new System.Exception());
            }
        }


        /// <summary>
        /// Devuelve los elementos de una caracteristica y un material 
        /// </summary>
        /// <param name="idCaracteristicas"></param>
        /// <param name="idMateriales"></param>
        /// <returns></returns>
        public DataTable SelectResultadosView(int idCaracteristicas, int idMateriales)
        {
            // Unlike FiltrarGridElementos, this query puts the element ID in front of the display
            // text and omits Posicion.
            DataTable dt = null;

            // The text column is rebuilt as "(ID) text". For example, element 7 with text "Rojo"
            // comes back as "(7) Rojo". ValNumCaracteristica is cast to float, and rows are sorted
            // by Orden.
            string strSQLQuery = @"SELECT ID_Elemento, ID_Material, ID_Caracteristica,'(' + CAST(ID_Elemento AS varchar) + ') ' + ValTXTCaracteristica AS ValTXTCaracteristica, (cast(ValNumCaracteristica as float)) as ValNumCaracteristica, OrdenPreferente, Orden, Cubierta FROM Elementos 
                                WHERE ID_Caracteristica = @idCaracteristica AND ID_Material =  @idMaterial ORDER BY Orden ";


            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;
            try
            {
                // SqlClient binds parameters by name, so adding them in a different order from the
                // query text does not matter.
                mySqlConsultaCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = idMateriales;
                mySqlConsultaCommand.Parameters.Add("@idCaracteristica", SqlDbType.Int).Value = idCaracteristicas;
                dt = GetDataTable(mySqlConsultaCommand);
                return dt;

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.SelectResultadosView: " + ex.Message, new System.Exception());
            }
        }


        /// <summary>
        /// Returns every column a grid needs for the elements of one characteristic within one
        /// material. The text is left unprefixed and Posicion is included, and rows are sorted by
        /// Orden.
        /// </summary>
        public DataTable FiltrarGridElementos(int idCaracteristicas, int idMateriales)
        {
            DataTable dt = null;

            // ValNumCaracteristica is cast to float in the result, as in SelectResultadosView, so
            // callers receive a floating-point column rather than the stored type.
            string strSQLQuery = @"SELECT ID_Elemento, ID_Material, ID_Caracteristica,ValTXTCaracteristica, (cast(ValNumCaracteristica as float)) as ValNumCaracteristica, Orden, Cubierta, Posicion, OrdenPreferente FROM Elementos 
WHERE ID_Caracteristica = @idCaracteristica AND ID_Material =  @idMaterial ORDER BY Orden ";

            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;
            try
            {
                mySqlConsultaCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = idMateriales;
                mySqlConsultaCommand.Parameters.Add("@idCaracteristica", SqlDbType.Int).Value = idCaracteristicas;
                dt = GetDataTable(mySqlConsultaCommand);
                return dt;

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.FiltrarGridMateriales: " + ex.Message, new System.Exception());
            }
        }


        /// <summary>
        /// Deletes by ID_Elemento only. Every other property of the passed object is ignored.
        /// </summary>
        public int DeleteElemento(ElementoDL elementosDL)
        {
            string strSQLQuery = "";

            strSQLQuery += @"DELETE From Elementos WHERE ID_Elemento = @id";


            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;

            try
            {
                mySqlConsultaCommand.Parameters.Add("@id", SqlDbType.Int).Value = elementosDL.ID_Elemento;

                // The returned value is whatever ExecuteNoneQuery reports for the DELETE.
                int resultado = ExecuteNoneQuery(mySqlConsultaCommand);

                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.DeleteElemento: " + ex.Message, new System.Exception());
            }
        }





        /// <summary>
        /// Inserts one element with an ID chosen by the caller. This method does not generate the
        /// key, so the ID must be computed beforehand, for example with ObtenerIDMaximo.
        /// </summary>
        public int InsertElemento(ElementoDL elementosDL)
        {
            string strSQLQuery = "";

            // The column list and the VALUES list must stay in the same order. Each @ name in
            // VALUES is bound by name below.
            strSQLQuery += @"INSERT INTO Elementos ( ID_Elemento, ID_Material, ID_Caracteristica, ValTXTCaracteristica, ValNumCaracteristica, Orden,Cubierta, ModificadoPor, Posicion, OrdenPreferente) 
VALUES (@idElemento, @idMaterial, @idCaracteristica, @valTXTCaracteristica , @valNumCaracteristica, @orden, @cubierta, @slqParam_modificadoPor, @slqParam_posicion, @slqParam_ordenPreferente) ";


            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;

            try
            {
                mySqlConsultaCommand.Parameters.Add("@idElemento", SqlDbType.Int).Value = elementosDL.ID_Elemento;
                mySqlConsultaCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = elementosDL.ID_Material;
                mySqlConsultaCommand.Parameters.Add("@idCaracteristica", SqlDbType.Int).Value = elementosDL.ID_Caracteristica;

                // An empty text value is stored as NULL instead of an empty string. A null
                // ValTXTCaracteristica throws at the Equals call, which is then rewrapped by the
                // catch.
                mySqlConsultaCommand.Parameters.Add("@valTXTCaracteristica", SqlDbType.VarChar).Value = !elementosDL.ValTXTCaracteristica.Equals(string.Empty) ? (object)elementosDL.ValTXTCaracteristica : System.DBNull.Value;

                mySqlConsultaCommand.Parameters.Add("@valNumCaracteristica", SqlDbType.Decimal).Value = elementosDL.ValNumCaracteristica;
                mySqlConsultaCommand.Parameters.Add("@orden", SqlDbType.Int).Value = elementosDL.Orden;
                mySqlConsultaCommand.Parameters.Add("@cubierta", SqlDbType.Bit).Value = elementosDL.Cubierta;

                // ModificadoPor and Posicion follow the same rule: empty becomes DBNull. Both must
                // be non-null, because Equals is called on them directly.
                mySqlConsultaCommand.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = !elementosDL.ModificadoPor.Equals(string.Empty) ? (object)elementosDL.ModificadoPor : System.DBNull.Value;

                mySqlConsultaCommand.Parameters.Add("@slqParam_posicion", SqlDbType.VarChar).Value = !elementosDL.Posicion.Equals(string.Empty) ? (object)elementosDL.Posicion : System.DBNull.Value;

                mySqlConsultaCommand.Parameters.Add("@slqParam_ordenPreferente", SqlDbType.Int).Value = elementosDL.OrdenPreferente.Equals(null) ? System.DBNull.Value : (object)elementosDL.OrdenPreferente;

                int resultado = ExecuteNoneQuery(mySqlConsultaCommand);

                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.InsertElemento: " + ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Updates the value, ordering, Cubierta, ModificadoPor and Posicion fields of one element,
        /// located by ID_Elemento. ID_Material and ID_Caracteristica are not in the SET list, so an
        /// element cannot be moved to another material or characteristic here.
        /// </summary>
        public int UpdateElemento(ElementoDL elementosDL)
        {
            string strSQLQuery = "";

            // The WHERE clause uses only @id. If no row has that ID, nothing changes, and the
            // count from ExecuteNoneQuery is all that shows it.
            strSQLQuery += @"UPDATE Elementos SET ValTXTCaracteristica = @valTXTCaracteristica, ValNumCaracteristica = @valNumCaracteristica, Orden = @orden, Cubierta = @cubierta, ModificadoPor = @slqParam_modificadoPor, Posicion = @slqParam_posicion, OrdenPreferente = @slqParam_ordenPreferente
WHERE ID_Elemento = @id";


            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;

            try
            {
                mySqlConsultaCommand.Parameters.Add("@id", SqlDbType.Int).Value = elementosDL.ID_Elemento;

                // These values are mapped the same way as in InsertElemento, so empty strings
                // become NULL in both paths.
                mySqlConsultaCommand.Parameters.Add("@valTXTCaracteristica", SqlDbType.VarChar).Value = !elementosDL.ValTXTCaracteristica.Equals(string.Empty) ? (object)elementosDL.ValTXTCaracteristica : System.DBNull.Value;

                mySqlConsultaCommand.Parameters.Add("@valNumCaracteristica", SqlDbType.Decimal).Value = elementosDL.ValNumCaracteristica;
                mySqlConsultaCommand.Parameters.Add("@orden", SqlDbType.Int).Value = elementosDL.Orden;
                mySqlConsultaCommand.Parameters.Add("@cubierta", SqlDbType.Bit).Value = elementosDL.Cubierta;

                mySqlConsultaCommand.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = !elementosDL.ModificadoPor.Equals(string.Empty) ? (object)elementosDL.ModificadoPor : System.DBNull.Value;

                mySqlConsultaCommand.Parameters.Add("@slqParam_posicion", SqlDbType.VarChar).Value = !elementosDL.Posicion.Equals(string.Empty) ? (object)elementosDL.Posicion : System.DBNull.Value;

                mySqlConsultaCommand.Parameters.Add("@slqParam_ordenPreferente", SqlDbType.Int).Value = elementosDL.OrdenPreferente.Equals(null) ? System.DBNull.Value : (object)elementosDL.OrdenPreferente;

                int resultado = ExecuteNoneQuery(mySqlConsultaCommand);

                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.UpdateElemento: " + ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Looks up an element ID by its exact text value within one material.
        /// </summary>
        public int ObtenerIDElementoPorNombre(string nombreElemento, int idMaterial)
        {
            string strSQLQuery = "";
            // There is no ORDER BY. If several elements of the material share the same text, which
            // ID the scalar returns is not defined.
            strSQLQuery += @"SELECT ID_Elemento FROM Elementos WHERE ValTXTCaracteristica = @valTXTCaracteristica AND ID_Material = @idMaterial";


            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;

            try
            {
                // An empty name is sent as NULL. Under the default ANSI_NULLS setting, comparing
                // with NULL by = matches no row.
                mySqlConsultaCommand.Parameters.Add("@valTXTCaracteristica", SqlDbType.VarChar).Value = !nombreElemento.Equals(string.Empty) ? (object)nombreElemento : System.DBNull.Value;

                mySqlConsultaCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = idMaterial.Equals(string.Empty) ? System.DBNull.Value : (object)idMaterial;
                // If the scalar comes back null because no row matched, Convert.ToInt32 yields 0.
                // Callers therefore see 0 for "not found".
                int id_elemento = Convert.ToInt32(ExecuteScalar(mySqlConsultaCommand));

                return id_elemento;

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.ObtenerIDElementoPorNombre: " + ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Returns the material (ID and Nombre) for one material ID, but only when that material
        /// has at least one element. Otherwise it returns null rather than an empty list.
        /// </summary>
        public List<MaterialDL> CargarDatosMaterialesElementos(int id_material)
        {
            List<MaterialDL> lstMateriales = null;
            // The comma join with the WHERE equality acts as an inner join. DISTINCT collapses the
            // one row per element into one row per material ID and name pair.
            string query = "SELECT DISTINCT e.ID_Material, m.Nombre FROM Elementos e, Materiales m WHERE e.ID_Material = m.ID_Material AND e.ID_Material = @idMaterial";

            try
            {
                SqlCommand mySqlConsultaCommand = new SqlCommand();
                mySqlConsultaCommand.CommandType = CommandType.Text;
                mySqlConsultaCommand.CommandText = query;
                mySqlConsultaCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = id_material;

                DataTable dataTableMeteriales = GetDataTable(mySqlConsultaCommand);

                // A null table and a table with zero rows both give null. Callers must check for
                // null before iterating.
                if (dataTableMeteriales == null || dataTableMeteriales.Rows.Count.Equals(0))
                {
                    return lstMateriales;
                }

                lstMateriales = new List<MaterialDL>();


                foreach (DataRow item in dataTableMeteriales.Rows)
                {
                    MaterialDL oMaterial = new MaterialDL();
                    // The value goes through ToString before conversion. A DBNull would become ""
                    // and make Convert.ToInt32 throw, and that exception is rewrapped by the
                    // catch.
                    oMaterial.ID_Material = Convert.ToInt32(item["ID_Material"].ToString());
                    oMaterial.Nombre_Material = item["Nombre"].ToString();
                    lstMateriales.Add(oMaterial);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.CargarDatosMaterialesElementos: " + ex.Message, new System.Exception());
            }
            return lstMateriales;
        }

        /// <summary>
        /// Loads the elements of one material as ElementoDL objects. It returns null when the
        /// material has none.
        /// </summary>
        public List<ElementoDL> cargarDatosElementos(int id_material)
        {
            List<ElementoDL> lstElementos = null;
            // SELECT * brings back every column, but only ID_Elemento, ID_Material and
            // ValTXTCaracteristica are copied. The other ElementoDL properties keep their default
            // values.
            string query = "SELECT * FROM Elementos WHERE ID_Material = @idMaterial";
            try
            {
                SqlCommand mySqlConsultaCommand = new SqlCommand();
                mySqlConsultaCommand.CommandType = CommandType.Text;
                mySqlConsultaCommand.CommandText = query;
                mySqlConsultaCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = id_material;

                DataTable dataTableMeteriales = GetDataTable(mySqlConsultaCommand);

                if (dataTableMeteriales == null || dataTableMeteriales.Rows.Count.Equals(0))
                {
                    return lstElementos;
                }

                lstElementos = new List<ElementoDL>();


                foreach (DataRow item in dataTableMeteriales.Rows)
                {
                    ElementoDL oElemento = new ElementoDL();
                    // The IDs are read through ToString. A NULL in either ID column would give ""
                    // and throw a FormatException.
                    oElemento.ID_Elemento = Convert.ToInt32(item["ID_Elemento"].ToString());
                    oElemento.ID_Material = Convert.ToInt32(item["ID_Material"].ToString());
                    // A NULL text column becomes an empty string here, because DBNull.ToString()
                    // returns "".
                    oElemento.ValTXTCaracteristica = item["ValTXTCaracteristica"].ToString();
                    lstElementos.Add(oElemento);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.cargarDatosElementos: " + ex.Message, new System.Exception());
            }
            return lstElementos;

        }

        /// <summary>
        /// Returns the text value of one element.
        /// </summary>
        public string obtenerNombreElemento(int id_elemento)
        {
            string nombreElemento = string.Empty;

            string strSQLQuery = "SELECT ValTXTCaracteristica FROM Elementos WHERE ID_Elemento = @idElemento";

            try
            {
                SqlCommand mySqlConsultaCommand = new SqlCommand();
                mySqlConsultaCommand.CommandType = CommandType.Text;
                mySqlConsultaCommand.CommandText = strSQLQuery;
                mySqlConsultaCommand.Parameters.Add("@idElemento", SqlDbType.Int).Value = id_elemento;

                // A NULL column gives "" through DBNull.ToString(). If the scalar is null because
                // no row matched, ToString throws and the catch rewraps the error.
                nombreElemento = ExecuteScalar(mySqlConsultaCommand).ToString();

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.obtenerNombreElemento: " + ex.Message, new System.Exception());
            }
            return nombreElemento;
        }


        /// <summary>
        /// Returns the elements of one material that belong to any of the characteristics listed in
        /// pMaterial.LstMaterialCaracteristicaDL. Rows are sorted by characteristic and then by
        /// Orden.
        /// </summary>
        public List<ElementoDL> ElementosDeMaterialesCaracteristicas(MaterialDL pMaterial)
        {
            List<ElementoDL> result = null;

            // Returning early keeps the query from being built with an empty IN (). That would be
            // invalid SQL, so an empty list gives null without touching the database.
            if (pMaterial == null || pMaterial.LstMaterialCaracteristicaDL == null || pMaterial.LstMaterialCaracteristicaDL.Count.Equals(0))
                return null;

            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;

            // This IN-list text and the counter are captured by the lambda below and change with
            // each list item.
            string strIDCaracteristicaIN = string.Empty;
            int numeroParametro = 0;


            //Carga string con los valores del in para los idCaracteristica
            pMaterial.LstMaterialCaracteristicaDL.ForEach((itemMaterialCaracteristica) =>
                {
                    if (!strIDCaracteristicaIN.Equals(string.Empty))
                        strIDCaracteristicaIN += ",";

                    // Each characteristic gets its own parameter name, so values are never written
                    // into the SQL text. With three items the list becomes
                    // "@idCaracteristica0,@idCaracteristica1,@idCaracteristica2".
                    string nombreParametro = "@idCaracteristica" + numeroParametro++;
                    strIDCaracteristicaIN += nombreParametro;
                    mySqlConsultaCommand.Parameters.Add(nombreParametro, SqlDbType.Int).Value = (object)itemMaterialCaracteristica.ID_Caracteristica ?? System.DBNull.Value;
                });



            // Every column is aliased with an "e_" prefix because ConvertToElementos reads the row
            // by those exact names. A column added here needs the same alias in both places.
            string strSQLQuery = string.Format(
                    " SELECT e.ID_Elemento e_ID_Elemento, e.ID_Material e_ID_Material, e.ID_Caracteristica e_ID_Caracteristica,\te.ValTXTCaracteristica e_ValTXTCaracteristica, e.ValNumCaracteristica e_ValNumCaracteristica,\te.OrdenPreferente e_OrdenPreferente, e.Orden e_Orden, e.Cubierta e_Cubierta, e.ModificadoPor e_ModificadoPor FROM Elementos e WHERE e.ID_Material = @idMaterial   and e.ID_Caracteristica in ({0}) ORDER BY e_ID_Material, e_ID_Caracteristica, e_Orden", strIDCaracteristicaIN);


            // The command is built outside the try block. An exception thrown while adding
            // parameters or the query text therefore reaches the caller unwrapped.
            mySqlConsultaCommand.CommandText = strSQLQuery;
            mySqlConsultaCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = pMaterial.ID_Material;

            try
            {
                DataTable dataTable = GetDataTable(mySqlConsultaCommand);

                result = ConvertToElementos(dataTable);


            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.ElementosDeMaterialesCaracteristicas: " + ex.Message, new System.Exception());
            }
            return result;
        }


        /// <summary>
        /// Maps rows that use the "e_"-prefixed aliases into ElementoDL objects. It returns null,
        /// not an empty list, for a null or empty table.
        /// </summary>
        private List<ElementoDL> ConvertToElementos(DataTable dt)
        {
            List<ElementoDL> retorno = null;
            // A table with zero rows is treated the same as a null table.
            if (dt == null || dt.Rows.Count.Equals(0))
            {
                return retorno;
            }

            retorno = new List<ElementoDL>();

            foreach (DataRow item in dt.Rows)
            {
                ElementoDL returnElemento = new ElementoDL();

                // ID_Elemento is converted without a guard. An empty or NULL value here throws a
                // FormatException, which the caller's catch rewraps.
                returnElemento.ID_Elemento = Convert.ToInt32(item["e_ID_Elemento"].ToString());

                // The DataRow indexer gives DBNull rather than null for a NULL column. The test
                // that actually skips NULLs is the ToString() != "" check, because
                // DBNull.ToString() returns "". A skipped property keeps its default value.
                if (item["e_ID_Material"] != null && item["e_ID_Material"].ToString() != "")
                    returnElemento.ID_Material = Convert.ToInt32(item["e_ID_Material"].ToString());

                if (item["e_ID_Caracteristica"] != null && item["e_ID_Caracteristica"].ToString() != "")
                    returnElemento.ID_Caracteristica = Convert.ToInt32(item["e_ID_Caracteristica"].ToString());

                if (item["e_ValTXTCaracteristica"] != null && item["e_ValTXTCaracteristica"].ToString() != "")
                    returnElemento.ValTXTCaracteristica = item["e_ValTXTCaracteristica"].ToString();

                // The decimal is formatted and parsed again in the same current culture, so a
                // value such as 12.5 survives the string round trip.
                if (item["e_ValNumCaracteristica"] != null && item["e_ValNumCaracteristica"].ToString() != "")
                    returnElemento.ValNumCaracteristica = Convert.ToDecimal(item["e_ValNumCaracteristica"].ToString());

                if (item["e_OrdenPreferente"] != null && item["e_OrdenPreferente"].ToString() != "")
                    returnElemento.OrdenPreferente = Convert.ToInt32(item["e_OrdenPreferente"].ToString());

                if (item["e_Orden"] != null && item["e_Orden"].ToString() != "")
                    returnElemento.Orden = Convert.ToInt32(item["e_Orden"].ToString());

                // A bit column reads as a bool whose ToString() is "True" or "False".
                // Convert.ToBoolean parses those strings back.
                if (item["e_Cubierta"] != null && item["e_Cubierta"].ToString() != "")
                    returnElemento.Cubierta = Convert.ToBoolean(item["e_Cubierta"].ToString());

                if (item["e_ModificadoPor"] != null && item["e_ModificadoPor"].ToString() != "")
                    returnElemento.ModificadoPor = item["e_ModificadoPor"].ToString();

                retorno.Add(returnElemento);
            }





            return retorno;
        }



        /// <summary>
        /// Devuelve todos los elementos de todos los materiales y caracteriscticas
        /// </summary>
        /// <returns></returns>
        public DataTable ObtenerTodosElementosCaracteristica()
        {
            // Returns all elements of all materials and characteristics, with the material and
            // characteristic names added as the Material and Caracteristica columns.
            DataTable dt = null;

            // The inner joins drop any element whose ID_Material or ID_Caracteristica has no
            // matching row in Materiales or Caracteristicas.
            string strSQLQuery = @"select x.*, m.Nombre Material, c.Nombre Caracteristica from Elementos x inner join Materiales m on x.ID_Material=m.ID_Material inner join Caracteristicas c on x.ID_Caracteristica=c.ID_Caracteristica";
            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;
            try
            {
                dt = GetDataTable(mySqlConsultaCommand);
                return dt;

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.ObtenerTodosElementosCaracteristica: " + ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Returns one row per element with its material and characteristic names, for listing
        /// every element in the table.
        /// </summary>
        public DataTable SelectAnalisis()
        {
            DataTable dt = null;

            // The LEFT JOINs keep every element. Material or Caracteristica is NULL when the
            // referenced row is missing. Rows are sorted by material and then by Orden within it.
            string strSQLQuery = @"SELECT e.ID_Caracteristica, e.ID_Elemento, m.ID_Material, m.Nombre AS Material, c.Nombre AS Caracteristica, e.ValTXTCaracteristica, e.Cubierta 
                                FROM Elementos e
                                LEFT JOIN Materiales m ON m.ID_Material = e.ID_Material
                                LEFT JOIN Caracteristicas c ON E.ID_Caracteristica = C.ID_Caracteristica
                                ORDER BY e.ID_Material ASC, e.Orden ASC";


            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;
            try
            {
                dt = GetDataTable(mySqlConsultaCommand);
                return dt;

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.SelectAnalisis: " + ex.Message, new System.Exception());
            }
        }


        /// <summary>
        /// Returns the elements of one characteristic across all materials, with
        /// ValNumCaracteristica cast to float.
        /// </summary>
        public DataTable ObtenerElementosCaracteristica(int id_caracteristica)
        {
            DataTable dt = null;

            // There is no ORDER BY, so the row order is whatever the server returns.
            string strSQLQuery = @"SELECT ID_Elemento, ID_Material, ID_Caracteristica,ValTXTCaracteristica, (cast(ValNumCaracteristica as float)) as ValNumCaracteristica, OrdenPreferente, Orden, Cubierta FROM Elementos 
                                WHERE ID_Caracteristica = @idCaracteristica";


            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;
            try
            {
                mySqlConsultaCommand.Parameters.Add("@idCaracteristica", SqlDbType.Int).Value = id_caracteristica;
                dt = GetDataTable(mySqlConsultaCommand);
                return dt;

            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.ObtenerElementosCaracteristica: " + ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Returns the characteristic ID of one element as text, not as an int.
        /// </summary>
        public string obtenerCaractElemento(int id_elemento)
        {
            string id_caracteristica = string.Empty;

            string strSQLQuery = "SELECT id_caracteristica FROM Elementos WHERE ID_Elemento = @idElemento";

            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;
            try
            {
                mySqlConsultaCommand.Parameters.Add("@idElemento", SqlDbType.Int).Value = id_elemento;
                // A NULL ID_Caracteristica gives "" through DBNull.ToString(). If no row matched
                // and the scalar is null, ToString throws and the error is rewrapped.
                id_caracteristica = ExecuteScalar(mySqlConsultaCommand).ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.obtenerCaractElemento: " + ex.Message, new System.Exception());
            }
            return id_caracteristica;

        }

        /// <summary>
        /// Reads every element joined to its material and characteristic names into a BindingList,
        /// with each item marked Estado = 1.
        /// </summary>
        public BindingList<MaterialElementoVentanaDL> FiltrarGridVentanaElementos()
        {
            SqlDataReader dataReader = null;

            BindingList<MaterialElementoVentanaDL> lstMaterialElemento = new BindingList<MaterialElementoVentanaDL>();

            // The reader below gets values by position. The order of these five columns
            // (ID_Elemento, ID_Material, ValTXTCaracteristica, Nombre, Nombre_Carac) must match
            // ordinals 0 to 4.
            string strSQLQuery = @"SELECT e.ID_Elemento, e.ID_Material, e.ValTXTCaracteristica, m.Nombre, c.Nombre AS Nombre_Carac FROM Elementos e
                                INNER JOIN Materiales m ON m.ID_Material = e.ID_Material
                                INNER JOIN Caracteristicas c ON e.ID_Caracteristica = c.ID_Caracteristica
                                ";

            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;
            try
            {
                dataReader = ExecuteReader(mySqlConsultaCommand);
                while (dataReader.Read())
                {
                    MaterialElementoVentanaDL oMaterialElementoVentana = new MaterialElementoVentanaDL();
                    // The two IDs are read with GetInt32 and no DBNull check. The inner joins and
                    // the key columns are relied on to supply values.
                    oMaterialElementoVentana.ID_Elemento = dataReader.GetInt32(0);
                    oMaterialElementoVentana.ID_Material = dataReader.GetInt32(1);
                    // Each nullable column is checked by name but read by ordinal. A NULL leaves
                    // the matching property at its default value.
                    if (dataReader["ValTXTCaracteristica"] != DBNull.Value)
                        oMaterialElementoVentana.ValTXTCaracteristica = dataReader.GetString(2);
                    if (dataReader["Nombre"] != DBNull.Value)
                        oMaterialElementoVentana.Nombre = dataReader.GetString(3);
                    if (dataReader["Nombre_Carac"] != DBNull.Value)
                        oMaterialElementoVentana.Nombre_Caracteristica = dataReader.GetString(4);
                    // Every item loaded here gets Estado 1.
                    oMaterialElementoVentana.Estado = 1;
                    lstMaterialElemento.Add(oMaterialElementoVentana);
                }

                // The reader is closed once all rows have been read, before the list is returned.
                dataReader.Close();

                return lstMaterialElemento;
            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.FiltrarGridVentanaElementos: " + ex.Message, new System.Exception());
            }
        }

        /// <summary>
        /// Comprueba si un elemento está asociado a una regla en la tabla de condiciones.
        /// </summary>
        /// <param name="pIDElemento"></param>
        /// <returns> si tiene algún valor es porque el elemento está relacionado</returns>
        public int ElementoAsociado_A_ReglasCondiciones(int pIDElemento)
        {

            // Counts the Reglas_Condiciones rows whose value is this element, whose characteristic
            // is set, and whose rule's relation type is one of four TipoRelacionEnum values. Any
            // count above zero means the element is used in a rule condition.
            try
            {

                // The four enum members are turned into their numeric values and joined with
                // commas into the text of the IN list. These values come from the enum and are not
                // user input, so they are formatted into the SQL instead of being bound.
                string tiposRelacion = System.Convert.ToInt16(Enums.TipoRelacionEnum.IgualElementoMarcado).ToString() + "," +
                                        System.Convert.ToInt16(Enums.TipoRelacionEnum.NoIgualElementoMarcado).ToString() + "," +
                                        System.Convert.ToInt16(Enums.TipoRelacionEnum.IncluidoNoCubierto).ToString() + "," +
                                        System.Convert.ToInt16(Enums.TipoRelacionEnum.IncluidoCubierto).ToString();

                int cont = 0;

                // The joins go from condition to rule (ID_Regla) and from rule to relation
                // (ID_Relacion), so the relation type can be filtered. A condition whose rule or
                // relation is missing is not counted.
                string strSQLQuery = string.Format(@" 
							SELECT COUNT(rc.id) numero  
                                                    FROM Reglas_Condiciones rc 
                                                		INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
                                                		INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                                	    WHERE rc.ID_Valor = @idElemento
                                                        AND rc.ID_Caracteristica is not null
                                                		AND rel.ID_Tipo_Relacion in ({0})", tiposRelacion);

                SqlCommand mySqlConsultaCommand = new SqlCommand();
                mySqlConsultaCommand.CommandType = CommandType.Text;
                mySqlConsultaCommand.CommandText = strSQLQuery;
                mySqlConsultaCommand.Parameters.Add("@idElemento", SqlDbType.Int).Value = pIDElemento.Equals(string.Empty) ? System.DBNull.Value : (object)pIDElemento;

                // COUNT always returns one row, so the scalar here is a number. It is 0 when
                // nothing refers to the element.
                cont = Convert.ToInt32(ExecuteScalar(mySqlConsultaCommand));

                return cont;

            }
            catch (Exception ex)
            {

                throw new Exception("Elemento_DAL.ElementoAsociado_A_ReglasCondiciones: " + ex.Message, new System.Exception());
            }

        }

        /// <summary>
        ///  Comprueba si un elemento está asociado a una regla en la tabla de resultados.
        /// </summary>
        /// <param name="pIDElemento"></param>
        /// <returns> si tiene algún valor es porque el elemento está relacionado</returns>
        public int ElementoAsociado_A_ReglasResultados(int pIDElemento)
        {

            // Counts the Reglas_Resultados rows whose result value is this element, on rules whose
            // relation type is TipoRelacionEnum.propiedad. Any count above zero means the element
            // appears as a rule result.
            try
            {
                int elementoAsoc = 0;

                string strSQLQuery = @"  SELECT count(rr.ID)
                                      FROM Reglas_Resultados rr  
                                      INNER JOIN Reglas reg on rr.Id_Regla = reg.ID
                                      INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
                                      WHERE rr.Id_ValorResultado= @idElemento  
                                      AND rel.ID_Tipo_Relacion = @tipoRelacion";



                SqlCommand mySqlConsultaCommand = new SqlCommand();
                mySqlConsultaCommand.CommandType = CommandType.Text;
                mySqlConsultaCommand.CommandText = strSQLQuery;
                mySqlConsultaCommand.Parameters.Add("@idElemento", SqlDbType.Int).Value = pIDElemento.Equals(string.Empty) ? System.DBNull.Value : (object)pIDElemento;
                // Unlike the conditions check, only one relation type applies here, so it is
                // passed as a parameter rather than built into an IN list.
                mySqlConsultaCommand.Parameters.Add("@tipoRelacion", SqlDbType.Int).Value = Enums.TipoRelacionEnum.propiedad;

                elementoAsoc = Convert.ToInt32(ExecuteScalar(mySqlConsultaCommand));

                return elementoAsoc;

            }
            catch (Exception ex)
            {

                throw new Exception("Elemento_DAL.ElementoAsociado_A_ReglasResultados: " + ex.Message, new System.Exception());
            }

        }


        /// <summary>
        /// Returns how many elements exist for the given material and characteristic pair. Zero
        /// means there are none.
        /// </summary>
        public int ComprobarElementosDeCaracteristicaMaterial(int idMaterial, int idCaracteristica)
        {
            string strSQLQuery = null;



            // Appending to a null string works because C# treats null as empty in string
            // concatenation. The query text is simply this literal.
            strSQLQuery += @"SELECT COUNT(*) FROM Elementos WHERE ID_Caracteristica = @idCaracteristica AND ID_Material = @idMaterial";



            SqlCommand mySqlConsultaCommand = new SqlCommand();
            mySqlConsultaCommand.CommandType = CommandType.Text;
            mySqlConsultaCommand.CommandText = strSQLQuery;



            try
            {
                mySqlConsultaCommand.Parameters.Add("@idCaracteristica", SqlDbType.Int).Value = idCaracteristica;
                mySqlConsultaCommand.Parameters.Add("@idMaterial", SqlDbType.Int).Value = idMaterial;

                // COUNT(*) always yields one row, so the result is 0 or more and never null.
                int resultado = Convert.ToInt32(ExecuteScalar(mySqlConsultaCommand));



                return resultado;
            }
            catch (Exception ex)
            {
                throw new Exception("Elemento_DAL.ComprobarElementosDeCaracteristicaMaterial: " + ex.Message, new System.Exception());
            }
        }


        /// <summary>
        /// Comprueba si un elemento tiene propiedades asociadas
        /// </summary>
        /// <param name="pIDElemento"></param>
        /// <returns> si tiene algún valor es porque el elemento está relacionado</returns>
        public int TienePropiedades(int pIDElemento)
        {
            // Counts the rows in Propiedades that reference this element. Any count above zero
            // means the element has properties attached.
            try
            {
                int elementoAsoc = 0;
                // Only rows with a non-NULL ID_PropiedadElemento are counted, because COUNT on a
                // column skips NULLs.
                string strSQLQuery = @"  SELECT count(ID_PropiedadElemento)
                                      FROM Propiedades  
                                      WHERE ID_Elemento= @idElemento";
                SqlCommand mySqlConsultaCommand = new SqlCommand();
                mySqlConsultaCommand.CommandType = CommandType.Text;
                mySqlConsultaCommand.CommandText = strSQLQuery;
                mySqlConsultaCommand.Parameters.Add("@idElemento", SqlDbType.Int).Value = pIDElemento.Equals(string.Empty) ? System.DBNull.Value : (object)pIDElemento;

                elementoAsoc = Convert.ToInt32(ExecuteScalar(mySqlConsultaCommand));

                return elementoAsoc;
            }
            catch (Exception ex)
            {
                throw new Exception("Elementos_DAL.TienePropiedades: " + ex.Message, new System.Exception());
            }
        }
        #endregion
    }
}
