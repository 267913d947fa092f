/*
 * Drives the project definition form through its own button handlers against the database shared
 * by the BaseDatos collection. Each build test closes any open project, opens a new one, sets
 * entities 12, 18, 22 and 60 from a parameter set and invokes the build handler. It then checks
 * the material rows of the budget grid, the messages returned by Programa.Pulsar, and the totals
 * of the budget view. The tests share Programa.Definicion and Global.proyectoCambiado, which is
 * why they sit in one xUnit collection, whose tests never run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Drarevel;
using Drarevel.Controles;
using LanvoTor;
using NorveVia;
using NorveVia.InterfazUsuario;
using Xunit;
using PresupuestoUI = Drarevel.Controles.Presupuesto.Presupuesto;
using TipoFila = ObsaVio.Enums.GridPresupuestosTipoFilaEnum;

namespace Enterprise.Tests
{
    /// <summary>
    /// Construir, la vista de presupuesto y el borrado de capítulos con el catálogo de Database/05 y 06
    /// (dos juegos de parámetros con sus materiales e importes).
    /// </summary>
    [Collection("BaseDatos")]
    public class ConstruirTests
    {
        // Valor (columna Valor) de las entidades 12, 18, 22 y 60.
        static readonly string[] JuegoA = { "PFU", "2", "400", "FUS" };
        /// <summary>
        /// Differs from JuegoA in the last three values, so the second build in the first test has
        /// to replace several need and material rows.
        /// </summary>
        static readonly string[] JuegoB = { "PFU", "1", "630", "INT" };
        /// <summary>
        /// Differs from JuegoA only in the first value, and it is the set that ends in the earthing
        /// warning.
        /// </summary>
        static readonly string[] JuegoC = { "CMP", "1", "400", "FUS" };
        // 500 kVA no está en la lista: se escribe a mano.
        static readonly string[] JuegoD = { "PFU", "1", "500", "FUS" };

        /// <summary>
        /// Finds an instance method by name, public or not, and calls it through reflection. If no
        /// method has that name, GetMethod gives null and the call throws. Exceptions raised by the
        /// handler arrive wrapped in TargetInvocationException.
        /// </summary>
        static object Invocar(object objeto, string metodo, params object[] args)
        {
            return objeto.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(objeto, args);
        }

        /// <summary>
        /// Cierra el proyecto abierto, abre uno nuevo con el juego de parámetros y pulsa Construir.
        /// </summary>
        static List<string> NuevoYConstruir(string[] juego, DialogResult respuesta = DialogResult.OK)
        {
            // Showing the window runs its Load, which is where the parametrization is loaded.
            Programa.Ventana.Show();
            DefinicionProyecto definicion = Programa.Definicion;
            Programa.Pulsar(definicion, "btnCerrar_Click");
            definicion.btnNuevo_Click(definicion, EventArgs.Empty);
            // Lets pending window messages run before the parameters are written.
            Application.DoEvents();
            // Entity ids pair by index with the set's values, so every set needs at least four
            // entries.
            int[] entidades = { 12, 18, 22, 60 };
            for (int i = 0; i < entidades.Length; i++)
                definicion.ParametrizacionProyecto.updateEntidad(entidades[i], juego[i]);
            // Una potencia escrita a mano queda como la deja la pantalla (CellValueChanged): sin id de valor.
            TVPEntidadValorDL potencia = definicion.ParametrizacionProyecto.listaEntidadValorPreferente.Single(p => p.IDEntidad == 22);
            // When the stored value is not the requested power, as with 500 for JuegoD, the entry
            // is left in the hand-typed state: id 0 with the text and numeric value set directly.
            // double.Parse uses the current culture, which is harmless for whole numbers.
            if (potencia.Valor != juego[2])
            {
                potencia.IDValorPreferente = 0;
                potencia.Valor = juego[2];
                potencia.ValorNumerico = double.Parse(juego[2]);
            }
            // respuesta answers the dialogs raised during the build, and JuegoC passes Cancel. The
            // returned list holds the messages the build produced.
            return Programa.Pulsar(() => Invocar(definicion, "btnConstruir_Click", definicion, EventArgs.Empty), respuesta);
        }

        /// <summary>
        /// Reads the current definition's binding list on every call, so it reflects the most
        /// recent build.
        /// </summary>
        static List<cGridPresupuestos> Materiales()
        {
            return Programa.Definicion.BindingcGridPresupuestos.Where(f => f.TipoFila == TipoFila.Material).ToList();
        }

        /// <summary>
        /// The budget view comes from the definition's _presupuesto field, which the button handler
        /// fills.
        /// </summary>
        static PresupuestoUI AbrirPresupuesto()
        {
            DefinicionProyecto definicion = Programa.Definicion;
            Programa.Pulsar(definicion, "btnPresupuesto_Click");
            return definicion._presupuesto;
        }

        static void SeleccionarCapitulo(PresupuestoUI presupuesto, int idCapitulo)
        {
            // Clearing the selection first leaves only the requested chapter selected. Single
            // throws if that chapter row is missing or appears twice.
            presupuesto.gridPresupuesto.ClearSelection();
            presupuesto.gridPresupuesto.Rows.Cast<DataGridViewRow>().Single(r => r.DataBoundItem is cGridPresupuestos f
                && f.TipoFila == TipoFila.Capitulo && f.IDCAPITULO == idCapitulo).Selected = true;
        }

        [Fact]
        public void Construir_DosJuegosDeParametros_DanSusMaterialesYTotales()
        {
            List<string> avisos = NuevoYConstruir(JuegoA);

            // Sin aviso de tierras: sólo el de proyecto construido.
            Assert.Equal(new[] { Mensajes.Diccionario["txtConstruir"] }, avisos);
            // Each entry is need:material:amount, with the amount rounded to whole units. Order
            // matters, and the sum is 5600+3200+20400+1900+650+16400+520 = 48670.
            Assert.Equal(new[] { "41:101:5600", "42:102:3200", "45:141:20400", "47:151:1900", "53:181:650", "49:202:16400", "50:303:520" },
                Materiales().Select(f => f.ID_NECESIDAD + ":" + f.ID_MATERIAL + ":" + f.IMPORTE.ToString("0")));
            Assert.Equal(48670m, Materiales().Sum(f => f.IMPORTE));

            // A second build in the same test must replace the first build's rows, not add to
            // them. The new sum is 5600+9400+12400+1900+650+11800+890 = 42640.
            NuevoYConstruir(JuegoB);

            Assert.Equal(new[] { "41:101:5600", "43:103:9400", "45:141:12400", "47:151:1900", "53:181:650", "49:201:11800", "50:302:890" },
                Materiales().Select(f => f.ID_NECESIDAD + ":" + f.ID_MATERIAL + ":" + f.IMPORTE.ToString("0")));
            Assert.Equal(42640m, Materiales().Sum(f => f.IMPORTE));
        }

        [Fact]
        public void ObtenerNecesidadesProyecto_SinReglaQueComprobar_NoDaNinguna()
        {
            // With no rules to check, the result is an empty list rather than null.
            Assert.Empty(new EntidadRelacionesQueryBL().ObtenerNecesidadesProyecto(new List<NecesidadDL>(), new List<TVPEntidadValorDL>(), new List<NecesidadDL>()));
        }

        [Fact]
        public void Construir_PotenciaEscritaAMano_LlevaUnTransformadorDeAlMenosEsaPotenciaConSuPrecio()
        {
            NuevoYConstruir(JuegoD);

            // Characteristic 66 of the chosen transformer must be 630, the first size at or above
            // the hand-typed 500. Its amount, 12400, is the same as material 141 in JuegoB.
            cGridPresupuestos trafo = Materiales().Single(f => f.ID_MATERIAL == 141);
            Assert.Equal(630m, trafo.LstMaterialCaracteristica.Single(c => c.ID_Caracteristica == 66).Caracteristica.ElementoAsignado.ValNumCaracteristica);
            Assert.Equal(12400m, trafo.IMPORTE);
            Assert.Contains(Materiales(), f => f.ID_MATERIAL == 201);
        }

        [Fact]
        public void Construir_CentroCompactoSinElectrodoQueCumpla_AvisaYCorregirLoPara()
        {
            // Cancel is the answer given to the earthing dialog.
            List<string> avisos = NuevoYConstruir(JuegoC, DialogResult.Cancel);

            // Corregir para la construcción: no llega el aviso de proyecto construido.
            Assert.Single(avisos);
            // StartsWith allows extra text after the dictionary message.
            Assert.StartsWith(Mensajes.Diccionario["ErrorVerificarTierras"], avisos[0]);
        }

        [Fact]
        public void Presupuesto_AjusteDePreciosEImprevistos()
        {
            NuevoYConstruir(JuegoA);
            PresupuestoUI presupuesto = AbrirPresupuesto();
            Label total = (Label)presupuesto.Controls.Find("lblTotalTexto", true).Single();
            Action<TextBox, string> escribir = (caja, texto) =>
            {
                caja.Text = texto;
                // A carriage return simulates pressing Enter, which is what makes the handler
                // apply the typed value. The handler is picked by which box was typed in.
                Invocar(presupuesto, caja == presupuesto.txtAjuste ? "txtAjuste_KeyPress" : "txtImprevistos_KeyPress", caja, new KeyPressEventArgs('\r'));
            };
            Assert.Equal(48670m, presupuesto._cUIData.TotalPresupuesto);

            // ToString uses the current culture, so the decimal separator matches what the handler
            // parses. The expected total is 48670 × 1.10 = 53537.
            escribir(presupuesto.txtAjuste, 1.10m.ToString());
            Assert.Equal(53537m, presupuesto._cUIData.TotalPresupuesto);
            Assert.Equal(53537m.ToString("N2"), total.Text);

            // Fuera de (0, 2]: se avisa y vuelve el ajuste inicial, en la caja y en los importes.
            List<string> avisos = Programa.Pulsar(() => escribir(presupuesto.txtAjuste, "3"));
            Assert.Equal(new[] { Mensajes.Diccionario["txtAjuste"] }, avisos);
            Assert.Equal(48670m, presupuesto._cUIData.TotalPresupuesto);
            Assert.Equal(1m.ToString("N"), presupuesto.txtAjuste.Text);

            // The adjustment goes back to 1 first, so the contingency percentage applies to 48670.
            escribir(presupuesto.txtAjuste, "1");
            avisos = Programa.Pulsar(() => escribir(presupuesto.txtImprevistos, "150"));
            Assert.Equal(new[] { Mensajes.Diccionario["txtPresupuestoImprevisto"] }, avisos);
            Assert.Equal(presupuesto._constImprevistosInicial, presupuesto._cUIData.Imprevistos);
            // 5% of 48670 is 2433.5, and 48670 + 2433.5 = 51103.5.
            escribir(presupuesto.txtImprevistos, "5");
            Assert.Equal(2433.5m, presupuesto._cUIData.ImprevistosCalculo);
            Assert.Equal(51103.5m, presupuesto._cUIData.TotalPresupuesto);
            Assert.Equal(51103.5m.ToString("N2"), total.Text);
        }

        [Fact]
        public void BorrarCapitulo_ElEdificioSeRechazaYLaAparamentaSeBorra()
        {
            NuevoYConstruir(JuegoA);
            PresupuestoUI presupuesto = AbrirPresupuesto();
            DefinicionProyecto definicion = Programa.Definicion;

            // Chapter 4 holds the building, material 202 in JuegoA. The rejection must leave the
            // rows and the total unchanged.
            SeleccionarCapitulo(presupuesto, 4);
            List<string> avisos = Programa.Pulsar(definicion, "btnBorrarCapitulo_Click");
            Assert.Equal(Mensajes.Diccionario["txtBorrarEdificio"], avisos.Last());
            Assert.Contains(Materiales(), f => f.ID_MATERIAL == 202);
            Assert.Equal(48670m, presupuesto._cUIData.TotalPresupuesto);

            // The flag is cleared here so that the assertion below proves the second deletion set
            // it.
            Global.proyectoCambiado = false;
            SeleccionarCapitulo(presupuesto, 1);
            Programa.Pulsar(definicion, "btnBorrarCapitulo_Click");
            Assert.DoesNotContain(Materiales(), f => f.IDCAPITULO == 1);
            Assert.True(Global.proyectoCambiado);
            // The drop of 8800 equals 5600 + 3200, the amounts of materials 101 and 102.
            Assert.Equal(39870m, presupuesto._cUIData.TotalPresupuesto);
        }
    }
}
