/*
 * Tests for rules that run without a database: the BC3 export of PrestoBL built from budget grid
 * rows, the formatting of RegTipoConcepto, and the round trip of Helper.ListToDataTable and
 * DataTableToList. Presupuesto and OnceCapitulos build cGridPresupuestos rows, and
 * CodigosDistintosYDescompuestos checks the codes in the export. Those two helpers are internal,
 * so other test classes can reuse them.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Amikit_Helper;
using LanvoTor;
using NorveVia;
using NorveVia.InterfazUsuario;
using NorveVia.Presto;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Reglas de LanvoTor, GalleRel y NorveVia que no necesitan base de datos.
    /// </summary>
    public class ModelosTests
    {
        /// <summary>
        /// Three rows: the header of chapter 7, one material under it, and chapter 8 with no
        /// materials.
        /// </summary>
        static List<cGridPresupuestos> Presupuesto()
        {
            var capitulo = new Presupuestos_UI { IDCapitulo = 7, Nombre = "OBRA CIVIL" };
            // In the export, Importe 100.5 plus ImporteReglas 20 gives 120.50 for concept 101.
            var material = new MaterialDL { Nombre_Material = "Edificio PF", Importe = 100.5m, ImporteReglas = 20m };
            var necesidad = new NecesidadDL(49, 1, "Edificio", "Edificios", false);
            return new List<cGridPresupuestos>
            {
                new cGridPresupuestos(capitulo),
                new cGridPresupuestos(capitulo, material, necesidad, null),
                new cGridPresupuestos(new Presupuestos_UI { IDCapitulo = 8, Nombre = "VACIO" })
            };
        }

        [Fact]
        public void EstructuraBC3_LeeCapitulosYMaterialesDelGridDePresupuestos()
        {
            // Skip(2) drops the first two lines of the export, so only the chapter and material
            // lines are compared.
            List<string> lineas = new PrestoBL(Presupuesto()).EstructuraBC3();

            // Chapters are numbered by position (01 and 02), not by IDCapitulo. The material gets
            // code 101 and the summary "need: material". The empty chapter has no ~D line, and
            // TOTAL breaks down into both chapters.
            Assert.Equal(new[]
            {
                "~C|01#||OBRA CIVIL|0|291204|0|",
                "~D|01#|101\\1\\1\\|",
                "~C|101#||Edificio: Edificio PF|120.50|291204|0|",
                "~T|101#|",
                "",
                "",
                "~C|02#||VACIO|0|291204|0|",
                "~C|TOTAL##|||0|291204|0|",
                "~D|TOTAL##|01\\1\\1\\02\\1\\1\\|",
                ""
            }, lineas.Skip(2).ToArray());
        }

        /// <summary>Once capítulos: el primero con doce materiales y los demás con dos.</summary>
        internal static List<cGridPresupuestos> OnceCapitulos()
        {
            var filas = new List<cGridPresupuestos>();
            for (int c = 1; c <= 11; c++)
            {
                var capitulo = new Presupuestos_UI { IDCapitulo = c, Nombre = "CAPITULO " + c };
                filas.Add(new cGridPresupuestos(capitulo));
                // Chapter 1 has twelve materials and each of the other ten chapters has two,
                // giving 12 + 10 × 2 = 32 children.
                for (int m = 1; m <= (c == 1 ? 12 : 2); m++)
                    filas.Add(new cGridPresupuestos(capitulo, new MaterialDL { ID_Material = m, Nombre_Material = "M" + m, Importe = m }, new NecesidadDL(49, 1, "Edificio", "Edificios", false), null));
            }
            return filas;
        }

        /// <summary>Cada concepto tiene su código, y cada hijo de una descomposición es uno de ellos.</summary>
        internal static void CodigosDistintosYDescompuestos(List<string> lineas)
        {
            // The code is the second field of each ~C line, including its trailing "#".
            List<string> conceptos = lineas.Where(l => l.StartsWith("~C|")).Select(l => l.Split('|')[1]).ToList();
            Assert.Equal(conceptos.Count, conceptos.Distinct().Count());
            // Children come from every ~D line except TOTAL, split on the "\1\1\" separator.
            List<string> hijos = lineas.Where(l => l.StartsWith("~D|") && !l.StartsWith("~D|TOTAL"))
                .SelectMany(l => l.Split('|')[2].Split(new[] { "\\1\\1\\" }, System.StringSplitOptions.RemoveEmptyEntries)).ToList();
            Assert.Equal(32, hijos.Count);
            // Each child code, with "#" appended, must be the code of a concept line.
            Assert.All(hijos, h => Assert.Contains(h + "#", conceptos));
        }

        [Fact]
        public void EstructuraBC3_OnceCapitulosYDoceMateriales_DanUnCodigoPorConcepto()
        {
            CodigosDistintosYDescompuestos(new PrestoBL(OnceCapitulos()).EstructuraBC3());
        }

        [Fact]
        public void RegTipoConcepto_SoloElSetterRecortaYPasaAMayusculas()
        {
            var concepto = new RegTipoConcepto(3, "x", 1234.5m);
            // The name is 70 characters long and set through the property setter.
            concepto.RESUMEN_04 = new string('a', 70);

            // The output holds 64 upper-case letters, the code padded to 003, and the amount
            // 1234.5 written as 1234.50.
            Assert.Equal("~C|003#||" + new string('A', 64) + "|1234.50|291204|0|", concepto.ToString());
        }

        [Fact]
        public void ListToDataTable_DaLasColumnasDelTipoEnSuOrdenYVuelveALista()
        {
            var lista = new List<TVPEntidadValorDL> { new TVPEntidadValorDL { IDEntidad = 12, IDValorPreferente = 3, Valor = "", ValorNumerico = 2.5 } };

            DataTable tabla = Helper.ListToDataTable(lista);

            // The columns follow the order of the type's properties.
            Assert.Equal(new[] { "IDEntidad", "IDValorPreferente", "Valor", "ValorNumerico" }, tabla.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            TVPEntidadValorDL vuelta = tabla.DataTableToList<TVPEntidadValorDL>().Single();
            Assert.Equal(12, vuelta.IDEntidad);
            Assert.Equal(2.5, vuelta.ValorNumerico);
            // A list of int gives one column, and its cell holds the text "5".
            Assert.Equal(new object[] { "5" }, Helper.ListToDataTable(new List<int> { 5 }).Rows[0].ItemArray);
        }
    }
}
