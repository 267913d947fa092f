/*
 * Links one text to a material by their integer ids and adds a name, a description and who
 * modified it. Every property stores its value as given, so both ids are zero and the strings null
 * until assigned.
 */
namespace NorveVia
{
    public class TextoPresto_DL
    {
        #region Atributos
        int _ID_Texto;
        int _ID_Material;
        string _Nombre;
        string _Descripcion;
        string _modificadoPor;
        #endregion

        #region Setters & Getters
        public int ID_Material
        {
            get { return _ID_Material; }
            set { _ID_Material = value; }
        }

        public int ID_Texto
        {
            get { return _ID_Texto; }
            set { _ID_Texto = value; }
        }

        public string Nombre
        {
            get { return _Nombre; }
            set { _Nombre = value; }
        }

        public string Descripcion
        {
            get { return _Descripcion; }
            set { _Descripcion = value; }
        }

        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion
    }
}
