/*
 * Plain data holders for materials, needs, families, lines, drawings and their points, elements,
 * entities, groups, fuses, functions, errors and change history; beyond a few copy methods, one
 * type-name lookup and one notifying setter, they hold no logic. Most members pair a private field
 * with a public property that reads and writes it unchecked, so no range, null or duplicate rule
 * is enforced here and callers own validation. Classes marked DataContract with IsReference set
 * are meant for DataContractSerializer, which writes a shared instance of those classes once and
 * refers to it afterwards. Classes without that attribute carry no serialization contract here and
 * are filled and read directly. No constructor creates a collection except the point list of
 * PlanoDL, so readers of Familias and Materiales must expect null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using ObsaVio;


namespace NorveVia
{
    #region DL

    /// <summary>
    /// Flat row joining a material with the need, centre type, line, switchgear label and family it
    /// is shown against, plus three flags, a state and the last editor; every value is stored
    /// exactly as given.
    /// </summary>
    public class MaterialNoSustituible_UI
    {

        #region Atributos

        /// <summary>
        /// The property names below are what binding and reflection see; two of them differ from
        /// their fields, Material for _Nombre_Material and Necesidad for _Nombre_Necesidad.
        /// </summary>
        private int _ID_MaterialesNoSustituibles;
        private string _Nombre_Material;
        private string _Nombre_MaterialEdificio;
        private string _Nombre_Necesidad;
        private string _TipoCentro;
        private string _NumTrafos;
        /// <summary>
        /// Kept as text rather than a number, so any conversion to a count happens in the code that
        /// reads it.
        /// </summary>
        private string _Linea;
        private string _Aparamento;
        private string _NombreFamilia;
        private bool _NoSustituible;
        private bool _NoBorrar;
        private bool _Añadir;
        private int _Estado;
        private string _ModificadoPor;

        #endregion

        #region Propiedades

        /// <summary>
        /// Plain int, 0 until assigned; nothing here checks that it names an existing row.
        /// </summary>
        public int ID_MaterialesNoSustituibles
        {
            get { return _ID_MaterialesNoSustituibles; }
            set { _ID_MaterialesNoSustituibles = value; }
        }
        /// <summary>
        /// Exposes _Nombre_Material under the name Material, so code that binds, sorts or filters
        /// by property name must use Material, not Nombre_Material.
        /// </summary>
        public string Material
        {
            get { return _Nombre_Material; }
            set { _Nombre_Material = value; }
        }
        public string Nombre_MaterialEdificio
        {
            get { return _Nombre_MaterialEdificio; }
            set { _Nombre_MaterialEdificio = value; }
        }
        /// <summary>
        /// Exposes _Nombre_Necesidad under the name Necesidad, the same renaming as Material above.
        /// </summary>
        public string Necesidad
        {
            get { return _Nombre_Necesidad; }
            set { _Nombre_Necesidad = value; }
        }
        public string TipoCentro
        {
            get { return _TipoCentro; }
            set { _TipoCentro = value; }
        }
        public string NumTrafos
        {
            get { return _NumTrafos; }
            set { _NumTrafos = value; }
        }
        public string Linea
        {
            get { return _Linea; }
            set { _Linea = value; }
        }
        public string Aparamento
        {
            get { return _Aparamento; }
            set { _Aparamento = value; }
        }
        public string NombreFamilia
        {
            get { return _NombreFamilia; }
            set { _NombreFamilia = value; }
        }
        /// <summary>
        /// NoSustituible, NoBorrar and Añadir are independent flags; setting one does not clear or
        /// imply the others.
        /// </summary>
        public bool NoSustituible
        {
            get { return _NoSustituible; }
            set { _NoSustituible = value; }
        }
        public bool NoBorrar
        {
            get { return _NoBorrar; }
            set { _NoBorrar = value; }
        }
        public bool Añadir
        {
            get { return _Añadir; }
            set { _Añadir = value; }
        }
        /// <summary>
        /// Integer state with no named values in this class; the meaning of each number comes from
        /// the code that sets it.
        /// </summary>
        public int Estado
        {
            get { return _Estado; }
            set { _Estado = value; }
        }
        public string ModificadoPor
        {
            get { return _ModificadoPor; }
            set { _ModificadoPor = value; }
        }

        #endregion
    }


    /// <summary>
    /// Links one need to one material with a display name, an order, a covered flag, a state and
    /// the editor; it has no serialization attributes, unlike MaterialNecesidadDL, which carries
    /// the same two IDs plus the linked objects.
    /// </summary>
    public class NecesidadMaterialDL
    {
        int _idNecesidad;
        int _idMaterial;
        string _nombre;
        bool _cubierto;
        int _Orden;
        bool _NoBorrar;
        int _idTrafos;
        int _estado;
        string _modificadoPor;

        /// <summary>
        /// Leaves every field at its default: IDs, order and state 0, Cubierto false, strings null.
        /// </summary>
        public NecesidadMaterialDL()
        {

        }

        /// <summary>
        /// Browsable(false) hides the need ID from components that honour BrowsableAttribute, such
        /// as a property grid or a grid generating its columns automatically; code still reads and
        /// writes it normally.
        /// </summary>
        [Browsable(false)]
        public int ID_Necesidad
        {
            get
            {
                return this._idNecesidad;
            }
            set
            {
                this._idNecesidad = value;
            }
        }

        public int ID_Material
        {
            get
            {
                return this._idMaterial;
            }
            set
            {
                this._idMaterial = value;
            }
        }

        public string Nombre
        {
            get
            {
                return this._nombre;
            }
            set
            {
                this._nombre = value;
            }
        }

        /// <summary>
        /// Plain int, so an order that was never set reads as 0.
        /// </summary>
        public int Orden
        {
            get
            {
                return _Orden;
            }
            set
            {
                _Orden = value;
            }
        }

        public bool Cubierto
        {
            get
            {
                return this._cubierto;
            }
            set
            {
                this._cubierto = value;
            }
        }

        public int Estado
        {
            get
            {
                return this._estado;
            }
            set
            {
                this._estado = value;
            }
        }

        /// <summary>
        /// Indica la última persona en modificar la información.
        /// </summary>
        public string ModificadoPor
        {
            get
            {
                return this._modificadoPor;
            }
            set
            {
                this._modificadoPor = value;
            }
        }

    }

    /// <summary>
    /// Selection row for a material: ID, name, state and a Seleccionado flag that starts false for
    /// every new instance.
    /// </summary>
    public class NecesidadMaterialVentanaDL
    {
        int _idMaterial;
        string _Nombre;
        int _estado;
        bool _seleccionado;

        public NecesidadMaterialVentanaDL()
        {

        }

        public int ID_Material
        {
            get
            {
                return this._idMaterial;
            }
            set
            {
                this._idMaterial = value;
            }
        }

        public string Nombre
        {
            get
            {
                return this._Nombre;
            }
            set
            {
                this._Nombre = value;
            }
        }

        public int Estado
        {
            get
            {
                return this._estado;
            }
            set
            {
                this._estado = value;
            }
        }

        public bool Seleccionado
        {
            get
            {
                return this._seleccionado;
            }
            set
            {
                this._seleccionado = value;
            }
        }

    }

    /// <summary>
    /// Same shape as NecesidadMaterialVentanaDL but keyed by need ID; the two classes share no base
    /// type, so code handling both must treat them separately.
    /// </summary>
    public class NecesidadVentanaDL
    {
        int _idNecesidad;
        string _Nombre;
        int _estado;
        bool _seleccionado;

        public NecesidadVentanaDL()
        {

        }

        public int ID_Necesidad
        {
            get
            {
                return this._idNecesidad;
            }
            set
            {
                this._idNecesidad = value;
            }
        }

        public string Nombre
        {
            get
            {
                return this._Nombre;
            }
            set
            {
                this._Nombre = value;
            }
        }

        public int Estado
        {
            get
            {
                return this._estado;
            }
            set
            {
                this._estado = value;
            }
        }

        public bool Seleccionado
        {
            get
            {
                return this._seleccionado;
            }
            set
            {
                this._seleccionado = value;
            }
        }

    }

    #region Nuevas Clases

    /// <summary>
    /// Named point of a drawing; with IsReference set, a Punto held by more than one list is
    /// serialized once and referenced from the other places.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Punto
    {
        /// <summary>
        /// Public field, so it serializes under the name coordenada and can be changed directly
        /// without any property in between.
        /// </summary>
        [DataMember]
        public SFPoint coordenada;
        /// <summary>
        /// The empty-string initializer applies to objects built in code; DataContractSerializer
        /// does not run constructors or field initializers when it creates instances, so a
        /// deserialized point holds whatever name the data carried, or null if the member was
        /// absent.
        /// </summary>
        [DataMember]
        public string nombre = "";
        /// <summary>
        /// Parameterless form for the serializer and for code that fills fields afterwards;
        /// coordenada stays at the default of SFPoint.
        /// </summary>
        public Punto() { }
        /// <summary>
        /// Sets only the name; the coordinate has to be assigned separately.
        /// </summary>
        public Punto(string nombre)
        {
            this.nombre = nombre;
        }
    }
    
    /// <summary>
    /// Drawing attached to a material: its ID, owning material ID, name, insertion point as text, a
    /// characteristic flag, state, editor and point list. It derives from BaseViewModel, but none
    /// of the setters here call into it, so changing these properties sends no change notification
    /// from this class.
    /// </summary>
    [DataContract(IsReference = true)]
    public class PlanoDL : BaseViewModel
    {
        #region Variables Privadas
        private int _id;
        private int _id_material;
        private string _nombre;
        /// <summary>
        /// Insertion point held as a string, not an SFPoint, so its format is decided by whoever
        /// writes it and whoever parses it.
        /// </summary>
        private string _puntoInsercion;
        /// <summary>
        /// Marks the drawing as a characteristic one; nothing here limits how many drawings of one
        /// material carry the flag.
        /// </summary>
        private bool _planoCaracteristica;
        private string _modificadoPor;
        private int _estado;
        #endregion

        #region VariablesPublicas
        /// <summary>
        /// Obtiene o establece el ID del plano.
        /// </summary>
        [DataMember]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Obtiene o establece el ID del material al que corresponde el plano
        /// </summary>
        [DataMember]
        public int ID_Material
        {
            get { return _id_material; }
            set { _id_material = value; }
        }

        /// <summary>
        /// Obtiene o establece el nombre del plano
        /// </summary>
        [DataMember]
        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        /// <summary>
        /// Indica el punto de Inserción del plano
        /// </summary>
        [DataMember]
        public string PuntoInsercion
        {
            get { return _puntoInsercion; }
            set { _puntoInsercion = value; }
        }

        /// <summary>
        /// Indica si el plano es una característica.
        /// </summary>
        [DataMember]
        public bool PlanoCaracteristica
        {
            get { return _planoCaracteristica; }
            set { _planoCaracteristica = value; }
        }

        /// <summary>
        /// Obtiene o establece el estado en el que se encuentra el objeto.
        /// </summary>
        [DataMember]
        public int Estado
        {
            get
            {
                return _estado;
            }
            set
            {
                _estado = value;
            }
        }

        /// <summary>
        /// Indica la última persona en modificar la información.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        
        /// <summary>
        /// Lista de los puntos que componen el plano.
        /// </summary>
        [DataMember]
        public List<Punto> listPuntos = new List<Punto>();
        #endregion

        #region Constructores
        /// <summary>
        /// Creates an empty drawing in which only listPuntos is initialised, to an empty list, so
        /// points can be added without a null check; after deserialization the list is whatever the
        /// data held, because the serializer skips that initializer.
        /// </summary>
        public PlanoDL() { }
        #endregion
    }
    #endregion

    /// <summary>
    /// MaterialDL extended with one budget amount; every other member is inherited.
    /// </summary>
    public class PresupuestoMaterial_UI: MaterialDL
    {
        Decimal _importeMaterialPresupuesto;
        /// <summary>
        /// Decimal keeps base-10 amounts such as 0.10 exact, where double would store an
        /// approximation.
        /// </summary>
        [DataMember]
        public Decimal ImporteMaterialPresupuesto
        {
            get
            {
                return _importeMaterialPresupuesto;
            }
            set
            {
                // Returns before notifying when the value is unchanged, so setting 12.50 over
                // 12.50 raises nothing; decimal equality ignores scale, so 12.5 over 12.50 is also
                // skipped and the stored value keeps its old scale.
                if (_importeMaterialPresupuesto == value)
                    return;
                _importeMaterialPresupuesto = value;
                // Passes the property name as a string literal to the inherited
                // NotifyPropertyChanged; renaming the property without updating this literal would
                // notify under the old name.
                NotifyPropertyChanged("ImporteMaterialPresupuesto");
            }
        }
        
    }
    #endregion

    #region Estructura Necesidades
    /// <summary>
    /// Family level of the structure: it points up to its line through ID_Linea and holds its
    /// materials in Materiales.
    /// </summary>
    [DataContract(IsReference = true)]
    public class FamiliasDL
    {
        int _ID_Familia;
        int _ID_Linea;
        string _Nombre;
        /// <summary>
        /// Nullable, so a family can have no order at all, which is distinct from order 0; sorting
        /// code has to place null orders explicitly.
        /// </summary>
        int? _Orden;
        string _ModificadoPor;
        /// <summary>
        /// Not created by the constructor, so Materiales is null until a caller or the serializer
        /// assigns a list.
        /// </summary>
        List<MaterialDL> _lstMateriales;

        public FamiliasDL()
        {

        }

        /// <summary>
        /// Each property carries DataMember, so serialized member names are the property names,
        /// such as ID_Familia, rather than the field names.
        /// </summary>
        [DataMember]
        public int ID_Familia
        {
            get
            {
                return _ID_Familia;
            }
            set
            {
                _ID_Familia = value;
            }
        }

        [DataMember]
        public int ID_Linea
        {
            get
            {
                return _ID_Linea;
            }
            set
            {
                _ID_Linea = value;
            }
        }

        [DataMember]
        public string Nombre
        {
            get
            {
                return _Nombre;
            }
            set
            {
                _Nombre = value;
            }
        }

        [DataMember]
        public int? Orden
        {
            get
            {
                return _Orden;
            }
            set
            {
                _Orden = value;
            }
        }

        [DataMember]
        public string ModificadoPor
        {
            get
            {
                return _ModificadoPor;
            }
            set
            {
                _ModificadoPor = value;
            }
        }

        /// <summary>
        /// The setter stores the caller's list reference without copying, so later changes to that
        /// list are seen through this family too.
        /// </summary>
        [DataMember]
        public List<MaterialDL> Materiales
        {
            get
            {
                return _lstMateriales;
            }
            set
            {
                _lstMateriales = value;
            }
        }

    }
    /// <summary>
    /// Line level of the structure: it points up to its chapter through IDCapitulo and holds its
    /// families, giving a line, family, material nesting together with FamiliasDL.
    /// </summary>
    [DataContract(IsReference = true)]
    public class LineasDL
    {
        int _ID_Linea;
        int _ID_Capitulo;
        string _Nombre;
        int? _Orden;
        string _ModificadoPor;
        /// <summary>
        /// Not created by the constructor, so Familias is null until assigned.
        /// </summary>
        List<FamiliasDL> _lstFamilias;

        public LineasDL()
        {

        }

        /// <summary>
        /// Named IDLinea here but ID_Linea on FamiliasDL, so matching a family to its line compares
        /// two differently named properties.
        /// </summary>
        [DataMember]
        public int IDLinea
        {
            get
            {
                return _ID_Linea;
            }
            set
            {
                _ID_Linea = value;
            }
        }

        /// <summary>
        /// Links the line upward to its chapter by ID only; no chapter object is held.
        /// </summary>
        [DataMember]
        public int IDCapitulo
        {
            get
            {
                return _ID_Capitulo;
            }
            set
            {
                _ID_Capitulo = value;
            }
        }

        [DataMember]
        public string Nombre
        {
            get
            {
                return _Nombre;
            }
            set
            {
                _Nombre = value;
            }
        }

        /// <summary>
        /// Nullable like the family order, so a line may have no order.
        /// </summary>
        [DataMember]
        public int? Orden
        {
            get
            {
                return _Orden;
            }
            set
            {
                _Orden = value;
            }
        }

        [DataMember]
        public string ModificadoPor
        {
            get
            {
                return _ModificadoPor;
            }
            set
            {
                _ModificadoPor = value;
            }
        }

        /// <summary>
        /// The setter stores the given list reference, so the caller's list and this line share one
        /// instance.
        /// </summary>
        [DataMember]
        public List<FamiliasDL> Familias
        {
            get
            {
                return _lstFamilias;
            }
            set
            {
                _lstFamilias = value;
            }
        }

    }

    /// <summary>
    /// Link between a need and a material holding both the IDs and, optionally, the NecesidadDL,
    /// MaterialDL and MaterialesNoSustituiblesDL objects; nothing here ties IDMaterial or
    /// IdNecesidad to the linked objects, so setting one side does not update the other.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MaterialNecesidadDL
    {
        int _ID_Necesidad;
        int _ID_Material;
        int? _OrdenMaterial;
        bool _Cubierto;
        string _ModificadoPor;

        /// <summary>
        /// The linked objects are serialized along with the link; whether an instance shared
        /// between links is written once depends on those types' own contracts.
        /// </summary>
        NecesidadDL _NecesidadDL;
        MaterialDL _MaterialDL;
        MaterialesNoSustituiblesDL _MaterialesNoSustituiblesDL;

        public MaterialNecesidadDL()
        {

        }

        [DataMember]
        public int IdNecesidad
        {
            get
            {
                return _ID_Necesidad;
            }
            set
            {
                _ID_Necesidad = value;
            }
        }

        [DataMember]
        public int IDMaterial
        {
            get
            {
                return _ID_Material;
            }
            set
            {
                _ID_Material = value;
            }
        }
        /// <summary>
        /// Nullable order, so a link can exist without a position among the materials of its need.
        /// </summary>
        [DataMember]
        public int? OrdenMaterial
        {
            get
            {
                return _OrdenMaterial;
            }
            set
            {
                _OrdenMaterial = value;
            }
        }

        [DataMember]
        public bool Cubierto
        {
            get
            {
                return _Cubierto;
            }
            set
            {
                _Cubierto = value;
            }
        }

        [DataMember]
        public string ModificadoPor
        {
            get
            {
                return _ModificadoPor;
            }
            set
            {
                _ModificadoPor = value;
            }
        }

        [DataMember]
        public NecesidadDL NecesidadDL
        {
            get
            {
                return _NecesidadDL;
            }
            set
            {
                _NecesidadDL = value;
            }
        }

        [DataMember]
        public MaterialDL MaterialDL
        {
            get
            {
                return _MaterialDL;
            }
            set
            {
                _MaterialDL = value;
            }
        }

        [DataMember]
        public MaterialesNoSustituiblesDL MaterialesNoSustituiblesDL
        {
            get
            {
                return _MaterialesNoSustituiblesDL;
            }
            set
            {
                _MaterialesNoSustituiblesDL = value;
            }
        }

        /// <summary>
        /// Returns a new link with every field copied; the object initializer can write private
        /// fields because it runs inside the class. IDs, order, flag and editor are values or
        /// immutable strings, but the three linked objects are assigned by reference, so the copy
        /// and the original share the same NecesidadDL, MaterialDL and MaterialesNoSustituiblesDL,
        /// and a change to one of them shows through both. A field added to the class must also be
        /// added here or copies get its default.
        /// </summary>
        public MaterialNecesidadDL DeepCopy()
        {
            return new MaterialNecesidadDL()
            {
                _Cubierto = _Cubierto,
                _ID_Material = _ID_Material,
                _ID_Necesidad = _ID_Necesidad,

                _MaterialDL = _MaterialDL,
                _MaterialesNoSustituiblesDL = _MaterialesNoSustituiblesDL,
                _ModificadoPor = _ModificadoPor,
                _NecesidadDL = _NecesidadDL,
                _OrdenMaterial = _OrdenMaterial,

            };
        }

    }

    #endregion


    /// <summary>
    /// Has no fields or members beyond its constructor, so instances carry no data.
    /// </summary>
    public class EntidadResultadosTempDL
    {
        public EntidadResultadosTempDL()
        {
            
        }
    }
    /// <summary>
    /// Element of a material with a characteristic reference, text and numeric values, order,
    /// covered flag, position, editor and preferred order; apart from ID_Elemento and Cubierta
    /// every value type is nullable, so an absent value reads as null rather than 0.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ElementoDL : ICloneable
    {
        int _id_elemento;
        int? _id_material;
        int? _id_caracteristica;
        string _valorTxtCaracteristica;
        decimal? _valNumCaracteristica;
        int? _orden;
        bool _cubierta;
        string _modificadoPor;
        string _posicion;
        int? _ordenPreferente;

        /// <summary>
        /// The only non-nullable ID of the element; 0 until assigned.
        /// </summary>
        [DataMember]
        public int ID_Elemento
        {
            get { return _id_elemento; }
            set { _id_elemento = value; }
        }

        [DataMember]
        public int? ID_Material
        {
            get { return _id_material; }
            set { _id_material = value; }
        }

        [DataMember]
        public int? ID_Caracteristica
        {
            get { return _id_caracteristica; }
            set { _id_caracteristica = value; }
        }

        /// <summary>
        /// A characteristic value can be held as text, as a number, or both; nothing in this class
        /// decides which one applies.
        /// </summary>
        [DataMember]
        public string ValTXTCaracteristica
        {
            get { return _valorTxtCaracteristica; }
            set { _valorTxtCaracteristica = value; }
        }

        [DataMember]
        public decimal? ValNumCaracteristica
        {
            get { return _valNumCaracteristica; }
            set { _valNumCaracteristica = value; }
        }

        [DataMember]
        public int? Orden
        {
            get { return _orden; }
            set { _orden = value; }
        }

        [DataMember]
        public bool Cubierta
        {
            get { return _cubierta; }
            set { _cubierta = value; }
        }

        [DataMember]
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }

        [DataMember]
        public string Posicion
        {
            get { return _posicion; }
            set { _posicion = value; }
        }

        /// <summary>
        /// Nullable, so an element can have no preferred order, distinct from 0.
        /// </summary>
        [DataMember]
        public int? OrdenPreferente
        {
            get { return _ordenPreferente; }
            set { _ordenPreferente = value; }
        }

        /// <summary>
        /// ICloneable form; MemberwiseClone copies each field, and since every field is a value
        /// type, a nullable value type or an immutable string, the clone is independent of the
        /// original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Same result as Clone, typed as ElementoDL so callers need no cast.
        /// </summary>
        public ElementoDL ShallowCopy()
        {
            return (ElementoDL)this.MemberwiseClone();
        }

        /// <summary>
        /// Builds the copy field by field; with the current fields it gives the same result as
        /// ShallowCopy, but unlike MemberwiseClone any field added later stays at its default in
        /// the copy unless it is added to this initializer too.
        /// </summary>
        public ElementoDL DeepCopy()
        {
            return new ElementoDL()
            {
                _id_elemento =_id_elemento,
                _id_material=_id_material,
                _id_caracteristica=_id_caracteristica,
                _valorTxtCaracteristica=_valorTxtCaracteristica,
                _valNumCaracteristica=_valNumCaracteristica,
                _orden=_orden,
                _cubierta=_cubierta,
                _modificadoPor=_modificadoPor,
                _posicion=_posicion,
                _ordenPreferente=_ordenPreferente
            };
        }
    }

    /// <summary>
    /// Read-only from outside: the three properties have only getters, so values come from the
    /// three-argument constructor, e.g. arguments 5, 2 and a name give IDEntidad 5 and IDValor 2;
    /// the parameterless form leaves both IDs 0 and the name null.
    /// </summary>
    public class EntidadImagenValorDL
    {
        int _idEntidad;
        int _idValor;
        string _nombreImagen;

        public int IDEntidad
        {
            get
            {
                return _idEntidad;
            }
        }

        public int IDValor
        {
            get
            {
                return _idValor;
            }
        }

        public String NombreImagen
        {
            get
            {
                return _nombreImagen;
            }
        }

        public EntidadImagenValorDL()
        {
            
        }

        public EntidadImagenValorDL(int pIDEntidad, int pIDValor, string pNombreImagen)
        {
            _idEntidad = pIDEntidad;
            _idValor = pIDValor;
            _nombreImagen = pNombreImagen;
        }
    }

    /// <summary>
    /// Configurable entity with display settings (order, group, section, visibility, preferred
    /// value, numeric value, image flag, tooltip) and its type held twice, as the raw string and as
    /// an enum.
    /// </summary>
    public class EntidadDL
    {
        int _idEntidad;
        string _nombre;
        string _tipoEntidad;
        /// <summary>
        /// Kept in step with _tipoEntidad only by the constructors; the TipoEntidad and
        /// EnumTipoEntidad setters each change one field, so a caller setting the string afterwards
        /// must also set the enum, for example from GetTipoEntidad.
        /// </summary>
        Enums.TipoEntidadEnum _enumTipoEntidad;
        int _orden;
        int _idGrupo;
        bool _visiblePorDefecto;
        bool _visible;
        int _idSeccion;
        int _idValorPreferente;
        /// <summary>
        /// Set only by the twelve-argument constructor or its setter; the eleven-argument
        /// constructor leaves it 0.0.
        /// </summary>
        double _valorNumerico;
        bool _tieneImagen;
        String _tooltip;
        string _modificadoPor;

        public int IDEntidad
        {
            get
            {
                return _idEntidad;
            }
            set
            {
                _idEntidad = value;
            }
        }

        public String Nombre
        {
            get
            {
                return _nombre;
            }
            set
            {
                _nombre = value;
            }
        }

        public string TipoEntidad
        {
            get
            {
                return _tipoEntidad;
            }
            set
            {
                _tipoEntidad = value;
            }
        }

        public Enums.TipoEntidadEnum EnumTipoEntidad
        {
            get
            {
                return _enumTipoEntidad;
            }
            set
            {
                _enumTipoEntidad = value;
            }
        }

        public int Orden
        {
            get
            {
                return _orden;
            }
            set
            {
                _orden = value;
            }
        }

        public int IDGrupoEntidad
        {
            get
            {
                return _idGrupo;
            }
            set
            {
                _idGrupo = value;
            }
        }

        public int IDSeccionEntidad
        {
            get
            {
                return _idSeccion;
            }
            set
            {
                _idSeccion = value;
            }
        }

        /// <summary>
        /// Visible and VisiblePorDefecto are separate flags; changing Visible leaves the default
        /// untouched.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        public bool VisiblePorDefecto
        {
            get
            {
                return _visiblePorDefecto;
            }
            set
            {
                _visiblePorDefecto = value;
            }
        }

        /// <summary>
        /// Plain int, so a preferred value that was never given reads as 0.
        /// </summary>
        public int IDValorPreferente
        {
            get
            {
                return _idValorPreferente;
            }
            set
            {
                _idValorPreferente = value;
            }
        }

        public double ValorNumerico
        {
            get
            {
                return _valorNumerico;
            }
            set
            {
                _valorNumerico = value;
            }
        }

        public bool TieneImagen
        {
            get
            {
                return _tieneImagen;
            }
            set
            {
                _tieneImagen = value;
            }
        }

        public String Tooltip
        {
            get
            {
                return _tooltip;
            }
            set
            {
                _tooltip = value;
            }
        }

        /// <summary>
        /// Indica la última persona en modificar la información.
        /// </summary>
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }

        /// <summary>
        /// Leaves EnumTipoEntidad at the enum member with numeric value 0 and every other field at
        /// its default; when TipoEntidad is filled by hand the enum is not derived.
        /// </summary>
        public EntidadDL()
        {

        }

        /// <summary>
        /// Eleven-argument form without a numeric value; neither this nor the twelve-argument form
        /// sets ModificadoPor, which stays null.
        /// </summary>
        public EntidadDL(int pIdEntidad, string pNombre, string pTipoEntidad, int pOrden, int pIdGrupo, int pIdSeccion, bool pVisible, bool pVisiblePorDefecto, int pIdValorPreferente, bool pTieneImagen,String pTooltip)
        {
            _idEntidad = pIdEntidad;
            _nombre = pNombre;

            // Derives the enum from the raw string before storing the string; for example
            // "enumerado" gives Enumerador, while "Enumerado" or null give None.
            _enumTipoEntidad = this.GetTipoEntidad(pTipoEntidad);
            _tipoEntidad = pTipoEntidad;

            _orden = pOrden;
            _idSeccion = pIdSeccion;
            _idGrupo = pIdGrupo;
            _visible = pVisible;
            _visiblePorDefecto = pVisiblePorDefecto;
            _idValorPreferente = pIdValorPreferente;
            _tieneImagen = pTieneImagen;
            _tooltip = pTooltip;
        }

        /// <summary>
        /// Same as the form above with pValorNumerico added between pIdValorPreferente and
        /// pTieneImagen; the argument count selects between the two overloads.
        /// </summary>
        public EntidadDL(int pIdEntidad, string pNombre, string pTipoEntidad, int pOrden, int pIdGrupo, int pIdSeccion, bool pVisible, bool pVisiblePorDefecto, int pIdValorPreferente, double pValorNumerico , bool pTieneImagen, String pTooltip)
        {
            _idEntidad = pIdEntidad;
            _nombre = pNombre;

            _enumTipoEntidad = this.GetTipoEntidad(pTipoEntidad);
            _tipoEntidad = pTipoEntidad;

            _orden = pOrden;
            _idSeccion = pIdSeccion;
            _idGrupo = pIdGrupo;
            _visible = pVisible;
            _visiblePorDefecto = pVisiblePorDefecto;
            _idValorPreferente = pIdValorPreferente;
            _valorNumerico = pValorNumerico;
            _tieneImagen = pTieneImagen;
            _tooltip = pTooltip;
        }

        /// <summary>
        /// Exact, case-sensitive mapping of four type strings to the enum; any other text,
        /// including different casing, an empty string or null, falls to the default branch and
        /// yields None rather than throwing.
        /// </summary>
        public Enums.TipoEntidadEnum GetTipoEntidad(string tipoEntidad)
        {
            switch (tipoEntidad)
            {
                case "texto":
                    return Enums.TipoEntidadEnum.Texto;
                case "enumerado":
                    return Enums.TipoEntidadEnum.Enumerador;
                case "enumeradoTexto":
                    return Enums.TipoEntidadEnum.EnumeradoTexto;
                case "numerico":
                    return Enums.TipoEntidadEnum.Numerico;
                default:
                    return Enums.TipoEntidadEnum.None;
            }
        }
    }

    /// <summary>
    /// Error record holding an ID, the message text and the user it belongs to, with no validation
    /// of any of them.
    /// </summary>
    public class ErroresDL
    {
        int _id_error;
        string _error;
        string _usuario_error;

        public int ID
        {
            get
            {
                return _id_error;
            }
            set
            {
                _id_error = value;
            }
        }
        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
            }
        }
        public string Usuario_Error
        {
            get
            {
                return _usuario_error;
            }
            set
            {
                _usuario_error = value;
            }
        }

    }

    /// <summary>
    /// Pairs a relation ID with an entity ID and an entity name; the name is stored beside the ID
    /// and not checked against it.
    /// </summary>
    public class ERDL
    {
        int _id_relacion;
        int _id_entidad;
        string _entidad;

        public int ID_Relacion
        {
            get
            {
                return _id_relacion;
            }
            set
            {
                _id_relacion = value;
            }
        }

        public int ID_Entidad
        {
            get
            {
                return _id_entidad;
            }
            set
            {
                _id_entidad = value;
            }
        }

        public string Entidad
        {
            get
            {
                return _entidad;
            }
            set
            {
                _entidad = value;
            }
        }

    }

    /// <summary>
    /// Function definition with a name, comment, two flags, thirty-three numbered text parameter
    /// slots and the editor; unused slots stay null, and nothing here ties ParametrosNoFijos to how
    /// many slots are filled.
    /// </summary>
    public class FuncionDL
    {
        int _id;
        string _funcion;
        string _comentario;
        bool _visibleReglas;
        bool _parametrosNoFijos;
        /// <summary>
        /// Parameters are separate fields and properties rather than a collection, so code that
        /// works with a parameter number has to map it to the property name, e.g. 3 to Param3.
        /// </summary>
        string _param1;
        string _param2;
        string _param3;
        string _param4;
        string _param5;
        string _param6;
        string _param7;
        string _param8;
        string _param9;
        string _param10;
        string _param11;
        string _param12;
        string _param13;
        string _param14;
        string _param15;
        string _param16;
        string _param17;
        string _param18;
        string _param19;
        string _param20;
        string _param21;
        string _param22;
        string _param23;
        string _param24;
        string _param25;
        string _param26;
        string _param27;
        string _param28;
        string _param29;
        string _param30;
        string _param31;
        string _param32;
        string _param33;
        string _modificadoPor;

        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Funcion
        {
            get
            {
                return _funcion;
            }
            set
            {
                _funcion = value;
            }
        }

        public string Comentario
        {
            get
            {
                return _comentario;
            }
            set
            {
                _comentario = value;
            }
        }

        public bool VisibleReglas
        {
            get
            {
                return _visibleReglas;
            }
            set
            {
                _visibleReglas = value;
            }
        }

        public bool ParametrosNoFijos
        {
            get
            {
                return _parametrosNoFijos;
            }
            set
            {
                _parametrosNoFijos = value;
            }
        }

        public string Param1
        {
            get
            {
                return _param1;
            }
            set
            {
                _param1 = value;
            }
        }

        public string Param2
        {
            get
            {
                return _param2;
            }
            set
            {
                _param2 = value;
            }
        }

        public string Param3
        {
            get
            {
                return _param3;
            }
            set
            {
                _param3 = value;
            }
        }

        public string Param4
        {
            get
            {
                return _param4;
            }
            set
            {
                _param4 = value;
            }
        }

        public string Param5
        {
            get
            {
                return _param5;
            }
            set
            {
                _param5 = value;
            }
        }

        public string Param6
        {
            get
            {
                return _param6;
            }
            set
            {
                _param6 = value;
            }
        }

        public string Param7
        {
            get
            {
                return _param7;
            }
            set
            {
                _param7 = value;
            }
        }

        public string Param8
        {
            get
            {
                return _param8;
            }
            set
            {
                _param8 = value;
            }
        }

        public string Param9
        {
            get
            {
                return _param9;
            }
            set
            {
                _param9 = value;
            }
        }

        public string Param10
        {
            get
            {
                return _param10;
            }
            set
            {
                _param10 = value;
            }
        }

        public string Param11
        {
            get
            {
                return _param11;
            }
            set
            {
                _param11 = value;
            }
        }

        public string Param12
        {
            get
            {
                return _param12;
            }
            set
            {
                _param12 = value;
            }
        }

        public string Param13
        {
            get
            {
                return _param13;
            }
            set
            {
                _param13 = value;
            }
        }

        public string Param14
        {
            get
            {
                return _param14;
            }
            set
            {
                _param14 = value;
            }
        }

        public string Param15
        {
            get
            {
                return _param15;
            }
            set
            {
                _param15 = value;
            }
        }

        public string Param16
        {
            get
            {
                return _param16;
            }
            set
            {
                _param16 = value;
            }
        }

        public string Param17
        {
            get
            {
                return _param17;
            }
            set
            {
                _param17 = value;
            }
        }

        public string Param18
        {
            get
            {
                return _param18;
            }
            set
            {
                _param18 = value;
            }
        }

        public string Param19
        {
            get
            {
                return _param19;
            }
            set
            {
                _param19 = value;
            }
        }

        public string Param20
        {
            get
            {
                return _param20;
            }
            set
            {
                _param20 = value;
            }
        }

        public string Param21
        {
            get
            {
                return _param21;
            }
            set
            {
                _param21 = value;
            }
        }

        public string Param22
        {
            get
            {
                return _param22;
            }
            set
            {
                _param22 = value;
            }
        }

        public string Param23
        {
            get
            {
                return _param23;
            }
            set
            {
                _param23 = value;
            }
        }

        public string Param24
        {
            get
            {
                return _param24;
            }
            set
            {
                _param24 = value;
            }
        }

        public string Param25
        {
            get
            {
                return _param25;
            }
            set
            {
                _param25 = value;
            }
        }

        public string Param26
        {
            get
            {
                return _param26;
            }
            set
            {
                _param26 = value;
            }
        }

        public string Param27
        {
            get
            {
                return _param27;
            }
            set
            {
                _param27 = value;
            }
        }

        public string Param28
        {
            get
            {
                return _param28;
            }
            set
            {
                _param28 = value;
            }
        }

        public string Param29
        {
            get
            {
                return _param29;
            }
            set
            {
                _param29 = value;
            }
        }

        public string Param30
        {
            get
            {
                return _param30;
            }
            set
            {
                _param30 = value;
            }
        }

        public string Param31
        {
            get
            {
                return _param31;
            }
            set
            {
                _param31 = value;
            }
        }

        public string Param32
        {
            get
            {
                return _param32;
            }
            set
            {
                _param32 = value;
            }
        }

        public string Param33
        {
            get
            {
                return _param33;
            }
            set
            {
                _param33 = value;
            }
        }

        /// <summary>
        /// Indica la última persona en modificar la información.
        /// </summary>
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
    }

    /// <summary>
    /// Fuse data: ID, an integer type, minimum and actual voltage, minimum and actual power, and
    /// current, all stored as decimal without checks.
    /// </summary>
    public class Fusibles_DL
    {
        int _id;
        /// <summary>
        /// Type kept as an int code; its values are not named in this class.
        /// </summary>
        int _tipo;
        /// <summary>
        /// Each minimum sits beside its actual value, but nothing here checks that the minimum is
        /// not above the actual one.
        /// </summary>
        decimal _minimaTension;
        decimal _tension;
        decimal _minimaPotencia;
        decimal _potencia;
        decimal _corrienteFusible;
        string _modificadoPor;

        /// <summary>
        /// Indica el Id del fusible.
        /// </summary>
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Indica el tipo de los fusibles.
        /// </summary>
        public int Tipo
        {
            get
            {
                return _tipo;
            }
            set
            {
                _tipo = value;
            }
        }

        /// <summary>
        /// Indica el valor mínimo de tensión para el tipo de fusible.
        /// </summary>
        public decimal MinimaTension
        {
            get
            {
                return _minimaTension;
            }
            set
            {
                _minimaTension = value;
            }
        }

        /// <summary>
        /// Indica la tensión del fusible.
        /// </summary>
        public decimal Tension
        {
            get
            {
                return _tension;
            }
            set
            {
                _tension = value;
            }
        }

        /// <summary>
        /// Indica la mínima potencia del fusible.
        /// </summary>
        public decimal MinimaPotencia
        {
            get
            {
                return _minimaPotencia;
            }
            set
            {
                _minimaPotencia = value;
            }
        }

        /// <summary>
        /// Indica la potencia del fusible.
        /// </summary>
        public decimal Potencia
        {
            get
            {
                return _potencia;
            }
            set
            {
                _potencia = value;
            }
        }

        /// <summary>
        /// Indica la corriente del fusible.
        /// </summary>
        public decimal CorrienteFusible
        {
            get
            {
                return _corrienteFusible;
            }
            set
            {
                _corrienteFusible = value;
            }
        }

        public string ModificadoPor
        {
            get
            {
                return _modificadoPor;
            }
            set
            {
                _modificadoPor = value;
            }
        }
    }

    /// <summary>
    /// Display group of entities inside a section, with its order, visibility and editor; EntidadDL
    /// carries matching IDGrupoEntidad and IDSeccionEntidad values.
    /// </summary>
    public class GrupoDL
    {

        #region Atributos
        int _idGrupo;
        int _idSeccion;
        string _nombre;
        int _orden;
        bool _visible;
        string _modificadoPor;
        #endregion

        #region Métodos

        /// <summary>
        /// Identificador de la tabla tGruposEntidades
        /// </summary>
        public int IDGrupo
        {
            get
            {
                return _idGrupo;
            }
            set
            {
                _idGrupo = value;
            }
        }
        /// <summary>
        /// Identificador de la tabla tSeccionesEntidades
        /// </summary>
        public int IDSeccion
        {
            get
            {
                return _idSeccion;
            }
            set
            {
                _idSeccion = value;
            }
        }

        /// <summary>
        /// Nombre del grupo.
        /// </summary>
        public string Nombre
        {
            get
            {
                return _nombre;
            }
            set
            {
                _nombre = value;
            }
        }

        /// <summary>
        /// Orden de visualización del grupo
        /// </summary>
        public int Orden
        {
            get
            {
                return _orden;
            }
            set
            {
                _orden = value;
            }
        }
        /// <summary>
        /// Indica si el grupo es visible.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }
        /// <summary>
        /// Indica la última persona en modificar la información.
        /// </summary>
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves all fields at their defaults so properties can be set afterwards.
        /// </summary>
        public GrupoDL()
        {

        }
        /// <summary>
        /// Five-argument form that leaves ModificadoPor null; the six-argument form below also sets
        /// it.
        /// </summary>
        public GrupoDL(int pIdGrupo, int pIdSeccion, string pNombre, int pOrden, bool pVisible)
        {
            this._idGrupo = pIdGrupo;
            this._idSeccion = pIdSeccion;
            this._visible = pVisible;
            this._nombre = pNombre;
            this._orden = pOrden;
        }
        public GrupoDL(int pIdGrupo, int pIdSeccion, string pNombre, int pOrden, bool pVisible, string pModificadoPor)
        {
            this._idGrupo = pIdGrupo;
            this._idSeccion = pIdSeccion;
            this._visible = pVisible;
            this._nombre = pNombre;
            this._orden = pOrden;
            this._modificadoPor = pModificadoPor;
        }
        #endregion

    }

    /// <summary>
    /// One change-history entry: the kind of change, the table, row ID and field touched, old and
    /// new values as text, when, by whom, and a free note.
    /// </summary>
    public class HistoricoDL
    {
        int _id_historico;
        /// <summary>
        /// The summary on Tipo lists 'Borrar', 'Añadir' and 'Modificar', but the setter accepts any
        /// string, including null.
        /// </summary>
        string _tipo;
        string _tabla;
        /// <summary>
        /// Row ID in the table named by Tabla; together Tabla, ID and Campo locate the changed
        /// value.
        /// </summary>
        int _id;
        string _campo;
        /// <summary>
        /// Old and new values are strings whatever the column type, so numbers and dates arrive
        /// already formatted by whoever wrote the entry.
        /// </summary>
        string _valorOriginal;
        string _valorNuevo;
        /// <summary>
        /// DateTime is a value type, so an entry whose Fecha is never set reads as
        /// DateTime.MinValue.
        /// </summary>
        DateTime _fecha;
        string _usuario;
        string _observacion;


        /// <summary>
        /// ID Historico.
        /// </summary>
        public int ID_Historico
        {
            get
            {
                return _id_historico;
            }
            set
            {
                _id_historico = value;
            }
        }

        /// <summary>
        /// Tipo de Historico ('Borrar', 'Añadir', 'Modificar').
        /// </summary>
        public string Tipo
        {
            get
            {
                return _tipo;
            }
            set
            {
                _tipo = value;
            }
        }

        /// <summary>
        /// Tabla Historico.
        /// </summary>
        public string Tabla
        {
            get
            {
                return _tabla;
            }
            set
            {
                _tabla = value;
            }
        }

        /// <summary>
        /// ID de la tabla modificada.
        /// </summary>
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Campo modificado.
        /// </summary>
        public string Campo
        {
            get
            {
                return _campo;
            }
            set
            {
                _campo = value;
            }
        }

        /// <summary>
        /// Valor original de Caracteristica.
        /// </summary>
        public string ValorOriginal
        {
            get
            {
                return _valorOriginal;
            }
            set
            {
                _valorOriginal = value;
            }
        }

        /// <summary>
        /// Nuevo valor de Caracteristica. 
        /// </summary>
        public string ValorNuevo
        {
            get
            {
                return _valorNuevo;
            }
            set
            {
                _valorNuevo = value;
            }
        }

        /// <summary>
        /// Fecha del Historico.
        /// </summary>
        public DateTime Fecha
        {
            get
            {
                return _fecha;
            }
            set
            {
                _fecha = value;
            }
        }

        /// <summary>
        /// Usuario que ha realizado el movimiento.
        /// </summary>
        public string Usuario
        {
            get
            {
                return _usuario;
            }
            set
            {
                _usuario = value;
            }
        }

        /// <summary>
        /// Campo auxiliar para observaciones.
        /// </summary>
        public string Observacion
        {
            get
            {
                return _observacion;
            }
            set
            {
                _observacion = value;
            }
        }

    }

}
