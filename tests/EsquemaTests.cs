using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Drarevel;
using Drarevel.Controles;
using Drarevel.Controles.Esquema;
using LanvoTor;
using NorveVia;
using NorveVia.InterfazUsuario;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// La vista de esquema de un proyecto construido con un juego de parámetros que el catálogo de Database/05
    /// resuelve (ids de valor de las entidades 12, 18, 22 y 60), pulsando los botones del programa.
    /// </summary>
    [Collection("BaseDatos")]
    public class EsquemaTests
    {
        static DefinicionProyecto Definicion { get { return Programa.Definicion; } }

        /// <summary>Proyecto nuevo con esos valores, construido, en la vista de esquema.</summary>
        static PanelEsquema Esquema(params int[] valores)
        {
            Global.pathEsquemas = Path.Combine(BaseDatosFixture.Raiz, "Datos", "Esquemas");
            Programa.Ventana.Show();
            Programa.Pulsar(Definicion, "btnCerrar_Click");
            Programa.Pulsar(Definicion, "btnNuevo_Click");
            Application.DoEvents();
            DataTable tabla = new ValoresBL().SelectAll();
            int[] entidades = { 12, 18, 22, 60 };
            for (int i = 0; i < entidades.Length; i++)
            {
                DataRow valor = tabla.Select("ID_Valor = " + valores[i])[0];
                TVPEntidadValorDL preferente = Definicion.ParametrizacionProyecto.ObtenerListaPreferentes().Single(p => p.IDEntidad == entidades[i]);
                preferente.IDValorPreferente = valores[i];
                preferente.Valor = valor["Valor"].ToString();
                preferente.ValorNumerico = Convert.ToDouble(valor["ValorNumerico"]);
            }
            Programa.Pulsar(Definicion, "btnConstruir_Click");
            Programa.Pulsar(Definicion, "btnEsquema_Click");
            return Definicion._esquema;
        }

        /// <summary>Los materiales de una fila del panel, de izquierda a derecha.</summary>
        static List<PicEsquema> Celdas(EsquemaTable fila)
        {
            return fila.Controls.OfType<PicEsquema>().OrderBy(p => fila.GetColumn(p)).ToList();
        }

        [Fact]
        public void Esquema_MuestraCadaMaterialConSuImagenYNombreEnElOrdenDeConstaDe()
        {
            // Juego E: prefabricado, dos transformadores de 630 kVA, interruptor automático.
            PanelEsquema panel = Esquema(651, 182, 223, 602);

            Assert.False(panel.panelTablaSuperior.Visible);
            Assert.Equal(202, panel.panelTablaInferior.cGridPresupuestos.ID_MATERIAL);
            List<int?> necesidades = new MaterialesBL().Consta_De(0, 202, Definicion.Preferentes).Select(c => (int?)c.NecesidadHija).ToList();
            List<PicEsquema> celdas = Celdas(panel.panelTablaInferior);
            Assert.Equal(new int?[] { 41, 43, 45, 47, 53 }, celdas.Select(p => p.cGridPresupuestos.ID_NECESIDAD));
            Assert.Equal(necesidades.Where(n => celdas.Any(p => p.cGridPresupuestos.ID_NECESIDAD == n)), celdas.Select(p => p.cGridPresupuestos.ID_NECESIDAD));
            Assert.Equal(new int?[] { 101, 103, 141, 151, 181 }, celdas.Select(p => p.cGridPresupuestos.ID_MATERIAL));
            foreach (PicEsquema celda in celdas)
            {
                Assert.NotNull(celda.Image);
                Assert.Equal(celda.cGridPresupuestos.NOMBREMATERIAL, ((Label)celda.Tag).Text);
            }
            // El electrodo no está en ningún edificio: va a la tercera fila.
            PicEsquema electrodo = panel.Controls[0].Controls.OfType<EsquemaTable>().Last().Controls.OfType<PicEsquema>().Single();
            Assert.Equal(303, electrodo.cGridPresupuestos.ID_MATERIAL);
            Assert.NotNull(electrodo.Image);

            // Pulsar una celda la selecciona.
            Programa.Pulsar(celdas[1], "PicEsquema_MouseClick", celdas[1], new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.Same(celdas[1].cGridPresupuestos, panel.cGridPresupuestosSeleccionada);
        }

        [Fact]
        public void Borrar_EdificioDeSeccionamiento_LoRechazaYLoDeja()
        {
            // Juego D: centro de seccionamiento, sin transformador: su edificio (necesidad 46) va arriba.
            PanelEsquema panel = Esquema(653, 180, 222, 601);
            Assert.Equal(204, panel.panelTablaSuperior.cGridPresupuestos.ID_MATERIAL);
            Assert.Equal(new int?[] { 101 }, Celdas(panel.panelTablaSuperior).Select(p => p.cGridPresupuestos.ID_MATERIAL));

            EsquemaTable edificio = panel.panelTablaSuperior;
            Programa.Pulsar(edificio, "EsquemaTable_MouseClick", edificio, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            List<string> mensajes = Programa.Pulsar(edificio, "MenuContextualBorrar");

            Assert.Equal(new[] { Mensajes.Diccionario["txtBorrarEdifSeccionamiento"] }, mensajes);
            Assert.Contains(panel.CGridPresupuestos, f => f.ID_MATERIAL == 204);
            Assert.Same(edificio.cGridPresupuestos, panel.cGridPresupuestosSeleccionada);
        }
    }
}
