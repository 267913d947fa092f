using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Drarevel;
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
