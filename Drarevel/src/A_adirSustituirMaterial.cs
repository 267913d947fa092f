/*
 * Lets the user pick a material, either to add to a budget or to replace an existing budget row,
 * and reports the choice back through one of two events. Which constructor runs fixes the mode:
 * the add constructor keeps only the Material rows of the budget grid, and the replace constructor
 * also takes the chapters and the row being replaced. On load, add mode asks MaterialesBL for the
 * chapters and builds a nested chapter, line, family, material and need tree, while replace mode
 * builds a flat list of material nodes. Each selection enables Aceptar only for the node kind the
 * mode needs. Aceptar checks the choice in add mode, raises the matching event with the new
 * cGridPresupuestos and closes the form.
 */
using LanvoTor;
using NorveVia;
using NorveVia.InterfazUsuario;
using ObsaVio;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using static ObsaVio.Enums;

namespace Drarevel
{
    public partial class AñadirSustituirMaterial : Form
    {
        /// <summary>
        /// Taken from Global in both constructors; it fills in the characteristics and amounts of
        /// the chosen material before the new grid row is built.
        /// </summary>
        EntidadRelacionesQueryBL entidadRelacionesQueryBL;
        //Pasamos el listado de capítulos con sus líneas y familias, pero no con sus materiales ni sus necesidades
        List<Presupuestos_UI> _capitulos;
        NecesidadesBL necesidadBL = new NecesidadesBL();
        /// <summary>
        /// Supplies the add-mode chapters, the family of the chosen material and the per-line
        /// checks in Aceptar_Añadir.
        /// </summary>
        MaterialesBL materialBL = new MaterialesBL();
        //Mantenemos una tvLista de capítulos porque luego además de la lista de treeview materiales
        //Para volver a meterlos en las treeView
        List<CapitulosTreeView> _listaCapitulosTreeView = new List<CapitulosTreeView>();
        /// <summary>
        /// Flat node list for replace mode, created lazily in CargarTreeViewSustituir; it stays
        /// null in add mode.
        /// </summary>
        List<MaterialesTreeView> _listaMaterialesTreeView;
        /// <summary>
        /// Set by whichever constructor runs and not changed afterwards; the load, selection and
        /// accept handlers all switch on it.
        /// </summary>
        ObsaVio.Enums.ModoControlAnadirSustituirEnum _modoControl;
        List<TVPEntidadValorDL> _preferentes;
        ObsaVio.Enums.PantallaActivaEnum _pantallaActivaEnum;
        /// <summary>
        /// Budget grid rows the form was opened with: only Material rows in add mode, all rows in
        /// replace mode, so replace mode filters them again before use.
        /// </summary>
        List<cGridPresupuestos> _lstcGridPresupuestosOrigen;
        /// <summary>
        /// Row being replaced; set only by the replace constructor and returned as the first
        /// element of the list passed to Event_Click_Aceptar_Sustituir.
        /// </summary>
        cGridPresupuestos _necesidadASustituir;

        //Metodo_První: Con este metodo añadimos un nuevo material a la necesidad
        public AñadirSustituirMaterial(ObsaVio.Enums.PantallaActivaEnum pPantallaActivaEnum, List<TVPEntidadValorDL> pPreferentes, List<NorveVia.InterfazUsuario.cGridPresupuestos> plstcGridPresupuestos)
        {
            // Add mode: _capitulos stays null here and is loaded in LoadData from the filtered
            // grid rows, and the title label keeps its designer text.
            InitializeComponent();
            entidadRelacionesQueryBL = Global.entidadRelacionesQueryBL;
            _pantallaActivaEnum = pPantallaActivaEnum;
            _preferentes = pPreferentes;
            // Keeps only rows whose TipoFila is Material; these rows later feed the chapter lookup
            // and every check in Aceptar_Añadir.
            _lstcGridPresupuestosOrigen = plstcGridPresupuestos.Where(m => m.TipoFila == GridPresupuestosTipoFilaEnum.Material).ToList();
            _modoControl = ModoControlAnadirSustituirEnum.Aniadir;
        }

        //---------------------------------------------------_capitulos_obligatorio-----------------*
        //Metodo_InicialParaSustituir: Con este metodo sustituiremos un material de la necesidad.
        public AñadirSustituirMaterial(ObsaVio.Enums.PantallaActivaEnum pPantallaActivaEnum, List<Presupuestos_UI> pLstCapitulos, cGridPresupuestos pNecesidadASustituir, List<TVPEntidadValorDL> pPreferentes, List<NorveVia.InterfazUsuario.cGridPresupuestos> plstcGridPresupuestos)
        {
            // Replace mode: the chapters come from the caller rather than from MaterialesBL, and
            // the full grid list is kept unfiltered.
            InitializeComponent();
            entidadRelacionesQueryBL = Global.entidadRelacionesQueryBL;
            _pantallaActivaEnum = pPantallaActivaEnum;
            _capitulos = pLstCapitulos;
            _preferentes = pPreferentes;
            _necesidadASustituir = pNecesidadASustituir;
            _lstcGridPresupuestosOrigen = plstcGridPresupuestos;
            _modoControl = ModoControlAnadirSustituirEnum.Sustituir;
            // The title shows the need name of the row being replaced, so pNecesidadASustituir
            // must not be null.
            lblMateriales.Text = string.Format("Sustituir {0}", _necesidadASustituir.NOMBRENECESIDAD);

        }

        #region Eventos de la ventana

        private void AñadirMaterial_Load(object sender, EventArgs e)
        {
            // The tree is filled once, on load, after the constructor has fixed the mode.
            LoadData();
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            // Dispatches to the accept routine of the current mode; any other mode value does
            // nothing and leaves the form open.
            switch (_modoControl)
            {
                case ModoControlAnadirSustituirEnum.Aniadir:
                    {
                        Aceptar_Añadir();
                        break;
                    }
                case ModoControlAnadirSustituirEnum.Sustituir:
                    {
                        Aceptar_Sustituir();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tvCapitulos_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Runs before the selection changes and never sets e.Cancel, so the selection always
            // goes ahead and the state of Aceptar follows the node about to be selected.
            System.Windows.Forms.TreeNode treeNode = e.Node;
            switch (_modoControl)
            {
                case ModoControlAnadirSustituirEnum.Aniadir:
                    {
                        Seleccion_Nodo_Añadir(treeNode);
                        break;
                    }
                case ModoControlAnadirSustituirEnum.Sustituir:
                    {
                        Seleccion_Nodo_Sustituir(treeNode);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        #endregion


        #region Metodos de carga de datos
        void LoadData()
        {
            //Si es añadir
            if (_modoControl == ModoControlAnadirSustituirEnum.Aniadir)
            {
                // Chapters are fetched from the Material rows kept by the add constructor; the
                // result carries lines and families for the nested tree.
                _capitulos = materialBL.CapitulosSinMaterialesNecesidadesEnPresupuesto(_lstcGridPresupuestosOrigen, _pantallaActivaEnum);
                CargarTreeViewAñadir();
            }
            else
            {
                //else es sustituir
                CargarTreeViewSustituir();
            }
        }

        /// <summary>
        /// Flattens lines into families and families into materials and returns true when that list
        /// is not empty; for example, a chapter whose only family holds two materials gives true,
        /// and one whose families are all empty gives false.
        /// </summary>
        bool TieneMateriales(CapitulosDL pCapitulo)
        {
            bool TieneMat = false;
            //Accedemos a las líneas del capítulo y vemos si tienen alguna familia con algún material
            //Recorremos en primer lugar las líneas
            List<MaterialDL> lstMateriales = pCapitulo.Lineas.SelectMany(itemLineas => itemLineas.Familias, (itemLineas, itemFamilias) => new { itemLineas, itemFamilias }).SelectMany(c => c.itemFamilias.Materiales, (c, itemMaterial) => itemMaterial).ToList();
            if (lstMateriales != null)
            {
                if (!lstMateriales.Count.Equals(0))
                {
                    TieneMat = true;
                }
            }

            return TieneMat;
        }

        void CargarTreeViewAñadir()
        {
            // Chapters without any material are skipped; each remaining chapter node builds its
            // own line, family, material and need children in its constructor.
            foreach (var item in _capitulos)
            {
                if (this.TieneMateriales(item))
                {
                    _listaCapitulosTreeView.Add(new CapitulosTreeView(item));
                }
            }
            this.tvMateriales.Nodes.AddRange(_listaCapitulosTreeView.ToArray());

        }

        void CargarTreeViewSustituir()
        {
            // With no chapters from the caller there is nothing to list, and the tree stays empty.
            if (_capitulos == null || _capitulos.Count.Equals(0))
            {
                return;
            }

            if (_listaMaterialesTreeView == null)
            {
                _listaMaterialesTreeView = new List<MaterialesTreeView>();
            }

            //Recorremos únicamente líneas, familias y materiales
            //Primero recorremos las líneas
            foreach (CapitulosDL c in _capitulos)
            {
                if (c.Lineas != null && !c.Lineas.Equals(0))
                {
                    foreach (LineasDL l in c.Lineas)
                    {
                        if (l.Familias != null)
                        {
                            if (!l.Familias.Count.Equals(0))
                            {
                                foreach (FamiliasDL f in l.Familias)
                                {
                                    if (f.Materiales != null)
                                    {
                                        if (!f.Materiales.Count.Equals(0))
                                        {
                                            foreach (MaterialDL m in f.Materiales)
                                            {
                                                if (m.LstMaterialNecesidadDL != null)
                                                {
                                                    // Only the first material-necesidad entry is used: a
                                                    // material linked to several needs still yields a
                                                    // single node tied to its first need, and a material
                                                    // whose first entry has no NecesidadDL is left out.
                                                    if (!m.LstMaterialNecesidadDL.Count.Equals(0) && m.LstMaterialNecesidadDL[0].NecesidadDL != null)
                                                    {
                                                        //Hay material-necesidad, materiales y necesidad los metemos en la listaMateriales                    
                                                        _listaMaterialesTreeView.Add(new MaterialesTreeView(c, l, m, m.LstMaterialNecesidadDL[0].NecesidadDL));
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

            }

            // The material nodes are top-level nodes here, with no chapter or line parents, so
            // Aceptar_Sustituir reads the chapter and the need from the node itself.
            if (_listaMaterialesTreeView != null && _listaMaterialesTreeView.Count.Equals(0) == false)
            {
                this.tvMateriales.Nodes.AddRange(_listaMaterialesTreeView.ToArray());
            }

        }

        #endregion

        void Seleccion_Nodo_Añadir(System.Windows.Forms.TreeNode pSelectedNode)
        {

            // Compares the exact runtime type, so in add mode only a need leaf under a material
            // enables Aceptar; chapter, line, family and material nodes disable it.
            if (pSelectedNode.GetType() == typeof(NecesidadesTreeView))
            {
                this.btnAceptar.Enabled = true;
                return;
            }
            this.btnAceptar.Enabled = false;
       }

        void Seleccion_Nodo_Sustituir(System.Windows.Forms.TreeNode pSelectedNode)
        {

            // In replace mode the tree holds only material nodes, built without children, so
            // selecting one of them enables Aceptar.
            if (pSelectedNode.GetType() == typeof(MaterialesTreeView))
            {
                this.btnAceptar.Enabled = true;
                return;
            }
            this.btnAceptar.Enabled = false;
        }

        //---------------------------Botones----------------------------------*
        void Aceptar_Añadir()
        {

            //PADRE = TvM en la que estamos -> TvC
            CapitulosTreeView tvcSeleccionado = (CapitulosTreeView)this.tvMateriales.SelectedNode.Parent.Parent.Parent.Parent;
            // The selected node is a need leaf, as Seleccion_Nodo_Añadir requires; its parent is
            // the material node, and the chapter sits four levels up, past family and line.
            NecesidadesTreeView tvnSeleccionado = (NecesidadesTreeView)this.tvMateriales.SelectedNode;
            MaterialesTreeView tvmSeleccionado = (MaterialesTreeView)this.tvMateriales.SelectedNode.Parent;
            // The material is tied to the chosen need before its amounts are computed and before
            // the grid row is built from it.
            tvmSeleccionado.Material.ID_NecesidadMaterial = tvnSeleccionado.Necesidad.IdNecesidad;
            // In add mode the origin rows are already only Material rows, so this gives the
            // material of every row in the budget grid; it is the context for computing amounts
            // and for the Datos capacity check.
            List<MaterialDL> lstMaterialesPorCapitulo = _lstcGridPresupuestosOrigen.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.Material).Select(item => item.Material).ToList();
            entidadRelacionesQueryBL.Caracteristicas_E_Importes_Material(_preferentes, tvmSeleccionado.Material, lstMaterialesPorCapitulo);
            cGridPresupuestos cgItem = new cGridPresupuestos(tvcSeleccionado.Capitulo, tvmSeleccionado.Material, tvnSeleccionado.Necesidad, tvmSeleccionado.Material.LstMaterialCaracteristicaDL);
            // The family must be loaded before the checks below, which branch on
            // FamiliaDL.ID_Linea; ID_MATERIAL must have a value here.
            cgItem.Material.FamiliaDL = materialBL.CargarFamilia(cgItem.ID_MATERIAL.Value);
            // Only CableaboTubo, Potencia and Datos materials are checked, and a material of any
            // other line is added without checks. The filters below read FamiliaDL on the material
            // of every origin row, so those families must already be set.
            if (cgItem.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.CableaboTubo))
            {
                List<MaterialDL> lstMaterialesPorCapituloTubos = _lstcGridPresupuestosOrigen.Where(item => item.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.CableaboTubo)).Select(item => item.Material).ToList();
                // The tube checks run only when the budget already holds tube materials, so the
                // first tube material is accepted without them.
                if (lstMaterialesPorCapituloTubos.Count > 0)
                {
                    // The first failing check shows its message and returns, leaving the form open
                    // so the user can pick another need or material.
                    if (!materialBL.SePuedeAñadir(cgItem, lstMaterialesPorCapituloTubos))
                    {
                        Controles.VentanaFallo vf = new Controles.VentanaFallo(Mensajes.Diccionario["ErrorAnadir1"]);
                        vf.ShowDialog(this);
                        return;
                    }
                    if (!materialBL.CabeMaterialAnadir(cgItem, _preferentes, lstMaterialesPorCapituloTubos))
                    {
                        Controles.VentanaFallo vf = new Controles.VentanaFallo(Mensajes.Diccionario["ErrorAnadir2"]);
                        vf.ShowDialog(this);
                        return;
                    }
                }
            }
            else if (cgItem.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Potencia))
            {
                // Unlike the tube case, the power checks run even when no power material exists
                // yet, and then receive an empty list.
                List<MaterialDL> lstMaterialesPorCapituloPotencia = _lstcGridPresupuestosOrigen.Where(item => item.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Potencia)).Select(item => item.Material).ToList();
                if (!materialBL.CabeMaterialAnadir(cgItem, _preferentes, lstMaterialesPorCapituloPotencia))
                {
                    Controles.VentanaFallo vf = new Controles.VentanaFallo(Mensajes.Diccionario["ErrorAnadir4"]);
                    vf.ShowDialog(this);
                    return;
                }
                // Capacity is checked before voltage, so a material that fails both shows only
                // ErrorAnadir4.
                if (!materialBL.TensionCorrecta(cgItem.Material, _preferentes, lstMaterialesPorCapituloPotencia))
                {
                    Controles.VentanaFallo vf = new Controles.VentanaFallo(Mensajes.Diccionario["ErrorAnadir5"]);
                    vf.ShowDialog(this);
                    return;
                }
            }
            else if (cgItem.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Datos))
            {
                // For the seccionamiento need, existing Datos rows under the transformacion need
                // are collected; with at least one such row, a true result from SePuedeAñadir
                // shows ErrorAnadir3 and stops.
                if (cgItem.ID_NECESIDAD == TorsaLia.Constantes.IDNecesidadEdificioSeccionamiento)
                {
                    List<MaterialDL> lstMaterialesPorCapituloDatosLineal = _lstcGridPresupuestosOrigen.Where(item => item.Material.FamiliaDL.ID_Linea == Convert.ToInt32(IdLineaMaterialEnum.Datos) && item.ID_NECESIDAD == TorsaLia.Constantes.IDNecesidadEdificioTransformacion).Select(item => item.Material).ToList();
                    if(lstMaterialesPorCapituloDatosLineal.Count > 0)
                    {
                        if (materialBL.SePuedeAñadir(cgItem, lstMaterialesPorCapituloDatosLineal))
                        {
                            Controles.VentanaFallo vf = new Controles.VentanaFallo(Mensajes.Diccionario["ErrorAnadir3"]);
                            vf.ShowDialog(this);
                            return;
                        }
                    }
                }
                // Datos capacity is checked against all budget materials, not only the Datos ones.
                if (!materialBL.CabeMaterialAnadir(cgItem, _preferentes, lstMaterialesPorCapitulo))
                {
                    Controles.VentanaFallo vf = new Controles.VentanaFallo(Mensajes.Diccionario["ErrorAnadir6"]);
                    vf.ShowDialog(this);
                    return;
                }
            }
            // The new row travels as the event's sender; the event is invoked directly, so a
            // handler must be attached before Aceptar is pressed.
            Event_Click_Aceptar_Añadir(cgItem, new EventArgs());
            this.Close();
        }

        void Aceptar_Sustituir()
        {
            // In replace mode the selected node carries its own chapter and need, set by the
            // four-argument MaterialesTreeView constructor.
            MaterialesTreeView tvmSeleccionado = (MaterialesTreeView)this.tvMateriales.SelectedNode;        
            tvmSeleccionado.Material.ID_NecesidadMaterial = tvmSeleccionado.Necesidad.IdNecesidad;
            // Replace mode keeps every grid row, so only the Material rows are taken here.
            List<MaterialDL> materialesCapitulo = _lstcGridPresupuestosOrigen.Where(item => item.TipoFila == GridPresupuestosTipoFilaEnum.Material).Select(item => item.Material).ToList();
            entidadRelacionesQueryBL.Caracteristicas_E_Importes_Material(_preferentes, tvmSeleccionado.Material, materialesCapitulo);
            // Capitulo is stored as CapitulosDL; the cast back works because the node was built
            // from an element of _capitulos, which is a Presupuestos_UI list.
            cGridPresupuestos cgItem = new cGridPresupuestos((Presupuestos_UI)tvmSeleccionado.Capitulo, tvmSeleccionado.Material, tvmSeleccionado.Necesidad, tvmSeleccionado.Material.LstMaterialCaracteristicaDL);
            // Handlers rely on the order of this list: index 0 is the row being replaced and index
            // 1 is the new row.
            List<cGridPresupuestos> lstRetuorno = new List<cGridPresupuestos>();
            lstRetuorno.Add(_necesidadASustituir);
            lstRetuorno.Add(cgItem);
            Event_Click_Aceptar_Sustituir(lstRetuorno, new EventArgs());

            this.Close();
        }

        /// <summary>
        /// Raised with the new cGridPresupuestos as sender and an empty EventArgs.
        /// </summary>
        public event EventHandler Event_Click_Aceptar_Añadir;

        /// <summary>
        /// Raised with a two-element List&lt;cGridPresupuestos&gt; as sender, the old row first and
        /// then the new one.
        /// </summary>
        public event EventHandler Event_Click_Aceptar_Sustituir;

        #region Clase CapitulosTreeView
        /// <summary>
        /// Root node of the add-mode tree; it builds its whole subtree in its constructor, so the
        /// chapter's lines, families and materials must already be loaded when it is created.
        /// </summary>
        class CapitulosTreeView : TreeNode
        {
            public Presupuestos_UI Capitulo { get; private set; }

            public CapitulosTreeView(Presupuestos_UI pCapitulo)
            {
                Text = pCapitulo.Nombre;
                Capitulo = pCapitulo;
                //Mi referencia al capitulo me sirve porque recorremos uno a uno las líneas para ver si tienen una familia con material
                //Si no la tiene no la metemos
                Capitulo.Lineas.ForEach(itemLinea =>
                {
                    // A line gets one node if any of its families has a material, and break stops
                    // at the first such family; for example, a line with three stocked families is
                    // still added only once.
                    if (!itemLinea.Familias.Count.Equals(0))
                    {
                        foreach (FamiliasDL itemFamilia in itemLinea.Familias)
                        {
                            if (itemFamilia.Materiales.Count > 0)
                            {
                                Nodes.Add(new LineasTreeView(itemLinea));
                                break;
                            }
                        }                        
                    }
                });
            }
        }

        /// <summary>
        /// Adds a family node for each family with at least one material; families are not filtered
        /// by whether those materials have needs, so a family node can end up with no children.
        /// </summary>
        class LineasTreeView : TreeNode
        {
            public LineasDL Linea { get; private set; }
            public LineasTreeView(LineasDL pLinea)
            {
                Text = pLinea.Nombre;
                Linea = pLinea;
                Linea.Familias.ForEach(itemFamilia =>
                {
                    if (!itemFamilia.Materiales.Count.Equals(0))
                    {
                        Nodes.Add(new FamiliasTreeView(itemFamilia));
                    }

                });
            }
        }

        class FamiliasTreeView : TreeNode
        {
            public FamiliasDL Familia { get; private set; }
            public FamiliasTreeView(FamiliasDL pFamilia)
            {
                Text = pFamilia.Nombre;
                Familia = pFamilia;
                Familia.Materiales.ForEach(itemMaterial =>
                {
                    // A material with no material-necesidad entry gets no node, since it would
                    // have no need leaf to select.
                    if (!itemMaterial.LstMaterialNecesidadDL.Count.Equals(0))
                    {
                        Nodes.Add(new MaterialesTreeView(itemMaterial));
                    }
                });
            }
        }

        /// <summary>
        /// Used in both modes: the one-argument constructor builds an add-mode node with need
        /// children and leaves Capitulo, Linea and Necesidad null, and the four-argument one builds
        /// a childless replace-mode node that carries all four.
        /// </summary>
        class MaterialesTreeView : TreeNode
        {
            ObsaVio.Enums.ModoControlAnadirSustituirEnum _modoTreeView = ObsaVio.Enums.ModoControlAnadirSustituirEnum.Aniadir;
            public CapitulosDL Capitulo { get; private set; }
            public LineasDL Linea { get; private set; }
            public MaterialDL Material { get; set; }
            public NecesidadDL Necesidad { get; private set; }

            public MaterialesTreeView(MaterialDL pMaterial)
            {
                _modoTreeView = ModoControlAnadirSustituirEnum.Aniadir;
                Text = pMaterial.Nombre_Material;
                Material = pMaterial;
                //Primero recorremos la lista de MaterialNecesidadDL y obtenemos la listaNecesidadDL
                //Recorremos la ListaNecesidadDL y creamos los nodos
                //Añadir
                foreach (MaterialNecesidadDL item in Material.LstMaterialNecesidadDL)
                {
                    //Aquí añadiré cuantas NecesidadesTreeView necesite
                    Nodes.Add(new NecesidadesTreeView(item.NecesidadDL));
                }
            }

            public MaterialesTreeView(CapitulosDL pCapitulo, LineasDL pLinea, MaterialDL pMaterial, NecesidadDL pNecesidad)
            {
                _modoTreeView = ModoControlAnadirSustituirEnum.Sustituir;
                Text = pMaterial.Nombre_Material;
                Capitulo = pCapitulo;
                Linea = pLinea;
                Material = pMaterial;
                Necesidad = pNecesidad;
            }
        }

        /// <summary>
        /// Leaf of the add-mode tree; selecting it is what enables Aceptar in add mode, and
        /// Aceptar_Añadir reads the chosen need from it.
        /// </summary>
        class NecesidadesTreeView : TreeNode
        {
            public NecesidadDL Necesidad { get; private set; }
            public NecesidadesTreeView(NecesidadDL pNecesidad)
            {
                Necesidad = pNecesidad;
                Text = pNecesidad.NombreNecesidad;
            }
        }
        #endregion
    }
}
