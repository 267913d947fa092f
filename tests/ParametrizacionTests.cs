/*
 * UI tests that drive the parameters screen of a new project through its own event handlers on the
 * shared Programa window. Invocar and Campo use reflection to reach handlers and private fields.
 * Nuevo closes any open project and presses New. Elegir sets a combo value directly, while
 * ElegirEnLaLista picks an item through the editing combo. Validar runs the range check. After
 * each change, Esperar pumps messages until both background workers finish, and only then are the
 * grid's Opciones cells read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Drarevel;
using Drarevel.Controles;
using NorveVia;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// La pantalla de parámetros de un proyecto nuevo con el catálogo de Database/03 (las reglas de la
    /// entidad 12 sobre 18, 22 y 60 y el rango de 22), por sus manejadores.
    /// </summary>
    [Collection("BaseDatos")]
    public class ParametrizacionTests
    {
        /// <summary>
        /// Public is included too, so the same helpers reach public and private members.
        /// </summary>
        const BindingFlags Privado = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        static object Invocar(object objeto, string metodo, params object[] args)
        {
            return objeto.GetType().GetMethod(metodo, Privado).Invoke(objeto, args);
        }

        static object Campo(object objeto, string nombre)
        {
            return objeto.GetType().GetField(nombre, Privado).GetValue(objeto);
        }

        /// <summary>
        /// Atiende la cola de mensajes de la ventana hasta que terminan los dos trabajos en segundo plano
        /// de la pantalla (su fin vuelve por ella, como en el programa).
        /// </summary>
        static void Esperar(ParametrizacionProyecto pantalla)
        {
            // A limit of 20 seconds makes the test fail instead of hanging if a worker never
            // stops.
            DateTime limite = DateTime.Now.AddSeconds(20);
            while (new[] { "backgroundWorker1", "backgroundWorker2" }.Any(b => ((BackgroundWorker)Campo(pantalla, b)).IsBusy))
            {
                Assert.True(DateTime.Now < limite, "un BackgroundWorker no termina");
                // The workers' completion comes back through this thread's message queue, so
                // IsBusy only clears while messages are pumped.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Cierra lo abierto y pulsa Nuevo, como en la ventana; la pantalla se carga al mostrarse.</summary>
        static ParametrizacionProyecto Nuevo()
        {
            // The window is shown first, because the screen loads when it is shown.
            Programa.Ventana.Show();
            DefinicionProyecto definicion = Programa.Definicion;
            Programa.Pulsar(definicion, "btnCerrar_Click");
            definicion.btnNuevo_Click(definicion, EventArgs.Empty);
            // Pumping once lets the new screen start loading before waiting for its workers.
            Application.DoEvents();
            Esperar(definicion.ParametrizacionProyecto);
            return definicion.ParametrizacionProyecto;
        }

        static DataGridViewRow Fila(ParametrizacionProyecto pantalla, int idEntidad)
        {
            // A row is found by the integer in its EntidadID cell; Single fails if that entity has
            // no row or more than one.
            return pantalla.GetGridData().Rows.Cast<DataGridViewRow>().Single(f => (int)f.Cells["EntidadID"].Value == idEntidad);
        }

        static object Valor(ParametrizacionProyecto pantalla, int idEntidad)
        {
            return Fila(pantalla, idEntidad).Cells["Opciones"].Value;
        }

        static List<int> Opciones(ParametrizacionProyecto pantalla, int idEntidad)
        {
            // The combo items are ValorPosibleDL, and their IDValor values are returned in list
            // order.
            return ((DataGridViewComboBoxCell)Fila(pantalla, idEntidad).Cells["Opciones"]).Items.Cast<ValorPosibleDL>().Select(v => v.IDValor).ToList();
        }

        /// <summary>Elige un valor en el combo de la entidad como en la pantalla: celda actual y su valor (CellValueChanged).</summary>
        static void Elegir(ParametrizacionProyecto pantalla, int idEntidad, object valor)
        {
            DataGridViewCell celda = Fila(pantalla, idEntidad).Cells["Opciones"];
            pantalla.GetGridData().CurrentCell = celda;
            // The value is set inside Programa.Pulsar, as a user action, so CellValueChanged fires
            // and its work completes before Esperar.
            Programa.Pulsar(() => celda.Value = valor);
            Esperar(pantalla);
        }

        /// <summary>
        /// Elige en la lista del combo como el usuario: la celda se edita al entrar, su lista elige el elemento con
        /// ese texto y la fila siguiente pasa a ser la actual (Enter). Devuelve los avisos.
        /// </summary>
        static List<string> ElegirEnLaLista(ParametrizacionProyecto pantalla, int idEntidad, string texto)
        {
            DataGridView grid = pantalla.GetGridData();
            DataGridViewRow fila = Fila(pantalla, idEntidad);
            grid.CurrentCell = fila.Cells["Opciones"];
            // Making the cell current starts editing, so EditingControl is that cell's ComboBox.
            var combo = (ComboBox)grid.EditingControl;
            // The item is found by its displayed text; IndexOf gives -1 if no item has that text.
            List<string> avisos = Programa.Pulsar(() => combo.SelectedIndex = combo.Items.Cast<object>().Select(combo.GetItemText).ToList().IndexOf(texto));
            Esperar(pantalla);
            // Moving to the next row commits the edit, as Enter would, and may start more
            // background work.
            grid.CurrentCell = grid.Rows[fila.Index + 1].Cells["Opciones"];
            Esperar(pantalla);
            return avisos;
        }

        /// <summary>Escribe el texto en el combo (KeyPress pide la comprobación del rango) y valida la celda; deja los avisos.</summary>
        static DataGridViewCellValidatingEventArgs Validar(ParametrizacionProyecto pantalla, DataGridViewCell celda, string texto, List<string> avisos)
        {
            // KeyPress gets the first character of the text and a new ComboBox as sender.
            Invocar(pantalla, "comboBox_KeyPress", new ComboBox(), new KeyPressEventArgs(texto[0]));
            // The constructor of DataGridViewCellValidatingEventArgs is not public, so it is
            // created with Activator and the non-public flags. Its arguments are the column, the
            // row and the typed text.
            var e = (DataGridViewCellValidatingEventArgs)Activator.CreateInstance(typeof(DataGridViewCellValidatingEventArgs), Privado, null,
                new object[] { celda.ColumnIndex, celda.RowIndex, texto }, null);
            avisos.AddRange(Programa.Pulsar(pantalla, "parametrosDataGrid_CellValidating", pantalla.GetGridData(), e));
            return e;
        }

        static string Rtf(string texto)
        {
            return string.Concat(texto.Select(c => c > 127 ? @"\u" + (int)c + "?" : c.ToString()));
        }

        [Fact]
        public void Nuevo_MuestraSeccionesGruposYEntidadesConSusValoresPreferentes()
        {
            ParametrizacionProyecto pantalla = Nuevo();
            List<DataGridViewRow> filas = pantalla.GetGridData().Rows.Cast<DataGridViewRow>().ToList();

            // The rows go in order: section title, group as "- name", then the group's entities.
            Assert.Equal(new[] { "DATOS GENERALES", "- Emplazamiento", "Emplazamiento", "CENTRO DE TRANSFORMACIÓN", "- Tipo de centro", "Tipo de centro",
                "- Transformadores", "Número de transformadores", "Potencia del transformador (kVA)", "- Protecciones", "Protección de los transformadores" },
                filas.Select(f => f.Cells["Parametros"].Value.ToString().Trim()));
            Assert.True(filas.All(f => f.Visible));
            // Entity 1 has no value of its own and shows the text "Sin definir".
            Assert.Equal("Sin definir", Valor(pantalla, 1));
            Assert.Equal(651, Valor(pantalla, 12));
            Assert.Equal(182, Valor(pantalla, 18));
            // While entity 12 is 651, entity 18 offers both 181 and 182 and shows 182.
            Assert.Equal(new[] { 181, 182 }, Opciones(pantalla, 18));
            // Cada combo muestra el preferente de la lista del proyecto (el id, o el texto en los numéricos).
            foreach (TVPEntidadValorDL preferente in pantalla.ObtenerListaPreferentes().Where(p => p.IDEntidad != 1))
                Assert.Equal(preferente.IDEntidad == 22 ? (object)preferente.Valor : preferente.IDValorPreferente, Valor(pantalla, preferente.IDEntidad));
        }

        [Fact]
        public void ElegirTipoDeCentro_CambiaLoQueDicenSusReglas()
        {
            ParametrizacionProyecto pantalla = Nuevo();

            // Choosing 652 sets entity 18 to 181 as its only option, entity 22 to "400" and entity
            // 60 to 601.
            Elegir(pantalla, 12, 652);
            Assert.Equal(new object[] { 181, "400", 601 }, new[] { Valor(pantalla, 18), Valor(pantalla, 22), Valor(pantalla, 60) });
            Assert.Equal(new[] { 181 }, Opciones(pantalla, 18));
            Assert.True(Fila(pantalla, 22).Visible);
            // The image list is a private field; the image for entity 22 follows its value, 222.
            var imagenes = (List<EntidadImagenValorDL>)Campo(pantalla, "listaEntidadesImagen");
            Assert.Equal("potencia_400_compacto.png", imagenes.Single(i => i.IDEntidad == 22).NombreImagen);
            Assert.Equal(222, imagenes.Single(i => i.IDEntidad == 22).IDValor);

            // Choosing 653 forces entity 18 to 180 and hides the power row.
            Elegir(pantalla, 12, 653);
            Assert.Equal(180, Valor(pantalla, 18));
            Assert.Equal(new[] { 180 }, Opciones(pantalla, 18));
            Assert.False(Fila(pantalla, 22).Visible);

            Elegir(pantalla, 12, 651);
            Assert.True(Fila(pantalla, 22).Visible);
            Assert.Equal(new[] { 181, 182 }, Opciones(pantalla, 18));
            // La regla de función: 2 x 630 kVA > 1000 pide interruptor automático.
            Elegir(pantalla, 22, "630");
            Assert.Equal(602, Valor(pantalla, 60));
        }

        [Fact]
        public void ElegirEnLasListasUnaTrasOtra_CambiaCadaVezLasFilasQueDependen()
        {
            ParametrizacionProyecto pantalla = Nuevo();
            DataGridView grid = pantalla.GetGridData();
            // The log length is saved, so only text written during this test is checked at the
            // end.
            string log = File.ReadAllText(Log.RUTA);

            // Entrar en una lista y salir sin elegir deja su valor.
            grid.CurrentCell = Fila(pantalla, 12).Cells["Opciones"];
            grid.CurrentCell = Fila(pantalla, 18).Cells["Opciones"];
            Assert.Equal(651, Valor(pantalla, 12));

            // Choosing 652 gives no warnings and leaves 181 as the only option for entity 18,
            // displayed as its text.
            Assert.Empty(ElegirEnLaLista(pantalla, 12, "652"));
            Assert.Equal(new[] { 181 }, Opciones(pantalla, 18));
            Assert.Equal("1 transformador", Fila(pantalla, 18).Cells["Opciones"].FormattedValue);
            // Choosing 653 returns one warning and hides the power row.
            Assert.Equal(new[] { "Un centro de seccionamiento no lleva transformadores: no se piden su número ni su potencia." },
                ElegirEnLaLista(pantalla, 12, "653"));
            Assert.False(Fila(pantalla, 22).Visible);
            ElegirEnLaLista(pantalla, 12, "651");
            ElegirEnLaLista(pantalla, 22, "630");
            Assert.Equal(602, Valor(pantalla, 60));
            // Only the new part of the log is searched, and it must not contain "Error".
            Assert.DoesNotContain("Error", File.ReadAllText(Log.RUTA).Substring(log.Length));
        }

        [Fact]
        public void PotenciaFueraDeRango_MuestraElErrorDelRangoYNoSeAcepta()
        {
            ParametrizacionProyecto pantalla = Nuevo();
            DataGridViewComboBoxCell celda = (DataGridViewComboBoxCell)Fila(pantalla, 22).Cells["Opciones"];
            pantalla.GetGridData().CurrentCell = celda;
            // The preferred power is saved so it can be checked after the rejected value.
            string preferente = pantalla.ObtenerListaPreferentes().Single(p => p.IDEntidad == 22).Valor;
            var avisos = new List<string>();

            // 1200 is out of range: validation is cancelled with the range warning, the preferred
            // value stays, and 1200 is not added to the items.
            Assert.True(Validar(pantalla, celda, "1200", avisos).Cancel);
            Assert.Equal(new[] { "La potencia del transformador debe estar entre 100 y 630 kVA." }, avisos);
            Assert.Equal(preferente, pantalla.ObtenerListaPreferentes().Single(p => p.IDEntidad == 22).Valor);
            Assert.DoesNotContain("1200", celda.Items.Cast<ValorPosibleDL>().Select(v => v.Valor));

            avisos.Clear();
            // 500 is in range: it is accepted without warnings and added to the combo as a new
            // item.
            Assert.False(Validar(pantalla, celda, "500", avisos).Cancel);
            Assert.Empty(avisos);
            Assert.Contains("500", celda.Items.Cast<ValorPosibleDL>().Select(v => v.Valor));

            // Tras otro valor rechazado, elegir en otra lista sigue aplicando sus reglas.
            Assert.True(Validar(pantalla, celda, "1200", avisos).Cancel);
            // Choosing 652 still sets entity 18 to 181.
            Elegir(pantalla, 12, 652);
            Assert.Equal(181, Valor(pantalla, 18));
        }

        [Fact]
        public void ExportarRtf_EscribeCadaParametroConSuValor()
        {
            ParametrizacionProyecto pantalla = Nuevo();
            // With no project title, export stops with a single warning.
            Assert.Equal(new[] { "Indique el título del proyecto." }, Programa.Pulsar(pantalla, "btnExportToRTF_Click"));
            ((TextBox)Campo(Programa.Definicion, "txtTituloProyecto")).Text = "Parámetros RTF";
            // The file is named after the title and written to the My Documents folder. It is
            // deleted first, so reading it proves a new write.
            string fichero = Path.Combine(Global.folderMyDocuments, "Parámetros RTF.rtf");
            File.Delete(fichero);

            // Sin visor para Process.Start el programa avisa y sigue.
            Programa.Pulsar(pantalla, "btnExportToRTF_Click");

            // Reading the file here fails if the export did not write it.
            string rtf = File.ReadAllText(fichero);
            Assert.Contains(@"Proyecto Par\u225?metros RTF", rtf);
            Assert.Contains(@"CENTRO DE TRANSFORMACI\u211?N", rtf);
            foreach (int idEntidad in new[] { 1, 12, 18, 22, 60 })
            {
                DataGridViewRow fila = Fila(pantalla, idEntidad);
                // In the RTF table, each parameter cell is followed by its value cell, both
                // escaped by Rtf.
                Assert.Contains(Rtf(fila.Cells["Parametros"].Value.ToString()) + @"}\cell" + Environment.NewLine + @"\pard\intbl\ql{\fs20 "
                    + Rtf(fila.Cells["Opciones"].FormattedValue.ToString()) + @"}\cell", rtf);
            }
            // Entity 1's row is written with "Sin definir" as its value.
            Assert.Contains(@"Emplazamiento}\cell" + Environment.NewLine + @"\pard\intbl\ql{\fs20 Sin definir}\cell", rtf);
        }
    }
}
