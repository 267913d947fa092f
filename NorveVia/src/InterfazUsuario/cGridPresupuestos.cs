/*
 * Represents one row of a budget grid, either a chapter title row (one-argument constructor,
 * TipoFila Titulo) or a material detail row (four-argument constructor, TipoFila Detalle). The
 * display properties, such as names and ids, are computed on each read from the referenced
 * chapter, material and need, and they give empty, null or zero when a reference is missing.
 * DeepCopy clones the material and the characteristic list but shares the chapter and the need.
 * The class is serialized as a DataContract, and DisplayName supplies the column headers CAPITULO,
 * MATERIAL, NECESIDAD and SUBTOTAL.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using NorveVia;
using System.Drawing;

namespace NorveVia.InterfazUsuario
{
    [DataContract(IsReference = true)]
    public class cGridPresupuestos
    {
        #region Variables

        /// <summary>
        /// Holds the enum's zero value until a parameterised constructor sets Titulo or Detalle;
        /// the parameterless constructor leaves it at that value.
        /// </summary>
        private ObsaVio.Enums.GridPresupuestosTipoFilaEnum _tipoFila = new ObsaVio.Enums.GridPresupuestosTipoFilaEnum();
        private MaterialDL _material;
        private NecesidadDL _necesidad;
        private Presupuestos_UI _capitulo;
        private List<MaterialCaracteristicaDL> _LstMaterialCaracteristica;
        /// <summary>
        /// Starts at Ninguno, which is 1, not the enum's zero default.
        /// </summary>
        private EstadoFilaGridEnum _estadoFilaGrid = EstadoFilaGridEnum.Ninguno;
        private Bitmap _abrirCerrar;
        private int _IDCAPITULO = 0;
        private decimal _IMPORTEMANUAL = 0;
        private decimal _IMPORTE = 0;
        private decimal _IMPORTEORIGINAL = 0;
        private bool _noBorrar = false;

        /// <summary>
        /// Each row gets its own EsquemaUI, and DeepCopy does not copy it, so a copy starts with a
        /// fresh default one.
        /// </summary>
        private EsquemaUI _esquemaUI = new EsquemaUI();

        private bool _añadido = false;
        private int? _ordenAñadido = null;
        #endregion

        #region Metodos
        //Retorna un nuevo cGridPresupuestos con los datos principales del actual, copiando en profundidad _material y LstMaterialCaracteristica
        public cGridPresupuestos DeepCopy()
        {
            // Only the fields assigned below are carried over. IDCAPITULO, IMPORTEMANUAL,
            // EstadoFilaGrid, ABRIRCERRAR, NoBorrar, Añadido, OrdenAñadido and EsquemaUI keep the
            // new object's defaults.
            cGridPresupuestos cGrid = new cGridPresupuestos();

            // Chapter and need are shared by reference, so changes to them show in both the
            // original and the copy.
            cGrid._capitulo = _capitulo;
            cGrid._material = _material != null ? _material.DeepCopy() : null;
            cGrid._necesidad = _necesidad;
            cGrid.IMPORTE = IMPORTE;
            cGrid.IMPORTEORIGINAL = IMPORTEORIGINAL;
            cGrid._tipoFila = TipoFila;

            if (LstMaterialCaracteristica != null)
            {
                cGrid._LstMaterialCaracteristica = new List<MaterialCaracteristicaDL>();

                // ToList takes a snapshot before iterating, and each element is deep copied. A
                // null list stays null in the copy, and an empty list becomes a new empty list.
                LstMaterialCaracteristica.ToList().ForEach(item =>
                {
                    cGrid._LstMaterialCaracteristica.Add(item.DeepCopy());
                });
            }

            return cGrid;
        }

        #endregion

        #region Constructores

        public cGridPresupuestos()
        {
        }

        //Constructor con parámetros para las filas de materiales
        public cGridPresupuestos(Presupuestos_UI pCapitulo, MaterialDL pMaterial, NecesidadDL pNecesidad, List<MaterialCaracteristicaDL> pLstMaterialCaracteristica)
        {
            _capitulo = pCapitulo;

            // With a null chapter, IDCAPITULO stays 0.
            if (pCapitulo != null)
            {
                _IDCAPITULO = pCapitulo.IDCapitulo;
            }

            _material = pMaterial;
            _necesidad = pNecesidad;
            _LstMaterialCaracteristica = pLstMaterialCaracteristica;

            // pMaterial is dereferenced here, so it must not be null. Both amounts start equal: an
            // ImporteTotal of 120.50 sets IMPORTE and IMPORTEORIGINAL to 120.50, and only IMPORTE
            // is meant to change afterwards.
            IMPORTE = pMaterial.ImporteTotal;
            IMPORTEORIGINAL = pMaterial.ImporteTotal;
            _tipoFila = ObsaVio.Enums.GridPresupuestosTipoFilaEnum.Detalle;
        }

        //Constructor con parámetros para las filas de capítulos
        public cGridPresupuestos(Presupuestos_UI pCapitulo)
        {
            _capitulo = pCapitulo;
            if (pCapitulo != null)
            {
                _IDCAPITULO = pCapitulo.IDCapitulo;
            }
            // Title rows have no material or need, so the material and need properties return
            // empty, null or 0 for them.
            _tipoFila = ObsaVio.Enums.GridPresupuestosTipoFilaEnum.Titulo;
        }
        #endregion

        #region Enums
        //Propiedad para añadir o quitar filas al grid
        public enum EstadoFilaGridEnum
        {
            /// <summary>
            /// Values start at 1, so default(EstadoFilaGridEnum), which is 0, is not a named
            /// member. The screen names are aliases, so Cerrada == Colapsado == Ocultado and
            /// Abierta == Expandido == Visible, and ToString on such a value may return any of its
            /// names.
            /// </summary>
            Ninguno = 1,
            Colapsado = 2,
            Expandido = 3,
            // Nombres de la pantalla de presupuesto
            Cerrada = Colapsado,
            Ocultado = Colapsado,
            Abierta = Expandido,
            Visible = Expandido
        }
        #endregion

        #region Properties

        #region Propiedades DataMember

        [Browsable(false)]
        [DataMember]
        public MaterialDL Material
        {
            get { return _material; }
            set { _material = value; }
        }

        [Browsable(false)]
        [DataMember]
        public NecesidadDL Necesidad
        {
            get { return _necesidad; }
            set { _necesidad = value; }
        }

        [Browsable(false)]
        [DataMember]
        public List<MaterialCaracteristicaDL> LstMaterialCaracteristica
        {
            get { return _LstMaterialCaracteristica; }
            set { _LstMaterialCaracteristica = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EstadoFilaGridEnum EstadoFilaGrid
        {
            get { return _estadoFilaGrid; }
            set { _estadoFilaGrid = value; }
        }

        [Browsable(false)]
        [DataMember]
        public ObsaVio.Enums.GridPresupuestosTipoFilaEnum TipoFila
        {
            get { return _tipoFila; }
            set { _tipoFila = value; }
        }

        /// <summary>
        /// Unlike the other members, this one lacks Browsable(false), so binding tools that honour
        /// that attribute still expose it.
        /// </summary>
        [DataMember]
        public Bitmap ABRIRCERRAR
        {
            get { return _abrirCerrar; }
            set { _abrirCerrar = value; }
        }

        [Browsable(false)]
        [DataMember]
        public int IDCAPITULO
        {
            get { return _IDCAPITULO; }
            set { _IDCAPITULO = value; }
        }

        [Browsable(false)]
        [DataMember]
        public Presupuestos_UI Capitulo
        {
            get { return _capitulo; }
            set { _capitulo = value; }
        }

        [DisplayName("CAPITULO")]
        [DataMember]
        public string NOMBRECAPITULO
        {
            get
            {
                string cNombreCapitulo = string.Empty;
                if (_capitulo != null)
                {
                    // Only title rows return the chapter name; detail rows return an empty string
                    // even when they have a chapter.
                    if (_tipoFila == ObsaVio.Enums.GridPresupuestosTipoFilaEnum.Titulo)
                    {
                        cNombreCapitulo = _capitulo.Nombre;
                    }
                }
                return cNombreCapitulo;
            }
            // The empty private setter gives the serializer a setter to call on deserialization;
            // the incoming value is discarded and the getter recomputes it from _capitulo.
            private set { }
        }

        [Browsable(false)]
        [DataMember]
        public int? ID_MATERIAL
        {
            get
            {
                int? cID_MATERIAL = null;
                if (_material != null)
                {
                    cID_MATERIAL = _material.ID_Material;
                }
                return cID_MATERIAL;
            }
            private set { }
        }

        [DisplayName("MATERIAL")]
        [DataMember]
        public string NOMBREMATERIAL
        {
            get
            {
                string cNombreMaterial = string.Empty;
                if (_material != null)
                {
                    cNombreMaterial = _material.Nombre_Material;
                }
                return cNombreMaterial;
            }
            private set { }
        }

        [Browsable(false)]
        [DataMember]
        public int? ID_NECESIDAD
        {
            get
            {
                int? cID_NECESIDAD = null;

                if (_necesidad != null)
                {
                    cID_NECESIDAD = _necesidad.IdNecesidad;
                }

                return cID_NECESIDAD;
            }
            private set { }
        }


        [Browsable(false)]
        [DataMember]
        public int ID_FAMILIA
        {
            get
            {
                // Unlike ID_MATERIAL, which gives null, this gives 0 when there is no material.
                int cID_FAMILIA = 0;

                if (_material != null)
                {
                    cID_FAMILIA = _material.ID_Familia;
                }

                return cID_FAMILIA;
            }
            private set { }
        }

        [DisplayName("NECESIDAD")]
        [DataMember]
        public string NOMBRENECESIDAD
        {
            get
            {
                string cNecesidad = string.Empty;

                if (_necesidad != null)
                {
                    cNecesidad = _necesidad.NombreNecesidad;
                }

                return cNecesidad;
            }
            private set { }
        }

        //Propiedad para guardar los importes de los materiales que han sido manuales
        //Cuando se desee cambiar el sistema de cálculos de los materiales se puede mantener el importe manual que este material haya podido tener
        [Browsable(false)]
        [DataMember]
        public decimal IMPORTEMANUAL
        {
            get { return _IMPORTEMANUAL; }
            set { _IMPORTEMANUAL = value; }
        }

        [DisplayName("SUBTOTAL")]
        [DataMember]
        public decimal IMPORTE
        {
            get { return _IMPORTE; }
            set { _IMPORTE = value; }
        }

        [Browsable(false)]
        [DataMember]
        public decimal IMPORTEORIGINAL
        {
            get { return _IMPORTEORIGINAL; }
            set { _IMPORTEORIGINAL = value; }
        }

        [Browsable(false)]
        [DataMember]
        public bool NoBorrar
        {
            get { return _noBorrar; }
            set { _noBorrar = value; }
        }

        /// <summary>
        /// This property is not a DataMember, so it is not serialized. It walks from the need to
        /// PosicionTrafoDL to Posicion and returns null if any step is null.
        /// </summary>
        [Browsable(false)]
        public int? PosicionTrafo
        {
            get
            {
                int? nPosicion = null;

                if (_necesidad != null)
                {
                    if (_necesidad.PosicionTrafoDL != null)
                    {
                        if (_necesidad.PosicionTrafoDL.Posicion != null)
                        {
                            nPosicion = _necesidad.PosicionTrafoDL.Posicion;
                        }
                    }
                }

                return nPosicion;

            }
            private set { }
        }

        [Browsable(false)]
        [DataMember]
        public bool Añadido
        {
            get
            {
                return _añadido;
            }
            set
            {
                _añadido = value;
            }
        }

        /// <summary>
        /// Null until assigned; it is stored independently of Añadido.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public int? OrdenAñadido
        {
            get
            {
                return _ordenAñadido;
            }
            set
            {
                _ordenAñadido = value;
            }
        }

        [Browsable(false)]
        [DataMember]
        public EsquemaUI EsquemaUI
        {
            get
            {
                return _esquemaUI;
            }
            // Assigning the same instance to several rows makes them share layout state, and
            // IsReference keeps that sharing through serialization.
            set
            {
                _esquemaUI = value;
            }
        }

        #endregion

        #endregion
    }
}
