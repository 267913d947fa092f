/*
 * Drives the budget editing buttons of DefinicionProyecto from start to finish. Each test starts a
 * new project with one of the four-value parameter sets, builds it and opens the budget. It then
 * selects grid rows and calls the add, substitute, delete and define handlers through
 * Programa.Pulsar, which answers dialogs and collects message texts. Results are checked against
 * Mensajes.Diccionario entries, row chapter and amount, and the budget total. All tests share the
 * one main window, so each first calls NuevoYConstruir to replace the project the previous test
 * left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Drarevel;
using Drarevel.Controles;
using NorveVia.InterfazUsuario;
using Xunit;
using PresupuestoUI = Drarevel.Controles.Presupuesto.Presupuesto;
using TipoFila = ObsaVio.Enums.GridPresupuestosTipoFilaEnum;

namespace Enterprise.Tests
{
    /// <summary>
    /// Añadir, sustituir, borrar y definir materiales del presupuesto tras Construir, con los botones de
    /// DefinicionProyecto y el catálogo de Database/05 y 11.
    /// </summary>
    [Collection("BaseDatos")]
    public class MaterialesTests
    {
        // Valor de las entidades 12, 18, 22 y 60.
        static readonly string[] JuegoE = { "PFU", "2", "630", "INT" };
        /// <summary>
        /// Same as JuegoE but with one transformer, whose building has no room for three line cells
        /// plus the protection cell.
        /// </summary>
        static readonly string[] JuegoB = { "PFU", "1", "630", "INT" };
        /// <summary>
        /// Compact assembly with fuses at 400 kVA, which the ErrorAnadir1 and ErrorAnadir3 cases
        /// rely on.
        /// </summary>
        static readonly string[] JuegoC = { "CMP", "1", "400", "FUS" };
        // Seccionamiento con un transformador: el edificio 204 no admite ninguno.
        static readonly string[] JuegoSec = { "SEC", "1", "400", "FUS" };

        static DefinicionProyecto Definicion { get { return Programa.Definicion; } }

        /// <summary>
        /// The steps must run in this order: Show lets the screens load, Cerrar drops the previous
        /// project, and Nuevo creates one whose parameters are overwritten before Construir.
        /// Presupuesto then creates the budget control that Total and Seleccionar read.
        /// </summary>
        static void NuevoYConstruir(string[] juego)
        {
            Programa.Ventana.Show();
            Programa.Pulsar(Definicion, "btnCerrar_Click");
            // Called directly, not through Pulsar, so no timer answers a message box opened during
            // this call.
            Definicion.btnNuevo_Click(Definicion, EventArgs.Empty);
            // Lets the messages queued by Nuevo run before the parameters are changed.
            Application.DoEvents();
            int[] entidades = { 12, 18, 22, 60 };
            for (int i = 0; i < entidades.Length; i++)
                Definicion.ParametrizacionProyecto.updateEntidad(entidades[i], juego[i]);
            Programa.Pulsar(Definicion, "btnConstruir_Click");
            Programa.Pulsar(Definicion, "btnPresupuesto_Click");
        }

        static List<cGridPresupuestos> Materiales()
        {
            // Rows of any other TipoFila are skipped, so lookups by ID_MATERIAL or ID_NECESIDAD
            // see only materials.
            return Definicion.BindingcGridPresupuestos.Where(f => f.TipoFila == TipoFila.Material).ToList();
        }

        /// <summary>
        /// Only readable after btnPresupuesto_Click has created _presupuesto.
        /// </summary>
        static decimal Total { get { return Definicion._presupuesto._cUIData.TotalPresupuesto; } }

        static void Seleccionar(int idMaterial)
        {
            DataGridView grid = Definicion._presupuesto.gridPresupuesto;
            // Clearing first leaves exactly one selected row for the handler to act on.
            grid.ClearSelection();
            // Single throws unless exactly one material row has that id, so tests may only pick
            // materials present once.
            grid.Rows.Cast<DataGridViewRow>().Single(r => r.DataBoundItem is cGridPresupuestos f && f.TipoFila == TipoFila.Material && f.ID_MATERIAL == idMaterial).Selected = true;
        }

        static IEnumerable<Control> Controles(Control control)
        {
            // Depth first, each control before its children, so buttons and combos nested inside
            // panels are found.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controles(c)));
        }

        static IEnumerable<TreeNode> Nodos(TreeNodeCollection nodos)
        {
            return nodos.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodos(n.Nodes)));
        }

        static TreeView Arbol(AñadirSustituirMaterial dialogo)
        {
            // Reads the private tree by reflection; the field name must match the dialog's field.
            return (TreeView)typeof(AñadirSustituirMaterial).GetField("tvMateriales", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialogo);
        }

        /// <summary>
        /// Elige en el diálogo el nodo del material (al añadir, su necesidad) y pulsa Aceptar.
        /// </summary>
        static void Aceptar(AñadirSustituirMaterial dialogo, string material, bool necesidad)
        {
            // Takes the first node with that text at any depth. When adding, the material's first
            // child node is selected instead of the node itself.
            TreeNode nodo = Nodos(Arbol(dialogo).Nodes).First(n => n.Text == material);
            Arbol(dialogo).SelectedNode = necesidad ? nodo.Nodes[0] : nodo;
            Controles(dialogo).OfType<Button>().Single(b => b.Name == "btnAceptar").PerformClick();
        }

        static List<string> Añadir(string material)
        {
            // If the handler refuses with a message and opens no dialog, Aceptar never runs and
            // only the message text comes back.
            return Programa.Pulsar<AñadirSustituirMaterial>(Definicion, "btnAñadirMaterial_Click", d => Aceptar(d, material, true));
        }

        [Fact]
        public void Añadir_LoQueCabeVaASuCapituloYAlTotal_LoQueNoSeRechazaConSuMensaje()
        {
            NuevoYConstruir(JuegoE);
            // Built total for JuegoE. Adding material 102 for 3200 makes 59270 + 3200 = 62470.
            Assert.Equal(59270m, Total);

            Añadir("Celda de protección con fusibles 24 kV");
            cGridPresupuestos fila = Materiales().Single(f => f.ID_MATERIAL == 102);
            Assert.Equal(1, fila.IDCAPITULO);
            Assert.Equal(3200m, fila.IMPORTE);
            Assert.Equal(62470m, Total);

            // Las celdas llenan ya los cuatro módulos del edificio de dos transformadores.
            Assert.Contains(Mensajes.Diccionario["ErrorAnadir2"], Añadir("Conjunto compacto 2L+P 24 kV"));
            // ErrorAnadir6 is the refusal for a sectioning building in this prefabricated project.
            Assert.Contains(Mensajes.Diccionario["ErrorAnadir6"], Añadir("Edificio prefabricado de seccionamiento"));

            // Sin transformador: el de 36 kV no es de la tensión de la aparamenta, el de 24 kV sí.
            Seleccionar(141);
            // Removing transformer 141 frees its place, so only the voltage check remains for the
            // transformers added next.
            Programa.Pulsar(Definicion, "btnEliminarNecesidad_Click");
            Assert.Contains(Mensajes.Diccionario["ErrorAnadir5"], Añadir("Transformador de distribución en aceite 36 kV/B2"));
            Añadir("Transformador de distribución en aceite 24 kV/B2");
            // The accepted 24 kV transformer comes back as material 141 flagged Añadido. The total
            // returns to 62470, so it costs what the removed one did.
            Assert.Equal(new[] { 102, 141 }, Materiales().Where(f => f.Añadido).Select(f => f.ID_MATERIAL.Value));
            Assert.Equal(62470m, Total);
        }

        [Fact]
        public void Añadir_JuntoAlConjuntoCompactoYEnElSeccionamiento_SeRechaza()
        {
            NuevoYConstruir(JuegoC);
            // In the compact project both the extra line cells and the sectioning building are
            // refused, each with its own message.
            Assert.Contains(Mensajes.Diccionario["ErrorAnadir1"], Añadir("Dos celdas de línea 24 kV 630 A"));
            Assert.Contains(Mensajes.Diccionario["ErrorAnadir3"], Añadir("Edificio prefabricado de seccionamiento"));

            NuevoYConstruir(JuegoSec);
            Seleccionar(141);
            Programa.Pulsar(Definicion, "btnEliminarNecesidad_Click");
            // In the sectioning project even a freed transformer place accepts no transformer, so
            // nothing ends up flagged Añadido.
            Assert.Contains(Mensajes.Diccionario["ErrorAnadir4"], Añadir("Transformador de distribución en aceite 24 kV/B2"));
            Assert.DoesNotContain(Materiales(), f => f.Añadido);
        }

        [Fact]
        public void Sustituir_OfreceLoQueCabeYCambiaNombreEImporte()
        {
            NuevoYConstruir(JuegoE);
            var ofrecidos = new List<string>();
            Seleccionar(101);
            Programa.Pulsar<AñadirSustituirMaterial>(Definicion, "btnSustituirMaterialDisabled_Click", d =>
            {
                // Texts are captured before accepting, so ofrecidos holds the whole tree the
                // dialog offered.
                ofrecidos.AddRange(Nodos(Arbol(d).Nodes).Select(n => n.Text));
                Aceptar(d, "Tres celdas de línea 24 kV 630 A", false);
            });
            Assert.Equal(new[] { "Tres celdas de línea 24 kV 630 A" }, ofrecidos);
            cGridPresupuestos fila = Materiales().Single(f => f.ID_NECESIDAD == 41);
            Assert.Equal("Tres celdas de línea 24 kV 630 A", fila.NOMBREMATERIAL);
            // The total becomes 61770 = 59270 + 2500, so the replaced cells had cost 8100 − 2500 =
            // 5600.
            Assert.Equal(8100m, fila.IMPORTE);
            Assert.Equal(61770m, Total);

            // Ningún otro edificio aloja los dos transformadores.
            Seleccionar(202);
            // With an empty action, the only text returned is the txtAvisoSustituir message, shown
            // when nothing can be offered.
            Assert.Equal(new[] { Mensajes.Diccionario["txtAvisoSustituir"] }, Programa.Pulsar<AñadirSustituirMaterial>(Definicion, "btnSustituirMaterialDisabled_Click", d => { }));

            // En el edificio de un transformador no caben tres celdas de línea más la de protección.
            NuevoYConstruir(JuegoB);
            Seleccionar(101);
            Assert.Equal(new[] { Mensajes.Diccionario["txtAvisoSustituir"] }, Programa.Pulsar<AñadirSustituirMaterial>(Definicion, "btnSustituirMaterialDisabled_Click", d => { }));
            // El de dos transformadores aloja sus celdas y su transformador; la envolvente compacta no admite 630 kVA.
            ofrecidos.Clear();
            // Substituting the JuegoB building offers only the two-transformer building.
            Seleccionar(201);
            Programa.Pulsar<AñadirSustituirMaterial>(Definicion, "btnSustituirMaterialDisabled_Click", d => ofrecidos.AddRange(Nodos(Arbol(d).Nodes).Select(n => n.Text)));
            Assert.Equal(new[] { "Edificio prefabricado para dos transformadores" }, ofrecidos);
        }

        [Fact]
        public void Borrar_LoProtegidoSeRechazaConSuMensaje_ElCuadroSeBorra()
        {
            NuevoYConstruir(JuegoE);
            Seleccionar(202);
            // Buildings and switchgear are protected: each refusal returns only its own message,
            // and the total stays at 59270.
            Assert.Equal(new[] { Mensajes.Diccionario["txtBorrarEdificio"] }, Programa.Pulsar(Definicion, "btnEliminarNecesidad_Click"));
            Seleccionar(181);
            Assert.Equal(new[] { Mensajes.Diccionario["txtBorrarAparamenta"] }, Programa.Pulsar(Definicion, "btnEliminarNecesidad_Click"));
            Assert.Equal(59270m, Total);

            Seleccionar(151);
            Programa.Pulsar(Definicion, "btnEliminarNecesidad_Click");
            Assert.DoesNotContain(Materiales(), f => f.ID_MATERIAL == 151);
            // Deleting 151 takes 1900 off: 59270 − 1900 = 57370.
            Assert.Equal(57370m, Total);

            // El edificio de seccionamiento sólo se borra fuera del centro de seccionamiento.
            NuevoYConstruir(JuegoSec);
            Seleccionar(204);
            // The sectioning building stays in its own project after the refusal.
            Assert.Equal(new[] { Mensajes.Diccionario["txtBorrarEdifSeccionamiento"] }, Programa.Pulsar(Definicion, "btnEliminarNecesidad_Click"));
            Assert.Contains(Materiales(), f => f.ID_MATERIAL == 204);
        }

        [Fact]
        public void Definicion_MandoMotorizadoSubeElImporte()
        {
            NuevoYConstruir(JuegoE);
            Seleccionar(101);
            Programa.Pulsar<DefinicionMaterial>(Definicion, "btnDefinicionMaterialPresupuesto_Click", d =>
            {
                // The combo is found by its Motorizado item, not by name, so it must be the only
                // combo offering that item.
                Controles(d).OfType<ComboBox>().Single(c => c.Items.Contains("Motorizado")).SelectedItem = "Motorizado";
                Controles(d).OfType<Button>().Single(b => b.Text == "Aceptar").PerformClick();
            });
            // 7100 is 1500 over the 5600 that the cells cost after Construir, and the total rises
            // by the same amount: 59270 + 1500 = 60770.
            Assert.Equal(7100m, Materiales().Single(f => f.ID_MATERIAL == 101).IMPORTE);
            Assert.Equal(60770m, Total);
        }
    }
}
