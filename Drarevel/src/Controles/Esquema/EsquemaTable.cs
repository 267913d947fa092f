/*
 * A table panel that shows one cGridPresupuestos entry and keeps its selection state as a border
 * colour. Assigning the cGridPresupuestos property runs SetEstadoPanel, which clears the border
 * and tooltip when the entry is null or builds the context menu once otherwise, and then attaches
 * a tooltip. A left click toggles between selected (blue) and unselected (transparent) and raises
 * selection events with the entry as sender. A right click selects the panel first if it is
 * unselected, then shows a menu whose items raise delete, replace and definition events. A double
 * click raises the definition event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorveVia.InterfazUsuario;

namespace Drarevel.Controles.Esquema
{
    public class EsquemaTable : TableLayoutPanel, IEsquema
    {
        #region Propiedades
        public BorderStyle TableBorderStyle { get { return _borderStyle; } set { _borderStyle = value; } }
        /// <summary>
        /// ColorBorde doubles as the selection flag: MouseLeft and the right-click path compare it
        /// with the transparent unselected colour. Setting it does not repaint, so callers follow
        /// it with Refresh.
        /// </summary>
        public Color ColorBorde { get { return _colorBorde; } set { _colorBorde = value; } }
        public cGridPresupuestos cGridPresupuestos
        {
            get { return _cGridPresupuestos; }
            // The field is assigned before SetEstadoPanel because that method reads it back
            // through this property's getter; a null value still reaches SetEstadoPanel so the
            // border and tooltip get cleared.
            set
            {
                _cGridPresupuestos = value;

                SetEstadoPanel();

                if (_cGridPresupuestos == null) return;

                // A new ToolTip is created on every non-null assignment, with the text
                // "requirement name: material name" built from the entry.
                tool = new ToolTip();
                tool.SetToolTip(this, _cGridPresupuestos.NOMBRENECESIDAD.ToString() + ": " + _cGridPresupuestos.NOMBREMATERIAL.ToString());
            }
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Seleccionada and Quitar_Seleccion pass the entry itself as sender, not the control.
        /// </summary>
        public event EventHandler Event_EsquemaTable_Seleccionada;

        public event EventHandler Event_EsquemaTable_Quitar_Seleccion;

        /// <summary>
        /// The sender is this control when the click selects it and null when the click deselects
        /// it, so handlers can tell the two cases apart.
        /// </summary>
        public event EventHandler Event_Click_EsquemaTable;

        /// <summary>
        /// Raised both by a double click and by the "Definición Material" menu item.
        /// </summary>
        public event EventHandler Event_Click_EsquemaTable_Definicion;

        public event EventHandler Event_Click_EsquemaTable_Borrado;
        public event EventHandler Event_Click_EsquemaTable_Sustitucion;
        #endregion

        #region Variables_Miembro
        private cGridPresupuestos _cGridPresupuestos = null;
        /// <summary>
        /// Filled by MenuContextual, once only, the first time a non-null entry is set.
        /// </summary>
        private ContextMenuStrip _menuContextualGrid = new ContextMenuStrip();

        private Color _colorBorde = Color.Transparent;

        private BorderStyle _borderStyle = BorderStyle.FixedSingle;

        /// <summary>
        /// Blue marks a selected panel; transparent marks an unselected one and is also the initial
        /// border colour, so a new panel starts unselected.
        /// </summary>
        private Color _colorSeleccion = Color.Blue;
        private Color _color_NO_Seleccion = Color.Transparent;

        ToolTip tool;

        public Panel _panelPadre = null;
        #endregion

        #region Constructors
        public EsquemaTable()
        {
            this.VerticalScroll.Enabled = false;

            // In the designer the constructor returns before wiring mouse and paint handlers, so
            // the design surface does not react to clicks.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            this.MouseClick += EsquemaTable_MouseClick;
            this.MouseDoubleClick += EsquemaTable_MouseDoubleClick;
            this.Paint += EsquemaTable_Paint;
        }
        #endregion

        #region Eventos_Control
        private void EsquemaTable_Paint(object sender, PaintEventArgs e)
        {
            var _ = (EsquemaTable)sender;

            Rectangle rFull = new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y,
                                           this.ClientRectangle.Width, this.ClientRectangle.Height);


            // The 5-pixel pen is centred on the rectangle's edges, so only the inner part of each
            // stroke falls inside the client area; a transparent colour draws no visible frame.
            Pen pFull = new Pen(ColorBorde, 5);  //o el ancho de borde que necesites
            e.Graphics.DrawRectangle(pFull, rFull);
        }

        private void EsquemaTable_MouseClick(object sender, MouseEventArgs e)
        {
            // Without an entry there is nothing to select, and no context menu exists.
            if (_cGridPresupuestos == null) return;

            EsquemaTable vcontrol = (EsquemaTable)sender;

            if (e.Button == MouseButtons.Left)
            {
                MouseLeft(vcontrol);
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                // Right-clicking an unselected panel selects it first, so the menu always acts on
                // a selected entry; an already selected panel stays selected.
                if (vcontrol.ColorBorde == _color_NO_Seleccion) { MouseLeft(vcontrol); }
                // The menu is shown at the cursor's screen position, not relative to the panel.
                _menuContextualGrid.Show(Cursor.Position.X, Cursor.Position.Y);
                return;
            }
        }
        private void EsquemaTable_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (_cGridPresupuestos == null) return;

            if (Event_Click_EsquemaTable_Definicion != null) Event_Click_EsquemaTable_Definicion(_cGridPresupuestos, new EventArgs());
        }

        /// <summary>
        /// Toggles selection. Example: border transparent, so it becomes blue, then
        /// Seleccionada(entry) and Click(this) are raised; border blue, so it becomes transparent,
        /// then Quitar_Seleccion(entry) and Click(null). Any colour other than transparent counts
        /// as selected.
        /// </summary>
        private void MouseLeft(EsquemaTable pEsquemaTable)
        {
            if (_cGridPresupuestos == null) return;

            if (pEsquemaTable.ColorBorde == _color_NO_Seleccion)
            {
                pEsquemaTable.ColorBorde = _colorSeleccion;
                if (Event_EsquemaTable_Seleccionada != null) Event_EsquemaTable_Seleccionada(_cGridPresupuestos, new EventArgs());
                if (Event_Click_EsquemaTable != null) Event_Click_EsquemaTable(this, new EventArgs());
            }
            else
            {
                pEsquemaTable.ColorBorde = _color_NO_Seleccion;
                if (Event_EsquemaTable_Quitar_Seleccion != null) Event_EsquemaTable_Quitar_Seleccion(_cGridPresupuestos, new EventArgs());
                if (Event_Click_EsquemaTable != null) Event_Click_EsquemaTable(null, new EventArgs());
            }
            // Refresh repaints at once, because changing ColorBorde alone does not invalidate the
            // panel.
            pEsquemaTable.Refresh();
        }
        #endregion

        #region menu_Contextual
        private void MenuContextual()
        {
            // The item-count check keeps repeated SetEstadoPanel calls from adding duplicate
            // items; the order is Borrar, separator, Sustituir, separator, Definición.
            if (_cGridPresupuestos == null || !_menuContextualGrid.Items.Count.Equals(0)) return;

            ToolStripMenuItem _MCBorrar = new ToolStripMenuItem("Borrar", Drarevel.Properties.Resources.eliminar, MenuContextualBorrar);
            _menuContextualGrid.Items.Add(_MCBorrar);

            ToolStripSeparator _MCSeparador = new ToolStripSeparator();
            _menuContextualGrid.Items.Add(_MCSeparador);



            ToolStripMenuItem _MCSustituir = new ToolStripMenuItem("Sustituir Material", Drarevel.Properties.Resources.sustituir, MenuContextualSustituir);
            _menuContextualGrid.Items.Add(_MCSustituir);

            _MCSeparador = new ToolStripSeparator();
            _menuContextualGrid.Items.Add(_MCSeparador);



            ToolStripMenuItem _MCDefinicion = new ToolStripMenuItem("Definición Material", Drarevel.Properties.Resources.edit_material, MenuContextualDefinicion);
            _menuContextualGrid.Items.Add(_MCDefinicion);
        }

        private void MenuContextualBorrar(object sender, EventArgs e)
        {
            // Each menu handler forwards the current entry as sender and raises nothing when the
            // event has no subscribers.
            if (Event_Click_EsquemaTable_Borrado != null) Event_Click_EsquemaTable_Borrado(_cGridPresupuestos, new EventArgs());
        }

        private void MenuContextualSustituir(object sender, EventArgs e)
        {
            if (Event_Click_EsquemaTable_Sustitucion != null) Event_Click_EsquemaTable_Sustitucion(_cGridPresupuestos, new EventArgs());
        }

        private void MenuContextualDefinicion(object sender, EventArgs e)
        {
            if (Event_Click_EsquemaTable_Definicion != null) Event_Click_EsquemaTable_Definicion(_cGridPresupuestos, new EventArgs());
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Clears the selection without raising any event, unlike a user click.
        /// </summary>
        public void Deseleccionar()
        {
            ColorBorde = _color_NO_Seleccion;
            this.Refresh();
        }

        public cGridPresupuestos GetcGridPresupuestos()
        {
            cGridPresupuestos vendescGridPresupuestos = null;

            if (_cGridPresupuestos != null) vendescGridPresupuestos = _cGridPresupuestos;

            return vendescGridPresupuestos;
        }

        /// <summary>
        /// With no entry, it removes the border style, resets the colour and detaches and drops the
        /// tooltip; with an entry, it only ensures the context menu exists.
        /// </summary>
        public void SetEstadoPanel()
        {
            if (cGridPresupuestos == null)
            {
                BorderStyle = BorderStyle.None;
                ColorBorde = _color_NO_Seleccion;
                if (tool != null)
                {
                    tool.SetToolTip(this, null);
                    tool = null;
                }
            }
            else
            {
                MenuContextual();
            }
        }
        #endregion
        /// <summary>
        /// A FixedSize grow style stops the table adding rows or columns once its cells are full;
        /// adding past that throws instead.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // EsquemaTable
            // 
            this.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.ResumeLayout(false);
        }
    }
}
