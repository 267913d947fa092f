/*
 * A picture box version of the same selectable entry: the border colour marks selection, a left
 * click toggles it, and a right click selects the box if needed and shows a context menu. A double
 * click and the menu items raise definition, delete and replace events with the entry as sender.
 * Handlers and the menu are attached only when an entry is given, through the parameterised
 * constructor or SetcGridPresupuestos, and PicEsquemaDeleteEvents detaches the handlers. The
 * events are invoked without null checks, so each must have a subscriber before the matching
 * gesture happens.
 */
using NorveVia.InterfazUsuario;
using Drarevel.Controles.Esquema;

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Drarevel.Controles.Esquema
{
    public class PicEsquema : PictureBox, IEsquema
    {
        #region Propiedades
        public Color ColorBorde { get { return _colorBorde; } set { _colorBorde = value; } }
        /// <summary>
        /// This setter only stores the field; it wires no handlers and builds no menu, unlike
        /// SetcGridPresupuestos.
        /// </summary>
        public cGridPresupuestos cGridPresupuestos { get { return _cGridPresupuestos; } set { _cGridPresupuestos = value; } }
        #endregion

        #region Eventos
        public event EventHandler Event_PicEsquema_Seleccionada;
        public event EventHandler Event_PicEsquema_Quitar_Seleccion;
        public event EventHandler Event_Click_PicEsquema;
        public event EventHandler Event_Click_PicEsquema_Definicion;
        public event EventHandler Event_Click_PicEsquema_Borrado;
        public event EventHandler Event_Click_PicEsquema_Sustitucion;
        #endregion

        #region Variables_Miembro
        private cGridPresupuestos _cGridPresupuestos = null;
        private ContextMenuStrip _menuContextualGrid = new ContextMenuStrip();

        private Color _colorBorde = Color.Transparent;

        private Color _colorSeleccion = Color.Blue;
        private Color _color_NO_Seleccion = Color.Transparent;

        /// <summary>
        /// A single ToolTip is created with the control; its text is rewritten on every mouse
        /// enter.
        /// </summary>
        ToolTip tool = new ToolTip();
        #endregion

        #region Constructors
        /// <summary>
        /// Attaches nothing, so the control ignores the mouse until SetcGridPresupuestos is called.
        /// </summary>
        public PicEsquema()
        {
        }

        public PicEsquema(cGridPresupuestos pcGridPresupuestos)
        {
            _cGridPresupuestos = pcGridPresupuestos;

            this.MouseClick += PicEsquema_MouseClick;
            this.MouseDoubleClick += PicEsquema_MouseDoubleClick;
            this.Paint += PicEsquema_Paint;
            this.MouseEnter += PicEsquema_MouseEnter;

            // MenuContextualGrid appends items on every call and has no guard against repeats.
            MenuContextualGrid();
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Removes the four handlers but leaves the menu items. Each SetcGridPresupuestos call adds
        /// one more subscription of every handler and five more menu items, so calling this first
        /// keeps events from firing twice.
        /// </summary>
        public void PicEsquemaDeleteEvents()
        {
            this.MouseClick -= PicEsquema_MouseClick;
            this.MouseDoubleClick -= PicEsquema_MouseDoubleClick;
            this.Paint -= PicEsquema_Paint;
            this.MouseEnter -= PicEsquema_MouseEnter;
        }

        #endregion

        #region Eventos_Control
        private void PicEsquema_Paint(object sender, PaintEventArgs e)
        {
            PicEsquema vcontrol = (PicEsquema)sender;
            // The 3-pixel pen is drawn on the client rectangle, so part of the right and bottom
            // strokes falls outside the visible area.
            e.Graphics.DrawRectangle(new Pen(new SolidBrush(vcontrol.ColorBorde), 3), vcontrol.ClientRectangle);
        }

        private void PicEsquema_MouseClick(object sender, MouseEventArgs e)
        {
            PicEsquema vcontrol = (PicEsquema)sender;

            if (e.Button == MouseButtons.Left)
            {
                MouseLeft(vcontrol);
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                // As in the table control, an unselected box is selected before the menu opens.
                if (vcontrol.ColorBorde == _color_NO_Seleccion) { MouseLeft(vcontrol); }
                _menuContextualGrid.Show(Cursor.Position.X, Cursor.Position.Y);
                return;
            }
        }

        private void PicEsquema_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Needs a subscriber and passes the entry, which may be null.
            Event_Click_PicEsquema_Definicion(_cGridPresupuestos, new EventArgs());
        }

        /// <summary>
        /// Toggles selection: transparent becomes blue and raises Seleccionada(entry) then
        /// Click(this); any other colour becomes transparent and raises Quitar_Seleccion(entry)
        /// then Click(null).
        /// </summary>
        private void MouseLeft(PicEsquema pPicEsquema)
        {
            if (pPicEsquema.ColorBorde == _color_NO_Seleccion)
            {
                pPicEsquema.ColorBorde = _colorSeleccion;
                Event_PicEsquema_Seleccionada(_cGridPresupuestos, new EventArgs());
                Event_Click_PicEsquema(this, new EventArgs());
            }
            else
            {
                pPicEsquema.ColorBorde = _color_NO_Seleccion;
                Event_PicEsquema_Quitar_Seleccion(_cGridPresupuestos, new EventArgs());
                Event_Click_PicEsquema(null, new EventArgs());
            }
            pPicEsquema.Refresh();
        }

        private void PicEsquema_MouseEnter(object sender, EventArgs e)
        {
            // The text is rebuilt on each enter, so it reflects the current entry, which must not
            // be null here.
            tool.SetToolTip(this, _cGridPresupuestos.NOMBRENECESIDAD.ToString() + ": " + _cGridPresupuestos.NOMBREMATERIAL.ToString());
        }
        #endregion

        /// <summary>
        /// Wires the same handlers and menu as the parameterised constructor, for a box made with
        /// the parameterless one.
        /// </summary>
        public void SetcGridPresupuestos(cGridPresupuestos pcGridPresupuestos)
        {
            _cGridPresupuestos = pcGridPresupuestos;

            this.MouseClick += PicEsquema_MouseClick;
            this.MouseDoubleClick += PicEsquema_MouseDoubleClick;
            this.Paint += PicEsquema_Paint;
            this.MouseEnter += PicEsquema_MouseEnter;

            MenuContextualGrid();
        }

        /// <summary>
        /// Only a blue border is cleared and repainted; no event is raised.
        /// </summary>
        public void Deseleccionar()
        {
            if (ColorBorde == _colorSeleccion)
            {
                ColorBorde = _color_NO_Seleccion;
                this.Refresh();
            }
        }

        #region menu_Contextual
        private void MenuContextualGrid()
        {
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
            Event_Click_PicEsquema_Borrado(_cGridPresupuestos, new EventArgs());
        }

        private void MenuContextualSustituir(object sender, EventArgs e)
        {
            Event_Click_PicEsquema_Sustitucion(_cGridPresupuestos, new EventArgs());
        }

        private void MenuContextualDefinicion(object sender, EventArgs e)
        {
            Event_Click_PicEsquema_Definicion(_cGridPresupuestos, new EventArgs());
        }
        #endregion

        /// <summary>
        /// Returns the stored entry, or null when none has been set.
        /// </summary>
        public cGridPresupuestos GetcGridPresupuestos()
        {
            cGridPresupuestos vendescGridPresupuestos = null;

            if (_cGridPresupuestos != null) vendescGridPresupuestos = _cGridPresupuestos;

            return vendescGridPresupuestos;
        }
    }
}
