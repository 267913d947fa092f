/*
 * Reads and writes the DocumentoTexto table, which pairs a document ID with a text ID and the
 * document content, and reads the Textos catalogue of text IDs and names. Each method builds its
 * own SQL and hands it to a helper inherited from BaseDAL: GetDataTable, ExecuteReader,
 * ExecuteScalar or ExecuteNoneQuery. It then returns a DataTable, a BindingList of row objects, a
 * scalar or the helper's integer result. No state is kept between calls. New rows need an
 * ID_Documento chosen by the caller, which SelectIDMaximo gives as the current maximum plus one,
 * and database failures are rethrown with the class and method name in front of the message.
 */
using NorveVia;
using System;
using System.Text;
using System.ComponentModel;
using System.Data;

namespace GalleRel
{
    public class DocumentoTexto_DAL : BaseDAL
    {

        #region ---------------------TEXTOS--------------------------------


        public DocumentoTexto_DAL() {
        }


        /// <summary>
        /// Returns all DocumentoTexto rows with columns in the order ID_Documento, ID_Texto,
        /// Documento. SelectAllLista selects ID_Texto first instead, so code that reads columns by
        /// position must know which method produced the data.
        /// </summary>
        public System.Data.DataTable SelectAll()
        {
            try
            {
                string sqlText = "SELECT ID_Documento, ID_Texto, Documento FROM dbo.DocumentoTexto ";

                System.Data.DataTable dt = GetDataTable(sqlText);

                return dt;
            }
            catch (Exception ex)
            {
                // Only the original message survives, with the class and method name in front of
                // it. The inner exception is a new empty Exception, so the original type and stack
                // trace are not carried along.
                throw new Exception("DocumentoTexto_DAL.SelectAll: " + ex.Message, new Exception());
            }
        }

        /// <summary>
        /// Builds one DocumentoTexto_DL per row for data binding; an empty table gives an empty
        /// list, not null.
        /// </summary>
        public BindingList<DocumentoTexto_DL> SelectAllLista()
        {
            BindingList<DocumentoTexto_DL> listaRegistrosDocumentos = new BindingList<DocumentoTexto_DL>();

            try
            {

                // The positional reads below depend on this column order: ordinal 0 is ID_Texto, 1
                // is ID_Documento and 2 is Documento.
                string sqlText = "SELECT ID_Texto, ID_Documento, Documento FROM dbo.DocumentoTexto ";

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sqlText;

                using (System.Data.SqlClient.SqlDataReader dr = ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        DocumentoTexto_DL registroDocumentoDL = new DocumentoTexto_DL();

                        registroDocumentoDL.ID_Texto = dr.GetInt32(0);

                        registroDocumentoDL.ID_Documento = dr.GetInt32(1);

                        // A NULL Documento leaves the property at its DocumentoTexto_DL default
                        // instead of making GetString throw.
                        if (dr["Documento"] != DBNull.Value && dr["Documento"] != null)
                        {
                            registroDocumentoDL.Documento = dr.GetString(2);
                        }
                        // Every record loaded here gets Estado 1.
                        registroDocumentoDL.Estado = 1;

                        listaRegistrosDocumentos.Add(registroDocumentoDL);
                    }
                    dr.Close();
                }
                return listaRegistrosDocumentos;

            }
            catch (Exception ex)
            {
                throw new Exception("DocumentoTexto_DAL.SelectAllLista: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Returns the text catalogue as a DataTable with ID_Texto and NombreTexto.
        /// </summary>
        public System.Data.DataTable SelectAllTextos()
        {
            try
            {
                string sqlText = "SELECT ID_Texto, NombreTexto FROM dbo.Textos ";

                System.Data.DataTable dt = GetDataTable(sqlText);

                return dt;
            }
            catch (Exception ex)
            {
                throw new Exception("DocumentoTexto_DAL.SelectAllTextos: " + ex.Message, new Exception());
            }
        }


        /// <summary>
        /// Runs the same query as SelectAllTextos but maps the rows into TextoDL objects; a NULL
        /// NombreTexto is skipped, so that property keeps its default.
        /// </summary>
        public BindingList<TextoDL> SelectAllTextosLista()
        {
            BindingList<TextoDL> listaRegistrosDocumentos = new BindingList<TextoDL>();

            try
            {

                string sqlText = "SELECT ID_Texto, NombreTexto FROM dbo.Textos ";

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sqlText;

                using (System.Data.SqlClient.SqlDataReader dr = ExecuteReader(cmd))
                {
                    while (dr.Read())
                    {
                        TextoDL textoDL = new TextoDL();

                        textoDL.ID_Texto = dr.GetInt32(0);

                        if (!(dr["NombreTexto"] == DBNull.Value))
                        {
                            textoDL.NombreTexto = dr.GetString(1);
                        }
                        listaRegistrosDocumentos.Add(textoDL);
                    }
                    dr.Close();
                }
                return listaRegistrosDocumentos;

            }
            catch (Exception ex)
            {
                throw new Exception("DocumentoTexto_DAL.SelectAllTextosLista: " + ex.Message, new Exception());
            }
        }



        public int SelectIDMaximo()
        {

            int idAnalisis = int.MinValue;

            string sqlText = "";

            // On an empty table MAX is NULL and the query returns 1; otherwise it returns the
            // maximum plus one, so a highest ID_Documento of 41 gives 42.
            sqlText += "SELECT CASE WHEN MAX(ID_Documento) IS NULL THEN '1' ELSE MAX(ID_Documento) + 1 END FROM DocumentoTexto ";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlText;

            try
            {
                idAnalisis = Convert.ToInt32(ExecuteScalar(cmd));

                return idAnalisis;

            }
            catch (Exception ex)
            {
                throw new Exception("DocumentoTexto_DAL.SelectIDMaximo: " + ex.Message, new Exception());
            }

        }



        /// <summary>
        /// insert
        /// </summary>
        /// <param name="objDocumentoTextoDL"></param>
        public int insert(DocumentoTexto_DL objDocumentoTextoDL)
        {


            string sqlText = "";

            // ID_Documento is written explicitly rather than generated by the database, so the
            // caller supplies it, for example from SelectIDMaximo.
            sqlText += @"Insert Into DocumentoTexto ( ID_Documento, ID_Texto, Documento) 
                                Values (@idDocumento,@idTexto,@documento) ";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlText;


            try
            {

                cmd.Parameters.Add("@idDocumento", System.Data.SqlDbType.Int).Value = objDocumentoTextoDL.ID_Documento.Equals(string.Empty) ? (object)System.DBNull.Value : objDocumentoTextoDL.ID_Documento;

                cmd.Parameters.Add("@idTexto", System.Data.SqlDbType.Int).Value = objDocumentoTextoDL.ID_Texto.Equals(string.Empty) ? (object)System.DBNull.Value : objDocumentoTextoDL.ID_Texto;

                // An empty Documento is stored as NULL rather than as an empty string.
                cmd.Parameters.Add("@documento", System.Data.SqlDbType.VarChar).Value = objDocumentoTextoDL.Documento.Equals(string.Empty) ? (object)System.DBNull.Value : objDocumentoTextoDL.Documento;


                // Returns the integer that ExecuteNoneQuery reports for the insert.
                int i = ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("DocumentoTexto_DAL.insert: " + ex.Message, new Exception());
            }
        }



        /// <summary>
        /// update
        /// </summary>
        /// <param name="objDocumentoTextoDL"></param>
        public int update(DocumentoTexto_DL objDocumentoTextoDL)
        {
            string sqlText = "";

            // Only Documento changes, and rows are matched by ID_Documento alone. Every row
            // sharing that ID_Documento, whatever its ID_Texto, gets the same content.
            sqlText += @"Update DocumentoTexto SET 
                                Documento = @documento where ID_Documento = @idDocumento ";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlText;

            try
            {
                cmd.Parameters.Add("@idDocumento", System.Data.SqlDbType.Int).Value = objDocumentoTextoDL.ID_Documento.Equals(string.Empty) ? (object)System.DBNull.Value : objDocumentoTextoDL.ID_Documento;

                // Empty content is written as NULL, as in insert.
                cmd.Parameters.Add("@documento", System.Data.SqlDbType.VarChar).Value = objDocumentoTextoDL.Documento.Equals(string.Empty) ? (object)System.DBNull.Value : objDocumentoTextoDL.Documento;

                int i = ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("DocumentoTexto_DAL.update: " + ex.Message, new Exception());
            }
        }




        /// <summary>
        /// delete
        /// </summary>
        /// <param name="objDocumentoTextoDL"></param>
        public int delete(DocumentoTexto_DL objDocumentoTextoDL)
        {
            string sqlText = "";

            // Deletes by ID_Documento alone, which removes every row with that document ID
            // whatever its ID_Texto. Only ID_Documento of the passed object is used.
            sqlText += @"Delete From dbo.DocumentoTexto where ID_Documento = @id";

            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sqlText;

            try
            {
                cmd.Parameters.Add("@id", System.Data.SqlDbType.Int).Value = objDocumentoTextoDL.ID_Documento.Equals(string.Empty) ? (object)System.DBNull.Value : objDocumentoTextoDL.ID_Documento;

                int i = ExecuteNoneQuery(cmd);
                return i;
            }
            catch (Exception ex)
            {
                throw new Exception("DocumentoTexto_DAL.delete: " + ex.Message, new Exception());
            }
        }


        #endregion------------------------------------------------------------

    }
}
