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

        /// <summary>
        /// Llama al manejador de obj y acepta cada ventana modal que abra; devuelve sus textos.
        /// </summary>
        public static List<string> Pulsar(object obj, string manejador, params object[] argumentos)
        {
            var textos = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Ventana v in Application.OpenForms.OfType<Ventana>().ToList())
                    {
                        textos.Add(v.Controls.OfType<Label>().First().Text);
                        v.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                obj.GetType().GetMethod(manejador, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Invoke(obj, argumentos.Length > 0 ? argumentos : new object[] { null, EventArgs.Empty });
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
        }
    }
}
