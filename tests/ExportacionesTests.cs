/*
 * Exercises the three exports of a built project by pressing the program's buttons, then reads the
 * files they write in the project folder. Each test first builds through Construido, which closes
 * the open project, opens a new one, writes four parameters and presses Construir. The spreadsheet
 * is unzipped and read as SpreadsheetML XML, with its SUM formulas worked out again here. The
 * Presto file is read as Windows-1252 lines and the CAD drawing is split into DXF group code/value
 * pairs. Most expected values come from the built grid rows, so the tests check layout rules
 * against what was actually built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Drarevel;
using Drarevel.Controles;
using Ionic.Zip;
using NorveVia.InterfazUsuario;
using Xunit;
using TipoFila = ObsaVio.Enums.GridPresupuestosTipoFilaEnum;

namespace Enterprise.Tests
{
    /// <summary>
    /// Las tres exportaciones del proyecto construido, pulsando los botones del programa: hoja de datos
    /// (.xlsx por SpreadsheetLight, porque Excel no está), fichero de Presto (.bc3) y planos CAD (.dxf con
    /// las plantillas de Datos/Planos). Cada prueba cierra el proyecto, abre uno nuevo y lo construye.
    /// </summary>
    [Collection("BaseDatos")]
    public class ExportacionesTests
    {
        static DefinicionProyecto Definicion { get { return Programa.Definicion; } }

        /// <summary>Centro prefabricado con dos transformadores de 630 kVA e interruptor automático.</summary>
        internal static void Parametros()
        {
            // Each entity id pairs by index with the value below.
            int[] entidades = { 12, 18, 22, 60 };
            string[] valores = { "PFU", "2", "630", "INT" };
            for (int i = 0; i < entidades.Length; i++)
                Programa.Definicion.ParametrizacionProyecto.updateEntidad(entidades[i], valores[i]);
        }

        /// <summary>Proyecto nuevo, con esos parámetros, construido.</summary>
        static List<cGridPresupuestos> Construido()
        {
            // Las plantillas de los planos son las de Datos (el programa lo enlaza en CommonApplicationData).
            Global.commonApplicationData = Path.Combine(BaseDatosFixture.Raiz, "Datos");
            // La parametrización se carga al mostrarse (Load), como en el programa.
            Programa.Ventana.Show();
            // The form is shown before this, so its Load has already loaded the parametrization.
            Programa.Pulsar(Definicion, "btnCerrar_Click");
            Programa.Pulsar(Definicion, "btnNuevo_Click");
            Application.DoEvents();
            Parametros();
            Programa.Pulsar(Definicion, "btnConstruir_Click");
            // A snapshot of every grid row after the build, in grid order. The export checks
            // compare against it.
            return Definicion.BindingcGridPresupuestos.ToList();
        }

        /// <summary>
        /// With project id 3, a name resolves to folderProyectos/Proyecto3/name.
        /// </summary>
        static string Fichero(string nombre)
        {
            return Path.Combine(Global.folderProyectos, "Proyecto" + Global.idProyectoActual, nombre);
        }

        /// <summary>
        /// Keeps grid order, which is the order the exports are expected to write materials in.
        /// </summary>
        static List<cGridPresupuestos> Materiales(List<cGridPresupuestos> filas, cGridPresupuestos capitulo)
        {
            return filas.Where(f => f.TipoFila == TipoFila.Material && f.IDCAPITULO == capitulo.IDCAPITULO).ToList();
        }

        [Fact]
        public void HojaDeDatos_EscribeCapitulosMaterialesImportesYTotalConSusEstilos()
        {
            List<cGridPresupuestos> filas = Construido();
            // The budget view is opened first, before the export button is pressed.
            Programa.Pulsar(Definicion, "btnPresupuesto_Click");
            Programa.Pulsar(Definicion, "btnHojaDatos_Click");

            XNamespace x = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            XDocument hoja, estilos;
            using (ZipFile zip = ZipFile.Read(Fichero("Presupuesto_" + Global.idProyectoActual + ".xlsx")))
            {
                // Each zip entry is extracted into memory and rewound to position 0 before
                // loading. Without the rewind, XDocument.Load would start at the end of the
                // stream.
                Func<string, XDocument> leer = n => { var m = new MemoryStream(); zip[n].Extract(m); m.Position = 0; return XDocument.Load(m); };
                hoja = leer("xl/worksheets/sheet1.xml");
                estilos = leer("xl/styles.xml");
            }
            // Keyed by cell reference such as "D4". A reference that appears twice would make
            // ToDictionary throw.
            Dictionary<string, XElement> celdas = hoja.Descendants(x + "c").ToDictionary(c => (string)c.Attribute("r"));
            Func<string, string> texto = r => celdas[r].Value;
            // Declared as null first so the lambda below can call itself for the cells a formula
            // refers to.
            Func<string, decimal> valor = null;
            // Las fórmulas (SUM de rangos de una columna o de celdas) se calculan como al abrir la hoja.
            valor = r => celdas[r].Element(x + "f") == null ? decimal.Parse(texto(r), CultureInfo.InvariantCulture)
                : celdas[r].Element(x + "f").Value.Substring(4).TrimEnd(')').Split(',').Sum(p => p.Contains(":")
                    ? Enumerable.Range(int.Parse(p.Split(':')[0].Substring(1)), int.Parse(p.Split(':')[1].Substring(1)) - int.Parse(p.Split(':')[0].Substring(1)) + 1).Sum(f => valor("D" + f))
                    : valor(p));

            Assert.Equal("PRESUPUESTO PROYECTO " + Global.idProyectoActual, texto("B1"));
            Assert.Equal("B1:D1", (string)hoja.Descendants(x + "mergeCell").Single().Attribute("ref"));
            // Layout traced from row 3: a chapter with two materials has its name in B3, the
            // materials in C4:D5 and the subtotal in D6. The next chapter then starts at row 9.
            int fila = 3;
            foreach (cGridPresupuestos capitulo in filas.Where(f => f.TipoFila == TipoFila.Capitulo))
            {
                Assert.Equal(capitulo.NOMBRECAPITULO, texto("B" + fila));
                List<cGridPresupuestos> materiales = Materiales(filas, capitulo);
                foreach (cGridPresupuestos m in materiales)
                {
                    fila++;
                    Assert.Equal(m.NOMBREMATERIAL + ": " + m.NOMBRENECESIDAD, texto("C" + fila));
                    Assert.Equal(m.IMPORTE, valor("D" + fila));
                }
                Assert.Equal(materiales.Sum(m => m.IMPORTE), valor("D" + (fila + 1)));
                fila += 4;
            }
            // The total row is the row after the last chapter's advance.
            fila += 1;
            Assert.Equal("TOTAL", texto("C" + fila));
            Assert.Equal(filas.Where(f => f.TipoFila == TipoFila.Material).Sum(m => m.IMPORTE), valor("D" + fila));
            // The fixed figure pins the total for this parameter set.
            Assert.Equal(59270m, valor("D" + fila));
            // Estilos: título en negrita de 15 sobre gris claro y centrado, importes con el formato del programa.
            XElement formatoTitulo = estilos.Descendants(x + "cellXfs").Single().Elements().ElementAt((int)celdas["B1"].Attribute("s"));
            XElement fuenteTitulo = estilos.Descendants(x + "fonts").Single().Elements().ElementAt((int)formatoTitulo.Attribute("fontId"));
            Assert.NotNull(fuenteTitulo.Element(x + "b"));
            Assert.Equal("15", (string)fuenteTitulo.Element(x + "sz").Attribute("val"));
            Assert.Equal("FFD3D3D3", (string)estilos.Descendants(x + "fills").Single().Elements().ElementAt((int)formatoTitulo.Attribute("fillId")).Descendants(x + "fgColor").Single().Attribute("rgb"));
            Assert.Equal("center", (string)formatoTitulo.Element(x + "alignment").Attribute("horizontal"));
            // There must be exactly one custom number format, with dot as thousands and comma as
            // decimal separator.
            Assert.Equal("#.##0,00", (string)estilos.Descendants(x + "numFmt").Single().Attribute("formatCode"));
        }

        [Fact]
        public void Presto_EscribeCadaCapituloYMaterialConSuPrecioYSuTextoConLasFunciones()
        {
            List<cGridPresupuestos> filas = Construido();
            Programa.Pulsar(Definicion, "btnPresupuesto_Click");
            List<string> mensajes = Programa.Pulsar(Definicion, "btnGenerarBC3_Click");

            string fichero = Fichero("Presupuesto_" + Global.idProyectoActual + ".bc3");
            Assert.Contains("Se ha generado el fichero " + fichero + ".", mensajes);
            // Code page 1252 matches the ANSI declared in the header line.
            string[] lineas = File.ReadAllLines(fichero, Encoding.GetEncoding(1252));
            Assert.Equal("~V|SOFT S.A.|FIEBDC-3/2016|Presto 8.8||ANSI|", lineas[0]);
            List<cGridPresupuestos> capitulos = filas.Where(f => f.TipoFila == TipoFila.Capitulo).ToList();
            for (int c = 1; c <= capitulos.Count; c++)
            {
                // Chapter c gets the two-digit code c#, for example 01#.
                Assert.Contains("~C|" + c.ToString("00") + "#||" + capitulos[c - 1].NOMBRECAPITULO + "|0|291204|0|", lineas);
                List<cGridPresupuestos> materiales = Materiales(filas, capitulos[c - 1]);
                // The decomposition lists each child code followed by \1\1\. Here c + "03" for
                // chapter 2 gives 203, the same code the line below builds as 2*100+3.
                Assert.Contains("~D|" + c.ToString("00") + "#|" + string.Concat(materiales.Select((m, i) => c + (i + 1).ToString("00") + "\\1\\1\\")) + "|", lineas);
                for (int i = 0; i < materiales.Count; i++)
                {
                    string codigo = (c * 100 + i + 1).ToString("000") + "#";
                    // Presto text is need then material, the reverse of the spreadsheet. The price
                    // is written with two decimals in the invariant culture.
                    Assert.Contains("~C|" + codigo + "||" + materiales[i].NOMBRENECESIDAD + ": " + materiales[i].NOMBREMATERIAL + "|"
                        + materiales[i].IMPORTE.ToString("0.00", CultureInfo.InvariantCulture) + "|291204|0|", lineas);
                    // Single requires exactly one text line per material. No FUNC text may remain
                    // in it.
                    string texto = lineas.Single(l => l.StartsWith("~T|" + codigo + "|"));
                    Assert.EndsWith("|", texto);
                    Assert.DoesNotContain("FUNC", texto);
                }
            }
            // The root TOTAL## concept decomposes into every chapter code in order.
            Assert.Contains("~D|TOTAL##|" + string.Concat(capitulos.Select((c, i) => (i + 1).ToString("00") + "\\1\\1\\")) + "|", lineas);
            // Las funciones de los textos leen lo que dejó Construir: el transformador elegido y el electrodo calculado.
            Assert.Contains("~T|201#|Transformador trifásico de distribución en baño de aceite mineral, 630 kVA, tensión primaria 24 kV, secundaria 420 V, grupo de conexión Dyn11.|", lineas);
            Assert.Contains(lineas, l => l.StartsWith("~T|501#|") && l.Contains("50 mm²") && l.EndsWith("calculada: 40.00 ohm.|"));

            // Con once capítulos y doce materiales en el primero, cada concepto tiene su código.
            Definicion._presupuesto.CGridPresupuestos = new BindingList<cGridPresupuestos>(ModelosTests.OnceCapitulos());
            ModelosTests.CodigosDistintosYDescompuestos(Definicion.EstructuraBC3());
        }

        [Fact]
        public void Planos_InsertanLosBloquesDeLosMaterialesEnLosPuntosDelEdificioYLosUnen()
        {
            Construido();
            // The schema view is opened first, before the plan editor is pressed.
            Programa.Pulsar(Definicion, "btnEsquema_Click");
            Programa.Pulsar(Definicion, "btnEditorPlanos_Click");

            string[] lineas = File.ReadAllLines(Fichero("Proyecto_" + Global.idProyectoActual + "_1.dxf"));
            // A DXF file ends with group 0 and the value EOF.
            Assert.Equal(new[] { "  0", "EOF" }, lineas.Skip(lineas.Length - 2));
            // Pares código/valor; las entidades de la sección ENTITIES, cada una con sus grupos.
            var pares = Enumerable.Range(0, lineas.Length / 2).Select(i => Tuple.Create(int.Parse(lineas[2 * i]), lineas[2 * i + 1])).ToList();
            int inicio = pares.FindIndex(p => p.Item1 == 2 && p.Item2 == "ENTITIES") + 1;
            int fin = pares.FindIndex(inicio, p => p.Item1 == 0 && p.Item2 == "ENDSEC");
            var entidades = new List<List<Tuple<int, string>>>();
            for (int i = inicio; i < fin; i++)
            {
                // Group code 0 starts a new entity, and the following pairs belong to it until the
                // next 0.
                if (pares[i].Item1 == 0) entidades.Add(new List<Tuple<int, string>>());
                entidades.Last().Add(pares[i]);
            }
            // Returns the first value with the given group code, and throws if the entity has
            // none.
            Func<List<Tuple<int, string>>, int, string> grupo = (e, codigo) => e.First(p => p.Item1 == codigo).Item2;
            // For each INSERT, takes the block name (2) and the insertion X (10) and Y (20).
            var inserciones = entidades.Where(e => e[0].Item2 == "INSERT")
                .Select(e => grupo(e, 2) + " " + grupo(e, 10) + "," + grupo(e, 20)).ToList();
            Assert.Equal(new[]
            {
                "CT_edificio_2t 0.0,0.0",
                "CT_celdas_linea-41_101-(20_150_0) 20,150",
                "CT_celda_interruptor-43_103-(94_150_0) 94,150",
                "CT_transformador-45_141-(250_20_0) 250,20",
                "CT_cuadro_bt-47_151-(530_190_0) 530,190"
            }, inserciones);
            // Cada bloque insertado está en BLOCKS; las uniones celdas-protección-transformador-cuadro son tres
            // líneas cada una, y la del transformador sale de su punto de baja tensión (250 + 140, 20 + 100).
            foreach (string bloque in inserciones.Skip(1).Select(i => i.Split(' ')[0]))
                Assert.Contains(pares.Take(inicio), p => p.Item1 == 2 && p.Item2 == bloque);
            var uniones = entidades.Where(e => e[0].Item2 == "LINE").ToList();
            Assert.Equal(9, uniones.Count);
            Assert.Contains(uniones, e => grupo(e, 10) == "390" && grupo(e, 20) == "120");
            // El BLOCK_RECORD del cuadro enlaza (331) el handle de su INSERT; las líneas son del espacio modelo (330).
            var cuadro = entidades.First(e => e[0].Item2 == "INSERT" && grupo(e, 2).StartsWith("CT_cuadro_bt"));
            // Group 5 is the INSERT's handle. After the block's name, the first 331 pair must hold
            // that same handle.
            Assert.Equal(grupo(cuadro, 5), pares.Skip(pares.FindIndex(p => p.Item1 == 2 && p.Item2 == grupo(cuadro, 2))).First(p => p.Item1 == 331).Item2);
            // Takes the last handle (5) written before the *Model_Space name. Every LINE's owner
            // (330) must equal it.
            string modelo = pares.Take(pares.FindIndex(p => p.Item1 == 2 && p.Item2 == "*Model_Space")).Last(p => p.Item1 == 5).Item2;
            Assert.All(uniones, e => Assert.Equal(modelo, grupo(e, 330)));
        }
    }
}
