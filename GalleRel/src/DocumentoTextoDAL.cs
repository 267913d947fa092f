/*
 * Reads rows of the DocumentoTexto table through the GetDataTable helper inherited from BaseDAL
 * and turns each row into a DocumentoTextoDL object. The caller passes an optional SQL condition,
 * and empty text reads the whole table.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using NorveVia;

namespace GalleRel
{
    public class DocumentoTextoDAL : BaseDAL
    {
        public List<DocumentoTextoDL> ObtenerDocumentosTexto(string pWhereClause)
        {
            List<DocumentoTextoDL> documentos = new List<DocumentoTextoDL>();
            string sqlCommand;

            // pWhereClause is placed as raw SQL after WHERE. A null argument throws here, before
            // the try block, so that error is not wrapped.
            if (pWhereClause.Length > 0)
                sqlCommand = String.Format(@"SELECT * FROM DocumentoTexto t WHERE {0}", pWhereClause);
            else
                sqlCommand = String.Format(@"SELECT * FROM DocumentoTexto t");

            try
            {
                DataTable dtDocumentos = GetDataTable(sqlCommand);
                // A null table, or one with no rows, yields the empty list, never null.
                if (dtDocumentos == null || dtDocumentos.Rows.Count.Equals(0))
                    return documentos;

                foreach (DataRow doc in dtDocumentos.Rows)
                {
                    DocumentoTextoDL docDL = new DocumentoTextoDL();
                    // ID_Texto is converted without a check, so that column must hold a number in
                    // every row.
                    docDL.ID_Texto = Convert.ToInt32(doc["ID_Texto"].ToString());
                    // Columns that are null or print as empty text are skipped, so the matching
                    // property keeps its default value.
                    if (doc["ID_Documento"] != null && doc["ID_Documento"].ToString() != string.Empty)
                        docDL.ID_Documento = Convert.ToInt32(doc["ID_Documento"].ToString());
                    if (doc["ID_Texto"] != null && doc["ID_Texto"].ToString() != string.Empty)
                        docDL.ID_Texto = Convert.ToInt32(doc["ID_Texto"].ToString());
                    if (doc["Documento"] != null && doc["Documento"].ToString() != string.Empty)
                        docDL.Documento = doc["Documento"].ToString();


                    documentos.Add(docDL);
                }
            }
            catch (Exception Ex)
            {
                // The method name is prefixed to the message, and the original exception is not
                // kept as the inner one.
                throw new Exception("Textos_DAL.ObtenerDocumentosTexto: " + Ex.Message, new Exception());
            }
            return documentos;
        }
    }
}
