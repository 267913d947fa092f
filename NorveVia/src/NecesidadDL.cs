/*
 * Describes one need for data contract serialization and binding. It holds the need's id and name,
 * the group it belongs to with that group's name and order, its own order, a Compuesta flag, who
 * modified it and a linked PosicionTrafoDL. Only NombreNecesidad raises a change notification,
 * through the NotifyPropertyChanged it inherits.
 */
using System.Runtime.Serialization;

namespace NorveVia
{
    /// <summary>
    /// IsReference = true keeps one serialized copy per NecesidadDL instance, so the same need
    /// reached twice in a graph comes back as one object.
    /// </summary>
    [DataContract(IsReference = true)]
    public class NecesidadDL : BaseViewModel
    {
        #region Atributos
        int _IdNecesidad;
        string _NombreNecesidad;
        bool _Compuesta;
        int _Orden;
        int _ID_GrupoNecesidad;
        string _NombreGrupo;
        int _OrdenGrupo;
        string _modificadoPor;
        PosicionTrafoDL _PosicionTrafoDL;
        #endregion

        #region Constructores
        public NecesidadDL()
        {

        }
        /// <summary>
        /// Assigns through the properties, so NombreNecesidad raises its notification during
        /// construction. Orden, OrdenGrupo, ModificadoPor and PosicionTrafoDL keep their defaults
        /// of zero or null.
        /// </summary>
        public NecesidadDL(int pIdNecesidad, int pIdGrupoNecesidad, string pNombreNecesidad, string pNombreGrupo,bool pCompuesta)
        {
            IdNecesidad = pIdNecesidad;
            ID_GrupoNecesidad = pIdGrupoNecesidad;
           
            NombreNecesidad = pNombreNecesidad;
            NombreGrupo = pNombreGrupo;
            Compuesta = pCompuesta;
        }
        #endregion

        #region Gettes y Setters
        [DataMember]
        public int OrdenGrupo
        {
            get { return _OrdenGrupo; }
            set { _OrdenGrupo = value; }
        }

        [DataMember]
        public string NombreGrupo
        {
            get { return _NombreGrupo; }
            set { _NombreGrupo = value; }
        }

        [DataMember]
        public int ID_GrupoNecesidad
        {
            get { return _ID_GrupoNecesidad; }
            set { _ID_GrupoNecesidad = value; }
        }

         [DataMember]
        public string NombreNecesidad
        {
            get { return _NombreNecesidad; }
            // Notifies on every assignment, including one that repeats the current value.
            set
            {
                _NombreNecesidad = value;
                NotifyPropertyChanged("NombreNecesidad");
            }
        }

        [DataMember]
        public bool Compuesta
        {
            get { return _Compuesta; }
            set { _Compuesta = value; }
        }

        [DataMember]
        public int Orden
        {
            get { return _Orden; }
            set { _Orden = value; }
        }

        [DataMember]
        public int IdNecesidad
        {
            get { return _IdNecesidad; }
            set { _IdNecesidad = value; }
        }

        [DataMember]
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }

        [DataMember]
        public PosicionTrafoDL PosicionTrafoDL
        {
            get { return _PosicionTrafoDL; }
            set { _PosicionTrafoDL = value; }
        }
        #endregion
    }
}
