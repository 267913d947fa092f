/*
 * Generates the project documents of a built project through the Memoria screen and reads the
 * .docx files back with the Open XML SDK. The test builds a new project with
 * ExportacionesTests.Parametros, sets a title, ticks the complete project, memory and
 * calculations, and clicks Generar. It then checks headings, filled-in labels, which material
 * texts appear, and that the full project's memory and calculations sections equal the separate
 * files. A second run with a shorter title checks that the file is rewritten and still opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Drarevel;
using Drarevel.Controles;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Enterprise.Tests
{
    /// <summary>
    /// Los documentos del proyecto construido (Database/09_Textos.sql) con el código de Memoria:
    /// capítulos, etiquetas rellenadas, textos de los materiales y el proyecto completo en orden.
    /// </summary>
    [Collection("BaseDatos")]
    public class MemoriaTests
    {
        /// <summary>Los párrafos del .docx (texto y estilo), que debe abrirse como documento de Word.</summary>
        static List<Tuple<string, string>> Parrafos(string documento)
        {
            // The path is folderProyectos/Proyecto{id}/{documento}_{id}.docx, opened read-only.
            // Open throws on a file that is not a valid Word package, which fails the test. Item2
            // is null for an unstyled paragraph.
            using (WordprocessingDocument docx = WordprocessingDocument.Open(Path.Combine(Global.folderProyectos, "Proyecto" + Global.idProyectoActual, documento + "_" + Global.idProyectoActual + ".docx"), false))
                return docx.MainDocumentPart.Document.Body.Descendants<W.Paragraph>().Select(p => Tuple.Create(p.InnerText,
                    p.ParagraphProperties == null || p.ParagraphProperties.ParagraphStyleId == null ? null : p.ParagraphProperties.ParagraphStyleId.Val.Value)).ToList();
        }

        [Fact]
        public void Generar_EscribeLosDocumentosMarcadosConSusCapitulosFuncionesYMateriales()
        {
            DefinicionProyecto definicion = Programa.Definicion;
            // Set before building so that what generation reads from this folder comes from the
            // test data.
            Global.commonApplicationData = Path.Combine(BaseDatosFixture.Raiz, "Datos");
            // Las pantallas se cargan al mostrarse (Load), como en el programa.
            Programa.Ventana.Show();
            Programa.Pulsar(definicion, "btnCerrar_Click");
            Programa.Pulsar(definicion, "btnNuevo_Click");
            Application.DoEvents();
            ExportacionesTests.Parametros();
            Programa.Pulsar(definicion, "btnConstruir_Click");
            const string titulo = "Centro de transformación de la plaza Mayor, calle Real 14, Villanueva del Río";
            definicion.txtTituloProyecto.Text = titulo;
            Programa.Pulsar(definicion, "btnMemoria_Click");
            Application.DoEvents();
            // Searches all nested controls; Single needs exactly one Memoria control after the
            // click.
            Memoria memoria = definicion.Controls.Find("Memoria", true).OfType<Memoria>().Single();
            TreeView arbol = memoria.Controls.Find("tvMemoria", true).OfType<TreeView>().Single();
            // The top-level ProyectoCompleto node and the Memoria and Calculos nodes under the
            // second top-level node are ticked together.
            arbol.Nodes["ProyectoCompleto"].Checked = arbol.Nodes[1].Nodes["Memoria"].Checked = arbol.Nodes[1].Nodes["Calculos"].Checked = true;
            Programa.Pulsar(memoria, "btnGenerar_Click");

            List<string> textos = Parrafos("Memoria").Select(p => p.Item1.Trim()).ToList();
            // Los textos de los materiales entran por las reglas de Texto: los del presupuesto sí, los demás no.
            string[] titulos = { "MEMORIA", "Objeto del proyecto", "Características del centro", "Descripción de los equipos", "Celdas de línea",
                "Protección con interruptor automático", "Transformador", "Edificio", "Normativa" };
            // Filtering keeps the document's own order, so each title must appear once and in this
            // order.
            Assert.Equal(titulos, textos.Where(titulos.Contains));
            Assert.DoesNotContain(textos, t => t == "Protección con fusibles" || t == "Conjunto compacto" || t == "Edificio de seccionamiento");
            Assert.Contains("El presente proyecto, «" + titulo + "», define las condiciones técnicas y económicas de un centro de transformación situado en Sin definir.", textos);
            Assert.Contains("Tipo de centro: Centro prefabricado de superficie.", textos);
            Assert.Contains("Número de transformadores: 2, de 630 kVA; potencia asignada del transformador: 630 kVA; potencia instalada: 1260 kVA.", textos);
            Assert.Contains("2 x Transformador de distribución en aceite 24 kV/B2, de 630 kVA, 20 kV/400 V.", textos);
            Assert.Contains("Edificio prefabricado para dos transformadores, de 608 x 238 cm.", textos);
            Assert.DoesNotContain(textos, t => t.Contains("FUNC"));
            List<string> calculos = Parrafos("Calculos").Select(p => p.Item1.Trim()).ToList();
            // 630 / (√3 · 20) ≈ 18.19 A. G29 formats it with the current culture's decimal
            // separator, as the document does.
            Assert.Contains("Intensidad en media tensión (20 kV): I = S / (√3 · U) = " + 18.19m.ToString("G29") + " A.", calculos);
            Assert.Contains("Electrodo de protección: Electrodo en anillo de 8,1 x 4,4 m sin picas.", calculos);

            List<Tuple<string, string>> proyecto = Parrafos("Proyecto");
            Assert.Equal(titulo, proyecto[1].Item1);
            Assert.Equal(new[] { "MEMORIA", "CÁLCULOS", "PLIEGO DE CONDICIONES", "PRESUPUESTO", "LISTADO DE PLANOS", "ESTUDIO BÁSICO DE SEGURIDAD Y SALUD" },
                proyecto.Where(p => p.Item2 == "Heading1").Select(p => p.Item1));
            // The non-empty paragraphs of Memoria followed by those of Calculos must equal the
            // full project's paragraphs from MEMORIA up to PLIEGO DE CONDICIONES.
            Assert.Equal(textos.Where(t => t.Length > 0).Concat(calculos.Where(t => t.Length > 0)),
                proyecto.Select(p => p.Item1.Trim()).SkipWhile(t => t != "MEMORIA").TakeWhile(t => t != "PLIEGO DE CONDICIONES").Where(t => t.Length > 0));
            // N2 uses the current culture's grouping and decimal separators, and the total matches
            // the built budget.
            Assert.Contains("Presupuesto total: " + 59270m.ToString("N2") + " €.", proyecto.Select(p => p.Item1));

            // Al regenerarse más corto, el fichero se rehace entero y sigue siendo un .docx válido.
            definicion.txtTituloProyecto.Text = "CT";
            // Only Memoria is ticked for the second run.
            arbol.Nodes[1].Nodes["Memoria"].Checked = true;
            Programa.Pulsar(memoria, "btnGenerar_Click");
            // Parrafos opening the shorter file without error shows it is still a valid package.
            Assert.Contains(Parrafos("Memoria"), p => p.Item1.Contains("«CT»"));
        }
    }
}
