/*
 * Shared ids, operator strings, and function and parameter names are kept as members of
 * Constantes. Members declared const are copied into each compiled caller, so changing one needs
 * the code that uses it rebuilt. The public static int and string fields are read at run time, and
 * any code can reassign them, which changes what every later reader sees.
 */
namespace TorsaLia
{
  public class Constantes
  {
      /// <summary>
      /// Keep in step with ObsaVio.Enums.IdEntidadEnum, which repeats 12 and 18 under other names.
      /// </summary>
      public static int idTipodeCentro = 12;
      public static int idEntidadTrafo = 18;
      public static int idEntidadReservaTrafo = 19;
      /// <summary>
      /// The four potencia ids step by 9: 22, 31, 40, 49.
      /// </summary>
      public static int idPotenciaT1 = 22;
      public static int idPotenciaT2 = 31;
      public static int idPotenciaT3 = 40;
      public static int idPotenciaT4 = 49;
      
      public const int IDNecesidadEdificioSeccionamiento = 46;
      public const int IDNecesidadEdificioTransformacion = 49;
      
      /// <summary>
      /// Caracteristicas
      /// </summary>
      public const int ID_Caracteristica_Transformador = 66;
      public const int ID_Caracteristica_TensionNominal = 61;

      #region Nombres funciones y Constantes Conflictos_TablasFunciones

      public const int CantidadParametrosTablaFunciones = 33;
      
      /// <summary>
      /// After C# escaping, "\\" is a single backslash, so each separator is one character long.
      /// </summary>
      public const string SeparadorCampo_BC3 = "|";
      public const string SeparadorSubCampo_BC3 = "\\";
      
      #region Acciones funciones 
      /// <summary>
      /// Nombre funciones
      /// </summary>
      public const string IGUAL_IN = "IN";
      public const string DISTINTO_NOT_IN = "NOT IN";
      public const string IGUAL = "=";
      public const string DISTINTO = "<>";
      public const string MENOR_O_IGUAL_QUE = "<=";
      public const string MAYOR_O_IGUAL_QUE = ">=";
      public const string MENOR_QUE = "<";
      public const string MAYOR_QUE = ">";

      #endregion

      /// <summary>
      /// Tipo de Entidad
      /// </summary>
      public const string texto = "texto";
      public const string enumerado = "enumerado";
      public const string numerico = "numerico";


      #region define Lanzamiento functiones

        public static string NombreFuncion_propiedad_material = "propiedad_material";
        public static string NombreFuncion_familia_neces = "familia_neces";

        public static string NombreFuncion_EdificioCabenCeldas = "EdificioCabenCeldas";
        public static string NombreFuncion_Consta_De = "consta_de";
        public static string NombreFuncion_Conecta_con = "conecta_con";
        public static string NombreFuncion_CeldasCabenEdificio = "CeldasCabenEdificio";
        public static string NombreFuncion_CabeMaterialEdificioAnadir = "MaterialCabeAnadir";
        public static string NombreFuncion_TensionCorrecta = "TensionCorrecta";
        public static string NombreFuncion_EsBorrableEdificioSeccionamiento = "BorradoEdificioSeccionamiento";
        public static string NombreFuncion_VerificarTierras = "VerificarTierras";

        public const string funcionSaltarNecesidades = "ct_vd_cal_prot";
        public const string funcionSaltarMateriales = "dimEdificioValida";

        #endregion

      #region Carga sustituir funciones
      public const string CargaSustituirCaracteristicascal_fus_Fusibles1 = "cal_fus_Fusibles1";
      public const string CargaSustituirCaracteristicascal_fus_Fusibles2 = "cal_fus_Fusibles2";
      public const string CargaSustituirCaracteristicasprmnec = "prmnec";
      public const string CargaSustituirCaracteristicas_tieneCuadro = "tieneCuadro";

      public const string CargaSustituirMaterialesNecesidades = "MaterialesNecesidades";
      public const string CargaSustituirMaterialesNecesidades_ID_Valor = "MaterialesNecesidades.ID_Valor";
      public const string CargaSustituirMaterial_ID_Valor = "Material.ID_Valor";

      public const string CargaSustituirElementoCaract = "ElementoCaract";
      /// <summary>
      /// Composite format string: string.Format(CargaSustituirEsquemasElementoCaract, 2) gives
      /// "ElementoCaract2.ID_Valor".
      /// </summary>
      public const string CargaSustituirEsquemasElementoCaract = "ElementoCaract{0}.ID_Valor";

      public const string CargaSustituirNecesidades_IDValor = "Necesidades.ID_Valor";
      /// <summary>
      /// Holds the same text as CargaSustituirMaterial_ID_Valor, and
      /// CargaSustituirNECESIDADES_IDVALOR holds the same as CargaSustituirNecesidades_IDValor, so
      /// each pair compares equal.
      /// </summary>
      public const string CargaSustituirMATERIAL_IDVALOR = "Material.ID_Valor";
      public const string CargaSustituirNECESIDADES_IDVALOR = "Necesidades.ID_Valor";

      public const string CargaSustituirMaterialNeces = "MaterialNeces";
      

      #endregion

      #region Parametros Otras funciones BL

      /// <summary>
      /// Each parameter name is a lowercase p followed by the concept name; string comparisons
      /// against them are exact and case-sensitive by default.
      /// </summary>
      public const string paramNecesidad = "pNecesidad";
      public const string paramOpcion = "pOpcion";
      public const string paramCaracteristica = "pCaracteristica";
      public const string paramMaterial = "pMaterial";
      public const string paramElemento = "pElemento";
      public const string paramPropiedadGen = "pPropiedadGen"; 

        #endregion Parametros Otras funciones BL

      #endregion
  }
}
