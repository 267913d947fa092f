using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanvoTor;
using NorveVia;
using NorveVia.InterfazUsuario;
using FilaPantallaEsquemaEnum = ObsaVio.Enums.FilaPantallaEsquemaEnum;
using GridPresupuestosTipoFilaEnum = ObsaVio.Enums.GridPresupuestosTipoFilaEnum;

namespace Drarevel.Controles.Esquema
{
    /// <summary>
    /// Vista de esquema del presupuesto. Cada edificio (necesidad 46 arriba, 49 abajo) es una
    /// EsquemaTable con una columna por material que lo compone según consta_de; el resto de
    /// materiales va en una tercera fila que no se puede reordenar. Cada material es un PicEsquema
    /// con su esquema (o su imagen) de Global.pathEsquemas y su nombre debajo.
    /// </summary>
    public class PanelEsquema : UserControl
    {
        #region Propiedades
        public DefinicionProyecto DefinicionProyecto { get; set; }
        public BindingList<cGridPresupuestos> CGridPresupuestos { get; set; }
        public cGridPresupuestos cGridPresupuestosSeleccionada { get { return _seleccionada; } }
        #endregion

        #region Eventos
        public event EventHandler Event_Click_PicEsquema;
        public event EventHandler Event_Click_PicEsquema_Definicion;
        public event EventHandler Event_Click_PicEsquema_Sustitucion;
        public event EventHandler Event_Borrado;

        public enum MoverEnum { Izquierda, Derecha }
        #endregion

        #region Variables_Miembro
        private const int idNecesidadEdificioSuperior = TorsaLia.Constantes.IDNecesidadEdificioSeccionamiento;
        private const int idNecesidadEdificioInferior = TorsaLia.Constantes.IDNecesidadEdificioTransformacion;

        /// <summary>
        /// Ordenada por NecesidadPadre y Orden; el orden de una fila de edificio es el de esta lista,
        /// que también sigue la generación de planos.
        /// </summary>
        public List<Consta_de> _lstConstaDe = new List<Consta_de>();

        public bool edificioSuperiorVisible;
        public bool edificioInferiorVisible;

        public EsquemaTable panelTablaSuperior = Tabla();
        public EsquemaTable panelTablaInferior = Tabla();
        private EsquemaTable tablaResto = Tabla();

        public Label lblPrecioValueArriba = new Label { AutoSize = true };
        public Label lblPrecioValueAbajo = new Label { AutoSize = true };
        private Label lblEdificioSuperior = new Label { AutoSize = true };
        private Label lblEdificioInferior = new Label { AutoSize = true };
        private FlowLayoutPanel cabeceraSuperior = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
        private FlowLayoutPanel cabeceraInferior = new FlowLayoutPanel { AutoSize = true, WrapContents = false };

        private List<PicEsquema> _celdas = new List<PicEsquema>();
        private Dictionary<string, Image> _imagenes = new Dictionary<string, Image>();
        private cGridPresupuestos _seleccionada;
        private bool _verImagenes;
        private List<TVPEntidadValorDL> _preferentes;
        private MaterialesBL materialesBL = new MaterialesBL();
        #endregion

        #region Constructors
        public PanelEsquema(BindingList<cGridPresupuestos> pCGridPresupuestos, List<TVPEntidadValorDL> pPreferentes)
        {
            CGridPresupuestos = pCGridPresupuestos;
            _preferentes = pPreferentes;

            AutoScroll = true;
            FlowLayoutPanel filas = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true };
            cabeceraSuperior.Controls.AddRange(new Control[] { lblEdificioSuperior, lblPrecioValueArriba });
            cabeceraInferior.Controls.AddRange(new Control[] { lblEdificioInferior, lblPrecioValueAbajo });
            filas.Controls.AddRange(new Control[] { cabeceraSuperior, panelTablaSuperior, cabeceraInferior, panelTablaInferior,
                                                    new Label { AutoSize = true, Text = "Otros materiales" }, tablaResto });
            Controls.Add(filas);

            // Sólo los edificios tienen material propio, y con él su menú de borrar, sustituir y definir.
            foreach (EsquemaTable tabla in new[] { panelTablaSuperior, panelTablaInferior })
            {
                tabla.BackColor = Color.Gainsboro;
                tabla.Event_EsquemaTable_Seleccionada += Celda_Seleccionada;
                tabla.Event_EsquemaTable_Quitar_Seleccion += Celda_Quitar_Seleccion;
                tabla.Event_Click_EsquemaTable += Celda_Click;
                tabla.Event_Click_EsquemaTable_Definicion += Celda_Definicion;
                tabla.Event_Click_EsquemaTable_Sustitucion += Celda_Sustitucion;
                tabla.Event_Click_EsquemaTable_Borrado += Celda_Borrado;
            }

            setEdificiosVisibles(null);
            Consta_De();
            SetControls();
        }

        private static EsquemaTable Tabla()
        {
            return new EsquemaTable { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, RowCount = 2, Padding = new Padding(8) };
        }
        #endregion

        #region Eventos_Control
        /// <summary>
        /// Una sola selección en todo el panel: al seleccionar una celda se quita el borde a las demás.
        /// </summary>
        private void Celda_Seleccionada(object sender, EventArgs e)
        {
            _seleccionada = (cGridPresupuestos)sender;
            foreach (IEsquema item in _celdas.Cast<IEsquema>().Concat(new IEsquema[] { panelTablaSuperior, panelTablaInferior }))
            {
                if (item.GetcGridPresupuestos() != _seleccionada) item.Deseleccionar();
            }
            InicializarArrowsState();
        }

        private void Celda_Quitar_Seleccion(object sender, EventArgs e)
        {
            _seleccionada = null;
            InicializarArrowsState();
        }

        /// <summary>
        /// La celda manda el control o null; hacia DefinicionProyecto va el material o null.
        /// </summary>
        private void Celda_Click(object sender, EventArgs e)
        {
            if (Event_Click_PicEsquema != null) Event_Click_PicEsquema(sender == null ? null : _seleccionada, e);
        }

        private void Celda_Definicion(object sender, EventArgs e)
        {
            if (Event_Click_PicEsquema_Definicion != null) Event_Click_PicEsquema_Definicion(sender, e);
        }

        private void Celda_Sustitucion(object sender, EventArgs e)
        {
            if (Event_Click_PicEsquema_Sustitucion != null) Event_Click_PicEsquema_Sustitucion(sender, e);
        }

        /// <summary>
        /// El menú contextual selecciona la celda antes de abrirse, así que se borra la seleccionada.
        /// </summary>
        private void Celda_Borrado(object sender, EventArgs e)
        {
            EliminarMaterial(_preferentes);
        }

        /// <summary>
        /// Alterna entre el esquema eléctrico y la imagen de cada material.
        /// </summary>
        public void btnImagenes_Click(object sender, EventArgs e)
        {
            _verImagenes = !_verImagenes;
            ActualizarImagenes();
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Con pBorrado (ya quitado o a punto de quitarse) ese edificio deja de contar; con null se
        /// mira sólo lo que hay en el presupuesto.
        /// </summary>
        public void setEdificiosVisibles(cGridPresupuestos pBorrado)
        {
            edificioSuperiorVisible = Edificio(idNecesidadEdificioSuperior, pBorrado) != null;
            edificioInferiorVisible = Edificio(idNecesidadEdificioInferior, pBorrado) != null;
            SetUpperBuildingVisible(edificioSuperiorVisible);
            SetLowerBuildingVisible(edificioInferiorVisible);
        }

        public void SetUpperBuildingVisible(bool pVisible)
        {
            cabeceraSuperior.Visible = panelTablaSuperior.Visible = pVisible;
        }

        public void SetLowerBuildingVisible(bool pVisible)
        {
            cabeceraInferior.Visible = panelTablaInferior.Visible = pVisible;
        }

        /// <summary>
        /// Recarga consta_de con el material de cada edificio visible (0 si no lo hay). Lo que ya se
        /// había desplazado con Mover conserva su orden.
        /// </summary>
        public void Consta_De()
        {
            List<Consta_de> anterior = _lstConstaDe;
            _lstConstaDe = materialesBL.Consta_De(IdMaterialEdificio(edificioSuperiorVisible, idNecesidadEdificioSuperior),
                                                  IdMaterialEdificio(edificioInferiorVisible, idNecesidadEdificioInferior), _preferentes) ?? new List<Consta_de>();
            foreach (Consta_de item in _lstConstaDe)
            {
                Consta_de previo = anterior.Find(x => x.NecesidadPadre == item.NecesidadPadre && x.NecesidadHija == item.NecesidadHija);
                if (previo != null) item.Orden = previo.Orden;
            }
            _lstConstaDe = _lstConstaDe.OrderBy(x => x.NecesidadPadre).ThenBy(x => x.Orden).ToList();
        }

        /// <summary>
        /// Vuelve a crear las celdas desde CGridPresupuestos y quita la selección.
        /// </summary>
        public void SetControls()
        {
            panelTablaSuperior.cGridPresupuestos = edificioSuperiorVisible ? Edificio(idNecesidadEdificioSuperior, null) : null;
            panelTablaInferior.cGridPresupuestos = edificioInferiorVisible ? Edificio(idNecesidadEdificioInferior, null) : null;
            SetUpperBuildingVisible(panelTablaSuperior.cGridPresupuestos != null);
            SetLowerBuildingVisible(panelTablaInferior.cGridPresupuestos != null);
            lblEdificioSuperior.Text = Titulo(panelTablaSuperior.cGridPresupuestos);
            lblEdificioInferior.Text = Titulo(panelTablaInferior.cGridPresupuestos);
            lblPrecioValueArriba.Text = panelTablaSuperior.cGridPresupuestos?.IMPORTE.ToString("N2");
            lblPrecioValueAbajo.Text = panelTablaInferior.cGridPresupuestos?.IMPORTE.ToString("N2");

            _celdas.ForEach(pic => { ((Control)pic.Tag).Dispose(); pic.Dispose(); });
            _celdas.Clear();
            foreach (cGridPresupuestos item in CGridPresupuestos.Where(x => x.TipoFila == GridPresupuestosTipoFilaEnum.Material &&
                                                                            x != panelTablaSuperior.cGridPresupuestos && x != panelTablaInferior.cGridPresupuestos))
            {
                PicEsquema pic = new PicEsquema(item) { Size = new Size(90, 140), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.White };
                pic.Event_PicEsquema_Seleccionada += Celda_Seleccionada;
                pic.Event_PicEsquema_Quitar_Seleccion += Celda_Quitar_Seleccion;
                pic.Event_Click_PicEsquema += Celda_Click;
                pic.Event_Click_PicEsquema_Definicion += Celda_Definicion;
                pic.Event_Click_PicEsquema_Sustitucion += Celda_Sustitucion;
                pic.Event_Click_PicEsquema_Borrado += Celda_Borrado;
                pic.Tag = new Label { Text = item.NOMBREMATERIAL, Size = new Size(90, 56), TextAlign = ContentAlignment.TopCenter };
                _celdas.Add(pic);
            }

            _seleccionada = null;
            panelTablaSuperior.Deseleccionar();
            panelTablaInferior.Deseleccionar();
            if (Event_Click_PicEsquema != null) Event_Click_PicEsquema(null, new EventArgs());

            ActualizarImagenes();
            SetPosicionesControlesPaneles();
        }

        /// <summary>
        /// Coloca cada celda en su fila y columna y deja en su EsquemaUI la fila y si es la primera
        /// o la última.
        /// </summary>
        public void SetPosicionesControlesPaneles()
        {
            SuspendLayout();
            foreach (EsquemaTable tabla in new[] { panelTablaSuperior, panelTablaInferior, tablaResto })
            {
                tabla.Controls.Clear();
            }
            foreach (var fila in _celdas.Select(pic => new { pic, ubicacion = Ubicacion(pic.cGridPresupuestos) })
                                        .OrderBy(x => x.ubicacion.Item2).GroupBy(x => x.ubicacion.Item1))
            {
                EsquemaTable tabla = fila.Key == FilaPantallaEsquemaEnum.Primera ? panelTablaSuperior : fila.Key == FilaPantallaEsquemaEnum.Segunda ? panelTablaInferior : tablaResto;
                int columna = 0, total = fila.Count();
                tabla.ColumnCount = total;
                foreach (var x in fila)
                {
                    EsquemaUI esquemaUI = x.pic.cGridPresupuestos.EsquemaUI;
                    esquemaUI.FilaPantallaEsquema = fila.Key;
                    esquemaUI.PrimeroPosicionEsquemaUI = columna == 0;
                    esquemaUI.UltimoPosicionEsquemaUI = columna == total - 1;
                    tabla.Controls.Add(x.pic, columna, 0);
                    tabla.Controls.Add((Control)x.pic.Tag, columna, 1);
                    columna++;
                }
            }
            ResumeLayout();
        }

        /// <summary>
        /// Las flechas de DefinicionProyecto sólo se activan si la celda seleccionada está en una
        /// fila de edificio y tiene hueco hacia ese lado.
        /// </summary>
        public void InicializarArrowsState()
        {
            if (DefinicionProyecto == null) return;
            EsquemaUI esquemaUI = _seleccionada == null ? null : _seleccionada.EsquemaUI;
            bool mover = esquemaUI != null && esquemaUI.SePuedeMoverEsquemaUI;
            DefinicionProyecto.picIzquierda.Enabled = mover && !esquemaUI.PrimeroPosicionEsquemaUI;
            DefinicionProyecto.picDerecha.Enabled = mover && !esquemaUI.UltimoPosicionEsquemaUI;
        }

        /// <summary>
        /// Intercambia la celda seleccionada con su vecina dentro del edificio, cambiando el orden de
        /// las dos filas de consta_de.
        /// </summary>
        public void Mover(MoverEnum pMover)
        {
            PicEsquema pic = _celdas.Find(x => x.cGridPresupuestos == _seleccionada);
            if (pic == null || !_seleccionada.EsquemaUI.SePuedeMoverEsquemaUI) return;

            EsquemaTable tabla = (EsquemaTable)pic.Parent;
            List<PicEsquema> fila = tabla.Controls.OfType<PicEsquema>().OrderBy(x => tabla.GetColumn(x)).ToList();
            int vecina = fila.IndexOf(pic) + (pMover == MoverEnum.Derecha ? 1 : -1);
            if (vecina < 0 || vecina >= fila.Count) return;

            int padre = tabla.cGridPresupuestos.ID_NECESIDAD.Value;
            List<Consta_de> hijas = _lstConstaDe.Where(x => x.NecesidadPadre == padre).ToList();
            for (int i = 0; i < hijas.Count; i++) hijas[i].Orden = i;
            Consta_de a = hijas.Find(x => x.NecesidadHija == pic.cGridPresupuestos.ID_NECESIDAD);
            Consta_de b = hijas.Find(x => x.NecesidadHija == fila[vecina].cGridPresupuestos.ID_NECESIDAD);
            int orden = a.Orden;
            a.Orden = b.Orden;
            b.Orden = orden;
            _lstConstaDe = _lstConstaDe.OrderBy(x => x.NecesidadPadre).ThenBy(x => x.Orden).ToList();

            SetPosicionesControlesPaneles();
            InicializarArrowsState();
            ScrollControlIntoView(pic);
            Global.proyectoCambiado = true;
            DefinicionProyecto.DeleteFilesObsoletes();
        }

        /// <summary>
        /// Como el borrado del presupuesto: mismas comprobaciones (las de Presupuesto), confirmación,
        /// se quita de la lista y de la tabla temporal y se avisa con Event_Borrado.
        /// </summary>
        public void EliminarMaterial(List<TVPEntidadValorDL> pPreferentes)
        {
            cGridPresupuestos borrado = _seleccionada;
            if (borrado == null) return;

            Presupuesto.Presupuesto presupuesto = DefinicionProyecto._presupuesto ?? new Presupuesto.Presupuesto(Global.idProyectoActual, pPreferentes) { CGridPresupuestos = CGridPresupuestos };
            if (!presupuesto.CheckEliminarMaterial(pPreferentes, borrado)) return;

            VentanaSalir ventana = new VentanaSalir(string.Format("¿DESEA BORRAR EL MATERIAL" + Environment.NewLine + "{0} ?", borrado.NOMBREMATERIAL.ToUpper()));
            if (ventana.ShowDialog(this) != DialogResult.OK) return;

            CGridPresupuestos.Remove(borrado);
            if (borrado.Necesidad != null) materialesBL.DeleteFromTempElementosMaterialesByIdNecesidad(borrado.Necesidad.IdNecesidad);
            _seleccionada = null;
            setEdificiosVisibles(borrado);
            Global.proyectoCambiado = true;
            if (Event_Borrado != null) Event_Borrado(borrado, new EventArgs());
            DefinicionProyecto.DeleteFilesObsoletes();
        }

        private void ActualizarImagenes()
        {
            _celdas.ForEach(pic => pic.Image = Imagen(pic.cGridPresupuestos));
        }

        /// <summary>
        /// Esquema (EsquemaFinal) o imagen del material, leído una vez de Global.pathEsquemas; null si
        /// no tiene o el fichero no existe.
        /// </summary>
        private Image Imagen(cGridPresupuestos pcGridPresupuestos)
        {
            MaterialDL material = pcGridPresupuestos.Material;
            string nombre = _verImagenes ? material.Imagen : material.EsquemaFinal;
            if (string.IsNullOrEmpty(nombre)) return null;

            string path = Path.Combine(Global.pathEsquemas, nombre);
            if (!_imagenes.ContainsKey(path)) _imagenes[path] = File.Exists(path) ? Image.FromFile(path) : null;
            return _imagenes[path];
        }

        /// <summary>
        /// Fila de la celda y su orden dentro de ella: el de consta_de en los edificios; en la tercera
        /// fila primero lo que sale en consta_de y luego el orden del presupuesto.
        /// </summary>
        private Tuple<FilaPantallaEsquemaEnum, int> Ubicacion(cGridPresupuestos pcGridPresupuestos)
        {
            int posicion = Posicion(pcGridPresupuestos, panelTablaSuperior);
            if (posicion >= 0) return Tuple.Create(FilaPantallaEsquemaEnum.Primera, posicion);
            posicion = Posicion(pcGridPresupuestos, panelTablaInferior);
            if (posicion >= 0) return Tuple.Create(FilaPantallaEsquemaEnum.Segunda, posicion);
            posicion = _lstConstaDe.FindIndex(x => x.NecesidadHija == pcGridPresupuestos.ID_NECESIDAD);
            return Tuple.Create(FilaPantallaEsquemaEnum.Tercera, posicion >= 0 ? posicion : _lstConstaDe.Count + CGridPresupuestos.IndexOf(pcGridPresupuestos));
        }

        private int Posicion(cGridPresupuestos pcGridPresupuestos, EsquemaTable pTabla)
        {
            if (pTabla.cGridPresupuestos == null) return -1;
            return _lstConstaDe.FindIndex(x => x.NecesidadPadre == pTabla.cGridPresupuestos.ID_NECESIDAD && x.NecesidadHija == pcGridPresupuestos.ID_NECESIDAD);
        }

        private cGridPresupuestos Edificio(int pIdNecesidad, cGridPresupuestos pExcluido)
        {
            return CGridPresupuestos.FirstOrDefault(x => x.ID_NECESIDAD == pIdNecesidad && x != pExcluido);
        }

        private int IdMaterialEdificio(bool pVisible, int pIdNecesidad)
        {
            cGridPresupuestos edificio = pVisible ? Edificio(pIdNecesidad, null) : null;
            return edificio == null ? 0 : edificio.ID_MATERIAL.Value;
        }

        private static string Titulo(cGridPresupuestos pEdificio)
        {
            return pEdificio == null ? string.Empty : pEdificio.NOMBRENECESIDAD + ": " + pEdificio.NOMBREMATERIAL + " - Precio:";
        }
        #endregion
    }
}
