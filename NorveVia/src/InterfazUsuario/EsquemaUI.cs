/*
 * Holds the layout flags of one grid row: whether it is first or last and whether it can be moved.
 * The flags are plain stored values, except that assigning FilaPantallaEsquema also sets
 * SePuedeMoverEsquemaUI. All four properties are data members, and DataContractSerializer orders
 * unordered members alphabetically. So on deserialization SePuedeMoverEsquemaUI is read after
 * FilaPantallaEsquema, and its stored value replaces whatever the setter derived.
 */
using System.Runtime;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace NorveVia.InterfazUsuario
{
    /// <summary>
    /// IsReference makes the serializer write a shared instance once and refer to it by id, so rows
    /// that point at the same EsquemaUI still share it after a round trip.
    /// </summary>
    [DataContract(IsReference = true)]
    public class EsquemaUI
    {
        #region Variables
        private bool _primeroPosicionEsquemaUI = false;
        private bool _ultimoPosicionEsquemaUI = false;
        private bool _sePuedeMoverEsquemaUI = false;
        /// <summary>
        /// Starts at the enum's zero value; the initializer does not run the setter, so
        /// SePuedeMoverEsquemaUI stays false until FilaPantallaEsquema is assigned.
        /// </summary>
        private ObsaVio.Enums.FilaPantallaEsquemaEnum _filaPantallaEsquema = new ObsaVio.Enums.FilaPantallaEsquemaEnum();
        #endregion

        #region Properties

        #region Propiedades DataMember
        [Browsable(false)]
        [DataMember]
        public bool PrimeroPosicionEsquemaUI
        {
            get { return _primeroPosicionEsquemaUI; }
            set { _primeroPosicionEsquemaUI = value; }
        }

        [Browsable(false)]
        [DataMember]
        public bool UltimoPosicionEsquemaUI
        {
            get { return _ultimoPosicionEsquemaUI; }
            set { _ultimoPosicionEsquemaUI = value; }
        }

        [Browsable(false)]
        [DataMember]
        public bool SePuedeMoverEsquemaUI
        {
            get { return _sePuedeMoverEsquemaUI; }
            set { _sePuedeMoverEsquemaUI = value; }
        }
        #endregion

        #region Propiedades BrowseAble false
        [Browsable(false)]
        [DataMember]
        public ObsaVio.Enums.FilaPantallaEsquemaEnum FilaPantallaEsquema
        {
            get { return _filaPantallaEsquema; }
            set
            {
                _filaPantallaEsquema = value;
                // Primera and Segunda allow moving and Tercera forbids it; any other value leaves
                // SePuedeMoverEsquemaUI unchanged.
                switch (_filaPantallaEsquema)
                {
                    case ObsaVio.Enums.FilaPantallaEsquemaEnum.Primera:
                        SePuedeMoverEsquemaUI = true;
                        break;
                    case ObsaVio.Enums.FilaPantallaEsquemaEnum.Segunda:
                        SePuedeMoverEsquemaUI = true;
                        break;
                    case ObsaVio.Enums.FilaPantallaEsquemaEnum.Tercera:
                        SePuedeMoverEsquemaUI = false;
                        break;
                }
            }
        }
        #endregion

        #endregion
        #region Constructores

        public EsquemaUI()
        {

        }

        #endregion

        #region Metodos
        #endregion

    }
}
