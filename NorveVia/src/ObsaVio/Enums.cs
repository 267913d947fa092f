/*
 * Named ids and codes are grouped as enums nested in Enums, with two static helpers that turn
 * TipoElementoEnum and TipoEntidadEnum values into the strings the program uses. Many enums give
 * one number several names; aliases compare equal and are interchangeable in code. Enum.ToString
 * or Enum.GetName on such a value may return any one of the names, so code that stores names
 * rather than numbers can't rely on which one. A member without an initializer takes the previous
 * value plus one, which sets the values in TipoRelacionEnum, TreeViewTipoNodoEnum and
 * GridPresupuestosTipoFilaEnum.
 */
using System.Runtime.Serialization;

namespace ObsaVio
{
    [DataContract(IsReference = true)]
    public class Enums
    {
        #region IdEnums

        /// <summary>
        /// TipoCentro 12 and NumTrafo 18 are the same numbers as TorsaLia.Constantes.idTipodeCentro
        /// and idEntidadTrafo, so changing one side alone breaks the match.
        /// </summary>
        public enum IdEntidadEnum
        { 
            TipoCentro = 12,
            NumTrafo = 18,
            tipoMocadillo = 20,
            nivelAguja = 21

        }

        public enum IdLineaMaterialEnum
        { 
            // 5 CBT, 14 trafo
            Celda = 1,
            Edificio = 2,
            CBT = 5,
            Trafo = 14,
            // Mismos ids con otro nombre
            Aparamenta = Celda,
            CCTT = Edificio,
            Materiales = Edificio,
            Transformador = Trafo,
            // Las ramas de AñadirSustituirMaterial.Aceptar_Añadir: aparamenta, transformador y edificio (necesidades 46 y 49)
            CableaboTubo = Celda,
            Potencia = Trafo,
            Datos = Edificio,
            TIPO_ASD = 7,
            TIPO_ENERGIA = 8,
            TIPO_MFUENTE17 = 9
        }

        public enum NecestidadEnum
        {
            // TorsaLia.Constantes.IDNecesidadEdificioTransformacion / IDNecesidadEdificioSeccionamiento
            Edificio = 49,
            EdificioEntradaSeccionamiento = 46
        }

        public enum EstadoRegistrosEnum
        {
            Normal = 1
        }

        public enum ADO_Net
        {
            Fila_sin_cambios = 1
        }



        public static class TipoElementoEnumNombres
        {
            /// <summary>
            /// Names five members; Panel maps to "FlowLayoutPanel". TextBox, ComboBox,
            /// LabelSeccion, ParamEntidad and any undefined value cast to the enum fall to "None".
            /// </summary>
            public static string GetName(TipoElementoEnum value)
            {
                switch (value)
                {
                    case Enums.TipoElementoEnum.Seccion:
                        return "Seccion";

                    case Enums.TipoElementoEnum.Grupo:
                        return "Grupo";

                    case Enums.TipoElementoEnum.Entidad:
                        return "Entidad";

                    case Enums.TipoElementoEnum.Label:
                        return "Label";

                    case Enums.TipoElementoEnum.Panel:
                        return "FlowLayoutPanel";

                    default: return "None";
                }
            }
        }

        public enum TipoElementoEnum
        {
            Seccion = 0,
            Grupo = 1,
            Entidad = 2,
            Label = 3,
            TextBox = 4,
            ComboBox = 5,
            Panel = 6,
            LabelSeccion = 7,
            ParamEntidad = 8
        }

        public static class TipoEntidadEnumNombres
        {
            /// <summary>
            /// Texto, Enumerador and Numerico give the same strings as Constantes.texto, enumerado
            /// and numerico, and EnumeradoTexto gives "enumeradoTexto". None, Constante and
            /// undefined values give "None". Int, String, Double and Range share values with these
            /// members, so they map the same way; for example, Double yields "enumerado".
            /// </summary>
            public static string GetName(TipoEntidadEnum value)
            {
                switch (value)
                {
                    case Enums.TipoEntidadEnum.Texto:
                        return "texto";

                    case Enums.TipoEntidadEnum.Enumerador:
                        return "enumerado";

                    case Enums.TipoEntidadEnum.EnumeradoTexto:
                        return "enumeradoTexto";

                    case Enums.TipoEntidadEnum.Numerico:
                        return "numerico";

                    default: return "None";
                }
            }
        }

        public enum TipoEntidadEnum
        {
            None = 0,
            Texto = 1,
            Numerico = 2,
            Enumerador = 3,
            EnumeradoTexto = 4,
            // Nombres de la pantalla de parámetros: Int es el texto libre, String el numérico
            // (combo editable), Double y Range los enumerados; Constante, las filas de grupo.
            Int = Texto,
            String = Numerico,
            Double = Enumerador,
            Range = EnumeradoTexto,
            Constante = 5
        }

        public enum ModoAperturaEnum
        {
            Nuevo = 1,
            Abrir = 2,
            aperturaDesdeNuevo = Nuevo,
            aperturaDesdeAbrir = Abrir
        }

        public enum PantallaActivaEnum
        {
            /// <summary>
            /// Ninguna = 0 is also what an unset field of this type holds.
            /// </summary>
            Ninguna = 0,
            Presupuestos = 1,
            Esquemas = 2,
            Seccionamiento = 3,
            pantallaPresupuestos = Presupuestos,
            pantallaEsquemas = Esquemas
        }

        #endregion IdEnums

        public enum TipoRelacionEnum
        {
            /// <summary>
            /// Opciones = 1 fixes the start, and the next ten members count up implicitly to
            /// Esquemas = 11; for example, Texto = 9. Inserting or reordering a member here shifts
            /// every later value and every alias below that names it.
            /// </summary>
            Opciones = 1,
            Parametros,
            Preferentes,
            Imagen,
            Necesidad,
            Material,
            Caracteristica,
            Precio,
            Texto,
            Planos,
            Esquemas,

            // Los mismos tipos con los nombres que usan las capas de datos y de negocio
            Carrito = Opciones, Productos = Parametros, Usuario = Preferentes, Territorio = Imagen,
            Hoy = Necesidad, Sesion = Material, Dispositivos = Caracteristica, Empresa = Precio,
            Evento = Texto, Politica = Planos, Idioma = Esquemas,
            T1C = Opciones, T1CP = Parametros, T1CSP = Preferentes, T1PC = Imagen, T1PD = Necesidad,
            T1PS = Material, T1SPC = Caracteristica, T1SPD = Precio, T1SPS = Texto, T2C = Planos, T3C = Esquemas,
            Elemento = Opciones, ElementoAC = Parametros, ElementoCATE = Preferentes, ElementoCAEN = Imagen,
            NecesidadAR = Necesidad, NecesidadME = Material, CompuestoAR = Caracteristica, ReglaAMA = Precio,
            MedicionTEAR = Texto, TEACCA = Planos, TEACTEVA = Esquemas,
            ProfiloProyecto = Opciones, ProfiloPlanta = Parametros, Pais = Preferentes, Proyecto = Imagen,
            EntidadMaterial = Material, Cubrir = Material, propiedad = Caracteristica, PreciosMaterial = Precio,
            RelacionTextoConMaterial = Texto, AsociadoATextoIndividual = Texto,
            RelacionMaterialConPlano = Planos, Plano_Select_Resultados = Planos,
            RelacionMaterialConEsquema = Esquemas, PreEsq = Esquemas,
            // Tipos cuyas condiciones pueden nombrar una característica, un elemento o un material
            e_SiDoblaMenor = Precio, e_SiSeleccionEstaOCaracteristica = Texto,
            e_SiSeleccionEstaYCaracteristica = Planos, e_SiSeleccionNoEstaOCaracteristica = Esquemas,
            IgualElementoMarcado = Precio, NoIgualElementoMarcado = Texto, IncluidoNoCubierto = Planos, IncluidoCubierto = Esquemas,
            STBAD = Precio, STBPD = Texto, STCCI = Planos, STCCD = Esquemas,
            // Tipos cuyas condiciones pueden nombrar una necesidad o un grupo de necesidades
            Necesidad_Compatibilidad_TipoMaterial = Material, Necesidad_Compatibilidad_Material = Caracteristica,
            Necesidad_Compatibilidad_Material_TipoMaterial = Precio, Admision_Compatibilidad_Material_TipoMaterial = Texto,
            Publicacion_Compatibilidad_Material_TipoMaterial = Planos, Necesidad_Compatibilidad_Grupos = Esquemas
        }

        public enum TreeViewTipoNodoEnum
        {
            /// <summary>
            /// Only Capitulo is set; the rest follow implicitly, so Necesidad is 5.
            /// </summary>
            Capitulo = 1,
            Linea,
            Familia,
            Material,
            Necesidad
        }

        public enum GridPresupuestosTipoFilaEnum
        {
            /// <summary>
            /// Detalle is 2 implicitly. Capitulo and TipoCapitulo equal Titulo, and Material and
            /// TipoNecesidad equal Detalle, so each of those pairs compares equal.
            /// </summary>
            Titulo = 1,
            Detalle,
            Capitulo = Titulo,
            Material = Detalle,
            TipoCapitulo = Titulo,
            TipoNecesidad = Detalle
        }

        public enum FilaPantallaEsquemaEnum
        {
            /// <summary>
            /// Starts at 0, so an unset field of this type holds Primera.
            /// </summary>
            Primera = 0,
            Segunda = 1,
            Tercera = 2
        }

        public enum TipoEsquemaEnum
        {
            /// <summary>
            /// No member has the value 0, so a default-initialized field of this type holds a value
            /// with no name here.
            /// </summary>
            TipoEsquema2 = 2,
            TipoEsquema3 = 3,
            TipoEsquema4 = 4
        }

        public enum PropiedadGeneralEnum
        {
            Tension_Nominal = 106,
            Tension = Tension_Nominal
        }


        public enum ModoControlAnadirSustituirEnum
        {

            /// <summary>
            /// Aniadir is an ASCII spelling with the same value 1.
            /// </summary>
            Añadir = 1,
            Sustituir = 2,
            Aniadir = Añadir

        }
    }
}
