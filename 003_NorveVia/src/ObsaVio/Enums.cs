using System.Runtime.Serialization;

namespace ObsaVio
{
    [DataContract(IsReference = true)]
    public class Enums
    {
        #region IdEnums

        public enum IdEntidadEnum
        { 
            TipoCentro = 12,
            NumTrafo = 18

        }

        public enum IdLineaMaterialEnum
        { 
            // 5 CBT, 14 trafo
            Celda = 1,
            Edificio = 2,
            CBT = 5,
            Trafo = 14
        }



        public static class TipoElementoEnumNombres
        {
            /// <summary>
            /// Maps an element kind to a control name; Panel maps to "FlowLayoutPanel", and
            /// TextBox, ComboBox and any unlisted value fall to "None".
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

        /// <summary>
        /// Values run 0 to 6 in order; the name lookup above switches on the members, so a new
        /// member needs its own case there too.
        /// </summary>
        public enum TipoElementoEnum
        {
            Seccion = 0,
            Grupo = 1,
            Entidad = 2,
            Label = 3,
            TextBox = 4,
            ComboBox = 5,
            Panel = 6
        }

        public static class TipoEntidadEnumNombres
        {
            /// <summary>
            /// Returns the lowercase type strings that Constantes.texto, enumerado and numerico
            /// also hold; None and any unlisted value give "None".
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

        /// <summary>
        /// None (0) is the default of an unset field of this type.
        /// </summary>
        public enum TipoEntidadEnum
        {
            None = 0,
            Texto = 1,
            Numerico = 2,
            Enumerador = 3,
            EnumeradoTexto = 4
        }

        public enum ModoAperturaEnum
        {
            Nuevo = 1,
            Abrir = 2
        }

        public enum PantallaActivaEnum
        {
            Ninguna = 0,
            Presupuestos = 1,
            Esquemas = 2
        }

        #endregion IdEnums

        /// <summary>
        /// Only the first member is numbered, so Parametros is 2 and Esquemas is 11; inserting a
        /// member shifts every later value.
        /// </summary>
        public enum TipoRelacionEnum
        {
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
            Esquemas
        }

        /// <summary>
        /// Capitulo is 1, and each later member counts up by one, through Necesidad at 5.
        /// </summary>
        public enum TreeViewTipoNodoEnum
        {
            Capitulo = 1,
            Linea,
            Familia,
            Material,
            Necesidad
        }

        public enum GridPresupuestosTipoFilaEnum
        {
            Titulo = 1,
            Detalle
        }

        public enum FilaPantallaEsquemaEnum
        {
            Primera = 0,
            Segunda = 1,
            Tercera = 2
        }

        public enum TipoEsquemaEnum
        {
            TipoEsquema2 = 2,
            TipoEsquema3 = 3,
            TipoEsquema4 = 4
        }

        public enum PropiedadGeneralEnum
        {
            /// <summary>
            /// Same numeric value must match the property key stored in data, so it cannot be
            /// renumbered.
            /// </summary>
            Tension_Nominal = 106
        }


        public enum ModoControlAnadirSustituirEnum
        {

            Añadir = 1,
            Sustituir = 2

        }
    }
}
