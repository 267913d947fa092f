/*
 * Records that one need is paired with another as incompatible. It holds both integer ids, a third
 * id in ID_NecesidadIncompatibleProlog, a name, who modified it and an integer Estado, all stored
 * as given.
 */
using System.ComponentModel;

namespace NorveVia
{
    public class NecesidadIncompatibleDL
    {
         #region Atributos
        int _IdNecesidad;
        int _IdNecesidadIncompatible;
        int _IDNecesidadIncompatibleProlog;
        string _modificadoPor;
        string _nombre;
        int _estado;

        #endregion

        #region Constructores
        public NecesidadIncompatibleDL()
        {

        }
        #endregion

        #region Gettes y Setters
        public int ID_Necesidad
        {
            get { return _IdNecesidad; }
            set { _IdNecesidad = value; }
        }

        public int ID_NecesidadIncompatible
        {
            get { return _IdNecesidadIncompatible; }
            set { _IdNecesidadIncompatible = value; }
        }

        public int ID_NecesidadIncompatibleProlog
        {
            get { return _IDNecesidadIncompatibleProlog; }
            set { _IDNecesidadIncompatibleProlog = value; }
        }
        
        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        /// <summary>
        /// Browsable(false) hides this property from designers and property grids, and from columns
        /// that grids such as DataGridView generate automatically. Code can still read and write
        /// it.
        /// </summary>
        [Browsable(false)]
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }

        public int Estado
        {
            get { return _estado; }
            set { _estado = value; }
        }
        #endregion
    }
}
