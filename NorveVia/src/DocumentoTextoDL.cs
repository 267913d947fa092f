/*
 * Holds one document record as two integer ids and a document string. Each property reads or
 * writes its backing field directly with no checks, so values are zero and null until set.
 */
namespace NorveVia
{
    public class DocumentoTextoDL
    {
        #region Atributos
        int _ID_Documento;
        int _ID_Texto;
        string _Documento;
        #endregion

        #region Setters & Getters
        public int ID_Documento
        {
            get { return _ID_Documento; }
            set { _ID_Documento = value; }
        }

        public int ID_Texto
        {
            get { return _ID_Texto; }
            set { _ID_Texto = value; }
        }

        public string Documento
        {
            get { return _Documento; }
            set { _Documento = value; }
        }
        #endregion
    }
}
