/*
 * Carries one material for data contract serialization, together with the chapter, line, family
 * and model it sits under, its two amounts, its schema text and its lists of needs,
 * characteristics and plans. Setting Importe or ImporteReglas rebuilds a cached formatted total,
 * while ImporteTotal is summed on each read, and neither of those two is serialized. EsquemaFinal
 * picks the schema text from the linked EsquemaDL or from the local Esquema. ShallowCopy and
 * DeepCopy make copies that differ in which nested objects they share with the source.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorveVia
{
    /// <summary>
    /// IsReference = true makes the serializer write each MaterialDL instance once and refer back
    /// to it, so shared instances and cycles keep their identity after a round trip. KnownType adds
    /// BaseViewModel to the types the serializer accepts in this graph.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(BaseViewModel))]
    public class MaterialDL : BaseViewModel
    {
        #region Atributos
        int _id_capitulo;
        string _nombreCapitulo;
        int _ordenCapitulo;
        string _modificadoPorCapitulos;

        int _id_linea;
        string _nombreLinea;
        int _ordenLinea;
        string _modificadoPorLineas;

        int _id_familia;
        string _nombreFamilia;
        int _ordenFamilia;
        string _modificadoPorFamilias;

        int _id_modelo;
        string _nombreModelo;
        string _modificadoPorModelos;

        int _id_material;
        string _nombreMaterial;
        string _plano;
        decimal _importe;
        decimal _importeReglas;
        /// <summary>
        /// Starts as an empty string, not null, so ImporteTotalFormated has text to bind before
        /// either amount is set. After that, only the Importe and ImporteReglas setters refresh it.
        /// </summary>
        string _ImporteTotalFormated = string.Empty;
        int _tipoEsquema;
        int _ordenMaterial;
        string _usuario_seccionMaterial;
        string _modificadoPorMateriales;
        string _dibujo;

        int _id_necesidadmaterial;

        /// <summary>
        /// These lists start null and are only filled by assignment or by DeepCopy.
        /// </summary>
        List<MaterialNecesidadDL> _MaterialNecesidadDL;
        List<MaterialCaracteristicaDL> _MaterialCaracteristicaDL;
        /// <summary>
        /// DeepCopy passes these linked objects, and the PlanosDL list, to the copy as the same
        /// instances instead of cloning them.
        /// </summary>
        FamiliasDL _FamiliaDL;
        EsquemaDL _EsquemaDL;
        List<PlanoDL> _PlanosDL;
        string _esquema;
        string _imagen;
        #endregion

        #region Getters & Setters
            [DataMember]
        public int ID_Capitulo
        {
            get { return _id_capitulo; }
            set { _id_capitulo = value; }
        }

        [DataMember]
        public string Nombre_Capitulo
        {
            get { return _nombreCapitulo; }
            set { _nombreCapitulo = value; }
        }

            [DataMember]
        public string Plano
        {
            get { return _plano; }
            set { _plano = value; }
        }

            [DataMember]
        public int Orden_Capitulo
        {
            get { return _ordenCapitulo; }
            set { _ordenCapitulo = value; }
        }

            [DataMember]
        public string ModificadoPorCapitulos
        {
            get { return _modificadoPorCapitulos; }
            set { _modificadoPorCapitulos = value; }
        }

            [DataMember]
        public int ID_Linea
        {
            get { return _id_linea; }
            set { _id_linea = value; }
        }

            [DataMember]
        public string Nombre_Linea
        {
            get { return _nombreLinea; }
            set { _nombreLinea = value; }
        }

            [DataMember]
        public int Orden_Linea
        {
            get { return _ordenLinea; }
            set { _ordenLinea = value; }
        }

            [DataMember]
        public string ModificadoPorLineas
        {
            get { return _modificadoPorLineas; }
            set { _modificadoPorLineas = value; }
        }

            [DataMember]
        public int ID_Familia
        {
            get { return _id_familia; }
            set { _id_familia = value; }
        }

            [DataMember]
        public string Nombre_Familia
        {
            get { return _nombreFamilia; }
            set { _nombreFamilia = value; }
        }

            [DataMember]
        public int Orden_Familia
        {
            get { return _ordenFamilia; }
            set { _ordenFamilia = value; }
        }

            [DataMember]
        public string ModificadoPorFamilias
        {
            get { return _modificadoPorFamilias; }
            set { _modificadoPorFamilias = value; }
        }

            [DataMember]
        public int ID_Modelo
        {
            get { return _id_modelo; }
            set { _id_modelo = value; }
        }

            [DataMember]
        public string Nombre_Modelo
        {
            get { return _nombreModelo; }
            set { _nombreModelo = value; }
        }

            [DataMember]
        public string ModificadoPorModelos
        {
            get { return _modificadoPorModelos; }
            set { _modificadoPorModelos = value; }
        }

            [DataMember]
        public int ID_Material
        {
            get { return _id_material; }
            set { _id_material = value; }
        }

            [DataMember]
        public string Nombre_Material
        {
            get { return _nombreMaterial; }
            // Raises the change notification on every assignment, even when the new name equals
            // the old one. It is the only property of this class that raises one.
            set
            {
                _nombreMaterial = value;
                NotifyPropertyChanged("Nombre_Material");

            }
        }

        [DataMember]
        public decimal Importe
        {
            get { return _importe; }
            // Each set of either amount recomputes the cached text, so ImporteTotalFormated stays
            // in step as long as amounts change through these setters and not through the fields.
            // Deserializing these DataMember properties also goes through the setters, which
            // rebuilds the text.
            set
            {
                _importe = value;
                SetImporteTotalFormatted();
            }
        }

        [DataMember]
        public decimal ImporteReglas
        {
            get { return _importeReglas; }
            set
            {
                _importeReglas = value;
                SetImporteTotalFormatted();
            }
        }

  
        
        /// <summary>
        /// Computed on every read and not marked DataMember, so it is never serialized. For Importe
        /// 1200.50 and ImporteReglas 35 it returns 1235.50.
        /// </summary>
        public decimal ImporteTotal
        {
            get
            {
                return _importeReglas + _importe;
            }
        }
        /// <summary>
        /// Formats the sum with "N2", which uses group separators and exactly two decimals in the
        /// current culture. So 1200.5 + 35 gives "1,235.50" under an English culture and "1.235,50"
        /// under a Spanish one.
        /// </summary>
        void SetImporteTotalFormatted()
        {
            this._ImporteTotalFormated = (this.Importe + this.ImporteReglas).ToString("N2");           
        }

        [DataMember]
        public int TipoEsquema
        {
            get { return _tipoEsquema; }
            set { _tipoEsquema = value; }
        }

            [DataMember]
        public int Orden
        {
            get { return _ordenMaterial; }
            set { _ordenMaterial = value; }
        }

            /// <summary>
            /// Backed by _usuario_seccionMaterial, a separate field from the one behind
            /// ModificadoPorMateriales, so the two values can differ.
            /// </summary>
            [DataMember]
        public string ModificadoPorMaterial
        {
            get { return _usuario_seccionMaterial; }
            set { _usuario_seccionMaterial = value; }
        }

            [DataMember]
        public string ModificadoPorMateriales
        {
            get { return _modificadoPorMateriales; }
            set { _modificadoPorMateriales = value; }
        }

            [DataMember]
        public string Dibujo
        {
            get { return _dibujo; }
            set { _dibujo = value; }
        }

            [DataMember]
        public int ID_NecesidadMaterial
        {
            get { return _id_necesidadmaterial; }
            set { _id_necesidadmaterial = value; }
        }

        [DataMember]
        public List<MaterialNecesidadDL> LstMaterialNecesidadDL
        {
            get { return _MaterialNecesidadDL; }
            set { _MaterialNecesidadDL = value; }
        }

        [DataMember]
        public List<MaterialCaracteristicaDL> LstMaterialCaracteristicaDL
        {
            get { return _MaterialCaracteristicaDL; }
            set { _MaterialCaracteristicaDL = value; }
        }

        [DataMember]
        public FamiliasDL FamiliaDL
        {
            get { return _FamiliaDL; }
            set { _FamiliaDL = value; }
        }

        [DataMember]
        public EsquemaDL EsquemaDL
        {
            get{ return _EsquemaDL; }
            set{ _EsquemaDL = value;}
        }

        [DataMember]
        public string Esquema
        {
            get { return _esquema; }
            set { _esquema = value; }
        }

        [DataMember]
        public string Imagen
        {
            get { return _imagen; }
            set { _imagen = value; }
        }

        /// <summary>
        /// Prefers the linked EsquemaDL's text when that object exists and its text is non-null and
        /// non-empty. Otherwise it falls back to the local Esquema. When neither has text it
        /// returns an empty string, never null. For example, with EsquemaDL null and Esquema "A" it
        /// returns "A".
        /// </summary>
        public string EsquemaFinal
        {
            get
            {
                string eq = string.Empty;

                if (this.EsquemaDL != null && this.EsquemaDL.Esquema != null && this.EsquemaDL.Esquema != string.Empty)
                {
                    eq = this.EsquemaDL.Esquema;
                }
                else if (this.Esquema != null && this.Esquema != string.Empty)
                {
                    eq = this.Esquema;
                }
                return eq;
            }
        }

        /// <summary>
        /// Read-only and not a DataMember. The value comes from the cache kept by
        /// SetImporteTotalFormatted and is not formatted again on each read.
        /// </summary>
        public string ImporteTotalFormated
        {
            get { return _ImporteTotalFormated; }
        }

        [DataMember]
        public List<PlanoDL> PlanosDL
        {
            get { return _PlanosDL; }
            set { _PlanosDL = value; }
        }
        #endregion

        #region "Constructores"
        public MaterialDL()
        {
        }

        /// <summary>
        /// MemberwiseClone copies every field, including those declared in BaseViewModel. The lists
        /// and linked objects stay the same instances, so adding to LstMaterialNecesidadDL on the
        /// copy also changes the original.
        /// </summary>
        public MaterialDL ShallowCopy()
        {
            return (MaterialDL)this.MemberwiseClone();
        }

        /// <summary>
        /// Builds a new instance through the constructor and copies this class's fields one by one.
        /// Any state held in BaseViewModel therefore comes from that fresh construction, not from
        /// the source.
        /// </summary>
        public MaterialDL DeepCopy()
        {
            MaterialDL other = new MaterialDL();
            other._id_capitulo = this._id_capitulo;
            other._nombreCapitulo = this._nombreCapitulo;
            other._ordenCapitulo = this._ordenCapitulo;
            other._modificadoPorCapitulos = this._modificadoPorCapitulos;

            other._id_linea = this._id_linea;
            other._nombreLinea = this._nombreLinea;
            other._ordenLinea = this._ordenLinea;
            other._modificadoPorLineas = this._modificadoPorLineas;

            other._id_familia = this._id_familia;
            other._nombreFamilia = this._nombreFamilia;
            other._ordenFamilia = this._ordenFamilia;
            other._modificadoPorFamilias = this._modificadoPorFamilias;

            other._id_modelo = this._id_modelo;
            other._nombreModelo = this._nombreModelo;
            other._modificadoPorModelos = this._modificadoPorModelos;

            other._id_material = this._id_material;
            other._nombreMaterial = this._nombreMaterial;
            other._plano = this._plano;
            other._importe = this._importe;
            other._importeReglas = this._importeReglas;
            other._ImporteTotalFormated = this._ImporteTotalFormated;
            other._tipoEsquema = this._tipoEsquema;
            other._ordenMaterial = this._ordenMaterial;
            other._usuario_seccionMaterial = this._usuario_seccionMaterial;
            other._modificadoPorMateriales = this._modificadoPorMateriales;
            other._dibujo = this._dibujo;

            other._id_necesidadmaterial = this._id_necesidadmaterial;

            // A null list stays null on the copy. Otherwise each item is cloned with its own
            // DeepCopy, so edits to the copied needs or characteristics do not reach the source.
            if (this._MaterialNecesidadDL != null)
            {
                other._MaterialNecesidadDL = new List<MaterialNecesidadDL>();
                this._MaterialNecesidadDL.ForEach(item => other._MaterialNecesidadDL.Add(item.DeepCopy()));
            }

            if (this._MaterialCaracteristicaDL != null)
            {
                other._MaterialCaracteristicaDL = new List<MaterialCaracteristicaDL>();
                this._MaterialCaracteristicaDL.ForEach(item => other._MaterialCaracteristicaDL.Add(item.DeepCopy()));
            }

            // FamiliaDL, EsquemaDL and PlanosDL are shared, not cloned, so changing one of these
            // objects through the copy also changes it for the source.
            other.FamiliaDL = this._FamiliaDL;
            other.EsquemaDL = this._EsquemaDL;
            other._PlanosDL = this._PlanosDL;
            other._esquema = this._esquema;
            other._imagen = this._imagen;

            return other;
        }
        #endregion
    }
}
