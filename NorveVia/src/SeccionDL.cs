/*
 * Holds one section with an id, a name, a display order, a visibility flag and who modified it.
 * The constructors fill the fields directly rather than through the properties.
 */
namespace NorveVia
{
    public class SeccionDL
    {
        #region Atributos
        int _id;
        string _nombre;
        int _orden;
        bool _visible;
        string _modificadoPor;
        #endregion

        #region Setters & Getters
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public int Orden
        {
            get { return _orden; }
            set { _orden = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion

        #region Constructores
        /// <summary>
        /// Leaves every field at its default: zero id and order, null strings and Visible false.
        /// </summary>
        public SeccionDL()
        {
        }

        /// <summary>
        /// Sets everything except ModificadoPor, which stays null. The five-argument overload below
        /// also sets it.
        /// </summary>
        public SeccionDL(int pId, string pNombre, int pOrden, bool pVisible)
        {
            this._id = pId;
            this._visible = pVisible;
            this._nombre = pNombre;
            this._orden = pOrden;
        }

        public SeccionDL(int pId, string pNombre, int pOrden, bool pVisible, string pModificadoPor)
        {
            this._id = pId;
            this._visible = pVisible;
            this._nombre = pNombre;
            this._orden = pOrden;
            this._modificadoPor = pModificadoPor;
        }
        #endregion
    }
}
