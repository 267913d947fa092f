namespace NorveVia
{
    /// <summary>
    /// Tipos_Relacion vistos por el generador de reglas: los mismos ids que ObsaVio.Enums.TipoRelacionEnum.
    /// </summary>
    public enum TIE_TipoRelacion
    {
        ElementoValorPreferente = 3,
        ElementoNecesidad = 5,
        ReglaMaterial = 6,
        ReglaElemento = 7,
        ReglaResultado = 8,
        ReglaTexto = 9,
        PlanoMaterial = 10,
        EsquemaMaterial = 11
    }

    /// <summary>
    /// Posición de las columnas en la consulta de Funciones (ID, Funcion, Comentario, Param1 ... Param33).
    /// </summary>
    public enum TIFU_FUNCIONES
    {
        pEntidad1 = 3
    }
}

namespace NorveVia.Tablas
{
    /// <summary>
    /// Características (ID_Caracteristica) que limitan lo que cabe en un edificio.
    /// </summary>
    public enum PossibleTypeEnum
    {
        TrafosCabenEdificio = 67,
        NumeroDeTrafos = 68
    }
}
