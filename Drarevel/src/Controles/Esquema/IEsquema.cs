/*
 * Lets callers deselect a schema control and read its entry.
 */
using NorveVia.InterfazUsuario;

namespace Drarevel.Controles.Esquema
{
    internal interface IEsquema
    {
        void Deseleccionar();

        cGridPresupuestos GetcGridPresupuestos();
    }
}
