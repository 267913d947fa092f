/*
 * Plain data holders for entity values, users, statistics and versions. Each class keeps private
 * fields behind get/set properties. Several constructors fill only some fields and leave the rest
 * at their type defaults of null, zero or false. ValorPosibleDL is the only class with behaviour
 * of its own, through its ToString override.
 */
using System;
using ObsaVio;


namespace NorveVia
{
    /// <summary>
    /// Pairs an entity id and a preferred-value id with a value held both as text and as a number.
    /// The two forms are separate fields and are not kept in step with each other.
    /// </summary>
    public class TVPEntidadValorDL
    {
        #region Propiedades

        private int _idEntidad;
        private Int32 _idValorPreferente;
        private string _tipoEntidad;
        private String _valor;
        private Double _valorNumerico;

        public int IDEntidad
        {
            get { return _idEntidad; }
            set { _idEntidad = value; }
        }

        public Int32 IDValorPreferente
        {
            get { return _idValorPreferente; }
            set { _idValorPreferente = value; }
        }

        public String Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }

        public Double ValorNumerico
        {
            get { return _valorNumerico; }
            set { _valorNumerico = value; }
        }
        #endregion
        #region constructores DL
        /// <summary>
        /// Leaves both ids at 0, Valor null and ValorNumerico 0.
        /// </summary>
        public TVPEntidadValorDL()
        {
        }
        /// <summary>
        /// Sets only the two ids. Valor stays null and ValorNumerico stays 0, which looks the same
        /// as a real numeric value of zero.
        /// </summary>
        public TVPEntidadValorDL(int pIdEntidad, Int32 pIdValorPreferente)
        {
            _idEntidad = pIdEntidad;
            _idValorPreferente = pIdValorPreferente;
        }
        /// <summary>
        /// Sets all four exposed fields at once.
        /// </summary>
        public TVPEntidadValorDL(int pIdEntidad, Int32 pIdValorPreferente, String pValor, Double pValorNumerico)
        {
            _idEntidad = pIdEntidad;
            _idValorPreferente = pIdValorPreferente;
            _valor = pValor;
            _valorNumerico = pValorNumerico;
        }
        #endregion
    }
    /// <summary>
    /// Carries two entities side by side. The target entity has an id, a preferred-value id and a
    /// numeric value; the second entity has an id, a preferred-value id, text and a number. The
    /// target side has no text value.
    /// </summary>
    public class TVPEntidadRelacionesQueryCacheDL
    {
        #region Propiedades

        private int _idEntidadObjetivo;
        private Int32 _idValorPreferenteEntidadObjetivo;
        private double _valorNumericoEntidadObjetivo;

        private int _idEntidad;
        private Int32 _idValorPreferente;
        private String _valor;
        private Double _valorNumerico;

        public int IDEntidadObjetivo
        {
            get { return _idEntidadObjetivo; }
            set { _idEntidadObjetivo = value; }
        }

        public Int32 IDValorPreferenteEntidadObjetivo
        {
            get { return _idValorPreferenteEntidadObjetivo; }
            set { _idValorPreferenteEntidadObjetivo = value; }
        }

        public double ValorNumericoEntidadObjetivo
        {
            get { return _valorNumericoEntidadObjetivo; }
            set { _valorNumericoEntidadObjetivo = value; }
        }

        public int IDEntidad
        {
            get { return _idEntidad; }
            set { _idEntidad = value; }
        }

        public Int32 IDValorPreferente
        {
            get { return _idValorPreferente; }
            set { _idValorPreferente = value; }
        }

        public String Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }

        public Double ValorNumerico
        {
            get { return _valorNumerico; }
            set { _valorNumerico = value; }
        }
        #endregion
        #region constructores DL
        public TVPEntidadRelacionesQueryCacheDL()
        {
        }

        /// <summary>
        /// Takes the three target values first and the four values of the second entity after them,
        /// in the same order as the fields.
        /// </summary>
        public TVPEntidadRelacionesQueryCacheDL(int pIdEntidadObjetivo, Int32 pIdValorPreferenteEntidadObjetivo, double pValorNumericoEntidadObjetivo,
                                                int pIdEntidad, Int32 pIDValorPreferente, String pValor, Double pValorNumerico)
        {
            _idEntidadObjetivo = pIdEntidadObjetivo;
            _idValorPreferenteEntidadObjetivo = pIdValorPreferenteEntidadObjetivo;
            _valorNumericoEntidadObjetivo = pValorNumericoEntidadObjetivo;

            _idEntidad = pIdEntidad;
            _idValorPreferente = pIDValorPreferente;
            _valor = pValor;
            _valorNumerico = pValorNumerico;
        }
        #endregion
    }
    /// <summary>
    /// Wraps a single integer id. Its only constructor requires the id, so an instance cannot be
    /// created without one.
    /// </summary>
    public class TVPIntegerDL
    {
        #region Propiedades
        private int _Id;

        public int ID
        {
            get { return _Id; }
            set { _Id = value; }
        }
        #endregion
        #region constructores DL
        public TVPIntegerDL(int pId)
        {
            _Id = pId;
        }
        #endregion
    }
    /// <summary>
    /// Holds a user's id, names, login, password and ModificadoPor. The only constructor sets
    /// nothing, so every field starts as null or 0 until assigned.
    /// </summary>
    public class UsuarioDL
    {
        #region Propiedades

        private int _id_usuario;
        private String _nombre;
        private String _apellidos;
        private String _login;
        private String _contraseña;
        private String _modificadoPor;

        public int ID_Usuario
        {
            get { return _id_usuario; }
            set { _id_usuario = value; }
        }

        public String Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public String Apellidos
        {
            get { return _apellidos; }
            set { _apellidos = value; }
        }

        public String Login
        {
            get { return _login; }
            set { _login = value; }
        }

        /// <summary>
        /// The value is stored and returned exactly as assigned; this class does not change it.
        /// </summary>
        public String Contraseña
        {
            get { return _contraseña; }
            set { _contraseña = value; }
        }

        public String ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion
        #region constructores DL
        public UsuarioDL(){}
        #endregion
    }
    /// <summary>
    /// Describes one selectable value of an entity: its id, optional text and numeric forms,
    /// description, tooltip and a manual flag. The parameterless constructor sets nothing. The two
    /// constructors that take a tooltip set EsManual to false, and the two that take pEsManual
    /// leave the tooltip null.
    /// </summary>
    public class ValorPosibleDL
    {
        #region Propiedades

        private int _idEntidad;
        private int _idValor;
        private String _valor;
        private Double _valorNumerico;
        private String _descripcion;
        private String _toolTip;
        private Boolean _esManual;

        public int IDEntidad
        {
            get { return _idEntidad; }
            set { _idEntidad = value; }
        }

        public int IDValor
        {
            get { return _idValor; }
            set { _idValor = value; }
        }

        public string Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }

        public Double ValorNumerico
        {
            get { return _valorNumerico; }
            set { _valorNumerico = value; }
        }

        public string Descripcion
        {
            get { return _descripcion; }
            set { _descripcion = value; }
        }

        /// <summary>
        /// The property is spelled ToopTip while its field is _toolTip, so bindings must use the
        /// property name as written.
        /// </summary>
        public string ToopTip
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }

        public Boolean EsManual
        {
            get { return _esManual; }
            set { _esManual = value; }
        }

        /// <summary>
        /// Mono's grid combo ignores the cell's DisplayMember: its editing box shows and commits this text.
        /// </summary>
        public override string ToString() { return _idValor.ToString(); }
        #endregion
        #region constructores DL
        /// <summary>
        /// Leaves IDValor at 0, so ToString then returns "0".
        /// </summary>
        public ValorPosibleDL() { }

        /// <summary>
        /// Valor stays null and ValorNumerico stays 0.
        /// </summary>
        public ValorPosibleDL(int pIdEntidad, int pidValor, String pDescripcion ,string pToolTip)
        {
            _idEntidad = pIdEntidad;
            _idValor = pidValor;
            _descripcion = pDescripcion;
            _toolTip = pToolTip;
            _esManual = false;
        }

        /// <summary>
        /// Puts pValor and pValorNumerico before pidValor, which is the reverse of the last
        /// constructor's argument order.
        /// </summary>
        public ValorPosibleDL(int pIdEntidad, string pValor, Double pValorNumerico, int pidValor, String pDescripcion, string pToolTip)
        {
            _idEntidad = pIdEntidad;
            _idValor = pidValor;
            _valor = pValor;
            _valorNumerico = pValorNumerico;
            _descripcion = pDescripcion;
            _toolTip = pToolTip;
            _esManual = false;
        }


        /// <summary>
        /// Valor, ValorNumerico and the tooltip stay at their defaults.
        /// </summary>
        public ValorPosibleDL(int pIdEntidad, int pidValor, string pDescripcion, Boolean pEsManual)
        {
            _idEntidad = pIdEntidad;
            _idValor = pidValor;
            _descripcion = pDescripcion;
            _esManual = pEsManual;
        }

        /// <summary>
        /// Sets the text and numeric forms together with the manual flag; ToopTip stays null.
        /// </summary>
        public ValorPosibleDL(int pIdEntidad, int pidValor, string pValor, Double pValorNumerico, string pDescripcion, Boolean pEsManual)
        {
            _idEntidad = pIdEntidad;
            _idValor = pidValor;
            _valor = pValor;
            _valorNumerico = pValorNumerico;
            _descripcion = pDescripcion;
            _esManual = pEsManual;
        }
        #endregion
    }
    /// <summary>
    /// Holds a stored value of an entity with display data, order, visibility and a state number.
    /// It has no constructor of its own, so callers fill it through the properties. ValorNumerico
    /// is decimal here, while TVPEntidadValorDL and ValorPosibleDL use Double, so moving a number
    /// between them needs a conversion.
    /// </summary>
    public class ValorDL
    {
        #region Propiedades
        private int _id;
        private int _id_prolog;
        private int _id_entidad;
        private String _descripcion;
        private String _valor;
        private decimal _ValorNumerico;
        private Boolean _valor_preferente;
        private String _tooltip;
        private String _imagen;
        private int _orden;
        private Boolean _valor_visible;
        private String _usuario;
        private int _estado;

        public int ID_Valor
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// ID_ValorProlog is backed by _id_prolog and is separate from ID_Valor.
        /// </summary>
        public int ID_ValorProlog
        {
            get { return _id_prolog; }
            set { _id_prolog = value; }
        }

        public int ID_EntidadValor
        {
            get { return _id_entidad; }
            set { _id_entidad = value; }
        }

        public String Descripcion
        {
            get { return _descripcion; }
            set { _descripcion = value; }
        }

        public string Valor
        {
            get { return _valor; }
            set { _valor = value; }
        }

        public decimal ValorNumerico
        {
            get { return _ValorNumerico; }
            set { _ValorNumerico = value; }
        }

        /// <summary>
        /// Valor_Preferente and Valor_Visible both start as false when the object is created.
        /// </summary>
        public Boolean Valor_Preferente
        {
            get { return _valor_preferente; }
            set { _valor_preferente = value; }
        }

        public string ToolTip
        {
            get { return _tooltip; }
            set { _tooltip = value; }
        }

        public string Imagen
        {
            get { return _imagen; }
            set { _imagen = value; }
        }

        public int OrdenValor
        {
            get { return _orden; }
            set { _orden = value; }
        }

        public Boolean Valor_Visible
        {
            get { return _valor_visible; }
            set { _valor_visible = value; }
        }

        /// <summary>
        /// ModificadoPor reads and writes the field named _usuario.
        /// </summary>
        public string ModificadoPor
        {
            get { return _usuario; }
            set { _usuario = value; }
        }

        /// <summary>
        /// Estado is a plain int with no range check and starts at 0.
        /// </summary>
        public int Estado
        {
            get { return _estado; }
            set { _estado = value; }
        }
        #endregion
    }
    /// <summary>
    /// Holds a project count for one client id and date. Id_cliente is Guid.Empty until set.
    /// </summary>
    public class EstadisticaDL
    {
        #region Propiedades

        private Guid _id_cliente;
        private DateTime _fecha;
        private int _cantidad_proyectos;

        public Guid Id_cliente
        {
            get { return _id_cliente; }
            set { _id_cliente = value; }
        }

        /// <summary>
        /// Starts at DateTime.MinValue until assigned.
        /// </summary>
        public DateTime Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        public int Cantidad_proyectos
        {
            get { return _cantidad_proyectos; }
            set { _cantidad_proyectos = value; }
        }
        #endregion
    }
    /// <summary>
    /// Holds one version entry with its text, notes, date, link and ModificadoPor. The empty
    /// constructor leaves the date at DateTime.MinValue and the strings null.
    /// </summary>
    public class VersionDL
    {
        #region Propiedades

        private int _id_version;
        private String _version;
        private String _observaciones;
        private DateTime _fecha;
        private String _link;
        private String _modificadoPor;

        public int ID_Version
        {
            get { return _id_version; }
            set { _id_version = value; }
        }

        public String Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public String Observaciones
        {
            get { return _observaciones; }
            set { _observaciones = value; }
        }

        public DateTime Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        public String Link
        {
            get { return _link; }
            set { _link = value; }
        }

        public String ModificadoPor
        {
            get { return _modificadoPor; }
            set { _modificadoPor = value; }
        }
        #endregion
        #region constructores DL
        public VersionDL()
        {

        }
        #endregion
    }

}
