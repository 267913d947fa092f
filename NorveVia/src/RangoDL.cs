/*
 * Holds one range: a minimum and a maximum decimal, integer ids linking it to an entity, an error
 * and a function, and the user name kept in Usuario_Rango. Values are stored as given. Nothing
 * here orders ValorMin against ValorMax or tests a value against the range.
 */
namespace NorveVia
{
    public class RangoDL
    {
        #region Atributos
        int _id;
        int _id_entidad;
        decimal _valorMin;
        decimal _valorMax;
        int _id_error;
        int _id_funcion;
        string _usuario_rango;
        #endregion

        #region Setters & Getters
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public int ID_Entidad
        {
            get { return _id_entidad; }
            set { _id_entidad = value; }
        }

        public decimal ValorMin
        {
            get { return _valorMin; }
            set { _valorMin = value; }
        }

        public decimal ValorMax
        {
            get { return _valorMax; }
            set { _valorMax = value; }
        }

        public int ID_Error
        {
            get { return _id_error; }
            set { _id_error = value; }
        }

        public int ID_Funcion
        {
            get { return _id_funcion; }
            set { _id_funcion = value; }
        }

        public string Usuario_Rango
        {
            get { return _usuario_rango; }
            set { _usuario_rango = value; }
        }
        #endregion
    }
}
