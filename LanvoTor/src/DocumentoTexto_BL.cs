/*
 * Forwards queries for document texts, plus insert, update and delete of DocumentoTexto_DL
 * records, to one DocumentoTexto_DAL created in the constructor. Results come back unchanged,
 * either as BindingList collections or as DataTables. setUsuarioLogin stores the login on that
 * same DAL instance.
 */
using System.Data;
using GalleRel;
using NorveVia;
using System.ComponentModel;

namespace LanvoTor
{
    public class DocumentoTexto_BL
    {

        /// <summary>
        /// Set in the constructor and never replaced, so every method uses the same DAL object.
        /// </summary>
        private DocumentoTexto_DAL objDocumentoTexto = null;

        public DocumentoTexto_BL()
        {
            objDocumentoTexto = new DocumentoTexto_DAL();
        }

        public BindingList<DocumentoTexto_DL> SelectAllLista()
        {
            return objDocumentoTexto.SelectAllLista();
        }

        public BindingList<TextoDL> SelectAllTextosLista()
        {
            return objDocumentoTexto.SelectAllTextosLista();
        }

        public void setUsuarioLogin(string usuarioLogin)
        {
            objDocumentoTexto.usuarioLogin = usuarioLogin;
        }

        public DataTable SelectAll()
        {
            return objDocumentoTexto.SelectAll();
        }

        public DataTable SelectAllTextos()
        {
            return objDocumentoTexto.SelectAllTextos();
        }

        /// <summary>
        /// Named SelectIDMax here but calls SelectIDMaximo on the DAL.
        /// </summary>
        public int SelectIDMax()
        {
            return objDocumentoTexto.SelectIDMaximo();
        }

        /// <summary>
        /// Takes the whole DocumentoTexto_DL, like insert and update, and returns the DAL's int
        /// unchanged.
        /// </summary>
        public int delete(DocumentoTexto_DL obj)
        {
            return objDocumentoTexto.delete(obj);
        }

        public int insert(DocumentoTexto_DL obj)
        {
            return objDocumentoTexto.insert(obj);
        }

        public int update(DocumentoTexto_DL obj)
        {
            return objDocumentoTexto.update(obj);
        }
    }
}
