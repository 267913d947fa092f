/*
 * Shows a project's budget in a grid bound to a BindingList of cGridPresupuestos rows, where
 * chapter rows head the need lines that share their IDCAPITULO. Each line amount is a manual or
 * original base times the price factor, and each chapter row holds the sum of its lines.
 * SumaCapitulos adds the chapter rows into cUIData, which derives the contingency and grand total
 * that the bottom labels show through bindings. Grid edits, the right-click menu and the public
 * add, replace and delete methods all end by recomputing the affected chapter; the add, replace
 * and delete methods also set Global.proyectoCambiado and call
 * DefinicionProyecto.DeleteFilesObsoletes when they change something. The rows can be written to
 * an .xlsx sheet through Excel Interop or SpreadsheetLight and then opened, while BC3 output is
 * handed to DefinicionProyecto. CGridPresupuestos has to be assigned before the Load event,
 * because Presupuesto_Load wires the handlers and binds the grid to it in SetData.
 */
using LanvoTor;
using NorveVia;
using NorveVia.InterfazUsuario;
using ObsaVio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Drarevel.Controles.Presupuesto;
using System.IO;
using Drarevel.Properties;
using SpreadsheetLight;
using System.Diagnostics;
using System.Configuration;
using GridPresupuestosTipoFilaEnum = ObsaVio.Enums.GridPresupuestosTipoFilaEnum;
using IdLineaMaterialEnum = ObsaVio.Enums.IdLineaMaterialEnum;

namespace Drarevel.Controles.Presupuesto
{
    public class Presupuesto : UserControl
    {
        #region Vars-Propiedades
        /// <summary>
        /// Backing list for the grid; a BindingList does not sort, so a row's index in this list
        /// equals its grid row index, which SustituirMaterialNecesidad and AddMaterialNecesidad
        /// rely on.
        /// </summary>
        private BindingList<cGridPresupuestos> _cGridPresupuestos;
        /// <summary>
        /// Raised on every click on a data row, with the clicked cGridPresupuestos as sender; the
        /// handler invokes it directly, so a subscriber must be attached before the grid receives
        /// clicks.
        /// </summary>
        public event EventHandler Event_Cambio_Fila_Grid_Presupuestos;
        /// <summary>
        /// Business object used for the deletability checks, for family loading and for clearing
        /// temporary material records of removed needs.
        /// </summary>
        private MaterialesBL materialesBL = new MaterialesBL();

        /// <summary>
        /// Preferences from the constructor; the delete paths pass them to CheckEliminarMaterial,
        /// which hands them to EsBorrableEdificioSeccionamiento.
        /// </summary>
        private List<TVPEntidadValorDL> _preferentes;

        // Objeto de UI
        public cUIData _cUIData = new cUIData();
        /// <summary>
        /// Price factor seeded at load and restored whenever a typed factor is refused; 1 leaves
        /// every base amount unchanged.
        /// </summary>
        public decimal _constAjustePrecioInicial = 1;
        /// <summary>
        /// True only while SetData runs, so CellValidating ignores cell events raised while the
        /// grid is being bound.
        /// </summary>
        private bool _blnCargando;

        /// <summary>
        /// Assigned from outside; the cell validator writes prices into its _esquema labels, and
        /// the add, replace and delete paths call DeleteFilesObsoletes on it, so it must be set
        /// before any of them run.
        /// </summary>
        public DefinicionProyecto DefinicionProyecto;

        /// <summary>
        /// Right-click menu for need lines, filled once by MenuContextualGrid during Load.
        /// </summary>
        ContextMenuStrip _menuContextualGrid = new ContextMenuStrip();


        /// <summary>
        /// Project id from the constructor; it names the export files and the project folder.
        /// </summary>
        private int _IdProyectoActual;

        /// <summary>
        /// Contingency percentage put into cUIData at load and restored when a typed percentage
        /// falls outside 0 to 100; it stays 0 unless a caller sets it before Load.
        /// </summary>
        public int _constImprevistosInicial;

        /// <summary>
        /// Raised with the removed row as sender after EliminarMaterial deletes a line; lines
        /// removed by EliminarCapitulo do not raise it.
        /// </summary>
        public event EventHandler Event_Material_Borrado;

        #region Implementacion Bc3
        /// <summary>
        /// For project 42 this yields Presupuesto_42.xlsx, and the BC3 name below yields
        /// Presupuesto_42.bc3 in the same way.
        /// </summary>
        private string NombreFicheroExcel => $"Presupuesto_{_IdProyectoActual}.xlsx";

        private string NombreFicheroBC3 => $"Presupuesto_{_IdProyectoActual}.bc3";

        private const string _constNombreDirectorioAmikit = "Amikit";

        /// <summary>
        /// Project folder made of Global.folderProyectos plus the NombreFichero app setting
        /// followed by the id; for example a setting of Obra_ and id 42 give a folder named
        /// Obra_42. If the setting is absent, AppSettings returns null and the id alone names the
        /// folder. Each read creates the folder when it is missing, so the export paths point into
        /// an existing directory.
        /// </summary>
        private string DirPath
        {
            get
            {
                var dirPath = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + _IdProyectoActual);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                return dirPath;
            }
        }

        /// <summary>
        /// The rows the grid shows; SetData binds the grid to whatever list this holds at Load, and
        /// most methods here assume it is set.
        /// </summary>
        public BindingList<cGridPresupuestos> CGridPresupuestos { get => _cGridPresupuestos; set => _cGridPresupuestos = value; }

        /// <summary>
        /// Full paths of the export files inside DirPath; reading either one creates the project
        /// folder as a side effect.
        /// </summary>
        private string PathCompletoFicheroExcel => Path.Combine(DirPath, NombreFicheroExcel);
        public string PathCompletoFicheroBC3 => Path.Combine(DirPath, NombreFicheroBC3);
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores the preferences and the project id after building the designer controls;
        /// bindings, handlers and the grid's data source are set up later by Presupuesto_Load.
        /// </summary>
        public Presupuesto(int pIdProyectoActual, List<TVPEntidadValorDL> pPreferentes)
        {
            InitializeComponent();

            _preferentes = pPreferentes;

            this._IdProyectoActual = pIdProyectoActual;
        }
        #endregion

        #region SetData
        /// <summary>
        /// Binds the totals labels and the contingency box to _cUIData, seeds the initial factor
        /// and percentage, binds and styles the grid, then computes the first contingency amount.
        /// It runs from Load after EventosPantalla, so txtAjuste's TextChanged handler is already
        /// attached when it starts.
        /// </summary>
        private void SetData()
        {
            _blnCargando = true;

            // The three labels show the formatted amounts, while the contingency box binds to the
            // int Imprevistos property, so it shows and edits the percentage rather than an
            // amount.
            lblSumaTexto.DataBindings.Add(new Binding("Text", _cUIData, "SumaTotalFormated", false, DataSourceUpdateMode.OnPropertyChanged));

            txtImprevistos.DataBindings.Add(new Binding("Text", _cUIData, "Imprevistos", false, DataSourceUpdateMode.OnPropertyChanged));

            lblImprevistosTexto.DataBindings.Add(new Binding("Text", _cUIData, "ImprevistosCalculoFormated", false, DataSourceUpdateMode.OnPropertyChanged));

            lblTotalTexto.DataBindings.Add(new Binding("Text", _cUIData, "TotalPresupuestoFormated", false, DataSourceUpdateMode.OnPropertyChanged));

            // Mono's Binding does not follow INotifyPropertyChanged, so the labels and boxes read their value again on each change.
            _cUIData.PropertyChanged += (s, ev) => { lblSumaTexto.DataBindings[0].ReadValue(); lblImprevistosTexto.DataBindings[0].ReadValue(); lblTotalTexto.DataBindings[0].ReadValue(); txtImprevistos.DataBindings[0].ReadValue(); txtAjuste.Text = _cUIData.AjustePrecio.ToString("N"); };

            // Detached so that seeding the factor, which rewrites txtAjuste.Text through the
            // PropertyChanged handler above, does not run ValidarAjustePrecio and reprice every
            // line while the control is still loading.
            txtAjuste.TextChanged -= new System.EventHandler(this.txtAjuste_TextChanged);
            _cUIData.AjustePrecio = _constAjustePrecioInicial;
            _cUIData.Imprevistos = _constImprevistosInicial;

            txtAjuste.Text = _cUIData.AjustePrecio.ToString("N");
            txtAjuste.TextChanged -= new System.EventHandler(this.txtAjuste_TextChanged);

            // Binding the list auto-generates the columns that SetGridStyle styles next, so that
            // call must stay after this assignment.
            gridPresupuesto.DataSource = CGridPresupuestos;

            SetGridStyle();

            _blnCargando = false;

            // Contingency amount = SumaTotal × Imprevistos / 100; it runs after binding and after
            // the flag is cleared, so it uses the summed chapters and the initial percentage.
            _cUIData.CalcularImprevistos();
        }
        #endregion
        #region SetGridStyle
        /// <summary>
        /// Lifts the designer's grid-wide read-only setting and then sets each column: only IMPORTE
        /// is editable, and CellFormatting later locks that cell again on chapter rows. Lookups by
        /// DataPropertyName work only after the renaming loop below.
        /// </summary>
        private void SetGridStyle()
        {
            gridPresupuesto.ReadOnly = false;

            // Mono names an auto-generated column after the property's DisplayName, not its name.
            foreach (DataGridViewColumn columna in gridPresupuesto.Columns) { string cabecera = columna.HeaderText; columna.Name = columna.DataPropertyName; columna.HeaderText = cabecera; }

            // A null style value makes an ABRIRCERRAR cell without a value draw empty; CellClick
            // puts the plus or minus icon there once a chapter is toggled.
            gridPresupuesto.Columns["ABRIRCERRAR"].DefaultCellStyle.NullValue = null;
            gridPresupuesto.Columns["ABRIRCERRAR"].HeaderText = string.Empty;

            gridPresupuesto.Columns["NOMBRECAPITULO"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            gridPresupuesto.Columns["NOMBRECAPITULO"].ReadOnly = true;

            gridPresupuesto.Columns["NOMBREMATERIAL"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            gridPresupuesto.Columns["NOMBREMATERIAL"].ReadOnly = true;

            // Only the need name takes the remaining width; the other text columns size to their
            // contents.
            gridPresupuesto.Columns["NOMBRENECESIDAD"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            gridPresupuesto.Columns["NOMBRENECESIDAD"].ReadOnly = true;

            gridPresupuesto.Columns["IMPORTE"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            gridPresupuesto.Columns["IMPORTE"].ReadOnly = false;
            // N2 shows two decimals in the current culture, for example 1234.5 as 1.234,50 under
            // Spanish settings, while the stored decimal keeps full precision.
            var modCellStyle = new DataGridViewCellStyle();
            modCellStyle.Format = "N2";
            gridPresupuesto.Columns["IMPORTE"].DefaultCellStyle = modCellStyle;
        }
        #endregion
        #region SumaCapitulos
        /// <summary>
        /// Puts the sum of the chapter rows' IMPORTE into cUIData.SumaTotal; need lines are left
        /// out because each chapter already carries the sum of its lines, and adding both would
        /// count every amount twice. A missing or empty list gives 0. The result is only as current
        /// as the chapter totals, so callers update those first.
        /// </summary>
        private void SumaCapitulos()
        {
            if (CGridPresupuestos == null || CGridPresupuestos.Count.Equals(0))
            {
                _cUIData.SumaTotal = 0;
                return;
            }

            // Calculo del sumatorio de lineas total de capitulos
            _cUIData.SumaTotal = CGridPresupuestos.ToList().FindAll(item => item.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo).Sum(valor => valor.IMPORTE);
        }
        #endregion

        #region ActualizarTotalCapitulos
        /// <summary>
        /// Recomputes every chapter's IMPORTE from its need lines, repaints and re-sums the
        /// chapters. Unlike ActualizarTotalCapitulo it does not call CalcularImprevistos, so the
        /// contingency amount keeps its last value while the grand total becomes that amount plus
        /// the new sum.
        /// </summary>
        public void ActualizarTotalCapitulos()
        {
            // Actualizamos total de cada capitulo
            foreach (var cGridCapitulo in CGridPresupuestos.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo))
            {
                // For chapter A with lines of 100 and 50 and chapter B with one line of 30, A
                // becomes 150 and B 30.
                cGridCapitulo.IMPORTE = CGridPresupuestos.ToList().FindAll(item => item.IDCAPITULO == cGridCapitulo.IDCAPITULO && item.TipoFila == GridPresupuestosTipoFilaEnum.TipoNecesidad).Sum(valor => valor.IMPORTE);
            }

            gridPresupuesto.Refresh();

            SumaCapitulos();
        }

        /// <summary>
        /// Sets one chapter's IMPORTE to the sum of its need lines, then re-sums all chapters and
        /// recomputes the contingency so the labels follow. For lines of 120 and 80 the chapter
        /// shows 200; with another chapter at 300 and a 10 % contingency the sum is 500, the
        /// contingency 50 and the total 550.
        /// </summary>
        public void ActualizarTotalCapitulo(int pIdCapitulo)
        {
            // Actualizamos total de cada capitulo
            var itemCapitulo = CGridPresupuestos.ToList().Find(item => item.IDCAPITULO == pIdCapitulo && item.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo);
            // A chapter id without a chapter row skips the row update but still refreshes the
            // overall sum and contingency.
            if (itemCapitulo != null)
            {
                itemCapitulo.IMPORTE = CGridPresupuestos.ToList().FindAll(item => item.IDCAPITULO == pIdCapitulo && item.TipoFila == GridPresupuestosTipoFilaEnum.TipoNecesidad).Sum(valor => valor.IMPORTE);
                gridPresupuesto.Refresh();
            }
            SumaCapitulos();
            _cUIData.CalcularImprevistos();

        }

        private bool ExisteNecesidad(cGridPresupuestos pcGridPresupuestos)
        {
            bool blnResultado = false;

            if (CGridPresupuestos.Count(item => item.IDCAPITULO == pcGridPresupuestos.IDCAPITULO && item.ID_MATERIAL == pcGridPresupuestos.ID_MATERIAL && item.ID_NECESIDAD == pcGridPresupuestos.ID_NECESIDAD) > 0)

            {
                blnResultado = true;

            }
            return blnResultado;
        }
        #endregion
        #region SetCellBorder
        /// <summary>
        /// Draws a thin continuous line on all four edges of an Excel range; LanzarExcel uses it
        /// for each line and subtotal cell.
        /// </summary>
        private void SetCellBorder(Excel.Range pCell)
        {
            Excel.Borders border = pCell.Borders;

            border[Excel.XlBordersIndex.xlEdgeLeft].LineStyle = Excel.XlLineStyle.xlContinuous;
            border[Excel.XlBordersIndex.xlEdgeTop].LineStyle = Excel.XlLineStyle.xlContinuous;
            border[Excel.XlBordersIndex.xlEdgeBottom].LineStyle = Excel.XlLineStyle.xlContinuous;
            border[Excel.XlBordersIndex.xlEdgeRight].LineStyle = Excel.XlLineStyle.xlContinuous;
        }
        #endregion

        //Check if the file is in Use
        public bool FileInUse(string path)
        {
            // Reports whether the export file is held by another process: opening it with
            // OpenOrCreate throws IOException when it is locked, and only that exception type
            // turns into true. When no file exists yet the open creates an empty one, which the
            // export then replaces.
            try
            {
                //Just opening the file as open/create
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
                {
                    //If required we can check for read/write by using fs.CanRead or fs.CanWrite
                }

                return false;
            }
            catch (IOException ex)
            {
                return true;

            }
        }

        #region ValidarAjustePrecio
        private bool ValidarAjustePrecioVentana(string pstrValor)
        {
            bool blnResultado = true;

            decimal decValor = decimal.Zero;

            decimal.TryParse(string.Format(pstrValor, "N"), out decValor);

            if (decValor <= 0 || decValor > 2)
            {
                _cUIData.AjustePrecio = _constAjustePrecioInicial;
                txtAjuste.Text = _cUIData.AjustePrecio.ToString("N");
                ValidarAjustePrecio(txtAjuste.Text);

                var TextoAMostrar = Mensajes.Diccionario["txtAjuste"];

                VentanaFallo objVentanaFallo = new VentanaFallo(TextoAMostrar);

                objVentanaFallo.ShowDialog(this);

                blnResultado = false;
            }

            return blnResultado;
        }



        /// <summary>
        /// Parses the factor text and accepts values above 0 up to 2; text that does not parse
        /// counts as 0 and is refused. In both outcomes the lines are repriced with the resulting
        /// factor and txtImprevistos_LostFocus recomputes the contingency. A refused value returns
        /// false and shows the txtAjuste message. Example: 1,15 under Spanish settings is 1.15, so
        /// a line with original amount 200 becomes 230; 2,5 is refused and the factor returns to
        /// _constAjustePrecioInicial.
        /// </summary>
        private bool ValidarAjustePrecio(string pstrValor)
        {
            bool blnResultado = true;

            decimal decValor = decimal.Zero;

            decimal.TryParse(string.Format(pstrValor, "N"), out decValor);

            // Both branches reprice the lines and refresh the contingency: a refused factor goes back to the
            // initial one, so the box, the amounts and what Guardar saves agree.
            if (decValor <= 0 || decValor > 2)
            {
                // Setting the factor fires PropertyChanged, and the handler attached in SetData
                // rewrites txtAjuste.Text with the formatted factor.
                _cUIData.AjustePrecio = _constAjustePrecioInicial;
                AjustarPreciosPresupuesto();
                // Passing the contingency box as sender reuses its own check, which reads the box
                // text, validates it and recalculates with the new SumaTotal.
                txtImprevistos_LostFocus(txtImprevistos, null);
                var TextoAMostrar = Mensajes.Diccionario["txtAjuste"];

                VentanaFallo objVentanaFallo = new VentanaFallo(TextoAMostrar);

                objVentanaFallo.ShowDialog(this);

                blnResultado = false;
            }
            else
            {
                _cUIData.AjustePrecio = decValor;
                AjustarPreciosPresupuesto();

                // Forzar recalculo de imprevistos
                txtImprevistos_LostFocus(txtImprevistos, null);
            }
            return blnResultado;
        }
        #endregion

        #region AjustarPreciosPresupuesto
        /// <summary>
        /// Reprices every need line as base × factor, where the base is IMPORTEMANUAL when non-zero
        /// and IMPORTEORIGINAL otherwise, then rebuilds each chapter total and the overall sum. It
        /// does not recompute the contingency; ValidarAjustePrecio does that right after calling
        /// it. Example: at factor 1.10 a line with manual amount 300 becomes 330, and a line with
        /// original 100 and no manual amount becomes 110.
        /// </summary>
        private void AjustarPreciosPresupuesto()
        {
            // Actualizamos importe de cada item
            foreach (cGridPresupuestos itemDetalle in CGridPresupuestos.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.TipoNecesidad))
            {
                // A manual amount of exactly 0 cannot serve as a base: such a line falls back to
                // its original amount on every repricing.
                if (itemDetalle.IMPORTEMANUAL != decimal.Zero)
                {
                    itemDetalle.IMPORTE = itemDetalle.IMPORTEMANUAL * _cUIData.AjustePrecio;
                }
                else
                {
                    itemDetalle.IMPORTE = itemDetalle.IMPORTEORIGINAL * _cUIData.AjustePrecio;
                }
            }

            // Actualizamos total de cada capitulo
            foreach (cGridPresupuestos itemCapitulo in CGridPresupuestos.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo))
            {
                // Chapter totals are rebuilt only after all lines are repriced, because each one
                // sums the updated line amounts.
                itemCapitulo.IMPORTE = CGridPresupuestos.Where(itemDetalle => itemDetalle.TipoFila == GridPresupuestosTipoFilaEnum.TipoNecesidad && itemDetalle.IDCAPITULO.Equals(itemCapitulo.IDCAPITULO)).Select(itemDetalle => itemDetalle.IMPORTE).Sum();
            }

            SumaCapitulos();

            // Actualizamos grid
            gridPresupuesto.Refresh();
        }
        #endregion

        #region Metodos Abrir / cerrar aplicacion y terminar procesos
        /// <summary>
        /// Calls FinalReleaseComObject so the runtime drops its references to an Excel COM object;
        /// any exception from the release is swallowed.
        /// </summary>
        private void NAR(object o)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(o);
            }
            catch
            {
            }
            finally
            {
                o = null;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Handlers are wired first, then the menu is built, and SetData binds the data last,
        /// detaching txtAjuste's TextChanged handler before it seeds the factor.
        /// </summary>
        private void Presupuesto_Load(object sender, EventArgs e)
        {
            this.Dock = DockStyle.Fill;
            EventosPantalla();

            MenuContextualGrid();

            SetData();
        }

        /// <summary>
        /// Builds the menu with Borrar, Sustituir Material and Definición Material, split by two
        /// separators; each item acts on the row that gridPresupuesto_CellMouseDown selected.
        /// </summary>
        private void MenuContextualGrid()
        {
            // Añade los items al menu contextual
            ToolStripMenuItem menuContextualBorrar = new ToolStripMenuItem("Borrar", Resources.eliminar, MenuContextualBorrar);
            _menuContextualGrid.Items.Add(menuContextualBorrar);

            ToolStripSeparator separador = new ToolStripSeparator();
            _menuContextualGrid.Items.Add(separador);

            ToolStripMenuItem menuContextualSustituir = new ToolStripMenuItem("Sustituir Material", Resources.sustituir, MenuContextualSustituir);
            _menuContextualGrid.Items.Add(menuContextualSustituir);

            separador = new ToolStripSeparator();
            _menuContextualGrid.Items.Add(separador);

            ToolStripMenuItem menuContextualDefinicion = new ToolStripMenuItem("Definición Material", Resources.edit_material, MenuContextualDefinicion);
            _menuContextualGrid.Items.Add(menuContextualDefinicion);
        }

        /// <summary>
        /// Raised by the menu items and by double-click; the substitution event carries the
        /// selected line as sender and the definition event carries null, so that subscriber reads
        /// the selection itself, for example through GetNecesidadSeleccionada. Both are invoked
        /// directly, so subscribers must be attached before the menu is used.
        /// </summary>
        public event EventHandler Event_ContextMenu_SustituirMaterial;
        public event EventHandler Event_ContextMenu_DefinicionMaterial;

        /// <summary>
        /// Wires the grid and input handlers once per Load; calling it again would attach every
        /// handler a second time.
        /// </summary>
        private void EventosPantalla()
        {
            // Eventos del grid
            gridPresupuesto.CellFormatting += new DataGridViewCellFormattingEventHandler(gridPresupuesto_CellFormatting);
            gridPresupuesto.CellClick += new DataGridViewCellEventHandler(gridPresupuesto_CellClick);
            gridPresupuesto.CellValidating += new DataGridViewCellValidatingEventHandler(gridPresupuesto_CellValidating);
            gridPresupuesto.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(gridPresupuesto_DataBindingComplete);
            gridPresupuesto.CellMouseDown += new DataGridViewCellMouseEventHandler(gridPresupuesto_CellMouseDown);
            gridPresupuesto.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(gridPresupuesto_CellMouseDoubleClick);
            gridPresupuesto.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.gridPresupuesto_EditingControlShowing);

            // Eventos de controles de entrada
            txtAjuste.KeyPress += new KeyPressEventHandler(txtAjuste_KeyPress);
            txtAjuste.TextChanged += new EventHandler(txtAjuste_TextChanged);
            txtAjuste.Validated += new EventHandler(txtAjuste_Validated);

            txtImprevistos.KeyPress += new KeyPressEventHandler(txtImprevistos_KeyPress);
            txtImprevistos.LostFocus += new EventHandler(txtImprevistos_LostFocus);
        }

        /// <summary>
        /// Hooks the digit filter to the text box the grid shows when an IMPORTE cell enters edit
        /// mode; other columns keep unfiltered editors.
        /// </summary>
        private void gridPresupuesto_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (gridPresupuesto.Columns[gridPresupuesto.CurrentCell.ColumnIndex].Name.ToUpper() == "IMPORTE")
            {
                e.Control.KeyPress += new KeyPressEventHandler(Importe_KeyPress);
            }
        }

        /// <summary>
        /// Lets through control keys, digits and a single literal comma, so amounts take a comma as
        /// decimal mark whatever the culture; a second comma is swallowed once the box already
        /// holds one.
        /// </summary>
        private void Importe_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Se controla que solo se puedan meter caracteres numericos y comas
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != ','))
            {
                e.Handled = true;
            }
            // Solo se puede meter una coma como separador de decimales
            TextBox textBox = sender as TextBox;

            if ((e.KeyChar == ',') && (textBox.Text.IndexOf(',') > -1))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A double-click on a need line asks the host to show its material definition; header and
        /// chapter rows are ignored.
        /// </summary>
        private void gridPresupuesto_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                return;
            }

            cGridPresupuestos cGridPresupuestos = gridPresupuesto.Rows[e.RowIndex].DataBoundItem as cGridPresupuestos;

            if (cGridPresupuestos.TipoFila != GridPresupuestosTipoFilaEnum.TipoNecesidad)
            {
                return;
            }

            // With EditOnEnter the double-clicked cell may be in edit mode; cancelling drops any
            // text typed there, and the selection moves to the third cell of the current row
            // before the event is raised.
            if (gridPresupuesto.IsCurrentCellInEditMode)
            {
                gridPresupuesto.CancelEdit();
                gridPresupuesto.EndEdit();
                gridPresupuesto.CurrentRow.Cells[2].Selected = true;
            }

            Event_ContextMenu_DefinicionMaterial(null, new EventArgs());
        }

        /// <summary>
        /// Colours chapter rows grey and need lines white on every formatting pass and sets the
        /// read-only flag of their IMPORTE cells, which keeps chapter totals from being typed over.
        /// </summary>
        private void gridPresupuesto_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            cGridPresupuestos cGridPresupuestos = gridPresupuesto.Rows[e.RowIndex].DataBoundItem as cGridPresupuestos;

            // En los capitulos no se puede tocar el importe
            if (cGridPresupuestos.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo)
            {
                gridPresupuesto.Rows[e.RowIndex].DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(212, 215, 227);
                gridPresupuesto.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.Black;
                gridPresupuesto.Rows[e.RowIndex].DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(231, 249, 252);
                gridPresupuesto.Rows[e.RowIndex].DefaultCellStyle.SelectionForeColor = Color.Black;
                // Chapter amounts are derived from their lines, so the cell is locked here per
                // row, since SetGridStyle only sets whole columns.
                gridPresupuesto.Rows[e.RowIndex].Cells["IMPORTE"].ReadOnly = true;

            }
            else
            {
                gridPresupuesto.Rows[e.RowIndex].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                gridPresupuesto.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.Black;
                gridPresupuesto.Rows[e.RowIndex].DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(231, 249, 252);
                gridPresupuesto.Rows[e.RowIndex].DefaultCellStyle.SelectionForeColor = Color.Black;
                gridPresupuesto.Rows[e.RowIndex].Cells["IMPORTE"].ReadOnly = false;
            }
        }

        /// <summary>
        /// Every click on a data row first raises Event_Cambio_Fila_Grid_Presupuestos with the row;
        /// only a click in the ABRIRCERRAR column of a chapter row then folds or unfolds it,
        /// flipping EstadoFilaGrid, swapping the icon and showing or hiding every other row with
        /// the same IDCAPITULO. Closing a chapter with three need lines hides those three rows and
        /// shows the plus icon.
        /// </summary>
        private void gridPresupuesto_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                return;
            }
            cGridPresupuestos cGridPresupuestos = gridPresupuesto.Rows[e.RowIndex].DataBoundItem as cGridPresupuestos;

            // Lanza el evento del click para que se muestre el esquema para la definición de un item
            Event_Cambio_Fila_Grid_Presupuestos(cGridPresupuestos, new EventArgs());

            //Deploy/Contract
            if (gridPresupuesto.Columns[e.ColumnIndex].Name != "ABRIRCERRAR")
            {
                return;
            }

            // En los necesidades no se tiene que deplegar nada
            if (cGridPresupuestos.TipoFila != GridPresupuestosTipoFilaEnum.TipoCapitulo)
            {
                return;
            }

            // Open becomes closed with the plus icon, and any other state becomes open with the
            // minus icon, so a chapter in neither state opens on its first click.
            if (cGridPresupuestos.EstadoFilaGrid == cGridPresupuestos.EstadoFilaGridEnum.Abierta)
            {
                gridPresupuesto.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Resources.plus_icon;
                cGridPresupuestos.EstadoFilaGrid = cGridPresupuestos.EstadoFilaGridEnum.Cerrada;
            }
            else
            {
                gridPresupuesto.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Resources.minus_icon;
                cGridPresupuestos.EstadoFilaGrid = cGridPresupuestos.EstadoFilaGridEnum.Abierta;
            }

            // Rows are matched by IDCAPITULO across the whole grid, not by position, so a line
            // need not sit directly under its chapter to be hidden with it.
            for (int i = 0; i < gridPresupuesto.RowCount; i++)
            {
                cGridPresupuestos cGridPresupuestosItem = gridPresupuesto.Rows[i].DataBoundItem as cGridPresupuestos;

                if (i != e.RowIndex && cGridPresupuestosItem.IDCAPITULO == cGridPresupuestos.IDCAPITULO)
                {
                    if (cGridPresupuestos.EstadoFilaGrid == cGridPresupuestos.EstadoFilaGridEnum.Cerrada)
                    {
                        gridPresupuesto.Rows[i].Visible = false;
                    }
                    else
                    {
                        gridPresupuesto.Rows[i].Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Re-sums the chapters whenever the grid finishes binding, including after its data source
        /// changes.
        /// </summary>
        private void gridPresupuesto_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            SumaCapitulos();
        }

        /// <summary>
        /// Commits a typed amount on a need line: the text must parse as a decimal in the current
        /// culture or the cell keeps focus, and a valid value becomes both the shown amount and the
        /// manual base. The price label on DefinicionProyecto._esquema is updated, then the chapter
        /// and overall totals. Typing 300 at factor 1.10 shows 300 now, but the next repricing
        /// turns it into 330, because the factor is applied to IMPORTEMANUAL.
        /// </summary>
        private void gridPresupuesto_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Ignores validation while SetData is binding, so no amount is committed before the
            // initial totals exist.
            if (_blnCargando)
            {
                return;
            }

            if (gridPresupuesto.Columns[e.ColumnIndex].Name != "IMPORTE")
            {
                return;
            }

            // A cell left without editing keeps its amount and manual base. Mono does not mark the
            // cell dirty, so the editing control tells whether its text changed.
            IDataGridViewEditingControl editor = gridPresupuesto.EditingControl as IDataGridViewEditingControl;
            if (editor == null || !editor.EditingControlValueChanged)
            {
                return;
            }

            decimal decoValue = decimal.Zero;

            // Cancelling keeps the user in the cell with the rejected text until it parses or the
            // edit is cancelled.
            if (!decimal.TryParse(gridPresupuesto[e.ColumnIndex, e.RowIndex].EditedFormattedValue.ToString(), out decoValue))
            {
                e.Cancel = true;
                return;
            }
            else
            {
                cGridPresupuestos cGridPresupuestos = gridPresupuesto.Rows[e.RowIndex].DataBoundItem as cGridPresupuestos;

                cGridPresupuestos.IMPORTE = decoValue;
                cGridPresupuestos.IMPORTEMANUAL = decoValue;

                // Only a loaded _esquema is updated: the IDNecesidadEdificioTransformacion line
                // writes its price to the lower label and every other line to the upper one.
                if (this.DefinicionProyecto._esquema != null)
                {
                    if (cGridPresupuestos.ID_NECESIDAD == TorsaLia.Constantes.IDNecesidadEdificioTransformacion)
                    {
                        this.DefinicionProyecto._esquema.lblPrecioValueAbajo.Text = decoValue.ToString("N2");
                    }
                    else
                    {
                        this.DefinicionProyecto._esquema.lblPrecioValueArriba.Text = decoValue.ToString("N2");
                    }
                }


                // Recomputes this chapter, the overall sum and the contingency, so the labels
                // follow the edit at once.
                ActualizarTotalCapitulo(cGridPresupuestos.IDCAPITULO);

                gridPresupuesto.Refresh();
            }
        }

        /// <summary>
        /// A right-click on a need line selects its row and opens the action menu at the pointer;
        /// the selection matters because every menu action reads SelectedRows[0]. Chapter rows and
        /// headers get no menu.
        /// </summary>
        private void gridPresupuesto_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                return;
            }

            cGridPresupuestos pcGridPresupuestos = gridPresupuesto.Rows[e.RowIndex].DataBoundItem as cGridPresupuestos;

            if (pcGridPresupuestos.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo)
            {
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                gridPresupuesto.Rows[e.RowIndex].Selected = true;

                // Lanza el menu contextual de acciones para la necesidad seleccionada
                _menuContextualGrid.Show(Cursor.Position.X, Cursor.Position.Y);
            }
        }

        /// <summary>
        /// Deletion uses the preferences given to the constructor for CheckEliminarMaterial.
        /// </summary>
        private void MenuContextualBorrar(object sender, EventArgs e)
        {
            EliminarMaterial(_preferentes);
        }

        /// <summary>
        /// GetNecesidadSeleccionada returns null when no row is selected, and the subscriber
        /// receives that as sender.
        /// </summary>
        private void MenuContextualSustituir(object sender, EventArgs e)
        {
            Event_ContextMenu_SustituirMaterial(GetNecesidadSeleccionada(), new EventArgs());
        }

        private void MenuContextualDefinicion(object sender, EventArgs e)
        {
            Event_ContextMenu_DefinicionMaterial(null, new EventArgs());
        }


        /// <summary>
        /// Runs the same factor check as Validated and the Enter key with the box's current text;
        /// SetData detaches it during loading.
        /// </summary>
        private void txtAjuste_TextChanged(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;
            ValidarAjustePrecio(textBox.Text);
        }

        /// <summary>
        /// Re-checks the factor when the box loses focus after an edit, so repricing also happens
        /// without pressing Enter.
        /// </summary>
        private void txtAjuste_Validated(object sender, EventArgs e)
        {
            ValidarAjustePrecio(txtAjuste.Text);
        }

        /// <summary>
        /// Filters keys to digits, control keys and one decimal separator of the current culture,
        /// and validates the factor on Enter. Unlike the IMPORTE filter, the separator follows the
        /// culture: a comma under Spanish settings, a period under English ones.
        /// </summary>
        private void txtAjuste_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Se controla que solo se puedan meter caracteres numericos y el separador decimal de la cultura (la coma en español)
            char separador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != separador))
            {
                e.Handled = true;
            }
            // Solo se puede meter una coma como separador de decimales
            TextBox textBox = sender as TextBox;

            if ((e.KeyChar == separador) && (textBox.Text.IndexOf(separador) > -1))
            {
                e.Handled = true;
            }

            // Enter arrives as a KeyPress with character 13, the numeric value of Keys.Return.
            if (e.KeyChar == Convert.ToInt16(Keys.Return))
            {
                ValidarAjustePrecio(textBox.Text);
            }
        }

        /// <summary>
        /// Bridges focus loss to ValidarImprevisto; ValidarAjustePrecio also calls it directly to
        /// refresh the contingency after repricing.
        /// </summary>
        private void txtImprevistos_LostFocus(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;

            ValidarImprevisto(textBox);
        }

        /// <summary>
        /// Accepts a whole percentage from 0 to 100 and recomputes contingency and total with it.
        /// Text that is not an integer, including an empty box, parses to 0 and is accepted as 0 %.
        /// Values outside the range show the txtPresupuestoImprevisto message and restore
        /// _constImprevistosInicial. Example: 10 with a sum of 500 gives a contingency of 50 and a
        /// total of 550.
        /// </summary>
        private void ValidarImprevisto(TextBox texto)
        {
            int valorImpr = 0;

            int.TryParse(texto.Text, out valorImpr);

            if (valorImpr < 0 || valorImpr > 100)
            {
                // The handler is detached while the modal message is up, because the dialog taking
                // focus from the box would raise LostFocus and run this check again.
                txtImprevistos.LostFocus -= new System.EventHandler(this.txtImprevistos_LostFocus);

                var TextoAMostrar = Mensajes.Diccionario["txtPresupuestoImprevisto"];

                VentanaFallo objVentanaFallo = new VentanaFallo(TextoAMostrar);

                objVentanaFallo.ShowDialog(this);

                txtImprevistos.LostFocus += new System.EventHandler(this.txtImprevistos_LostFocus);

                // Setting Imprevistos fires PropertyChanged, whose handler reads the restored
                // value back into the box through its binding.
                _cUIData.Imprevistos = _constImprevistosInicial;
                _cUIData.CalcularImprevistos();
            }
            else
            {
                _cUIData.Imprevistos = valorImpr;
                _cUIData.CalcularImprevistos();
            }
        }

        /// <summary>
        /// Only digits and control keys pass, so a percentage has no sign or decimals; Enter
        /// applies it at once.
        /// </summary>
        private void txtImprevistos_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Se controla que solo se puedan meter caracteres numericos
            TextBox textBox = sender as TextBox;

            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }

            if (e.KeyChar == Convert.ToInt16(Keys.Return))
            {
                ValidarImprevisto(textBox);
            }
        }

        #endregion

        #region Metodos Publicos
        /// <summary>
        /// Exposes the grid itself so the host can read or style it directly.
        /// </summary>
        public DataGridView GetGridPresupuesto()
        {
            return gridPresupuesto;
        }

        /// <summary>
        /// Obtiene la necesidad seleccionada
        /// </summary>
        /// <returns></returns>
        public cGridPresupuestos GetNecesidadSeleccionada()
        {
            // Returns the bound row of the first selected grid row, or null when nothing is
            // selected; with MultiSelect off and full-row selection there is at most one.
            cGridPresupuestos cGridPresupuestos = null;

            if (gridPresupuesto.SelectedRows.Count.Equals(0))
            {
                return cGridPresupuestos;
            }

            int intNumFila = gridPresupuesto.SelectedRows[0].Index;
            cGridPresupuestos = gridPresupuesto.Rows[intNumFila].DataBoundItem as cGridPresupuestos;

            return cGridPresupuestos;
        }
        /// <summary>
        /// Expects the new line to be in CGridPresupuestos already, since it never inserts it: it
        /// unfolds the line's chapter if closed, recomputes that chapter, marks the project changed
        /// and removes obsolete files. The chapter row must exist, since its state is read first.
        /// </summary>
        public void AddMaterialNecesidad(cGridPresupuestos pcGridPresupuestosAdded)
        {
            // Si el capítulo está cerrado, al añadir un material se tiene que pintar para que el original puedan guardar los cambios
            cGridPresupuestos itemCapitulo = CGridPresupuestos.Where(item => item.IDCAPITULO == pcGridPresupuestosAdded.IDCAPITULO && item.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo).FirstOrDefault();

            // The list index doubles as the grid row index because the grid is bound to this list
            // in order.
            int intIndice = CGridPresupuestos.IndexOf(CGridPresupuestos.Where(item => item.IDCAPITULO == pcGridPresupuestosAdded.IDCAPITULO && item.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo).FirstOrDefault());

            if (itemCapitulo.EstadoFilaGrid == cGridPresupuestos.EstadoFilaGridEnum.Cerrada)
            {
                gridPresupuesto.CurrentCell = gridPresupuesto.Rows[intIndice].Cells["ABRIRCERRAR"];
                // Reuses the click handler to unfold the chapter; column index 0 is passed, so the
                // toggle only happens while ABRIRCERRAR is the first column. The handler also
                // raises Event_Cambio_Fila_Grid_Presupuestos with the chapter row.
                gridPresupuesto_CellClick(gridPresupuesto, new DataGridViewCellEventArgs(0, intIndice));
            }

            ActualizarTotalCapitulo(pcGridPresupuestosAdded.IDCAPITULO);
            gridPresupuesto.Refresh();

            Global.proyectoCambiado = true;

            this.DefinicionProyecto.DeleteFilesObsoletes();
        }

        /// <summary>
        /// Replaces the row at the selected grid position with the new line object and recomputes
        /// the new line's chapter. Nothing happens when the new line is null, the list is empty or
        /// no row is selected.
        /// </summary>
        public void SustituirMaterialNecesidad(cGridPresupuestos pMaterialNuevo)
        {
            if (pMaterialNuevo == null)
            {
                return;
            }

            if (CGridPresupuestos == null || CGridPresupuestos.Count.Equals(0))
            {
                return;
            }

            if (gridPresupuesto.SelectedRows.Count.Equals(0))
            {
                return;
            }

            int intNumFila = gridPresupuesto.SelectedRows[0].Index;

            // Assigning into the BindingList raises a change for that position, so the grid shows
            // the new object in the same row.
            CGridPresupuestos[intNumFila] = pMaterialNuevo;

            ActualizarTotalCapitulo(pMaterialNuevo.IDCAPITULO);

            gridPresupuesto.Refresh();

            Global.proyectoCambiado = true;

            this.DefinicionProyecto.DeleteFilesObsoletes();
        }

        /// <summary>
        /// Eliminar capitulo y materiales asociados
        /// </summary>
        public void EliminarCapitulo()
        {
            // Needs exactly one selected row, whose IDCAPITULO picks the chapter, so selecting one
            // of its lines works too. After confirmation it removes the chapter's need lines that
            // pass CheckEliminarMaterial and clears their temporary material records; the chapter
            // row stays and its total is recomputed. Lines refused by the check remain, each
            // refusal showing its own message.
            if (gridPresupuesto.SelectedRows.Count == 1)
            {
                int intNumFila = gridPresupuesto.SelectedRows[0].Index;

                cGridPresupuestos objCapitulo = gridPresupuesto.Rows[intNumFila].DataBoundItem as cGridPresupuestos;

                var TextoAMostrar = string.Format(Mensajes.Diccionario["txtBorrarCapitulo"], objCapitulo.NOMBRECAPITULO);

                VentanaSalir objVentanaSalir = new VentanaSalir(TextoAMostrar);

                if (objVentanaSalir.ShowDialog(this) == DialogResult.OK)
                {
                    //Check for Material BorrarCapitulo
                    CGridPresupuestos.ToList().ForEach(item =>
                    {
                        // Iterating a ToList copy lets Remove change CGridPresupuestos without
                        // breaking the enumeration.
                        if (item.IDCAPITULO == objCapitulo.IDCAPITULO && item.TipoFila == GridPresupuestosTipoFilaEnum.TipoNecesidad && CheckEliminarMaterial(_preferentes, item))
                        {
                            CGridPresupuestos.Remove(item);

                            if (item.Necesidad != null)
                            {
                                materialesBL.DeleteFromTempElementosMaterialesByIdNecesidad(item.Necesidad.IdNecesidad);
                            }
                        }
                    });
                    ActualizarTotalCapitulo(objCapitulo.IDCAPITULO);

                    gridPresupuesto.Refresh();

                    Global.proyectoCambiado = true;

                    this.DefinicionProyecto.DeleteFilesObsoletes();
                }
            }
            else
            {
                // No selected row ends here with the SeleccionarCapitulo message.
                añadirVentanaAviso(Mensajes.Diccionario["SeleccionarCapitulo"]);
            }
        }

        /// <summary>
        /// Decides whether a need line may be removed and shows the reason when it may not. The
        /// IDNecesidadEdificioSeccionamiento line needs EsBorrableEdificioSeccionamiento to accept
        /// the preferences; a line whose material gets true from EsBorrable is refused; a line
        /// without material passes; a material of line TIPO_MFUENTE17, TIPO_ASD or TIPO_ENERGIA is
        /// refused when the IDNecesidadEdificioTransformacion line's material gets true from
        /// EsBorrableMaterial. Otherwise it returns true.
        /// </summary>
        public bool CheckEliminarMaterial(List<TVPEntidadValorDL> pPreferentes, cGridPresupuestos objNecesidad)
        {
            if (objNecesidad.ID_NECESIDAD == TorsaLia.Constantes.IDNecesidadEdificioSeccionamiento && !materialesBL.EsBorrableEdificioSeccionamiento(pPreferentes))
            {
                VentanaFallo objVentanaFallo = new VentanaFallo(Mensajes.Diccionario["txtBorrarEdifSeccionamiento"]);
                objVentanaFallo.ShowDialog(this);
                return false;

            }

            if (objNecesidad.ID_MATERIAL != null && materialesBL.EsBorrable((int)objNecesidad.ID_MATERIAL))
            {
                VentanaFallo objVentanaFallo = new VentanaFallo(string.Format(Mensajes.Diccionario["txtBorrarEdificio"]));
                objVentanaFallo.ShowDialog();
                return false;
            }

            // A line without a material has no family checks left to apply.
            if (objNecesidad.ID_MATERIAL == null)
            {
                return true;
            }

            // The family is loaded into the line's material first, because the line-type test
            // below reads its ID_Linea.
            objNecesidad.Material.FamiliaDL = materialesBL.CargarFamilia((int)objNecesidad.ID_MATERIAL);

            if (objNecesidad.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.TIPO_MFUENTE17) || objNecesidad.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.TIPO_ASD) || objNecesidad.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.TIPO_ENERGIA))
            {
                // Only the first IDNecesidadEdificioTransformacion line in the grid is consulted;
                // when there is none, lines of those three types pass.
                cGridPresupuestos objNecesidadMaquinaria = CGridPresupuestos.Where(item => item.ID_NECESIDAD == TorsaLia.Constantes.IDNecesidadEdificioTransformacion).FirstOrDefault();

                if (objNecesidadMaquinaria != null)
                {
                    if (materialesBL.EsBorrableMaterial(objNecesidadMaquinaria.Material))
                    {
                        VentanaFallo objVentanaFallo = new VentanaFallo(Mensajes.Diccionario["txtBorrarAparamenta"]);
                        objVentanaFallo.ShowDialog(this);

                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Eliminar item
        /// </summary>
        public void EliminarMaterial(List<TVPEntidadValorDL> pPreferentes)
        {
            // Removes the selected line after CheckEliminarMaterial passes and the user confirms:
            // the row leaves the list, its chapter and the totals are recomputed, temporary
            // material records for its need are deleted, Event_Material_Borrado is raised with the
            // removed row and the project is marked changed. With no selection it shows a notice
            // and returns.
            if (gridPresupuesto.SelectedRows.Count < 1)
            {
                añadirVentanaAviso("Selecciona una necesidad para eliminarla.");
                return;
            }

            int intNumFila = gridPresupuesto.SelectedRows[0].Index;

            cGridPresupuestos objNecesidad = gridPresupuesto.Rows[intNumFila].DataBoundItem as cGridPresupuestos;

            if (!CheckEliminarMaterial(pPreferentes, objNecesidad))
            {
                return;
            }

            // The confirmation names the material from the row's NombreMaterial cell in upper
            // case.
            VentanaSalir objVentanaSalir = new VentanaSalir(string.Format("¿DESEA BORRAR EL MATERIAL" + Environment.NewLine + "{0} ?", gridPresupuesto.Rows[intNumFila].Cells["NombreMaterial"].Value.ToString().ToUpper()));

            if (objVentanaSalir.ShowDialog(this) == DialogResult.OK)
            {
                // Removal comes before the total update, so ActualizarTotalCapitulo sums the
                // chapter without this line; for a chapter with lines of 200 and 50, deleting the
                // 50 leaves 200.
                CGridPresupuestos.Remove(objNecesidad);
                ActualizarTotalCapitulo(objNecesidad.IDCAPITULO);
                gridPresupuesto.Refresh();

                if (objNecesidad != null && objNecesidad.Necesidad != null)
                {
                    materialesBL.DeleteFromTempElementosMaterialesByIdNecesidad(objNecesidad.Necesidad.IdNecesidad); 
                }

                Event_Material_Borrado(objNecesidad, new EventArgs());

                Global.proyectoCambiado = true;

                this.DefinicionProyecto.DeleteFilesObsoletes();
            }
        }
        #endregion
        #region Excel
        #region irGenerarExcelPresupuesto
        /// <summary>
        /// Builds the budget sheet in Excel through COM, saves it at PathCompletoFicheroExcel and
        /// then asks the system to open it. Nothing is written when the file is locked or there are
        /// no chapter rows. The title is merged over B1:D1, each chapter name goes in column B, its
        /// lines' text in C and amounts in D, a SUM subtotal follows each chapter's lines, and the
        /// sum of subtotals, contingency and total close the sheet.
        /// </summary>
        public void LanzarExcel()
        {
            string strPath = this.PathCompletoFicheroExcel;

            if (FileInUse(strPath))
            {
                var TextoAMostrar = string.Format(Mensajes.Diccionario["FicheroEnUso"], PathCompletoFicheroExcel);
                VentanaFallo objVentanaFallo = new VentanaFallo(TextoAMostrar);
                objVentanaFallo.ShowDialog(this);
                return;
            }

            var objListCabeceraCapitulos = CGridPresupuestos.Where(w => w.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo)?.ToList();

            if (objListCabeceraCapitulos != null && objListCabeceraCapitulos.Count > 0)
            {
                Excel.Application xlApp = null;
                Excel.Workbook xlWorkbook = null;
                Excel._Worksheet xlWorksheet = null;

                object missing = System.Reflection.Missing.Value;

                // Each run starts a new Excel instance, which is closed with Quit after saving.
                xlApp = new Excel.Application();
                xlWorkbook = xlApp.Workbooks.Add(Type.Missing);

                xlWorksheet = (Excel._Worksheet)xlWorkbook.ActiveSheet;

                xlWorksheet.Cells[1, 2] = string.Format("PRESUPUESTO PROYECTO {0}", _IdProyectoActual);
                Excel.Range titulo = xlWorksheet.Range[xlWorksheet.Cells[1, 2], xlWorksheet.Cells[1, 4]];
                titulo.Merge();
                titulo.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                titulo.Interior.Color = Excel.XlRgbColor.rgbLightGray;
                titulo.Font.Bold = true;
                titulo.Font.Size = 15;

                // Chapter one starts at row 3; with two lines they land on rows 4 and 5 and D6
                // holds =SUM(D4:D5). The next chapter starts three rows below the last row
                // written, at 9; with one line on row 10 its subtotal is D11 =SUM(D10:D10). A
                // chapter without lines writes only its name and gets no subtotal.
                int intNumeroFila = 3;

                bool blnPrimeraFila = true;

                List<string> listSubImporteTotal = new List<string>();

                foreach (var itemCapitulo in objListCabeceraCapitulos)
                {
                    if (blnPrimeraFila == true)
                    {
                        blnPrimeraFila = false;
                    }
                    else
                    {
                        intNumeroFila = intNumeroFila + 3;
                    }

                    xlWorksheet.Cells[intNumeroFila, 2] = itemCapitulo.NOMBRECAPITULO;
                    xlWorksheet.Cells[intNumeroFila, 2].Font.Bold = true;
                    xlWorksheet.Cells[intNumeroFila, 2].Font.Color = Excel.XlRgbColor.rgbBlue;


                    var objListDetailCapitulos = CGridPresupuestos.Where(w => w.TipoFila == GridPresupuestosTipoFilaEnum.TipoNecesidad && w.IDCAPITULO == itemCapitulo.IDCAPITULO)?.ToList();

                    if (objListDetailCapitulos != null && objListDetailCapitulos.Count > 0)
                    {
                        // The first line's row is fixed before the loop and the end row moves with
                        // each pass, so the SUM range spans exactly this chapter's lines.
                        string strD1 = string.Format("{0}{1}", "D", intNumeroFila + 1);

                        string strD2 = string.Empty;

                        foreach (var itemDetailCapitulo in objListDetailCapitulos)
                        {
                            intNumeroFila = intNumeroFila + 1;
                            strD2 = string.Format("{0}{1}", "D", intNumeroFila);

                            xlWorksheet.Cells[intNumeroFila, 3] = string.Format("{0}: {1}", itemDetailCapitulo.NOMBREMATERIAL, itemDetailCapitulo.NOMBRENECESIDAD);
                            SetCellBorder(xlWorksheet.Cells[intNumeroFila, 3]);

                            xlWorksheet.Cells[intNumeroFila, 4] = itemDetailCapitulo.IMPORTE;
                            xlWorksheet.Cells[intNumeroFila, 4].NumberFormat = "#.##0,00";
                            SetCellBorder(xlWorksheet.Cells[intNumeroFila, 4]);
                        }

                        intNumeroFila = intNumeroFila + 1;

                        xlWorksheet.Cells[intNumeroFila, 4].Formula = string.Format("=SUM({0}:{1})", strD1, strD2);
                        xlWorksheet.Cells[intNumeroFila, 4].NumberFormat = "#.##0,00";
                        xlWorksheet.Cells[intNumeroFila, 4].Font.Color = Excel.XlRgbColor.rgbBlue;
                        SetCellBorder(xlWorksheet.Cells[intNumeroFila, 4]);

                        listSubImporteTotal.Add(string.Format("{0}{1}", "D", intNumeroFila));
                    }
                }

                // One blank row separates the last chapter from the summary; in the example above
                // the sum of subtotals lands on row 13 as =SUM(D6,D11).
                intNumeroFila = intNumeroFila + 2;

                string strFormulaSubtotales = string.Empty;
                listSubImporteTotal.ForEach(subImporteTotal =>
                {
                    strFormulaSubtotales = strFormulaSubtotales + subImporteTotal + ",";
                });
                strFormulaSubtotales = strFormulaSubtotales.TrimEnd(',');

                xlWorksheet.Cells[intNumeroFila, 3] = "SUMA DE SUBTOTALES";
                xlWorksheet.Cells[intNumeroFila, 3].Font.Color = Excel.XlRgbColor.rgbBlue;

                xlWorksheet.Cells[intNumeroFila, 4].Formula = string.Format("=SUM({0})", strFormulaSubtotales);
                xlWorksheet.Cells[intNumeroFila, 4].Font.Color = Excel.XlRgbColor.rgbBlue;

                intNumeroFila = intNumeroFila + 1;

                xlWorksheet.Cells[intNumeroFila, 3] = string.Format("IMPREVISTOS ({0}%)", _cUIData.Imprevistos);
                xlWorksheet.Cells[intNumeroFila, 3].Font.Color = Excel.XlRgbColor.rgbBlue;
                // The contingency is written as a fixed number parsed back from its N2 text in the
                // current culture, so the sheet holds the amount rounded to two decimals rather
                // than a formula over the subtotals.
                xlWorksheet.Cells[intNumeroFila, 4] = Convert.ToDecimal(_cUIData.ImprevistosCalculoFormated);
                xlWorksheet.Cells[intNumeroFila, 4].NumberFormat = "#.##0,00";
                xlWorksheet.Cells[intNumeroFila, 4].Font.Color = Excel.XlRgbColor.rgbBlue;

                intNumeroFila = intNumeroFila + 1;

                xlWorksheet.Cells[intNumeroFila, 3] = "TOTAL";
                xlWorksheet.Cells[intNumeroFila, 3].Font.Color = Excel.XlRgbColor.rgbBlue;
                xlWorksheet.Cells[intNumeroFila, 3].Font.Bold = true;
                xlWorksheet.Cells[intNumeroFila, 3].Font.Size = 13;
                // Adds the two rows above: in the example, row 15 holds =SUM(D14,D13), contingency
                // plus sum of subtotals.
                xlWorksheet.Cells[intNumeroFila, 4].Formula = string.Format("=SUM({0}{1},{0}{2})", "D", intNumeroFila - 1, intNumeroFila - 2);
                xlWorksheet.Cells[intNumeroFila, 4].Font.Color = Excel.XlRgbColor.rgbBlue;

                // With alerts off, SaveAs replaces an existing file of the same name without
                // asking.
                xlApp.DisplayAlerts = false;
                xlWorksheet.Columns.AutoFit();

                xlWorkbook.SaveAs(strPath, Excel.XlFileFormat.xlOpenXMLWorkbook, missing, missing, missing, missing, Excel.XlSaveAsAccessMode.xlExclusive, missing, missing, missing, missing, missing);

                // The worksheet, workbook and workbook collection are released and the workbook
                // closed without saving again before Quit and the release of the application
                // object.
                NAR(xlWorksheet);

                xlWorkbook.Close(false);

                NAR(xlWorkbook);
                NAR(xlApp.Workbooks);

                xlApp.Quit(); // Intenta cerrarlo

                NAR(xlApp);

                try
                {
                    // Opens the saved file with the program associated with .xlsx; a failure only
                    // shows its message.
                    Process.Start(strPath);
                }
                catch (Exception ex)
                {
                    añadirVentanaAviso(ex.Message);
                }
            }
        }
        #endregion
        #endregion
        #region OpenOffice
        /// <summary>
        /// Writes the same layout and formulas as LanzarExcel through SpreadsheetLight, with no
        /// Excel instance, then opens the file the same way. Each styled cell gets its own style
        /// object. The contingency cell receives the unrounded ImprevistosCalculo with a
        /// two-decimal display format, where LanzarExcel writes the rounded value.
        /// </summary>
        public void LanzarLibreOffice()
        {
            string strPath = this.PathCompletoFicheroExcel;

            if (FileInUse(strPath))
            {
                var TextoAMostrar = string.Format(Mensajes.Diccionario["FicheroEnUso"], PathCompletoFicheroExcel);
                VentanaFallo objVentanaFallo = new VentanaFallo(TextoAMostrar);
                objVentanaFallo.ShowDialog(this);
                return;
            }

            var objListCabeceraCapitulos = CGridPresupuestos.Where(w => w.TipoFila == GridPresupuestosTipoFilaEnum.TipoCapitulo)?.ToList();

            if (objListCabeceraCapitulos != null && objListCabeceraCapitulos.Count > 0)
            {
                SLDocument document = new SLDocument();

                document.SetCellValue(1, 2, string.Format("PRESUPUESTO PROYECTO {0}", _IdProyectoActual));

                SLStyle cabeceraProyectoStyle = document.CreateStyle();
                cabeceraProyectoStyle.Font.Bold = true;
                cabeceraProyectoStyle.Font.FontSize = 15;
                cabeceraProyectoStyle.Fill.SetPattern(DocumentFormat.OpenXml.Spreadsheet.PatternValues.Solid, Color.LightGray, Color.LightGray);
                cabeceraProyectoStyle.Alignment.Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center;

                document.SetCellStyle(1, 2, cabeceraProyectoStyle);
                // The title value and style go to B1 before merging B1:D1, since a merged range
                // shows the value of its first cell.
                document.MergeWorksheetCells(1, 2, 1, 4);

                int intNumeroFila = 3;

                bool blnPrimeraFila = true;

                List<string> listSubImporteTotal = new List<string>();

                foreach (var itemCapitulo in objListCabeceraCapitulos)
                {
                    if (blnPrimeraFila == true)
                    {
                        blnPrimeraFila = false;
                    }
                    else
                    {
                        intNumeroFila = intNumeroFila + 3;
                    }

                    document.SetCellValue(intNumeroFila, 2, itemCapitulo.NOMBRECAPITULO);

                    SLStyle nombreCapituloStyle = document.CreateStyle();
                    nombreCapituloStyle.Font.Bold = true;
                    nombreCapituloStyle.Font.FontColor = Color.Blue;

                    document.SetCellStyle(intNumeroFila, 2, nombreCapituloStyle);

                    var objListDetailCapitulos = CGridPresupuestos.Where(w => w.TipoFila == GridPresupuestosTipoFilaEnum.TipoNecesidad && w.IDCAPITULO == itemCapitulo.IDCAPITULO)?.ToList();

                    if (objListDetailCapitulos != null && objListDetailCapitulos.Count > 0)
                    {
                        string strD1 = string.Format("{0}{1}", "D", intNumeroFila + 1);

                        string strD2 = string.Empty;

                        foreach (var itemDetailCapitulo in objListDetailCapitulos)
                        {
                            intNumeroFila = intNumeroFila + 1;
                            strD2 = string.Format("{0}{1}", "D", intNumeroFila);

                            document.SetCellValue(intNumeroFila, 3, string.Format("{0}: {1}", itemDetailCapitulo.NOMBREMATERIAL, itemDetailCapitulo.NOMBRENECESIDAD));

                            SLStyle nombreMaterial = document.CreateStyle();
                            nombreMaterial.Border.LeftBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                            nombreMaterial.Border.RightBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                            nombreMaterial.Border.TopBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                            nombreMaterial.Border.BottomBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                            document.SetCellStyle(intNumeroFila, 3, nombreMaterial);

                            document.SetCellValue(intNumeroFila, 4, itemDetailCapitulo.IMPORTE);

                            SLStyle importeMaterial = document.CreateStyle();
                            importeMaterial.Border.LeftBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                            importeMaterial.Border.RightBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                            importeMaterial.Border.TopBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                            importeMaterial.Border.BottomBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;

                            importeMaterial.FormatCode = "#.##0,00";
                            document.SetCellStyle(intNumeroFila, 4, importeMaterial);

                        }

                        intNumeroFila = intNumeroFila + 1;

                        document.SetCellValue(intNumeroFila, 4, string.Format("=SUM({0}:{1})", strD1, strD2));

                        SLStyle subTotalMaterial = document.CreateStyle();
                        subTotalMaterial.Border.LeftBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                        subTotalMaterial.Border.RightBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                        subTotalMaterial.Border.TopBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                        subTotalMaterial.Border.BottomBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;

                        subTotalMaterial.FormatCode = "#.##0,00";
                        subTotalMaterial.Font.FontColor = Color.Blue;


                        document.SetCellStyle(intNumeroFila, 4, subTotalMaterial);

                        listSubImporteTotal.Add(string.Format("{0}{1}", "D", intNumeroFila));
                    }
                }

                intNumeroFila = intNumeroFila + 2;

                string strFormulaSubtotales = string.Empty;
                listSubImporteTotal.ForEach(subImporteTotal =>
                {
                    strFormulaSubtotales = strFormulaSubtotales + subImporteTotal + ",";
                });
                strFormulaSubtotales = strFormulaSubtotales.TrimEnd(',');

                // Sumatorio de subtotales 

                document.SetCellValue(intNumeroFila, 3, "SUMA DE SUBTOTALES");
                SLStyle claseGenericaEstilo = document.CreateStyle();
                claseGenericaEstilo.Font.FontColor = Color.Blue;
                document.SetCellStyle(intNumeroFila, 3, claseGenericaEstilo);

                document.SetCellValue(intNumeroFila, 4, string.Format("=SUM({0})", strFormulaSubtotales));
                document.SetCellStyle(intNumeroFila, 4, claseGenericaEstilo);

                intNumeroFila = intNumeroFila + 1;

                // Calculo de imprevistos

                document.SetCellValue(intNumeroFila, 3, string.Format("IMPREVISTOS ({0}%)", _cUIData.Imprevistos));

                document.SetCellStyle(intNumeroFila, 3, claseGenericaEstilo);

                document.SetCellValue(intNumeroFila, 4, _cUIData.ImprevistosCalculo);
                SLStyle claseGenericaEstilo2 = document.CreateStyle();
                claseGenericaEstilo2.FormatCode = "#.##0,00";
                claseGenericaEstilo2.Font.FontColor = Color.Blue;
                document.SetCellStyle(intNumeroFila, 4, claseGenericaEstilo2);

                intNumeroFila = intNumeroFila + 1;

                // Calculo total

                document.SetCellValue(intNumeroFila, 3, "TOTAL");

                SLStyle claseGenericaEstilo3 = document.CreateStyle();
                claseGenericaEstilo3.Font.FontColor = Color.Blue;
                claseGenericaEstilo3.Font.Bold = true;
                claseGenericaEstilo3.Font.FontSize = 13;
                document.SetCellStyle(intNumeroFila, 3, claseGenericaEstilo3);

                document.SetCellValue(intNumeroFila, 4, string.Format("=SUM({0}{1},{0}{2})", "D", intNumeroFila - 1, intNumeroFila - 2));
                document.SetCellStyle(intNumeroFila, 4, claseGenericaEstilo);

                document.AutoFitColumn(0, 100);

                document.SaveAs(strPath);

                NAR(document);

                try
                {
                    Process.Start(strPath);
                }
                catch (Exception ex)
                {
                    añadirVentanaAviso(ex.Message);
                }
            }
        }
        #endregion
        #region IrGenerarBcc
        /// <summary>
        /// Hands BC3 generation to DefinicionProyecto's button handler, with null sender and
        /// arguments.
        /// </summary>
        public void GenerarBC3()
        {

            DefinicionProyecto.btnGenerarBC3_Click(null,null);
            
        }
        #endregion

        #region Metodos Privados
        /// <summary>
        /// Agregar ventana de aviso
        /// </summary>
        /// <param name="textoAMostrar"></param>
        private void añadirVentanaAviso(string textoAMostrar)
        {
            // Shows a modal notice with the given text, owned by this control.
            VentanaFallo objVentanaFallo = new VentanaFallo(textoAMostrar);
            if (objVentanaFallo.ShowDialog(this) == DialogResult.OK)
            {
                objVentanaFallo.Close();
            }
        }
        #endregion

        #region Diseñador
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label lblAjuste;
        private System.Windows.Forms.Label lblTotalTexto;
        private System.Windows.Forms.Label lblImprevistosTexto;
        private System.Windows.Forms.Label lblPorcentaje;
        private System.Windows.Forms.Label lblSumaTexto;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.Label lblSuma;
        private System.Windows.Forms.Label lblImprevistos;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Public so the host can reach the grid and the two input boxes directly.
        /// </summary>
        public System.Windows.Forms.DataGridView gridPresupuesto;
        public System.Windows.Forms.TextBox txtAjuste;
        public System.Windows.Forms.TextBox txtImprevistos;

        /// <summary>
        /// Designer disposal of the component container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the grid fills the upper split panel and a six-column table below holds
        /// the factor box and the totals. Several settings support the logic above: the grid starts
        /// read-only until SetGridStyle, EditOnEnter starts editing as soon as an IMPORTE cell is
        /// entered, MultiSelect off with full-row selection yields the single SelectedRows[0] the
        /// delete and replace methods use, and users cannot add or delete rows themselves.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gridPresupuesto = new System.Windows.Forms.DataGridView();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblSuma = new System.Windows.Forms.Label();
            this.lblTotalTexto = new System.Windows.Forms.Label();
            this.lblImprevistosTexto = new System.Windows.Forms.Label();
            this.lblTotal = new System.Windows.Forms.Label();
            this.lblImprevistos = new System.Windows.Forms.Label();
            this.lblSumaTexto = new System.Windows.Forms.Label();
            this.lblPorcentaje = new System.Windows.Forms.Label();
            this.txtAjuste = new System.Windows.Forms.TextBox();
            this.lblAjuste = new System.Windows.Forms.Label();
            this.txtImprevistos = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPresupuesto)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gridPresupuesto);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(32, 15, 32, 10);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(32, 3, 32, 5);
            this.splitContainer1.Size = new System.Drawing.Size(1020, 872);
            this.splitContainer1.SplitterDistance = 675;
            this.splitContainer1.TabIndex = 0;
            // 
            // gridPresupuesto
            // 
            this.gridPresupuesto.AllowUserToAddRows = false;
            this.gridPresupuesto.AllowUserToDeleteRows = false;
            this.gridPresupuesto.AllowUserToResizeColumns = false;
            this.gridPresupuesto.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(214, 223, 87);
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.gridPresupuesto.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.gridPresupuesto.BackgroundColor = System.Drawing.Color.FromArgb(212, 215, 227);
            this.gridPresupuesto.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridPresupuesto.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(175, 175, 178);
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(70, 70, 70);
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridPresupuesto.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.gridPresupuesto.ColumnHeadersHeight = 25;
            this.gridPresupuesto.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Titillium Web", 9.25F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(214, 223, 87);
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridPresupuesto.DefaultCellStyle = dataGridViewCellStyle3;
            this.gridPresupuesto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPresupuesto.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridPresupuesto.Location = new System.Drawing.Point(32, 15);
            this.gridPresupuesto.Margin = new System.Windows.Forms.Padding(0);
            this.gridPresupuesto.MultiSelect = false;
            this.gridPresupuesto.Name = "gridPresupuesto";
            this.gridPresupuesto.ReadOnly = true;
            this.gridPresupuesto.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Titillium Web", 9.25F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.GreenYellow;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridPresupuesto.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.gridPresupuesto.RowHeadersVisible = false;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.Color.FromArgb(214, 237, 87);
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.gridPresupuesto.RowsDefaultCellStyle = dataGridViewCellStyle5;
            this.gridPresupuesto.RowTemplate.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            this.gridPresupuesto.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(231, 249, 252);
            this.gridPresupuesto.RowTemplate.DefaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.gridPresupuesto.RowTemplate.Height = 30;
            this.gridPresupuesto.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridPresupuesto.Size = new System.Drawing.Size(956, 650);
            this.gridPresupuesto.TabIndex = 1091;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(212, 215, 227);
            this.tableLayoutPanel1.ColumnCount = 6;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.76439F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 18.01047F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 34.65968F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 5.340314F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 2.722513F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 24.50262F));
            this.tableLayoutPanel1.Controls.Add(this.lblSuma, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblTotalTexto, 5, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblImprevistosTexto, 5, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblTotal, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblImprevistos, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblSumaTexto, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblPorcentaje, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtAjuste, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblAjuste, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtImprevistos, 3, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(32, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(956, 185);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lblSuma
            // 
            this.lblSuma.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblSuma.AutoSize = true;
            this.lblSuma.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblSuma.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblSuma.Location = new System.Drawing.Point(516, 20);
            this.lblSuma.Name = "lblSuma";
            this.lblSuma.Size = new System.Drawing.Size(125, 20);
            this.lblSuma.TabIndex = 1168;
            this.lblSuma.Text = "Suma de subtotales:";
            // 
            // lblTotalTexto
            // 
            this.lblTotalTexto.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblTotalTexto.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblTotalTexto.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.lblTotalTexto.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTotalTexto.Location = new System.Drawing.Point(733, 142);
            this.lblTotalTexto.Name = "lblTotalTexto";
            this.lblTotalTexto.Size = new System.Drawing.Size(220, 22);
            this.lblTotalTexto.TabIndex = 1170;
            this.lblTotalTexto.Text = "ejemplo";
            this.lblTotalTexto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblImprevistosTexto
            // 
            this.lblImprevistosTexto.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblImprevistosTexto.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblImprevistosTexto.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.lblImprevistosTexto.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblImprevistosTexto.Location = new System.Drawing.Point(733, 80);
            this.lblImprevistosTexto.Name = "lblImprevistosTexto";
            this.lblImprevistosTexto.Size = new System.Drawing.Size(220, 22);
            this.lblImprevistosTexto.TabIndex = 1171;
            this.lblImprevistosTexto.Text = "ejemplo";
            this.lblImprevistosTexto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTotal
            // 
            this.lblTotal.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblTotal.AutoSize = true;
            this.lblTotal.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblTotal.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTotal.Location = new System.Drawing.Point(490, 143);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(151, 20);
            this.lblTotal.TabIndex = 1167;
            this.lblTotal.Text = "TOTAL PRESUPUESTO (€)";
            this.lblTotal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblImprevistos
            // 
            this.lblImprevistos.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblImprevistos.AutoSize = true;
            this.lblImprevistos.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblImprevistos.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblImprevistos.Location = new System.Drawing.Point(562, 81);
            this.lblImprevistos.Name = "lblImprevistos";
            this.lblImprevistos.Size = new System.Drawing.Size(79, 20);
            this.lblImprevistos.TabIndex = 1165;
            this.lblImprevistos.Text = "Imprevistos:";
            this.lblImprevistos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSumaTexto
            // 
            this.lblSumaTexto.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblSumaTexto.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblSumaTexto.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.lblSumaTexto.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblSumaTexto.Location = new System.Drawing.Point(733, 19);
            this.lblSumaTexto.Name = "lblSumaTexto";
            this.lblSumaTexto.Size = new System.Drawing.Size(220, 22);
            this.lblSumaTexto.TabIndex = 1172;
            this.lblSumaTexto.Text = "ejemplo";
            this.lblSumaTexto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPorcentaje
            // 
            this.lblPorcentaje.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPorcentaje.AutoSize = true;
            this.lblPorcentaje.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPorcentaje.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblPorcentaje.Location = new System.Drawing.Point(698, 81);
            this.lblPorcentaje.Name = "lblPorcentaje";
            this.lblPorcentaje.Size = new System.Drawing.Size(16, 20);
            this.lblPorcentaje.TabIndex = 1166;
            this.lblPorcentaje.Text = "%";
            this.lblPorcentaje.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtAjuste
            // 
            this.txtAjuste.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtAjuste.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtAjuste.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAjuste.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.txtAjuste.Location = new System.Drawing.Point(144, 17);
            this.txtAjuste.Name = "txtAjuste";
            this.txtAjuste.Size = new System.Drawing.Size(162, 27);
            this.txtAjuste.TabIndex = 1150;
            this.txtAjuste.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblAjuste
            // 
            this.lblAjuste.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblAjuste.AutoSize = true;
            this.lblAjuste.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblAjuste.Location = new System.Drawing.Point(3, 20);
            this.lblAjuste.Name = "lblAjuste";
            this.lblAjuste.Size = new System.Drawing.Size(109, 20);
            this.lblAjuste.TabIndex = 1149;
            this.lblAjuste.Text = "Ajuste de precios:";
            // 
            // txtImprevistos
            // 
            this.txtImprevistos.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.txtImprevistos.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtImprevistos.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtImprevistos.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.txtImprevistos.Location = new System.Drawing.Point(648, 78);
            this.txtImprevistos.Name = "txtImprevistos";
            this.txtImprevistos.Size = new System.Drawing.Size(44, 27);
            this.txtImprevistos.TabIndex = 1169;
            this.txtImprevistos.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // Presupuesto
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.Name = "Presupuesto";
            this.Size = new System.Drawing.Size(1020, 872);
            this.Load += new System.EventHandler(this.Presupuesto_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridPresupuesto)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region ClaseAuxiliar
        /// <summary>
        /// View model behind the totals area: it holds the factor, the chapter sum, the percentage
        /// and the derived contingency and total, each amount with an N2 text copy for display, and
        /// every setter calls NotifyPropertyChanged so the bound labels refresh.
        /// </summary>
        public class cUIData : BaseViewModel
        {
            #region private
            private decimal _AjustePrecio;
            private decimal _SumaTotal;
            private int _Imprevistos;
            private string _AjustePrecioFormated = string.Empty;
            private string _SumaTotalFormated = string.Empty;

            private decimal _ImprevistosCalculo;
            private decimal _TotalPresupuesto;
            private string _ImprevistosCalculoFormated = string.Empty;
            private string _TotalPresupuestoFormated = string.Empty;
            #endregion
            #region get/set
            public string AjustePrecioFormated { get => _AjustePrecioFormated; private set { _AjustePrecioFormated = value; NotifyPropertyChanged(); } }
            public decimal AjustePrecio { get => _AjustePrecio; set { _AjustePrecio = value; AjustePrecioFormated = value.ToString("N2"); NotifyPropertyChanged(); } }

            /// <summary>
            /// Setting the sum refreshes the total with the contingency amount as it stands, so a
            /// new sum needs CalcularImprevistos afterwards. At 5 %, a sum of 1000 gives
            /// contingency 50 and total 1050; changing the sum to 2000 alone gives 2050, until
            /// CalcularImprevistos makes them 100 and 2100.
            /// </summary>
            public decimal SumaTotal { get => _SumaTotal; set { _SumaTotal = value; CalcularTotalPresupuesto(); SumaTotalFormated = value.ToString("N2"); NotifyPropertyChanged(); } }
            public string SumaTotalFormated { get => _SumaTotalFormated; private set { _SumaTotalFormated = value; NotifyPropertyChanged(); } }
            /// <summary>
            /// Setting the percentage does not recalculate; callers follow it with
            /// CalcularImprevistos.
            /// </summary>
            public int Imprevistos { get => _Imprevistos; set { _Imprevistos = value; NotifyPropertyChanged(); } }
            public string ImprevistosCalculoFormated { get => _ImprevistosCalculoFormated; private set { _ImprevistosCalculoFormated = value; NotifyPropertyChanged(); } }
            public decimal ImprevistosCalculo { get => _ImprevistosCalculo; private set { _ImprevistosCalculo = value; ImprevistosCalculoFormated = value.ToString("N2"); NotifyPropertyChanged(); } }

            public string TotalPresupuestoFormated { get => _TotalPresupuestoFormated; private set { _TotalPresupuestoFormated = value; NotifyPropertyChanged(); } }
            public decimal TotalPresupuesto { get => _TotalPresupuesto; set { _TotalPresupuesto = value; TotalPresupuestoFormated = value.ToString("N2"); NotifyPropertyChanged(); } }
            #endregion
            #region CalcularImprevistos
            public void CalcularImprevistos()
            {
                // The cast to decimal before dividing keeps the fraction: 5 / 100 in integers is
                // 0, while 5m / 100 is 0.05, so a sum of 1000 gives 50.
                ImprevistosCalculo = SumaTotal * ((decimal)Imprevistos / 100);

                CalcularTotalPresupuesto();
            }
            #endregion
            #region CalcularTotalPresupuesto
            /// <summary>
            /// The grand total is the contingency amount plus the chapter sum; setting
            /// TotalPresupuesto also refreshes its formatted text for the bottom label.
            /// </summary>
            private void CalcularTotalPresupuesto()
            {
                TotalPresupuesto = ImprevistosCalculo + SumaTotal;
            }
            #endregion
        }
        #endregion

    }
}
