/*
 * Hosts the project parametrisation grid, where each section, group and entity becomes a row, and
 * each entity row has an editable Opciones cell: a text cell for Int entities and a combo cell for
 * Double, Range and String entities. Defincion_Load fills the lists from Global and the business
 * layer, builds the rows with CrearSecciones, CrearGrupos and CrearEntidades, and for an opened
 * project writes the stored values into the cells. A committed combo change goes through
 * CurrentCellDirtyStateChanged to CellValueChanged, which updates listaEntidadValorPreferente,
 * recalculates the preferences and visibility of later entities, and hands the option and image
 * refreshes to two BackgroundWorkers. The grid handlers are detached and reattached around every
 * cell write the code makes, so the order of those += and -= calls matters. btnGuardar_Click
 * writes the project index and the project's XML files from the grid rows.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using NorveVia;
using LanvoTor;
using Elistia.DotNetRtfWriter;
using ObsaVio;
using Drarevel.Controles;
using Drarevel.Properties;
using NorveVia.InterfazUsuario;

namespace Drarevel
{
    public partial class ParametrizacionProyecto : UserControl
    {
        #region Propiedades

	    /// <summary>
	    /// Folder the entity images are read from. Inicializar sets it from the common application
	    /// data folder and the Dibujos app setting, and ActualizarImagenSeleccionCombo adds each
	    /// image file name to it.
	    /// </summary>
	    private string pathImagenes = "";
	   
        /// <summary>
        /// True from the opening constructor until the end of Defincion_Load. While it is set,
        /// Defincion_Load keeps the preferences and visible ids that were passed in, instead of the
        /// initial ones, and writes the stored values into the cells.
        /// </summary>
        private bool abriendoProyecto = false;

        /// <summary>
        /// True until btnGuardar_Click saves the project. While it is true, OnHandleDestroyed
        /// deletes the project folder.
        /// </summary>
        public bool esNuevoProyecto;

        private List<SeccionDL> listaSecciones;

        private List<GrupoDL> listaGrupos;
	    /// <summary>
	    /// Defincion_Load assigns the same list object that Global.listaEntidades holds, so the
	    /// Visible flags that showRows writes also change the global entities.
	    /// </summary>
	    public List<EntidadDL> listaEntidades;

        /// <summary>
        /// Image file names per entity and value. backgroundWorker2 builds a new list and swaps it
        /// in as a whole, and ActualizarImagenSeleccionCombo reads it on the UI thread.
        /// </summary>
        private List<EntidadImagenValorDL> listaEntidadesImagen = new List<EntidadImagenValorDL>();
        /// <summary>
        /// Possible values of every entity. Combo cells are filled from this list, and
        /// backgroundWorker1 replaces the entries of the entities in idsEntidadesObtenerOpciones.
        /// </summary>
        public List<ValorPosibleDL> listaValoresPosibles;

		/// <summary>
		/// Current value per entity, looked up by entity id. It is the state the grid edits, the
		/// input the business layer uses to derive preferences, visibility, options and images, and
		/// the list that ObtenerListaPreferentes returns. Recalculation in CellValueChanged can
		/// replace this list object with a new one.
		/// </summary>
		public List<TVPEntidadValorDL> listaEntidadValorPreferente = new List<TVPEntidadValorDL>();
		/// <summary>
		/// Ids of the entities whose rows are shown. Several methods turn it into a dictionary
		/// keyed by id, and that conversion throws when an id appears twice.
		/// </summary>
		private List<TVPIntegerDL> idsEntidadesVisible = new List<TVPIntegerDL>();
		/// <summary>
		/// Entities whose preferred values CellValueChanged asks the business layer to recalculate.
		/// The list is cleared at the start of each recalculation.
		/// </summary>
		private List<TVPIntegerDL>idsEntidadesObtenerPreferentes = new List<TVPIntegerDL>();
		/// <summary>
		/// Entities whose possible values backgroundWorker1 fetches again. CellValueChanged refills
		/// it with the entities after the changed one that have option rules.
		/// </summary>
		private List<TVPIntegerDL> idsEntidadesObtenerOpciones = new List<TVPIntegerDL>();
		/// <summary>
		/// Entities whose images backgroundWorker2 fetches. Defincion_Load seeds it with the
		/// visible entities.
		/// </summary>
		private List<TVPIntegerDL> idsEntidadesObtenerImagenes = new List<TVPIntegerDL>();

        private List<string> listaNombreSecciones = new List<string>();
        private List<string> listaNombreGrupos = new List<string>();
        private List<string> listaNombreEntidades = new List<string>();

        /// <summary>
        /// Records the order in which entity rows are created: key n+1 maps to the n-th entity row
        /// added by CrearEntidades. CellValueChanged recalculates only the entities whose key is
        /// greater than the key of the changed entity.
        /// </summary>
        private Dictionary<int, int> listaEntidadesActivas = new Dictionary<int, int>();

        private string lstEntidadesExcluirDeAnalisis = "";

		/// <summary>
		/// Id of the value last chosen in a combo. CellValueChanged sets it, and sets 0 when the
		/// committed value matches no item. The Int branch of the same handler also stores it as
		/// the preferred id of a text entity.
		/// </summary>
		private int idValorSeleccionado;

        private BackgroundWorker backgroundWorker1;
        private BackgroundWorker backgroundWorker2;
        /// <summary>
        /// Set when an image fetch is requested while backgroundWorker2 is busy.
        /// </summary>
        private bool imagenesPendientes;
        /// <summary>
        /// Result of the last range check on a typed String value. It is false from a rejected
        /// check until the next EditingControlShowing or an accepted check, and CellValueChanged
        /// does nothing while it is false.
        /// </summary>
        private bool validarResultado = true;

        /// <summary>
        /// Column positions, looked up by name in Defincion_Load, so the code still works if the
        /// column order in InitializeComponent changes. They hold 0 until that lookup runs.
        /// </summary>
        private int idSeccionColumnIndex;
        private int idGrupoColumnIndex;
        private int idEntidadColumnIndex;
        private int tipoEntidadColumnIndex;
        private int opcioncolumnIndex;
	    private int paramColumnIndex;
        private int esManualColumnIndex;
        private int nombreControlColumnIndex;

        /// <summary>
        /// Run of spaces put before each entity name in the Parametros column, so entity rows read
        /// indented under the group rows, whose names start with " - ".
        /// </summary>
        private string espacioVacio;

        public string tituloProyecto;

        /// <summary>
        /// True while backgroundWorker1 runs. CellValueChanged and CellValidating skip their main
        /// work while it is set, and the worker's completion handler clears it.
        /// </summary>
        private bool ejecutandoHilo;

        /// <summary>
        /// comboBox_KeyPress sets this when a key reaches the editable String combo. CellClick,
        /// CellValueChanged and CellValidating clear it, so the range check in CellValidating runs
        /// once per typed edit.
        /// </summary>
        private bool validar;

        /// <summary>
        /// Shared business object from Global. Its errores buffer collects messages across calls
        /// and is cleared after they are logged.
        /// </summary>
        private EntidadRelacionesQueryBL objEntidadRelacionesQueryBL = Global.entidadRelacionesQueryBL;

        /// <summary>
        /// A single text dialog reused for every Int entity edit. CellClick refills its text and
        /// caption before each ShowDialog.
        /// </summary>
        private VentanaEscribirTexto ventanaEscribirTexto = new VentanaEscribirTexto(String.Empty);

        /// <summary>
        /// Text of the editing combo at its last SelectedIndexChanged, compared in
        /// CurrentCellDirtyStateChanged.
        /// </summary>
        private string comboBoxSelecttedValue;

        /// <summary>
        /// Fallback image, shown when a value has no image entry or its file is missing.
        /// </summary>
        private Image imagenPresentacion;

        /// <summary>
        /// Raised after each value change is applied, including manual text edits, so the owning
        /// window can react to the new parametrisation.
        /// </summary>
        public event EventHandler Cambio_Parametrización;
        #endregion

        /// <summary>
        /// Creates the control for a new project. Defincion_Load will copy the initial preferences
        /// and possible values from Global and choose a new project id.
        /// </summary>
        public ParametrizacionProyecto()
        {
            InitializeComponent();

            esNuevoProyecto = true;
	        Inicializar();
        }

		/// <summary>
		/// Creates the control for a saved project. The preference and visible lists passed in are
		/// kept by reference, and the project id is set in Global before loading, so later saves
		/// and folder names use it.
		/// </summary>
		public ParametrizacionProyecto(List<TVPEntidadValorDL> pListaEntidadValorPreferente, List<TVPIntegerDL> pIdsEntidadesVisible, int pIdProyecto)
		{
			InitializeComponent();
			esNuevoProyecto = false;
			abriendoProyecto = true;
			listaEntidadValorPreferente = pListaEntidadValorPreferente;
			idsEntidadesVisible = pIdsEntidadesVisible;
			Global.idProyectoActual = pIdProyecto;
			
			Inicializar();
		}

		/// <summary>
		/// Removes the folder of a project that was never saved when the control's window handle
		/// goes away. btnGuardar_Click clears esNuevoProyecto, so saved projects keep their folder.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (esNuevoProyecto)
			{
				EliminarCarpetaProyecto();
			}

			base.OnHandleDestroyed(e);
		}

		/// <summary>
        /// Funcion que inicializa los evetos, variables
        /// </summary>
        private void Inicializar()
        {
	        // Joins the common application data folder with the folder named in the Dibujos app
	        // setting.
	        pathImagenes = Path.Combine(Global.commonApplicationData,ConfigurationManager.AppSettings["Dibujos"]);

            Dock = DockStyle.Fill;
            // Mono lo crea al editar la primera celda combo y, al crearlo, termina esa edición con el texto vacío.
            BindingContext = new BindingContext();
            // Mono no aplica el DisplayMember de la celda combo al mostrarla.
            parametrosDataGrid.CellFormatting += parametrosDataGrid_CellFormatting;

            // backgroundWorker1's completion handler restores the grid after options are
            // recalculated. backgroundWorker2's starts a fetch requested while it was busy.
            backgroundWorker1 = new BackgroundWorker();
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
            backgroundWorker2 = new BackgroundWorker();
            backgroundWorker2.DoWork += backgroundWorker2_DoWork;
            backgroundWorker2.RunWorkerCompleted += backgroundWorker2_RunWorkerCompleted;

	        // Keeps the presentation image so it can be shown again after a value image has
	        // replaced it.
	        imagenPresentacion = Resources.presentacion;
        }

        /// <summary>
        /// Actualiza el valor preferente de una entidad con el valor posible que coincide con el valor indicado
        /// </summary>
        public void updateEntidad(int idEntidad, string valor)
        {
            // Only an entity that already has a preference entry is updated; an unknown entity id
            // changes nothing.
            int entidadValPrefIndex = listaEntidadValorPreferente.FindIndex(x => x.IDEntidad == idEntidad);
            if (entidadValPrefIndex != -1)
            {
                // Matches on the exact Valor text. For example, valor "2.5" updates the entry only
                // when that entity has a possible value whose Valor is "2.5"; otherwise nothing
                // changes.
                ValorPosibleDL valorPosible = listaValoresPosibles.Where(x => x.IDEntidad == idEntidad && x.Valor == valor).FirstOrDefault();
                if (valorPosible != null)
                {
                    listaEntidadValorPreferente[entidadValPrefIndex].IDValorPreferente = valorPosible.IDValor;
                    listaEntidadValorPreferente[entidadValPrefIndex].Valor = valorPosible.Valor;
                    listaEntidadValorPreferente[entidadValPrefIndex].ValorNumerico = valorPosible.ValorNumerico;
                }
            }
        }

        /// <summary>
        /// Funcion que lee las secciones y los grupos, crea entidades, crea parametros de las entidades, añade los 
        /// eventos de los parametros y añade las secciones
        /// </summary>
        private void Defincion_Load(object sender, EventArgs e)
        {
            // Se establece el proceso de máxima prioridad en lo que dura la carga del formulario de parametrización
            Global.process.PriorityClass = ProcessPriorityClass.High; // Alta prioridad

			// Sections and groups are read from the business layer on each load, while entities
			// come from the shared Global list.
			SeccionesBL objSeccionesBL = new SeccionesBL();

            listaSecciones = objSeccionesBL.SelectAllList();
			GruposBL objGruposBL = new GruposBL();

            listaGrupos = objGruposBL.SelectAllList();
			listaEntidades = Global.listaEntidades;

            if (Program.logApp) Log.Escribir("\r\n// Definicion ");

			// A new project starts from new copies of the initial preferences, so later edits
			// leave Global's initial list unchanged. An opened project keeps the list passed to
			// its constructor.
			if (!abriendoProyecto)
			{
				listaEntidadValorPreferente = new List<TVPEntidadValorDL>();
				foreach (var objEntValorPref in Global.listaEntidadValorPreferenteProyectoInicial)
				{
					listaEntidadValorPreferente.Add(new TVPEntidadValorDL(objEntValorPref.IDEntidad, objEntValorPref.IDValorPreferente, objEntValorPref.Valor, objEntValorPref.ValorNumerico));
				}
			}

	        // The new id is one more than the largest id in the project index, or 1 when there is
	        // no index.
	        if (!abriendoProyecto) Global.idProyectoActual = ObtenerNuevoIdProyect();

			// Queues every preference entity that has option rules, meaning it is absent from
			// Global.entitiesWithNoRulesOpciones.
			foreach (var entidadPref in listaEntidadValorPreferente)
			{
				if (Global.entitiesWithNoRulesOpciones.IndexOf(entidadPref.IDEntidad) == -1) idsEntidadesObtenerOpciones.Add(new TVPIntegerDL(entidadPref.IDEntidad));
			}

            if (!abriendoProyecto)
			{
				// For a new project, the visible set is the entities visible by default plus those
				// the business layer derives as visible from the initial preferences.
				idsEntidadesVisible = listaEntidades.Where(ent => ent.VisiblePorDefecto).Select(ent => new TVPIntegerDL(ent.IDEntidad)).ToList();

				var idEntidadesVisible  = objEntidadRelacionesQueryBL.ObtenerEntidadesVisibles(listaEntidades.Where(ent => !ent.VisiblePorDefecto).Select(ent => new TVPIntegerDL(ent.IDEntidad)).ToList(), listaEntidadValorPreferente);
				idsEntidadesVisible.AddRange(idEntidadesVisible);
			}

			// Queues every visible entity for the first image fetch.
			foreach (var entidadVisible in idsEntidadesVisible)
			{
				idsEntidadesObtenerImagenes.Add(new TVPIntegerDL(entidadVisible.ID));
			}

            // Images load in the background while the grid is built. backgroundWorker2_DoWork
            // reads the lists prepared above.
            backgroundWorker2.RunWorkerAsync();

            // Column positions must be known before CrearSecciones and the open-project loop index
            // cells with them.
            idSeccionColumnIndex = parametrosDataGrid.Columns["SeccionID"].Index;
			idGrupoColumnIndex = parametrosDataGrid.Columns["GrupoID"].Index;
			idEntidadColumnIndex = parametrosDataGrid.Columns["EntidadID"].Index;
			tipoEntidadColumnIndex = parametrosDataGrid.Columns["TipoEnitdad"].Index;
			opcioncolumnIndex = parametrosDataGrid.Columns["Opciones"].Index;
		    paramColumnIndex = parametrosDataGrid.Columns["Parametros"].Index;
			esManualColumnIndex = parametrosDataGrid.Columns["EsManual"].Index;
			nombreControlColumnIndex = parametrosDataGrid.Columns["NombreControl"].Index;
			espacioVacio = "              ";

			if (!abriendoProyecto)
			{
				// A new project copies the initial possible values, so when backgroundWorker1
				// later replaces entries, Global's list stays unchanged.
				listaValoresPosibles = new List<ValorPosibleDL>();
				foreach (var objValorPosible in Global.listaValoresPosiblesProyectoInicial)
				{
					listaValoresPosibles.Add(new ValorPosibleDL(objValorPosible.IDEntidad, objValorPosible.Valor, objValorPosible.ValorNumerico, objValorPosible.IDValor, objValorPosible.Descripcion, objValorPosible.ToopTip));
				}
			}
			else
			{
				// An opened project queries every entity, as the start does for a new one, so those with
				// no option rules get their visible values too.
				listaValoresPosibles = objEntidadRelacionesQueryBL.ObtenerValoresPosibleDeEntidades(listaEntidades.Select(ent => new TVPIntegerDL(ent.IDEntidad)).ToList(), listaEntidadValorPreferente);
			}

            // AutoScroll is enabled and layout is suspended while the rows are built; ResumeLayout
            // follows after showRows.
            PanelDatos.AutoScroll = true;
            toolTipTextBox.Text = Mensajes.Diccionario["txtIntro"];
            PanelDatos.SuspendLayout();
            // Builds every section, group and entity row from the lists loaded above.
            CrearSecciones();

            //////////////////////////////////////////
            // Lectura del fichero del proyecto
            if (abriendoProyecto)
            {
                // The handlers are detached so the cell writes below only show the stored values
                // and do not start a recalculation.
                parametrosDataGrid.CellValueChanged -= parametrosDataGrid_CellValueChanged;
                parametrosDataGrid.CurrentCellDirtyStateChanged -= parametrosDataGrid_CurrentCellDirtyStateChanged;

                int entidadID = 0;
                int entidadValorID = 0;
                string valorManual = "";
                foreach (DataGridViewRow fila in parametrosDataGrid.Rows)
                {
                    // Section and group rows carry entity id 0 and are skipped below; for them,
                    // FirstOrDefault also yields 0.
                    entidadID = (int)fila.Cells[idEntidadColumnIndex].Value;
                    entidadValorID = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidadID).Select(val => val.IDValorPreferente).FirstOrDefault();

                    if (entidadID != 0)
                    {
                        // For Int entities, a stored manual text takes priority over the entity's
                        // first possible description. Example: IDValorPreferente 5 with Valor
                        // "abc" shows "abc"; with Valor "0" the first Descripcion is shown.
                        if ((Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Int)
                        {
                            if (entidadValorID != 0)
                            {
                                if (listaValoresPosibles.Where(val => val.IDEntidad == entidadID).Select(val => val.Descripcion).FirstOrDefault() != null)
                                {
	                                valorManual = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidadID).Select(val => val.Valor).FirstOrDefault();
                                    if (valorManual != String.Empty && valorManual != "0")
                                    {
                                        fila.Cells[opcioncolumnIndex].Value = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidadID).Select(val => val.Valor).FirstOrDefault();
                                    }
                                    else
                                    {
                                        fila.Cells[opcioncolumnIndex].Value = listaValoresPosibles.Where(val => val.IDEntidad == entidadID).Select(val => val.Descripcion).FirstOrDefault().ToString();
                                    }
                                }
                                else
                                {
                                    fila.Cells[opcioncolumnIndex].Value = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidadID).Select(val => val.Valor).FirstOrDefault();
                                }
                            }
                            else
                            {
                                fila.Cells[opcioncolumnIndex].Value = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidadID).Select(val => val.Valor).FirstOrDefault();
                            }
                            // El texto escrito a mano queda marcado como lo marca CellValueChanged, para que se guarde otra vez.
                            valorManual = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidadID).Select(val => val.Valor).FirstOrDefault();
                            // Example: a cell showing "abc" that equals the stored Valor "abc"
                            // gets EsManual 1. A Valor of "0" or empty leaves EsManual at 0.
                            if (!String.IsNullOrEmpty(valorManual) && valorManual != "0" && Equals(fila.Cells[opcioncolumnIndex].Value, valorManual))
                                fila.Cells[esManualColumnIndex].Value = 1;
                        }
                        else if ((Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Double ||
                                (Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Range)
                        {
                            // Double and Range combos use IDValor as their ValueMember, so the
                            // stored preferred id becomes the cell value. An id of 0 means no
                            // choice and leaves the cell empty.
                            if (entidadValorID != 0)
                                fila.Cells[opcioncolumnIndex].Value = entidadValorID;
                            else
                                fila.Cells[opcioncolumnIndex].Value = null;
                        }
                        else if ((Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String)
                        {
                            // String combos use Valor as their ValueMember, so the stored text is
                            // written directly, replacing whatever CrearEntidades put in the cell.
                            fila.Cells[opcioncolumnIndex].Value = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidadID).Select(val => val.Valor).FirstOrDefault();
                        }
                    }
                }

                // From here on, CellValueChanged treats edits as user changes. Reattaching both
                // handlers restores the state CrearSecciones left.
                abriendoProyecto = false;
                parametrosDataGrid.CellValueChanged += parametrosDataGrid_CellValueChanged;
                parametrosDataGrid.CurrentCellDirtyStateChanged += parametrosDataGrid_CurrentCellDirtyStateChanged;
            }
            // Lectura del fichero del proyecto
            //////////////////////////////////////////

            showRows();
            PanelDatos.ResumeLayout();
            // Clears the initial selection, so no row appears chosen when the control opens.
            parametrosDataGrid.ClearSelection();

            //////////////////////
            // Logs preferentes //
            //////////////////////
            if (Program.logApp)
            {
                // Logs each preference as (entity id, name, preferred id, value), adding " Error"
                // when the preferred id is 0 or less.
                string errores = "";
                foreach (EntidadDL entidad in listaEntidades)
                {
                    listaEntidadValorPreferente.Where(x => x.IDEntidad == entidad.IDEntidad).ToList().ForEach(y =>
                        errores += " - (" + y.IDEntidad + ", " + listaEntidades.Find(x => x.IDEntidad == y.IDEntidad).Nombre + ", " + y.IDValorPreferente + ", " + y.Valor + ")" + (y.IDValorPreferente <= 0 ? " Error" : "") + Environment.NewLine);
                }
                Log.Escribir(@"-------------------------------------------------------------------------------" + Environment.NewLine + "Valores Preferentes: (ID_Entidad, Entidad, ID_ValorPreferente, Valor)" + Environment.NewLine + errores);

                // Logs the messages the business layer gathered while loading, including those
                // CrearEntidades appended for missing preferred values, then clears them.
                if (objEntidadRelacionesQueryBL.errores.Length > 0)
                {
                    Log.Escribir(objEntidadRelacionesQueryBL.errores.ToString());
                    objEntidadRelacionesQueryBL.errores.Clear();
                }
            }

            // Se restablece la prioridad del proceso
            Global.process.PriorityClass = ProcessPriorityClass.Normal; // Prioridad normal
        }

        /// <summary>
        /// Funcion que recalcula los valores posibles de las entidades pendientes
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
	        // Removes the old possible values of each queued entity before adding the new ones, so
	        // an entity never holds two sets. This runs on a worker thread and changes the shared
	        // lists directly; CellValueChanged disables the grid while it runs.
	        listaValoresPosibles.RemoveAll(val => idsEntidadesObtenerOpciones.Where(ent => ent.ID == val.IDEntidad).Count() > 0);
			// The business layer derives the options from the current preferences.
			listaValoresPosibles.AddRange(objEntidadRelacionesQueryBL.ObtenerValoresPosibleDeEntidades(idsEntidadesObtenerOpciones, listaEntidadValorPreferente));
			// Se restablece la prioridad del proceso
			Global.process.PriorityClass = ProcessPriorityClass.Normal; // Prioridad normal
        }

        /// <summary>
        /// Refreshes, from their preference alone, the combos of visible entities below the current
        /// row that have no option rules, since backgroundWorker1 does not fetch them. Each such
        /// combo gets a single item: the stored text for String entities, or for other entities the
        /// value row found in Global.dtValores by ID_Valor.
        /// </summary>
        private void parametrosDataGridSetValues()
        {
            int idEntidad;
            int colOpcionesIndex = parametrosDataGrid.Columns["Opciones"].Index;
            // Only rows after the current row are changed, matching the later-key rule in
            // CellValueChanged. This requires a current cell.
            int rowIndex = parametrosDataGrid.CurrentCell.RowIndex;
            DataRow row;
            DataGridViewComboBoxCell cell;
            // Dictionary for fast visibility checks; it throws if idsEntidadesVisible repeats an
            // id.
            Dictionary<int, TVPIntegerDL> listaIdsEntVisibles = idsEntidadesVisible.ToDictionary(ent => ent.ID);

            foreach (DataGridViewRow filaGrid in parametrosDataGrid.Rows)
            {
                if (filaGrid.Index > rowIndex)
                {
                    idEntidad = (int)filaGrid.Cells[parametrosDataGrid.Columns["EntidadID"].Index].Value;
                    if (idEntidad > 0)
                    {
                        if (filaGrid.Cells[colOpcionesIndex] is DataGridViewComboBoxCell)
                        {
                            if (Global.entitiesWithNoRulesOpciones.IndexOf(idEntidad) != -1)
                            {
                                if (listaIdsEntVisibles.ContainsKey(idEntidad))
                                {
                                    cell = (DataGridViewComboBoxCell)filaGrid.Cells[colOpcionesIndex];

                                    // The value is cleared before the items, so the cell never
                                    // holds a value that is missing from its list.
                                    cell.Value = null;
                                    cell.Items.Clear();

                                    if ((Enums.TipoEntidadEnum)filaGrid.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String)
                                    {
                                        string opcion = listaEntidadValorPreferente.Where(val => val.IDEntidad == idEntidad).Select(val => val.Valor).FirstOrDefault();
                                        // "0" and "-1" mean no value, so the combo stays empty.
                                        // Otherwise the stored text becomes the only item and the
                                        // cell value.
                                        if (opcion == "0" || opcion == "-1")
                                        {
                                            filaGrid.Cells[colOpcionesIndex].Value = null;
                                        }
                                        else
                                        {
                                            cell.Items.Add(opcion);
                                            filaGrid.Cells[colOpcionesIndex].Value = opcion;
                                        }
                                    }
                                    else
                                    {
                                        int opcion = listaEntidadValorPreferente.Where(val => val.IDEntidad == idEntidad).Select(val => val.IDValorPreferente).FirstOrDefault();
                                        // A preferred id of 0 or -1 leaves the cell empty. For
                                        // example, id 57 looks up the dtValores row whose ID_Valor
                                        // text is "57" and selects it.
                                        if (opcion == 0 || opcion == -1)
                                        {
                                            filaGrid.Cells[colOpcionesIndex].Value = null;
                                        }
                                        else
                                        {
                                            row = Global.dtValores.AsEnumerable().Where(x => x["ID_Valor"].ToString() == opcion.ToString()).FirstOrDefault();
                                            if (row != null)
                                            {
                                                cell.Items.Add(new ValorPosibleDL(0, Convert.ToInt32(row["ID_Valor"]), row["Valor"].ToString(), Convert.ToDouble(row["ValorNumerico"]), row["Descripcion"].ToString(), false));
                                                filaGrid.Cells[colOpcionesIndex].Value = opcion;
                                            }
                                            else
                                            {
                                                filaGrid.Cells[colOpcionesIndex].Value = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after backgroundWorker1 finishes. It refills every visible entity
        /// combo below the current row from listaValoresPosibles, selects the preferred value
        /// again, and then ends the busy state that CellValueChanged began. btnVerOcultos_Click
        /// also calls it directly with null arguments, after detaching the handlers this method
        /// reattaches.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int idEntidad;
            int colOpcionesIndex = parametrosDataGrid.Columns["Opciones"].Index;
            int valorPreferente = 0;
            int rowIndex = 0;
            DataGridViewComboBoxCell cell;
            ValorPosibleDL valor;
            StringBuilder errores = new StringBuilder(1024);
            Dictionary<int, TVPIntegerDL> listaIdsEntVisibles = new Dictionary<int, TVPIntegerDL>();

            // Requires a current cell; rows at or above it keep their items.
            rowIndex = parametrosDataGrid.CurrentCell.RowIndex;
            listaIdsEntVisibles = idsEntidadesVisible.ToDictionary(ent => ent.ID);

            parametrosDataGrid.SuspendLayout();

            foreach (DataGridViewRow filaGrid in parametrosDataGrid.Rows)
            {
                if (filaGrid.Index > rowIndex)
                {
                    idEntidad = (int)filaGrid.Cells[parametrosDataGrid.Columns["EntidadID"].Index].Value;
                    if (idEntidad > 0)
                    {
                        if (filaGrid.Cells[colOpcionesIndex] is DataGridViewComboBoxCell)
                        {
                            valor = null;

                            if (listaIdsEntVisibles.ContainsKey(idEntidad))
                            {
                                cell = (DataGridViewComboBoxCell)filaGrid.Cells[colOpcionesIndex];

                                // Reads the preferred id before the items are cleared; it is 0
                                // when the entity has no entry.
                                valorPreferente = listaEntidadValorPreferente.Where(val => val.IDEntidad == idEntidad).Select(val => val.IDValorPreferente).FirstOrDefault();
                                cell.Value = null;
                                cell.Items.Clear();

                                foreach (ValorPosibleDL v in listaValoresPosibles.Where(val => val.IDEntidad == idEntidad).ToList())
                                {
                                    cell.Items.Add(v);
                                    // Selects the first item whose IDValor equals the preferred
                                    // id. With ids 3, 7, 7 and preference 7, the first 7 is
                                    // chosen.
                                    if (v.IDValor == valorPreferente && valor == null) valor = v;
                                }

                                if (valor != null)
                                {
                                    // String cells hold the Valor text and the others hold the
                                    // IDValor, matching each cell's ValueMember.
                                    if ((Enums.TipoEntidadEnum) filaGrid.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String)
                                    {
	                                    filaGrid.Cells[colOpcionesIndex].Value = valor.Valor;
                                    }
                                    else
                                    {
	                                    filaGrid.Cells[colOpcionesIndex].Value = valor.IDValor;
                                    }
                                }
                                else
                                {
	                                // A preference that is not among the new options leaves the
	                                // cell empty and is only logged.
	                                if (Program.logApp) errores.Append("Error: ID_Entidad (" + idEntidad + ") ID_Valor (" + valorPreferente + ") no se encuentra en Valores Posibles" + Environment.NewLine);
                                }
                            }
                        }
                    }
                }
            }

            parametrosDataGrid.ResumeLayout();
            // Unlocks the Opciones cells of all entity rows. This also detaches CellValidating,
            // which the next line adds back.
            GridReadOnly(false);

            // Reattaches the three handlers that were detached for the change. The grid is enabled
            // and ejecutandoHilo cleared last, so edits resume only after the rebuild.
            parametrosDataGrid.CellValidating += parametrosDataGrid_CellValidating;
            parametrosDataGrid.CellValueChanged += parametrosDataGrid_CellValueChanged;
			parametrosDataGrid.CurrentCellDirtyStateChanged += parametrosDataGrid_CurrentCellDirtyStateChanged;
			parametrosDataGrid.Enabled = true;
            ejecutandoHilo = false;
            if (Program.logApp && errores.Length > 0) Log.Escribir(errores.ToString());
        }

        /// <summary>
        /// Funcion que hace visibles las filasDelGrid de secciones, grupos y entidades activas de la lista de entidadesActivas
        /// </summary>
        private void showRows()
        {
            // Marks every entity hidden first, then marks the ids in idsEntidadesVisible visible.
            // ToList forces the Select to run, so the assignments actually happen.
            listaEntidades.Select(c => { c.Visible = false; return c; }).ToList();

	        foreach (var item in idsEntidadesVisible)
	        {
		        listaEntidades.Where(c => c.IDEntidad == item.ID).Select(c => { c.Visible = true; return c; }).ToList();
	        }

            var listaIdsEntVisibles = idsEntidadesVisible.ToDictionary(ent => ent.ID);
            int numFilas;
            int entidadID;

            foreach (SeccionDL seccion in listaSecciones)
            {
				// A section counts its groups plus its visible entities and is shown only when the
				// total is more than one. Example: one group and no visible entity gives 1, so it
				// is hidden; one group and one visible entity gives 2, so it is shown.
				numFilas = listaGrupos.Where(grp => grp.IDSeccion == seccion.ID).Count() + listaEntidades.Where(ent => ent.IDSeccionEntidad == seccion.ID && ent.Visible).Count();

                foreach (DataGridViewRow fila in parametrosDataGrid.Rows)
                {
                    // Section rows are those whose GrupoID is 0. Every other row with an entity id
                    // follows idsEntidadesVisible.
                    if (fila.Cells[idSeccionColumnIndex].Value.ToString() == seccion.ID.ToString() && fila.Cells[idGrupoColumnIndex].Value.ToString() == "0")
                    {
                        fila.Visible = (numFilas > 1);
                        seccion.Visible = (numFilas > 1);
                    }
                    else
                    {
                        entidadID = Convert.ToInt32(fila.Cells[idEntidadColumnIndex].Value);
                        if (entidadID > 0)
                        {
                            fila.Visible = listaIdsEntVisibles.ContainsKey(entidadID);
                        }
                    }
                }
            }

            foreach (GrupoDL grupo in listaGrupos)
            {
	            // A group is shown when at least one of its entities in the same section is
	            // visible. The break stops at its header row, which is the first row with matching
	            // section and group ids because entity rows are added after it.
	            numFilas = listaEntidades.Where(ent => ent.IDGrupoEntidad == grupo.IDGrupo && ent.IDSeccionEntidad == grupo.IDSeccion && ent.Visible).Count();

                foreach (DataGridViewRow fila in parametrosDataGrid.Rows)
                {
                    if (fila.Cells[idSeccionColumnIndex].Value.ToString() == grupo.IDSeccion.ToString())
                    {
                        if (fila.Cells[idGrupoColumnIndex].Value.ToString() == grupo.IDGrupo.ToString())
                        {
                            fila.Visible = (numFilas >= 1);
                            grupo.Visible = (numFilas >= 1);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Funcion que obtiene las imagenes de las entidades visibles
        /// </summary>
        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
	        // Works on a copy and assigns it at the end, so the UI thread keeps reading the old
	        // list until the fetch is done.
	        List<EntidadImagenValorDL> listaImagenes = new List<EntidadImagenValorDL>(listaEntidadesImagen);
	        // An empty list means this is the first fetch, which uses the ids Defincion_Load
	        // queued. Later fetches add the visible entities that have image rules and drop their
	        // old images before fetching again.
	        if (listaImagenes.Count > 0)
	        {
		        foreach (var entidad in idsEntidadesVisible)
		        {
			        if (Global.entitiesWithNoRulesImagenes.IndexOf(entidad.ID) == -1)
				        idsEntidadesObtenerImagenes.Add(new TVPIntegerDL(entidad.ID));
		        }

		        listaImagenes.RemoveAll(val => idsEntidadesObtenerImagenes.Where(ent => ent.ID == val.IDEntidad).Count() > 0);
	        }

			// Gets the images from the business layer for the queued ids, based on the current
			// preferences.
			listaImagenes.AddRange(objEntidadRelacionesQueryBL.ObtenerImagenesDeEntidades(idsEntidadesObtenerImagenes, listaEntidadValorPreferente));
			listaEntidadesImagen = listaImagenes;
        }

        /// <summary>
        /// Starts a fetch that was requested while the worker was busy, so at most one extra run
        /// follows, however many requests came in.
        /// </summary>
        private void backgroundWorker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (imagenesPendientes)
            {
                imagenesPendientes = false;
                backgroundWorker2.RunWorkerAsync();
            }
        }

        public void ActualizarImagenSeleccionCombo(int idEntidadSeleccion, int idValorSeleccionado)
        {
	        // No entry, an empty name or a missing file all fall back to the presentation image.
	        string nombreArchivo = listaEntidadesImagen.Where(entImg => entImg.IDEntidad == idEntidadSeleccion && entImg.IDValor == idValorSeleccionado).Select(entImg => entImg.NombreImagen).FirstOrDefault();
	        string pathImagen = string.Empty;
	        Image imagen;

            if (!String.IsNullOrEmpty(nombreArchivo))
            {
	            pathImagen = Path.Combine(pathImagenes, nombreArchivo);

	            if (File.Exists(pathImagen))
		            imagen = Image.FromFile(pathImagen);
	            else
		            imagen = imagenPresentacion;
            }
            else
            {
	            imagen = imagenPresentacion;
            }

            pictureBoxImagen.Image = imagen;
        }

        public void DescipcionEntidad(object sender, EventArgs e)
        {
            Label label = (Label)sender;
            // The entity id is the last "_"-separated part of the label name:
            // "X_Label_EntidadID_42" gives 42. A non-numeric last part throws.
            int entidadId = Convert.ToInt32(label.Name.Split('_').Last());

            // A hidden entity gives no tooltip, so the box is cleared.
            toolTipTextBox.Text = listaEntidades.Where(ent => ent.IDEntidad == entidadId && ent.Visible).Select(ent => ent.Tooltip).FirstOrDefault();
        }

        public int ObtenerNuevoIdProyect()
        {
            // The index file is in the projects folder, under the name given by the ProyectoIndice
            // app setting.
            if (File.Exists(Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"])))
            {
                DataTable DT = new DataTable("DatosProyectos");
                DT.ReadXml(Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"]));
                // The next id is the largest IDProyecto plus 1: ids 3 and 7 give 8. A missing or
                // empty index gives 1.
                if (DT.Rows.Count > 0)
                    return DT.AsEnumerable().Max(r => r.Field<int>("IDProyecto")) + 1;
            }

            return 1;
        }
        
        /// <summary>
        /// Funcion que crea las entidades y las secciones en la lista de entidadesActivas, crea los grupos y añade las secciones al grid
        /// </summary>
        public void CrearSecciones()
        {
            // CellValueChanged is off while rows are added and their values set. Afterwards, both
            // CellValueChanged and CurrentCellDirtyStateChanged are attached.
            parametrosDataGrid.CellValueChanged -= parametrosDataGrid_CellValueChanged;
			int rowIndex;
            foreach (SeccionDL seccion in listaSecciones)
            {
                // A section gets a header row only when it has at least one group and at least one
                // entity.
                if (listaGrupos.Where(grp => grp.IDSeccion == seccion.ID).Count() > 0 &&
                    listaEntidades.Where(ent => ent.IDSeccionEntidad == seccion.ID).Count() > 0)
                {
                    // Row values are, in order: SeccionID, GrupoID, EntidadID, NombreControl,
                    // TipoEnitdad, Parametros, Opciones, EsManual. Section headers carry GrupoID
                    // and EntidadID 0, which showRows, GridReadOnly and the save loop use to tell
                    // them apart.
                    rowIndex = parametrosDataGrid.Rows.Add((object)seccion.ID, 0, 0, ((Enums.TipoElementoEnum)Enums.TipoElementoEnum.LabelSeccion).ToString() + "_Label__SeccionID_" + seccion.ID, Enums.TipoEntidadEnum.Constante, seccion.Nombre.ToUpper(), string.Empty, 0);
                    parametrosDataGrid.Rows[rowIndex].DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Font = new Font("Titillium Web", 9.25f, FontStyle.Bold),
                        ForeColor = Color.White,
                        BackColor = Color.FromArgb(0, 51, 204)
                    };
					parametrosDataGrid.Rows[rowIndex].DefaultCellStyle.SelectionForeColor = Color.White;
                    parametrosDataGrid.Rows[rowIndex].DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 51, 204);
                    // Section headers are read-only and start from the section's own Visible flag;
                    // showRows sets their final visibility.
                    parametrosDataGrid.Rows[rowIndex].Visible = seccion.Visible;
                    parametrosDataGrid.Rows[rowIndex].ReadOnly = true;
					CrearGrupos(seccion.ID);
                }
            }
            parametrosDataGrid.CellValueChanged += parametrosDataGrid_CellValueChanged;
            parametrosDataGrid.CurrentCellDirtyStateChanged += parametrosDataGrid_CurrentCellDirtyStateChanged;
        }

        /// <summary>
        /// Funcion que crea los grupos no vacios en la lista de gruposActivos, crea sus entidades y con el nombre de este
        /// y el id de la seccion se añaden en el datagrid
        /// </summary>
        public void CrearGrupos(int idSeccion)
        {
            string cellName;
            int rowIndex;
            // Takes the section's groups in Orden order; a group with no entities in this section
            // gets no row.
            foreach (GrupoDL grupo in listaGrupos.Where(grp => grp.IDSeccion == idSeccion).OrderBy(grp => grp.Orden).ToList())
            {
                if (listaEntidades.Where(ent => ent.IDGrupoEntidad == grupo.IDGrupo && ent.IDSeccionEntidad == idSeccion).Count() > 0)
                {
                    // Control name built from the group and section ids and kept in
                    // listaNombreGrupos.
                    cellName = ((Enums.TipoElementoEnum)Enums.TipoElementoEnum.Grupo).ToString() + "_FlowLayoutPanel_GrupoID_" + grupo.IDGrupo + "_SeccionID_" + idSeccion;

                    // Group headers carry the group id and EntidadID 0, and their Parametros text
                    // starts with " - ".
                    rowIndex = parametrosDataGrid.Rows.Add(idSeccion, grupo.IDGrupo, 0, cellName, Enums.TipoEntidadEnum.Constante, " - " + grupo.Nombre, string.Empty, 0);
                    parametrosDataGrid.Rows[rowIndex].Visible = grupo.Visible;
                    parametrosDataGrid.Rows[rowIndex].DefaultCellStyle = new DataGridViewCellStyle
                    {
                        Font = new Font("Titillium Web", 9.25f, FontStyle.Bold),
                        ForeColor = Color.White,
                        BackColor = Color.DarkGray
                    };
                    parametrosDataGrid.Rows[rowIndex].DefaultCellStyle.SelectionForeColor = Color.Black;
                    parametrosDataGrid.Rows[rowIndex].DefaultCellStyle.SelectionBackColor = Color.FromArgb(224, 224, 224);
                    parametrosDataGrid.Rows[rowIndex].ReadOnly = true;
                    // se guarda el nombre de los grupos creados
                    listaNombreGrupos.Add(cellName);

                    // Entity rows follow their group header directly, which the group break in
                    // showRows relies on.
                    CrearEntidades(grupo.IDGrupo, grupo.IDSeccion);
                }
            }
        }

        /// <summary>
        /// Funcion que crea las entidades en la lista de entidadesActivas con el grupo y la seccion introducida,
        /// crea los controles y los valores preferentes con el id de la entidad, el nombre del grupo y de la seccion,
        /// añade los parametros al datagrid
        /// </summary>
        public void CrearEntidades(int idGrupo, int idSeccion)
        {
            int rowIndex;
            string colName;
            DataGridViewTextBoxCell cell;
            DataGridViewComboBoxCell cellcombo;
            ValorPosibleDL item;
            int valorPreferente;
            ValorPosibleDL valorPosible;

            // Takes the group's entities in Orden order; entities with no name get no row.
            foreach (EntidadDL entidad in listaEntidades.Where(ent => ent.IDGrupoEntidad == idGrupo && ent.IDSeccionEntidad == idSeccion).OrderBy(ent => ent.Orden).ToList())
            {
                if (!String.IsNullOrEmpty(entidad.Nombre))
                {
                    ////////////////////////////////////////
                    // Se guardan los nombres los parametros de las entidades no visibles en inicio
                    if (!entidad.VisiblePorDefecto)
						listaNombreEntidades.Add(((Enums.TipoElementoEnum)Enums.TipoElementoEnum.ParamEntidad).ToString() + "_FlowLayoutPanel_SeccionID_" + idSeccion + "_GrupoID_" + idGrupo + "_EntidadID_" + entidad.IDEntidad);
					// Se guardan los nombres los parametros de las entidades no visibles en inicio
					////////////////////////////////////////

					item = null;
                    // Se mete el id de la entidad en la lista de las entidades activas
                    rowIndex = listaEntidadesActivas.Count();
                    // Keys run 1, 2, 3 in creation order, so entities created in the order 40, 12,
                    // 7 get keys 1, 2, 3. A later change to entity 12 recalculates only entity 7.
                    listaEntidadesActivas.Add(rowIndex + 1, entidad.IDEntidad);
                    // Se crean las entidades cuando el tipo de entidad es de tipo texto (parametros)
                    if (entidad.EnumTipoEntidad == Enums.TipoEntidadEnum.Int)
                    {
                        // Int entities get a plain text cell, edited through the text dialog that
                        // CellClick opens.
                        colName = ((Enums.TipoElementoEnum)Enums.TipoElementoEnum.ParamEntidad).ToString() + "_TextBox_" + entidad.TipoEntidad + "_EntidadID_" + entidad.IDEntidad;
                        rowIndex = parametrosDataGrid.Rows.Add(idSeccion, idGrupo, entidad.IDEntidad, colName, entidad.EnumTipoEntidad, espacioVacio + entidad.Nombre, string.Empty, 0);
                        cell = new DataGridViewTextBoxCell();
                        PonerCeldaOpciones(rowIndex, cell);
                        // Shows the entity's first possible Descripcion as the initial text when
                        // the entity has one.
                        if (listaValoresPosibles.Where(val => val.IDEntidad == entidad.IDEntidad).FirstOrDefault() != null)
                        {
                            parametrosDataGrid[opcioncolumnIndex, rowIndex].Value = listaValoresPosibles.Where(val => val.IDEntidad == entidad.IDEntidad).Select(val => val.Descripcion).FirstOrDefault().ToString();
                        }
                        parametrosDataGrid.Rows[rowIndex].Visible = entidad.Visible;
                    }
                    else
                    {
                        // Se crean las entidades cuando el tipo de entidad es de tipo combobox (doble, rango)
                        if (entidad.EnumTipoEntidad == Enums.TipoEntidadEnum.Double || entidad.EnumTipoEntidad == Enums.TipoEntidadEnum.Range)
                        {
                            // Double and Range entities get a combo listing the entity's
                            // ValorPosibleDL items, which displays Descripcion and stores IDValor.
                            colName = ((Enums.TipoElementoEnum)Enums.TipoElementoEnum.ParamEntidad).ToString() + "_ComboBox_" + entidad.TipoEntidad + "_EntidadID_" + entidad.IDEntidad;
                            cellcombo = new DataGridViewComboBoxCell();
                            cellcombo.FlatStyle = FlatStyle.Flat;

                            // Every Double or Range entity needs a preference entry here; without
                            // one, this read throws a NullReferenceException.
                            valorPreferente = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidad.IDEntidad).FirstOrDefault().IDValorPreferente;

                            // Se insertan los items correspondiente a esa entidad
                            foreach (ValorPosibleDL val2 in listaValoresPosibles.Where(val => val.IDEntidad == entidad.IDEntidad).ToList())
                            {
                                // Remembers the matching preferred item; when ids repeat, the last
                                // match is kept.
                                cellcombo.Items.Add(val2);

                                if (val2.IDValor == valorPreferente)
	                                item = val2;
                            }

                            cellcombo.DisplayMember = "Descripcion";
                            cellcombo.ValueMember = "IDValor";
                            // The row is added first and the combo is then put into its Opciones
                            // cell, because a cell can only be replaced in a row that already
                            // exists.
                            rowIndex = parametrosDataGrid.Rows.Add(idSeccion, idGrupo, entidad.IDEntidad, colName, entidad.EnumTipoEntidad, espacioVacio + entidad.Nombre, string.Empty, 0);
                            PonerCeldaOpciones(rowIndex, cellcombo);
                            if (item != null)
                            {
	                            parametrosDataGrid.Rows[rowIndex].Cells[opcioncolumnIndex].Value = item.IDValor;
                            }
                            else
                            {
                                // A preferred id above 0 that is missing from the options is
                                // logged through the business object's errores buffer, which
                                // Defincion_Load writes out.
                                if (valorPreferente > 0 && Program.logApp)
                                    objEntidadRelacionesQueryBL.errores.Append("Error ID_Entidad (" + entidad.IDEntidad + ") ID_Valor (" + valorPreferente + ") no se encuentra en Valores Posibles" + Environment.NewLine);
                            }

                            parametrosDataGrid.Rows[rowIndex].Cells[opcioncolumnIndex].ReadOnly = false;
                            parametrosDataGrid.Rows[rowIndex].Visible = entidad.Visible;
                        }
                        else  // Se crean las entidades cuando el tipo de entidad es de tipo combobox editable (string)
                        {
                            if (entidad.EnumTipoEntidad == Enums.TipoEntidadEnum.String)
                            {
                                // String entities get a combo whose displayed and stored value are
                                // both the Valor text; EditingControlShowing makes it editable.
                                colName = ((Enums.TipoElementoEnum)Enums.TipoElementoEnum.ParamEntidad).ToString() + "_ComboBox_" + entidad.TipoEntidad + "_EntidadID_" + entidad.IDEntidad;
                                cellcombo = new DataGridViewComboBoxCell();
                                cellcombo.FlatStyle = FlatStyle.Flat;

                                // Se insertan los items correspondiente a esa entidad
                                foreach (ValorPosibleDL val2 in listaValoresPosibles.Where(val => val.IDEntidad == entidad.IDEntidad).ToList())
                                {
                                    cellcombo.Items.Add(val2);

                                    // The preference is looked up once per item, so an entity with
                                    // no options does not read its preference here.
                                    valorPreferente = listaEntidadValorPreferente.Where(ent => ent.IDEntidad == entidad.IDEntidad).FirstOrDefault().IDValorPreferente;
                                    if (val2.IDValor == valorPreferente)
                                    {
	                                    item = val2;
                                    }
                                }

                                cellcombo.DisplayMember = "Valor";
                                cellcombo.ValueMember = "Valor";
                                rowIndex = parametrosDataGrid.Rows.Add(idSeccion, idGrupo, entidad.IDEntidad, colName, entidad.EnumTipoEntidad, espacioVacio + entidad.Nombre, string.Empty, 0);
                                PonerCeldaOpciones(rowIndex, cellcombo);

                                if (item != null)
                                {
	                                parametrosDataGrid.Rows[rowIndex].Cells[opcioncolumnIndex].Value = item.Valor;
                                }
                                else
                                {
                                    // When no item matched, a preferred id of 0 means a manual
                                    // value: it is added as a new EsManual item and selected.
                                    TVPEntidadValorDL valPref = listaEntidadValorPreferente.Where(val => val.IDEntidad == entidad.IDEntidad).FirstOrDefault();
                                    if (valPref != null && valPref.IDValorPreferente == 0)
                                    {
                                        ValorPosibleDL valor = new ValorPosibleDL();
                                        valor.IDEntidad = entidad.IDEntidad;
                                        valor.EsManual = true;
                                        valor.ValorNumerico = valPref.ValorNumerico;
                                        valor.Valor = valPref.Valor;
                                        valor.Descripcion = valPref.Valor;
                                        cellcombo.Items.Add(valor);
                                        cellcombo.Value = valor.Valor;
                                        parametrosDataGrid.Rows[rowIndex].Cells[opcioncolumnIndex].Value = valor;
                                    }

                                    // The cell is then set again: to the first possible value's
                                    // Valor when the entity has one, otherwise to 0. For an opened
                                    // project, Defincion_Load later writes the stored text over
                                    // it.
                                    valorPosible = listaValoresPosibles.Where(val2 => val2.IDEntidad == entidad.IDEntidad).FirstOrDefault();
                                    if (valorPosible != null)
                                    {
                                        parametrosDataGrid.Rows[rowIndex].Cells[opcioncolumnIndex].Value = valorPosible.Valor;
                                    }
                                    else
                                    {
                                        parametrosDataGrid.Rows[rowIndex].Cells[opcioncolumnIndex].Value = 0;
                                    }
                                }

                                parametrosDataGrid.Rows[rowIndex].Cells[opcioncolumnIndex].ReadOnly = false;
                                parametrosDataGrid.Rows[rowIndex].Visible = entidad.Visible;
                            }
                        }
                    }
                }
            }
        }
        #region Funciones auxiliares

        /// <summary>
        /// Pone la celda en la columna Opciones. En Mono el indexador de las celdas inserta en vez
        /// de sustituir y empuja la celda anterior a EsManual, así que se quita la celda empujada.
        /// </summary>
        private void PonerCeldaOpciones(int rowIndex, DataGridViewCell celda)
        {
            // Example: with 8 columns and Opciones at index 6, a row that ends up with 9 cells
            // loses the pushed cell at index 7. On .NET the count stays 8 and nothing is removed.
            parametrosDataGrid[opcioncolumnIndex, rowIndex] = celda;
            if (parametrosDataGrid.Rows[rowIndex].Cells.Count > parametrosDataGrid.ColumnCount)
                parametrosDataGrid.Rows[rowIndex].Cells.RemoveAt(opcioncolumnIndex + 1);
        }

        /// <summary>
        /// Añadimos una ventana con mensaje de aviso
        /// </summary>
        /// <param name="textoAMostrar">Texto a mostrar</param>
        private void añadirVentanaAviso(string textoAMostrar)
        {
            // Shows a modal message and closes the form when the user confirms.
            VentanaFallo ventanaFallo = new VentanaFallo(textoAMostrar);
            if (ventanaFallo.ShowDialog(this) == DialogResult.OK)
            {
                ventanaFallo.Close();
            }
        }
        #endregion

        #region Eventos grid

        /// <summary>
        /// Funcion que realiza las acciones necesarias e invoca el cambio de la parametrizacion cuando cambia 
        /// uno de los controles de parametrizacion (buscar entidades que necesite calcular), actualiza la imagen
        /// y el makeup
        /// </summary>
        private void parametrosDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Writes to EsManual raise this event again, so that column is ignored. While
            // validarResultado is false after a rejected range check, every change is ignored
            // until a later value passes or another cell is edited.
            if (e.ColumnIndex != esManualColumnIndex && validarResultado)
            {
	            // Combo changes below run the full recalculation. Int text changes, and changes
	            // made while a background refresh runs, only store the value and mark EsManual.
	            DataGridViewRow fila = parametrosDataGrid.Rows[e.RowIndex];
	            // Mono lo lanza en cada confirmación de la celda aunque su valor no cambie; .NET, sólo cuando cambia.
	            TVPEntidadValorDL preferente = listaEntidadValorPreferente.FirstOrDefault(val => val.IDEntidad == (int)fila.Cells[idEntidadColumnIndex].Value);
	            // Ignores a combo whose value already equals the stored preference. For a Double
	            // entity with preferred id 57 and cell value 57, both sides are "57", so nothing
	            // runs.
	            if (fila.Cells[opcioncolumnIndex] is DataGridViewComboBoxCell && preferente != null && Convert.ToString(fila.Cells[opcioncolumnIndex].Value) ==
	                ((Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String ? preferente.Valor : preferente.IDValorPreferente.ToString())) return;

	            #region if tipo de entidad es de tipo texto
	            if (!ejecutandoHilo)
	            {
		            // For Int entities, the typed text becomes the preference Valor, the preferred
		            // id is set to idValorSeleccionado, and EsManual marks the row as manual; no
		            // recalculation follows.
		            if ((Enums.TipoEntidadEnum) fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Int)
		            {
			            if (fila.Cells[opcioncolumnIndex].Value != null)
			            {
				            int idEntidadSeleccion = (int) fila.Cells[parametrosDataGrid.Columns["EntidadID"].Index].Value;
				            string valorManual = fila.Cells[opcioncolumnIndex].Value.ToString();

				            int entidadValPrefIndex = listaEntidadValorPreferente.FindIndex(entVal => entVal.IDEntidad == idEntidadSeleccion);
				            if (entidadValPrefIndex != -1)
				            {
					            listaEntidadValorPreferente[entidadValPrefIndex].IDValorPreferente = idValorSeleccionado;
					            listaEntidadValorPreferente[entidadValPrefIndex].Valor = valorManual;
				            }

				            // Writing EsManual raises this event again, which the column check at
				            // the top ignores.
				            fila.Cells[esManualColumnIndex].Value = 1;

				            return;
			            }
		            }
	            }
	            #endregion

	            #region if tipo de entidad no es texto
	            // For combo entities that have a value while no refresh runs: apply the selection
	            // and recalculate the entities after it.
	            if (!ejecutandoHilo && (Enums.TipoEntidadEnum) fila.Cells[tipoEntidadColumnIndex].Value != Enums.TipoEntidadEnum.Int && fila.Cells[opcioncolumnIndex].Value != null)
	            {
				            // Stops CellValidating from repeating the range check after this
				            // commit.
				            validar = false; // para evitar que se ejecute el eventocelltextchanged			
				            DataGridViewComboBoxCell comboBoxCell = (DataGridViewComboBoxCell) parametrosDataGrid.CurrentCell;
				            int idEntidadSeleccion = (int) fila.Cells[parametrosDataGrid.Columns["EntidadID"].Index].Value;

				            if (Program.logApp)
				            {
					            Log.Escribir(@"-------------------------------------------------------------------------------" +
					                   Environment.NewLine +
					                   "Entidad valor cambiado: IDEntidad = " + idEntidadSeleccion + " Valor = " +
					                   comboBoxCell.Value +
					                   Environment.NewLine);
				            }

				            Global.process.PriorityClass = ProcessPriorityClass.High; // Seleccion de alta prioridad del proceso 

				            // Both handlers stay off during recalculation, so the cell writes
				            // below and in the refresh do not trigger this handler again. The
				            // early return, the branch without option rules and the worker's
				            // completion each reattach them.
				            parametrosDataGrid.CellValueChanged -= parametrosDataGrid_CellValueChanged;
				            parametrosDataGrid.CurrentCellDirtyStateChanged -= parametrosDataGrid_CurrentCellDirtyStateChanged;

				            Cursor = Cursors.WaitCursor;

				            // The editing cell's items as ValorPosibleDL, searched below for the
				            // committed value.
				            IEnumerable<ValorPosibleDL> lista = comboBoxCell.Items.Cast<ValorPosibleDL>();

				            int contador = -1;
				            bool encontrado = false;

				            // String cells match on the Valor text and the others on IDValor;
				            // contador ends at the index of the match.
				            string valorSeleccionado = fila.Cells[opcioncolumnIndex].Value.ToString();
	                        if ((Enums.TipoEntidadEnum)parametrosDataGrid.CurrentRow.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String)
				            {
					            foreach (ValorPosibleDL valores in lista)
					            {
						            contador++;
						            if (valores.Valor == valorSeleccionado)
						            {
							            encontrado = true;
							            break;
						            }
					            }
				            }
				            else
				            {
					            foreach (ValorPosibleDL valores in lista)
					            {
						            contador++;
						            if (valores.IDValor == Convert.ToInt32(valorSeleccionado))
						            {
							            encontrado = true;
	                                    if ((Enums.TipoEntidadEnum)parametrosDataGrid.CurrentRow.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Double)
	                                    {
	                                        // Double entities store the numeric value instead of
	                                        // the id: an item with IDValor 12 and ValorNumerico
	                                        // 2.5 turns valorSeleccionado into "2.5".
	                                        valorSeleccionado = valores.ValorNumerico.ToString("", CultureInfo.InvariantCulture);
	                                        break;
	                                    }
	                                    break;
						            }
					            }
	                        }

				            // A value with no match, such as typed text not yet in the list, gives
				            // id 0.
				            if (encontrado)
				            {
					            idValorSeleccionado = ((ValorPosibleDL) comboBoxCell.Items[contador]).IDValor;
				            }
				            else
				            {
					            idValorSeleccionado = 0;
				            }

				            // Id 0 clears the tooltip; otherwise the first possible value with
				            // that id supplies it.
				            if (idValorSeleccionado == 0)
				            {
					            toolTipTextBox.Text = "";
				            }
				            else
				            {
					            //label para el tooltip de la seleccion mediante combo box
					            toolTipTextBox.Text =
						            listaValoresPosibles.Where(val => val.IDValor == idValorSeleccionado).Select(val => val.ToopTip)
							            .FirstOrDefault();
				            }

				            // Shows the image of the chosen value, or the fallback.
				            ActualizarImagenSeleccionCombo(idEntidadSeleccion,idValorSeleccionado);

				            int entidadValPrefIndex =
					            listaEntidadValorPreferente.FindIndex(entVal => entVal.IDEntidad == idEntidadSeleccion);
				            if (entidadValPrefIndex != -1)
				            {
					            // The preference takes the id, the text and the text parsed with
					            // the invariant culture, so Valor "2.5" gives ValorNumerico 2.5.
					            listaEntidadValorPreferente[entidadValPrefIndex].IDValorPreferente = idValorSeleccionado;
					            listaEntidadValorPreferente[entidadValPrefIndex].Valor = valorSeleccionado;
					            listaEntidadValorPreferente[entidadValPrefIndex].ValorNumerico =
						            Double.Parse(valorSeleccionado, NumberStyles.AllowDecimalPoint,
							            NumberFormatInfo.InvariantInfo);
				            }

				            // Both work lists are rebuilt from scratch for this change.
				            idsEntidadesObtenerPreferentes.Clear();
				            idsEntidadesObtenerOpciones.Clear();

				            // Clave de la entidad que se ha introducido manualmente
				            int entidadSelecionKey =
					            listaEntidadesActivas.Where(val => val.Value == idEntidadSeleccion).Select(val => val.Key)
						            .FirstOrDefault();
				            // An entity missing from listaEntidadesActivas gets key 0, so every
				            // active entity counts as after it. In the loop, numFilas holds the
				            // entity's index in listaEntidades, or -1 when the entity is absent.
				            int numFilas = 0;
				            // Comprobación desde la entidad seleccionada a partir de la clave
				            foreach (var item in listaEntidadesActivas.Where(val => val.Key > entidadSelecionKey))
				            {
					            numFilas = listaEntidades.FindIndex(ent => ent.IDEntidad == item.Value);
					            // Si la entidad esta activa, se guarda la entidad para recalcular los valores preferentes,
					            // sino se guardan ids valores = 0 en la lista de entidad valor preferente
					            if (numFilas != -1)
					            {
						            // Entities with preference rules are queued for recalculation;
						            // those without get the entity's default id and numeric value
						            // back.
						            if (Global.entitiesWithNoRulesPreferentes.IndexOf(item.Value) == -1)
							            idsEntidadesObtenerPreferentes.Add(new TVPIntegerDL(item.Value));
						            else
						            {
							            TVPEntidadValorDL entVal =
								            listaEntidadValorPreferente.Where(x => x.IDEntidad == item.Value).First();
							            entVal.IDValorPreferente = listaEntidades[numFilas].IDValorPreferente;
							            entVal.Valor = listaEntidades[numFilas].ValorNumerico.ToString();
							            entVal.ValorNumerico = listaEntidades[numFilas].ValorNumerico;
						            }

						            // Entities with option rules are queued for backgroundWorker1.
						            if (Global.entitiesWithNoRulesOpciones.IndexOf(item.Value) == -1)
						            {
							            idsEntidadesObtenerOpciones.Add(new TVPIntegerDL(item.Value));
						            }
					            }
				            }

				            // When nothing after the changed entity has preference rules, the
				            // handlers are restored, the owner is notified and no refresh runs.
				            if (idsEntidadesObtenerPreferentes.Count == 0)
				            {
					            #region Añadimos los eventos deseleccionados
					            parametrosDataGrid.CellValueChanged += parametrosDataGrid_CellValueChanged;
					            parametrosDataGrid.CurrentCellDirtyStateChanged += parametrosDataGrid_CurrentCellDirtyStateChanged;
					            Cambio_Parametrización(sender, e);
					            this.Cursor = Cursors.Arrow;
					            return;
					            #endregion
				            }

				            //comprueba si el id de la entidad no esta conetnida en la lista de los ids de las entidades que no pueden
				            //ser definidas por reglas preferentes
				            if (Global.entitiesNotInRulesPreferentes.IndexOf(idEntidadSeleccion) == -1)
				            {
					            // Clears the buffer so the log below shows only messages from this
					            // recalculation.
					            objEntidadRelacionesQueryBL.errores.Clear();
					            // la lista de entidad valor preferente se le asignan los id de los valores preferentes calculados en el bl de entidadrelaciones
					            listaEntidadValorPreferente =
						            objEntidadRelacionesQueryBL.ObtenerEntidadesPreferentes(idsEntidadesObtenerPreferentes,
							            listaEntidadValorPreferente);
				            }

				            // Se restablece la prioridad del proceso
				            Global.process.PriorityClass = ProcessPriorityClass.Normal; // Normal

				            // Visibility is recalculated when the changed entity takes part in
				            // parameter or preference rules: the default-visible entities plus
				            // those the business layer derives among the other entities that have
				            // parameter rules.
				            if (Global.entitiesNotInRulesParametros.IndexOf(idEntidadSeleccion) == -1 ||
				                Global.entitiesNotInRulesPreferentes.IndexOf(idEntidadSeleccion) == -1)
				            {
					            List<TVPIntegerDL> idsEntRecalcularVisibilidad = new List<TVPIntegerDL>();
					            idsEntidadesVisible = listaEntidades.Where(ent => ent.VisiblePorDefecto).Select(ent => new TVPIntegerDL(ent.IDEntidad)).ToList();

					            foreach (var entidad in listaEntidades.Where(ent => !ent.VisiblePorDefecto))
					            {
						            if (Global.entitiesWithNoRulesParametros.IndexOf(entidad.IDEntidad) == -1)
						                idsEntRecalcularVisibilidad.Add(new TVPIntegerDL(entidad.IDEntidad));
					            }
					            var idEntidadesVisibles = objEntidadRelacionesQueryBL.ObtenerEntidadesVisibles(idsEntRecalcularVisibilidad, listaEntidadValorPreferente);
					            idsEntidadesVisible.AddRange(idEntidadesVisibles);
					            parametrosDataGrid.SuspendLayout();
					            // Combos without option rules are refreshed before showRows
					            // recomputes which rows are shown.
					            parametrosDataGridSetValues();
					            showRows();
					            parametrosDataGrid.ResumeLayout();
				            }

				            // With option rules, the grid is disabled and backgroundWorker1
				            // fetches the options again; its completion rebuilds the combos and
				            // reattaches the handlers.
				            if (Global.entitiesWithNoRulesOpciones.IndexOf(idEntidadSeleccion) == -1)
				            {
					            this.ejecutandoHilo = true;
					            parametrosDataGrid.Enabled = false;
					            backgroundWorker1.RunWorkerAsync();
				            }
				            else
				            {
					            // Without option rules, the handlers are reattached here instead
					            // of in the worker's completion.
					            parametrosDataGrid.CellValidating += parametrosDataGrid_CellValidating;
					            parametrosDataGrid.CellValueChanged += parametrosDataGrid_CellValueChanged;
					            parametrosDataGrid.CurrentCellDirtyStateChanged += parametrosDataGrid_CurrentCellDirtyStateChanged;

					            // Se restablece la prioridad del proceso
					            Global.process.PriorityClass = ProcessPriorityClass.Normal; // Normal
				            }

                            // Entities that take part in parameter rules trigger an image fetch.
                            // If the worker is busy, imagenesPendientes is set instead and its
                            // completion starts the fetch.
                            if (Global.entitiesNotInRulesParametros.IndexOf(idEntidadSeleccion) == -1)
                            {
                                // Rellena la lista con las entidades que no tienen control de imagen y que quiero rellenarlas con la entidad de imagenes
                                if (backgroundWorker2.IsBusy)
                                    imagenesPendientes = true;
                                else
                                    backgroundWorker2.RunWorkerAsync();
                            }

				            // Evento que avisa a la ventana principal de las entidades que han cambiado
				            Cambio_Parametrización(sender, e);

				            // Runs only for the centre type entity. It shows the message whose Campo equals the
				            // text now displayed in the combo, if any.
				            if (idEntidadSeleccion == TorsaLia.Constantes.idTipodeCentro)
				            {
					            // FormattedValue is the text shown in the combo, which is the
					            // item's Descripcion for Double and Range cells.
					            Mensajes_DL msg = Global.listMensajes.FirstOrDefault(x => x.Campo == comboBoxCell.FormattedValue.ToString());
					            if (msg != null)
					            {
						            VentanaFallo ventanaFallo = new VentanaFallo(msg.Mensaje);
						            ventanaFallo.ShowDialog(this);
					            }
				            }

				            this.Cursor = Cursors.Arrow;


				            #region Log
                            if (Program.logApp)
				            {
					            // Logs every preference after the change, in the same format as
					            // the load log.
					            string errores = "";
					            foreach (EntidadDL entidad in listaEntidades)
					            {
						            listaEntidadValorPreferente.Where(x => x.IDEntidad == entidad.IDEntidad).ToList()
							            .ForEach(y =>
								            errores += " - (" + y.IDEntidad + ", " +
								            listaEntidades.Find(x => x.IDEntidad == y.IDEntidad).Nombre + ", " +
								            y.IDValorPreferente + ", " + y.Valor + ")" +
								            (y.IDValorPreferente <= 0 ? " Error" : "") + Environment.NewLine);
					            }

					            Log.Escribir(@"Valores Preferentes: (ID_Entidad, Entidad, ID_ValorPreferente, Valor)" +
					                   Environment.NewLine + errores);

					            // Logs the business-layer messages but, unlike on load, leaves
					            // them in the buffer until the next recalculation clears it.
					            if (objEntidadRelacionesQueryBL.errores.Length > 0)
					            {
						            Log.Escribir(objEntidadRelacionesQueryBL.errores.ToString());
					            }
				            }

				            #endregion
	            }
	            else
	            {
		            // Reached while a refresh runs or when the value is null: the row is only
		            // marked manual and the owner is notified.
		            fila.Cells[esManualColumnIndex].Value = 1;
		            Cambio_Parametrización(sender, e);
	            }
	            #endregion
            }
        }


        /// <summary>
        /// Guarda el valor seleccionado en el control combobox Target = ComboBox_int, ComboBox_double, ComboBox_rango y comboBox_string
        /// para usarlo en el evento CurrentCellDirtyStateChanged
        /// </summary>
        private void SelectedIndexChanged(object sender, EventArgs e)
        {
            // The editing control is a ComboBox only while a combo cell is being edited; otherwise
            // the cast gives null.
            ComboBox _comboBox = parametrosDataGrid.EditingControl as ComboBox;
            if (_comboBox != null)
            {
                // Text as shown: the Descripcion for Double and Range combos and the Valor for
                // String ones.
                comboBoxSelecttedValue = _comboBox.Text;
                // Mono no marca la celda como modificada al elegir (nunca lanza CurrentCellDirtyStateChanged) y la
                // confirma al salir de ella, con la fila siguiente ya como actual: se confirma aquí, como en .NET.
                if (Type.GetType("Mono.Runtime") != null && _comboBox.SelectedIndex != -1)
                    parametrosDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Muestra la descripción del valor en las celdas combo que guardan su id (en .NET la celda ya la ha buscado).
        /// </summary>
        private void parametrosDataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header rows (index below 0) and non-combo cells are left alone; only combos that
            // store IDValor are translated.
            DataGridViewComboBoxCell celda = e.RowIndex < 0 ? null : parametrosDataGrid[e.ColumnIndex, e.RowIndex] as DataGridViewComboBoxCell;
            // IDValor.Equals(e.Value) needs a boxed int. A value of 57 shows the Descripcion of
            // item 57, while the string "57" matches nothing and is shown unchanged.
            ValorPosibleDL item = celda == null || celda.ValueMember != "IDValor" ? null : celda.Items.Cast<ValorPosibleDL>().FirstOrDefault(v => v.IDValor.Equals(e.Value));
            if (item != null)
            {
                e.Value = item.Descripcion;
                e.FormattingApplied = true;
            }
        }

	    /// <summary>
	    /// For a click on a data row, shows the tooltip for the clicked column and the image of the
	    /// entity's preferred value. If the project is editable, it then opens the text dialog for
	    /// Int entities, or stops the mouse wheel from changing combos.
	    /// </summary>
	    private void parametrosDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
	    {
		    // Any click cancels a pending range check.
		    validar = false;
		    if (e.RowIndex > -1)
		    {
			    // Header rows carry entity id 0, so the preferred id is 0 and the image lookup
			    // falls back to the presentation image.
			    int idEntidadSeleccion = (int)parametrosDataGrid.Rows[e.RowIndex].Cells[idEntidadColumnIndex].Value;
                int idValorPreferente = listaEntidadValorPreferente.Where(val => val.IDEntidad == idEntidadSeleccion).Select(val => val.IDValorPreferente).FirstOrDefault();

				// The Opciones column shows the preferred value's tooltip, looked up by IDValor
				// alone. The Parametros column shows the entity's own tooltip when the entity is
				// visible.
				if (e.ColumnIndex == opcioncolumnIndex)
				{
                    //label para el tooltip de la seleccion mediante combo box
					toolTipTextBox.Text = listaValoresPosibles.Where(val => val.IDValor == idValorPreferente).Select(val => val.ToopTip).FirstOrDefault();
				}
                else if (e.ColumnIndex == paramColumnIndex)
                {
	                toolTipTextBox.Text = listaEntidades.Where(ent => ent.IDEntidad == idEntidadSeleccion && ent.Visible).Select(ent => ent.Tooltip).FirstOrDefault();
                }

                ActualizarImagenSeleccionCombo(idEntidadSeleccion,idValorPreferente);

                // A project in the noEditable state only gets tooltips and images.
                if (Global.proyectoEstado != EstadoProyecto.noEditable)
                {
	                if (e.ColumnIndex == opcioncolumnIndex && (Enums.TipoEntidadEnum)parametrosDataGrid.Rows[e.RowIndex].Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Int)
	                {
		                #region if entidad es texto

		                // The dialog starts from the current text, or empty. On OK the new text
		                // goes into the cell, which raises CellValueChanged, whose Int branch
		                // stores it; RefreshEdit then redraws the cell.
		                if (parametrosDataGrid.Rows[e.RowIndex].Cells[opcioncolumnIndex].Value != null)
		                {
			                ventanaEscribirTexto.textBox.Text = parametrosDataGrid.Rows[e.RowIndex].Cells[opcioncolumnIndex].Value.ToString();
			                ventanaEscribirTexto.Text = listaEntidades.Where(ent => ent.IDEntidad == idEntidadSeleccion).Select(ent => ent.Nombre).FirstOrDefault();
			                if (ventanaEscribirTexto.ShowDialog(this) == DialogResult.OK)
			                {
				                parametrosDataGrid.Rows[e.RowIndex].Cells[opcioncolumnIndex].Value = ventanaEscribirTexto.GetText();
				                parametrosDataGrid.RefreshEdit();
			                }
		                }
		                else
		                {
			                ventanaEscribirTexto.textBox.Text = String.Empty;
			                ventanaEscribirTexto.Text = listaEntidades.Where(ent => ent.IDEntidad == idEntidadSeleccion).Select(ent => ent.Nombre).FirstOrDefault();
			                if (ventanaEscribirTexto.ShowDialog(this) == DialogResult.OK)
			                {
				                parametrosDataGrid.Rows[e.RowIndex].Cells[opcioncolumnIndex].Value = ventanaEscribirTexto.GetText();
				                parametrosDataGrid.RefreshEdit();
			                }
		                }

		                #endregion
	                }
	                else
	                {
		                // Se añade el evento mouseWheel a los combobox, TargetControlType = comboBox
		                ComboBox comboBox = parametrosDataGrid.EditingControl as ComboBox;
						// Hooks the wheel handler onto the editing combo, so scrolling over a
						// closed combo leaves its selection unchanged.
						if (comboBox != null) comboBox.MouseWheel += comboBox_MouseWheel;
	                }
                }
            }
        }

        /// <summary>
        /// Elimina el enfoque del control combobox TargetControlType == comboBox
        /// </summary>
        private void comboBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // Marking the wheel event handled keeps a closed combo from stepping through its
            // items; an open list still scrolls.
            if (sender is ComboBox && !(sender as ComboBox).DroppedDown)
            {
                ((HandledMouseEventArgs)e).Handled = true;
            }
        }

        /// <summary>
        /// Una vez desplegado el combobox le quitamos el foco que le ha dado el método mouseWhell
        /// TargetControlType == comboBox
        /// </summary>
        private void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            (sender as ComboBox).DropDownClosed -= comboBox_DropDownClosed;
            (sender as ComboBox).Parent.Focus();
        }

        /// <summary>
        /// Evento invocado cuando hemos cambiado la seleccion del combo y luego el combo pierde el enfoque
        /// Cuando TargetControlType = ComboBox_int, ComboBox_double, ComboBox_rango y comboBox_string
        /// </summary>
        private void parametrosDataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Only combo edits are committed here; Int cells are set through the dialog.
            if (parametrosDataGrid.IsCurrentCellDirty && (Enums.TipoEntidadEnum)parametrosDataGrid.CurrentRow.Cells[tipoEntidadColumnIndex].Value != Enums.TipoEntidadEnum.Int)
            {
                // When the stored text is the same object as the cell value, the commit runs with
                // CellValueChanged detached, so no recalculation happens. Otherwise it runs with
                // this handler detached, so CellValueChanged runs once for the new value.
                if ((object)comboBoxSelecttedValue == parametrosDataGrid.CurrentCell.Value)
                {
                    parametrosDataGrid.CellValueChanged -= parametrosDataGrid_CellValueChanged;
                    parametrosDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    parametrosDataGrid.CellValueChanged += parametrosDataGrid_CellValueChanged;
                }
                else
                {
                    parametrosDataGrid.CurrentCellDirtyStateChanged -= parametrosDataGrid_CurrentCellDirtyStateChanged;
                    parametrosDataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    parametrosDataGrid.CurrentCellDirtyStateChanged += parametrosDataGrid_CurrentCellDirtyStateChanged;
                }
            }
        }

        /// <summary>
        /// Configura el combobox de edicion segun el tipo de entidad
        /// </summary>
        private void parametrosDataGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // A new edit ends the wait that a rejected range check left.
            validarResultado = true;
            // Only combo cells are configured. The grid can reuse one editing ComboBox across
            // cells, so Tag, DrawMode and the handlers are set each time it is shown.
            if (parametrosDataGrid.CurrentCell is DataGridViewComboBoxCell)
            {
                ComboBox comboBox = e.Control as ComboBox;

                comboBox.SelectedIndexChanged += SelectedIndexChanged;
                // DrawItem is removed first, so a non-String combo ends up with exactly one
                // subscription.
                comboBox.DrawItem -= SelectedChangeComboImage;

                // Up to 15 items drop down; with IntegralHeight off, the list keeps that height
                // instead of resizing to fit whole items.
                comboBox.MaxDropDownItems = 15;
                comboBox.IntegralHeight = false;

                if (comboBox != null && (Enums.TipoEntidadEnum)parametrosDataGrid.CurrentRow.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String)
                {
                    // String combos are editable text boxes whose items draw normally. The Tag
                    // marks them, so SelectedChangeComboImage skips them.
                    comboBox.Tag = Enums.TipoEntidadEnum.String;
                    comboBox.DrawMode = DrawMode.Normal;
                    comboBox.DropDownStyle = ComboBoxStyle.DropDown;
                    // Mono no copia de la celda el miembro que se muestra ni el valor actual
                    comboBox.DisplayMember = "Valor";
                    comboBox.Text = Convert.ToString(parametrosDataGrid.CurrentCell.Value);
                    // Añadimos este evento para que por cada pulsación de tecla comprobemos si el numero es correcto.
                    comboBox.KeyPress += comboBox_KeyPress;
                }
                else if (comboBox != null && (Enums.TipoEntidadEnum)parametrosDataGrid.CurrentRow.Cells[tipoEntidadColumnIndex].Value != Enums.TipoEntidadEnum.String)
                {
					comboBox.Tag = null;
                    // Other combos are drawn by SelectedChangeComboImage, which shows each item's
                    // Descripcion and updates the image when the selection moves.
                    comboBox.DrawMode = DrawMode.OwnerDrawFixed;
                    comboBox.DrawItem += SelectedChangeComboImage;
                    // Mono no elige en la lista el valor actual de la celda
                    if (comboBox.SelectedIndex == -1) comboBox.Text = Convert.ToString(parametrosDataGrid.CurrentCell.Value);
                }
            }
        }

        /// <summary>
        /// Añadimos las imagenes y descripciones a todos los combobox de entidades exceptuando al combobox de tipo string
        /// </summary>
        public void SelectedChangeComboImage(object sender, DrawItemEventArgs e)
        {
            // Draws each item of an owner-drawn combo as its Descripcion: white for the selected
            // item, which also switches the side image, and black for the rest. Every drawn item
            // also writes its tooltip to the text box, so after a redraw the box holds the tooltip
            // of the last item drawn.
            ComboBox comboBox = (ComboBox)sender;

            // Los combobox de todos los tipos de entidad (int, double, rango) no tienen la propiedad control.Tag a null != string
            if (comboBox != null && comboBox.Tag == null && comboBox.DropDownStyle != ComboBoxStyle.DropDown && comboBox.Items.Count > 0)
            {
                // The entity id is taken from the first item of the combo.
                int idEntidadSeleccion = comboBox.Items.Cast<ValorPosibleDL>().ElementAt(0).IDEntidad;

                // Index -1 is drawn for the empty edit area and is skipped.
                if (e.Index != -1)
                {
                    e.DrawBackground();
                    ValorPosibleDL itemValorPosible = (ValorPosibleDL)comboBox.Items.Cast<ValorPosibleDL>().ElementAt(e.Index);

                    // Si el combobox esta desplegado y el item esta seleccionado cambiamos la imagen y la descripcion
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        if (comboBox.SelectedItem != null)
                        {
							e.Graphics.DrawString(itemValorPosible.Descripcion, e.Font, new SolidBrush(Color.White), e.Bounds.Left, e.Bounds.Top);
                            ActualizarImagenSeleccionCombo(idEntidadSeleccion, itemValorPosible.IDValor);
                        }
                    }
                    else
                    {
                        e.Graphics.DrawString(itemValorPosible.Descripcion, e.Font, new SolidBrush(Color.Black), e.Bounds.Left, e.Bounds.Top);
                    }
                    toolTipTextBox.Text = itemValorPosible.ToopTip;
                }
            }
        }

        /// <summary>
        /// Validación del grid según el tipo de entidad y los valores permitidos. Para el Tipo entidad: "Doble" comprobamos que el valor se encuentra
        /// en el rango permitido.
        /// </summary>
        private void parametrosDataGrid_CellValidating(object sender, System.Windows.Forms.DataGridViewCellValidatingEventArgs e)
        {
            // Empty text is not checked, and nothing is checked while a refresh runs.
            if (!String.IsNullOrEmpty(e.FormattedValue.ToString()))
            {
                if (!ejecutandoHilo)
                {
                    // Only typed String values are range checked, once per edit that
                    // comboBox_KeyPress has enabled.
                    if (parametrosDataGrid.CurrentCell is DataGridViewComboBoxCell && 
                        (Enums.TipoEntidadEnum)parametrosDataGrid.CurrentRow.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String && validar)
                    {
                        validar = false; // para evitar que se ejecute el eventocelltextchanged
                        DataGridViewComboBoxCell comboBoxCell = (DataGridViewComboBoxCell)parametrosDataGrid.CurrentCell;
                        DataGridViewRow fila = parametrosDataGrid.Rows[e.RowIndex];

                        int idEntidadSeleccion = (int)parametrosDataGrid.CurrentRow.Cells[parametrosDataGrid.Columns["EntidadID"].Index].Value;
                        // The check receives the preferences of every entity whose TipoEntidad is
                        // not "texto". First throws if an entity with a preference is missing from
                        // listaEntidades.
                        List<TVPEntidadValorDL> entidades = listaEntidadValorPreferente.Where(x => listaEntidades.First(y => y.IDEntidad == x.IDEntidad).TipoEntidad != "texto").ToList();
                        // The typed text is parsed with the invariant culture and "." as the
                        // decimal point, so "12.5" becomes 12.5. An empty message from
                        // ComprobarElRango means the value is accepted.
                        String msj = Global.valoresBL.ComprobarElRango(entidades, idEntidadSeleccion, Double.Parse(e.FormattedValue.ToString(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo));
                        if (Program.logApp)
                        {
	                        Log.Escribir(@"Entidad valor cambiado: IDEntidad = " + idEntidadSeleccion + " Valor = " + comboBoxCell.Value);
                        }

                        if (String.IsNullOrEmpty(msj))
                        {
	                        validarResultado = true;
	                        ValorPosibleDL valor = new ValorPosibleDL();
	                        valor.IDEntidad = idEntidadSeleccion;
	                        valor.Descripcion = e.FormattedValue.ToString();
	                        valor.EsManual = true;
	                        valor.Valor = e.FormattedValue.ToString();
	                        valor.ValorNumerico = Double.Parse(valor.Valor, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);

	                        // An accepted value is added as a manual item and selected, unless an
	                        // item with the same Valor already exists.
	                        bool existeValor = false;
	                        // Si existe el valor previo no se vuelve a añadir
	                        for (int i = 0; i < comboBoxCell.Items.Count; i++)
	                        {
		                        if (((ValorPosibleDL) comboBoxCell.Items[i]).Valor == valor.Valor)
		                        {
			                        existeValor = true;
			                        break;
		                        }
	                        }
	                        if (!existeValor)
	                        {
		                        comboBoxCell.Items.Add(valor);
		                        comboBoxCell.Value = valor.Valor;
	                        }
                        }
                        else
                        {
	                        // The edit is cancelled (Mono would commit text that is not an item, which .NET
	                        // refuses), and CellValueChanged is suppressed while this flag is false.
	                        validarResultado = false;
	                        // Cancelling keeps the focus in the cell until the text is changed or
	                        // the edit is abandoned.
	                        e.Cancel = true;
							VentanaFallo ventanaFallo = new VentanaFallo(msj);
							ventanaFallo.ShowDialog(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marcamos el grid como solo lectura para las entidades fijas
        /// </summary>
        private void GridReadOnly(bool isReadOnly)
        {
            // CellValidating stays detached until the caller adds it back, as
            // backgroundWorker1_RunWorkerCompleted does.
            parametrosDataGrid.CellValidating -= parametrosDataGrid_CellValidating;

            foreach (DataGridViewRow fila in parametrosDataGrid.Rows)
            {
                // Cells[2] is the EntidadID column; section and group rows hold 0 and keep their
                // read-only state.
                if (parametrosDataGrid.Rows[fila.Index].Cells[2].Value.ToString() != "0")
                {
                    parametrosDataGrid.Rows[fila.Index].Cells[opcioncolumnIndex].ReadOnly = isReadOnly;
                }
            }
        }

        #endregion

        #region eventos control

        public void txtTituloProyecto_TextChanged(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;

            if (txt != null)
            {
                // The title controls saving and RTF export; an empty title blocks both.
                tituloProyecto = txt.Text;
            }
        }

        /// <summary>
        /// Metodo para que solo se puedan introduccir numeros en el combobox String (caracteristicas de cabina y tipo b.u)
        /// </summary>
        private void comboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Validar el texto
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar) && e.KeyChar != '.')
            {
                // Only control keys, digits and "." get through. With "3.1" already typed, a
                // second "." is refused as well.
                e.Handled = true;
            }

            // Solo un separador decimal
            if (e.KeyChar == '.' && (sender as ComboBox).Text.IndexOf('.') > -1)
            {
                // No admitir los dos separadores decimales
                e.Handled = true;
            }
            // Any key, accepted or not, enables the range check in CellValidating.
            validar = true;
        }

        #endregion

        #region Obtener propiedades publicas

        /// <summary>
        /// Funcion que devuelve el grid de la parametrizacion
        /// </summary>
        public DataGridView GetGridData()
        {
            // Returns the live grid, not a copy.
            return parametrosDataGrid;
        }

		/// <summary>
		/// Funcion que devuelve la lista de entidades valores
		/// </summary>
		public List<TVPEntidadValorDL> ObtenerListaPreferentes()
		{
			// Returns the current list object; a later recalculation may replace the field with a
			// new list.
			return listaEntidadValorPreferente;
		}

        #endregion

        //Metodo que elimina el proyecto si no se guarda.
        public void EliminarCarpetaProyecto()
        {
            // The project folder is the projects folder plus the NombreFichero setting and the
            // current id; for example, setting "P" and id 8 give a folder named "P8".
            string sTituloProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + Global.idProyectoActual);

            try
            {
                // Deletes recursively; any failure, such as a missing folder, is ignored.
                Directory.Delete(sTituloProyecto, true);
            }
            catch (Exception)
            {
                
            }
        }

		/// <summary>
		/// Saves the current project when it has a title. It updates the project index, writes the
		/// entity values to the project XML, and writes or removes the budget files. Returns true
		/// when saved; without a title it shows a message and returns false.
		/// </summary>
		public Boolean btnGuardar_Click(BindingList<cGridPresupuestos> pbindingcGridPresupuestos, decimal ajustePrecios, int imprevistos)
		{
			Boolean lResultado = false;

            if (!String.IsNullOrEmpty(tituloProyecto))
            {
                DataTable DTindice = new DataTable("DatosProyectos");
                String filtro = String.Empty;
                String nombreFichero = ConfigurationManager.AppSettings["NombreFichero"] +  Global.idProyectoActual;

                // Primero creamos la carpeta del proyecto para comprobar si esta abierto en otra sesion
                if (!Directory.Exists(Global.folderProyectos))
                {
                    Directory.CreateDirectory(Global.folderProyectos);
                }

                // Guardamos en el archivo indice los siguientes datos del proyeto
                if (File.Exists(Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"])))
                {
                    // With an existing index, the filter selects the current id's row. filtro is
                    // set only here, so a new table is searched with an empty filter, which
                    // returns all of its rows, of which there are none.
                    DTindice.ReadXml(Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"]));
                    if (!String.IsNullOrEmpty(tituloProyecto))
                    {
                        filtro = "[" + "IDProyecto" + "]=" + Global.idProyectoActual;
                    }
                }
                else
                {
                    // ID incremental, nombre proyecto
                    DTindice.Columns.Add("IDProyecto", typeof(int));
                    DTindice.Columns.Add("NombreProyecto", typeof(string));
                    DTindice.Columns.Add("TituloProyecto", typeof(string));
                    DTindice.Columns.Add("Fecha", typeof(DateTime));
                }

                // An existing row only gets its new title; otherwise a row with the id, folder
                // name, title and current time is added.
                DataRow filaIndice = DTindice.Select(String.Format(filtro)).FirstOrDefault();
                DataRow DRindice;
                if (filaIndice != null)
                {
                    filaIndice.BeginEdit();
                    filaIndice["TituloProyecto"] = tituloProyecto;
                    filaIndice.EndEdit();
                    DTindice.AcceptChanges();
                }
                else
                {
                    DRindice = DTindice.NewRow();
                    DRindice["IDProyecto"] = Global.idProyectoActual;
                    DRindice["NombreProyecto"] = nombreFichero;
                    DRindice["TituloProyecto"] = tituloProyecto;
                    DRindice["Fecha"] = DateTime.Now;
                    DTindice.Rows.Add(DRindice);
                }
                // The index is written with its schema, so the column types survive the next
                // ReadXml.
                DTindice.WriteXml(Path.Combine(Global.folderProyectos,
                        ConfigurationManager.AppSettings["ProyectoIndice"]), XmlWriteMode.WriteSchema);
                //// Fin de guardar en el archivo indice los datos del proyecto

                DataTable dt = new DataTable("DatosEntidades");
                // One table row per entity row of the grid; section and group rows, which have
                // EntidadID 0, are skipped.
                dt.Columns.Add("IDSeccion", typeof(int));
                dt.Columns.Add("IDGrupo", typeof(int));
                dt.Columns.Add("IDEntidad", typeof(int));
                dt.Columns.Add("IDValor", typeof(int));
                dt.Columns.Add("Valor", typeof(string));
                dt.Columns.Add("ValorManual", typeof(string));
                dt.Columns.Add("Visible", typeof(bool));

                foreach (DataGridViewRow fila in parametrosDataGrid.Rows)
                {
                    if ((int)fila.Cells[idEntidadColumnIndex].Value != 0)
                    {
                        DataRow fila2 = dt.NewRow();
                        fila2["IDSeccion"] = (int)fila.Cells[idSeccionColumnIndex].Value;
                        fila2["IDGrupo"] = (int)fila.Cells[idGrupoColumnIndex].Value;
                        fila2["IDEntidad"] = (int)fila.Cells[idEntidadColumnIndex].Value;
                        if (fila.Cells[opcioncolumnIndex].Value != null)
                        {
                            // IDValor comes from the preference, except for cells of other types,
                            // such as Range, that have a value and store the cell value itself.
                            // Valor holds the text for String entities and the numeric value for
                            // Double entities, or 0 when the chosen id is not among the possible
                            // values.
                            if ((Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Int)
                            {
	                            fila2["IDValor"] = listaEntidadValorPreferente.Where(ent => ent.IDEntidad == (int)fila.Cells[idEntidadColumnIndex].Value).Select(ent => ent.IDValorPreferente).FirstOrDefault();
                            }
                            else if ((Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String)
                            {
	                            fila2["IDValor"] = listaEntidadValorPreferente.Where(val => val.IDEntidad == (int)fila.Cells[idEntidadColumnIndex].Value).Select(val => val.IDValorPreferente).FirstOrDefault();
	                            fila2["Valor"] = fila.Cells[opcioncolumnIndex].Value;
                            }
                            else if ((Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Double)
                            {
	                            fila2["IDValor"] = listaEntidadValorPreferente.Where(val => val.IDEntidad == (int)fila.Cells[idEntidadColumnIndex].Value).Select(val => val.IDValorPreferente).FirstOrDefault();
	                            ValorPosibleDL valorPosible = listaValoresPosibles.Where(x => x.IDEntidad == (int)fila.Cells[idEntidadColumnIndex].Value && x.IDValor == (int)fila.Cells[opcioncolumnIndex].Value ).FirstOrDefault();
	                            if (valorPosible != null)
	                            {
		                            fila2["Valor"] = valorPosible.ValorNumerico;
	                            }
	                            else
	                            {
		                            fila2["Valor"] = 0;
	                            }
                            }
                            else
                            {
	                            fila2["IDValor"] = Convert.ToInt32(fila.Cells[opcioncolumnIndex].Value);
                            }
                        }
                        else
                        {
	                        fila2["IDValor"] = listaEntidadValorPreferente.Where(ent => ent.IDEntidad == (int)fila.Cells[idEntidadColumnIndex].Value).Select(ent => ent.IDValorPreferente).FirstOrDefault();
                        }
                        // ValorManual holds, for a manual String entity, the Descripcion of its
                        // possible value with IDValor 0; for a manual Int entity, the typed text;
                        // otherwise null.
                        if ((int)fila.Cells[esManualColumnIndex].Value == 1 && (Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.String)
                        {
                            fila2["ValorManual"] = listaValoresPosibles.Where(val => val.IDEntidad == (int)fila.Cells[idEntidadColumnIndex].Value && val.IDValor == 0).Select(val => val.Descripcion).FirstOrDefault();
                        }
                        else if ((int)fila.Cells[esManualColumnIndex].Value == 1 && (Enums.TipoEntidadEnum)fila.Cells[tipoEntidadColumnIndex].Value == Enums.TipoEntidadEnum.Int)
                        {
	                        fila2["ValorManual"] = fila.Cells[opcioncolumnIndex].Value;
                        }
                        else
                        {
                            fila2["ValorManual"] = null;
                        }
                        // Saves each row's visibility as it is currently shown, which includes
                        // rows that btnVerOcultos has revealed.
                        fila2["Visible"] = fila.Visible;
                        dt.Rows.Add(fila2);
                    }
                }

                // Creates the project folder if it is missing, using the same name as
                // EliminarCarpetaProyecto.
                string dirFisico = Path.Combine(Global.folderProyectos, nombreFichero);

                if (!Directory.Exists(dirFisico))
                {
                    Directory.CreateDirectory(dirFisico);
                }

                string file = Path.Combine(dirFisico, ConfigurationManager.AppSettings["NombreFichero"] + ".xml");

                XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
                // The table is written inside a Version element, after the database and program
                // versions; disposing the writer closes that element.
                using (XmlWriter writer = XmlWriter.Create(file, settings))
                {
                    writer.WriteStartElement("Version");
                    writer.WriteElementString("BBDD", Global.versionBBDD.ToString(CultureInfo.InvariantCulture.NumberFormat));
                    writer.WriteElementString("Program", Global.versionProgram.ToString(CultureInfo.InvariantCulture.NumberFormat));
                    
                    dt.WriteXml(writer, XmlWriteMode.WriteSchema);
                }

                // With budget rows, the list is written as UTF-8 XML by DataContractSerializer,
                // and ajustePrecios and imprevistos go to the .dat file. With no rows, both files
                // are removed and delete errors are ignored.
                if (pbindingcGridPresupuestos != null && pbindingcGridPresupuestos.Count > 0)
                {
	                DataContractSerializer serializer = new DataContractSerializer(typeof(BindingList<cGridPresupuestos>));
	                var file2 = Path.Combine(dirFisico, ConfigurationManager.AppSettings["NombreFichero"] + "_presu.xml");

	                using (Stream stream = new FileStream(file2, FileMode.Create, FileAccess.Write))
	                using (var writer = XmlDictionaryWriter.CreateTextWriter(stream, Encoding.UTF8))
	                {
		                writer.WriteStartDocument();
		                serializer.WriteObject(writer, pbindingcGridPresupuestos);
	                }

					file2 = Path.Combine(dirFisico, ConfigurationManager.AppSettings["NombreFichero"] + ".dat");
					Serialize(file2, ajustePrecios, imprevistos);
                }
                else
                {
	                var file2 = Path.Combine(dirFisico, ConfigurationManager.AppSettings["NombreFichero"] + "_presu.xml");
	                try { if (File.Exists(file2)) File.Delete(file2); }
	                catch {
		                // ignored
	                }

	                file2 = Path.Combine(dirFisico, ConfigurationManager.AppSettings["NombreFichero"] + ".dat");
	                try { if (File.Exists(file2)) File.Delete(file2); }
	                catch {
		                // ignored
	                }
                }

                // After saving, shows a confirmation and clears esNuevoProyecto, so
                // OnHandleDestroyed keeps the folder.
                VentanaFallo ventanaMensaje = new VentanaFallo(Mensajes.Diccionario["ProyectoGuardado"]);
                ventanaMensaje.ShowDialog(this);

                lResultado = true;
                esNuevoProyecto = false;
            }
            else
            {
	            VentanaFallo ventanaMensaje = new VentanaFallo(Mensajes.Diccionario["IndicarTitulo"]);
                ventanaMensaje.ShowDialog(this);
            }

			return lResultado;
		}

		/// <summary>
		/// Holds the two budget values. XmlSerializer writes its public fields, and it only handles
		/// public types, so this class must stay public.
		/// </summary>
		public class clsPresupuesto
		{
			public decimal ajustePrecios;
			public int imprevistos;
		}

		/// <summary>
		/// Writes ajustePrecios and imprevistos as XML to the given file, replacing any existing
		/// file. The stream is closed in finally, even when serialization throws.
		/// </summary>
		private void Serialize(string file, decimal ajustePrecios, int imprevistos)
		{
			clsPresupuesto cPresupuesto = new clsPresupuesto() { ajustePrecios = ajustePrecios, imprevistos = imprevistos };

			FileStream fSerial = new FileStream(file, FileMode.Create, FileAccess.Write);
			XmlSerializer xmlSlzer = new XmlSerializer(cPresupuesto.GetType());

			try
			{
				xmlSlzer.Serialize(fSerial, cPresupuesto);
			}
			catch (System.Runtime.Serialization.SerializationException e)
			{
				VentanaFallo ventanaMensaje = new VentanaFallo(e.Message);
				ventanaMensaje.ShowDialog(this);
			}
			finally
			{
				fSerial.Close(); 
			}
		}

        private void btnExportToRTF_Click(object sender, EventArgs e)
        {
            // Export needs a title, which is used for the document heading and the file name.
            if (String.IsNullOrEmpty(tituloProyecto))
            {
				VentanaFallo ventanaMensaje = new VentanaFallo(Mensajes.Diccionario["IndicarTitulo"]);
                ventanaMensaje.ShowDialog(this);
                return;
            }
            // A4 portrait RTF document with a Spanish locale; the first three colours are
            // registered without their descriptors being kept.
            RtfDocument rtfDoc = new RtfDocument(PaperSize.A4, PaperOrientation.Portrait, Lcid.Spanish);
            // Create font objects.
            FontDescriptor toFont = rtfDoc.createFont("Times New Roman");
            FontDescriptor coFont = rtfDoc.createFont("Courier New");

            // Create some colour objects.
            rtfDoc.createColor(new RtfColor("ff0000"));
            rtfDoc.createColor(new RtfColor(0, 0, 255));
            rtfDoc.createColor(new RtfColor(255, 255, 255));
            ColorDescriptor cdTable1Head = rtfDoc.createColor(new RtfColor("76923C"));
            ColorDescriptor cdTable1Body = rtfDoc.createColor(new RtfColor("D6E3BC"));
            ColorDescriptor cdTable1Alt = rtfDoc.createColor(new RtfColor("FFFFFF"));

            RtfParagraph title = rtfDoc.addParagraph();
            title.Alignment = Align.Left;
            title.DefaultCharFormat.Font = toFont;
            title.DefaultCharFormat.AnsiFont = toFont;
            title.DefaultCharFormat.FontSize = 14.0f;
            title.setText("Proyecto " + tituloProyecto + "\n");

            RtfTable table;
            // The table has one row per visible grid row plus a header row: 12 visible rows give a
            // table of 13 rows by 2 columns.
            int numFilas = 0;
            for (int i = 0; i < parametrosDataGrid.Rows.Count; i++)
            {
                if (parametrosDataGrid.Rows[i].Visible)
                    numFilas++;
            }
            table = rtfDoc.addTable(numFilas + 1, 2, 500f, 10f);
            table.DefaultCharFormat.FontSize = 10.0f;
            table.setColWidth(0, 250f);
            table.setColWidth(1, 250f);
            ((RtfBlockList)table.cell(0, 0)).addParagraph().setText("Opcion");
            ((RtfBlockList)table.cell(0, 1)).addParagraph().setText("Valor");
            table.Margins[Direction.Bottom] = 20.0f;
            table.setInnerBorder(Elistia.DotNetRtfWriter.BorderStyle.Dotted, 1.0f);
            table.setOuterBorder(Elistia.DotNetRtfWriter.BorderStyle.Single, 2);
            table.HeaderBackgroundColour = cdTable1Head;
            table.RowBackgroundColour = cdTable1Body;
            table.RowAltBackgroundColour = cdTable1Alt;
            // contador tracks the table row and counts only visible grid rows, so hidden rows
            // leave no gap. Entity rows fill both columns with the name and the shown value; group
            // and section rows fill only the first.
            int contador = 0;
            for (int i = 0; i < parametrosDataGrid.Rows.Count; i++)
            {
                if(parametrosDataGrid.Rows[i].Visible)
                {
                    contador++;
                    if (Convert.ToInt32(parametrosDataGrid.Rows[i].Cells[idEntidadColumnIndex].Value) != 0)
                    {
                        ((RtfBlockList)table.cell(contador, 0)).addParagraph().setText(parametrosDataGrid.Rows[i].Cells[paramColumnIndex].Value.ToString());
                        ((RtfBlockList)table.cell(contador, 1)).addParagraph().setText(parametrosDataGrid.Rows[i].Cells[opcioncolumnIndex].FormattedValue.ToString());
                    }
                    else if (Convert.ToInt32(parametrosDataGrid.Rows[i].Cells[idGrupoColumnIndex].Value) != 0)
                    {
                        ((RtfBlockList)table.cell(contador, 0)).addParagraph().setText(parametrosDataGrid.Rows[i].Cells[paramColumnIndex].Value.ToString());
                    }
                    else if (Convert.ToInt32(parametrosDataGrid.Rows[i].Cells[idSeccionColumnIndex].Value) != 0)
                    {
                        ((RtfBlockList)table.cell(contador, 0)).addParagraph().setText(parametrosDataGrid.Rows[i].Cells[paramColumnIndex].Value.ToString());
                    }
                }
            }

           // The file goes in the user's documents folder, named after the title with ".rtf"
           // added, and is then passed to Process.Start; any error is shown in a message window.
           string rutaFichero = Path.Combine(Global.folderMyDocuments, tituloProyecto + ".rtf");
            try
            {
                // Save a copy of the file..
                rtfDoc.save(rutaFichero);
	            new Process { StartInfo = { FileName = rutaFichero } }.Start();
            }
            catch (Exception exc)
            {
                añadirVentanaAviso(exc.Message);
            }
       }

        /// <summary>
        /// The parameters are incomplete when any visible entity's preference has an empty or "-1"
        /// Valor together with a preferred id of 0 or -1. Example: Valor "" with id 0 fails; Valor
        /// "" with id 5 passes. Entities with no preference entry are not checked.
        /// </summary>
        public Boolean checkParametrosCompletados()
        {
	        Boolean parametrosCompletados = true;

            foreach (TVPIntegerDL item in idsEntidadesVisible)
            {
	            TVPEntidadValorDL entidadPreferentes = listaEntidadValorPreferente.Find(x => x.IDEntidad == item.ID);

	            if (entidadPreferentes != null)
	            {
		            if (entidadPreferentes.Valor.Length == 0 || entidadPreferentes.Valor == "-1")
		            {
			            if (entidadPreferentes.IDValorPreferente == -1 || entidadPreferentes.IDValorPreferente == 0)
			            {
							parametrosCompletados = false;
				            break;
			            }
		            }
	            }
            }

            return parametrosCompletados;
        }

        /////////////////////////////////////////
        // Errores
        private void parametrosDataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Handling DataError stops the grid from showing its default error dialog; the
            // exception is only logged.
            if (Program.logApp) Log.Escribir("Error: " + e.Exception.Message);
        }

        private string LogVolcadoPreferentes(List<TVPEntidadValorDL> listEntidadValorPreferente, int idSigEntidadSeleccion)
        {
            StringBuilder errores = new StringBuilder(8192);
            string descripcion = "";
            errores.Append("    Preferentes: (ID_Entidad, Entidad, ID_Preferente, Preferente)" + Environment.NewLine);
            foreach (EntidadDL entidad in listaEntidades.Where(x => x.EnumTipoEntidad != Enums.TipoEntidadEnum.Int))
            {
                if (entidad.IDEntidad == idSigEntidadSeleccion) break;
                listEntidadValorPreferente.Where(x => x.IDEntidad == entidad.IDEntidad).ToList().ForEach(y =>
                {
                    DataRow row = Global.dtValores.AsEnumerable().Where(x => x["ID_Valor"].ToString() == y.IDValorPreferente.ToString()).FirstOrDefault();
                    if (row != null)
                    {
                        descripcion = row["Descripcion"].ToString();
                        if (descripcion.Length > 50) descripcion = descripcion.Substring(0, 50) + "...";
                    }
                    else descripcion = "";
                    errores.Append("     - (" + y.IDEntidad + ", " + entidad.Nombre + ", " + y.IDValorPreferente + ", " + descripcion + ")" + Environment.NewLine);
                });
            }
            errores.Append(Environment.NewLine);
            return errores.ToString();
        }

        private string LogErroresPreferentes(List<TVPEntidadValorDL> listEntidadValorPreferente, int idSigEntidadSeleccion, EntidadRelacionesQueryBL entidadRelacionesQueryBL)
        {
            string errores = "";
            if (entidadRelacionesQueryBL.errores.Length > 0)
            {
                errores = entidadRelacionesQueryBL.errores.ToString();
                int inicio = errores.IndexOf("ID_Valor (");
                if (inicio != -1)
                {
                    string descripcion = "";
                    inicio += 10;
                    errores = errores.Substring(inicio);
                    errores = errores.Substring(0, errores.IndexOf(")"));
                    string[] partes = errores.Split(',');

                    errores = entidadRelacionesQueryBL.errores.ToString();
                    if (partes[0] != "0")
                    {
                        inicio = errores.IndexOf("  ID_Entidad");
                        errores = entidadRelacionesQueryBL.errores.ToString().Substring(0, inicio);
                        foreach (string parte in partes)
                        {
                            DataRow row = Global.dtValores.AsEnumerable().Where(x => x["ID_Valor"].ToString() == parte).FirstOrDefault();
                            if (row != null)
                                descripcion = row["Descripcion"].ToString();
                            else
                                descripcion = "";
                            errores += "   (" + parte + ") " + descripcion + Environment.NewLine;
                        }
                    }
                }
                entidadRelacionesQueryBL.errores.Clear();
            }
            return errores;
        }
        // Errores
        /////////////////////////////////////////

        private void btnAnalisis_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows hidden entities with a salmon background, or hides them again; section and group
        /// rows are not changed.
        /// </summary>
        private void MostrarEntidadesOcultas(bool mostrarOcultos)
        {
            int idEntidad;
            EntidadDL entidad;

            foreach (DataGridViewRow fila in parametrosDataGrid.Rows)
            {
                idEntidad = (int)fila.Cells[parametrosDataGrid.Columns["EntidadID"].Index].Value;
                if (idEntidad != 0)
                {
                    entidad = listaEntidades.Where(ent => ent.IDEntidad == idEntidad).FirstOrDefault();

                    if (mostrarOcultos)
                    {
                        // Only entities hidden by the rules are coloured, so when hiding, the
                        // colour marks exactly the rows to restore.
                        if (!entidad.Visible)
                        {
                            // Copia propia: en Mono las filas creadas desde RowTemplate comparten su estilo.
                            fila.DefaultCellStyle = new DataGridViewCellStyle(fila.DefaultCellStyle) { BackColor = Color.LightSalmon };
                        }
                        fila.Visible = true;
                    }
                    else
                    {
                        // Restores only the rows this method coloured; each row then follows its
                        // entity's Visible flag again.
                        if (fila.DefaultCellStyle.BackColor == Color.LightSalmon)
                        {
                            fila.DefaultCellStyle.BackColor = Color.Empty;
                        }
                        fila.Visible = entidad.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Switches on the button text: "VER OCULTOS" shows the hidden rows and changes the text to
        /// "OCULTAR"; any other text hides them and sets "VER OCULTOS".
        /// </summary>
        private void btnVerOcultos_Click(object sender, EventArgs e)
        {
            Boolean mostrarOcultos;

            if (btnVerOcultos.Text == "VER OCULTOS")
            {
                mostrarOcultos = true;
                btnVerOcultos.Text = "OCULTAR";

                // The three handlers are detached because the direct call to the completion
                // handler below reattaches them, leaving one subscription each. That call also
                // rebuilds the combos below the current row.
                parametrosDataGrid.CellValidating -= parametrosDataGrid_CellValidating;
                parametrosDataGrid.CellValueChanged -= parametrosDataGrid_CellValueChanged;
                parametrosDataGrid.CurrentCellDirtyStateChanged -= parametrosDataGrid_CurrentCellDirtyStateChanged;

                backgroundWorker1_RunWorkerCompleted(null, null);
            }
            else 
            {
                mostrarOcultos = false;
                btnVerOcultos.Text = "VER OCULTOS";
            }

            MostrarEntidadesOcultas(mostrarOcultos);
        }

    }
}
