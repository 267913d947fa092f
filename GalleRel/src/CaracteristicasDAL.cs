/*
 * Reads and writes the Caracteristicas table and its links to materials
 * (MaterialesCaracteristicas) and to elements (Elementos), returning DataTables, counts,
 * affected-row counts or typed lists. Almost every method builds a text SqlCommand or SQL string
 * and hands it to helpers inherited from BaseDAL (GetDataTable, ExecuteScalar, ExecuteNoneQuery,
 * ExecuteReader). Any failure is rethrown as a new Exception whose message is prefixed with the
 * class and method name. The CargarCaracteristicasDeMaterial(es) methods differ: they set their
 * command's connection to SqlConn and call OpenSqlConnection themselves. They also share one set
 * of c_ and e_ column aliases, so that ConvertToMaterialCaracteristica can map any of their result
 * sets.
 */
using NorveVia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using ObsaVio;
using System.ComponentModel;

namespace GalleRel
{
    /// <summary>
    /// Acceso a la tabla de Características
    /// </summary>
    public class CaracteristicasDAL : BaseDAL
    {
        /// <summary>
        /// Only forwards to the BaseDAL constructor; this class keeps no state of its own.
        /// </summary>
        public CaracteristicasDAL()
            : base() { }

        /// <summary>
        /// Devuelve el contenido de la tabla en un DataTable
        /// </summary>
        public DataTable SelectAll()
        {
            // Rows come back sorted by the Orden column, so the display order follows Orden rather
            // than the ID; DTListaCaracteristicas runs the same query.
            string sSQL = "SELECT ID_Caracteristica, Nombre, Orden FROM Caracteristicas ORDER BY Orden";

            try
            {
                DataTable dt = GetDataTable(sSQL);
                return dt;
            }
            catch (Exception ex)
            {
                // Only the original message text survives in the rethrown exception, after the
                // method prefix; the inner exception is a new empty one, so the original type and
                // stack trace do not reach the caller.
                throw new Exception("CaracteristicasDAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        public int ObtenerIDMaximo()
        {
            // The starting value is never returned: the method either returns the scalar or
            // throws.
            int id = int.MinValue;
            // Computes the next free identifier as MAX + 1, or 1 when the table is empty and MAX
            // is NULL; with existing IDs 3 and 7 the result is 8. Convert.ToInt32 turns the scalar
            // into an int whichever CASE branch produced it.
            string sSQL = "SELECT CASE WHEN MAX(ID_Caracteristica) IS NULL THEN '1' ELSE MAX(ID_Caracteristica) + 1 END FROM Caracteristicas";

            // No connection is set on this command; it is given as is to the inherited
            // ExecuteScalar.
            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = sSQL;

            try
            {
                id = Convert.ToInt32(ExecuteScalar(sqlComm));
                return id;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.ObtenerIDMaximo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Cuenta el número de elementos que poseen la característica IDCaracteristica
        /// </summary>
        public int TieneElementos(int IDCaracteristica)
        {
            int iElementos = 0;
            // Counts Elementos rows that point at this characteristic; a result above 0 means
            // elements still reference it.
            string sSQL = "SELECT COUNT(ID_Caracteristica) FROM Elementos WHERE ID_Caracteristica = @id";

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = sSQL;
            // The ID travels as a typed Int parameter rather than being concatenated into the SQL
            // text.
            sqlComm.Parameters.Add("@id", SqlDbType.Int).Value = IDCaracteristica;

            try
            {
                iElementos = Convert.ToInt32(ExecuteScalar(sqlComm));
                return iElementos;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.TieneElementos: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Eliminar la característica pasada por parámetro
        /// </summary>
        /// <param name="objCaracteristica"></param>
        public int EliminarCaracteristica(CaracteristicaDL objCaracteristica)
        {
            // Only ID_Caracteristica from the object is used; the rest of its fields are ignored.
            string sSQL = "DELETE FROM Caracteristicas WHERE ID_Caracteristica = @id";

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = sSQL;
            sqlComm.Parameters.Add("@id", SqlDbType.Int).Value = objCaracteristica.ID_Caracteristica;

            try
            {
                // The affected-row count is returned unchanged: 1 when the row existed, 0 when no
                // row had that ID.
                int TotalRowsAffected = ExecuteNoneQuery(sqlComm);
                return TotalRowsAffected;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.EliminarCaracteristica: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Añadir una nueva característica recibida por parámetro
        /// </summary>
        /// <param name="caracteristicasDL"></param>
        public int InsertCaracteristica(CaracteristicaDL caracteristicasDL)
        {
            string sSQL = "";

            // ID_Caracteristica is written explicitly rather than generated here, so the object
            // must already carry an ID; ObtenerIDMaximo computes MAX + 1 as one way to get it.
            sSQL += "INSERT INTO Caracteristicas (ID_Caracteristica, Nombre, Orden, ModificadoPor) ";
            sSQL += "VALUES (@idCaracteristica, @nombre, @orden, @slqParam_modificadoPor)";

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = sSQL;
            sqlComm.Parameters.Add("@idCaracteristica", SqlDbType.Int).Value = caracteristicasDL.ID_Caracteristica;
            sqlComm.Parameters.Add("@nombre", SqlDbType.VarChar).Value = caracteristicasDL.Nombre_Caracteristica;
            sqlComm.Parameters.Add("@orden", SqlDbType.Int).Value = caracteristicasDL.Orden_Caracteristica;
            // ModificadoPor must not be null, since Equals is called on it; an empty string is
            // stored as SQL NULL instead of an empty value. Nombre is passed as is.
            sqlComm.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = caracteristicasDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (object)caracteristicasDL.ModificadoPor;

            try
            {
                int TotalRowsAffected = ExecuteNoneQuery(sqlComm);
                return TotalRowsAffected;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.InsertCaracteristica: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Actualizar cualquier campo de la tabla Caracteristicas
        /// </summary>
        /// <param name="caracteristicasDL"></param>
        public int UpdateAllCaracteristica(CaracteristicaDL caracteristicasDL)
        {
            string sSQL = "";

            // Overwrites Nombre, Orden and ModificadoPor together for the row matching the ID, so
            // fields the caller leaves unset replace what was stored.
            sSQL += "UPDATE Caracteristicas SET Nombre = @nombre, Orden = @orden, ModificadoPor = @slqParam_modificadoPor ";
            sSQL += "WHERE ID_Caracteristica = @id";

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = sSQL;
            sqlComm.Parameters.Add("@id", SqlDbType.Int).Value = caracteristicasDL.ID_Caracteristica;
            // An empty Nombre_Caracteristica is written as NULL, and so is an empty ModificadoPor
            // on the next lines; Orden is written exactly as held, including its default value.
            sqlComm.Parameters.Add("@nombre", SqlDbType.VarChar).Value = caracteristicasDL.Nombre_Caracteristica.Equals(string.Empty) ? DBNull.Value : (object)caracteristicasDL.Nombre_Caracteristica;
            sqlComm.Parameters.Add("@orden", SqlDbType.Int).Value = caracteristicasDL.Orden_Caracteristica;
            sqlComm.Parameters.Add("@slqParam_modificadoPor", SqlDbType.VarChar).Value = caracteristicasDL.ModificadoPor.Equals(string.Empty) ? DBNull.Value : (object)caracteristicasDL.ModificadoPor;

            try
            {
                // Returns 1 when the ID matched a row and 0 when it did not, so a caller can tell
                // whether anything was updated.
                int TotalRowsAffected = ExecuteNoneQuery(sqlComm);
                return TotalRowsAffected;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.UpdateAllCaracteristica: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Carga los materiales asociados a la característica pasada por parámetro
        /// </summary>
        /// <param name="id_caracteristica"></param>
        public DataTable CargarCaracteristicasMateriales(int id_caracteristica)
        {
            try
            {
                // Lists the materials linked to one characteristic: the material name plus both
                // IDs of each link row.
                string sSQL = "SELECT m.Nombre, mc.ID_Caracteristica, mc.ID_Material ";
                sSQL += "FROM Materiales m, MaterialesCaracteristicas mc ";
                // The integer ID is concatenated into the WHERE clause as its decimal text; a
                // characteristic with no links yields an empty table.
                sSQL += "WHERE m.ID_Material = mc.ID_Material AND mc.ID_Caracteristica = " + id_caracteristica;
                DataTable dt = GetDataTable(sSQL);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.CargarCaracteristicasMateriales: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Eliminar el material - característica
        /// </summary>
        /// <param name="materialCaracteristica"></param>
        public int EliminarCaracteristicaMaterial(MaterialCaracteristicaDL materialCaracteristica)
        {
            // Removes only the single link row matching both IDs; the Caracteristicas and
            // Materiales rows themselves are untouched.
            string sSQL = "DELETE FROM MaterialesCaracteristicas WHERE ID_Caracteristica = @ID_Caracteristica AND ID_Material = @ID_Material";

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = sSQL;

            try
            {
                // The parameters are added inside the try, so a null argument surfaces as the
                // wrapped CaracteristicasDAL exception rather than a bare NullReferenceException.
                sqlComm.Parameters.Add("@ID_Caracteristica", SqlDbType.Int).Value = materialCaracteristica.ID_Caracteristica;
                sqlComm.Parameters.Add("@ID_Material", SqlDbType.Int).Value = materialCaracteristica.ID_Material;

                // Returns 0 when no link existed for that pair and 1 when it was deleted.
                int TotalRowsAffected = ExecuteNoneQuery(sqlComm);
                return TotalRowsAffected;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.EliminarCaracteristicaMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Añadir una característica a un determinado material
        /// </summary>
        /// <param name="caracteristicaAAñadir"></param>
        public int AñadirCaracteristicaMaterial(MaterialCaracteristicaDL caracteristicaAAñadir)
        {
            // Creates one link row between a characteristic and a material.
            string sSQL = "INSERT INTO MaterialesCaracteristicas (ID_Caracteristica, ID_Material, ModificadoPor) ";
            sSQL += "VALUES (@ID_Caracteristica, @ID_Material, @ModificadoPor) ";

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = sSQL;

            try
            {
                sqlComm.Parameters.Add("@ID_Caracteristica", SqlDbType.Int).Value = caracteristicaAAñadir.ID_Caracteristica;
                sqlComm.Parameters.Add("@ID_Material", SqlDbType.Int).Value = caracteristicaAAñadir.ID_Material;
                // ModificadoPor is passed straight through here, with no mapping of an empty
                // string to NULL as InsertCaracteristica does.
                sqlComm.Parameters.Add("@ModificadoPor", SqlDbType.VarChar).Value = caracteristicaAAñadir.ModificadoPor;

                int TotalRowsAffected = ExecuteNoneQuery(sqlComm);
                return TotalRowsAffected;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.AñadirCaracteristicaMaterial: " + ex.Message, new Exception());
            }
        }

        public DataTable CargarCaracteristicas()
        {
            try
            {
                // Unlike SelectAll this also returns ModificadoPor and has no ORDER BY, so row
                // order is whatever the server returns.
                string sSQL =
                    "SELECT ID_Caracteristica, Nombre, Orden, ModificadoPor "
                    + "FROM Caracteristicas";

                DataTable dt = GetDataTable(sSQL);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.CargarCaracteristicas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método para cargar las características para hacer el análisis del centro de mecanizado
        /// </summary>
        public DataTable SelectAnalisis()
        {
            try
            {
                // Sorted by ID ascending instead of by Orden, which is the ordering used by
                // SelectAll.
                string sSQL = "SELECT ID_Caracteristica, Nombre, Orden FROM Caracteristicas ORDER BY ID_Caracteristica ASC";

                DataTable dt = GetDataTable(sSQL);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.SelectAnalisis: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtiene las características asociadas al material pasado como parámetro
        /// </summary>
        /// <param name="id_material"></param>
        public DataTable CargarCaracteristicasMaterialesMaterial(int id_material)
        {
            try
            {
                // The reverse lookup of CargarCaracteristicasMateriales: for one material it
                // returns the names of its linked characteristics, with both IDs of each link.
                string sSQL =
                    "SELECT c.Nombre, mc.ID_Caracteristica, mc.ID_Material "
                    + "FROM Caracteristicas c, MaterialesCaracteristicas mc "
                    + "WHERE c.ID_Caracteristica = mc.ID_Caracteristica AND mc.ID_Material = " + id_material;
                DataTable dt = GetDataTable(sSQL);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.CargarCaracteristicasMaterialesMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtener todas las CARACTERÍSTICAS
        /// </summary>
        public BindingList<CaracteristicaDL> ListaCaracteristicas()
        {
            // Built row by row from a reader so callers get CaracteristicaDL objects in a bindable
            // list instead of a DataTable.
            BindingList<CaracteristicaDL> listaCaracteristicas = new BindingList<CaracteristicaDL>();
            try
            {
                // No ORDER BY, so list order is whatever the server returns.
                string sSQL = "SELECT ID_Caracteristica, Nombre, Orden FROM Caracteristicas";

                SqlCommand sqlComm = new SqlCommand();
                sqlComm.CommandType = CommandType.Text;
                sqlComm.CommandText = sSQL;

                using (SqlDataReader sqlReader = ExecuteReader(sqlComm))
                {
                    while (sqlReader.Read())
                    {
                        CaracteristicaDL itemCaracteristicaDL = new CaracteristicaDL();

                        // Ordinals 0 to 2 match the SELECT list order; the ID is read without a
                        // NULL check, while a NULL Nombre or Orden leaves that property at the
                        // value a new CaracteristicaDL has.
                        itemCaracteristicaDL.ID_Caracteristica = sqlReader.GetInt32(0);
                        if (sqlReader["Nombre"] != DBNull.Value)
                            itemCaracteristicaDL.Nombre_Caracteristica = sqlReader.GetString(1);
                        if (sqlReader["Orden"] != DBNull.Value)
                            itemCaracteristicaDL.Orden_Caracteristica = sqlReader.GetInt32(2);

                        listaCaracteristicas.Add(itemCaracteristicaDL);
                    }
                    // The explicit Close happens before the using block disposes the reader; the
                    // list is returned only after both.
                    sqlReader.Close();
                }
                return listaCaracteristicas;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.ListaCaracteristicas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtener todas las características ordenadas
        /// </summary>
        public DataTable DTListaCaracteristicas()
        {
            try
            {
                // Same query and ordering as SelectAll.
                string sSQL = "SELECT ID_Caracteristica, Nombre, Orden FROM Caracteristicas ORDER BY Orden";
                DataTable dt = GetDataTable(sSQL);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.DTListaCaracteristicas: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtener los materiales asociados a la característica indicada
        /// </summary>
        public BindingList<MaterialCaracteristicaDL> ListaGridNecesidadesCaracteristicas(int idCaracteristica)
        {
            BindingList<MaterialCaracteristicaDL> listaResultado = new BindingList<MaterialCaracteristicaDL>();
            try
            {
                // Same query as CargarCaracteristicasMateriales, but materialized into
                // MaterialCaracteristicaDL objects.
                string sSQL =
                    "SELECT m.Nombre, mc.ID_Caracteristica, mc.ID_Material "
                    + "FROM Materiales m, MaterialesCaracteristicas mc "
                    + "WHERE m.ID_Material = mc.ID_Material AND mc.ID_Caracteristica = " + idCaracteristica;

                SqlCommand sqlComm = new SqlCommand();
                sqlComm.CommandType = CommandType.Text;
                sqlComm.CommandText = sSQL;

                using (SqlDataReader sqlReader = ExecuteReader(sqlComm))
                {
                    while (sqlReader.Read())
                    {
                        MaterialCaracteristicaDL itemMaterialCaracteristica = new MaterialCaracteristicaDL();
                        // Column 0 is the material name; when it is NULL the item's Nombre keeps
                        // its default.
                        if (sqlReader["Nombre"] != DBNull.Value)
                            itemMaterialCaracteristica.Nombre = sqlReader.GetString(0);
                        itemMaterialCaracteristica.ID_Caracteristica = sqlReader.GetInt32(1);
                        itemMaterialCaracteristica.ID_Material = sqlReader.GetInt32(2);
                        // Every item loaded here gets Estado set to 1.
                        itemMaterialCaracteristica.Estado = 1;
                        listaResultado.Add(itemMaterialCaracteristica);
                    }
                    sqlReader.Close();
                }
                return listaResultado;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.ListaGridNecesidadesCaracteristicas: " + ex.Message, new Exception());
            }
        }

        public int TieneMaterial(int id_caracteristica)
        {
            int material = 0;
            // Counts link rows in MaterialesCaracteristicas (unlike TieneElementos, which counts
            // Elementos); 0 means no material uses the characteristic.
            string sSQL = string.Format("SELECT COUNT(ID_Caracteristica) FROM MaterialesCaracteristicas WHERE ID_Caracteristica = {0}", id_caracteristica);

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = sSQL;
            try
            {
                material = Convert.ToInt32(ExecuteScalar(sqlComm));
                return material;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.TieneMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Obtener todas las características de los materiales de la lista que cumplen la condición pasada, ordenadas por el orden preferente
        /// </summary>
        public List<MaterialCaracteristicaDL> CargarCaracteristicasDeMateriales(List<MaterialDL> pLstmateriales, string pstrWhere, ref string errores)
        {
            // Stays null when the query returns no rows, because the converter returns null in
            // that case.
            List<MaterialCaracteristicaDL> lst_Gnc = null;

            SqlCommand sqlComm = new SqlCommand();
            // This method wires the command to SqlConn and opens it itself, instead of going
            // through the inherited execute helpers.
            sqlComm.Connection = SqlConn;
            sqlComm.CommandType = CommandType.Text;
            // pstrWhere is inserted verbatim between the last join and the ORDER BY, so it must be
            // empty or a valid SQL fragment in that position. Sorting by material, characteristic
            // and then OrdenPreferente puts, for each pair, the row with the lowest
            // OrdenPreferente first, and that first row is the one the converter keeps.
            sqlComm.CommandText =
                " SELECT distinct c.ID_Caracteristica c_ID_Caracteristica, c.Nombre c_Nombre, c.Orden c_Orden, c.ModificadoPor c_ModificadoPor,"
                + " Elementos.ID_Elemento e_ID_Elemento, Elementos.ID_Material e_ID_Material, Elementos.ID_Caracteristica e_ID_Caracteristica,"
                + " Elementos.ValTXTCaracteristica e_ValTXTCaracteristica, Elementos.ValNumCaracteristica e_ValNumCaracteristica,"
                + " Elementos.OrdenPreferente e_OrdenPreferente, Elementos.Orden e_Orden, Elementos.Cubierta e_Cubierta, Elementos.ModificadoPor e_ModificadoPor, Elementos.Posicion e_Posicion"
                + " FROM Caracteristicas c"
                + " INNER JOIN Elementos on c.Id_Caracteristica = Elementos.Id_Caracteristica"
                + " INNER JOIN MaterialesCaracteristicas mc on c.ID_Caracteristica =  mc.ID_Caracteristica and mc.ID_Material = Elementos.ID_Material " + pstrWhere + " ORDER BY Elementos.ID_Material, Elementos.ID_Caracteristica, Elementos.OrdenPreferente";

            try
            {
                this.OpenSqlConnection();
                // The reader is not in a using block; it is closed only after the conversion has
                // finished.
                SqlDataReader sqlReader = sqlComm.ExecuteReader();
                // The material list is used only to attach each matching MaterialDL object to the
                // results; duplicate-row messages are appended to errores.
                lst_Gnc = ConvertToMaterialCaracteristica(pLstmateriales, ref sqlReader, ref errores);
                sqlReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.CargarCaracteristicasDeMateriales: " + ex.Message, new Exception());
            }

            return lst_Gnc;
        }

        /// <summary>
        /// Obtener todas las características del los materiales de la lista, para un determinado estado de cubierta (true -> cubierta, false -> no cubierta) ordenadas por la prioridad de cálculo
        /// </summary>
        public List<MaterialCaracteristicaDL> CargarCaracteristicasDeMateriales(List<MaterialDL> pLstmateriales, bool pCubierta, ref string errores)
        {
            List<MaterialCaracteristicaDL> lst_Gnc = null;

            Int32 iCubierta = 0;
            // The boolean is turned into 0 or 1 to compare with the Cubierta column through the
            // parameter.
            if (pCubierta)
                iCubierta = 1;
            string strIDMaterialIN = string.Empty;

            //Petición de construir un string con los ID de los materiales que se van añadiendo 
            //para hacer una query optimizada para obtener todos los componentes de los materiales de la lista pasada por parámetro
            pLstmateriales.ForEach(itemMaterial =>
            {
                // A comma is written before every ID except the first, so materials 4, 9 and 12
                // give "4,9,12". An empty list leaves the IN list empty, which SQL Server rejects
                // as a syntax error, and that error arrives as the wrapped exception.
                if (!strIDMaterialIN.Equals(string.Empty))
                    strIDMaterialIN += ",";
                strIDMaterialIN += itemMaterial.ID_Material;
            });

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.Connection = SqlConn;
            sqlComm.CommandType = CommandType.Text;

            // Here ties within a pair are ordered by e_Orden rather than OrdenPreferente, so the
            // row kept for a duplicated pair can differ from the other overload.
            sqlComm.CommandText =
                string.Format(" SELECT distinct c.ID_Caracteristica c_ID_Caracteristica, c.Nombre c_Nombre, c.Orden c_Orden, c.ModificadoPor c_ModificadoPor,"
                + " e.ID_Elemento e_ID_Elemento, e.ID_Material e_ID_Material, e.ID_Caracteristica e_ID_Caracteristica,"
                + " e.ValTXTCaracteristica e_ValTXTCaracteristica, e.ValNumCaracteristica e_ValNumCaracteristica,"
                + " e.OrdenPreferente e_OrdenPreferente, e.Orden e_Orden, e.Cubierta e_Cubierta, e.ModificadoPor e_ModificadoPor, Posicion e_Posicion"
                + " FROM Caracteristicas c"
                + " INNER JOIN Elementos e on c.Id_Caracteristica = e.Id_Caracteristica"
                + " INNER JOIN MaterialesCaracteristicas mc on c.ID_Caracteristica =  mc.ID_Caracteristica and mc.ID_Material = e.ID_Material"
                + " WHERE e.Cubierta = @paramcubierta and mc.ID_Material in ({0})"
                + " ORDER BY e_ID_Material, e_ID_Caracteristica, e_Orden", strIDMaterialIN);

            // Only the Cubierta flag is a parameter; the material IDs are part of the formatted
            // text.
            sqlComm.Parameters.Add("@paramcubierta", SqlDbType.Int).Value = iCubierta;

            try
            {
                this.OpenSqlConnection();

                SqlDataReader sqlReader = sqlComm.ExecuteReader();
                lst_Gnc = ConvertToMaterialCaracteristica(pLstmateriales, ref sqlReader, ref errores);
                sqlReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.CargarCaracteristicasDeMateriales: " + ex.Message, new Exception());
            }

            return lst_Gnc;
        }

        /// <summary>
        /// Obtener todas las características del materiales
        /// </summary>
        public List<MaterialCaracteristicaDL> CargarCaracteristicasDeMaterial(MaterialDL pMaterial)
        {
            List<MaterialCaracteristicaDL> lst_Gnc = null;
            // A null material returns null at once, without opening the connection or running a
            // query.
            if (pMaterial == null)
                return null;

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.Connection = SqlConn;
            sqlComm.CommandType = CommandType.Text;

            // Same column aliases as the list overloads, restricted to one material and with no
            // Cubierta filter.
            sqlComm.CommandText =
                string.Format(" SELECT distinct c.ID_Caracteristica c_ID_Caracteristica, c.Nombre c_Nombre, c.Orden c_Orden, c.ModificadoPor c_ModificadoPor,"
                + " e.ID_Elemento e_ID_Elemento, e.ID_Material e_ID_Material, e.ID_Caracteristica e_ID_Caracteristica,"
                + " e.ValTXTCaracteristica e_ValTXTCaracteristica, e.ValNumCaracteristica e_ValNumCaracteristica,"
                + " e.OrdenPreferente e_OrdenPreferente, e.Orden e_Orden, e.Cubierta e_Cubierta, e.ModificadoPor e_ModificadoPor, e.Posicion e_Posicion"
                + " FROM Caracteristicas c"
                + " INNER JOIN Elementos e on c.Id_Caracteristica = e.Id_Caracteristica"
                + " INNER JOIN MaterialesCaracteristicas mc on c.ID_Caracteristica =  mc.ID_Caracteristica and mc.ID_Material = e.ID_Material"
                + " WHERE mc.ID_Material = {0}"
                + " ORDER BY e_ID_Material, e_ID_Caracteristica, e_Orden", pMaterial.ID_Material);

            try
            {
                // The single material is wrapped in a list because the converter looks up
                // materials in a list.
                List<MaterialDL> lstMAteriales = new List<MaterialDL>();
                lstMAteriales.Add(pMaterial);
                // Duplicate messages go into this local string, which is dropped when the method
                // returns.
                string errores = "";

                this.OpenSqlConnection();

                SqlDataReader sqlReader = sqlComm.ExecuteReader();
                lst_Gnc = ConvertToMaterialCaracteristica(lstMAteriales, ref sqlReader, ref errores);
                sqlReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.CargarCaracteristicasDeMaterial: " + ex.Message, new Exception());
            }

            return lst_Gnc;
        }

        /// <summary>
        /// Devuelve una lista -> [List<MaterialCaracteristicaDL>] -> a partir de un SqlDataReader que es el resultado de hacer una query
        /// </summary>
        private List<MaterialCaracteristicaDL> ConvertToMaterialCaracteristica(List<MaterialDL> pLstmateriales, ref SqlDataReader sqlReader, ref string errores)
        {
            // Returns null, not an empty list, when the reader has no rows, so every caller has to
            // handle null.
            List<MaterialCaracteristicaDL> lstCaracteristicas = null;

            if (sqlReader.HasRows)
            {
                lstCaracteristicas = new List<MaterialCaracteristicaDL>();

                // Ordinals are looked up once by alias before the loop, so any query given to this
                // method must expose all fourteen c_ and e_ aliases or GetOrdinal throws.
                int ordinal_c_ID_Caracteristica = sqlReader.GetOrdinal("c_ID_Caracteristica");
                int ordinal_c_Nombre = sqlReader.GetOrdinal("c_Nombre");
                int ordinal_c_Orden = sqlReader.GetOrdinal("c_Orden");
                int ordinal_c_ModificadoPor = sqlReader.GetOrdinal("c_ModificadoPor");

                int ordinal_e_ID_Elemento = sqlReader.GetOrdinal("e_ID_Elemento");
                int ordinal_e_ID_Material = sqlReader.GetOrdinal("e_ID_Material");
                int ordinal_e_ID_Caracteristica = sqlReader.GetOrdinal("e_ID_Caracteristica");
                int ordinal_e_ValTXTCaracteristica = sqlReader.GetOrdinal("e_ValTXTCaracteristica");
                int ordinal_e_ValNumCaracteristica = sqlReader.GetOrdinal("e_ValNumCaracteristica");
                int ordinal_e_OrdenPreferente = sqlReader.GetOrdinal("e_OrdenPreferente");
                int ordinal_e_Orden = sqlReader.GetOrdinal("e_Orden");
                int ordinal_e_Cubierta = sqlReader.GetOrdinal("e_Cubierta");
                int ordinal_e_ModificadoPor = sqlReader.GetOrdinal("e_ModificadoPor");
                int ordinal_e_Posicion = sqlReader.GetOrdinal("e_Posicion");

                int e_ID_Caracteristica = 0;
                int e_ID_Material = 0;
                int c_ID_Caracteristica = 0;

                while (sqlReader.Read())
                {
                    // The element's characteristic and material IDs form the key that decides
                    // whether this row starts a new entry.
                    e_ID_Caracteristica = sqlReader.GetInt32(ordinal_e_ID_Caracteristica);
                    e_ID_Material = sqlReader.GetInt32(ordinal_e_ID_Material);

                    // Searches the entries built so far for the same characteristic and material
                    // pair; the first row read for a pair wins.
                    MaterialCaracteristicaDL MaterialCaracteristica = lstCaracteristicas.Where(itemMaterialCaracteristica => itemMaterialCaracteristica.ID_Caracteristica == e_ID_Caracteristica && itemMaterialCaracteristica.ID_Material == e_ID_Material).FirstOrDefault();
                    // When no entry exists, a new one is built from this row; otherwise the row is
                    // skipped and a duplicate line is added to errores. For example, two element
                    // rows for characteristic 5 on material 12 give one entry and one error line.
                    if (MaterialCaracteristica == null)
                    {
                        MaterialCaracteristica = new MaterialCaracteristicaDL();

                        //Datos de MaterialDL
                        MaterialCaracteristica.Material = pLstmateriales.Where(itemmaterial => itemmaterial.ID_Material == e_ID_Material).FirstOrDefault();

                        //Datos de MaterialCaracteristicaDL
                        c_ID_Caracteristica = sqlReader.GetInt32(ordinal_c_ID_Caracteristica);
                        // By the join, c_ID_Caracteristica equals e_ID_Caracteristica, so the
                        // entry's ID matches the lookup key.
                        MaterialCaracteristica.ID_Caracteristica = c_ID_Caracteristica;
                        MaterialCaracteristica.ID_Material = e_ID_Material;

                        //Datos de CaracteristicaDL
                        MaterialCaracteristica.Caracteristica = new CaracteristicaDL();
                        MaterialCaracteristica.Caracteristica.ID_Caracteristica = c_ID_Caracteristica;
                        if (!sqlReader.IsDBNull(ordinal_c_Nombre))
                            MaterialCaracteristica.Caracteristica.Nombre_Caracteristica = sqlReader.GetString(ordinal_c_Nombre);
                        if (!sqlReader.IsDBNull(ordinal_c_Orden))
                            MaterialCaracteristica.Caracteristica.Orden_Caracteristica = sqlReader.GetInt32(ordinal_c_Orden);
                        if (!sqlReader.IsDBNull(ordinal_c_ModificadoPor))
                            MaterialCaracteristica.Caracteristica.ModificadoPor = sqlReader.GetString(ordinal_c_ModificadoPor);

                        //Datos de la ElementoDL para la asociada a la CaracteristicaDL
                        MaterialCaracteristica.Caracteristica.ElementoAsignado = new ElementoDL();
                        // Only the element from the first row for the pair becomes
                        // ElementoAsignado; element rows read later for the same pair are not
                        // kept.
                        MaterialCaracteristica.Caracteristica.ElementoAsignado.ID_Elemento = sqlReader.GetInt32(ordinal_e_ID_Elemento);
                        MaterialCaracteristica.Caracteristica.ElementoAsignado.ID_Material = e_ID_Material;
                        MaterialCaracteristica.Caracteristica.ElementoAsignado.ID_Caracteristica = e_ID_Caracteristica;

                        if (!sqlReader.IsDBNull(ordinal_e_ValTXTCaracteristica))
                            MaterialCaracteristica.Caracteristica.ElementoAsignado.ValTXTCaracteristica = sqlReader.GetString(ordinal_e_ValTXTCaracteristica);

                        // GetDecimal requires the numeric value column to come back as a decimal
                        // type.
                        if (!sqlReader.IsDBNull(ordinal_e_ValNumCaracteristica))
                            MaterialCaracteristica.Caracteristica.ElementoAsignado.ValNumCaracteristica = sqlReader.GetDecimal(ordinal_e_ValNumCaracteristica);

                        if (!sqlReader.IsDBNull(ordinal_e_OrdenPreferente))
                            MaterialCaracteristica.Caracteristica.ElementoAsignado.OrdenPreferente = sqlReader.GetInt32(ordinal_e_OrdenPreferente);

                        if (!sqlReader.IsDBNull(ordinal_e_Orden))
                            MaterialCaracteristica.Caracteristica.ElementoAsignado.Orden = sqlReader.GetInt32(ordinal_e_Orden);

                        // GetBoolean requires Cubierta to come back as a bit column.
                        if (!sqlReader.IsDBNull(ordinal_e_Cubierta))
                            MaterialCaracteristica.Caracteristica.ElementoAsignado.Cubierta = sqlReader.GetBoolean(ordinal_e_Cubierta);

                        if (!sqlReader.IsDBNull(ordinal_e_ModificadoPor))
                            MaterialCaracteristica.Caracteristica.ElementoAsignado.ModificadoPor = sqlReader.GetString(ordinal_e_ModificadoPor);

                        if (!sqlReader.IsDBNull(ordinal_e_Posicion))
                            MaterialCaracteristica.Caracteristica.ElementoAsignado.Posicion = sqlReader.GetString(ordinal_e_Posicion);

                        // Adding the entry makes it visible to the duplicate lookup for the
                        // following rows.
                        lstCaracteristicas.Add(MaterialCaracteristica);
                    }
                    else
                        errores += "    Error - Característica duplicada: " + MaterialCaracteristica.ID_Caracteristica + " - " + MaterialCaracteristica.Nombre + " del material " + MaterialCaracteristica.ID_Material + Environment.NewLine;

                }
            }

            // Null when there were no rows; otherwise one entry per distinct characteristic and
            // material pair, in the query's order.
            return lstCaracteristicas;
        }

        public string ObtenerNombreCaracteristica(int id_caracteristica)
        {
            string caracteristica = string.Empty;

            // Returns only the name column of the row with that ID, converted to text with
            // ToString.
            string sSQL = string.Format("SELECT Nombre FROM Caracteristicas WHERE ID_Caracteristica = {0}", id_caracteristica);
            try
            {
                SqlCommand sqlComm = new SqlCommand();
                sqlComm.CommandType = CommandType.Text;
                sqlComm.CommandText = sSQL;

                caracteristica = ExecuteScalar(sqlComm).ToString();

            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.ObtenerNombreCaracteristica: " + ex.Message, new Exception());
            }
            return caracteristica;
        }

        public DataTable ObtenerCaracteristicasDeMaterial(int idMaterial)
        {
            try
            {
                // The embedded line breaks only format the SQL text; the results are sorted
                // alphabetically by characteristic name.
                string sSQL =
                    "SELECT mc.ID_Caracteristica, c.Nombre" +
                    "\r\n FROM Caracteristicas c" +
                    "\r\n INNER JOIN MaterialesCaracteristicas mc ON c.ID_Caracteristica = mc.ID_Caracteristica" +
                    "\r\n WHERE mc.ID_Material = " + idMaterial +
                    " ORDER BY c.Nombre";

                DataTable dt = GetDataTable(sSQL);
                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.ObtenerCaracteristicasDeMaterial: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Cuenta las condiciones de reglas asociadas a la característica pIDCaracteristica para los tipos de relación que dependen de características
        /// </summary>
        /// <param name="pIDCaracteristica"></param>
        public int CaracteristicaAsociada_A_ReglasCondiciones(int pIDCaracteristica)
        {
            try
            {
                // Builds a comma-separated list of the numeric values of four relation types, used
                // to filter rules whose relation depends on a characteristic.
                string strRelaciones =
                    Convert.ToInt16(Enums.TipoRelacionEnum.e_SiDoblaMenor).ToString() + "," +
                    Convert.ToInt16(Enums.TipoRelacionEnum.e_SiSeleccionEstaOCaracteristica).ToString() + "," +
                    Convert.ToInt16(Enums.TipoRelacionEnum.e_SiSeleccionEstaYCaracteristica).ToString() + "," +
                    Convert.ToInt16(Enums.TipoRelacionEnum.e_SiSeleccionNoEstaOCaracteristica).ToString();

                int iResult = 0;

                // The relation-type list is formatted into the IN clause, while the characteristic
                // ID is bound below as a parameter.
                string sSQL = string.Format(
                @"SELECT COUNT(rc.id) numero  
 FROM Reglas_Condiciones rc 
 INNER JOIN Reglas reg on rc.ID_Regla = reg.ID 
 INNER JOIN Relaciones rel on reg.ID_Relacion = rel.ID 
 WHERE rc.ID_Caracteristica = @idCaracteristica
 AND rel.ID_Tipo_Relacion in ({0})", strRelaciones);

                SqlCommand sqlComm = new SqlCommand();
                sqlComm.CommandType = CommandType.Text;
                sqlComm.CommandText = sSQL;

                // The characteristic ID is bound as a typed Int parameter.
                sqlComm.Parameters.Add("@idCaracteristica", SqlDbType.Int).Value = (pIDCaracteristica.Equals(string.Empty) ? DBNull.Value : (object)pIDCaracteristica);

                // Returns how many rule conditions reference the characteristic through one of
                // those relation types; 0 means none.
                iResult = Convert.ToInt32(ExecuteScalar(sqlComm));
                return iResult;
            }
            catch (Exception ex)
            {
                throw new Exception("CaracteristicasDAL.CaracteristicaAsociada_A_ReglasCondiciones: " + ex.Message, new Exception());
            }
        }



    }
}
