/*
 * Holds one property entry as a name, an integer IdPropiedadGeneral and who modified it. Each
 * property stores its value as given, with null and zero until set.
 */
namespace NorveVia
{
    public class Propiedad_DL
    {
        #region Atributos
        string _Nombre;
        int _IdPropiedadGeneral;
        string _modificadoPor;

        #endregion

        #region Setters & Getters
        public string Nombre
        {
            get { return _Nombre; }
            set { _Nombre = value; }
        }

        public int IdPropiedadGeneral
        {
            get { return _IdPropiedadGeneral; }
            set { _IdPropiedadGeneral = value; }
        }

        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion
    }
}
