using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Drarevel;
using Drarevel.Controles;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// La ventana principal tal como la arranca Program (sin Application.Run). Se crea una vez por
    /// proceso, como en el programa; los datos van a $HOME/AmikitPruebas (App.config de las pruebas).
    /// </summary>
    public static class Programa
    {
        static readonly Lazy<Form> ventana = new Lazy<Form>(() =>
        {
            if (Directory.Exists(Global.folderMyDocuments))
                Directory.Delete(Global.folderMyDocuments, true);
            return Program.VentanaPrincipal();
        });

        public static Form Ventana { get { return ventana.Value; } }

        public static DefinicionProyecto Definicion { get { return Ventana.Controls.OfType<DefinicionProyecto>().Single(); } }

        /// <summary>Diálogo que no se abre nunca: Pulsar sin diálogo sólo contesta avisos.</summary>
        class SinDialogo : Form { }

        /// <summary>
        /// Llama al manejador de obj y acepta cada ventana modal que abra; devuelve sus textos.
        /// </summary>
        public static List<string> Pulsar(object obj, string manejador, params object[] argumentos)
        {
            return Pulsar<SinDialogo>(obj, manejador, null, argumentos);
        }

        /// <summary>Como Pulsar, y en el diálogo T que abra el manejador hace enDialogo.</summary>
        public static List<string> Pulsar<T>(object obj, string manejador, Action<T> enDialogo, params object[] argumentos) where T : Form
        {
            return Pulsar(() => obj.GetType().GetMethod(manejador, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(obj, argumentos.Length > 0 ? argumentos : new object[] { null, EventArgs.Empty }), DialogResult.OK, enDialogo);
        }

        /// <summary>Hace la acción contestando con respuesta cada aviso que abra; devuelve sus textos.</summary>
        public static List<string> Pulsar(Action accion, DialogResult respuesta = DialogResult.OK)
        {
            return Pulsar<SinDialogo>(accion, respuesta, null);
        }

        /// <summary>
        /// Hace la acción contestando con respuesta cada aviso (Ventana) que abra; en el diálogo T que abra hace
        /// enDialogo una vez (y lo cierra si sigue abierto). Devuelve los textos de los avisos.
        /// </summary>
        static List<string> Pulsar<T>(Action accion, DialogResult respuesta, Action<T> enDialogo) where T : Form
        {
            var textos = new List<string>();
            bool enviada = false, hecha = false;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Ventana v in Application.OpenForms.OfType<Ventana>().Where(v => !(v is T)).ToList())
                    {
                        textos.Add(v.Controls.OfType<Label>().First().Text);
                        v.DialogResult = respuesta;
                    }
                    T dialogo = Application.OpenForms.OfType<T>().FirstOrDefault();
                    if (dialogo == null || Application.OpenForms.OfType<Ventana>().Any(v => !(v is T))) return;
                    if (hecha) dialogo.Close();
                    else if (!enviada)
                    {
                        enviada = true;
                        dialogo.BeginInvoke((MethodInvoker)(() => { enDialogo(dialogo); hecha = true; }));
                    }
                };
                timer.Start();
                accion();
            }
            return textos;
        }
    }

    [Collection("BaseDatos")]
    public class ProgramaTests
    {
        [Fact]
        public void Arranque_AbreAmikitConUnProyectoNuevoParametrizado()
        {
            Assert.Equal("Amikit.NET", Programa.Ventana.Text);
            DefinicionProyecto definicion = Programa.Definicion;
            Assert.Equal(DockStyle.Fill, definicion.Dock);
            Assert.NotNull(definicion.ParametrizacionProyecto);
            Assert.True(Directory.Exists(Global.folderProyectos));
            // Lo que el arranque lee de la base de datos: las entidades de la pantalla con su sección y el preferente
            // que las reglas dan a un proyecto nuevo (el tipo de centro 651 pide 2 transformadores, 182).
            Assert.Equal(new[] { "1 Emplazamiento 11", "2 Tipo de centro 651", "2 Número de transformadores 182", "2 Potencia del transformador (kVA) 222", "2 Protección de los transformadores 601" },
                Global.listaEntidades.Select(e => e.IDSeccionEntidad + " " + e.Nombre + " " + Global.listaEntidadValorPreferenteProyectoInicial.Single(p => p.IDEntidad == e.IDEntidad).IDValorPreferente));
        }
    }
}
