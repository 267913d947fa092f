/*
 * Reads and writes two SQL Server tables on top of the query helpers inherited from BaseDAL:
 * PropiedadesGenerales, whose rows are groups keyed by ID_PropiedadGeneral, and Propiedades, whose
 * rows hold one value per material and element inside a group. Read methods either return a raw
 * DataTable for binding or map rows into Propiedad and NecesidadPropiedades objects. Write methods
 * build a parameterized SqlCommand and pass it to ExecuteNoneQuery, and the INSERT statements
 * write the key column themselves, so callers supply the keys. The two SelectIDMaximo methods
 * report the current highest key of each table, and TienePropiedades counts the Propiedades rows
 * that still point to a group. Each query method catches any failure and rethrows a plain
 * Exception whose message is the method name followed by the original message.
 */
using NorveVia;
using ObsaVio;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace GalleRel
{
    /// <summary>
    /// Holds no fields of its own; every method builds its own SQL text or SqlCommand, so calls do
    /// not depend on one another or on their order.
    /// </summary>
    public class Propiedades_DAL : BaseDAL
    {
        /// <summary>
        /// Constructor de la clase Propiedades_DAL
        /// </summary>
         public Propiedades_DAL()
             : base()
 		{
 		}

        /// <summary>
        /// Returns every group with only its ID and name. The query has no ORDER BY, so the rows
        /// come back in whatever order the server produces.
        /// </summary>
        public DataTable SelectAllPropiedadesGenerales()
        {
            // The try only wraps the query so that any failure carries this method's name in its
            // message.
            try
            {
                //Construccion del string SQL
                string strSQL = @"SELECT ID_PropiedadGeneral, Nombre FROM dbo.PropiedadesGenerales";

                //Ejecucion de la Sentencia
                DataTable dt = GetDataTable(strSQL);
                return dt;
            }
            catch (System.Exception ex)
            {
                // Callers receive the method name plus the original message text. The attached
                // inner exception is a new, empty one, so the original exception type and stack
                // trace are not passed upward. The other catch blocks in this class follow the
                // same pattern.
                throw new Exception("Propiedades_DAL.SelectAllPropiedadesGenerales: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Builds a display table for one group. The three INNER JOINs swap material and element
        /// IDs for readable names, and the aliases, with spaces and accents, become the column
        /// headers a grid shows. A Propiedades row whose material or element has no match is
        /// dropped by the joins. The id is concatenated into the text, so 4 gives WHERE
        /// Propiedades.ID_PropiedadGeneral = 4.
        /// </summary>
        public DataTable SelectPropiedadesDePropiedadesGeneral(int idPropiedadGeneral)
        {
            try
            {
                //Construccion del string SQL
                string strSQL = @"SELECT Propiedades.ID_PropiedadElemento AS 'ID',
                                        Materiales.Nombre AS 'MATERIAL',
                                        Elementos.ValTXTCaracteristica AS 'ELEMENTO',
                                        ValorPropiedad AS 'VALOR PROPIEDAD',
                                        ValorNumericoPropiedad AS 'VALOR NUMÉRICO',
                                        OrdenPropiedad AS 'ORDEN'
                                    FROM dbo.Propiedades
                                    INNER JOIN PropiedadesGenerales ON Propiedades.ID_PropiedadGeneral = PropiedadesGenerales.ID_PropiedadGeneral
                                    INNER JOIN Materiales ON Propiedades.ID_Material = Materiales.ID_Material
                                    INNER JOIN Elementos ON Propiedades.ID_Elemento = Elementos.ID_Elemento
                                    WHERE Propiedades.ID_PropiedadGeneral = " + idPropiedadGeneral;

                //Ejecucion de la Sentencia
                DataTable dt = GetDataTable(strSQL);
                return dt;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Propiedades_DAL.SelectPropiedadesDePropiedadesGeneral: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Adds one group row to PropiedadesGenerales with the caller's ID, name and modifying
        /// user. It returns whatever ExecuteNoneQuery reports for the command.
        /// </summary>
        public Int32 insert(NorveVia.Propiedad_DL objPropiedadDL)
        {
            string strSQLCommand = "";
            strSQLCommand = strSQLCommand + "Insert Into dbo.PropiedadesGenerales (ID_PropiedadGeneral, Nombre, ModificadoPor) Values (@ID, @Nombre, @modificadoPor) ";

            // No connection is set on the command here; it is handed as-is to the inherited
            // ExecuteNoneQuery.
            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = strSQLCommand;

            // An empty Nombre or ModificadoPor string is sent as database NULL rather than as
            // empty text. A null string makes Equals throw instead, and the catch below wraps that
            // exception.
            try
            {
                // ID
                myCommand.Parameters.Add("@ID", System.Data.SqlDbType.Int).Value = objPropiedadDL.IdPropiedadGeneral.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.IdPropiedadGeneral;

                // Nombre
                myCommand.Parameters.Add("@Nombre", System.Data.SqlDbType.VarChar).Value = (objPropiedadDL.Nombre.Equals(string.Empty)) ? System.DBNull.Value : (object)objPropiedadDL.Nombre;

                // ModificadoPor
                myCommand.Parameters.Add("@modificadoPor", System.Data.SqlDbType.VarChar).Value = (objPropiedadDL.ModificadoPor.Equals(string.Empty)) ? System.DBNull.Value : (object)objPropiedadDL.ModificadoPor;


                //Ejecucion de la Sentencia
                int response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Propiedades_DAL.insert: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Removes one group from PropiedadesGenerales by ID. Propiedades rows that reference it
        /// are not touched by this statement; TienePropiedades shows whether any exist.
        /// </summary>
        public Int32 delete(NorveVia.Propiedad_DL objPropiedadDL)
        {
            string strSQLCommand = "";
            strSQLCommand = strSQLCommand + "Delete From dbo.PropiedadesGenerales where ID_PropiedadGeneral = @ID";

            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = strSQLCommand;

            try
            {
                // ID
                myCommand.Parameters.Add("@ID", System.Data.SqlDbType.Int).Value = objPropiedadDL.IdPropiedadGeneral.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.IdPropiedadGeneral;

                //Ejecucion de la Sentencia
                Int32 response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Propiedades_DAL.delete: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Rewrites the name and modifying user of the group matched by ID. The ID appears only in
        /// the WHERE clause and is never changed, and an ID with no row matches nothing.
        /// </summary>
        public Int32 update(NorveVia.Propiedad_DL objPropiedadDL)
        {
            string strSQLCommand = "";
            strSQLCommand = strSQLCommand + "Update dbo.PropiedadesGenerales SET Nombre = @Nombre, ModificadoPor = @modificadoPor WHERE ID_PropiedadGeneral = @ID";

            SqlCommand myCommand = new SqlCommand();
            myCommand.CommandType = CommandType.Text;
            myCommand.CommandText = strSQLCommand;      
            
            try
            {
                // ID
                myCommand.Parameters.Add("@ID", System.Data.SqlDbType.Int).Value = objPropiedadDL.IdPropiedadGeneral.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.IdPropiedadGeneral;

                // Nombre
                myCommand.Parameters.Add("@Nombre", System.Data.SqlDbType.VarChar).Value = (objPropiedadDL.Nombre.Equals(string.Empty)) ? System.DBNull.Value : (object)objPropiedadDL.Nombre;

                // ModificadoPor
                myCommand.Parameters.Add("@modificadoPor", System.Data.SqlDbType.VarChar).Value = (objPropiedadDL.ModificadoPor.Equals(string.Empty)) ? System.DBNull.Value : (object)objPropiedadDL.ModificadoPor;


                //Ejecucion de la Sentencia
                Int32 response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Propiedades_DAL.update: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Counts the Propiedades rows that belong to one group. COUNT yields 0 rather than NULL
        /// when nothing matches, so the conversion always receives a number. A result above zero
        /// means the group is still referenced.
        /// </summary>
        public Int32 TienePropiedades(Int32 idPropiedadGeneral)
        {
            try
            {
                Int32 numeroRegistros = 0;

                string strSQLCommand = "SELECT COUNT(ID_PropiedadElemento) FROM Propiedades WHERE ID_PropiedadGeneral = @idPropiedadGeneral";

                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQLCommand;
                myCommand.Parameters.Add("@idPropiedadGeneral", System.Data.SqlDbType.Int).Value = idPropiedadGeneral.Equals(string.Empty) ? System.DBNull.Value : (object)idPropiedadGeneral;

                // ExecuteScalar returns the single COUNT value from the first row and column.
                numeroRegistros = Convert.ToInt32(ExecuteScalar(myCommand));

                return numeroRegistros;
            }
            catch (System.Exception ex)
            {
                throw new Exception("Propiedades_DAL.TienePropiedades: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Método de obtener propiedad por idMaterial e idPropiedadGeneral
        /// </summary>
        /// <param name="plstIdsMateriales">Lista de ids de materiales</param>
        /// <param name="pPropiedadGeneral">Propiedad general</param>
        /// <returns>Propiedad</returns>
        public List<Propiedad> ObtenerPropiedad(List<int> plstIdsMateriales, Enums.PropiedadGeneralEnum pPropiedadGeneral)
        {
            // Stays null unless rows come back, so callers get null, not an empty list, when
            // nothing matches.
            List<Propiedad> objPropiedades = null;
            string strIDMateriales_IN = string.Empty;
            // Joins the material ids into a comma list for the IN clause; for example, [3, 5, 9]
            // becomes 3,5,9. A comma is added only once the string already holds an id. An empty
            // list leaves IN () empty, which the server rejects, so callers pass at least one id.
            // A null list throws here, before the try, so that case is not wrapped.
            plstIdsMateriales.ForEach(itemIdMaterial =>
            {
                if (!strIDMateriales_IN.Equals(string.Empty))
                    strIDMateriales_IN += ",";

                strIDMateriales_IN += itemIdMaterial;
            });

            // The enum's numeric value, converted through Int16, becomes the group id in the WHERE
            // clause. The p_ aliases are the column names read back in the loop below.
            string strSQLCommand = string.Format(@"SELECT p.ID_PropiedadElemento p_ID_PropiedadElemento, p.ID_PropiedadGeneral p_ID_PropiedadGeneral, 
                                    p.ID_Material p_ID_Material, p.ID_Elemento p_ID_Elemento, p.ValorPropiedad p_ValorPropiedad, p.ValorNumericoPropiedad p_ValorNumericoPropiedad, 
                                    p.OrdenPropiedad p_OrdenPropiedad
                                  FROM propiedades p
                                  WHERE p.ID_Material in ({0})
                                    AND p.ID_PropiedadGeneral = {1}", strIDMateriales_IN, Convert.ToInt16(pPropiedadGeneral));

            try
            {
                DataTable dtPropiedades = base.GetDataTable(strSQLCommand);

                // A null table and a table with zero rows both return the still-null result.
                if (dtPropiedades == null || dtPropiedades.Rows.Count.Equals(0))
                    return objPropiedades;

                objPropiedades = new List<Propiedad>();

                foreach (DataRow itemPropiedad in dtPropiedades.Rows)
                {
                    Propiedad objPropiedad = new Propiedad();
                    // ID_PropiedadElemento is converted with no null check; every column after it
                    // is guarded.
                    objPropiedad.ID_PropiedadElemento = Convert.ToInt32(itemPropiedad["p_ID_PropiedadElemento"].ToString());

                    // DBNull.ToString() gives an empty string, so each IsNullOrEmpty test skips
                    // NULL columns and leaves that property at its default value.
                    if (itemPropiedad["p_ID_PropiedadGeneral"] != null && !string.IsNullOrEmpty(itemPropiedad["p_ID_PropiedadGeneral"].ToString()))
                        objPropiedad.ID_PropiedadGeneral = Convert.ToInt32(itemPropiedad["p_ID_PropiedadGeneral"]);

                    if (itemPropiedad["p_ID_Material"] != null && !string.IsNullOrEmpty(itemPropiedad["p_ID_Material"].ToString()))
                        objPropiedad.ID_Material = Convert.ToInt32(itemPropiedad["p_ID_Material"]);

                    if (itemPropiedad["p_ID_Elemento"] != null && !string.IsNullOrEmpty(itemPropiedad["p_ID_Elemento"].ToString()))
                        objPropiedad.ID_Elemento = Convert.ToInt32(itemPropiedad["p_ID_Elemento"]);

                    // An empty ValorPropiedad is treated like NULL and left unset; any other text
                    // is copied as stored.
                    if (itemPropiedad["p_ValorPropiedad"] != null && !string.IsNullOrEmpty(itemPropiedad["p_ValorPropiedad"].ToString()))
                        objPropiedad.ValorPropiedad = itemPropiedad["p_ValorPropiedad"].ToString();

                    // The numeric value goes through Convert.ToDecimal, so the decimal keeps the
                    // column's scale.
                    if (itemPropiedad["p_ValorNumericoPropiedad"] != null && !string.IsNullOrEmpty(itemPropiedad["p_ValorNumericoPropiedad"].ToString()))
                        objPropiedad.ValorNumericoPropiedad = Convert.ToDecimal(itemPropiedad["p_ValorNumericoPropiedad"]);

                    if (itemPropiedad["p_OrdenPropiedad"] != null && !string.IsNullOrEmpty(itemPropiedad["p_OrdenPropiedad"].ToString()))
                        objPropiedad.OrdenPropiedad = Convert.ToInt32(itemPropiedad["p_OrdenPropiedad"]);

                    objPropiedades.Add(objPropiedad);

                }


                return objPropiedades;
            }
            catch (Exception ex)
            {
                throw new Exception("Propiedades_DAL.ObtenerPropiedad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método que obtiene la lista necesidades - propiedades
        /// </summary>
        /// <returns>Lista de Necesidades - Propiedades</returns>
        public List<NecesidadPropiedades> ObtenerNecesidadPropiedades()
        {
            try
            {
                // Starts as an empty list, so unlike ObtenerPropiedad this method returns an empty
                // list, not null, when the join finds nothing.
                List<NecesidadPropiedades> lstNecesidadPropiedades = new List<NecesidadPropiedades>();
                //Construccion del string de sql
                string strSQLCommand = @"select t.id_necesidad, p.* 
from TempElementosMateriales t inner join Propiedades p on p.ID_Material = t.id_material and p.ID_Elemento = t.id_elemento 
order by t.id_necesidad, p.ID_PropiedadGeneral, t.OrdenMaterial";

                // The query matches each TempElementosMateriales row to the Propiedades rows with
                // the same material and element. Results are ordered by need, then group, then
                // material order, and the list keeps that order.
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQLCommand;

                //EXECUTE READER
                using ( SqlDataReader drNecesidadPropiedades = ExecuteReader(myCommand) )
                {
                    while (drNecesidadPropiedades.Read())
                    {
                        NecesidadPropiedades objNecesidadPropiedades = new NecesidadPropiedades();
                        // Ordinal 0 is id_necesidad and ordinals 1 to 8 come from p.*. This
                        // mapping therefore expects the Propiedades columns in the order
                        // ID_PropiedadElemento, ID_PropiedadGeneral, ID_Material, ID_Elemento,
                        // ValorPropiedad, ValorNumericoPropiedad, OrdenPropiedad, ModificadoPor.
                        // Adding or reordering columns in that table shifts every position.
                        objNecesidadPropiedades.ID_Necesidad = drNecesidadPropiedades.GetInt32(0);
                        objNecesidadPropiedades.ID_PropiedadElemento = drNecesidadPropiedades.GetInt32(1);
                        objNecesidadPropiedades.ID_PropiedadGeneral = drNecesidadPropiedades.GetInt32(2);
                        objNecesidadPropiedades.ID_Material = drNecesidadPropiedades.GetInt32(3);
                        objNecesidadPropiedades.ID_Elemento = drNecesidadPropiedades.GetInt32(4);
                        // Only ordinals 5 and 8 are tested for NULL. The typed getters used for
                        // the other ordinals throw on a NULL value, and the catch below rewraps
                        // that exception.
                        if( !drNecesidadPropiedades.IsDBNull(5) )
                            objNecesidadPropiedades.ValorPropiedad = drNecesidadPropiedades.GetString(5);
                        objNecesidadPropiedades.ValorNumericoPropiedad = drNecesidadPropiedades.GetDecimal(6);
                        objNecesidadPropiedades.OrdenPropiedad = drNecesidadPropiedades.GetInt32(7);
                        if( !drNecesidadPropiedades.IsDBNull(8) )
                            objNecesidadPropiedades.ModificadoPor = drNecesidadPropiedades.GetString(8);

                        lstNecesidadPropiedades.Add(objNecesidadPropiedades);
                    }
                    // Closes the reader explicitly; the using block would also dispose it on exit
                    // or when an exception escapes.
                    drNecesidadPropiedades.Close(); //cerrar el DataReader
                }

                return lstNecesidadPropiedades;
            }
            catch (Exception ex)
            {
                // The message prefix reads ObtenerListaNecesidadPropiedades rather than this
                // method's own name, so logs must be searched with that text.
                throw new Exception("Propiedades_DAL.ObtenerListaNecesidadPropiedades: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método de Select Obtener ID_PropiedadElemento Máximo
        /// </summary>
        /// <returns>ID Máximo</returns>
        public int SelectIDMaximo()
        {
            try
            {
                // The int.MinValue start value is always replaced by the query result before it is
                // returned.
                int id_max = int.MinValue;

                //Construccion del string de sql
                string strSQLCommand = "";
                // Returns the current highest ID_PropiedadElemento, not the next free one. An
                // empty table gives 1, and a table whose largest id is 42 gives 42. SQL Server
                // converts the '1' literal to int because int has higher type precedence than
                // varchar.
                strSQLCommand = strSQLCommand + "SELECT CASE WHEN MAX(ID_PropiedadElemento) IS NULL THEN '1' ELSE MAX(ID_PropiedadElemento) END FROM Propiedades";

                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQLCommand;

                //EXECUTE SCALAR
                id_max = Convert.ToInt32(ExecuteScalar(myCommand));  //obtiene el ID máximo
                return id_max;
            }
            catch (Exception ex)
            {
                throw new Exception("Propiedades_DAL.SelectIDMaximo: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método de Delete
        /// </summary>
        /// <param name="objPropiedadDL">Objeto Propiedad_DL</param>
        /// <returns>Entero</returns>
        public int DeletePropiedad(NorveVia.Propiedad objPropiedadDL)
        {
            // Deletes exactly the Propiedades row with the given ID_PropiedadElemento; its group
            // in PropiedadesGenerales is left as it is.
            try
            {
                string sqlStr = "";
                sqlStr += "DELETE FROM Propiedades WHERE ID_PropiedadElemento = @ID";

                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = sqlStr;
                // ID
                myCommand.Parameters.Add("@ID", System.Data.SqlDbType.Int).Value = objPropiedadDL.ID_PropiedadElemento.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.ID_PropiedadElemento;

                // Ejecución del Comando
                int response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (Exception ex)
            {
                throw new Exception("Propiedades_DAL.DeletePropiedad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método de Insert
        /// </summary>
        /// <param name="objPropiedadDL">Objeto Propiedad_DL</param>
        /// <returns>Entero</returns>
        public int InsertPropiedad(NorveVia.Propiedad objPropiedadDL)
        {
            // Writes all eight columns, including the ID_PropiedadElemento key. That key is passed
            // unchanged from the caller, because nothing here generates one.
            try
            {
                string sqlStr = "";
                sqlStr += @"INSERT INTO Propiedades (ID_PropiedadElemento, ID_PropiedadGeneral, ID_Material, ID_Elemento, ValorPropiedad, ValorNumericoPropiedad, OrdenPropiedad, ModificadoPor) 
                              VALUES (@ID_PropiedadElemento, @ID_PropiedadGeneral, @ID_Material, @ID_Elemento, @ValorPropiedad, @ValorNumericoPropiedad,
                                      @OrdenPropiedad, @ModificadoPor) ";

                // Empty ValorPropiedad and ModificadoPor strings are stored as NULL. A null value
                // in either makes Equals throw before the command runs, and the catch wraps that
                // exception.
                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = sqlStr;
                // ID_PropiedadElemento
                myCommand.Parameters.Add("@ID_PropiedadElemento", System.Data.SqlDbType.Int).Value = objPropiedadDL.ID_PropiedadElemento;
                // ID_PropiedadGeneral
                myCommand.Parameters.Add("@ID_PropiedadGeneral", System.Data.SqlDbType.Int).Value = objPropiedadDL.ID_PropiedadGeneral.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.ID_PropiedadGeneral;
                // ID_Material
                myCommand.Parameters.Add("@ID_Material", System.Data.SqlDbType.Int).Value = objPropiedadDL.ID_Material.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.ID_Material;
                // ID_Elemento
                myCommand.Parameters.Add("@ID_Elemento", System.Data.SqlDbType.Int).Value = objPropiedadDL.ID_Material.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.ID_Elemento;
                // ValorPropiedad
                myCommand.Parameters.Add("@ValorPropiedad", System.Data.SqlDbType.VarChar).Value = (objPropiedadDL.ValorPropiedad.Equals(string.Empty)) ? System.DBNull.Value : (object)objPropiedadDL.ValorPropiedad;
                // ValorNumericoPropiedad
                myCommand.Parameters.Add("@ValorNumericoPropiedad", System.Data.SqlDbType.Decimal).Value = objPropiedadDL.ValorNumericoPropiedad.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.ValorNumericoPropiedad;
                // OrdenPropiedad
                myCommand.Parameters.Add("@OrdenPropiedad", System.Data.SqlDbType.Int).Value = objPropiedadDL.OrdenPropiedad.Equals(null) ? System.DBNull.Value : (object)objPropiedadDL.OrdenPropiedad;
                // ModificadoPor
                myCommand.Parameters.Add("@ModificadoPor", System.Data.SqlDbType.VarChar).Value = (objPropiedadDL.ModificadoPor.Equals(string.Empty)) ? System.DBNull.Value : (object)objPropiedadDL.ModificadoPor;

                // Ejecución del Comando
                int response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (Exception ex)
            {
                throw new Exception("Propiedades_DAL.InsertPropiedad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método de Update
        /// </summary>
        /// <param name="objPropiedadDL">Objeto PropiedadDL</param>
        /// <returns>Entero</returns>
        public int UpdatePropiedad(NorveVia.Propiedad objPropiedadDL)
        {
            // Changes only the text value, numeric value and modifying user of one row. Group,
            // material, element and order stay as they were.
            try
            {
                string sqlStr = "";
                sqlStr += "UPDATE Propiedades SET ValorPropiedad = @ValorPropiedad, ValorNumericoPropiedad = @ValorNumericoPropiedad, ModificadoPor = @ModificadoPor " + 
                            " WHERE ID_PropiedadElemento = @ID_PropiedadElemento";

                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = sqlStr;
                // ID_PropiedadElemento
                myCommand.Parameters.Add("@ID_PropiedadElemento", System.Data.SqlDbType.Int).Value = objPropiedadDL.ID_PropiedadElemento;
                // ValorPropiedad
                myCommand.Parameters.Add("@ValorPropiedad", System.Data.SqlDbType.VarChar).Value = (objPropiedadDL.ValorPropiedad.Equals(string.Empty)) ? System.DBNull.Value : (object)objPropiedadDL.ValorPropiedad;
                // ValorNumericoPropiedad
                myCommand.Parameters.Add("@ValorNumericoPropiedad", System.Data.SqlDbType.Decimal).Value = objPropiedadDL.ValorNumericoPropiedad.Equals(string.Empty) ? System.DBNull.Value : (object)objPropiedadDL.ValorNumericoPropiedad;
                // ModificadoPor
                myCommand.Parameters.Add("@ModificadoPor", System.Data.SqlDbType.VarChar).Value = (objPropiedadDL.ModificadoPor.Equals(string.Empty)) ? System.DBNull.Value : (object)objPropiedadDL.ModificadoPor;

                // Ejecución del Comando
                int response = ExecuteNoneQuery(myCommand);
                return response;
            }
            catch (Exception ex)
            {
                throw new Exception("Propiedades_DAL.UpdatePropiedad: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Método de Select Obtener ID_PropiedadGeneral Máximo
        /// </summary>
        /// <returns>ID Máximo</returns>
        public int SelectIDMaximoPropiedadesGenerales()
        {
            // The int.MinValue start value is overwritten by the query result before it is
            // returned.
            try
            {
                int id_max = int.MinValue;

                //Construccion del string de sql
                string strSQLCommand = "";
                // Same shape as SelectIDMaximo but over PropiedadesGenerales. An empty table gives
                // 1; otherwise it returns the largest ID_PropiedadGeneral as stored, for example 7
                // when ids 1 to 7 exist.
                strSQLCommand = strSQLCommand + "SELECT CASE WHEN MAX(ID_PropiedadGeneral) IS NULL THEN '1' ELSE MAX(ID_PropiedadGeneral) END FROM PropiedadesGenerales";

                SqlCommand myCommand = new SqlCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = strSQLCommand;

                //EXECUTE SCALAR
                id_max = Convert.ToInt32(ExecuteScalar(myCommand));  //obtiene el ID máximo
                return id_max;
            }
            catch (Exception ex)
            {
                throw new Exception("Propiedades_DAL.SelectIDMaximoPropiedadesGenerales: " + ex.Message, new Exception());
            }
        }

    }//end Class
}//end namespace
