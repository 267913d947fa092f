/*
 * Turns the grid rows given at construction into an ordered list of text lines, each made from a
 * record object's ToString. Two header records come first. Each chapter row then adds a concept
 * record, and if it has material rows, a decomposition record plus a concept and a text record for
 * each material. A total concept and a final decomposition over all chapters close the list.
 */
using NorveVia.InterfazUsuario;
using NorveVia.Presto;
using ObsaVio;
using System.Collections.Generic;
using System.Linq;

namespace LanvoTor
{
    public class PrestoBL
    {
        /// <summary>
        /// Grid rows holding both chapter and material rows; chapters and their materials are
        /// linked by IDCAPITULO.
        /// </summary>
        private List<cGridPresupuestos> _lstcGridPresupuestos;
        public PrestoBL(List<cGridPresupuestos> plstcGridPresupuestos)
        {
            _lstcGridPresupuestos = plstcGridPresupuestos;
        }

        public List<string> EstructuraBC3()
        {
            List<string> lstEstructuraBC3 = new List<string>();
            lstEstructuraBC3.Add(new RegTipoPropiedadYVersion().ToString());
            lstEstructuraBC3.Add(new RegTipoCoeficientes().ToString());
            // If there are no chapter rows, only the two header lines are returned, with no total
            // or final decomposition.
            List<cGridPresupuestos> lstCapitulos = _lstcGridPresupuestos.Where(w => w.TipoFila == Enums.GridPresupuestosTipoFilaEnum.Capitulo).ToList<cGridPresupuestos>();
            if (lstCapitulos != null && lstCapitulos.Count > 0)
            {
                // The chapter code is the chapter's 1-based position in grid order, not its
                // IDCAPITULO, so reordering rows renumbers chapters.
                int auxNivelDescComponentes = 0;
                foreach (cGridPresupuestos itemCapitulo in lstCapitulos)
                {
                    auxNivelDescComponentes++;
                    RegTipoConcepto objRegTipoConcepto = new RegTipoConcepto(auxNivelDescComponentes, itemCapitulo.NOMBRECAPITULO, null);
                    lstEstructuraBC3.Add(objRegTipoConcepto.ToString());

                    // The whole grid is scanned again for each chapter to collect its materials.
                    List<cGridPresupuestos> lstMaterialesPorCapitulos = _lstcGridPresupuestos.Where(w => w.TipoFila == Enums.GridPresupuestosTipoFilaEnum.Material
                                                                        && w.IDCAPITULO == itemCapitulo.IDCAPITULO).ToList<cGridPresupuestos>();
                    if (lstMaterialesPorCapitulos != null && lstMaterialesPorCapitulos.Count > 0)
                    {
                        // A chapter with no materials gets its concept record but no decomposition
                        // record or material lines.
                        RegTipoTipoDescomposicion objRegTipoTipoDescomposicion = new RegTipoTipoDescomposicion(auxNivelDescComponentes, lstMaterialesPorCapitulos.Count);
                        lstEstructuraBC3.Add(objRegTipoTipoDescomposicion.ToString());

                        int auxNivelDesocmposicion_Materiales = 0;
                        foreach (cGridPresupuestos itemMaterialesPorCapitulos in lstMaterialesPorCapitulos)
                        {
                            auxNivelDesocmposicion_Materiales++;
                            // The material code is the chapter number and the two-digit material
                            // number joined as text. For example, chapter 2 and material 3 give
                            // 203, and chapter 1 and material 12 give 112. Int16 conversion throws
                            // once the joined text goes past 32767.
                            RegTipoConcepto objRegTipoConcepto_Materiales = new RegTipoConcepto(System.Convert.ToInt16(auxNivelDescComponentes.ToString() + auxNivelDesocmposicion_Materiales.ToString("00")), itemMaterialesPorCapitulos.NOMBRENECESIDAD + ": " + itemMaterialesPorCapitulos.NOMBREMATERIAL, itemMaterialesPorCapitulos.IMPORTE);
                            lstEstructuraBC3.Add(objRegTipoConcepto_Materiales.ToString());

                            // The text record uses the same joined code as the material's concept
                            // record so the two refer to the same item.
                            RegTipoTexto objRegTipoTexto_Materiales = new RegTipoTexto(System.Convert.ToInt16(auxNivelDescComponentes.ToString() + auxNivelDesocmposicion_Materiales.ToString("00")));
                            lstEstructuraBC3.Add(objRegTipoTexto_Materiales.ToString());
                            lstEstructuraBC3.Add(string.Empty);

                            // After the last material of a chapter, a second empty line is added,
                            // so that material is followed by two empty lines.
                            if (auxNivelDesocmposicion_Materiales.Equals(lstMaterialesPorCapitulos.Count))
                                lstEstructuraBC3.Add(string.Empty);
                        }
                    }

                }

                RegTipoConcepto_Total objRegTipoConcepto_Total = new RegTipoConcepto_Total();
                lstEstructuraBC3.Add(objRegTipoConcepto_Total.ToString());
                // The closing decomposition takes the number of chapters; for example, 3 chapter
                // rows give a count of 3.
                RegTipoTipoDescomposicion objRegTipoTipoDescomposicion_Final = new RegTipoTipoDescomposicion(lstCapitulos.Count);
                lstEstructuraBC3.Add(objRegTipoTipoDescomposicion_Final.ToString());
                lstEstructuraBC3.Add(string.Empty);

            }
            return lstEstructuraBC3;
        }
    }
}
