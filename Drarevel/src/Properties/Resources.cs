/*
 * Every image name the screens use resolves through one helper to the same embedded resource, so
 * all names give an identical image. Each read builds a new Bitmap that the caller then owns, and
 * it can be disposed without touching any other read.
 */
using System.Drawing;

namespace Drarevel.Properties
{
    /// <summary>
    /// Imágenes de la aplicación, con los nombres que usan las pantallas. Todas leen la imagen
    /// incrustada blank.png (un marcador en blanco); cada lectura devuelve un Bitmap nuevo.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The stream is deliberately left open, because a Bitmap built from a stream needs that
        /// stream for its whole lifetime. The lookup uses the exact name "blank.png", so the
        /// resource must be embedded under that logical name. If it is not,
        /// GetManifestResourceStream returns null and the Bitmap constructor throws.
        /// </summary>
        private static Bitmap Imagen()
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("blank.png"));
        }

        /// <summary>
        /// These are expression-bodied properties, so every access calls Imagen again. Reading the
        /// same name twice gives two distinct Bitmap objects, so a reference comparison between
        /// them is never true.
        /// </summary>
        internal static Bitmap Spinner_1s_200px => Imagen();
        internal static Bitmap abrir => Imagen();
        internal static Bitmap abrir_disabled => Imagen();
        internal static Bitmap amikit => Imagen();
        internal static Bitmap ayuda => Imagen();
        internal static Bitmap añadir_material => Imagen();
        internal static Bitmap cancela_disabledr => Imagen();
        internal static Bitmap cancelar => Imagen();
        internal static Bitmap construir => Imagen();
        internal static Bitmap construir_disabled => Imagen();
        internal static Bitmap definicion => Imagen();
        internal static Bitmap definicion_disabled => Imagen();
        internal static Bitmap edit_material => Imagen();
        internal static Bitmap edit_material_disabled => Imagen();
        internal static Bitmap edit_memoria_small => Imagen();
        internal static Bitmap eliminar => Imagen();
        internal static Bitmap eliminar_disabled => Imagen();
        internal static Bitmap esquema => Imagen();
        internal static Bitmap esquema2 => Imagen();
        internal static Bitmap esquema_disabled => Imagen();
        internal static Bitmap guardar => Imagen();
        internal static Bitmap guardar_disabled => Imagen();
        internal static Bitmap hojadatos => Imagen();
        internal static Bitmap icon_derecha_disabled => Imagen();
        internal static Bitmap icon_izquierda_disabled => Imagen();
        internal static Bitmap logo => Imagen();
        internal static Bitmap memoria => Imagen();
        internal static Bitmap memoria_disabled => Imagen();
        internal static Bitmap minus_icon => Imagen();
        internal static Bitmap nuevo => Imagen();
        internal static Bitmap nuevo_disabled => Imagen();
        internal static Bitmap plus_icon => Imagen();
        internal static Bitmap presentacion => Imagen();
        internal static Bitmap presto => Imagen();
        internal static Bitmap presupuesto => Imagen();
        internal static Bitmap presupuesto_disabaled => Imagen();
        internal static Bitmap restar_material => Imagen();
        internal static Bitmap restar_material_disabled => Imagen();
        internal static Bitmap salir => Imagen();
        internal static Bitmap sustituir => Imagen();
        internal static Bitmap sustituir_disabled => Imagen();
        internal static Bitmap visor => Imagen();
        internal static Bitmap visor_disbled => Imagen();
    }
}
