using Drarevel.Controles;
using LanvoTor;
using NorveVia;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ModoAperturaEnum = ObsaVio.Enums.ModoAperturaEnum;

namespace Drarevel
{
    public static class Program
    {
        /// <summary>
        /// Escribe en el log (Log.RUTA) el detalle de los cálculos y sus errores.
        /// </summary>
        public static bool logApp = true;

        [STAThread]
        static void Main()
        {
            // Los BackgroundWorker de la parametrización informan a este hilo, no al de la pantalla de carga (Mono).
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            PantallaCargando.MostrarPantallaCargando();
            Form principal;
            try
            {
                principal = VentanaPrincipal();
            }
            catch (Exception ex)
            {
                // Sin base de datos no hay aplicación: se anota, se avisa y se termina.
                Log.Escribir(ex.ToString());
                PantallaCargando.Cerrar();
                new VentanaFallo(ex.Message).ShowDialog();
                return;
            }
            PantallaCargando.Cerrar();
            Application.Run(principal);
        }

        /// <summary>
        /// Abre el log, carga de la base de datos el estado común (Global) y devuelve la ventana
        /// principal con un proyecto nuevo, como lo deja el botón Nuevo.
        /// </summary>
        public static Form VentanaPrincipal()
        {
            Directory.CreateDirectory(Global.folderMyDocuments);
            Log.RUTA = Path.Combine(Global.folderMyDocuments, Log.nameFileLog);
            Log.Init("Amikit.NET " + DateTime.Now);

            EntidadesBL entidadesBL = new EntidadesBL();
            Global.entidadRelacionesQueryBL = new EntidadRelacionesQueryBL();
            Global.listaEntidades = entidadesBL.ObtenerTodasEntidades();
            Global.entitiesWithNoRulesPreferentes = entidadesBL.EntitiesWithNoRulesPreferentes();
            Global.entitiesWithNoRulesOpciones = entidadesBL.EntitiesWithNoRulesOpciones();
            Global.entitiesWithNoRulesParametros = entidadesBL.EntitiesWithNoRulesParametros();
            Global.entitiesWithNoRulesImagenes = entidadesBL.EntitiesWithNoRulesImagenes();
            Global.entitiesNotInRulesPreferentes = entidadesBL.EntitiesNotInRulesPreferentes();
            Global.entitiesNotInRulesParametros = entidadesBL.EntitiesNotInRulesParametros();
            Global.listMensajes = new Mensajes_BL().ObtenerListMensajes();
            Global.dtValores = Global.valoresBL.SelectAll();

            // Un proyecto nuevo parte del valor por defecto de cada entidad; las reglas dan después
            // los preferentes y las opciones (sin reglas de opciones, sus valores visibles).
            List<TVPIntegerDL> idsEntidades = Global.listaEntidades.Select(ent => new TVPIntegerDL(ent.IDEntidad)).ToList();
            Global.listaEntidadValorPreferenteProyectoInicial = Global.entidadRelacionesQueryBL.ObtenerEntidadesPreferentes(idsEntidades.Where(id => Global.entitiesWithNoRulesPreferentes.IndexOf(id.ID) == -1).ToList(),
                Global.listaEntidades.Select(ent => new TVPEntidadValorDL(ent.IDEntidad, ent.IDValorPreferente, ent.ValorNumerico.ToString(), ent.ValorNumerico)).ToList());
            Global.listaValoresPosiblesProyectoInicial = Global.entidadRelacionesQueryBL.ObtenerValoresPosibleDeEntidades(idsEntidades, Global.listaEntidadValorPreferenteProyectoInicial);

            Form principal = new Form { Text = "Amikit.NET", ClientSize = new Size(1235, 700), StartPosition = FormStartPosition.CenterScreen };
            DefinicionProyecto definicionProyecto = new DefinicionProyecto(ModoAperturaEnum.Nuevo);
            principal.Controls.Add(definicionProyecto);
            definicionProyecto.btnNuevo_Click(principal, EventArgs.Empty);
            return principal;
        }
    }
}
