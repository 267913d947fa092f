using System.Collections.Generic;
using GalleRel;
using NorveVia;

namespace LanvoTor
{
    /// <summary>
    /// Business layer for documents of texts; it has no login setter, unlike the other classes.
    /// </summary>
    public class DocumentoTextoBL
    {
        private DocumentoTextoDAL objTextosDAL;

        //Constructor
        public DocumentoTextoBL()
        {
            objTextosDAL = new DocumentoTextoDAL();
        }
        /// <summary>
        /// Obtenemos los textos pedidos mediante un where
        /// </summary>
        /// <param name="pWhereClause">parametro con el que construye la sentencia where e.j AND NOMBRE IS NOT NULL</param>
        /// <returns></returns>
        public List<DocumentoTextoDL> ObtenerDocumentosTexto(string pWhereClause)
        {
            return objTextosDAL.ObtenerDocumentosTexto(pWhereClause);
        }
    }
}
