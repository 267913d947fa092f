namespace Drarevel
{
    using LanvoTor;
    using TorsaLia;
    using GalleRel;
    using NorveVia;
    using NorveVia.InterfazUsuario;
    using NorveVia.Presto;
    using ObsaVio;
    using Drarevel.Controles;
    using Drarevel.Controles.Esquema;
    using Drarevel.Controles.Presupuesto;
    using CAD;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;
    using PantallaActivaEnum = ObsaVio.Enums.PantallaActivaEnum;
    using ModoAperturaEnum = ObsaVio.Enums.ModoAperturaEnum;
    using GridPresupuestosTipoFilaEnum = ObsaVio.Enums.GridPresupuestosTipoFilaEnum;
    using IdEntidadEnum = ObsaVio.Enums.IdEntidadEnum;

    /// <summary>
    /// One instance serves the whole session. Closing a project resets its fields and views rather
    /// than replacing the control, so any field that close does not reset, such as avisoAñadir,
    /// panelEsquema or Preferentes, keeps its value into the next project.
    /// </summary>
    public class DefinicionProyecto : UserControl
    {

        /// <summary>
        /// Collects CAD generation messages for the log.
        /// </summary>
        private StringBuilder errores = new StringBuilder(8192);
        /// <summary>
        /// Refers to the calculation object held in Global instead of creating a new one. Its
        /// errores buffer and the relation table loaded in the constructor are therefore the ones
        /// that every build, add, replace and drawing step in this control works with.
        /// </summary>
        public LanvoTor.EntidadRelacionesQueryBL entidadRelacionesQueryBL = Global.entidadRelacionesQueryBL;
        /// <summary>
        /// Gives access to the temporary materials table, which additions, replacements, deletions
        /// and characteristic edits keep in step with the grid. It also supplies the building and
        /// connection lookups used by CargarTrafos and by drawing generation.
        /// </summary>
        public MaterialesBL materialesBL = new MaterialesBL();

        /// <summary>
        /// Set the first time the schematic view is created. Unlike _esquema, neither a full build
        /// nor a close resets it, so until the schematic is opened again it can still point to the
        /// previous panel. The arrow, image and drawing handlers read it directly.
        /// </summary>
        public Drarevel.Controles.Esquema.PanelEsquema panelEsquema;

        /// <summary>
        /// Filled by leerProyectoXML with one entry per row of the saved entity table, then passed
        /// to the parameter panel of an opened project. Each read clears it first, so entries never
        /// pile up across opens.
        /// </summary>
        private List<TVPEntidadValorDL> listaEntidadValorPreferente = new List<TVPEntidadValorDL>();
        /// <summary>
        /// Ids of the saved entities whose Visible column was true, filled in the same pass as
        /// listaEntidadValorPreferente.
        /// </summary>
        private List<TVPIntegerDL> idsEntidadesVisible = new List<TVPIntegerDL>();
        /// <summary>
        /// Multiplier applied to material prices, where 1 leaves them unchanged. It is loaded from
        /// Proyecto.dat and passed to the budget view when that view is created.
        /// </summary>
        public decimal ajustePrecios = 1;

        /// <summary>
        /// Working value for the row being read in leerProyectoXML. Every row gets a new instance
        /// before it is added, so list entries never share one object.
        /// </summary>
        private TVPEntidadValorDL entidadValor;
        private TVPIntegerDL idEntidad;
        /// <summary>
        /// Connection pairs between necesidades, with the point name at each end. They are reloaded
        /// from materialesBL each time drawings are generated, and GenerarFicheroCad reads them to
        /// wire materials together and draw the lines between them.
        /// </summary>
        private List<Conecta_con> _lstConectaCon;
        /// <summary>
        /// Holds the tooltip and context menu created in InitializeComponent, so Dispose can
        /// release them.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Only btnEsquema_Click and btnPresupuesto_Click set this. The parameter and report views
        /// leave it at whichever of those two ran last, so handlers that branch on it still see
        /// that view.
        /// </summary>
        private PantallaActivaEnum _pantallaActivaEnum;
        /// <summary>
        /// Decides which view the add, delete and replace buttons act on.
        /// </summary>
        private PantallaActivaEnum PantallaActiva
        {
            get { return _pantallaActivaEnum; }
            set { _pantallaActivaEnum = value; }
        }

        /// <summary>
        /// Opening mode given to the constructor, which applies it to the toolbar through
        /// CambioBotones.
        /// </summary>
        private ModoAperturaEnum _origen; 
        /// <summary>
        /// Backing field of MaterialesPresupuesto. leerProyectoXML sets it directly from the saved
        /// grid, and a full build replaces it through the property.
        /// </summary>
        private List<MaterialDL> _materialesPresupuesto;
        /// <summary>
        /// Cached budget view: created on the first budget click and dropped by a full build and by
        /// close. Many methods branch on it being null. When it exists they take totals and
        /// adjustment values from the view; otherwise they use the grid or the loaded fields.
        /// </summary>
        public Drarevel.Controles.Presupuesto.Presupuesto _presupuesto;
        /// <summary>
        /// Cached schematic view. null means the schematic has not been opened since the last full
        /// build or close, and ActualizarEsquemaUI, EliminarMaterial and the add handler then skip
        /// it.
        /// </summary>
        public PanelEsquema _esquema;
        private LinkLabel linkLabelAcercaDe;
        /// <summary>
        /// Shown only while a project from another version is open in view-only mode.
        /// btnEditar_Click hides it, and so does a successful build in the editing state.
        /// </summary>
        private PictureBox btnEditar;
        /// <summary>
        /// true only when the last material definition dialog ended with OK.
        /// </summary>
        public bool respuestaDialog;
        /// <summary>
        /// Placement entries for the drawings being generated. btnEditorPlanos_Click clears and
        /// refills it on each request that does not reuse existing files, and GenerarFicheroCad
        /// reads it.
        /// </summary>
        private List<EstructuraMateriales> lstEstructura = new List<EstructuraMateriales>();

        /// <summary>
        /// Source list from which the grid is first built. After that, edits happen on the grid,
        /// and MaterialesDelPresupuesto reads them back.
        /// </summary>
        public List<MaterialDL> MaterialesPresupuesto
        {
            get
            {
                return _materialesPresupuesto;
            }
            set
            {
                _materialesPresupuesto = value;
            }

        }

        /// <summary>
        /// Set after the first add-material notice, so later additions go straight to the dialog.
        /// Close does not reset it, so the notice appears once per session.
        /// </summary>
        private bool avisoAñadir;

        /// <summary>
        /// Derived from the material rows of the grid. It returns null, not an empty list, when the
        /// grid is null or empty, so any caller that iterates it needs a built budget.
        /// </summary>
        public List<MaterialDL> MaterialesDelPresupuesto
        {
            get
            {
                List<MaterialDL> lstMateriales = null;
                // Reading BindingcGridPresupuestos here may first build the grid from
                // MaterialesPresupuesto. Once built it is never null, so in practice only an empty
                // grid makes this return null.
                if (BindingcGridPresupuestos == null || BindingcGridPresupuestos.Count.Equals(0))
                {
                    return lstMateriales;
                }
                
                // Chapter rows are dropped and no Distinct is applied, so every material row
                // contributes its own Material, in grid order.
                lstMateriales = BindingcGridPresupuestos.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.Material).Select(item => item.Material).ToList();
                return lstMateriales;
            }
            // Each material row receives the entry of value with the same ID_Material, and a row
            // without a match gets null. Nothing happens while the grid is empty.
            set
            {
                // Same emptiness test as the getter, and it can trigger the lazy grid build in the
                // same way.
                if (BindingcGridPresupuestos == null || BindingcGridPresupuestos.Count.Equals(0))
                {
                    return;
                }

                BindingcGridPresupuestos.Where(w => w.TipoFila == GridPresupuestosTipoFilaEnum.Material).ToList().ForEach(itemGridPresupuestos =>
                {
                    // value must hold the materials whenever the grid has rows. When two entries
                    // share an ID_Material, FirstOrDefault assigns the first of them to every row
                    // with that id.
                    itemGridPresupuestos.Material = value.Where(itemValue => itemValue.ID_Material == itemGridPresupuestos.ID_MATERIAL).FirstOrDefault();
                });
            }
        }

        /// <summary>
        /// Built lazily from MaterialesPresupuesto on first read. Setting it to null, as Construir
        /// and closing do, makes the next read rebuild it from whatever MaterialesPresupuesto holds
        /// at that moment.
        /// </summary>
        public BindingList<cGridPresupuestos> BindingcGridPresupuestos
        {
            // The getter never returns null: a null field is rebuilt, and
            // ConvertToGridPresupuestos returns an empty list rather than null for a null or empty
            // input. Only an explicit set to null, as full builds and close do, empties the cache.
            get
            {
                if (_bindingcGridPresupuestos == null)
                {
                    // The business layer turns the material list into per-chapter entries that
                    // carry their Materiales. ConvertToGridPresupuestos then flattens them into a
                    // chapter row followed by one row per necesidad.
                    List<Presupuestos_UI> conversion = new Presupuestos_BL().ObtenerPresupuestosDeMateriales(MaterialesPresupuesto);
                    _bindingcGridPresupuestos = ConvertToGridPresupuestos(conversion);
                }
                return _bindingcGridPresupuestos;
            }
            set { _bindingcGridPresupuestos = value; }
        }
        /// <summary>
        /// Preferred entity values of the current parameters. Only Construir assigns it, reading it
        /// from the parameter panel, and every calculation, dialog and view constructor in this
        /// control receives it. It keeps its last value across a close.
        /// </summary>
        public List<TVPEntidadValorDL> Preferentes
        {
            get
            {
                return _preferentes;
            }
            set { _preferentes = value; }
        }

        /// <summary>
        /// Contingencies value passed to the budget view; 0 means none. It follows the same
        /// lifecycle as ajustePrecios.
        /// </summary>
        public int imprevistos;
        /// <summary>
        /// Every assignment subscribes this control to the change event of the new instance. That
        /// event hides the result views and asks for a rebuild.
        /// </summary>
        public ParametrizacionProyecto ParametrizacionProyecto
        {
            get { return _parametrizacionProyecto; }
            set
            {
                _parametrizacionProyecto = null;
                _parametrizacionProyecto = value;
                // The handler is attached only to the panel being assigned; earlier panels keep
                // any subscription they already had.
                _parametrizacionProyecto.Cambio_Parametrización += new System.EventHandler(_parametrizacionProyecto_Cambio_Parametrización);
            }
        }
        /// <summary>
        /// Public backing field of ParametrizacionProyecto. Code that assigns it directly skips the
        /// change-event subscription that the property adds.
        /// </summary>
        public ParametrizacionProyecto _parametrizacionProyecto;
        private List<TVPEntidadValorDL> _preferentes;
        /// <summary>
        /// leerProyectoXML sets this directly to the saved grid, so the next read of
        /// BindingcGridPresupuestos returns the saved rows instead of rebuilding them from the
        /// material list.
        /// </summary>
        private BindingList<cGridPresupuestos> _bindingcGridPresupuestos;

        /// <summary>
        /// Reading this property creates the folder when it is missing. With NombreFichero "Proy"
        /// and project 12, the folder is "Proy12" under the projects folder.
        /// </summary>
        private string DirPathProyecto
        {
            get
            {
                // NombreFichero comes from the application settings. If the key were absent,
                // concatenating null with the id would leave only the id as the folder name.
                string path = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + Global.idProyectoActual.ToString());
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);

                }
                return path;
            }
        }

        /// <summary>
        /// Same folder as DirPathProyecto. The parent projects folder is also created when missing.
        /// </summary>
        private void crearDirectorioProyecto()
        {
            if (!Directory.Exists(Global.folderProyectos))
            {
                Directory.CreateDirectory(Global.folderProyectos);
            }
            // The same folder expression is repeated in DirPathProyecto, leerProyectoXML and
            // DeleteFilesObsoletes. btnEditorPlanos_Click builds it from lblNumero.Text instead of
            // the id. A change to the naming has to be made in each of them, or files end up in
            // one folder while they are looked for in another.
            string path = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + Global.idProyectoActual.ToString());

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Root necesidad ids, one per drawing file.
        /// </summary>
        private List<int> lstPadresEstructura = new List<int>();

        /// <summary>
        /// Reserves a project number and creates its folder as soon as the control is built. The id
        /// must be set before crearDirectorioProyecto because the path is built from it.
        /// </summary>
        public DefinicionProyecto(ModoAperturaEnum origen)
        {
            this._origen = origen;
            // The designer controls must exist before the labels and buttons below are set.
            InitializeComponent();

            // The shown date is taken once, when the control is created. New and open do not
            // update it.
            lblFecha.Text = System.DateTime.Now.ToString("dd'/'MM'/'yyyy"); //fecha del sistema
            // The id must be known before the folder is created and before it is displayed. A
            // later new project takes a fresh id.
            Global.idProyectoActual = ObtenerNuevoIdProyect();
            lblNumero.Text = Global.idProyectoActual.ToString();
            crearDirectorioProyecto();

            CambioBotones(origen);

            this.Dock = DockStyle.Fill;

            // Loads the relation query table into the shared calculation object once, before any
            // build can use it.
            entidadRelacionesQueryBL.cargarDTEntidadRelacionesQuery();

            // Runs last. Nothing earlier in the constructor reads Mensajes.Diccionario, but every
            // notice and confirmation afterwards does.
            CargaMensajes();
        }

        /// <summary>
        /// WS_EX_COMPOSITED paints this control and all its children bottom-to-top with double
        /// buffering. This avoids flicker when views are swapped in flowLayoutPanelDatos.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;   // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        /// <summary>
        /// Tooltips are attached when the control loads, once the designer controls exist.
        /// </summary>
        private void DefinicionProyecto_Load(object sender, EventArgs e)
        {
            AgregarToolTips();
        }

        /// <summary>
        /// Starts a new project. An adjustment factor of 1 and contingencies of 0 mean an
        /// unadjusted budget. A fresh parameter panel is assigned so the change event is wired to
        /// it, and a new id and folder are reserved.
        /// </summary>
        public void btnNuevo_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            this.ajustePrecios = 1;
            this.imprevistos = 0;
            // New and open are disabled so no other project can be started over this one until it
            // is closed. Close, save and build become available.
            this.btnNuevo.Image = global::Drarevel.Properties.Resources.nuevo_disabled;
            this.btnNuevo.Enabled = false;
            this.btnAbrir.Enabled = false;
            this.btnAbrir.Image = global::Drarevel.Properties.Resources.abrir_disabled;
            this.btnCerrar.Enabled = true;
            this.btnCerrar.Image = global::Drarevel.Properties.Resources.cancelar;
            this.btnGuardar.Enabled = true;
            this.btnGuardar.Image = global::Drarevel.Properties.Resources.guardar;
            this.btnConstruir.Visible = true;
            this.btnConstruir.Enabled = true;
            this.btnConstruir.Image = global::Drarevel.Properties.Resources.construir;
            // Drawing generation stays hidden until the schematic view is shown.
            this.btnEditorPlanos.Visible = false;

            ParametrizacionProyecto pp = new ParametrizacionProyecto(); //llama al constructor cada vez, no puedo elegir si quiero que carque un proyecto o no
            // The panel is added without clearing the content area first, so it joins whatever
            // controls are already there.
            this.flowLayoutPanelDatos.Controls.Add(pp);
            this.ParametrizacionProyecto = pp;

            // A second id is read even though the constructor already took one. Because the id is
            // the highest in the index file plus one, both are equal unless the index file changed
            // in between.
            Global.idProyectoActual = ObtenerNuevoIdProyect();
            lblNumero.Text = Global.idProyectoActual.ToString();
            // Creates the folder for that id. If the project is closed without being saved, close
            // removes the folder again through the parameter panel.
            crearDirectorioProyecto();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Saving stays disabled while the dialog is open. Only OK and Cancel are handled; any
        /// other result leaves the buttons as they are.
        /// </summary>
        public void btnAbrir_Click(object sender, EventArgs e)
        {
            // Save is disabled first, and only a successful open enables it again, so after Cancel
            // it stays disabled.
            btnGuardar.Image = global::Drarevel.Properties.Resources.guardar_disabled;
            btnGuardar.Enabled = false;

            AbrirProyecto ap = new AbrirProyecto(this);

            DialogResult dr = ap.ShowDialog(this);

            switch (dr)
            {
                case DialogResult.OK: //proyecto cargado con exito
                    AbrirProyecto_OK(ap);
                    break;

                case DialogResult.Cancel:

                    // Cancel returns the toolbar to a no-project state: build hidden, close
                    // disabled and new enabled, while open keeps its current state.
                    this.btnConstruir.Visible = false;

                    this.btnCerrar.Image = global::Drarevel.Properties.Resources.cancela_disabledr;
                    this.btnCerrar.Enabled = false;
                    this.btnNuevo.Enabled = true;
                    this.btnNuevo.Image = global::Drarevel.Properties.Resources.nuevo;
                    break;
            }
        }

        /// <summary>
        /// Nothing happens when the dialog returns an empty file path.
        /// </summary>
        private void AbrirProyecto_OK(AbrirProyecto pAbrirproyeto)
        {
            // The id is stored before reading because leerProyectoXML builds the folder of
            // Proyecto_presu.xml and Proyecto.dat from Global.idProyectoActual.
            Global.idProyectoActual = pAbrirproyeto.idProyecto;

            var tituloProyecto = pAbrirproyeto.tituloProyecto;

            var ficheroProyectoXml = pAbrirproyeto.ficheroProyectoXml;

            bool versionOk = false;
            if (ficheroProyectoXml.Length != 0)
            {
                // leerProyectoXML fills listaEntidadValorPreferente and idsEntidadesVisible, so it
                // must run before the parameter panel is built from them. It returns false only
                // when the file does not exist.
                if (leerProyectoXML(ficheroProyectoXml, ref versionOk))
                {
                    pAbrirproyeto.Close();
                    flowLayoutPanelDatos.Controls.Clear(); //elimina el control
                    // The panel is built from the lists that leerProyectoXML has just filled and
                    // from the opened project's id.
                    var pp = new ParametrizacionProyecto(listaEntidadValorPreferente, idsEntidadesVisible, Global.idProyectoActual);
                    pp.tituloProyecto = tituloProyecto;
                    // Assigning through the property wires the change event, so later parameter
                    // edits hide the result views.
                    this.ParametrizacionProyecto = pp;
                    lblNumero.Text = Global.idProyectoActual.ToString();
                    // The title is set after the new panel is assigned, so the TextChanged handler
                    // forwards it to that panel.
                    txtTituloProyecto.Text = tituloProyecto;
                    pp.Focus();
                    this.btnGuardar.Enabled = true;
                    this.btnGuardar.Image = global::Drarevel.Properties.Resources.guardar;

                    this.btnConstruir.Image = global::Drarevel.Properties.Resources.construir;
                    btnConstruir.Visible = true;
                    btnConstruir.Enabled = true;
                    btnCerrar.Image = global::Drarevel.Properties.Resources.cancelar;
                    btnCerrar.Enabled = true;
                    this.btnNuevo.Image = global::Drarevel.Properties.Resources.nuevo_disabled;
                    btnNuevo.Enabled = false;
                    btnAbrir.Image = global::Drarevel.Properties.Resources.abrir_disabled;
                    btnAbrir.Enabled = false;

                    this.btnEditorPlanos.Visible = false;

                    // A project saved under a different database or program version opens
                    // read-only. Its saved budget was discarded in leerProyectoXML, so no build
                    // follows.
                    if (!versionOk)
                    {
                        // The parent's title marks view-only mode. Close and btnEditar_Click set
                        // it back.
                        Parent.Text = "Amikit.NET - Solo Visible";
                        añadirVentanaAviso("La versión del proyecto es diferente a la version actual de BBDD, se mostrará en modo 'No Editable'");
                        btnEditar.Visible = true;
                        this.btnConstruir.Image = global::Drarevel.Properties.Resources.construir_disabled;
                        btnConstruir.Enabled = false;
                        // Only btnEditar_Click makes the parameter grid editable again. The
                        // noEditable state lasts until then or until close.
                        _parametrizacionProyecto.parametrosDataGrid.ReadOnly = true;
                        Global.proyectoEstado = EstadoProyecto.noEditable;
                    }
                    // Tested through the field, not the property, so a project without a saved
                    // budget does not trigger the lazy grid build here.
                    if (_bindingcGridPresupuestos != null)
                    {
                        if (_bindingcGridPresupuestos.Count > 0)
                        {
                            // false rebuilds from the loaded materials instead of recomputing them
                            // from the parameters, which keeps the saved edits. The schematic view
                            // is then shown.
                            Construir(false);
                            this.btnEsquema_Click(null, null);
                        }
                    }

                    txtTituloProyecto.SelectionStart = txtTituloProyecto.Text.Length; // move the cursor to the end
                    txtTituloProyecto.SelectionLength = 0; // don't make a selection
                    // Cleared after every loading step, so opening a project does not count as a
                    // change.
                    Global.proyectoCambiado = false;
                    // Added last, after Construir and the schematic switch may have filled the
                    // content area, so it joins the controls they left there.
                    flowLayoutPanelDatos.Controls.Add(pp);
                }
                else
                {
                    pAbrirproyeto.Close();
                }
            }
        }

        private void btnCerrar_Click(object sender, System.EventArgs e)
        {
            // Nothing is reset unless the user confirms.
            VentanaSalir ventana = new VentanaSalir(Mensajes.Diccionario["txtCerrar"] + Environment.NewLine + Mensajes.Diccionario["txtCerrar1"]);
            if (ventana.ShowDialog() == DialogResult.OK)
            {
                // Restores the parent title that view-only mode changed.
                Parent.Text = "Amikit.NET";
                Global.proyectoCambiado = false;
                // The read-only mode of an old-version project ends with it.
                Global.proyectoEstado = EstadoProyecto.nuevo;
                // Removes every view from the content area. The cached instances are dropped
                // further below.
                this.flowLayoutPanelDatos.Controls.Clear();         // Limpiar todos los controles
                this.lblNumero.Text = string.Empty;
                this.txtTituloProyecto.Text = string.Empty;
                this.btnNuevo.Image = global::Drarevel.Properties.Resources.nuevo;
                this.btnNuevo.Enabled = true;
                this.btnCerrar.Image = global::Drarevel.Properties.Resources.cancela_disabledr;

                this.btnGuardar.Image = global::Drarevel.Properties.Resources.guardar_disabled;
                // One statement disables close, open and save together. Open is re-enabled with
                // its image just after.
                btnCerrar.Enabled = btnAbrir.Enabled = this.btnGuardar.Enabled = false;
                this.btnAbrir.Image = global::Drarevel.Properties.Resources.abrir;

                this.btnAbrir.Enabled = true;

                this.btnPresupuesto.Image = global::Drarevel.Properties.Resources.presupuesto;
                this.btnPresupuesto.Enabled = true;

                // Hides every view and action button, including btnEditar and the drawing button,
                // so nothing from the closed project stays reachable.
                btnGenerarBC3.Visible =
                btnDefinicionMaterialPresupuesto.Visible = btnHojaDatos.Visible = btnSustituirMaterialDisabled.Visible = btnEliminarNecesidad.Visible = btnAñadirMaterial.Visible = btnEliminarCapitulo.Visible = btnPresupuesto.Visible = btnMemoria.Visible = btnConstruir.Visible = btnDefinicion.Visible = btnEsquema.Visible =
                this.btnEditorPlanos.Visible = btnEditar.Visible = false;

                picIzquierda.Visible = false;
                picDerecha.Visible = false;
                btnImagenes.Visible = false;

                // Dropping the cached views and the grid forces the next project to build them
                // again.
                this._presupuesto = null;
                this._esquema = null;
                this.BindingcGridPresupuestos = null;
                this.MaterialesPresupuesto = null;
                // A project that was never saved has its folder removed on close.
                if (this.ParametrizacionProyecto.esNuevoProyecto)
                {
                    // Removes the folder reserved for the project. The flag is then cleared so
                    // that a second close does not try again.
                    ParametrizacionProyecto.EliminarCarpetaProyecto();
                    ParametrizacionProyecto.esNuevoProyecto = false;
                }
            }
        }

        private void btnSalir_Click(object sender, System.EventArgs e)
        {
            // Shows the same confirmation as close. Confirming exits the application without
            // resetting the project or removing the folder of an unsaved project.
            VentanaSalir ventana = new VentanaSalir(Mensajes.Diccionario["txtCerrar"] + Environment.NewLine + Mensajes.Diccionario["txtCerrar1"]);
            if (ventana.ShowDialog() == DialogResult.OK)
            {
                Application.Exit();
            }
        }

        private void btnEsquema_Click(object sender, System.EventArgs e)
        {
            // The schematic panel is created once and reused afterwards. The notice appears only
            // when it is created.
            if (_esquema == null)
            {
                // Fills the shared Global lists once per process, before the panel is built.
                CargarTrafos();
                // The panel receives the grid and Preferentes as they are now. Later changes reach
                // it because ActualizarEsquemaUI assigns its CGridPresupuestos again.
                panelEsquema = new PanelEsquema(BindingcGridPresupuestos, Preferentes);

                panelEsquema.DefinicionProyecto = this;

                // The four events route selection, definition, replacement and deletion in the
                // schematic back into this control's handlers.
                panelEsquema.Event_Click_PicEsquema += new EventHandler(panelEsquema_Event_Click_PicEsquema);
                panelEsquema.Event_Click_PicEsquema_Definicion += new EventHandler(panelEsquema_Event_Click_PicEsquema_Definicion);
                panelEsquema.Event_Click_PicEsquema_Sustitucion += new EventHandler(panelEsquema_Event_Click_PicEsquema_Sustitucion);
                panelEsquema.Event_Borrado += new EventHandler(panelEsquema_Event_Borrado);
                panelEsquema.Dock = System.Windows.Forms.DockStyle.Fill;
                // Layout is suspended around the swap, so the content area is laid out only once.
                flowLayoutPanelDatos.SuspendLayout();
                flowLayoutPanelDatos.Controls.Clear();         // Limpiar todos los controles
                // The notice is modal and appears after the content area is cleared, so it shows
                // over an empty area before the schematic is added.
                añadirVentanaAviso(Mensajes.Diccionario["txtAvisoAnadir"]);
                flowLayoutPanelDatos.Controls.Add(panelEsquema); // Llama a este panel con la información procesada
                flowLayoutPanelDatos.ResumeLayout();
                _esquema = panelEsquema;
            }
            else
            {
                flowLayoutPanelDatos.SuspendLayout();
                flowLayoutPanelDatos.Controls.Clear();         // Limpiar todos los controles
                flowLayoutPanelDatos.Controls.Add(_esquema); // Llama a este panel con la información procesada
                flowLayoutPanelDatos.ResumeLayout();
            }

            this.btnDefinicion.Image = global::Drarevel.Properties.Resources.definicion;
            this.btnDefinicion.Enabled = true;

            this.btnEsquema.Image = global::Drarevel.Properties.Resources.esquema_disabled;
            this.btnEsquema.Enabled = false;

            this.btnPresupuesto.Image = global::Drarevel.Properties.Resources.presupuesto;
            this.btnPresupuesto.Enabled = true;

            this.btnMemoria.Image = global::Drarevel.Properties.Resources.memoria;
            this.btnMemoria.Enabled = true;

            btnEditorPlanos.Image = global::Drarevel.Properties.Resources.visor;
            btnEditorPlanos.Enabled = true;

            btnDefinicion.Image = global::Drarevel.Properties.Resources.definicion;
            btnDefinicion.Enabled = true;
            btnDefinicion.Visible = true;

            // The arrows are enabled here and made visible by BotoneraEsquemasVisibilidad below.
            picIzquierda.Enabled = true;
            picDerecha.Enabled = true;

            // Order matters here. Both button sets share buttons, so hiding the budget set first
            // and then showing the schematic set leaves the shared ones visible.
            BotoneraPresupuestosVisibilidad(false);
            BotoneraEsquemasVisibilidad(true);

            PantallaActiva = PantallaActivaEnum.pantallaEsquemas;
        }

        private void btnMemoria_Click(object sender, System.EventArgs e)
        {
            btnDefinicion.Image = global::Drarevel.Properties.Resources.definicion;
            btnDefinicion.Enabled = true;
            btnDefinicion.Visible = true;

            btnEsquema.Image = global::Drarevel.Properties.Resources.esquema;
            btnEsquema.Enabled = true;

            btnPresupuesto.Image = global::Drarevel.Properties.Resources.presupuesto;
            btnPresupuesto.Enabled = true;

            btnMemoria.Image = global::Drarevel.Properties.Resources.memoria_disabled;
            btnMemoria.Enabled = false;

            // The drawing, arrow and image buttons belong to the schematic and are hidden for the
            // report.
            btnEditorPlanos.Image = global::Drarevel.Properties.Resources.visor_disbled;
            btnEditorPlanos.Enabled = false;
            btnEditorPlanos.Visible = false;

            picIzquierda.Visible = false;
            picDerecha.Visible = false;
            btnImagenes.Visible = false;

            // A new report view is built on every click from the current parameter grid data and
            // the project id. Unlike the schematic and budget views, it is not cached.
            Memoria memoria = new Memoria(ParametrizacionProyecto.GetGridData(), Global.idProyectoActual);
            memoria.ParametrizacionProyecto = ParametrizacionProyecto;
            memoria.DefinicionProyecto = this;
            memoria.Dock = DockStyle.Fill;

            flowLayoutPanelDatos.Controls.Clear();         // Limpiar todos los controles
            flowLayoutPanelDatos.Controls.Add(memoria); // Llama a este panel con la información procesada

            // This call hides the four buttons shared with the schematic set. The schematic-only
            // buttons were hidden one by one above.
            BotoneraPresupuestosVisibilidad(false);
        }

        /// <summary>
        /// Shares btnAñadirMaterial, btnEliminarNecesidad, btnDefinicionMaterialPresupuesto and
        /// btnSustituirMaterialDisabled with BotoneraEsquemasVisibilidad, so whichever is called
        /// last decides those buttons.
        /// </summary>
        private void BotoneraPresupuestosVisibilidad(bool pVisible)
        {
            btnGenerarBC3.Visible =
            btnHojaDatos.Visible =
            btnSustituirMaterialDisabled.Visible =
            btnDefinicionMaterialPresupuesto.Visible =
            btnEliminarNecesidad.Visible =
            btnAñadirMaterial.Visible =
            btnAñadirMaterial.Visible =
            btnEliminarCapitulo.Visible = pVisible;
        }

        /// <summary>
        /// Besides the four buttons it shares with the budget set, it covers the drawing button,
        /// the two arrows and the image button, which only the schematic uses.
        /// </summary>
        private void BotoneraEsquemasVisibilidad(bool pVisible)
        {
            btnAñadirMaterial.Visible =
            btnEliminarNecesidad.Visible =
            btnDefinicionMaterialPresupuesto.Visible =
            btnSustituirMaterialDisabled.Visible =
            btnEditorPlanos.Visible = picIzquierda.Visible = picDerecha.Visible = btnImagenes.Visible = pVisible;
        }

        private void btnPresupuesto_Click(object sender, EventArgs e)
        {
            btnDefinicion.Image = global::Drarevel.Properties.Resources.definicion;
            btnDefinicion.Enabled = true;
            btnDefinicion.Visible = true;

            btnEsquema.Image = global::Drarevel.Properties.Resources.esquema;
            btnEsquema.Enabled = true;

            btnPresupuesto.Image = global::Drarevel.Properties.Resources.presupuesto_disabaled;
            btnPresupuesto.Enabled = false;

            btnMemoria.Image = global::Drarevel.Properties.Resources.memoria;
            btnMemoria.Enabled = true;

            btnEditorPlanos.Image = global::Drarevel.Properties.Resources.visor_disbled;
            btnEditorPlanos.Enabled = false;
            btnEditorPlanos.Visible = false;

            picIzquierda.Visible = false;
            picDerecha.Visible = false;
            btnImagenes.Visible = false;

            // Shows the budget set. Unlike btnEsquema_Click, it does not call
            // BotoneraEsquemasVisibilidad, because the schematic-only buttons were hidden directly
            // above.
            BotoneraPresupuestosVisibilidad(true);

            PantallaActiva = PantallaActivaEnum.pantallaPresupuestos;
            // The budget view is created once. ajustePrecios and imprevistos only seed it; after
            // that, its own text boxes hold the values.
            if (_presupuesto == null)
            {
                // Built with the project id and with the Preferentes of the last build.
                _presupuesto = new Drarevel.Controles.Presupuesto.Presupuesto(Global.idProyectoActual, Preferentes);
                // Global.NecesidadesTrafos must be loaded before the deletion handler attached
                // below can run, because that handler searches it.
                CargarTrafos();
                _presupuesto.DefinicionProyecto = this;
                // The view receives the grid this control edits. The add and replace handlers
                // assign it again after they change the list.
                _presupuesto.CGridPresupuestos = this.BindingcGridPresupuestos;
                _presupuesto._constAjustePrecioInicial = Convert.ToDecimal(this.ajustePrecios);
                // Convert.ToInt16 throws OverflowException for imprevistos outside the short
                // range, for example 40000.
                _presupuesto._constImprevistosInicial = Convert.ToInt16(this.imprevistos);
                _presupuesto.Event_Cambio_Fila_Grid_Presupuestos += new EventHandler(pantallaPresupuestos_Cambio_Fila_Grid_Presupuestos);
                _presupuesto.Event_ContextMenu_SustituirMaterial += new EventHandler(pantallaPresupuestos_Event_ContextMenu_SustituirMaterial);
                _presupuesto.Event_ContextMenu_DefinicionMaterial += new EventHandler(pantallaPresupuestos_Event_ContextMenu_DefinicionMaterial);
                _presupuesto.Event_Material_Borrado += new EventHandler(pantallaPresupuestos_Event_Material_Borrado);
                // Chapter totals are recomputed before the view is shown, in both branches.
                _presupuesto.ActualizarTotalCapitulos();
                flowLayoutPanelDatos.Controls.Clear();         // Limpiar todos los controles
                flowLayoutPanelDatos.Controls.Add(_presupuesto); // Llama a este panel con la información procesada
                añadirVentanaAviso(Mensajes.Diccionario["IntroPresupuesto"]);
            }
            else
            {
                _presupuesto.ActualizarTotalCapitulos();
                flowLayoutPanelDatos.Controls.Clear();         // Limpiar todos los controles
                flowLayoutPanelDatos.Controls.Add(_presupuesto); // Llama a este panel con la información procesada

                // Re-applies each chapter's collapsed state. A material row follows the nearest
                // chapter row above it with the same IDCAPITULO, so chapter rows must precede
                // their materials.
                int idCapitulo = 0;
                cGridPresupuestos itemCapitulo = null;
                for (int rowIndex = 0; rowIndex < _presupuesto.gridPresupuesto.RowCount; rowIndex++)
                {
                    var item = _presupuesto.gridPresupuesto.Rows[rowIndex].DataBoundItem as cGridPresupuestos;
                    if (item.TipoFila == GridPresupuestosTipoFilaEnum.Capitulo)
                    {
                        idCapitulo = item.IDCAPITULO;
                        itemCapitulo = item;
                    }
                    else
                    {
                        // A material row whose chapter differs from the last chapter row seen
                        // keeps its current visibility.
                        if (item.IDCAPITULO == idCapitulo)
                        {
                            // The chapter's Ocultado state hides its rows; any other state shows
                            // them.
                            if (itemCapitulo.EstadoFilaGrid.Equals(cGridPresupuestos.EstadoFilaGridEnum.Ocultado))
                            {
                                _presupuesto.gridPresupuesto.Rows[rowIndex].Visible = false;
                            }
                            else
                            {
                                _presupuesto.gridPresupuesto.Rows[rowIndex].Visible = true;
                            }
                        }
                    }
                }
            }
            // On entry a chapter is treated as selected, so only chapter deletion is enabled.
            btnEliminarCapitulo.Enabled = true;
            btnEliminarCapitulo.Image = global::Drarevel.Properties.Resources.restar_material;
            btnEliminarNecesidad.Enabled = false;
            btnEliminarNecesidad.Image = global::Drarevel.Properties.Resources.eliminar_disabled;
            btnSustituirMaterialDisabled.Enabled = false;
            btnSustituirMaterialDisabled.Image = global::Drarevel.Properties.Resources.sustituir_disabled;
            btnDefinicionMaterialPresupuesto.Enabled = false;
            btnDefinicionMaterialPresupuesto.Image = global::Drarevel.Properties.Resources.edit_material_disabled;
        }

        private void btnAyuda_Click(object sender, System.EventArgs e)
        {
            Ayuda ventana = new Ayuda();
            ventana.ShowDialog(this);

        }

        /// <summary>
        /// Parameters must be complete before saving. When the budget view was never opened, the
        /// loaded factor and contingencies are saved. Otherwise both are read from its text
        /// boxes with the current culture, and non-numeric text throws.
        /// </summary>
        private void btnGuardar_Click(object sender, EventArgs e)
        {
            if (!_parametrizacionProyecto.checkParametrosCompletados())
            {
                añadirVentanaAviso("Debe rellenar todos los parametros.");
                return;
            }
            btnGuardar.Focus();
            // Without the budget view, the values loaded from Proyecto.dat (or set by Construir) are kept.
            decimal decPresupuestoAjuste = ajustePrecios;
            int idImprevistos = imprevistos;
            if (_presupuesto != null)
            {
                decPresupuestoAjuste = Convert.ToDecimal(_presupuesto.txtAjuste.Text);
                // Convert.ToInt16 also limits the contingencies read from the text box to the
                // short range.
                idImprevistos = Convert.ToInt16(_presupuesto.txtImprevistos.Text);
            }
            // A built project has its materials even when no result view has built the grid yet.
            this.ParametrizacionProyecto.btnGuardar_Click(MaterialesPresupuesto != null ? BindingcGridPresupuestos : null, decPresupuestoAjuste, idImprevistos);
            btnMemoria.Enabled = true;
            btnMemoria.Image = global::Drarevel.Properties.Resources.memoria;
        }

        /// <summary>
        /// Expected layout: a Version element holding the database version and then the program
        /// version, followed by the entity table. When the Version element is missing, both
        /// versions stay "1" and the table is read from wherever the reader stopped.
        /// </summary>
        private bool leerProyectoXML(string ficheroProyecto, ref bool versionOk)
        {
            DataTable dtDatosEntidades;
            bool blnReturn = false;
            // A missing file returns false without touching the lists, the grid or the price
            // fields.
            if (System.IO.File.Exists(ficheroProyecto))
            {
                blnReturn = true;
                string versionBBDD = "1";
                string versionApp = "1";
                dtDatosEntidades = new DataTable("DatosEntidades");
                XmlWriterSettings ajustesEscritura = new XmlWriterSettings();
                ajustesEscritura.Indent = true;
                using (XmlReader reader = XmlReader.Create(ficheroProyecto))
                {
                    try
                    {
                        reader.ReadStartElement("Version");
                        versionBBDD = Convert.ToString(reader.ReadElementString(), CultureInfo.InvariantCulture);
                        versionApp = Convert.ToString(reader.ReadElementString(), CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {

                    }
                    dtDatosEntidades.ReadXml(reader);
                }

                // Cleared only after the file has been read, so an exception from ReadXml leaves
                // the previous entries in place.
                listaEntidadValorPreferente.Clear();
                idsEntidadesVisible.Clear();

                // The (int) and (bool) casts unbox the cell values, so IDEntidad, IDValor and
                // Visible must come back typed as int and bool. A blank IDValor is tested as text
                // before its cast is reached.
                foreach (DataRow drDatosEntidades in dtDatosEntidades.Rows)
                {
                    // A blank IDValor becomes 0. As text, ValorManual takes precedence over Valor
                    // when present, while the number is always parsed from Valor with the
                    // invariant culture.
                    entidadValor = new TVPEntidadValorDL(
                        (int)drDatosEntidades["IDEntidad"],
                        string.IsNullOrEmpty(drDatosEntidades["IDValor"].ToString()) ? 0 : (int)drDatosEntidades["IDValor"],
                        (string.IsNullOrEmpty(drDatosEntidades["ValorManual"].ToString())) ? drDatosEntidades["Valor"].ToString() : drDatosEntidades["ValorManual"].ToString(),
                        string.IsNullOrEmpty(drDatosEntidades["Valor"].ToString()) ? 0.0 : Convert.ToDouble(drDatosEntidades["Valor"].ToString(), CultureInfo.InvariantCulture.NumberFormat));
                    // An entity with no text at all is stored as "0".
                    if (entidadValor.Valor.Length == 0)
                    {
                        entidadValor.Valor = "0";

                    }
                    listaEntidadValorPreferente.Add(entidadValor);
                    // Every row joins the preferred list; only visible ones are also listed by id.
                    if ((bool)drDatosEntidades["Visible"])
                    {
                        idEntidad = new TVPIntegerDL((int)drDatosEntidades["IDEntidad"]);
                        idsEntidadesVisible.Add(idEntidad);
                    }
                }

                string dirFolderProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + Global.idProyectoActual.ToString());
                // The variable is reused below for Proyecto.dat. Neither file is read when the
                // versions differ.
                string filePresu = Path.Combine(dirFolderProyecto, "Proyecto_presu.xml");

                // Version needs at least two parts, so ".0" is appended: "3" becomes 3.0 and "3.1"
                // becomes 3.1.0.
                Version ficheroVersionBBDD = new Version(versionBBDD + ".0");
                // Version accepts two to four components, so each stored version string can have
                // at most three dotted parts before ".0" is added.
                Version actualVersionion = new Version(Global.versionBBDD + ".0");

                // Both the database version and the program version must match exactly. Otherwise
                // the saved budget is ignored and the price factors reset, so the project shows
                // parameters only.
                if (ficheroVersionBBDD.CompareTo(actualVersionion) != 0 || versionApp != Global.versionProgram)
                {
                    versionOk = false;
                    _bindingcGridPresupuestos = null;
                    _materialesPresupuesto = null;
                    ajustePrecios = 1;
                    imprevistos = 0;
                }
                else
                {
                    versionOk = true;
                    if (System.IO.File.Exists(filePresu))
                    {
                        // Proyecto_presu.xml holds the whole budget grid. MaxDepth 64 limits how
                        // deeply the XML may nest.
                        DataContractSerializer dcsBingingList = new DataContractSerializer(typeof(BindingList<cGridPresupuestos>));
                        FileStream fileStreamBingingList = new FileStream(filePresu, FileMode.Open);
                        XmlDictionaryReaderQuotas quotasBindingList = new XmlDictionaryReaderQuotas();
                        quotasBindingList.MaxDepth = 64;

                        XmlDictionaryReader xdictionaryReaderBingingList = XmlDictionaryReader.CreateTextReader(fileStreamBingingList, quotasBindingList);

                        _bindingcGridPresupuestos = (BindingList<cGridPresupuestos>)dcsBingingList.ReadObject(xdictionaryReaderBingingList);
                        // Rebuilding the material list from the saved rows keeps the two in step.
                        // A later Construir(false) therefore writes exactly these materials into
                        // the temporary table.
                        _materialesPresupuesto = ConvertToLstMaterialDL(_bindingcGridPresupuestos);
                        xdictionaryReaderBingingList.Close();
                        fileStreamBingingList.Close();
                    }

                    // Proyecto.dat holds the price adjustment and contingencies. Without it, the
                    // defaults 1 and 0 apply.
                    filePresu = Path.Combine(dirFolderProyecto, "Proyecto.dat");

                    if (System.IO.File.Exists(filePresu))
                        Deserialize(filePresu);
                    else
                    {
                        this.ajustePrecios = 1;
                        this.imprevistos = 0;
                    }
                }
            }
            return blnReturn;
        }

        /// <summary>
        /// The fields are overwritten only when deserialization succeeds. The stream is closed in
        /// every case.
        /// </summary>
        private void Deserialize(string file)
        {
            clsPresupuesto p = new clsPresupuesto();
            FileStream fileStream = new FileStream(file, FileMode.Open);
            XmlSerializer dcs = new XmlSerializer(typeof(clsPresupuesto));
            try
            {
                p = (clsPresupuesto)dcs.Deserialize(fileStream);
                this.ajustePrecios = p.ajustePrecios;
                this.imprevistos = p.imprevistos;
            }
            catch (SerializationException ex)
            {
                // The message is shown modally, and the method then returns normally with the
                // fields unchanged.
                VentanaFallo ventana = new VentanaFallo(ex.Message);
                ventana.ShowDialog(this);
            }
            finally
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// XmlSerializer maps these public fields to elements of Proyecto.dat. After a rename,
        /// existing files would load the defaults.
        /// </summary>
        public class clsPresupuesto
        {
            public decimal ajustePrecios;
            public int imprevistos;
        }

        /// <summary>
        /// One placement entry for the CAD drawing. id is a necesidad. id_padre is -1 for the root
        /// of a building, equal to id for the root's characteristic plans, and otherwise the root
        /// the entry hangs from.
        /// </summary>
        private struct EstructuraMateriales
        {
            public int id;
            public int id_padre;
            /// <summary>
            /// Plans to draw for this entry. For a root, it is the material's whole plan list, and
            /// its first plan is the template file that GenerarFicheroCad inserts everything into.
            /// </summary>
            public List<PlanoDL> planoDL;

            public EstructuraMateriales(int _id, int _id_padre, List<PlanoDL> _planoDL)
            {
                id = _id;
                id_padre = _id_padre;
                planoDL = _planoDL;
            }
        }

        /// <summary>
        /// Returns null for a null or empty grid. Distinct uses MaterialDL's default equality
        /// comparer.
        /// </summary>
        private List<MaterialDL> ConvertToLstMaterialDL(BindingList<cGridPresupuestos> pBindingcGridPresupuestos)
        {
            List<MaterialDL> lst = null;
            if (pBindingcGridPresupuestos == null || pBindingcGridPresupuestos.Count.Equals(0))
            {
                return lst;
            }
            lst = new List<MaterialDL>();

            // Rows without a Material, such as chapter rows, are left out. Once the grid has rows,
            // the result can be empty but not null.
            lst = pBindingcGridPresupuestos.Where(item => item.Material != null).Select(item => item.Material).Distinct().ToList();

            return lst;
        }

        private void btnConstruir_Click(object sender, EventArgs e)
        {
            if (Construir(true)) //true es que vuelve a cargar todos los datos del proyecto y no de la bbdd
            {
                // A successful build makes the generated documents and drawings outdated, so they
                // are removed.
                DeleteFilesObsoletes();
                // After a view-only project is rebuilt in the editing state, the edit button is no
                // longer shown.
                if (Global.proyectoEstado == EstadoProyecto.editando)
                {
                    btnEditar.Visible = false;
                }
                // A build counts as a change. This also makes btnEditorPlanos_Click generate new
                // drawings instead of reusing existing files.
                Global.proyectoCambiado = true;
            }
        }

        /// <summary>
        /// Deletes generated documents and drawings from the top level of the project folder only.
        /// A file that cannot be deleted is left in place without notice. GetFiles throws if the
        /// folder does not exist.
        /// </summary>
        public void DeleteFilesObsoletes()
        {
            // Each pattern is matched as a wildcard in the top folder only, so files in subfolders
            // are kept.
            List<string> l = new List<string>(new string[] { "Memoria*.docx", "Calculos*.docx", "Pliego*.docx", "Presupuesto*.docx", "Listado Planos*.docx", "Estudio*.docx", "Proyecto*.docx", "Proyecto*.dxf" });
            string folderProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + Global.idProyectoActual.ToString());
            foreach (string wordcard in l)
            {
                string[] files = System.IO.Directory.GetFiles(folderProyecto, wordcard, SearchOption.TopDirectoryOnly);
                foreach (string file in files)
                {
                    try
                    {
                        System.IO.File.Delete(file);
                    }
                    catch (Exception)
                    {
                        //si llega aquí será porque windows no usa inmediatamente el fichero, y es lo mismo que de dará error
                    }
                }
            }
        }
        /// <summary>
        /// With true, the material list is recomputed from the parameters, and edits and cached
        /// views are discarded. With false, MaterialesPresupuesto is kept, copied into the
        /// temporary table, and only EdificiosCalcular and the Picas calculations run again.
        /// Returns false when parameters are incomplete or when the user chooses to correct after
        /// VerificarTierras.
        /// </summary>
        private bool Construir(bool pBlnCargaInicial = true)
        {
            if (!_parametrizacionProyecto.checkParametrosCompletados())
            {
                añadirVentanaAviso("Debe rellenar todos los parametros.");
                return false;
            }

            // Priority is raised for the calculation and restored on both returns below.
            Global.process.PriorityClass = ProcessPriorityClass.High;

            this.Cursor = Cursors.WaitCursor;
            btnMemoria.Enabled = true;
            btnMemoria.Image = global::Drarevel.Properties.Resources.memoria;

            if (pBlnCargaInicial)
            {
                this.ajustePrecios = 1;
                this.imprevistos = 0;
                this._presupuesto = null;
                this._esquema = null;
                this.BindingcGridPresupuestos = null;
            }
            // Called with false first so the buttons change without a notice. The call at the end
            // shows the notice only on a full build.
            btnConstruir_Click_Finalizado(false);
            // Preferentes must be refreshed from the parameter panel before the calculations that
            // take it.
            Preferentes = ParametrizacionProyecto.ObtenerListaPreferentes();
            // Cleared so the log receives only this build's errors.
            entidadRelacionesQueryBL.errores.Clear();
            if (Program.logApp)
            {
                Log.Escribir("// Construir");
            }
            // Picas values are computed on both paths before the materials are obtained or
            // restored, which is why Preferentes must already be current.
            entidadRelacionesQueryBL.PicasCalculos(Preferentes);

            if (pBlnCargaInicial)
            {
                // The new list replaces the materials. Since the grid was set to null above, its
                // next read rebuilds it from this list.
                MaterialesPresupuesto = entidadRelacionesQueryBL.ObtenerMaterialesProyecto(Preferentes);
            }
            else
            {
                materialesBL.VaciarTempElementosMateriales(); //vaciar la tabla08-09 e insertar los materiales que haya cargados en la pantalla.
                // The loaded materials go back into the temporary table, so the building and
                // post-materials steps below work on the saved selection.
                entidadRelacionesQueryBL.GrabarTempElementosMaterial(MaterialesPresupuesto);
                entidadRelacionesQueryBL.EdificiosCalcular(Preferentes);
                entidadRelacionesQueryBL.PicasCalculosPostMateriales(Preferentes);
            }
            if (Program.logApp) //escribir log si existe
            {
                if (entidadRelacionesQueryBL.errores.Length > 0)
                {
                    // Writing and then clearing the buffer leaves it empty after each logged
                    // build.
                    Log.Escribir(entidadRelacionesQueryBL.errores.ToString());
                    entidadRelacionesQueryBL.errores.Clear();
                }
            }

            if (pBlnCargaInicial)
            {
                // Only checked on a full build. "Corregir" is the Cancel button: it stops the
                // build and hides the result views. "Continuar" lets the build go on.
                if (entidadRelacionesQueryBL.VerificarTierras())
                {
                    VentanaConfirmacion ventanaConfirmacionTierras = new VentanaConfirmacion(Mensajes.Diccionario["ErrorVerificarTierras"] + Environment.NewLine + Environment.NewLine + Mensajes.Diccionario["ErrorVerificarTierras1"], string.Empty);
                    // The captions are changed on this dialog instance only and are restored on
                    // the Corregir path before returning.
                    ventanaConfirmacionTierras.GetBtnCancelar().Text = "Corregir";
                    ventanaConfirmacionTierras.GetBtnAceptar().Text = "Continuar";
                    DialogResult dialogResult = ventanaConfirmacionTierras.ShowDialog();


                    if (dialogResult == DialogResult.Cancel)
                    {
                        Global.process.PriorityClass = ProcessPriorityClass.Normal;
                        this.Cursor = Cursors.Arrow;
                        ventanaConfirmacionTierras.GetBtnAceptar().Text = "Aceptar";
                        ventanaConfirmacionTierras.GetBtnCancelar().Text = "Cancelar";
                        // With Corregir, the materials computed so far stay in
                        // MaterialesPresupuesto, but the result buttons are hidden until another
                        // build succeeds.
                        btnEsquema.Visible = btnPresupuesto.Visible = btnMemoria.Visible = false;
                        btnConstruir.Visible = true;
                        return false;
                    }
                }
            }
            Global.process.PriorityClass = ProcessPriorityClass.Normal;
            this.Cursor = Cursors.Arrow;
            // Runs again now that the build has succeeded. The notice shows only on a full build.
            btnConstruir_Click_Finalizado(pBlnCargaInicial);
            return true;
        }

        /// <summary>
        /// Sets the buttons for a built project. The notice appears only when pBlnCargaInicial is
        /// true.
        /// </summary>
        public void btnConstruir_Click_Finalizado(bool pBlnCargaInicial = true)
        {
            btnCerrar.Image = global::Drarevel.Properties.Resources.cancelar;
            btnCerrar.Enabled = true;
            btnGuardar.Image = global::Drarevel.Properties.Resources.guardar;
            btnGuardar.Enabled = true;
            btnNuevo.Image = global::Drarevel.Properties.Resources.nuevo_disabled;
            btnNuevo.Enabled = false;
            btnAbrir.Image = global::Drarevel.Properties.Resources.abrir_disabled;
            btnAbrir.Enabled = false;
            // The build button is hidden until a parameter change shows it again.
            btnConstruir.Visible = false;
            // The report and budget buttons are shown, and so is the schematic button below. The
            // definition button is left as it was.
            btnMemoria.Visible = btnPresupuesto.Visible =true;

            btnEsquema.Image = global::Drarevel.Properties.Resources.esquema;
            btnEsquema.Enabled = true;
            btnEsquema.Visible = true;

            if (pBlnCargaInicial)
            {

                añadirVentanaAviso(Mensajes.Diccionario["txtConstruir"]);
            }
        }

        private void btnBorrarCapitulo_Click(object sender, EventArgs e)
        {
            // The chapter is deleted inside the budget view, the only view where this button is
            // shown.
            _presupuesto.EliminarCapitulo();

            if (_esquema != null)
            {
                // null is passed here, whereas a single-row deletion passes the deleted row.
                _esquema.setEdificiosVisibles(null);
            }

            // Refreshes the schematic, if it exists, from the grid once the chapter is gone.
            ActualizarEsquemaUI();
        }

        private void btnAñadirMaterial_Click(object sender, EventArgs e)
        {
            if (!avisoAñadir)
            {
                añadirVentanaAviso(Mensajes.Diccionario["txtAvisoAnadir"]);
                avisoAñadir = true;
            }
            // The dialog gets a separate list of the current rows. A confirmed addition comes back
            // through Event_Click_Aceptar_Añadir.
            añadirVentanaAñadirMateriales(PantallaActiva);
        }

        /// <summary>
        /// After a deletion in either view, the schematic layout is refreshed if the schematic
        /// exists.
        /// </summary>
        private void btnEliminarNecesidad_Click(object sender, EventArgs e)
        {
            if (PantallaActiva == PantallaActivaEnum.pantallaPresupuestos)
            {
                // Each view deletes its own selected row, using Preferentes.
                _presupuesto.EliminarMaterial(Preferentes);
            }
            else if (PantallaActiva == PantallaActivaEnum.pantallaEsquemas)
            {
                _esquema.EliminarMaterial(Preferentes);
            }
            if (_esquema != null)
            {
                // Panel positions and arrow states are reset after any deletion, including one
                // made in the budget view.
                _esquema.SetPosicionesControlesPaneles();
                _esquema.InicializarArrowsState();
            }
        }

        /// <summary>
        /// From the schematic, a selected item is required. From the budget, a missing selection is
        /// handled inside añadirVentanaSustituirMateriales.
        /// </summary>
        private void btnSustituirMaterialDisabled_Click(object sender, EventArgs e)
        {
            cGridPresupuestos necesidadASustituir = null;
            List<cGridPresupuestos> materialesPresupuesto = null;
            // Only the budget and schematic views are handled; any other value does nothing.
            if (PantallaActiva.Equals(PantallaActivaEnum.pantallaPresupuestos) ||
                PantallaActiva.Equals(PantallaActivaEnum.pantallaEsquemas))
            {
                if (PantallaActiva.Equals(PantallaActivaEnum.pantallaPresupuestos))
                {
                    necesidadASustituir = _presupuesto.GetNecesidadSeleccionada();
                    // The list of remaining rows comes from the active view's own rows.
                    materialesPresupuesto = _presupuesto.CGridPresupuestos.ToList();
                }
                else
                if (PantallaActiva.Equals(PantallaActivaEnum.pantallaEsquemas))
                {
                    if (_esquema == null)
                    {
                        return;
                    }
                    if (_esquema.cGridPresupuestosSeleccionada == null)
                    {
                        return;
                    }
                    necesidadASustituir = _esquema.cGridPresupuestosSeleccionada;
                    materialesPresupuesto = _esquema.CGridPresupuestos.ToList();
                }
                añadirVentanaSustituirMateriales(PantallaActiva, necesidadASustituir, materialesPresupuesto);
            }
        }

        private void txtTituloProyecto_TextChanged(object sender, EventArgs e)
        {
            // Forwards the title to the current parameter panel. Any edit sets the changed flag,
            // including the edit made while a project is being opened; AbrirProyecto_OK clears the
            // flag afterwards.
            ParametrizacionProyecto.txtTituloProyecto_TextChanged(sender, e);
            Global.proyectoCambiado = true;
        }
        /// <summary>
        /// Any parameter change invalidates the built results, so the views stay hidden until the
        /// project is built again.
        /// </summary>
        private void _parametrizacionProyecto_Cambio_Parametrización(object sender, EventArgs e)
        {

            this.btnConstruir.Visible = true;
            btnConstruir.Enabled = true;
            this.btnDefinicion.Visible = false;
            btnEsquema.Visible = btnPresupuesto.Visible = btnMemoria.Visible = false;
            // Marking the project changed also makes the next drawing request regenerate its
            // files.
            Global.proyectoCambiado = true;
        }

        /// <summary>
        /// Without the budget view, both total and subtotal are the plain sum of material rows,
        /// with no adjustment or contingencies. Rows of 100 and 50 give 150 for both.
        /// </summary>
        public decimal ImporteTotal()
        {
            decimal resul = 0;
            if (_presupuesto == null)
            {
                // Reading BindingcGridPresupuestos here may first build the grid from
                // MaterialesPresupuesto.
                resul = BindingcGridPresupuestos.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.Material).Sum(item => item.IMPORTE);
            }
            else
            {
                resul = _presupuesto._cUIData.TotalPresupuesto;
            }
            return resul;
        }
        /// <summary>
        /// Same fallback as ImporteTotal. With the budget view, the figure is SumaTotal rather than
        /// TotalPresupuesto.
        /// </summary>
        public decimal ImporteSubtotal()
        {
            decimal resul = 0;
            if (_presupuesto == null)
            {
                resul = BindingcGridPresupuestos.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.Material).Sum(item => item.IMPORTE);
            }
            else
            {
                resul = _presupuesto._cUIData.SumaTotal;
            }
            return resul;
        }
        /// <summary>
        /// 0 until the budget view exists.
        /// </summary>
        public decimal ImporteImprevistos()
        {
            decimal resul = 0;
            if (_presupuesto == null)
            {
                resul = 0;
            }
            else
            {
                resul = _presupuesto._cUIData.ImprevistosCalculo;
            }
            return resul;
        }

        /// <summary>
        /// The view's percentage. It is 0 until the budget view exists, even when Proyecto.dat
        /// loaded a non-zero imprevistos.
        /// </summary>
        public int PorcentajeImprevistos()
        {
            int resul = 0;
            if (_presupuesto == null)
            {
                resul = 0;
            }
            else
            {
                resul = _presupuesto._cUIData.Imprevistos;
            }
            return resul;
        }

        /// <summary>
        /// Reads the chapter row, whose IMPORTE holds the chapter total as summed in
        /// ConvertToGridPresupuestos.
        /// </summary>
        public decimal ImporteCapitulo(int idCapitulo)
        {
            decimal resul = 0;
            if (_presupuesto == null)
            {
                // Each chapter normally has one chapter row, so the sum is that row's IMPORTE. An
                // unknown id gives 0.
                resul = BindingcGridPresupuestos.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.Capitulo && item.IDCAPITULO == idCapitulo).Sum(item => item.IMPORTE);
            }
            else
            {
                // With the view present, its own row list is read, which holds the totals
                // recomputed by ActualizarTotalCapitulo.
                resul = _presupuesto.CGridPresupuestos.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.Capitulo && item.IDCAPITULO == idCapitulo).Sum(item => item.IMPORTE);
            }
            return resul;
        }

        /// <summary>
        /// The first material whose necesidad list contains the id wins, and the result is "" when
        /// none does. A non-empty grid is required, because MaterialesDelPresupuesto is null
        /// otherwise.
        /// </summary>
        public string GetNombreNecesidad(int idNecesidad)
        {
            string resul = "";
            foreach (var item in MaterialesDelPresupuesto)
            {
                // Find is a linear search, and every material needs a non-null
                // LstMaterialNecesidadDL.
                var materialNecesidadDL = item.LstMaterialNecesidadDL.Find(y => y.IdNecesidad == idNecesidad);
                if (materialNecesidadDL != null)
                {
                    resul = materialNecesidadDL.NecesidadDL.NombreNecesidad;
                    break;
                }
            }
            return resul;
        }

        /// <summary>
        /// Same search as GetNombreNecesidad, but it returns the material's name instead of the
        /// necesidad's.
        /// </summary>
        public string GetNombreMaterialNecesidad(int idNecesidad)
        {
            string resul = "";
            foreach (var item in MaterialesDelPresupuesto)
            {
                var materialNecesidadDL = item.LstMaterialNecesidadDL.Find(y => y.IdNecesidad == idNecesidad);
                if (materialNecesidadDL != null)
                {
                    resul = item.Nombre_Material;
                    break;
                }
            }
            return resul;
        }

        /// <summary>
        /// Sums every row with that necesidad, across all chapters.
        /// </summary>
        public decimal ImporteMaterialNecesidad(int idNecesidad)
        {
            // For example, two rows of that necesidad worth 40 and 60 give 100. An unknown id
            // gives 0.
            decimal resul = BindingcGridPresupuestos.Where(item => item.ID_NECESIDAD == idNecesidad).Sum(item => item.IMPORTE);
            return resul;
        }
        /// <summary>
        /// Other modes keep the designer defaults.
        /// </summary>
        private void CambioBotones(ModoAperturaEnum pOrigen)
        {
            switch (pOrigen)
            {
                case ModoAperturaEnum.aperturaDesdeAbrir:
                    // Opening through the open command shows build and disables open.
                    this.btnConstruir.Visible = true;
                    this.btnAbrir.Image = global::Drarevel.Properties.Resources.abrir_disabled;
                    this.btnAbrir.Enabled = false;
                    break;
                case ModoAperturaEnum.aperturaDesdeNuevo:
                    // A new project gets build and close enabled.
                    this.btnConstruir.Image = global::Drarevel.Properties.Resources.construir;
                    this.btnConstruir.Enabled = true;
                    this.btnCerrar.Image = global::Drarevel.Properties.Resources.cancelar;
                    this.btnCerrar.Enabled = true;
                    break;
            }

        }

        /// <summary>
        /// The next id is the highest IDProyecto in the index file plus one, so ids 3, 7 and 5 give
        /// 8. Gaps are never reused. Returns 1 when the index file is missing or has no rows.
        /// </summary>
        public int ObtenerNuevoIdProyect()
        {
            DataTable dt;
            if (File.Exists(Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"])))
            {
                dt = new DataTable("DatosProyectos");
                // ProyectoIndice names the index file in the projects folder. Every row needs an
                // integer IDProyecto, because Field<int> throws on a null value.
                dt.ReadXml(Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"]));
                if (dt.Rows.Count > 0)
                {
                    return dt.AsEnumerable().Max(r => r.Field<int>("IDProyecto")) + 1;
                }
            }
            return 1;
        }

        /// <summary>
        /// Loads once per process. The three Global values are filled together, and only the first
        /// is checked.
        /// </summary>
        private void CargarTrafos()
        {
            if (Global.dtEdificiosConTrafosLaterales == null)
            {
                Global.dtEdificiosConTrafosLaterales = materialesBL.EdificiosConTrafosLaterales();
                NecesidadesBL n = new NecesidadesBL();
                // The add, replace and delete handlers search NecesidadesTrafos with IndexOf to
                // decide whether to recount trafos for the parameters.
                Global.NecesidadesTrafos = n.NecesidadesTrafos();
                Global.NecesidadesCuadrosBT = n.NecesidadesCuadrosBT();
            }
        }
        /// <summary>
        /// Modal: blocks until the user closes it.
        /// </summary>
        private void añadirVentanaAviso(string textoAMostrar)
        {
            VentanaFallo ventana = new VentanaFallo(textoAMostrar);
            if (ventana.ShowDialog(this) == DialogResult.OK)
            {
                ventana.Close();
            }
        }

        private void añadirVentanaAñadirMateriales(PantallaActivaEnum pPantallaActivaEnum)
        {
            // The dialog gets the active view, Preferentes and a separate list of the current
            // rows.
            AñadirSustituirMaterial ventana = new AñadirSustituirMaterial(pPantallaActivaEnum, Preferentes, BindingcGridPresupuestos.ToList());
            ventana.Event_Click_Aceptar_Añadir += new System.EventHandler(añadirMaterial_Event_Click_Aceptar_Añadir);
            ventana.ShowDialog(this);
        }

        private void añadirVentanaSustituirMateriales(PantallaActivaEnum pPantallaActivaEnum, cGridPresupuestos pNecesidadASustituir, List<cGridPresupuestos> pMaterialesPresupuesto)
        {

            //Obtener el tipo de mocadillo
            cGridPresupuestos cGridPresupuestos = pNecesidadASustituir;
            if (cGridPresupuestos == null)
            {
                // A null row, for example when nothing is selected in the budget view, ends here
                // without a notice.
                return;
            }

            // For nivelAguja the projection is to a non-nullable short, so a missing entry yields
            // 0 rather than null. The candidate rows below exclude rows that share either the
            // material or the necesidad being replaced, and keep material rows only.
            int? idEntiadadTipoMocadilloPreferente = this.ParametrizacionProyecto.ObtenerListaPreferentes().Where(item => item.IDEntidad.Equals(Convert.ToInt16(IdEntidadEnum.tipoMocadillo))).Select(item => item.IDValorPreferente).FirstOrDefault();

            //obtener el nivel de aguja
            int? idEntiadadNivelAgujaPreferente = this.ParametrizacionProyecto.ObtenerListaPreferentes().Where(item => item.IDEntidad.Equals(Convert.ToInt16(IdEntidadEnum.nivelAguja))).Select(item => Convert.ToInt16(item.ValorNumerico)).FirstOrDefault();

            //Obtener la lista de los materiales que hay en el presupuesto para eliminarlos de la resta
            List<cGridPresupuestos> lstMaterialesDelPresupuesto = pMaterialesPresupuesto.Where(itemResto => itemResto.ID_MATERIAL != pNecesidadASustituir.ID_MATERIAL && itemResto.ID_NECESIDAD != pNecesidadASustituir.ID_NECESIDAD &&
                                                                                                itemResto.TipoFila == GridPresupuestosTipoFilaEnum.Material).ToList();

            //Obtener la lista de las necesidades que pueden sustituir a la necesidad.
            List<Presupuestos_UI> lstNecesidadesASustituir = entidadRelacionesQueryBL.MaterialesASustituir(cGridPresupuestos, lstMaterialesDelPresupuesto, idEntiadadTipoMocadilloPreferente, idEntiadadNivelAgujaPreferente, pPantallaActivaEnum, this.ParametrizacionProyecto.ObtenerListaPreferentes());

            // When there are no candidates, a notice is shown and no dialog opens.
            if (lstNecesidadesASustituir == null || lstNecesidadesASustituir.Count.Equals(0))
            {
                añadirVentanaAviso(Mensajes.Diccionario["txtAvisoSustituir"]);
                return;
            }

            // Confirming raises Event_Click_Aceptar_Sustituir with a list that holds the row being
            // replaced and its replacement.
            AñadirSustituirMaterial ventana = new AñadirSustituirMaterial(pPantallaActivaEnum, lstNecesidadesASustituir, cGridPresupuestos, Preferentes, BindingcGridPresupuestos.ToList());
            ventana.Event_Click_Aceptar_Sustituir += new System.EventHandler(sustituirMaterial_Event_Click_Aceptar_Sustituir);
            ventana.ShowDialog(this);
        }

        //cargar las traducciones lo primero
        private void CargaMensajes()
        {
            // Fills the shared Mensajes dictionary, which every notice and confirmation in this
            // control reads by key.
            Mensajes_BL mensajes = new Mensajes_BL();
            Mensajes.GetDict((mensajes.ObtenerMensajes()));
        }

        /// <summary>
        /// The tooltip texts are fixed strings, not taken from Mensajes.
        /// </summary>
        private void AgregarToolTips()
        {
            this.toolTipDefinicion.SetToolTip(this.btnNuevo, "Proyecto Nuevo");
            this.toolTipDefinicion.SetToolTip(this.btnAbrir, "Abrir Proyecto");
            this.toolTipDefinicion.SetToolTip(this.btnGuardar, "Guardar Proyecto");
            this.toolTipDefinicion.SetToolTip(this.btnCerrar, "Cerrar Proyecto");
            this.toolTipDefinicion.SetToolTip(this.btnConstruir, "Construir Proyecto");
            this.toolTipDefinicion.SetToolTip(this.btnPresupuesto, "Presupuesto");
            this.toolTipDefinicion.SetToolTip(this.btnDefinicion, "Definición");
            this.toolTipDefinicion.SetToolTip(this.btnEsquema, "Esquema");
            this.toolTipDefinicion.SetToolTip(this.btnMemoria, "Memoria");
            this.toolTipDefinicion.SetToolTip(this.btnEliminarCapitulo, "Borrar Capítulo");
            this.toolTipDefinicion.SetToolTip(this.btnAñadirMaterial, "Añadir Material");
            this.toolTipDefinicion.SetToolTip(this.btnEliminarNecesidad, "Borrar Material");
            this.toolTipDefinicion.SetToolTip(this.btnSustituirMaterialDisabled, "Sustituir Material");
            this.toolTipDefinicion.SetToolTip(this.btnDefinicionMaterialPresupuesto, "Definición de Material");
            this.toolTipDefinicion.SetToolTip(this.btnHojaDatos, "Editar Hoja de Cálculo");
            this.toolTipDefinicion.SetToolTip(this.btnGenerarBC3, "Generar bc3");
            this.toolTipDefinicion.SetToolTip(this.btnEditorPlanos, "Generar CAD");
            this.toolTipDefinicion.SetToolTip(this.btnEditar, "Editar");
            this.toolTipDefinicion.SetToolTip(this.btnAyuda, "Ayuda");
            this.toolTipDefinicion.SetToolTip(this.btnSalir, "Salir");
            this.toolTipDefinicion.SetToolTip(this.picDerecha, "Desplazar material a la Derecha");
            this.toolTipDefinicion.SetToolTip(this.picIzquierda, "Desplazar material a la Izquierda");
            this.toolTipDefinicion.SetToolTip(this.btnImagenes, "Ver Esquema eléctrico/Imagenes");

        }

        /// <summary>
        /// sender is the newly selected row. Chapter rows allow only chapter deletion; material
        /// rows allow the material actions.
        /// </summary>
        private void pantallaPresupuestos_Cambio_Fila_Grid_Presupuestos(object sender, EventArgs e)
        {
            if (((cGridPresupuestos)sender).TipoFila.Equals(GridPresupuestosTipoFilaEnum.Capitulo))
            {
                btnEliminarCapitulo.Enabled = true;
                btnEliminarCapitulo.Image = global::Drarevel.Properties.Resources.restar_material;
                btnEliminarNecesidad.Enabled = false;
                btnEliminarNecesidad.Image = global::Drarevel.Properties.Resources.eliminar_disabled;
                btnSustituirMaterialDisabled.Enabled = false;
                btnSustituirMaterialDisabled.Image = global::Drarevel.Properties.Resources.sustituir_disabled;
                btnDefinicionMaterialPresupuesto.Enabled = false;
                btnDefinicionMaterialPresupuesto.Image = global::Drarevel.Properties.Resources.edit_material_disabled;
            }
            else
            {
                btnEliminarCapitulo.Enabled = false;
                btnEliminarCapitulo.Image = global::Drarevel.Properties.Resources.restar_material_disabled;
                btnEliminarNecesidad.Enabled = true;
                btnEliminarNecesidad.Image = global::Drarevel.Properties.Resources.eliminar;
                btnSustituirMaterialDisabled.Enabled = true;
                btnSustituirMaterialDisabled.Image = global::Drarevel.Properties.Resources.sustituir;

                // Selecting a material also re-enables the definition view button.
                btnDefinicion.Enabled = true;
                btnDefinicion.Image = global::Drarevel.Properties.Resources.definicion;

                btnDefinicionMaterialPresupuesto.Enabled = true;
                btnDefinicionMaterialPresupuesto.Image = global::Drarevel.Properties.Resources.edit_material;
            }
        }

        /// <summary>
        /// Replacement candidates come from whichever view is active.
        /// </summary>
        private void pantallaPresupuestos_Event_ContextMenu_SustituirMaterial(object sender, EventArgs e)
        {
            cGridPresupuestos cGridPresupuestos = (cGridPresupuestos)sender;
            List<cGridPresupuestos> materialesPresupuesto = null;

            switch (PantallaActiva)
            {
                case PantallaActivaEnum.pantallaPresupuestos:
                    materialesPresupuesto = _presupuesto.CGridPresupuestos.ToList();
                    break;
                case PantallaActivaEnum.pantallaEsquemas:
                    materialesPresupuesto = _esquema.CGridPresupuestos.ToList();
                    break;
            }

            añadirVentanaSustituirMateriales(PantallaActiva, cGridPresupuestos, materialesPresupuesto);
        }
        private void pantallaPresupuestos_Event_ContextMenu_DefinicionMaterial(object sender, EventArgs e)
        {
            // Reuses the toolbar handler, which acts on the active view's current selection rather
            // than on sender.
            btnDefinicionMaterialPresupuesto_Click(null, null);
        }

        /// <summary>
        /// Removes the deleted necesidad from the temporary table. When that necesidad is in
        /// Global.NecesidadesTrafos, the count of such materials still in the grid goes back to the
        /// parameters as text, so two left gives "2". Rows without a Necesidad are ignored.
        /// </summary>
        private void pantallaPresupuestos_Event_Material_Borrado(object sender, EventArgs e)
        {
            cGridPresupuestos cGridPresupuestos = (cGridPresupuestos)sender;

            if (cGridPresupuestos != null)
            {
                if (cGridPresupuestos.Necesidad != null)
                {
                    // Called before the table changes, as the add and replace paths also do.
                    entidadRelacionesQueryBL.resetValuesInlistFunction2ReplaceInCode();

                    // The temporary table entry is removed by necesidad, so the next calculation
                    // no longer sees it.
                    materialesBL.DeleteFromTempElementosMaterialesByIdNecesidad(cGridPresupuestos.Necesidad.IdNecesidad);

                    if (Global.NecesidadesTrafos.IndexOf(cGridPresupuestos.ID_NECESIDAD.Value) != -1)
                    {
                        var numTrafos = MaterialesDelPresupuesto.Count(x => Global.NecesidadesTrafos.IndexOf(x.ID_NecesidadMaterial) != -1).ToString();
                        ParametrizacionProyecto.updateEntidad(Constantes.idEntidadTrafo, numTrafos);
                    }

                    // Unlike a deletion in the schematic, no Picas recalculation runs here. Only
                    // the schematic data and layout are refreshed.
                    EliminarMaterial(cGridPresupuestos);
                }
            }
        }

        private void panelEsquema_Event_Click_PicEsquema_Definicion(object sender, EventArgs e)
        {
            cGridPresupuestos cGridPresupuestos = (cGridPresupuestos)sender;
            // Stores whether the definition dialog ended with OK.
            respuestaDialog = DefinicionMaterialDesdeEsquema(cGridPresupuestos);
        }

        private void panelEsquema_Event_Click_PicEsquema_Sustitucion(object sender, EventArgs e)
        {
            cGridPresupuestos cGridPresupuestos = (cGridPresupuestos)sender;
            List<cGridPresupuestos> materialesPresupuesto = null;
            switch (PantallaActiva)
            {
                case PantallaActivaEnum.pantallaPresupuestos:
                    materialesPresupuesto = _presupuesto.CGridPresupuestos.ToList();
                    break;
                case PantallaActivaEnum.pantallaEsquemas:
                    materialesPresupuesto = _esquema.CGridPresupuestos.ToList();
                    break;
            }
            añadirVentanaSustituirMateriales(PantallaActiva, cGridPresupuestos, materialesPresupuesto);
        }

        /// <summary>
        /// A null sender means the selection was cleared, so the material actions are disabled.
        /// </summary>
        private void panelEsquema_Event_Click_PicEsquema(object sender, EventArgs e)
        {
            if (sender == null)
            {
                btnEliminarNecesidad.Enabled = false;
                btnEliminarNecesidad.Image = global::Drarevel.Properties.Resources.eliminar_disabled;
                btnDefinicionMaterialPresupuesto.Enabled = false;
                btnDefinicionMaterialPresupuesto.Image = global::Drarevel.Properties.Resources.edit_material_disabled;
                btnSustituirMaterialDisabled.Enabled = false;
                btnSustituirMaterialDisabled.Image = global::Drarevel.Properties.Resources.sustituir_disabled;
            }
            else
            {
                btnEliminarNecesidad.Enabled = true;
                btnEliminarNecesidad.Image = global::Drarevel.Properties.Resources.eliminar;
                btnDefinicionMaterialPresupuesto.Enabled = true;
                btnDefinicionMaterialPresupuesto.Image = global::Drarevel.Properties.Resources.edit_material;
                btnSustituirMaterialDisabled.Enabled = true;
                btnSustituirMaterialDisabled.Image = global::Drarevel.Properties.Resources.sustituir;
            }
        }

        /// <summary>
        /// The Picas calculations rerun only when the budget view exists. PicasCalculos runs before
        /// PicasCalculosPostMateriales.
        /// </summary>
        private void panelEsquema_Event_Borrado(object sender, EventArgs e)
        {
            cGridPresupuestos pMaterialBorrado = (cGridPresupuestos)sender;
            if (pMaterialBorrado != null)
            {
                // Schematic data is refreshed on every deletion, whether or not the budget view
                // exists.
                ActualizarEsquemasMaterialesPresupuesto();

                if (_presupuesto != null)
                {
                    entidadRelacionesQueryBL.resetValuesInlistFunction2ReplaceInCode();
                    if (Global.NecesidadesTrafos.IndexOf(pMaterialBorrado.ID_NECESIDAD.Value) != -1)
                    {
                        var numTrafos = MaterialesDelPresupuesto.Count(x => Global.NecesidadesTrafos.IndexOf(x.ID_NecesidadMaterial) != -1).ToString();
                        ParametrizacionProyecto.updateEntidad(Constantes.idEntidadTrafo, numTrafos);
                    }
                    // The deleted row's chapter total is recomputed in the budget view.
                    _presupuesto.ActualizarTotalCapitulo(pMaterialBorrado.IDCAPITULO);
                    if (pMaterialBorrado.Necesidad != null)
                    {
                        materialesBL.DeleteFromTempElementosMaterialesByIdNecesidad(pMaterialBorrado.Necesidad.IdNecesidad);
                        entidadRelacionesQueryBL.PicasCalculos(Preferentes); //recalcula valores sensibles del proyecto
                        entidadRelacionesQueryBL.PicasCalculosPostMateriales(Preferentes);
                    }
                }
                // Redraws the schematic from the grid after the table and totals are updated.
                ActualizarEsquemaUI();
            }

        }

        private void panelEsquema_Event_Caracteristica_Cambiada(object sender, EventArgs e)
        {
            cGridPresupuestos cGridPresupuestos = (cGridPresupuestos)sender;

            if (cGridPresupuestos != null)
            {
                // Only the two building necesidades trigger a refresh. Other characteristic
                // changes leave the schematic as it is.
                if (cGridPresupuestos.ID_NECESIDAD == Constantes.IDNecesidadEdificioTransformacion || cGridPresupuestos.ID_NECESIDAD == Constantes.IDNecesidadEdificioSeccionamiento)
                {
                    ActualizarEsquemaUI();
                }

            }

        }

        /// <summary>
        /// When AddMaterialNecesidad refuses the row, nothing else changes. The trafo count is
        /// refreshed only for necesidades in Global.NecesidadesTrafos.
        /// </summary>
        private void añadirMaterial_Event_Click_Aceptar_Añadir(object sender, EventArgs e)
        {
            // sender is the new row built by the dialog.
            cGridPresupuestos pcGridPresupuestos = (cGridPresupuestos)sender;
            if (!AddMaterialNecesidad(pcGridPresupuestos))
            {
                return;
            }

            // Called after AddMaterialNecesidad has put the row into the grid and run the
            // calculations.
            entidadRelacionesQueryBL.resetValuesInlistFunction2ReplaceInCode();
            //Si se añade material Trafos actualizar el número de trafos
            if (Global.NecesidadesTrafos.IndexOf(pcGridPresupuestos.ID_NECESIDAD.Value) != -1)
            {
                var numTrafos = MaterialesDelPresupuesto.Count(x => Global.NecesidadesTrafos.IndexOf(x.ID_NecesidadMaterial) != -1).ToString();
                ParametrizacionProyecto.updateEntidad(Constantes.idEntidadTrafo, numTrafos);
            }

            // Schematic data and prices are recomputed from the grid, which now includes the new
            // row.
            ActualizarEsquemasMaterialesPresupuesto();
            ActualizarImporteMaterialesPresupuesto();

            if (_esquema != null)
            {
                // Necesidad 49 makes the lower building visible. Any other added material shows
                // the upper one.
                if (pcGridPresupuestos.ID_NECESIDAD == Constantes.IDNecesidadEdificioTransformacion)
                {
                    _esquema.SetLowerBuildingVisible(true);
                    _esquema.edificioInferiorVisible = true;
                    _esquema.panelTablaInferior.BackgroundImageLayout = ImageLayout.Tile;

                }
                else
                {
                    _esquema.SetUpperBuildingVisible(true);
                    _esquema.edificioSuperiorVisible = true;
                    _esquema.panelTablaSuperior.BackgroundImageLayout = ImageLayout.Tile;
                }
            }

            if (_presupuesto != null)
            {
                // The view receives the grid again before it adds the row to its own display.
                _presupuesto.CGridPresupuestos = BindingcGridPresupuestos; //Actualizar datos
                _presupuesto.AddMaterialNecesidad(pcGridPresupuestos);
            }
            // The schematic redraws last, after the visibility of the buildings has been set.
            ActualizarEsquemaUI();
        }

        private void sustituirMaterial_Event_Click_Aceptar_Sustituir(object sender, EventArgs e)
        {
            List<cGridPresupuestos> lstOriginal_Y_Nueva = (List<cGridPresupuestos>)sender;
            SustituirMaterial(lstOriginal_Y_Nueva);
        }

        /// <summary>
        /// plstOriginal_Y_Nueva holds the original row at index 0 and its replacement at index 1.
        /// The new row takes the original's position in the grid, so the original must be found
        /// there. The temporary table is updated before the calculations read it.
        /// </summary>
        private void SustituirMaterial(List<cGridPresupuestos> plstOriginal_Y_Nueva)
        {
            cGridPresupuestos cGridPresupuestos_Original = plstOriginal_Y_Nueva[0];

            cGridPresupuestos pcGridPresupuestosNueva = plstOriginal_Y_Nueva[1];

            entidadRelacionesQueryBL.resetValuesInlistFunction2ReplaceInCode();

            if (cGridPresupuestos_Original.Necesidad != null)
            {
                // The replaced row's entry leaves the temporary table before the replacement is
                // inserted.
                materialesBL.DeleteFromTempElementosMaterialesByIdNecesidad(cGridPresupuestos_Original.Necesidad.IdNecesidad);
            }

            materialesBL.InsertTempElementosMaterial(pcGridPresupuestosNueva);
            // The order matches AddMaterialNecesidad: Picas first, then buildings, then the
            // post-materials step.
            entidadRelacionesQueryBL.PicasCalculos(Preferentes); //recalcula valores sensibles del proyecto
            entidadRelacionesQueryBL.EdificiosCalcular(Preferentes);
            entidadRelacionesQueryBL.PicasCalculosPostMateriales(Preferentes);
            BindingcGridPresupuestos[BindingcGridPresupuestos.IndexOf(cGridPresupuestos_Original)] = pcGridPresupuestosNueva;

            // Schematic data and prices are recomputed only once the grid holds the new row.
            ActualizarEsquemasMaterialesPresupuesto();
            ActualizarImporteMaterialesPresupuesto();

            if (_presupuesto != null)
            {
                _presupuesto.CGridPresupuestos = BindingcGridPresupuestos; //Actualizar datos
                // Only the new row's chapter total is recomputed.
                _presupuesto.ActualizarTotalCapitulo(pcGridPresupuestosNueva.IDCAPITULO);
            }
            ActualizarEsquemaUI();
        }
        /// <summary>
        /// Reset so that a skipped or cancelled dialog reads as false.
        /// </summary>
        private void btnDefinicionMaterialPresupuesto_Click(object sender, EventArgs e)
        {
            respuestaDialog = false;
            if (PantallaActiva == PantallaActivaEnum.pantallaPresupuestos)
            {
                respuestaDialog = DefinicionMaterialDesdePresupuesto();
                return;
            }
            if (PantallaActiva == PantallaActivaEnum.pantallaEsquemas)
            {
                if (_esquema == null)
                {
                    return;
                }
                if (_esquema.cGridPresupuestosSeleccionada == null)
                {
                    return;
                }
                cGridPresupuestos pcGridPresupuestosSeleccionada = _esquema.cGridPresupuestosSeleccionada;
                respuestaDialog = DefinicionMaterialDesdeEsquema(pcGridPresupuestosSeleccionada);
            }
        }
        private bool DefinicionMaterialDesdeEsquema(cGridPresupuestos pcGridPresupuestos)
        {
            cGridPresupuestos pcGridPresupuestosSeleccionada = pcGridPresupuestos;

            if (pcGridPresupuestosSeleccionada == null)
            {
                return false;
            }
            // The dialog receives the row, Preferentes and a separate list of all rows. Its accept
            // event carries the edits to defMaterial_Event_Aceptar_DefinicionMaterial.
            DefinicionMaterial definicionMaterial = new DefinicionMaterial(pcGridPresupuestosSeleccionada, Preferentes, BindingcGridPresupuestos.ToList());
            definicionMaterial._definicionProyecto = this;
            definicionMaterial.Event_Aceptar_DefinicionMaterial += new EventHandler(defMaterial_Event_Aceptar_DefinicionMaterial);
            if (definicionMaterial.ShowDialog(this) == DialogResult.OK)
            {
                return true;
            }
            return false;
        }

        private bool DefinicionMaterialDesdePresupuesto()
        {
            if (_presupuesto == null)
            {
                return false;
            }

            cGridPresupuestos pcGridPresupuestosSeleccionada = _presupuesto.GetNecesidadSeleccionada();

            if (pcGridPresupuestosSeleccionada == null)
            {
                return false;
            }
            DefinicionMaterial definicionMaterial = new DefinicionMaterial(pcGridPresupuestosSeleccionada, Preferentes, BindingcGridPresupuestos.ToList());
            definicionMaterial._definicionProyecto = this;
            definicionMaterial.Event_Aceptar_DefinicionMaterial += new EventHandler(defMaterial_Event_Aceptar_DefinicionMaterial);
            if (definicionMaterial.ShowDialog(this) == DialogResult.OK)
            {
                // After the dialog, IMPORTE becomes the new base and the budget factor is applied:
                // 200 with AjustePrecio 1.05 becomes 210.
                var x = _presupuesto.CGridPresupuestos.Where(item => item.ID_MATERIAL == pcGridPresupuestosSeleccionada.ID_MATERIAL).FirstOrDefault();
                x.IMPORTEORIGINAL = x.IMPORTE;
                x.IMPORTE = x.IMPORTEORIGINAL * _presupuesto._cUIData.AjustePrecio;
                // The selected row's chapter total is recomputed.
                _presupuesto.ActualizarTotalCapitulo(pcGridPresupuestosSeleccionada.IDCAPITULO);
                return true;
            }
            return false;
        }

        /// <summary>
        /// sender is a list: [0] is the edited row and [1] the edited characteristics. Every
        /// characteristic of the material must appear in [1]. Only characteristics whose assigned
        /// element changed are written to the temporary table, and recalculation runs only when at
        /// least one changed.
        /// </summary>
        private void defMaterial_Event_Aceptar_DefinicionMaterial(object sender, EventArgs e)
        {
            List<object> sendToDefinicionMaterial = (List<object>)sender;
            cGridPresupuestos pcGridPresupuestosSeleccionada = (cGridPresupuestos)sendToDefinicionMaterial[0];

            BindingList<cGridDefinicionMaterialUI> plstGridDefinicionMaterial_Edit = (BindingList<cGridDefinicionMaterialUI>)sendToDefinicionMaterial[1];

            // Matched by necesidad and material among material rows. A row that is no longer in
            // the grid ends the handler with nothing written.
            var materialPresupuesto = BindingcGridPresupuestos.Where(w => w.TipoFila == GridPresupuestosTipoFilaEnum.Material &&
                                                                          w.ID_NECESIDAD == pcGridPresupuestosSeleccionada.ID_NECESIDAD &&
                                                                          w.ID_MATERIAL == pcGridPresupuestosSeleccionada.ID_MATERIAL).FirstOrDefault();
            if (materialPresupuesto == null)
            {
                return;
            }

            bool blnMaterialCambiado = false;
            for (int i = 0; i < materialPresupuesto.Material.LstMaterialCaracteristicaDL.Count; i++)
            {
                MaterialCaracteristicaDL itemMaterialCaracteristicaOriginal = materialPresupuesto.Material.LstMaterialCaracteristicaDL[i];
                CaracteristicaDL itemElementoAsignado = plstGridDefinicionMaterial_Edit.Where(w => w.Caracteristica.ID_Caracteristica == itemMaterialCaracteristicaOriginal.Caracteristica.ID_Caracteristica).FirstOrDefault().Caracteristica;
                if (itemMaterialCaracteristicaOriginal.Caracteristica.ElementoAsignado.ID_Elemento != itemElementoAsignado.ElementoAsignado.ID_Elemento)
                {//estas son las que hay que cambiar en la BBDD
                    blnMaterialCambiado = true;
                    itemMaterialCaracteristicaOriginal.Caracteristica.ElementoAsignado = itemElementoAsignado.ElementoAsignado;
                    // Each changed characteristic updates its entry in the temporary table, keyed
                    // by material, the material's necesidad and the characteristic, with the new
                    // element id.
                    materialesBL.UpdateTempElementosMaterialesByIdMaterialAndIdCaract(itemMaterialCaracteristicaOriginal.ID_Material, itemMaterialCaracteristicaOriginal.Material.ID_NecesidadMaterial, itemMaterialCaracteristicaOriginal.Caracteristica.ID_Caracteristica, itemElementoAsignado.ElementoAsignado.ID_Elemento);
                }
            }
            if (blnMaterialCambiado)
            {
                // Schematic data is recomputed before prices, and the schematic redraws its
                // controls last.
                ActualizarEsquemasMaterialesPresupuesto();
                ActualizarImporteMaterialesPresupuesto();
                if (_esquema != null)
                {
                    _esquema.SetControls();
                }
            }
        }

        /// <summary>
        /// Copies only the first differing characteristic, because the loop stops there, and
        /// reprices that material alone. Returns null when nothing differs. The temporary table is
        /// not touched.
        /// </summary>
        public MaterialDL defMaterial_Event_Seleccionar_DefinicionMaterial(object sender)
        {
            List<object> sendToDefinicionMaterial = (List<object>)sender;
            cGridPresupuestos pcGridPresupuestosSeleccionada = (cGridPresupuestos)sendToDefinicionMaterial[0];
            BindingList<cGridDefinicionMaterialUI> plstGridDefinicionMaterial_Edit = (BindingList<cGridDefinicionMaterialUI>)sendToDefinicionMaterial[1];
            bool blnMaterialCambiado = false;
            for (int i = 0; i < pcGridPresupuestosSeleccionada.Material.LstMaterialCaracteristicaDL.Count; i++)
            {
                MaterialCaracteristicaDL itemMaterialCaracteristicaOriginal = pcGridPresupuestosSeleccionada.Material.LstMaterialCaracteristicaDL[i];
                CaracteristicaDL itemElementoAsignado = plstGridDefinicionMaterial_Edit.Where(w => w.Caracteristica.ID_Caracteristica == itemMaterialCaracteristicaOriginal.Caracteristica.ID_Caracteristica).FirstOrDefault().Caracteristica;
                if (itemMaterialCaracteristicaOriginal.Caracteristica.ElementoAsignado.ID_Elemento != itemElementoAsignado.ElementoAsignado.ID_Elemento)
                {//estas son las que hay que cambiar en la BBDD
                    blnMaterialCambiado = true;
                    itemMaterialCaracteristicaOriginal.Caracteristica.ElementoAsignado = itemElementoAsignado.ElementoAsignado;
                    break;
                }
            }
            if (blnMaterialCambiado)
            {
                List<MaterialDL> lstMaterialDL = new List<MaterialDL>();
                lstMaterialDL.Add(pcGridPresupuestosSeleccionada.Material);
                // Prices are recalculated for this material alone, with MaterialesPresupuesto
                // passed as the surrounding list.
                ActualizarImporteMaterialPresupuesto(lstMaterialDL);
                return lstMaterialDL[0];
            }
            return null;
        }

        /// <summary>
        /// Any failure while launching Excel falls back to LibreOffice.
        /// </summary>
        private void btnHojaDatos_Click(object sender, EventArgs e)
        {
            if (_presupuesto == null)
            {
                return;
            }
            try
            {
                _presupuesto.LanzarExcel();
            }
            catch
            {
                _presupuesto.LanzarLibreOffice();
            }
        }

        /// <summary>
        /// Does nothing until the budget view exists and has rows.
        /// </summary>
        public void btnGenerarBC3_Click(object sender, EventArgs e)
        {
            if (_presupuesto == null)
            {
                return;
            }

            if (_presupuesto.CGridPresupuestos == null || _presupuesto.CGridPresupuestos.Count.Equals(0))
            {
                return;
            }

            // The target path is supplied by the budget view.
            string pathFile = _presupuesto.PathCompletoFicheroBC3;
            // When another program holds the file, only a message is shown and nothing is written.
            if (_presupuesto.FileInUse(pathFile))
            {
                VentanaFallo ventanaFallo = new VentanaFallo(string.Format(Mensajes.Diccionario["FicheroEnUso"], pathFile));
                ventanaFallo.ShowDialog(this);
            }
            else
            {
                PrestoBL prestoBL = new PrestoBL(_presupuesto.CGridPresupuestos.ToList());
                // Overwrites any existing file. It is written in Windows code page 1252, so
                // accented characters take one byte each.
                System.IO.File.WriteAllLines(pathFile, EstructuraBC3(), Encoding.GetEncoding(1252));
                // The same notice window carries the success message together with the written
                // path.
                VentanaFallo ventanaFallo = new VentanaFallo(string.Format(Mensajes.Diccionario["ficherobc3generado"], pathFile));
                ventanaFallo.ShowDialog(this);
            }
        }
        /// <summary>
        /// Builds the budget exchange file line by line. It writes two header records first. Each
        /// chapter then gets a concept record, its breakdown, and a concept plus text per material.
        /// A final total concept has a breakdown covering all chapters. With no chapters, only the
        /// two header records are written.
        /// </summary>
        public List<string> EstructuraBC3()
        {
            List<string> lstRegistros = new List<string>();

            // All descriptions are loaded once, and PintarTexto filters them per material.
            List<TextoPresto_DL> lstDescripciones = new TextoPresto_BL().ObtenerDescripcionesPresto();
            lstRegistros.Add(new RegTipoPropiedadYVersion().ToString());
            lstRegistros.Add(new RegTipoCoeficientes().ToString());
            // Chapters are taken in grid order. The loop below numbers them 1, 2, 3 regardless of
            // IDCAPITULO.
            var lstCapitulos = _presupuesto.CGridPresupuestos.Where(w => w.TipoFila == GridPresupuestosTipoFilaEnum.Capitulo).ToList();
            if (lstCapitulos != null && lstCapitulos.Count > 0)
            {
                int itemIndice = 0;
                RegTipoTipoDescomposicion regTipoTipoDescomposicion;
                RegTipoConcepto_Total regTipoConcepto_Total;
                foreach (var itemCapitulo in lstCapitulos)
                {
                    itemIndice++;
                    // The chapter record carries its index and name but no material rows.
                    RegTipoConcepto regTCapitulo = new RegTipoConcepto(itemIndice, itemCapitulo.NOMBRECAPITULO, (List<cGridPresupuestos>)null);
                    lstRegistros.Add(regTCapitulo.ToString());
                    var lstcGridPresupuestos = _presupuesto.CGridPresupuestos.Where(w => w.TipoFila == GridPresupuestosTipoFilaEnum.Material && w.IDCAPITULO == itemCapitulo.IDCAPITULO).ToList();
                    if (lstcGridPresupuestos != null && lstcGridPresupuestos.Count > 0)
                    {
                        // A chapter without materials writes only its concept record, with no
                        // breakdown.
                        regTipoTipoDescomposicion = new RegTipoTipoDescomposicion(itemIndice, lstcGridPresupuestos.Count);
                        lstRegistros.Add(regTipoTipoDescomposicion.ToString());
                        int subitemIndice = 0;
                        foreach (var itemcGridPresupuestos in lstcGridPresupuestos)
                        {
                            subitemIndice++;
                            // Material codes join the chapter index and the two-digit item index,
                            // so the third material of chapter 2 gets 203. Convert.ToInt16 throws
                            // OverflowException for joined codes above 32767.
                            RegTipoConcepto regTDescomposicion = new RegTipoConcepto(System.Convert.ToInt16(itemIndice.ToString() + subitemIndice.ToString("00")), itemcGridPresupuestos.NOMBRENECESIDAD + ": " + itemcGridPresupuestos.NOMBREMATERIAL, itemcGridPresupuestos.IMPORTE);
                            lstRegistros.Add(regTDescomposicion.ToString());
                            FuncionesBL funcionesBL = new FuncionesBL();
                            RegTipoTexto regTipoTexto = new RegTipoTexto(System.Convert.ToInt16(itemIndice.ToString() + subitemIndice.ToString("00")));
                            // The expanded description is appended to the text record on the same
                            // line.
                            lstRegistros.Add(regTipoTexto.ToString() + PintarTexto(lstDescripciones, itemcGridPresupuestos.ID_MATERIAL));
                            // One blank line follows each material, and a second one follows the
                            // last material of a chapter.
                            lstRegistros.Add(string.Empty);
                            if (subitemIndice.Equals(lstcGridPresupuestos.Count))
                            {
                                lstRegistros.Add(string.Empty);
                            }
                        }
                    }
                }
                regTipoConcepto_Total = new RegTipoConcepto_Total();
                lstRegistros.Add(regTipoConcepto_Total.ToString());
                // The total's breakdown counts every chapter, including chapters without
                // materials.
                regTipoTipoDescomposicion = new RegTipoTipoDescomposicion(lstCapitulos.Count);
                lstRegistros.Add(regTipoTipoDescomposicion.ToString());
                lstRegistros.Add(string.Empty);
            }

            return lstRegistros;
        }

        private string replaceFunctioninText(string texto)
        {
            bool blnResult = true;
            BaseDAL dalM = new BaseDAL();
            string strTexto = texto;
            string strValor = "";
            string strFuncion = "";
            string strTitulo = "";
            string strParam = "";
            string parametros = "";

            bool ini = false;
            bool finTexto = false;
            int contador = 1;
            // Tags have the form <FUNC>name(params)</FUNC>. The numbers 6 and 7 are the lengths of
            // the opening and closing tags. In "a<FUNC>f(3)</FUNC>", pos is 1, strParam is the
            // whole tag, and strFuncion becomes "f(3)</FUNC>" before it is split into the name "f"
            // and the parameters "3".
            int pos = strTexto.IndexOf("<FUNC>", 1, StringComparison.OrdinalIgnoreCase);

            int posini;
            int posfin = 0;

            // When the only tag sits at index 0, the first search, which starts at index 1, misses
            // it and the text comes back with the tag unreplaced.
            while (pos != -1)
            {
                posfin = strTexto.IndexOf("</FUNC>", pos + 6, StringComparison.OrdinalIgnoreCase);
                if (posfin != -1)
                {
                    strValor = "";
                    posfin = posfin + 7;
                    strParam = strTexto.Substring(pos, posfin - pos);
                    pos = pos + 6;
                    strFuncion = strTexto.Substring(pos, posfin - pos);
                    //Buscar parametros
                    posini = strFuncion.IndexOf("(") + 1;
                    int fin = strFuncion.IndexOf(")", posini);
                    parametros = strFuncion.Substring(posini, fin - posini);
                    strFuncion = strFuncion.Substring(0, posini - 1);
                    switch (strFuncion)
                    {
                        // ini_celda(1) opens an RTF table row together with its first cell
                        // boundary at 500 twips. ini_celda(2), (3) and (4) add boundaries at 6000,
                        // 7500 and 9000. Every ini_celda after the first one in a row first closes
                        // the previous cell with \intbl\cell.
                        case "ini_celda":
                            if (ini)
                            {
                                strValor = " \\intbl\\cell ";
                            }
                            // An ini_celda whose parameter is not 1, met while no row is open,
                            // ends processing. That tag and everything after it stay unreplaced.
                            if (parametros != "1" && !ini)
                            {
                                ini = true;
                                finTexto = true;
                                break;
                            }
                            switch (parametros)
                            {
                                case "1":
                                    strValor = "{\\trowd";
                                    strValor += " \\cellx500 ";
                                    break;
                                case "2":
                                    strValor += " \\cellx6000 ";
                                    break;
                                case "3":
                                    strValor += " \\cellx7500 ";
                                    break;
                                case "4":
                                    strValor += " \\cellx9000 ";
                                    break;
                            }
                            contador++;
                            ini = true;
                            strFuncion = "";
                            break;
                        // fin_fila closes the open cell and the row, then resets the state so the
                        // next ini_celda(1) starts a new row. When no row is open the tag is
                        // replaced with nothing.
                        case "fin_fila":
                            if (ini)
                            {
                                strValor = " \\intbl\\cell \\row}";
                            }

                            contador = 1;
                            ini = false;
                            break;
                        default:

                            switch (strFuncion)
                            {
                                case "proyecto_descripcion":
                                    // proyecto_descripcion inserts the title box text escaped for
                                    // RTF, or nothing when the title is empty.
                                    strTitulo = txtTituloProyecto.Text;
                                    if (strTitulo.Length > 0)
                                    {
                                        strValor += Helper.GetRtfUnicodeEscapedString(strTitulo);
                                    }
                                    strFuncion = "";
                                    break;
                                case "valor_param":
                                    // valor_param compares the parameter with IDEntidad as text,
                                    // then inserts the description of the preferred value. A
                                    // missing entity or value inserts nothing.
                                    var p = _parametrizacionProyecto.listaEntidadValorPreferente.Where(x => x.IDEntidad.ToString() == parametros).FirstOrDefault();
                                    if (p != null)
                                    {
                                        var valorPosible = _parametrizacionProyecto.listaValoresPosibles.Where(val => val.IDValor == p.IDValorPreferente).FirstOrDefault();
                                        if (valorPosible != null)
                                        {
                                            strValor += Helper.GetRtfUnicodeEscapedString(valorPosible.Descripcion);
                                        }
                                    }
                                    strFuncion = "";
                                    break;
                                // These four tags are replaced with nothing, because strValor
                                // stays empty and no database call is made.
                                case "proyecto_ImporteTotal":
                                    strFuncion = "";
                                    break;
                                case "proyecto_Importe":
                                    strFuncion = "";
                                    break;
                                case "proyecto_Imprevistos":
                                    strFuncion = "";
                                    break;
                                case "proyecto_PorcentajeImprevistos":
                                    strFuncion = "";
                                    break;
                                case "precio_capitulo":
                                    // ToString("N2") uses the current culture, so 1234.5 becomes
                                    // "1,234.50" under en-US and "1.234,50" under es-ES.
                                    strValor += ImporteCapitulo(Convert.ToInt32(parametros)).ToString("N2");
                                    strFuncion = "";
                                    break;
                                case "descripcion_necesidad":
                                    // These lookups replace strValor instead of appending to it.
                                    // An unknown necesidad inserts nothing and does not make the
                                    // whole result empty.
                                    strValor = GetNombreNecesidad(Convert.ToInt32(parametros));
                                    strFuncion = "";
                                    break;
                                case "descripcion_material_necesidad":
                                    strValor = GetNombreMaterialNecesidad(Convert.ToInt32(parametros));
                                    strFuncion = "";
                                    break;
                                case "descr_neces":
                                    strValor = GetNombreNecesidad(Convert.ToInt32(parametros));
                                    strFuncion = "";
                                    break;
                                case "descr_material_neces":
                                    strValor = GetNombreMaterialNecesidad(Convert.ToInt32(parametros));
                                    strFuncion = "";
                                    break;
                                default:
                                    // Any other name keeps its parameters, for example "f(3)", and
                                    // is then evaluated below as dbo.f(3).
                                    strFuncion = strFuncion + "(" + parametros + ")";
                                    break;
                            }

                            if (strFuncion.Length > 0)
                            {
                                try
                                {
                                    // The scalar result is appended as text. A failing call, or a
                                    // null result whose ToString throws, lands in the catch and
                                    // appends the call text instead, such as "f(3)".
                                    strValor += dalM.ExecuteScalar("select dbo." + strFuncion).ToString();
                                    if (strValor.Equals(string.Empty))
                                    {
                                        blnResult = false;
                                        return string.Empty;
                                    }
                                    else
                                    {
                                        blnResult = true;
                                    }
                                }
                                catch (Exception)
                                {
                                    strValor += strFuncion; //escribe lo que pone le función
                                }
                            }

                            break;
                    }
                    if (finTexto)
                    {
                        break;
                    }
                    // Replace substitutes every identical occurrence of this tag at once, so a tag
                    // repeated in the text is evaluated only once.
                    strTexto = strTexto.Replace(strParam, strValor);
                }
                else
                {
                    break;
                }
                // The search restarts from the beginning because each replacement shifts
                // positions. A substituted value that itself contains <FUNC> is expanded again.
                pos = strTexto.IndexOf("<FUNC>", StringComparison.OrdinalIgnoreCase);
            }
            // A leading colon left after substitution is dropped.
            if (strTexto.StartsWith(":"))
            {
                strTexto = strTexto.Substring(1);
            }

            // blnResult is false only when a lookup produced an empty string. The caller then
            // loses the whole description, not just that tag.
            if (blnResult)
            {
                return strTexto;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Concatenates the expanded descriptions of this material in list order. A description
        /// that expands to "" adds nothing.
        /// </summary>
        private string PintarTexto(List<TextoPresto_DL> lstDescripciones, int? idMaterial)
        {
            string strDescripcion = string.Empty;
            string nuevaDescripcion = string.Empty;

            foreach (var item in lstDescripciones.Where(item => item.ID_Material == idMaterial).ToList())
            {
                string strTextA = item.Descripcion;
                // Each description is expanded separately, so a table row left open does not carry
                // from one description into the next.
                nuevaDescripcion = replaceFunctioninText(strTextA);
                if (nuevaDescripcion != string.Empty)
                {
                    strDescripcion += nuevaDescripcion;
                }
            }
            return strDescripcion;
        }


        #region "Pinchado sobre boton definicion Desde la ventana principal"
        /// <summary>
        /// Shows the same parameter panel instance again, so its state is kept across views.
        /// </summary>
        private void btnDefinicion_Click(object sender, EventArgs e)
        {

            this.btnDefinicion.Image = global::Drarevel.Properties.Resources.definicion_disabled;
            this.btnDefinicion.Enabled = false;

            this.btnEsquema.Image = global::Drarevel.Properties.Resources.esquema;
            this.btnEsquema.Enabled = true;
            this.btnPresupuesto.Image = global::Drarevel.Properties.Resources.presupuesto;
            this.btnPresupuesto.Enabled = true;

            btnMemoria.Image = global::Drarevel.Properties.Resources.memoria;
            btnMemoria.Enabled = true;

            btnEditorPlanos.Image = global::Drarevel.Properties.Resources.visor_disbled;
            btnEditorPlanos.Enabled = false;
            btnEditorPlanos.Visible = false;

            picIzquierda.Visible = false;
            picDerecha.Visible = false;
            btnImagenes.Visible = false;

            BotoneraPresupuestosVisibilidad(false);
            // Clear removes views without disposing them, so the cached schematic and budget views
            // can be shown again later.
            flowLayoutPanelDatos.Controls.Clear();
            // The panel shown is the one assigned by new or open.
            flowLayoutPanelDatos.Controls.Add(this.ParametrizacionProyecto);
        }
        #endregion "Pinchado sobre boton definicion Desde la ventana principal"

        #region "Métodos relativos al Grid gridPresupuestos"
        /// <summary>
        /// Each chapter row is followed by one row per necesidad of its materials. A necesidad
        /// already present in the grid, in any chapter, is skipped, so each appears once. The
        /// chapter's IMPORTE accumulates its rows: materials of 100 and 50 give 150. Empty input
        /// gives an empty list, not null.
        /// </summary>
        private BindingList<cGridPresupuestos> ConvertToGridPresupuestos(List<Presupuestos_UI> pListPresupuestosUI)
        {
            BindingList<cGridPresupuestos> lstBindingcGridPresupuestos = new BindingList<cGridPresupuestos>();
            if (pListPresupuestosUI == null || pListPresupuestosUI.Count.Equals(0))
            {
                return lstBindingcGridPresupuestos;
            }
            lstBindingcGridPresupuestos = new BindingList<cGridPresupuestos>();
            foreach (var item in pListPresupuestosUI)
            {
                cGridPresupuestos itemBindingcGridPresupuestos_Capitulo = new cGridPresupuestos(item);
                // Chapter rows start expanded, with the minus icon and the Visible state that
                // btnPresupuesto_Click reads.
                itemBindingcGridPresupuestos_Capitulo.ABRIRCERRAR = global::Drarevel.Properties.Resources.minus_icon;
                itemBindingcGridPresupuestos_Capitulo.EstadoFilaGrid = cGridPresupuestos.EstadoFilaGridEnum.Visible;
                lstBindingcGridPresupuestos.Add(itemBindingcGridPresupuestos_Capitulo);
                if (item.Materiales != null && item.Materiales.Count > 0)
                {
                    foreach (PresupuestoMaterial_UI itemPresupuestoMaterial in item.Materiales)
                    {
                        if (itemPresupuestoMaterial.LstMaterialNecesidadDL != null)
                        {
                            foreach (MaterialNecesidadDL itemMaterialNecesidadDL in itemPresupuestoMaterial.LstMaterialNecesidadDL)
                            {
                                if (lstBindingcGridPresupuestos.Where(itemGrid => itemGrid.ID_NECESIDAD == itemMaterialNecesidadDL.IdNecesidad).FirstOrDefault() == null)
                                {
                                    cGridPresupuestos itemBindingcGridPresupuestos_Material = new cGridPresupuestos(item, itemMaterialNecesidadDL.MaterialDL, itemMaterialNecesidadDL.NecesidadDL, itemPresupuestoMaterial.LstMaterialCaracteristicaDL); //Si no tiene Material Salta Excepción en la consulta al SP
                                    itemBindingcGridPresupuestos_Material.ABRIRCERRAR = null;
                                    // Both amounts start equal. DefinicionMaterialDesdePresupuesto
                                    // later resets IMPORTEORIGINAL to the edited IMPORTE.
                                    itemBindingcGridPresupuestos_Material.IMPORTEORIGINAL = itemPresupuestoMaterial.ImporteMaterialPresupuesto;
                                    itemBindingcGridPresupuestos_Material.IMPORTE = itemPresupuestoMaterial.ImporteMaterialPresupuesto;
                                    itemBindingcGridPresupuestos_Capitulo.IMPORTE += itemBindingcGridPresupuestos_Material.IMPORTE;
                                    if (itemMaterialNecesidadDL.MaterialesNoSustituiblesDL != null)
                                    {
                                        if (itemMaterialNecesidadDL.MaterialesNoSustituiblesDL.NoBorrar.HasValue)
                                        {
                                            // NoBorrar is copied only when the source has a value;
                                            // otherwise the row keeps what its constructor gave
                                            // it.
                                            itemBindingcGridPresupuestos_Material.NoBorrar = itemMaterialNecesidadDL.MaterialesNoSustituiblesDL.NoBorrar.Value;
                                        }
                                    }
                                    lstBindingcGridPresupuestos.Add(itemBindingcGridPresupuestos_Material);
                                }
                            }
                        }
                    }
                }
            }
            return lstBindingcGridPresupuestos;
        }




        /// <summary>
        /// Returns false, changing nothing, for a null row, an empty grid or a duplicate. Otherwise
        /// the row is inserted after the last row of its chapter, so that chapter must already have
        /// a row.
        /// </summary>
        private bool AddMaterialNecesidad(cGridPresupuestos pcGridPresupuestos)
        {
            bool blnResult = false;

            if (pcGridPresupuestos == null)
            {
                return blnResult;
            }

            if (BindingcGridPresupuestos == null || BindingcGridPresupuestos.Count.Equals(0))
            {
                return blnResult;
            }
            if (ExisteNecesidad(pcGridPresupuestos))
            {
                return blnResult;
            }
            blnResult = true;



            // The temporary table must hold the new material before the calculations read it.
            // EdificiosCalcular runs between the two Picas steps.
            materialesBL.InsertTempElementosMaterial(pcGridPresupuestos);
            entidadRelacionesQueryBL.PicasCalculos(Preferentes); //pasaremos la tabla de edificios añadida a los calculos principales.
            entidadRelacionesQueryBL.EdificiosCalcular(Preferentes);
            entidadRelacionesQueryBL.PicasCalculosPostMateriales(Preferentes);

            // Added rows are flagged so that OrdenAñadido can number them.
            pcGridPresupuestos.Añadido = true;

            // Counts earlier additions before this row joins the grid: with two already added, the
            // new one gets 3.
            pcGridPresupuestos.OrdenAñadido = BindingcGridPresupuestos.ToList().FindAll(item => item.Añadido).Count + 1;
            // For example, with rows C1, m, m, C2, m and a new row for chapter 1, index is 2 and
            // the row is inserted at 3, before C2. For chapter 2 the last row matches, so the row
            // is appended.
            int index = BindingcGridPresupuestos.IndexOf(BindingcGridPresupuestos.Where(item => item.IDCAPITULO == pcGridPresupuestos.IDCAPITULO).Last());
            if (index + 1 == BindingcGridPresupuestos.Count)
            {
                BindingcGridPresupuestos.Add(pcGridPresupuestos);
                return blnResult;
            }
            BindingcGridPresupuestos.Insert(index + 1, pcGridPresupuestos);
            return blnResult;
        }

        /// <summary>
        /// A duplicate has the same chapter, material and necesidad.
        /// </summary>
        private bool ExisteNecesidad(cGridPresupuestos pcGridPresupuestos)
        {
            bool blnResult = false;
            if (BindingcGridPresupuestos.Where(item => item.IDCAPITULO == pcGridPresupuestos.IDCAPITULO &&
                                                                item.ID_MATERIAL == pcGridPresupuestos.ID_MATERIAL &&
                                                                item.ID_NECESIDAD == pcGridPresupuestos.ID_NECESIDAD).Count() > 0)
            {
                blnResult = true;
            }
            return blnResult;
        }

        /// <summary>
        /// Consta_De runs before SetControls. Nothing happens while no schematic exists.
        /// </summary>
        private void ActualizarEsquemaUI()
        {

            if (_esquema != null)
            {
                _esquema.CGridPresupuestos = BindingcGridPresupuestos; //Actualizar datos
                _esquema.Consta_De();
                _esquema.SetControls(); //obtener datos y ActualizarEsquemaUI
                // Arrow states are recomputed last, after the controls reflect the new data.
                _esquema.InicializarArrowsState();
            }
        }

        private void EliminarMaterial(cGridPresupuestos pMaterialBorrado)
        {
            // Schematic data is recomputed for the remaining materials before the view is told
            // which row went away.
            ActualizarEsquemasMaterialesPresupuesto();
            if (_esquema != null)
            {
                _esquema.setEdificiosVisibles(pMaterialBorrado);
            }

            ActualizarEsquemaUI();
        }

        #endregion "Métodos relativos al Grid gridPresupuestos"

        /// <summary>
        /// While the project is unchanged, existing drawings are reused. One entry per file found
        /// goes into lstPadresEstructura, so the count checked below equals the number of files.
        /// </summary>
        private void btnEditorPlanos_Click(object sender, EventArgs e)
        {
            List<string> lstFicherosCAD = new List<string>();
            lstPadresEstructura.Clear();
            if (!Global.proyectoCambiado)
            {
                // The folder is built from lblNumero.Text, which shows the current project id.
                // Only top-level files are reused.
                foreach (var file in System.IO.Directory.GetFiles(Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + lblNumero.Text), "proyecto*.dxf", SearchOption.TopDirectoryOnly))
                {
                    lstFicherosCAD.Add(file);
                    lstPadresEstructura.Add(1);
                }
            }


            if (lstFicherosCAD.Count == 0)
            {
                // errores is this control's own log buffer, separate from the calculation
                // object's.
                errores.Clear();

                if (Program.logApp)
                {
                    errores.Append("// Calculo Reglas Planos" + Environment.NewLine);
                }
                this.Cursor = Cursors.WaitCursor;
                Global.process.PriorityClass = ProcessPriorityClass.High;
                entidadRelacionesQueryBL.errores.Clear();
                // Plans are computed for the materials of the grid before the structure is built
                // from them.
                entidadRelacionesQueryBL.ObtenerPlanosDeMateriales(MaterialesDelPresupuesto, Preferentes);
                if (Program.logApp)
                {
                    errores.Append(entidadRelacionesQueryBL.errores.ToString());
                    entidadRelacionesQueryBL.errores.Clear();
                }
                // Connections are loaded with the _preferentes field, which is the value behind
                // Preferentes.
                _lstConectaCon = materialesBL.Conecta_con(_preferentes);
                lstPadresEstructura.Clear();
                lstEstructura.Clear();

                // Each parent necesidad whose material has a main plan (PlanoCaracteristica false)
                // becomes a root, and each root gets its own file. Its characteristic plans go
                // into a second entry whose id equals id_padre.
                foreach (var NecesidadPadre in panelEsquema._lstConstaDe.Select(x => x.NecesidadPadre).Distinct())
                {
                    if (panelEsquema._lstConstaDe.Where(x => x.NecesidadHija != NecesidadPadre).First() != null)
                    {
                        if (!lstPadresEstructura.Contains(NecesidadPadre))
                        {
                            // Only materials of this necesidad with at least one main plan
                            // qualify, and the first of them supplies the plan list.
                            var lst = MaterialesDelPresupuesto.Where(m => m.ID_NecesidadMaterial == NecesidadPadre && m.PlanosDL != null && m.PlanosDL.FindIndex(x => x.PlanoCaracteristica == false) != -1);
                            if (lst.Count() > 0)
                            {
                                lstPadresEstructura.Add(NecesidadPadre);
                                var lstPlanosDL = lst.First().PlanosDL;
                                lstEstructura.Add(new EstructuraMateriales(NecesidadPadre, -1, lstPlanosDL));
                                // A list of one plan holds only the main plan, so no
                                // characteristic entry is made.
                                if (lstPlanosDL.Count > 1)
                                {
                                    List<PlanoDL> listPlanoDL = new List<PlanoDL>();

                                    for (int i = 0; i < lstPlanosDL.Count; i++)
                                    {
                                        if (lstPlanosDL[i].PlanoCaracteristica == true)
                                        {
                                            // Characteristic plans are copied into new PlanoDL
                                            // objects, but listPuntos still points to the same
                                            // list as the source plan.
                                            var p = new PlanoDL();
                                            p.ID = lstPlanosDL[i].ID;
                                            p.ID_Material = lstPlanosDL[i].ID_Material;
                                            p.listPuntos = lstPlanosDL[i].listPuntos;
                                            p.Nombre = lstPlanosDL[i].Nombre;
                                            p.PlanoCaracteristica = lstPlanosDL[i].PlanoCaracteristica;
                                            p.PuntoInsercion = lstPlanosDL[i].PuntoInsercion;
                                            listPlanoDL.Add(p);

                                        }
                                    }
                                    lstEstructura.Add(new EstructuraMateriales(NecesidadPadre, NecesidadPadre, listPlanoDL));
                                }

                            }
                            else
                            {
                                // The parent is skipped. The message is appended even when logging
                                // is off, but it reaches the log only when logging is on.
                                errores.Append("    Necesidad Padre " + NecesidadPadre.ToString() + " sin plano" + Environment.NewLine);
                            }
                        }
                    }
                }

                // When no root has a plan, the log is flushed, priority and cursor are restored,
                // and nothing is opened.
                if (lstPadresEstructura.Count == 0)
                {
                    if (Program.logApp)
                    {
                        if (errores.Length > 0)
                        {
                            Log.Escribir(errores.ToString());
                            errores.Clear();
                        }
                    }
                    Global.process.PriorityClass = ProcessPriorityClass.Normal;
                    this.Cursor = Cursors.Arrow;

                    añadirVentanaAviso(Mensajes.Diccionario["EdificioSinPlano"]);

                    return;
                }

                // Children that are not roots themselves are placed under their parent, using the
                // plans of the first matching material.
                foreach (var consta in panelEsquema._lstConstaDe)
                {
                    // Children that are roots themselves are skipped, because each root gets its
                    // own file.
                    if (!lstPadresEstructura.Contains(consta.NecesidadHija))
                    {
                        var l = MaterialesDelPresupuesto.Where(m => m.PlanosDL != null && m.ID_NecesidadMaterial == consta.NecesidadHija);
                        if (l.Any())
                        {
                            // A child listed under several parents gets one entry per parent.
                            lstEstructura.Add(new EstructuraMateriales(consta.NecesidadHija, consta.NecesidadPadre, l.First().PlanosDL));
                        }
                    }
                }

                if (Program.logApp)
                {
                    errores.Append("Necesidad (padre, hija)" + Environment.NewLine);
                    lstEstructura.ForEach(x => errores.Append("          (" + x.id_padre + ", " + x.id + ") " + Environment.NewLine));

                    errores.Append(Environment.NewLine + "// Conecta_Con" + Environment.NewLine + "Id_necesidad1, Punto1, Id_necesidad2, Punto2" + Environment.NewLine);
                    _lstConectaCon.ForEach(x => errores.Append(x.Id_necesidad1 + ", " + x.Punto1 + ", " + x.Id_necesidad2 + ", " + x.Punto2 + Environment.NewLine));
                }

                // Files are numbered from 1 in the order the roots were found.
                int id_files = 1;
                foreach (var item in lstPadresEstructura)
                {
                    // A locked target adds an empty path to the list.
                    lstFicherosCAD.Add(GenerarFicheroCad(item, id_files));
                    id_files++;
                }
                if (Program.logApp)
                {
                    if (errores.Length > 0)
                    {
                        Log.Escribir(errores.ToString());
                        errores.Clear();
                    }
                }
                Global.process.PriorityClass = ProcessPriorityClass.Normal;
                this.Cursor = Cursors.Arrow;
            }
            // A single building opens its file directly, provided it is not locked. Several
            // buildings show a selection dialog instead.
            if (lstPadresEstructura.Count == 1)
            {//solo un edificio
                if (lstFicherosCAD[0].Length > 0 && !Helper.FileIsLocked(lstFicherosCAD[0], FileAccess.Write))
                {

                    try
                    {
                        // Process.Start opens the drawing with the program the system associates
                        // with its extension.
                        System.Diagnostics.Process.Start(lstFicherosCAD[0]);
                    }
                    catch (Exception ex)
                    {
                        VentanaFallo v = new VentanaFallo(ex.Message);
                        v.ShowDialog(this);
                    }
                }
            }
            else
            {//elegir edificio
                // The selection dialog gets every path, including the empty ones from locked
                // targets.
                SeleccionarPlano v = new SeleccionarPlano(lstFicherosCAD);
                v.ShowDialog(this);
            }

        }

        /// <summary>
        /// The first plan of the root entry is the template into which every plan of this building
        /// is inserted. Returns the written path, or "" when the target file is locked.
        /// </summary>
        private string GenerarFicheroCad(int id_padre, int id_file)
        {
            // The root entry is the first one added for this id and holds the full plan list.
            // First() throws when no entry has the id.
            PlanoDL plano1 = lstEstructura.Where(x => x.id == id_padre).First().planoDL.First();

            if (Program.logApp)
            {
                errores.Append(Environment.NewLine + "// Generar fichero CAD " + Environment.NewLine);
            }
            if (plano1 == null)
            {
                errores.Append("- Error: No existe material plantilla" + Environment.NewLine);
                return "";
            }
            errores.Append("Material: (" + plano1.ID_Material + ") " + plano1.Nombre + Environment.NewLine);

            string folderProyecto = DirPathProyecto;
            // Plan template files come from the Planos folder under the common application data
            // folder.
            string pathPlanos = Path.Combine(Global.commonApplicationData, ConfigurationManager.AppSettings["Planos"]) + Path.DirectorySeparatorChar;
            string file1 = plano1.Nombre;

            CADDXF planoDxf1 = new CADDXF(pathPlanos, file1);
            planoDxf1.read();

            List<Elemento> lstElementosInsertados = new List<Elemento>();

            // The entries drawn here hang from this root: its characteristic entry, whose id
            // equals id_padre, and its children. The root entry itself has id_padre -1 and serves
            // only as the template.
            foreach (var estr in lstEstructura.Where(x => x.id_padre == id_padre))
            {
                CADDXF planoDxf = null;
                // Characteristic plans of the root itself are placed directly on the template.
                if (estr.id_padre == estr.id)
                {
                    planoDxf = planoDxf1;
                }

                Elemento e = null;
                foreach (var m in estr.planoDL)
                {
                    if (m.PuntoInsercion != null)
                    {
                        var elemento = new Elemento(m.ID_Material, m.Nombre, m.PuntoInsercion, 0);
                        elemento.id_necesidad = estr.id;
                        CADDXF planoDxf2 = new CADDXF(pathPlanos, elemento.materialFileName);
                        planoDxf2.read();
                        // The name joins the necesidad and material ids, so necesidad 12 with
                        // material 340 gives "12_340".
                        planoDxf2.materialSurName = estr.id + "_" + m.ID_Material;
                        // For a main plan, its outgoing connections are resolved, its connection
                        // points are registered with their coordinates, and then it is inserted.
                        // Once inserted, it becomes the reference for the characteristic plans
                        // that follow in the same entry.
                        if (m.PlanoCaracteristica == false)
                        {
                            if (Program.logApp)
                            {
                                errores.Append("Material: (" + m.ID_Material + ") " + m.Nombre + " Punto Insercion: " + m.PuntoInsercion + Environment.NewLine);
                            }
                            // Each connection from this necesidad to another entry of the same
                            // root records the target's main plan, its insertion point and the two
                            // point names.
                            foreach (var conecta in _lstConectaCon.Where(x => x.Id_necesidad1 == estr.id))
                            {
                                var m1 = lstEstructura.Where(em => em.id == conecta.Id_necesidad2 && em.id_padre == id_padre && em.planoDL != null).ToList();
                                if (m1 != null && m1.Count() > 0)
                                {
                                    var pFirst = m1.First();
                                    var p1 = pFirst.planoDL.Where(p => p.PlanoCaracteristica == false).FirstOrDefault();
                                    if (p1 != null)
                                    {
                                        elemento.listConexionMateriales.Add(new ConexionMateriales(p1.ID_Material, conecta.Id_necesidad2, conecta.Punto1, conecta.Punto2, p1.PuntoInsercion));
                                    }
                                }
                            }
                            // Exit coordinates are read from this material's own plan.
                            foreach (var conexion in elemento.listConexionMateriales)
                            {
                                planoDxf2.getCoordenadas(conexion.puntoSalida, ref conexion.coordPuntoSalida);
                            }
                            // Points named by outgoing and incoming connections are added to this
                            // plan's point list once each, with coordinates read from the plan.
                            // The line-drawing step later looks entry points up in that list.
                            foreach (var conexion in _lstConectaCon.Where(x => x.Id_necesidad1 == estr.id))
                            {
                                if (!m.listPuntos.Exists(x => x.nombre == conexion.Punto1))
                                {
                                    NorveVia.Punto p = new NorveVia.Punto(conexion.Punto1);
                                    m.listPuntos.Add(p);
                                    planoDxf2.getCoordenadas(conexion.Punto1, ref p.coordenada);
                                }
                            }
                            foreach (var conexion in _lstConectaCon.Where(x => x.Id_necesidad2 == estr.id))
                            {
                                if (!m.listPuntos.Exists(x => x.nombre == conexion.Punto2))
                                {
                                    NorveVia.Punto p = new NorveVia.Punto(conexion.Punto2);
                                    m.listPuntos.Add(p);
                                    planoDxf2.getCoordenadas(conexion.Punto2, ref p.coordenada);
                                }
                            }
                            bool blnInsertado = false;
                            // The template returns the placed coordinates, which child plans and
                            // connection lines then use as their base.
                            elemento.coordInsercion = planoDxf1.insertMaterialAllEntities(ref planoDxf2, elemento.puntoInsercion, elemento.coordInsercion, elemento.xOffset, 0, ref blnInsertado);
                            if (blnInsertado)
                            {
                                lstElementosInsertados.Add(elemento);
                                planoDxf = planoDxf2;
                                e = elemento;
                            }
                        }
                        else

                        if (planoDxf != null)
                        {
                            if (Program.logApp)
                            {
                                errores.Append("           " + m.Nombre + " Punto Insercion: " + m.PuntoInsercion + Environment.NewLine);
                            }
                            // A characteristic plan is only placed once a reference exists: the
                            // template for a root, or the last inserted main plan for a child. It
                            // takes the reference's width.
                            planoDxf2.width = planoDxf.width;
                            if (estr.id_padre == estr.id)
                            {
                                elemento.puntoInsercion = m.PuntoInsercion;
                                bool blnInsertado = false;
                                elemento.coordInsercion = planoDxf1.insertMaterialAllEntities(ref planoDxf2, elemento.puntoInsercion, elemento.coordInsercion, elemento.xOffset, 0, ref blnInsertado);
                            }
                            else
                            {
                                // For a child, the point is read from the reference plan and
                                // shifted by that plan's insertion. A point at (10, 5) under a
                                // plan inserted at (200, 100) lands at (210, 105).
                                planoDxf.getCoordenadas(elemento.puntoInsercion, ref elemento.coordInsercion);
                                elemento.coordInsercion.X += e.coordInsercion.X;
                                elemento.coordInsercion.Y += e.coordInsercion.Y;
                                bool blnInsertado = false;
                                elemento.coordInsercion = planoDxf1.insertMaterialAllEntities(ref planoDxf2, elemento.puntoInsercion, elemento.coordInsercion, elemento.xOffset, 1, ref blnInsertado);
                                if (blnInsertado)
                                {
                                    lstElementosInsertados.Add(elemento);
                                }
                            }
                        }
                    }
                    if (Program.logApp)
                    {
                        // The template's error text is moved into the log after each plan.
                        errores.Append(planoDxf1.errores.ToString());
                        planoDxf1.errores.Clear();
                    }


                }//fin foreach materiales
            }

            // Connection lines get decreasing offsets of -150, -250, -350 and so on, so that
            // successive lines do not overlap.
            int xOffsetConexiones = -150;
            for (int i = 0; i < lstElementosInsertados.Count; i++)
            {
                var elemento1 = lstElementosInsertados[i];

                foreach (var conexion in elemento1.listConexionMateriales)
                {
                    // The target must be an inserted element with the same material, necesidad,
                    // parent and insertion point that the connection names.
                    Elemento itemElementoPadre = lstElementosInsertados.Where(
                        x => x.idMaterial == conexion.id_materialDestino && x.id_necesidad == conexion.id_necesidadDestino &&
                        x.id_necesidadPadre == elemento1.id_necesidadPadre && x.puntoInsercion == conexion.puntoInsercionDestino).FirstOrDefault();
                    if (itemElementoPadre != null)
                    {
                        // The target's main plan supplies the entry point coordinates recorded
                        // when that plan was processed. First() requires that point to be in its
                        // list.
                        PlanoDL pl = lstEstructura.Where(
                            m => m.id == conexion.id_necesidadDestino &&
                            m.id_padre == id_padre && m.planoDL != null).ToList().
                            First().planoDL.Where(p => p.PlanoCaracteristica == false).ToList().First();

                        conexion.coordPuntoEntradaMaterialDestino = pl.listPuntos.Where(x => x.nombre == conexion.puntoEntradaMaterialDestino).First().coordenada;
                        planoDxf1.insertConnection(elemento1.coordInsercion,//coordenadasMaterial
                            conexion.coordPuntoSalida,//coordenadasMaterialSalida
                            itemElementoPadre.coordInsercion, //coordenadasMaterialEntrada
                            conexion.coordPuntoEntradaMaterialDestino,//coordenadasMaterialEntradaDestino
                            xOffsetConexiones);
                        xOffsetConexiones -= 100;
                    }
                }
            }
            planoDxf1.EntitieResetCoord();
            // The name joins NombreFichero, the project id and the file number with underscores,
            // so the second file of project 12 ends in "_12_2.dxf".
            string file_dxf = ConfigurationManager.AppSettings["NombreFichero"] + "_" + Global.idProyectoActual + "_" + id_file + ".dxf";
            string path = Path.Combine(folderProyecto, file_dxf);

            // The lock is checked only after all drawing work, so a locked file discards that work
            // and returns "".
            if (Helper.FileIsLocked(path, FileAccess.Write))
            {
                añadirVentanaAviso("Error: El fichero " + file_dxf + " está en uso");
                return "";
            }
            planoDxf1.write(folderProyecto, file_dxf);
            file_dxf = Path.Combine(folderProyecto, file_dxf);
            if (Program.logApp)
            {
                errores.Append("Fichero Cad (DXF): " + path + Environment.NewLine);
            }
            return file_dxf;
        }


        private void ActualizarEsquemasMaterialesPresupuesto()
        {
            // Recomputes schematic data from every material row of the grid.
            entidadRelacionesQueryBL.ObtenerEsquemasDeMateriales(MaterialesDelPresupuesto, Preferentes);
        }

        private void ActualizarImporteMaterialesPresupuesto()
        {
            // Passes null as the third argument, unlike the single-material variant below, which
            // passes MaterialesPresupuesto.
            entidadRelacionesQueryBL.ObtenerImportesDeMateriales(MaterialesDelPresupuesto, Preferentes, null);//Crea el nuevo presupuesto_ui
        }

        private void ActualizarImporteMaterialPresupuesto(List<MaterialDL> materialesDelPresupuesto)
        {
            entidadRelacionesQueryBL.ObtenerImportesDeMateriales(materialesDelPresupuesto, Preferentes, MaterialesPresupuesto);//Calcular solo el material seleccionado
        }

        /// <summary>
        /// Leaving read-only mode requires building again, which discards the schematic and budget
        /// edits.
        /// </summary>
        private void btnEditar_Click(object sender, EventArgs e)
        {
            VentanaConfirmacion ventana = new VentanaConfirmacion("Al Editar un proyecto de versión inferior a la actual deberá Construir de nuevo, perdiendo los cambios en Esquema y Presupuesto,  además los resultados y/o precios pueden cambiar." + Environment.NewLine + "¿Esta seguro de Editar?" + Environment.NewLine, "Nota: El proyecto se mantendrá original mientras no se guarde");
            if (ventana.ShowDialog(this) == DialogResult.OK)
            {
                Parent.Text = "Amikit.NET";
                // Reuses the parameter change handler to show build and hide the result views.
                _parametrizacionProyecto_Cambio_Parametrización(sender, e);
                _parametrizacionProyecto.parametrosDataGrid.ReadOnly = false;
                this.btnEditar.Visible = false;
                btnConstruir.Image = global::Drarevel.Properties.Resources.construir;
                btnConstruir.Enabled = true;
                // In the editing state, the next successful build keeps btnEditar hidden.
                Global.proyectoEstado = EstadoProyecto.editando;
            }
        }

        /// <summary>
        /// panelEsquema exists once the schematic view has been opened, and these buttons are shown
        /// only there.
        /// </summary>
        private void btnIzquierda_Click(object sender, EventArgs e)
        {
            panelEsquema.Mover(PanelEsquema.MoverEnum.Izquierda);
        }

        private void btnDerecha_Click(object sender, EventArgs e)
        {
            panelEsquema.Mover(PanelEsquema.MoverEnum.Derecha);
        }

        private void btnImagenes_Click(object sender, EventArgs e)
        {
            // Forwards to the panel's own image handler.
            panelEsquema.btnImagenes_Click(null, null);
        }

        private void linkLabelAcercaDe_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            VentanaAcercaDe ventana = new VentanaAcercaDe();
            ventana.ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            // components holds only the tooltip and context menu. base.Dispose releases the child
            // controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a five-row table holding the logos (50 px), the toolbar (50 px), the
        /// project header (35 px), the content area taking the remaining height, and the footer (30
        /// px). Every button's click handler is wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefinicionProyecto));
            this.tableLayoutPanelProyecto = new System.Windows.Forms.TableLayoutPanel();
            this.panelProyecto = new System.Windows.Forms.Panel();
            this.lblFecha = new System.Windows.Forms.Label();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.txtTituloProyecto = new System.Windows.Forms.TextBox();
            this.lblNumero = new System.Windows.Forms.Label();
            this.lblProyecto = new System.Windows.Forms.Label();
            this.splitContainerLogos = new System.Windows.Forms.SplitContainer();
            this.pictureBoxAmikit = new System.Windows.Forms.PictureBox();
            this.pictureBoxIxrato = new System.Windows.Forms.PictureBox();
            this.panelBotones = new System.Windows.Forms.Panel();
            this.btnEditar = new System.Windows.Forms.PictureBox();
            this.btnImagenes = new System.Windows.Forms.PictureBox();
            this.picDerecha = new System.Windows.Forms.PictureBox();
            this.picIzquierda = new System.Windows.Forms.PictureBox();
            this.btnEditorPlanos = new System.Windows.Forms.PictureBox();
            this.btnDefinicion = new System.Windows.Forms.PictureBox();
            this.btnGenerarBC3 = new System.Windows.Forms.PictureBox();
            this.btnHojaDatos = new System.Windows.Forms.PictureBox();
            this.btnDefinicionMaterialPresupuesto = new System.Windows.Forms.PictureBox();
            this.btnEliminarNecesidad = new System.Windows.Forms.PictureBox();
            this.btnAñadirMaterial = new System.Windows.Forms.PictureBox();
            this.btnEliminarCapitulo = new System.Windows.Forms.PictureBox();
            this.btnPresupuesto = new System.Windows.Forms.PictureBox();
            this.btnSalir = new System.Windows.Forms.PictureBox();
            this.btnGuardar = new System.Windows.Forms.PictureBox();
            this.btnMemoria = new System.Windows.Forms.PictureBox();
            this.btnSustituirMaterialDisabled = new System.Windows.Forms.PictureBox();
            this.btnEsquema = new System.Windows.Forms.PictureBox();
            this.btnAyuda = new System.Windows.Forms.PictureBox();
            this.btnConstruir = new System.Windows.Forms.PictureBox();
            this.btnCerrar = new System.Windows.Forms.PictureBox();
            this.btnAbrir = new System.Windows.Forms.PictureBox();
            this.btnNuevo = new System.Windows.Forms.PictureBox();
            this.flowLayoutPanelDatos = new System.Windows.Forms.Panel();
            this.panelFooter = new System.Windows.Forms.Panel();
            this.linkLabelAcercaDe = new System.Windows.Forms.LinkLabel();
            this.picFooter = new System.Windows.Forms.PictureBox();
            this.toolTipDefinicion = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tableLayoutPanelProyecto.SuspendLayout();
            this.panelProyecto.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLogos)).BeginInit();
            this.splitContainerLogos.Panel1.SuspendLayout();
            this.splitContainerLogos.Panel2.SuspendLayout();
            this.splitContainerLogos.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAmikit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIxrato)).BeginInit();
            this.panelBotones.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnEditar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnImagenes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDerecha)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIzquierda)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEditorPlanos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDefinicion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnGenerarBC3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnHojaDatos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDefinicionMaterialPresupuesto)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEliminarNecesidad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnAñadirMaterial)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEliminarCapitulo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPresupuesto)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSalir)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnGuardar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnMemoria)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSustituirMaterialDisabled)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEsquema)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnAyuda)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnConstruir)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCerrar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnAbrir)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnNuevo)).BeginInit();
            this.panelFooter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFooter)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelProyecto
            // 
            this.tableLayoutPanelProyecto.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanelProyecto.ColumnCount = 1;
            this.tableLayoutPanelProyecto.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelProyecto.Controls.Add(this.panelProyecto, 0, 2);
            this.tableLayoutPanelProyecto.Controls.Add(this.splitContainerLogos, 0, 0);
            this.tableLayoutPanelProyecto.Controls.Add(this.panelBotones, 0, 1);
            this.tableLayoutPanelProyecto.Controls.Add(this.flowLayoutPanelDatos, 0, 3);
            this.tableLayoutPanelProyecto.Controls.Add(this.panelFooter, 0, 4);
            this.tableLayoutPanelProyecto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelProyecto.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelProyecto.Name = "tableLayoutPanelProyecto";
            this.tableLayoutPanelProyecto.RowCount = 5;
            this.tableLayoutPanelProyecto.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanelProyecto.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanelProyecto.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanelProyecto.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelProyecto.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelProyecto.Size = new System.Drawing.Size(1235, 700);
            this.tableLayoutPanelProyecto.TabIndex = 0;
            // 
            // panelProyecto
            // 
            this.panelProyecto.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(51)))), ((int)(((byte)(204)))));
            this.panelProyecto.Controls.Add(this.lblFecha);
            this.panelProyecto.Controls.Add(this.lblTitulo);
            this.panelProyecto.Controls.Add(this.txtTituloProyecto);
            this.panelProyecto.Controls.Add(this.lblNumero);
            this.panelProyecto.Controls.Add(this.lblProyecto);
            this.panelProyecto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelProyecto.Location = new System.Drawing.Point(0, 100);
            this.panelProyecto.Margin = new System.Windows.Forms.Padding(0);
            this.panelProyecto.Name = "panelProyecto";
            this.panelProyecto.Size = new System.Drawing.Size(1235, 35);
            this.panelProyecto.TabIndex = 0;
            // 
            // lblFecha
            // 
            this.lblFecha.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFecha.AutoSize = true;
            this.lblFecha.Font = new System.Drawing.Font("Titillium Web", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFecha.ForeColor = System.Drawing.SystemColors.Window;
            this.lblFecha.Location = new System.Drawing.Point(408, 9);
            this.lblFecha.Name = "lblFecha";
            this.lblFecha.Size = new System.Drawing.Size(67, 24);
            this.lblFecha.TabIndex = 7;
            this.lblFecha.Text = "lblFecha";
            this.lblFecha.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTitulo
            // 
            this.lblTitulo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.BackColor = System.Drawing.Color.Transparent;
            this.lblTitulo.Font = new System.Drawing.Font("Titillium Web", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitulo.ForeColor = System.Drawing.SystemColors.Window;
            this.lblTitulo.Location = new System.Drawing.Point(620, 9);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(145, 24);
            this.lblTitulo.TabIndex = 6;
            this.lblTitulo.Text = "Título del proyecto:";
            // 
            // txtTituloProyecto
            // 
            this.txtTituloProyecto.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTituloProyecto.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtTituloProyecto.Font = new System.Drawing.Font("Titillium Web", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTituloProyecto.Location = new System.Drawing.Point(782, 8);
            this.txtTituloProyecto.Name = "txtTituloProyecto";
            this.txtTituloProyecto.Size = new System.Drawing.Size(440, 25);
            this.txtTituloProyecto.TabIndex = 5;
            this.txtTituloProyecto.TextChanged += new System.EventHandler(this.txtTituloProyecto_TextChanged);
            // 
            // lblNumero
            // 
            this.lblNumero.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNumero.AutoSize = true;
            this.lblNumero.Font = new System.Drawing.Font("Titillium Web", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumero.ForeColor = System.Drawing.Color.LawnGreen;
            this.lblNumero.Location = new System.Drawing.Point(151, 9);
            this.lblNumero.Name = "lblNumero";
            this.lblNumero.Size = new System.Drawing.Size(100, 24);
            this.lblNumero.TabIndex = 2;
            this.lblNumero.Text = "lblNProyecto";
            this.lblNumero.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblProyecto
            // 
            this.lblProyecto.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProyecto.AutoSize = true;
            this.lblProyecto.BackColor = System.Drawing.Color.Transparent;
            this.lblProyecto.Font = new System.Drawing.Font("Titillium Web", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProyecto.ForeColor = System.Drawing.SystemColors.Window;
            this.lblProyecto.Location = new System.Drawing.Point(17, 9);
            this.lblProyecto.Name = "lblProyecto";
            this.lblProyecto.Size = new System.Drawing.Size(119, 24);
            this.lblProyecto.TabIndex = 1;
            this.lblProyecto.Text = "Nº de proyecto:";
            // 
            // splitContainerLogos
            // 
            this.splitContainerLogos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerLogos.Enabled = false;
            this.splitContainerLogos.Location = new System.Drawing.Point(3, 3);
            this.splitContainerLogos.Name = "splitContainerLogos";
            // 
            // splitContainerLogos.Panel1
            // 
            this.splitContainerLogos.Panel1.Controls.Add(this.pictureBoxAmikit);
            // 
            // splitContainerLogos.Panel2
            // 
            this.splitContainerLogos.Panel2.Controls.Add(this.pictureBoxIxrato);
            this.splitContainerLogos.Size = new System.Drawing.Size(1229, 44);
            this.splitContainerLogos.SplitterDistance = 604;
            this.splitContainerLogos.TabIndex = 2;
            // 
            // pictureBoxAmikit
            // 
            this.pictureBoxAmikit.BackgroundImage = global::Drarevel.Properties.Resources.amikit;
            this.pictureBoxAmikit.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBoxAmikit.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBoxAmikit.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxAmikit.Name = "pictureBoxAmikit";
            this.pictureBoxAmikit.Size = new System.Drawing.Size(160, 44);
            this.pictureBoxAmikit.TabIndex = 0;
            this.pictureBoxAmikit.TabStop = false;
            // 
            // pictureBoxIxrato
            // 
            this.pictureBoxIxrato.BackgroundImage = global::Drarevel.Properties.Resources.logo;
            this.pictureBoxIxrato.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBoxIxrato.Dock = System.Windows.Forms.DockStyle.Right;
            this.pictureBoxIxrato.Location = new System.Drawing.Point(434, 0);
            this.pictureBoxIxrato.Name = "pictureBoxIxrato";
            this.pictureBoxIxrato.Size = new System.Drawing.Size(187, 44);
            this.pictureBoxIxrato.TabIndex = 0;
            this.pictureBoxIxrato.TabStop = false;
            // 
            // panelBotones
            // 
            this.panelBotones.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(215)))), ((int)(((byte)(227)))));
            this.panelBotones.Controls.Add(this.btnEditar);
            this.panelBotones.Controls.Add(this.btnImagenes);
            this.panelBotones.Controls.Add(this.picDerecha);
            this.panelBotones.Controls.Add(this.picIzquierda);
            this.panelBotones.Controls.Add(this.btnEditorPlanos);
            this.panelBotones.Controls.Add(this.btnDefinicion);
            this.panelBotones.Controls.Add(this.btnGenerarBC3);
            this.panelBotones.Controls.Add(this.btnHojaDatos);
            this.panelBotones.Controls.Add(this.btnDefinicionMaterialPresupuesto);
            this.panelBotones.Controls.Add(this.btnEliminarNecesidad);
            this.panelBotones.Controls.Add(this.btnAñadirMaterial);
            this.panelBotones.Controls.Add(this.btnEliminarCapitulo);
            this.panelBotones.Controls.Add(this.btnPresupuesto);
            this.panelBotones.Controls.Add(this.btnSalir);
            this.panelBotones.Controls.Add(this.btnGuardar);
            this.panelBotones.Controls.Add(this.btnMemoria);
            this.panelBotones.Controls.Add(this.btnSustituirMaterialDisabled);
            this.panelBotones.Controls.Add(this.btnEsquema);
            this.panelBotones.Controls.Add(this.btnAyuda);
            this.panelBotones.Controls.Add(this.btnConstruir);
            this.panelBotones.Controls.Add(this.btnCerrar);
            this.panelBotones.Controls.Add(this.btnAbrir);
            this.panelBotones.Controls.Add(this.btnNuevo);
            this.panelBotones.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBotones.Font = new System.Drawing.Font("Titillium Web", 8.25F);
            this.panelBotones.Location = new System.Drawing.Point(0, 50);
            this.panelBotones.Margin = new System.Windows.Forms.Padding(0);
            this.panelBotones.Name = "panelBotones";
            this.panelBotones.Size = new System.Drawing.Size(1235, 50);
            this.panelBotones.TabIndex = 3;
            // 
            // btnEditar
            // 
            this.btnEditar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEditar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnEditar.Image = ((System.Drawing.Image)(resources.GetObject("btnEditar.Image")));
            this.btnEditar.Location = new System.Drawing.Point(242, 4);
            this.btnEditar.Name = "btnEditar";
            this.btnEditar.Size = new System.Drawing.Size(40, 41);
            this.btnEditar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnEditar.TabIndex = 29;
            this.btnEditar.TabStop = false;
            this.btnEditar.Visible = false;
            this.btnEditar.Click += new System.EventHandler(this.btnEditar_Click);
            // 
            // btnImagenes
            // 
            this.btnImagenes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnImagenes.Image = global::Drarevel.Properties.Resources.esquema2;
            this.btnImagenes.InitialImage = null;
            this.btnImagenes.Location = new System.Drawing.Point(832, 3);
            this.btnImagenes.Margin = new System.Windows.Forms.Padding(0);
            this.btnImagenes.Name = "btnImagenes";
            this.btnImagenes.Size = new System.Drawing.Size(40, 41);
            this.btnImagenes.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnImagenes.TabIndex = 28;
            this.btnImagenes.TabStop = false;
            this.btnImagenes.Visible = false;
            this.btnImagenes.Click += new System.EventHandler(this.btnImagenes_Click);
            // 
            // picDerecha
            // 
            this.picDerecha.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.picDerecha.Enabled = false;
            this.picDerecha.Image = global::Drarevel.Properties.Resources.icon_derecha_disabled;
            this.picDerecha.Location = new System.Drawing.Point(787, 3);
            this.picDerecha.Margin = new System.Windows.Forms.Padding(0);
            this.picDerecha.Name = "picDerecha";
            this.picDerecha.Size = new System.Drawing.Size(40, 41);
            this.picDerecha.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picDerecha.TabIndex = 27;
            this.picDerecha.TabStop = false;
            this.picDerecha.Visible = false;
            this.picDerecha.Click += new System.EventHandler(this.btnDerecha_Click);
            // 
            // picIzquierda
            // 
            this.picIzquierda.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.picIzquierda.Enabled = false;
            this.picIzquierda.Image = global::Drarevel.Properties.Resources.icon_izquierda_disabled;
            this.picIzquierda.Location = new System.Drawing.Point(740, 4);
            this.picIzquierda.Margin = new System.Windows.Forms.Padding(0);
            this.picIzquierda.Name = "picIzquierda";
            this.picIzquierda.Size = new System.Drawing.Size(40, 41);
            this.picIzquierda.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picIzquierda.TabIndex = 26;
            this.picIzquierda.TabStop = false;
            this.picIzquierda.Visible = false;
            this.picIzquierda.Click += new System.EventHandler(this.btnIzquierda_Click);
            // 
            // btnEditorPlanos
            // 
            this.btnEditorPlanos.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEditorPlanos.Image = global::Drarevel.Properties.Resources.visor_disbled;
            this.btnEditorPlanos.Location = new System.Drawing.Point(878, 4);
            this.btnEditorPlanos.Margin = new System.Windows.Forms.Padding(0);
            this.btnEditorPlanos.Name = "btnEditorPlanos";
            this.btnEditorPlanos.Size = new System.Drawing.Size(40, 41);
            this.btnEditorPlanos.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnEditorPlanos.TabIndex = 23;
            this.btnEditorPlanos.TabStop = false;
            this.btnEditorPlanos.Visible = false;
            this.btnEditorPlanos.Click += new System.EventHandler(this.btnEditorPlanos_Click);
            // 
            // btnDefinicion
            // 
            this.btnDefinicion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDefinicion.Image = global::Drarevel.Properties.Resources.definicion;
            this.btnDefinicion.Location = new System.Drawing.Point(307, 4);
            this.btnDefinicion.Margin = new System.Windows.Forms.Padding(0);
            this.btnDefinicion.Name = "btnDefinicion";
            this.btnDefinicion.Size = new System.Drawing.Size(40, 41);
            this.btnDefinicion.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnDefinicion.TabIndex = 22;
            this.btnDefinicion.TabStop = false;
            this.btnDefinicion.Visible = false;
            this.btnDefinicion.Click += new System.EventHandler(this.btnDefinicion_Click);
            // 
            // btnGenerarBC3
            // 
            this.btnGenerarBC3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnGenerarBC3.Image = global::Drarevel.Properties.Resources.presto;
            this.btnGenerarBC3.Location = new System.Drawing.Point(829, 3);
            this.btnGenerarBC3.Margin = new System.Windows.Forms.Padding(0);
            this.btnGenerarBC3.Name = "btnGenerarBC3";
            this.btnGenerarBC3.Size = new System.Drawing.Size(40, 41);
            this.btnGenerarBC3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnGenerarBC3.TabIndex = 21;
            this.btnGenerarBC3.TabStop = false;
            this.btnGenerarBC3.Visible = false;
            this.btnGenerarBC3.Click += new System.EventHandler(this.btnGenerarBC3_Click);
            // 
            // btnHojaDatos
            // 
            this.btnHojaDatos.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnHojaDatos.Image = global::Drarevel.Properties.Resources.hojadatos;
            this.btnHojaDatos.Location = new System.Drawing.Point(925, 3);
            this.btnHojaDatos.Margin = new System.Windows.Forms.Padding(0);
            this.btnHojaDatos.Name = "btnHojaDatos";
            this.btnHojaDatos.Size = new System.Drawing.Size(40, 41);
            this.btnHojaDatos.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnHojaDatos.TabIndex = 20;
            this.btnHojaDatos.TabStop = false;
            this.btnHojaDatos.Visible = false;
            this.btnHojaDatos.Click += new System.EventHandler(this.btnHojaDatos_Click);
            // 
            // btnDefinicionMaterialPresupuesto
            // 
            this.btnDefinicionMaterialPresupuesto.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDefinicionMaterialPresupuesto.Image = global::Drarevel.Properties.Resources.edit_material_disabled;
            this.btnDefinicionMaterialPresupuesto.Location = new System.Drawing.Point(693, 3);
            this.btnDefinicionMaterialPresupuesto.Margin = new System.Windows.Forms.Padding(0);
            this.btnDefinicionMaterialPresupuesto.Name = "btnDefinicionMaterialPresupuesto";
            this.btnDefinicionMaterialPresupuesto.Size = new System.Drawing.Size(40, 41);
            this.btnDefinicionMaterialPresupuesto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnDefinicionMaterialPresupuesto.TabIndex = 19;
            this.btnDefinicionMaterialPresupuesto.TabStop = false;
            this.btnDefinicionMaterialPresupuesto.Visible = false;
            this.btnDefinicionMaterialPresupuesto.Click += new System.EventHandler(this.btnDefinicionMaterialPresupuesto_Click);
            // 
            // btnEliminarNecesidad
            // 
            this.btnEliminarNecesidad.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEliminarNecesidad.Enabled = false;
            this.btnEliminarNecesidad.Image = global::Drarevel.Properties.Resources.eliminar_disabled;
            this.btnEliminarNecesidad.Location = new System.Drawing.Point(597, 4);
            this.btnEliminarNecesidad.Margin = new System.Windows.Forms.Padding(0);
            this.btnEliminarNecesidad.Name = "btnEliminarNecesidad";
            this.btnEliminarNecesidad.Size = new System.Drawing.Size(40, 41);
            this.btnEliminarNecesidad.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnEliminarNecesidad.TabIndex = 18;
            this.btnEliminarNecesidad.TabStop = false;
            this.btnEliminarNecesidad.Visible = false;
            this.btnEliminarNecesidad.Click += new System.EventHandler(this.btnEliminarNecesidad_Click);
            // 
            // btnAñadirMaterial
            // 
            this.btnAñadirMaterial.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAñadirMaterial.Image = global::Drarevel.Properties.Resources.añadir_material;
            this.btnAñadirMaterial.Location = new System.Drawing.Point(551, 4);
            this.btnAñadirMaterial.Margin = new System.Windows.Forms.Padding(0);
            this.btnAñadirMaterial.Name = "btnAñadirMaterial";
            this.btnAñadirMaterial.Size = new System.Drawing.Size(40, 41);
            this.btnAñadirMaterial.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnAñadirMaterial.TabIndex = 17;
            this.btnAñadirMaterial.TabStop = false;
            this.btnAñadirMaterial.Visible = false;
            this.btnAñadirMaterial.Click += new System.EventHandler(this.btnAñadirMaterial_Click);
            // 
            // btnEliminarCapitulo
            // 
            this.btnEliminarCapitulo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEliminarCapitulo.Image = global::Drarevel.Properties.Resources.restar_material;
            this.btnEliminarCapitulo.Location = new System.Drawing.Point(507, 4);
            this.btnEliminarCapitulo.Margin = new System.Windows.Forms.Padding(0);
            this.btnEliminarCapitulo.Name = "btnEliminarCapitulo";
            this.btnEliminarCapitulo.Size = new System.Drawing.Size(40, 41);
            this.btnEliminarCapitulo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnEliminarCapitulo.TabIndex = 16;
            this.btnEliminarCapitulo.TabStop = false;
            this.btnEliminarCapitulo.Visible = false;
            this.btnEliminarCapitulo.Click += new System.EventHandler(this.btnBorrarCapitulo_Click);
            // 
            // btnPresupuesto
            // 
            this.btnPresupuesto.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnPresupuesto.Image = global::Drarevel.Properties.Resources.presupuesto;
            this.btnPresupuesto.Location = new System.Drawing.Point(399, 4);
            this.btnPresupuesto.Margin = new System.Windows.Forms.Padding(0);
            this.btnPresupuesto.Name = "btnPresupuesto";
            this.btnPresupuesto.Size = new System.Drawing.Size(40, 41);
            this.btnPresupuesto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnPresupuesto.TabIndex = 15;
            this.btnPresupuesto.TabStop = false;
            this.btnPresupuesto.Visible = false;
            this.btnPresupuesto.Click += new System.EventHandler(this.btnPresupuesto_Click);
            // 
            // btnSalir
            // 
            this.btnSalir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSalir.Image = global::Drarevel.Properties.Resources.salir;
            this.btnSalir.Location = new System.Drawing.Point(1187, 4);
            this.btnSalir.Name = "btnSalir";
            this.btnSalir.Size = new System.Drawing.Size(40, 41);
            this.btnSalir.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnSalir.TabIndex = 14;
            this.btnSalir.TabStop = false;
            this.btnSalir.Click += new System.EventHandler(this.btnSalir_Click);
            // 
            // btnGuardar
            // 
            this.btnGuardar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnGuardar.Image = global::Drarevel.Properties.Resources.guardar;
            this.btnGuardar.Location = new System.Drawing.Point(104, 4);
            this.btnGuardar.Margin = new System.Windows.Forms.Padding(0);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new System.Drawing.Size(40, 41);
            this.btnGuardar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnGuardar.TabIndex = 13;
            this.btnGuardar.TabStop = false;
            this.btnGuardar.Click += new System.EventHandler(this.btnGuardar_Click);
            // 
            // btnMemoria
            // 
            this.btnMemoria.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnMemoria.Image = global::Drarevel.Properties.Resources.memoria;
            this.btnMemoria.Location = new System.Drawing.Point(444, 4);
            this.btnMemoria.Margin = new System.Windows.Forms.Padding(0);
            this.btnMemoria.Name = "btnMemoria";
            this.btnMemoria.Size = new System.Drawing.Size(40, 41);
            this.btnMemoria.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnMemoria.TabIndex = 12;
            this.btnMemoria.TabStop = false;
            this.btnMemoria.Visible = false;
            this.btnMemoria.Click += new System.EventHandler(this.btnMemoria_Click);
            // 
            // btnSustituirMaterialDisabled
            // 
            this.btnSustituirMaterialDisabled.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSustituirMaterialDisabled.Image = global::Drarevel.Properties.Resources.sustituir_disabled;
            this.btnSustituirMaterialDisabled.Location = new System.Drawing.Point(645, 4);
            this.btnSustituirMaterialDisabled.Margin = new System.Windows.Forms.Padding(0);
            this.btnSustituirMaterialDisabled.Name = "btnSustituirMaterialDisabled";
            this.btnSustituirMaterialDisabled.Size = new System.Drawing.Size(40, 41);
            this.btnSustituirMaterialDisabled.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnSustituirMaterialDisabled.TabIndex = 9;
            this.btnSustituirMaterialDisabled.TabStop = false;
            this.btnSustituirMaterialDisabled.Visible = false;
            this.btnSustituirMaterialDisabled.Click += new System.EventHandler(this.btnSustituirMaterialDisabled_Click);
            // 
            // btnEsquema
            // 
            this.btnEsquema.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEsquema.Image = global::Drarevel.Properties.Resources.esquema;
            this.btnEsquema.Location = new System.Drawing.Point(353, 4);
            this.btnEsquema.Margin = new System.Windows.Forms.Padding(0);
            this.btnEsquema.Name = "btnEsquema";
            this.btnEsquema.Size = new System.Drawing.Size(40, 41);
            this.btnEsquema.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnEsquema.TabIndex = 6;
            this.btnEsquema.TabStop = false;
            this.btnEsquema.Visible = false;
            this.btnEsquema.Click += new System.EventHandler(this.btnEsquema_Click);
            // 
            // btnAyuda
            // 
            this.btnAyuda.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAyuda.Image = global::Drarevel.Properties.Resources.ayuda;
            this.btnAyuda.Location = new System.Drawing.Point(1140, 3);
            this.btnAyuda.Name = "btnAyuda";
            this.btnAyuda.Size = new System.Drawing.Size(40, 41);
            this.btnAyuda.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnAyuda.TabIndex = 5;
            this.btnAyuda.TabStop = false;
            this.btnAyuda.Click += new System.EventHandler(this.btnAyuda_Click);
            // 
            // btnConstruir
            // 
            this.btnConstruir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnConstruir.Image = global::Drarevel.Properties.Resources.construir;
            this.btnConstruir.Location = new System.Drawing.Point(196, 4);
            this.btnConstruir.Margin = new System.Windows.Forms.Padding(0);
            this.btnConstruir.Name = "btnConstruir";
            this.btnConstruir.Size = new System.Drawing.Size(40, 41);
            this.btnConstruir.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnConstruir.TabIndex = 4;
            this.btnConstruir.TabStop = false;
            this.btnConstruir.Visible = false;
            this.btnConstruir.Click += new System.EventHandler(this.btnConstruir_Click);
            // 
            // btnCerrar
            // 
            this.btnCerrar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCerrar.Image = global::Drarevel.Properties.Resources.cancelar;
            this.btnCerrar.Location = new System.Drawing.Point(150, 4);
            this.btnCerrar.Margin = new System.Windows.Forms.Padding(0);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new System.Drawing.Size(40, 41);
            this.btnCerrar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnCerrar.TabIndex = 3;
            this.btnCerrar.TabStop = false;
            this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
            // 
            // btnAbrir
            // 
            this.btnAbrir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAbrir.Image = global::Drarevel.Properties.Resources.abrir;
            this.btnAbrir.Location = new System.Drawing.Point(58, 4);
            this.btnAbrir.Margin = new System.Windows.Forms.Padding(0);
            this.btnAbrir.Name = "btnAbrir";
            this.btnAbrir.Size = new System.Drawing.Size(40, 41);
            this.btnAbrir.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnAbrir.TabIndex = 2;
            this.btnAbrir.TabStop = false;
            this.btnAbrir.Click += new System.EventHandler(this.btnAbrir_Click);
            // 
            // btnNuevo
            // 
            this.btnNuevo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNuevo.Enabled = false;
            this.btnNuevo.Image = global::Drarevel.Properties.Resources.nuevo_disabled;
            this.btnNuevo.Location = new System.Drawing.Point(12, 4);
            this.btnNuevo.Margin = new System.Windows.Forms.Padding(0);
            this.btnNuevo.Name = "btnNuevo";
            this.btnNuevo.Size = new System.Drawing.Size(40, 41);
            this.btnNuevo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.btnNuevo.TabIndex = 0;
            this.btnNuevo.TabStop = false;
            this.btnNuevo.Click += new System.EventHandler(this.btnNuevo_Click);
            // 
            // flowLayoutPanelDatos
            // 
            this.flowLayoutPanelDatos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelDatos.Location = new System.Drawing.Point(0, 135);
            this.flowLayoutPanelDatos.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanelDatos.Name = "flowLayoutPanelDatos";
            this.flowLayoutPanelDatos.Size = new System.Drawing.Size(1235, 535);
            this.flowLayoutPanelDatos.TabIndex = 4;
            // 
            // panelFooter
            // 
            this.panelFooter.Controls.Add(this.linkLabelAcercaDe);
            this.panelFooter.Controls.Add(this.picFooter);
            this.panelFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelFooter.Location = new System.Drawing.Point(0, 670);
            this.panelFooter.Margin = new System.Windows.Forms.Padding(0);
            this.panelFooter.Name = "panelFooter";
            this.panelFooter.Size = new System.Drawing.Size(1235, 30);
            this.panelFooter.TabIndex = 5;
            // 
            // linkLabelAcercaDe
            // 
            this.linkLabelAcercaDe.AutoSize = true;
            this.linkLabelAcercaDe.Dock = System.Windows.Forms.DockStyle.Right;
            this.linkLabelAcercaDe.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelAcercaDe.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(51)))), ((int)(((byte)(204)))));
            this.linkLabelAcercaDe.Location = new System.Drawing.Point(1174, 0);
            this.linkLabelAcercaDe.Name = "linkLabelAcercaDe";
            this.linkLabelAcercaDe.Padding = new System.Windows.Forms.Padding(0, 6, 6, 0);
            this.linkLabelAcercaDe.Size = new System.Drawing.Size(61, 22);
            this.linkLabelAcercaDe.TabIndex = 1;
            this.linkLabelAcercaDe.TabStop = true;
            this.linkLabelAcercaDe.Text = "Acerca de";
            this.linkLabelAcercaDe.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.linkLabelAcercaDe.Visible = false;
            this.linkLabelAcercaDe.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelAcercaDe_LinkClicked);
            // 
            // picFooter
            // 
            this.picFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.picFooter.Location = new System.Drawing.Point(0, 0);
            this.picFooter.Margin = new System.Windows.Forms.Padding(0);
            this.picFooter.Name = "picFooter";
            this.picFooter.Size = new System.Drawing.Size(1235, 30);
            this.picFooter.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picFooter.TabIndex = 0;
            this.picFooter.TabStop = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // DefinicionProyecto
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(214)))), ((int)(((byte)(214)))));
            this.Controls.Add(this.tableLayoutPanelProyecto);
            this.Name = "DefinicionProyecto";
            this.Size = new System.Drawing.Size(1235, 700);
            this.Load += new System.EventHandler(this.DefinicionProyecto_Load);
            this.tableLayoutPanelProyecto.ResumeLayout(false);
            this.panelProyecto.ResumeLayout(false);
            this.panelProyecto.PerformLayout();
            this.splitContainerLogos.Panel1.ResumeLayout(false);
            this.splitContainerLogos.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerLogos)).EndInit();
            this.splitContainerLogos.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAmikit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIxrato)).EndInit();
            this.panelBotones.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnEditar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnImagenes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDerecha)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIzquierda)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEditorPlanos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDefinicion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnGenerarBC3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnHojaDatos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDefinicionMaterialPresupuesto)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEliminarNecesidad)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnAñadirMaterial)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEliminarCapitulo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPresupuesto)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSalir)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnGuardar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnMemoria)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSustituirMaterialDisabled)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEsquema)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnAyuda)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnConstruir)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCerrar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnAbrir)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnNuevo)).EndInit();
            this.panelFooter.ResumeLayout(false);
            this.panelFooter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFooter)).EndInit();
            this.ResumeLayout(false);

        }

        private TableLayoutPanel tableLayoutPanelProyecto;
        private SplitContainer splitContainerLogos;
        private PictureBox pictureBoxAmikit;
        private PictureBox pictureBoxIxrato;
        private Panel panelBotones;
        private Panel panelProyecto;
        private Label lblNumero;
        private Label lblProyecto;
        private Label lblTitulo;
        private Label lblFecha;
        private PictureBox btnAyuda;
        private PictureBox btnConstruir;
        private PictureBox btnCerrar;
        private PictureBox btnAbrir;
        /// <summary>
        /// A plain Panel into which each view is docked, one at a time.
        /// </summary>
        public Panel flowLayoutPanelDatos;
        private Panel panelFooter;
        private PictureBox picFooter;
        private PictureBox btnEsquema;
        private PictureBox btnGuardar;
        private PictureBox btnSalir;
        public PictureBox btnEliminarCapitulo;
        public PictureBox btnAñadirMaterial;
        public PictureBox btnEliminarNecesidad;
        private ToolTip toolTipDefinicion;
        public PictureBox btnSustituirMaterialDisabled;
        public PictureBox btnMemoria;
        public PictureBox btnPresupuesto;
        public PictureBox btnDefinicionMaterialPresupuesto;
        public PictureBox btnHojaDatos;
        private ContextMenuStrip contextMenuStrip1;
        public PictureBox btnGenerarBC3;
        public PictureBox btnDefinicion;
        public PictureBox btnEditorPlanos;
        /// <summary>
        /// Public, because replaceFunctioninText reads it for the proyecto_descripcion tag.
        /// </summary>
        public TextBox txtTituloProyecto;
        /// <summary>
        /// Starts disabled in the designer; close enables it.
        /// </summary>
        public PictureBox btnNuevo;
        public PictureBox picDerecha;
        public PictureBox picIzquierda;
        public PictureBox btnImagenes;
    }
}
