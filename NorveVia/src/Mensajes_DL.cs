/*
 * Holds one message record: an integer id, the Campo and Mensaje strings, and who modified it.
 * Each property stores its value as given, with zero and null as defaults.
 */
namespace NorveVia
{
    public class Mensajes_DL
    {
        #region Atributos
        int _id_mensaje;
        string _campo;
        string _mensaje;
        string _modificadoPor;
        #endregion

        #region Setters & Getters
        public int ID_Mensaje
        {
            get { return _id_mensaje; }
            set { _id_mensaje = value; }
        }

        public string Campo
        {
            get { return _campo; }
            set { _campo = value; }
        }

        public string Mensaje
        {
            get { return _mensaje; }
            set { _mensaje = value; }
        }

        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion
    }
}
