/*
 * Holds one result of a rule: its own id, the ID_Regla of its rule, a result value given as
 * ID_ValorResultado or as ValorManual, an Imagen string, an Activo flag and who modified it. All
 * properties store values as given, defaulting to zero, false or null.
 */
namespace NorveVia
{
    public class Regla_ResultadoDL
    {
        #region Atributos
        int _ID;
        int _ID_Regla;
        int _ID_ValorResultado;
        decimal _ValorManual;
        string _Imagen;
        bool _Activo;
        string _ModificadoPor;
        #endregion

        #region Setters & Getters
             
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public int ID_Regla
        {
            get { return _ID_Regla; }
            set { _ID_Regla = value; }
        }

        public int ID_ValorResultado
        {
            get { return _ID_ValorResultado; }
            set { _ID_ValorResultado = value; }
        }

        public decimal ValorManual
        {
            get { return _ValorManual; }
            set { _ValorManual = value; }
        }
        
        public string Imagen
        {
            get { return _Imagen; }
            set { _Imagen = value; }
        }

        public bool Activo
        {
            get { return _Activo; }
            set { _Activo = value; }
        }

        public string ModificadoPor
        {
            get { return _ModificadoPor; }
            set { _ModificadoPor = value; }
        }
        #endregion
    }
}
