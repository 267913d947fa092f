/*
 * Plain data classes that carry rows and selections between the program's layers. Nearly all of
 * their members are field-backed properties with no checks, so any value, null included, is stored
 * as given. Logic lives in three classes only. AnalisisCondicionExcluirEntidadesDL parses its
 * Condicion text into dictCondiciones. CaracteristicaDL copies itself shallowly or deeply.
 * MaterialCaracteristicaDL builds its deep copy on CaracteristicaDL.DeepCopy plus
 * MaterialDL.ShallowCopy. Classes marked DataContract(IsReference = true) expose only their
 * DataMember properties to DataContractSerializer, which writes a shared instance of such a class
 * once and restores it as one object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;


namespace NorveVia
{
    public class Actualizacion_DL
    {
        private int _id;
        private string _nombre;
        private byte[] _imagen;
        private string _formato;
        private string _tipo;
        /// <summary>
        /// Non-nullable like ID, so an unset version reads as 0 and can't be told apart from a real
        /// 0.
        /// </summary>
        private int _id_version;

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        /// <summary>
        /// The array is held by reference: the getter returns the same array that was set, so
        /// changing its bytes through any holder changes this object's image too.
        /// </summary>
        public byte[] Imagen
        {
            get { return _imagen; }
            set { _imagen = value; }
        }

        public string Formato
        {
            get { return _formato; }
            set { _formato = value; }
        }

        public string Tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }

        public int ID_Version
        {
            get { return _id_version; }
            set { _id_version = value; }
        }


    }

    /// <summary>
    /// Besides the bound properties, keeps dictCondiciones, a parsed form of Condicion that is
    /// refreshed only when CondicionesToDictionaryList runs; setting Condicion alone leaves the
    /// dictionary as it was.
    /// </summary>
    public class AnalisisCondicionExcluirEntidadesDL
    {
        private int _idCondicion;
        private int _idEntidad;
        private string _nombreEntidad;
        private string _condicion;
        private string _modificadoPor;
        private int _estado; 

        public int ID_Condicion
        {
            get { return _idCondicion; }
            set { _idCondicion = value; } 
        }

        /// <summary>
        /// Browsable(false) hides ID_Entidad from PropertyGrid and from grids that build their
        /// columns from component attributes, while the property stays readable and writable in
        /// code.
        /// </summary>
        [Browsable(false)]
        public int ID_Entidad
        {
            get { return _idEntidad; }
            set { _idEntidad = value; } 
        }

        public string Nombre_Entidad
        {
            get { return _nombreEntidad; }
            set { _nombreEntidad = value; } 
        }

        public string Condicion
        {
            get { return _condicion; }
            set { _condicion = value; }
        }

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
        
        
        /// <summary>
        /// A public field rather than a property, so data binding and Browsable don't see it; keys
        /// come from the first number of each Condicion pair and values from the second.
        /// </summary>
        public Dictionary<int, int> dictCondiciones = new Dictionary<int, int>();

        /// <summary>
        /// Rebuilds dictCondiciones from Condicion, which must be ';'-separated items, each
        /// wrapping "key,value" in one leading and one trailing character. For "(3,7);(5,1)", item
        /// "(3,7)" has length 5, so Substring(1, 3) gives "3,7", and the dictionary ends as {3→7,
        /// 5→1}. Clearing first makes repeated calls replace earlier results instead of adding to
        /// them.
        /// </summary>
        public void CondicionesToDictionaryList()
        {
            dictCondiciones.Clear();

            // A null Condicion throws NullReferenceException here. An empty string or a trailing
            // ';' yields an empty item, and Substring then throws ArgumentOutOfRangeException,
            // leaving any pairs parsed before it in the dictionary.
            foreach (var item in this._condicion.Split(';'))
            {
                // Only the two outer characters are dropped, whatever they are. A missing comma
                // leaves tmp with one element, so tmp[1] throws IndexOutOfRangeException; any
                // parts after the second are ignored.
                var tmp = item.Substring(1, item.Length - 2).Split(',');

                // Add throws ArgumentException on a key already present, so two items with the
                // same first number make the call fail; non-numeric text throws FormatException,
                // while surrounding whitespace is accepted by Convert.ToInt32.
                dictCondiciones.Add(Convert.ToInt32(tmp[0]), Convert.ToInt32(tmp[1]));
            }
        }

        

    }

    
    /// <summary>
    /// IsReference = true makes DataContractSerializer keep identity for this type: one
    /// CaracteristicaDL referenced from several places, or from a cycle, is written once and
    /// restored as a single instance.
    /// </summary>
    [DataContract(IsReference = true)]
    public class CaracteristicaDL : ICloneable
    {
      #region Propiedades
      private int _id_caracteristica;
      [DataMember]
      public int ID_Caracteristica
      {
          get { return _id_caracteristica; }
          set { _id_caracteristica = value; } 
      }

      private string _nombre;
      [DataMember]
      public string Nombre_Caracteristica
      {
          get { return _nombre; }
          set { _nombre = value; } 
      }

      /// <summary>
      /// Nullable, so an order that was never set stays null, unlike ID_Caracteristica, which
      /// defaults to 0.
      /// </summary>
      private int? _orden;
      [DataMember]
      public int? Orden_Caracteristica
      {
          get { return _orden; }
          set { _orden = value; } 
      }


      private string _modificadoPor;
      [DataMember]
      public string ModificadoPor
      {
          get { return _modificadoPor; }
          set { _modificadoPor = value; }
      }


      /// <summary>
      /// The list isn't created here; it is null until assigned, and DeepCopy keeps that null.
      /// </summary>
      private List<ElementoDL> _elementos;
      [DataMember]
      public List<ElementoDL> Elementos
      {
          get { return _elementos; }
          set { _elementos = value; } 
      }

      private ElementoDL _elementoAsignado;
      [DataMember]
      public ElementoDL ElementoAsignado
      {
          get { return _elementoAsignado; }
          set { _elementoAsignado = value; } 
      }
#endregion Propiedades

#region Copy
        /// <summary>
        /// Shallow copy: the new object shares the original's Elementos list and ElementoAsignado
        /// instance, so adding to the copy's list or editing its assigned element also changes the
        /// original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        } 

        /// <summary>
        /// Builds a separate copy. Scalar fields are copied, ElementoAsignado and each list item go
        /// through ElementoDL.DeepCopy, and a new list is created, so the copy's list can change
        /// without touching the original's. A null list or a null ElementoAsignado stays null in
        /// the copy; a null entry inside the list throws NullReferenceException.
        /// </summary>
        public CaracteristicaDL DeepCopy()
        {
            CaracteristicaDL c = new CaracteristicaDL();
            c._id_caracteristica = this._id_caracteristica;
            c._nombre = this._nombre;
            c._orden = this._orden;
            c._modificadoPor       = this._modificadoPor;
            c._elementoAsignado    = this._elementoAsignado != null ? this._elementoAsignado.DeepCopy() : null;

            if (this._elementos != null)
            {
                c._elementos        = new List<ElementoDL>();
                // Iterates a ToList snapshot of the source and appends in the same order, so the
                // copy's items match the original's positions.
                this._elementos.ToList().ForEach(item => { c._elementos.Add(item.DeepCopy()); });
            }

            return c;
        }

        /// <summary>
        /// This explicit implementation is what a call through an ICloneable reference reaches; it
        /// makes the same shallow MemberwiseClone as the public Clone, and the cast doesn't change
        /// the result.
        /// </summary>
        object ICloneable.Clone()
        {
            return (CaracteristicaDL)this.MemberwiseClone();
        }
        #endregion Copy
}

    /// <summary>
    /// Describe CapitulosDL
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class CapitulosDL : BaseViewModel
    {
        #region Propiedades

        /// <summary>
        /// ID_Capitulo
        /// </summary>
        private int _ID_Capitulo;
        /// <summary>
        /// DataMember without a Name serializes under the property name, so the wire name is
        /// IDCapitulo, not the field's spelling.
        /// </summary>
        [DataMember]
        public int IDCapitulo
        {
            get { return _ID_Capitulo; }
            set
            {
                _ID_Capitulo = value;
            }
        }

        /// <summary>
        /// Nombre
        /// </summary>
        private string _Nombre;
        [DataMember]
        public string Nombre
        {
            get { return _Nombre; }
            set { _Nombre = value; }
        }

        /// <summary>
        /// Orden
        /// </summary>
        private int? _Orden;
        [DataMember]
        public int? Orden
        {
            get { return _Orden; }
            set { _Orden = value; }
        }

        /// <summary>
        /// ModificadoPor        
        /// </summary>
        private string _ModificadoPor;
        [DataMember]
        public string ModificadoPor
        {
            get { return _ModificadoPor; }
            set { _ModificadoPor = value; }
        }

        /// <summary>
        /// lstLineas   
        /// </summary>       
        private List<LineasDL> _lstLineas;
        /// <summary>
        /// Not created here: Lineas is null until a list is assigned.
        /// </summary>
        [DataMember]
        public List<LineasDL> Lineas
        {
            get { return _lstLineas; }
            set { _lstLineas = value; }
        }

        #endregion Propiedades
    }
    /// <summary>
    /// Tabla cruzada conecta_con
    /// </summary>
    public class Conecta_con
    {
        /// <summary>
        /// Two necesidad ids, each with its own Punto string; with no initializers, the ids start
        /// at 0 and the points at null.
        /// </summary>
        private int _id_necesidad1 ;
        public int Id_necesidad1
        {
            get { return _id_necesidad1; }
            set { _id_necesidad1 = value; }
        }

        private string _punto1;
        public string Punto1
        {
            get { return _punto1; }
            set { _punto1 = value; }
        }
        private int _id_necesidad2;
        public int Id_necesidad2
        {
            get { return _id_necesidad2; }
            set { _id_necesidad2 = value; }
        }

        private string _punto2;
        public string Punto2
        {
            get { return _punto2; }
            set { _punto2 = value; }
        }
    }

    /// <summary>
    /// Tabla cruzada consta_de
    /// </summary>
    public class Consta_de
    {
        /// <summary>
        /// Parent id, child id and Orden are all plain ints, so a row that was never filled reads
        /// as 0, 0, 0.
        /// </summary>
        private int _necesidadPadre ;
        public int NecesidadPadre
        {
            get { return _necesidadPadre; }
            set { _necesidadPadre = value; }
        }

        private int _necesidadHija;
        public int NecesidadHija
        {
            get { return _necesidadHija; }
            set { _necesidadHija = value; }
        }

        private int _orden;
        public int Orden
        {
            get { return _orden; }
            set { _orden = value; }
        }
    }

    //Clase de datos para tabla DocumentosTexto
    public class DocumentoTexto_DL
    {
        /// <summary>
        /// Both ids default to 0 on a new instance and accept any value, negative ones included.
        /// </summary>
        private int _ID_Documento;
        public int ID_Documento
        {
            get { return _ID_Documento; }
            set { _ID_Documento = value; }
        }

        private int _ID_Texto;
        public int ID_Texto
        {
            get { return _ID_Texto; }
            set { _ID_Texto = value; }
        }

        private string _Documento;
        public string Documento
        {
            get { return _Documento; }
            set { _Documento = value; }
        }

        private string _ModificadoPor;
        public string ModificadoPor
        {
            get { return _ModificadoPor; }
            set { _ModificadoPor = value; }
        }

        private int _Estado;
        public int Estado
        {
            get { return _Estado; }
            set { _Estado = value; }
        }

        //bool indica si ese documento esta seleccionado o no
        private bool _Seleccionado;
        public bool Seleccionado
        {
            get { return _Seleccionado; }
            set { _Seleccionado = value; }
        }
    }

    /// <summary>
    /// Describe EsquemasMateriales
    /// </summary>
    public class EsquemasMateriales
    {
         
        /// <summary>
        /// ID        
        /// </summary>
        private int _ID;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// ID_Material
        /// </summary>
        private int? _ID_Material;

        /// <summary>
        /// Nullable here, while EsquemaDL.ID_Material is a plain int, so moving a value from this
        /// class into EsquemaDL needs a choice for null.
        /// </summary>
        public int? ID_Material
        {
            get { return _ID_Material; }
            set { _ID_Material = value; }
        }

        /// <summary>
        /// Esquema
        /// </summary>
        private string _Esquema;

        public string Esquema
        {
            get { return _Esquema; }
            set { _Esquema = value; }
        }

        /// <summary>
        /// ModificadoPor        
        /// </summary>
        private string _ModificadoPor;

        public string ModificadoPor
        {
            get { return _ModificadoPor; }
            set { _ModificadoPor = value; }
        }

       
    }

    #region Class MaterialConexionATierraDL

    /// <summary>
    /// Class MaterialConexionATierraDL
    /// </summary>
    public class MaterialConexionATierraDL
    {
        /// <summary>
        /// ID_Material  
        /// </summary>
        private int _ID_Material;

        public int ID_Material
        {
            get { return _ID_Material; }
            set { _ID_Material = value; }
        }

        /// <summary>
        /// Picas       
        /// </summary>
        private int _Picas;

        /// <summary>
        /// Plain int, so an unset count reads as 0 rather than null.
        /// </summary>
        public int Picas
        {
            get { return _Picas; }
            set { _Picas = value; }
        }

        /// <summary>
        /// Profundidad    
        /// </summary>
        private decimal? _Profundidad;


        /// <summary>
        /// The decimal? values keep exact decimal digits, and null means no value was given, which
        /// differs from 0.
        /// </summary>
        public decimal? Profundidad
        {
            get { return _Profundidad; }
            set { _Profundidad = value; }
        }

        /// <summary>
        /// Kr   
        /// </summary>
        private decimal? _Kr;
        public decimal? Kr
        {
            get { return _Kr; }
            set { _Kr = value; }
        }

        /// <summary>
        /// Kc    
        /// </summary>
        private decimal? _Kc;
        public decimal? Kc
        {
            get { return _Kc; }
            set { _Kc = value; }
        }

        /// <summary>
        /// Kp         
        /// </summary>
        private decimal? _Kp;
        public decimal? Kp
        {
            get { return _Kp; }
            set { _Kp = value; }
        }

        /// <summary>
        /// Kp_a_t
        /// </summary>
        private decimal? _Kp_a_t;
        public decimal? Kp_a_t
        {
            get { return _Kp_a_t; }
            set { _Kp_a_t = value; }
        }

        /// <summary>
        /// Kp_t_t
        /// </summary>
        private decimal? _Kp_t_t;
        public decimal? Kp_t_t
        {
            get { return _Kp_t_t; }
            set { _Kp_t_t = value; }
        }


        /// <summary>
        /// Xedificio
        /// </summary>
        private int? _Xedificio;

        public int? Xedificio
        {
            get { return _Xedificio; }
            set { _Xedificio = value; }
        }

        /// <summary>
        /// Yedificio
        /// </summary>
        private int? _Yedificio;
        public int? Yedificio
        {
            get { return _Yedificio; }
            set { _Yedificio = value; }
        }

        /// <summary>
        /// Xelectrodo
        /// </summary>
        private int _Xelectrodo;
        /// <summary>
        /// The only coordinate declared as a plain int: it reads 0 when unset, while Xedificio,
        /// Yedificio and Yelectrodo read null.
        /// </summary>
        public int Xelectrodo
        {
            get { return _Xelectrodo; }
            set { _Xelectrodo = value; }
        }

        /// <summary>
        /// Yelectrodo
        /// </summary>
        private int? _Yelectrodo;

        public int? Yelectrodo
        {
            get { return _Yelectrodo; }
            set { _Yelectrodo = value; }
        }


        /// <summary>
        /// ModificadoPor       
        /// </summary>
        private string _ModificadoPor;
        public string ModificadoPor
        {
            get { return _ModificadoPor; }
            set { _ModificadoPor = value; }
        }
    }

    #endregion Class MaterialConexionATierraDL

    /// <summary>
    /// Unlike the DataContract classes here, it carries no serialization attributes; ids, display
    /// texts, Estado and the Seleccionado flag are all plain properties.
    /// </summary>
    public class MaterialElementoVentanaDL
    {
        private int _idMaterial;
        private int _idElemento;
        private string _ValTXTCaracteristica;
        private string _Nombre;
        private string _NombreCaracteristica;
        private int _estado;
        private bool _seleccionado;
                
        public int ID_Material
        {
            get { return _idMaterial; }
            set { _idMaterial = value; }
        }

        public int ID_Elemento
        {
            get { return _idElemento; }
            set { _idElemento = value; }
        }

        public string ValTXTCaracteristica
        {
            get { return _ValTXTCaracteristica; }
            set { _ValTXTCaracteristica = value; }
        }

        public string Nombre
        {
            get { return _Nombre; }
            set { _Nombre = value; }
        }
        
        public string Nombre_Caracteristica
        {
            get { return _NombreCaracteristica; }
            set { _NombreCaracteristica = value; } 
        }

        public int Estado
        {
            get { return _estado; }
            set { _estado = value; }
        }

        public bool Seleccionado
        {
            get { return _seleccionado; }
            set { _seleccionado = value; }
        }
    }
    /// <summary>
    /// Describe PosicionTrafoDL
    /// </summary>
    [DataContract(IsReference = true)]
    public class PosicionTrafoDL
    {

        #region Propiedades

        private int _ID;
        [DataMember]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; } 
        }

        /// <summary>
        /// Nullable, so a position may have no necesidad, while ID and Estado always hold a number.
        /// </summary>
        private int? _ID_Necesidad;
        [DataMember]
        public int? ID_Necesidad
        {
            get { return _ID_Necesidad; }
            set { _ID_Necesidad = value; } 
        }

        private int? _Posicion;
        [DataMember]
        public int? Posicion
        {
            get { return _Posicion; }
            set { _Posicion = value; } 
        }

        private int _Estado;

        [DataMember]
        public int Estado
        {
            get { return _Estado; }
            set { _Estado = value; } 
        }
        [DataMember]
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        /// <summary>
        /// Starts as an empty string on a new instance, but DataContractSerializer doesn't run
        /// field initializers when it deserializes, so incoming data without ModificadoPor leaves
        /// it null.
        /// </summary>
        private string _modificadoPor=string.Empty;

        #endregion Propiedades
    }
    /// <summary>
    /// ID_elemento and ID_caracteristica are nullable, so a row can lack either, while the
    /// material, necesidad and linea ids default to 0.
    /// </summary>
    public class TempElementosMateriales
    {
        #region Definición de Parámetros
        private int _id_material;
        public int ID_material
        {
            get { return _id_material; }
            set { _id_material = value; } 
        }

        private int? _id_elemento;
        public int? ID_elemento
        {
            get { return _id_elemento; }
            set { _id_elemento = value; } 
        }

        private int _id_necesidad;
        public int ID_necesidad
        {
            get { return _id_necesidad; }
            set { _id_necesidad = value; } 
        }

        private int? _id_caracteristica;
        public int? ID_caracteristica
        {
            get { return _id_caracteristica; }
            set { _id_caracteristica = value; } 
        }

        private int _id_linea;
        public int ID_linea
        {
            get { return _id_linea; }
            set { _id_linea = value; }
        }

        #endregion
    }
    /// <summary>
    /// Inherits every Propiedad member and adds ID_Necesidad, so an instance can be passed where a
    /// Propiedad is expected and still carry its necesidad id.
    /// </summary>
    public class NecesidadPropiedades :Propiedad
    {

        #region Propiedades

        /// <summary>
        /// ID_Necesidad
        /// </summary>
        private int _ID_Necesidad;
        public int ID_Necesidad
        {
            get { return _ID_Necesidad; }
            set { _ID_Necesidad = value; }
        }

        #endregion Propiedades
    
    }
    public class Propiedad
    {
        #region Propiedades

        private int _ID_PropiedadElemento;
        public int ID_PropiedadElemento
        {
            get { return _ID_PropiedadElemento; }
            set { _ID_PropiedadElemento = value; }
        }

        private int? _ID_PropiedadGeneral;
        public int? ID_PropiedadGeneral
        {
            get { return _ID_PropiedadGeneral; }
            set { _ID_PropiedadGeneral = value; }
        }

        private int? _ID_Material;
        public int? ID_Material
        {
            get { return _ID_Material; }
            set { _ID_Material = value; }
        }

        private int? _ID_Elemento;
        public int? ID_Elemento
        {
            get { return _ID_Elemento; }
            set { _ID_Elemento = value; }
        }

        /// <summary>
        /// A value may be held as text here, as a number in ValorNumericoPropiedad, or both;
        /// nothing in the class keeps the two in step.
        /// </summary>
        private string _ValorPropiedad;
        public string ValorPropiedad
        {
            get { return _ValorPropiedad; }
            set { _ValorPropiedad = value; }
        }

        private decimal? _ValorNumericoPropiedad;
        public decimal? ValorNumericoPropiedad
        {
            get { return _ValorNumericoPropiedad; }
            set { _ValorNumericoPropiedad = value; }
        }

        private int? _OrdenPropiedad;
        public int? OrdenPropiedad
        {
            get { return _OrdenPropiedad; }
            set { _OrdenPropiedad = value; }
        }
        private string _modificadoPor;
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion Propiedades
    }
    /// <summary>
    /// Reference-preserving data contract whose ids and most flags are nullable; NoBorrar is bool?,
    /// so it has an unset state besides true and false.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MaterialesNoSustituiblesDL
    {
     #region Propiedades
        private int _ID_MaterialesNoSustituibles;
        [DataMember]
        public int ID_MaterialesNoSustituibles
        {
            get { return _ID_MaterialesNoSustituibles; }
            set { _ID_MaterialesNoSustituibles = value; } 
        }

        private int? _ID_MaterialEdificio;
        [DataMember]
        public int? ID_MaterialEdificio
        {
            get { return _ID_MaterialEdificio; }
            set { _ID_MaterialEdificio = value; } 
        }

        /// <summary>
        /// The non-ASCII name is also the data member name written by DataContractSerializer.
        /// </summary>
        private bool _Añadir;
        [DataMember]
        public bool Añadir
        {
            get { return _Añadir; }
            set { _Añadir = value; } 
        }

        private int? _ID_Familia;
        [DataMember]
        public int? ID_Familia
        {
            get { return _ID_Familia; }
            set { _ID_Familia = value; } 
        }

        private int? _tipoAparamenta;
        [DataMember]
        public int? TipoAparamenta
        {
            get { return _tipoAparamenta; }
            set { _tipoAparamenta = value; }
        }
        
        private int? _ID_Material;
        [DataMember]
        public int? ID_Material
        {
            get { return _ID_Material; }
            set { _ID_Material = value; } 
        }

        private int? _ID_Necesidad;
        [DataMember]
        public int? ID_Necesidad
        {
            get { return _ID_Necesidad; }
            set { _ID_Necesidad = value; } 
        }

        private bool _NoSustituible;
        [DataMember]
        public bool NoSustituible
        {
            get { return _NoSustituible; }
            set { _NoSustituible = value; } 
        }

        private int? _TipoCentro;
        [DataMember]
        public int? TipoCentro
        {
            get { return _TipoCentro; }
            set { _TipoCentro = value; } 
        }

        private int? _NumTrafos;
        [DataMember]
        public int? NumTrafos
        {
            get { return _NumTrafos; }
            set { _NumTrafos = value; } 
        }

        private int? _ID_Linea;
        [DataMember]
        public int? ID_Linea
        {
            get { return _ID_Linea; }
            set { _ID_Linea = value; } 
        }

        private bool? _NoBorrar;
        [DataMember]
        public bool? NoBorrar
        {
            get { return _NoBorrar; }
            set { _NoBorrar = value; } 
        }
        /// <summary>
        /// Empty on construction but null after deserializing data that omits it, as field
        /// initializers don't run then.
        /// </summary>
        private string _modificadoPor=string.Empty;
        [DataMember]
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
#endregion Propiedades
    }
    /// <summary>
    /// Describe MaterialCaracteristicaDL
    /// </summary>
    [DataContract(IsReference = true)]
    public class MaterialCaracteristicaDL : ICloneable
    {        
        #region Propiedades

        /// <summary>
        /// ID_Caracteristica
        /// </summary>
        private int _idCaracteristica;
        [DataMember]
        public int ID_Caracteristica
        {
            get { return _idCaracteristica; }
            set { _idCaracteristica = value; }
        }

        /// <summary>
        /// ID_Material
        /// </summary>
        private int _idMaterial;
        [DataMember]
        public int ID_Material
        {
            get { return _idMaterial; }
            set { _idMaterial = value; }
        }
        /// <summary>
        /// Nombre
        /// </summary>
        private string _nombreMaterial;
        [DataMember]
        public string Nombre
        {
            get { return _nombreMaterial; }
            set { _nombreMaterial = value; }
        }

        /// <summary>
        /// Modificado Por
        /// </summary>
        private string _ModificadoPor;
        /// <summary>
        /// Browsable(false) with DataMember: hidden from property grids yet still serialized.
        /// </summary>
        [Browsable(false), DataMember]
        public string ModificadoPor
        {
            get { return _ModificadoPor; }
            set { _ModificadoPor = value; }
        }

        /// <summary>
        /// Estado
        /// </summary>
        private int _estado;
        [DataMember]
        public int Estado
        {
            get { return _estado; }
            set { _estado = value; }
        }

        /// <summary>
        /// Caracteristica
        /// </summary>
        private CaracteristicaDL _caracteristica;
        [Browsable(false), DataMember]
        public CaracteristicaDL Caracteristica
        {
            get { return _caracteristica; }
            set { _caracteristica = value; }
        }

        /// <summary>
        /// Material
        /// </summary>
        private MaterialDL _material;
        [Browsable(false), DataMember]
        public MaterialDL Material
        {
            get { return _material; }
            set { _material = value; }
        }

        #endregion Propiedades
        #region copy
        /// <summary>
        /// Copia simple del objeto
        /// </summary>
        public object Clone()
        {
            // Shallow: the copy shares the same Caracteristica and Material objects with the
            // original.
            return this.MemberwiseClone();
        } 

        /// <summary>
        /// Copia en profundidad del objeto
        /// </summary>
        public MaterialCaracteristicaDL DeepCopy()
        {
            // Dereferences both Caracteristica and Material, so either being null throws
            // NullReferenceException. Caracteristica gets a full CaracteristicaDL.DeepCopy, while
            // Material goes through MaterialDL.ShallowCopy; every value is assigned through the
            // property setters.
            return new MaterialCaracteristicaDL
            {
                Caracteristica = this.Caracteristica.DeepCopy(),
                Material       = this.Material.ShallowCopy(),
                Estado         = this.Estado,
                ID_Caracteristica = this.ID_Caracteristica,
                ID_Material    = this.ID_Material,
                Nombre         = this.Nombre,
                ModificadoPor  = this.ModificadoPor
            };
        } 
        #endregion copy
    }
    /// <summary>
    /// Like EsquemasMateriales, but ID_Material is a plain int, an Estado is added, and the class
    /// is a reference-preserving data contract.
    /// </summary>
    [DataContract(IsReference = true)]
    public class EsquemaDL
    {
        #region Propiedades
        private int _id;
        [DataMember]
        public int ID
        {
            get { return _id; }
            set { _id = value; } 
        }

        private int _id_material;
        [DataMember]
        public int ID_Material
        {
            get { return _id_material; }
            set { _id_material = value; } 
        }

        private string _esquema;
        [DataMember]
        public string Esquema
        {
            get { return _esquema; }
            set { _esquema = value; } 
        }

        private int _estado;
        [DataMember]
        public int Estado
        {
            get { return _estado; }
            set { _estado = value; } 
        }

        private string _modificadoPor;
        /// <summary>
        /// Hidden from property grids but still serialized, since DataMember is also present.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public string ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }

        #endregion Propiedades
    }
}
