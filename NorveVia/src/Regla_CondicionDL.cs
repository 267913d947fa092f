/*
 * Holds one condition of a rule: its own id and the ID_Regla of its rule, and integer ids for
 * entity, material, function, need, family, characteristic and need group. It also has an Operando
 * string, a value given as ID_Valor or as ValorManual, and an Activo flag. Every id defaults to
 * zero, so the field alone cannot show an unset id apart from an id of zero. The properties after
 * the region end behave like those inside it, reading and writing their fields directly.
 */
namespace NorveVia
{
    public class Regla_CondicionDL
    {
        #region Atributos
        int _ID;
        int _ID_Regla;
        int _ID_Entidad;
        int _ID_Material;
        int _ID_Funcion;
        int _ID_Necesidad;
        int _ID_Familia;
        int _ID_Caracteristica;
        int _ID_GrupoNeces;
        /// <summary>
        /// Kept as free text; nothing in this class limits which operand strings are accepted.
        /// </summary>
        string _Operando;
        int _ID_Valor;
        decimal _ValorManual;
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

        public int ID_Entidad
        {
            get { return _ID_Entidad; }
            set { _ID_Entidad = value; }
        }

        public int ID_Funcion
        {
            get { return _ID_Funcion; }
            set { _ID_Funcion = value; }
        }

        public int ID_Valor
        {
            get { return _ID_Valor; }
            set { _ID_Valor = value; }
        }

        public decimal ValorManual
        {
            get { return _ValorManual; }
            set { _ValorManual = value; }
        }

        public bool Activo
        {
            get { return _Activo; }
            set { _Activo = value; }
        }
        #endregion

        public string Operando
        {
            get { return _Operando; }
            set { _Operando = value; }
        }

        public int ID_Material
        {
            get { return _ID_Material; }
            set { _ID_Material = value; }
        }

        public int ID_Necesidad
        {
            get { return _ID_Necesidad; }
            set { _ID_Necesidad = value; }
        }

        public int ID_Familia
        {
            get { return _ID_Familia; }
            set { _ID_Familia = value; }
        }

        public int ID_Caracteristica
        {
            get { return _ID_Caracteristica; }
            set { _ID_Caracteristica = value; }
        }

        public int ID_GrupoNeces
        {
            get { return _ID_GrupoNeces; }
            set { _ID_GrupoNeces = value; }
        }
    }
}
