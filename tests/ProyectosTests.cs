/*
 * Tests that drive the project screens through their own event handlers, without a user. Responder
 * answers every modal dialog a handler opens, and the helpers chain together: Cerrado closes
 * whatever project is open, Guardar builds and saves a new one, and Lista and Editar reopen it
 * from the list of projects. Every helper uses the one main window from Programa, so each test
 * first calls Cerrado to clear the project the previous test left open. The guid fragment in each
 * title keeps its projects apart from those saved earlier in the same data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Drarevel;
using Ionic.Zip;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Los ficheros de proyecto: guardar y abrir (con el modo "Solo Visible" de otra versión), el
    /// filtro de la lista de Abrir y exportar/importar el zip, por los manejadores del programa.
    /// </summary>
    [Collection("BaseDatos")]
    public class ProyectosTests
    {
        /// <summary>
        /// Reflection reaches private designer fields and handlers as well as public ones.
        /// </summary>
        const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        /// <summary>
        /// GetField returns null for a wrong name, so a renamed control fails here with a
        /// NullReferenceException.
        /// </summary>
        static object Campo(object objeto, string nombre)
        {
            return objeto.GetType().GetField(nombre, Privado).GetValue(objeto);
        }

        static void Pulsar(object objeto, string manejador)
        {
            // The handlers are called as if by a click, with a null sender and empty EventArgs.
            objeto.GetType().GetMethod(manejador, Privado).Invoke(objeto, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Acepta cada diálogo modal que se abra durante la acción (Aceptar, Sí, OK); en el de abrir
        /// fichero escribe antes la ruta. Devuelve los textos que mostraron.
        /// </summary>
        static List<string> Responder(Action accion, string fichero = null)
        {
            var textos = new List<string>();
            // A WinForms Timer ticks on the UI thread, and a modal dialog keeps pumping messages
            // while accion waits on it, so each tick can reach the dialog that is blocking accion.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The ToList copy lets a dialog close during the loop without changing the
                // collection being walked.
                foreach (Form dialogo in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    textos.AddRange(dialogo.Controls.OfType<Label>().Select(l => l.Text));
                    // An editable (DropDown) combo is taken to be the file-name box of an open
                    // dialog; it gets fichero, which is null when no path was passed.
                    ComboBox nombre = dialogo.Controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (nombre != null) nombre.Text = fichero;
                    // Clicking the accept button runs that button's own handling; a form with no
                    // accept button is closed by setting OK directly.
                    if (dialogo.AcceptButton != null) ((Button)dialogo.AcceptButton).PerformClick();
                    else dialogo.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            // Disposing in finally stops the timer even if accion throws, so it cannot go on
            // answering dialogs opened by later code.
            try { accion(); }
            finally { timer.Dispose(); }
            return textos;
        }

        /// <summary>
        /// Cierra lo que haya abierto (Cerrar, Sí), como en la ventana, y deja la lista de proyectos a mano.
        /// </summary>
        static DefinicionProyecto Cerrado()
        {
            // The main window is shown first if it is not already visible.
            if (!Programa.Ventana.Visible) Programa.Ventana.Show();
            DefinicionProyecto definicion = Programa.Definicion;
            // Closing can ask to save changes; Responder answers yes.
            Responder(() => Pulsar(definicion, "btnCerrar_Click"));
            return definicion;
        }

        static DataGridViewRow FilaEmplazamiento(DefinicionProyecto definicion)
        {
            // Single throws unless exactly one row has EntidadID 1.
            return definicion.ParametrizacionProyecto.GetGridData().Rows.Cast<DataGridViewRow>().Single(f => (int)f.Cells["EntidadID"].Value == 1);
        }

        /// <summary>
        /// Nuevo, título y emplazamiento escritos como en la pantalla, y Guardar. Devuelve el número.
        /// </summary>
        static int Guardar(string titulo, string emplazamiento)
        {
            DefinicionProyecto definicion = Cerrado();
            definicion.btnNuevo_Click(null, EventArgs.Empty);
            ((TextBox)Campo(definicion, "txtTituloProyecto")).Text = titulo;
            FilaEmplazamiento(definicion).Cells["Opciones"].Value = emplazamiento;
            Responder(() => Pulsar(definicion, "btnGuardar_Click"));
            // After a save the current project number is the one just given to it.
            return Global.idProyectoActual;
        }

        static string Carpeta(int id)
        {
            // For example, id 7 gives the folder Proyecto7 under the projects folder.
            return Path.Combine(Global.folderProyectos, "Proyecto" + id);
        }

        static AbrirProyecto Lista(int seleccionado)
        {
            AbrirProyecto abrir = new AbrirProyecto(Programa.Definicion);
            // Show is used instead of ShowDialog so the test keeps control and can read and change
            // the grid.
            abrir.Show();
            Seleccionar(abrir, seleccionado);
            return abrir;
        }

        static void Seleccionar(AbrirProyecto abrir, int id)
        {
            DataGridView grid = (DataGridView)Campo(abrir, "gridProyectos");
            // Selection is cleared first so that only the chosen project stays selected.
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().Single(f => (int)f.Cells[0].Value == id).Selected = true;
        }

        static List<int> Numeros(AbrirProyecto abrir)
        {
            return ((DataGridView)Campo(abrir, "gridProyectos")).Rows.Cast<DataGridViewRow>().Select(f => (int)f.Cells[0].Value).ToList();
        }

        /// <summary>
        /// Abrir, el proyecto elegido y Editar.
        /// </summary>
        static List<string> Editar(int id)
        {
            DefinicionProyecto definicion = Cerrado();
            AbrirProyecto abrir = Lista(id);
            Pulsar(abrir, "btnEditar_Click");
            // AbrirProyecto_OK gets the list form, from which the selected project is read; the
            // messages it raises are returned so tests can check them.
            return Responder(() => definicion.GetType().GetMethod("AbrirProyecto_OK", Privado).Invoke(definicion, new object[] { abrir }));
        }

        [Fact]
        public void GuardarYAbrir_RestauraTituloYValores_YOtraVersionSeAbreSoloVisible()
        {
            DefinicionProyecto definicion = Cerrado();
            definicion.btnNuevo_Click(null, EventArgs.Empty);
            // A new project with no title is refused with the IndicarTitulo message.
            Assert.Contains(Mensajes.Diccionario["IndicarTitulo"], Responder(() => Pulsar(definicion, "btnGuardar_Click")));
            FilaEmplazamiento(definicion).Cells["Opciones"].Value = "";
            // An empty value in the row with EntidadID 1 is refused too, and no Proyecto.xml is
            // written.
            Assert.Contains("Debe rellenar todos los parametros.", Responder(() => Pulsar(definicion, "btnGuardar_Click")));
            Assert.False(File.Exists(Path.Combine(Carpeta(Global.idProyectoActual), "Proyecto.xml")));

            string titulo = "Guardado " + Guid.NewGuid().ToString("N").Substring(0, 6);
            int id = Guardar(titulo, "Bilbao norte");
            string fichero = Path.Combine(Carpeta(id), "Proyecto.xml");
            // The saved file records the database version; the last step of this test relies on
            // it.
            Assert.Contains("<BBDD>" + Global.versionBBDD + "</BBDD>", File.ReadAllText(fichero));

            Editar(id);
            TextBox txtTitulo = (TextBox)Campo(definicion, "txtTituloProyecto");
            Assert.Equal(titulo, txtTitulo.Text);
            Assert.Equal(id.ToString(), ((Label)Campo(definicion, "lblNumero")).Text);
            Assert.Equal("Bilbao norte", FilaEmplazamiento(definicion).Cells["Opciones"].Value);
            // Loading a project does not count as a change.
            Assert.False(Global.proyectoCambiado);
            // Las entidades sin reglas de opciones tienen su lista, y guardar y abrir otra vez conserva el texto escrito.
            Assert.Equal(3, ((DataGridViewComboBoxCell)definicion.ParametrizacionProyecto.GetGridData().Rows.Cast<DataGridViewRow>()
                .Single(f => (int)f.Cells["EntidadID"].Value == 22).Cells["Opciones"]).Items.Count);
            // The log length is taken now so that the check below reads only lines written after
            // it.
            string log = File.ReadAllText(Log.RUTA);
            Responder(() => Pulsar(definicion, "btnGuardar_Click"));
            Editar(id);
            Assert.Equal("Bilbao norte", FilaEmplazamiento(definicion).Cells["Opciones"].Value);
            // Saving and reopening must not log that the typed value is missing from the possible
            // values.
            Assert.DoesNotContain("no se encuentra en Valores Posibles", File.ReadAllText(Log.RUTA).Substring(log.Length));
            txtTitulo.Text = titulo + " bis";
            Assert.True(Global.proyectoCambiado);

            // Setting the stored version to 0 makes the file look as if it came from another
            // version.
            File.WriteAllText(fichero, File.ReadAllText(fichero).Replace("<BBDD>" + Global.versionBBDD + "</BBDD>", "<BBDD>0</BBDD>"));
            Assert.Contains(Editar(id), t => t.Contains("'No Editable'"));
            Assert.Equal("Amikit.NET - Solo Visible", Programa.Ventana.Text);
            Assert.True(definicion.ParametrizacionProyecto.GetGridData().ReadOnly);
            // Pressing Editar again makes the project editable and restores the plain window
            // title.
            Responder(() => Pulsar(definicion, "btnEditar_Click"));
            Assert.Equal("Amikit.NET", Programa.Ventana.Text);
            Assert.False(definicion.ParametrizacionProyecto.GetGridData().ReadOnly);
        }

        [Fact]
        public void Filtro_PorTituloNumeroYFechas()
        {
            // The shared guid fragment makes the title filter match only the two projects of this
            // test.
            string marca = Guid.NewGuid().ToString("N").Substring(0, 6);
            int alfa = Guardar("Alfa " + marca, "Bilbao");
            int beta = Guardar("Beta " + marca, "Vitoria");
            Cerrado();
            AbrirProyecto abrir = Lista(alfa);
            List<int> todos = Numeros(abrir);
            // The list shows project numbers from highest to lowest.
            Assert.Equal(todos.OrderByDescending(n => n), todos);

            ((TextBox)Campo(abrir, "txtTitulo")).Text = "Alfa " + marca;
            Pulsar(abrir, "btnFiltrar_Click");
            Assert.Equal(new[] { alfa }, Numeros(abrir));

            ((TextBox)Campo(abrir, "txtTitulo")).Text = "";
            ((TextBox)Campo(abrir, "txtProyecto_Desde")).Text = beta.ToString();
            ((TextBox)Campo(abrir, "txtProyecto_Hasta")).Text = beta.ToString();
            Pulsar(abrir, "btnFiltrar_Click");
            Assert.Equal(new[] { beta }, Numeros(abrir));

            // Un texto pegado que no es un número no cuenta como límite.
            ((TextBox)Campo(abrir, "txtProyecto_Desde")).Text = "12a";
            Pulsar(abrir, "btnFiltrar_Click");
            // Desde "12a" is not a number and is ignored, while Hasta is still beta, so the list
            // keeps every number up to beta.
            Assert.Equal(todos.Where(n => n <= beta), Numeros(abrir));

            ((DateTimePicker)Campo(abrir, "dtFechaDesde")).Value = DateTime.Today.AddDays(-3);
            ((DateTimePicker)Campo(abrir, "dtFechaHasta")).Value = DateTime.Today.AddDays(-1);
            Pulsar(abrir, "btnFiltrar_Click");
            // The test expects no project in the list to fall between three days ago and
            // yesterday.
            Assert.Empty(Numeros(abrir));
            abrir.Close();
        }

        [Fact]
        public void ExportarEImportarZip_DaUnProyectoNuevoIgual_QueSeBorra()
        {
            string titulo = "Zip " + Guid.NewGuid().ToString("N").Substring(0, 6);
            int id = Guardar(titulo, "Donostia");
            // An extra rtf named after the project number checks that files beside Proyecto.xml
            // are exported and renamed on import.
            File.WriteAllText(Path.Combine(Carpeta(id), "Proyecto_" + id + "_Lista.rtf"), "{\\rtf1 lista}");
            Cerrado();
            AbrirProyecto abrir = Lista(id);

            Responder(() => Pulsar(abrir, "btnExportar_Click"));
            // The zip goes to the projects folder, named with the number and the title.
            string zip = Path.Combine(Global.folderProyectos, "Proyecto_" + id + "_" + titulo + ".zip");
            using (ZipFile leido = ZipFile.Read(zip))
                Assert.Equal(new[] { "Proyecto.xml", "Proyecto_" + id + "_Lista.rtf" }, leido.EntryFileNames.OrderBy(n => n));

            // The path of the zip is written into the file dialog the import opens.
            Responder(() => Pulsar(abrir, "btnImportar_Click"), zip);
            // The import makes a new project with the highest number, and the list selects it.
            int nuevo = Numeros(abrir).Max();
            Assert.Equal(nuevo, abrir.idProyecto);
            Assert.True(nuevo > id);
            // The XML is copied unchanged, while the rtf is renamed with the new number.
            Assert.Equal(File.ReadAllText(Path.Combine(Carpeta(id), "Proyecto.xml")), File.ReadAllText(Path.Combine(Carpeta(nuevo), "Proyecto.xml")));
            Assert.True(File.Exists(Path.Combine(Carpeta(nuevo), "Proyecto_" + nuevo + "_Lista.rtf")));

            Seleccionar(abrir, nuevo);
            // Deleting asks for confirmation, which Responder accepts; the project leaves the list
            // and its folder is removed.
            Responder(() => Pulsar(abrir, "btnBorrar_Click"));
            Assert.DoesNotContain(nuevo, Numeros(abrir));
            Assert.False(Directory.Exists(Carpeta(nuevo)));
            abrir.Close();
        }
    }
}
