/*
 * Builds the project's written documents from stored RTF text fragments, and shows which generated
 * files already exist in the project folder. On load the control scans that folder and reveals a
 * link icon and label for each file it recognises. The generate button then walks the checked tree
 * nodes. The parameter list becomes an RTF file built straight from the parameter grid; every
 * other node becomes a DOCX built by GenerarDocumento or GenerarDocumentoProyectoCompleto. Both
 * DOCX builders seed a text list, expand it with GetListaTextos and pass it to
 * GenerarDocumentoRTF, which replaces the <FUNC> markers via replaceFunctioninText and appends
 * each fragment to documentFinal through the shared radFlowDocumentEditor.
 */
using LanvoTor;
using GalleRel;
using NorveVia;
using Drarevel.Controles;
using Drarevel.Properties;
using Elistia.DotNetRtfWriter;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Telerik.Windows.Documents.Flow.FormatProviders.Docx;
using Telerik.Windows.Documents.Flow.FormatProviders.Rtf;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Editing;
using Telerik.Windows.Documents.Flow.Model.Lists;
using Telerik.Windows.Documents.Flow.Model.Styles;

namespace Drarevel
{
    public partial class Memoria : UserControl
    {
        #region Properties
        /// <summary>
        /// Project folder built in the constructor from Global.folderProyectos, the NombreFichero
        /// app setting and the project id; every generated file is written here.
        /// </summary>
        private string DirPathProyectoActual; //carpeta proyecto actual
        /// <summary>
        /// Table mapping entity ids to entity types, loaded on Load; replaceFunctioninText reads
        /// its Tipo_entidad column to choose between a possible value's description and its value.
        /// </summary>
        private DataTable dtEntidadesConTipoEntidad;
        /// <summary>
        /// Taken from DefinicionProyecto on Load; it applies the text rules, holds a second error
        /// buffer for the log and answers num_trafos and pot_tot.
        /// </summary>
        private EntidadRelacionesQueryBL entidadRelacionesQueryBL;

        /// <summary>
        /// Must be set before Load runs, since Load reads entidadRelacionesQueryBL from it without
        /// a null check, and before any generation, which reads its title, amounts and materials.
        /// </summary>
        private DefinicionProyecto _definicionProyecto;
        /// <summary>
        /// Establece o obtiene el Parametrización
        /// </summary>
        public DefinicionProyecto DefinicionProyecto
        {
            get { return _definicionProyecto; }
            set { _definicionProyecto = value; }
        }

        /// <summary>
        /// Source of the preferred entity values, entity definitions and possible values that
        /// valor_param and the Entity placeholders are resolved against.
        /// </summary>
        private ParametrizacionProyecto _parametrizacionProyecto;
        /// <summary>
        /// Establece o obtiene el Parametrización
        /// </summary>
        public ParametrizacionProyecto ParametrizacionProyecto
        {
            get { return _parametrizacionProyecto; }
            set { _parametrizacionProyecto = value; }
        }

        EntidadesBL entidadesBL = new EntidadesBL();
        /// <summary>
        /// Log text collected during generation; it is written through Log.Escribir only when
        /// Program.logApp is set.
        /// </summary>
        StringBuilder errores = new StringBuilder(1024 * 2);

        /// <summary>
        /// Both providers are reused for every call: the RTF one imports stored fragments and
        /// covers, the DOCX one writes the final file.
        /// </summary>
        RtfFormatProvider providerRTF = new RtfFormatProvider();
        DocxFormatProvider providerDocx = new DocxFormatProvider();
        BaseDAL baseDal = new BaseDAL();
        TextosBL textosBL = new TextosBL();
        /// <summary>
        /// Document under construction and the editor positioned inside it; shared by the
        /// generation methods and reset to null at the end of each generate click.
        /// </summary>
        RadFlowDocument documentFinal = null;
        RadFlowDocumentEditor radFlowDocumentEditor = null;
        /// <summary>
        /// Need-property values loaded once in the constructor; used by the propiedad_material
        /// function and by the text rules in GetListaTextos.
        /// </summary>
        private List<NecesidadPropiedades> lstNecesidadPropiedades;
        #endregion

        /// <summary>
        /// Grid whose visible rows are copied into the parameter-list RTF; it must carry the column
        /// names looked up in CrearRtfDocumento.
        /// </summary>
        private DataGridView _parametrosDataGrid;
        private int _idProyectoActual;
        public Memoria(DataGridView pParametrosGrid, int pIdProyectoActual)
        {
            InitializeComponent();

            _parametrosDataGrid = pParametrosGrid;

            _idProyectoActual = pIdProyectoActual;

            // The app setting is joined directly to the id with no separator, so project 7 gives a
            // folder named <setting>7 under Global.folderProyectos.
            DirPathProyectoActual = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + _idProyectoActual);
            Propiedades_BL Propiedades_BL = new Propiedades_BL();
            lstNecesidadPropiedades = Propiedades_BL.ObtenerNecesidadPropiedades();

        }

        /// <summary>
        /// Prepares the tree and, unless Global.proyectoCambiado is set, reveals links for
        /// documents already present in the project folder.
        /// </summary>
        private void PanelEsquema_Load(object sender, EventArgs e)
        {
            // Loaded here rather than in the constructor, so replaceFunctioninText can only run
            // after Load.
            dtEntidadesConTipoEntidad = entidadesBL.ObtenerIDConTipoEntidad();

            //icono botón generar memoria
            Bitmap objBitmap = new Bitmap(Resources.memoria, new Size(20, 22));
            btnGenerar.Image = objBitmap;

            //cambiar tamaño fuente nodos arbolMemoria
            Font objFont = new Font("Titillium Web", 11.0f, System.Drawing.FontStyle.Bold);
            // Only the two root nodes get this font; the child nodes keep the 11.25 regular font
            // set in the designer.
            tvMemoria.Nodes[0].NodeFont = tvMemoria.Nodes[1].NodeFont = objFont;
            tvMemoria.Nodes[0].Text = tvMemoria.Nodes[0].Text;//forzar pintar nodos de nuevo
            tvMemoria.Nodes[1].Text = tvMemoria.Nodes[1].Text;

            // The designer hides plus/minus signs and root lines, so expanding here is the only
            // way the six child documents become visible.
            tvMemoria.ExpandAll();

            // Every text rule and every num_trafos or pot_tot value during generation goes through
            // this object.
            entidadRelacionesQueryBL = this.DefinicionProyecto.entidadRelacionesQueryBL;

            // When Global.proyectoCambiado is set the scan is skipped and every link stays hidden.
            if (!Global.proyectoCambiado)
            {
                string idProyecto = Global.idProyectoActual.ToString();

                int lenIdProyecto = idProyecto.Length;

                // DXF files are listed too, but only names matching one of the keyword branches
                // below reveal anything.
                List<string> tipoExtension = new List<string>() { "*.rtf", "*.dxf", "*.docx" };
                // Builds the same folder as DirPathProyectoActual, but from
                // Global.idProyectoActual; the labels below still use _idProyectoActual.
                string DirectorioProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + Global.idProyectoActual.ToString());
                foreach (string extension in tipoExtension)
                {
                    string[] pathOFFiles = Directory.GetFiles(DirectorioProyecto, extension, SearchOption.TopDirectoryOnly);
                    foreach (string file in pathOFFiles)
                    {
                        // Trace: for "C:\P\Memoria_5.docx" the last separator is at index 4, so
                        // len is 3 and the substring is "\Memoria_5.docx", separator included; the
                        // Contains tests below are not affected by it.
                        int len = file.LastIndexOf(Path.DirectorySeparatorChar, file.Count() - 1) - 1;
                        string fileSubstring = file.Substring(len + 1, file.Length - 1 - len);

                        //mostrar los pictureBox y label solo si existen documentos de ellos en la carpeta del proyecto

                        if (fileSubstring.Contains("ListaDeParametros"))
                        {
                            // The branches are tested in order and only the first match counts.
                            // The label receives the expected file path rather than the name that
                            // was found, and that path is what the click handlers open.
                            lblListaParametros.Text = Path.Combine(DirPathProyectoActual, "ListaDeParametros_" + _idProyectoActual + ".rtf");
                            pbWordListaParametros.Visible = true;
                            lblListaParametros.Visible = true;
                        }
                        else if (fileSubstring.Contains("Proyecto") && fileSubstring.Contains(".docx"))
                        {
                            // ".docx" is also required here, so an RTF or DXF whose name contains
                            // "Proyecto" falls through to the later keyword tests.
                            lblProyectoCompleto.Text = Path.Combine(DirPathProyectoActual, "Proyecto_" + _idProyectoActual + ".docx");
                            pbWordProyectoCompleto.Visible = true;
                            lblProyectoCompleto.Visible = true;
                        }
                        else if (fileSubstring.Contains("Memoria"))
                        {
                            lblMemoria.Text = Path.Combine(DirPathProyectoActual, "Memoria_" + _idProyectoActual + ".docx");
                            pbWordMemoria.Visible = true;
                            lblMemoria.Visible = true;
                        }
                        else if (fileSubstring.Contains("Pliego"))
                        {
                            lblPliegos.Text = Path.Combine(DirPathProyectoActual, "Pliego_" + _idProyectoActual + ".docx");
                            pbWordPliegos.Visible = true;
                            lblPliegos.Visible = true;
                        }
                        else if (fileSubstring.Contains("Calculos"))
                        {
                            lblCalculo.Text = Path.Combine(DirPathProyectoActual, "Calculos_" + _idProyectoActual + ".docx");
                            pbWordCalculo.Visible = true;
                            lblCalculo.Visible = true;
                        }
                        else if (fileSubstring.Contains("Presupuesto"))
                        {
                            lblPresupuesto.Text = Path.Combine(DirPathProyectoActual, "Presupuesto_" + _idProyectoActual + ".docx");
                            pbWordPresupuesto.Visible = true;
                            lblPresupuesto.Visible = true;
                        }
                        else if (fileSubstring.Contains("Listado Planos"))
                        {
                            // The keyword contains a space and matches the "Listado Planos" name
                            // that btnGenerar_Click passes to GenerarDocumento; likewise "Estudio
                            // Basico Seguridad" below.
                            lblListadoPlanos.Text = Path.Combine(DirPathProyectoActual, "Listado Planos_" + _idProyectoActual + ".docx");
                            pbWordListado.Visible = true;
                            lblListadoPlanos.Visible = true;
                        }
                        else if (fileSubstring.Contains("Estudio Basico Seguridad"))
                        {
                            lblEstudioBasico.Text = Path.Combine(DirPathProyectoActual, "Estudio Basico Seguridad_" + _idProyectoActual + ".docx");
                            pbWordEstudio.Visible = true;
                            lblEstudioBasico.Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels every selection attempt passed to it, so a node can be checked but never becomes
        /// the selected node.
        /// </summary>
        private void tvMemoria_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = true;
        }
        /// <summary>
        /// Replaces each &lt;FUNC&gt;name(args)&lt;/FUNC&gt; marker in RTF text with a computed
        /// value and returns the new text. Known names are answered in C#; any other name is run as
        /// the database scalar function dbo.name(args). Markers are found case-insensitively; an
        /// opening tag with no closing tag is skipped and left in the text.
        /// </summary>
        private string replaceFunctioninText(string texto, DataTable dtEntidadesConTipoEntidad)
        {
            string val = "";
            string funcion = "";
            string parametro = "";
            string textoFunction = "";
            string parametros = "";

            int i = texto.IndexOf("<FUNC>", 1, StringComparison.OrdinalIgnoreCase);
            int j = 0;
            while (i != -1)
            {
                // funcion
                j = (texto.IndexOf("</FUNC>", i + 6, StringComparison.OrdinalIgnoreCase));
                // No closing tag follows: step past the six characters of "<FUNC>" and keep
                // searching, leaving the text unchanged.
                if (j == -1)
                {
                    i += 6;
                }
                else
                {
                    val = "";
                    // Moves j past the seven characters of "</FUNC>", so textoFunction spans the
                    // whole marker.
                    j += 7;

                    // Trace: for "<FUNC>valor_param(12)</FUNC>", textoFunction is the full marker
                    // and funcion first holds "valor_param(12)</FUNC>"; the split below gives
                    // parametros "12" and funcion "valor_param".
                    textoFunction = texto.Substring(i, j - i);
                    funcion = texto.Substring(i + 6, j - (i + 6));

                    // Parentheses are required: the name is everything before the first "(" and
                    // the arguments run up to the next ")", so a ")" inside the arguments cuts
                    // them short.
                    int initParams = funcion.IndexOf("(") + 1;
                    int endParams = funcion.IndexOf(")", initParams);
                    parametros = funcion.Substring(initParams, endParams - initParams);
                    funcion = funcion.Substring(0, initParams - 1).Trim();

                    // Each handled case sets funcion to "" so the database step below is skipped.
                    // val is reset for every marker, so a case that finds nothing removes the
                    // marker from the text.
                    switch (funcion)
                    {
                        case "proyecto_descripcion":
                            parametro = _definicionProyecto.txtTituloProyecto.Text;
                            if (parametro.Length > 0)
                            {
                                val += Helper.GetRtfUnicodeEscapedString(parametro);
                            }
                            else
                            {
                                // An empty title becomes a single space instead of an empty
                                // replacement.
                                val = " ";
                            }
                            funcion = "";
                            break;
                        case "valor_param":
                            // The argument is compared as text with the entity id, so "12" matches
                            // but " 12" does not; no match leaves val empty.
                            var val2 = _parametrizacionProyecto.listaEntidadValorPreferente.Where(x => x.IDEntidad.ToString() == parametros).FirstOrDefault();
                            if (val2 != null)
                            {
                                // For text entities, a stored Valor other than "0" is the typed
                                // text itself; "0" means the value was picked from the possible
                                // values, so that value's description is printed.
                                if (_parametrizacionProyecto.listaEntidades.Where(x => x.IDEntidad == val2.IDEntidad).First().TipoEntidad == "texto")
                                {
                                    if (val2.Valor != "0")
                                    {
                                        val += Helper.GetRtfUnicodeEscapedString(val2.Valor);
                                    }
                                    else
                                    {
                                        var valorPos = _parametrizacionProyecto.listaValoresPosibles.Where(v => v.IDValor == val2.IDValorPreferente).FirstOrDefault();

                                        if (valorPos != null)
                                        {
                                            val += Helper.GetRtfUnicodeEscapedString(valorPos.Descripcion);
                                        }
                                    }
                                }
                                else
                                {
                                    var valorPos = _parametrizacionProyecto.listaValoresPosibles.Where(v => v.IDValor == val2.IDValorPreferente).FirstOrDefault();
                                    if (valorPos != null)
                                    {
                                        // For other entity types the possible value prints its
                                        // description, unless the entity's Tipo_entidad is
                                        // "numerico", in which case it prints its Valor; with no
                                        // possible value, the raw Valor is used.
                                        if (!dtEntidadesConTipoEntidad.AsEnumerable().Where(item => item.Field<int>("ID_Entidad") == val2.IDEntidad).FirstOrDefault()["Tipo_entidad"].ToString().Equals("numerico"))
                                        {
                                            val += Helper.GetRtfUnicodeEscapedString(valorPos.Descripcion);
                                        }
                                        else
                                        {
                                            val += Helper.GetRtfUnicodeEscapedString(valorPos.Valor);
                                        }
                                    }
                                    else
                                    {
                                        val += Helper.GetRtfUnicodeEscapedString(val2.Valor);
                                    }
                                }
                            }
                            funcion = "";
                            break;
                        case "proyecto_ImporteTotal":
                            // Amounts use "N2" with the current culture and are inserted without
                            // RTF escaping; 1234.5 becomes "1,234.50" under an English culture.
                            val += _definicionProyecto.ImporteTotal().ToString("N2");
                            funcion = "";
                            break;
                        case "proyecto_Importe":
                            val += _definicionProyecto.ImporteSubtotal().ToString("N2");
                            funcion = "";
                            break;
                        case "proyecto_Imprevistos":
                            val += _definicionProyecto.ImporteImprevistos().ToString("N2");
                            funcion = "";
                            break;
                        case "proyecto_PorcentajeImprevistos":
                            // The percentage uses plain ToString, so its number of decimals is not
                            // fixed.
                            val += _definicionProyecto.PorcentajeImprevistos().ToString();
                            funcion = "";
                            break;
                        case "precio_capitulo":
                            // The argument must parse as an integer; Convert.ToInt32 throws
                            // otherwise, and nothing in this method catches that.
                            val += _definicionProyecto.ImporteCapitulo(Convert.ToInt32(parametros)).ToString("N2");
                            funcion = "";
                            break;
                        case "descripcion_necesidad":
                            parametro = _definicionProyecto.GetNombreNecesidad(Convert.ToInt32(parametros));
                            if (parametro.Length > 0)
                            {
                                val += Helper.GetRtfUnicodeEscapedString(parametro);
                            }
                            funcion = "";
                            break;
                        case "descripcion_material_necesidad":
                            parametro = _definicionProyecto.GetNombreMaterialNecesidad(Convert.ToInt32(parametros)).ToString();
                            if (parametro.Length > 0)
                            {
                                val += Helper.GetRtfUnicodeEscapedString(parametro);
                            }
                            funcion = "";
                            break;
                        case "importe_partida":
                            val += _definicionProyecto.ImporteMaterialNecesidad(Convert.ToInt32(parametros)).ToString("N2");
                            funcion = "";
                            break;
                        case "num_trafos":
                            // The true flag is passed straight to num_trafos; pot_tot below uses
                            // "N0" and so shows no decimals.
                            val += entidadRelacionesQueryBL.num_trafos(_parametrizacionProyecto.listaEntidadValorPreferente, true).ToString();
                            funcion = "";
                            break;
                        case "pot_tot":
                            val += entidadRelacionesQueryBL.pot_tot(_parametrizacionProyecto.listaEntidadValorPreferente).ToString("N0");
                            funcion = "";
                            break;
                        case "propiedad_material":
                            // Expects two comma-separated integers, the need id and then the
                            // general property id, as in "5,3"; a pair with no stored property
                            // leaves val empty.
                            string[] param = parametros.Split(',');

                            int id_necesidad = Convert.ToInt32(param[0]);
                            int id_propiedadGeneral = Convert.ToInt32(param[1]);

                            NecesidadPropiedades necesidadPropiedadesBL = lstNecesidadPropiedades.Where(x => x.ID_Necesidad == id_necesidad && x.ID_PropiedadGeneral == id_propiedadGeneral).FirstOrDefault();

                            if (necesidadPropiedadesBL != null)
                                val += Helper.GetRtfUnicodeEscapedString(necesidadPropiedadesBL.ValorPropiedad);
                            else
                                val = val ?? "";
                            funcion = "";
                            break;
                        default:
                            // Unknown names are rebuilt as "name(args)" and fall through to the
                            // database call below.
                            funcion += "(" + parametros + ")";
                            break;
                    }


                    if (funcion.Length > 0)
                    {
                        // Placeholders such as Entity12.ID_Valor and Entity12.Valor become the
                        // preferred value id and the numeric value of entity 12; the loop stops as
                        // soon as no "Entity" text remains.
                        if (funcion.IndexOf("Entity") != -1)
                        {
                            foreach (TVPEntidadValorDL entidadesValores in this.ParametrizacionProyecto.listaEntidadValorPreferente)
                            {
                                funcion = funcion.Replace("Entity" + entidadesValores.IDEntidad.ToString() + ".ID_Valor", entidadesValores.IDValorPreferente.ToString());
                                funcion = funcion.Replace("Entity" + entidadesValores.IDEntidad.ToString() + ".Valor", entidadesValores.ValorNumerico.ToString("0.00", CultureInfo.InvariantCulture)); // "." -> decimal separator
                                if (funcion.IndexOf("Entity") == -1)
                                {
                                    break;
                                }
                            }
                        }
                        // Ejecutar función
                        try
                        {
                            // The rebuilt call is run as a scalar query through BaseDAL, with its
                            // arguments written straight into the query text.
                            object objVal = baseDal.ExecuteScalar("select dbo." + funcion);

                            // The result type picks the format: Int32 uses "N0", strings are used
                            // as they are, and Decimal uses "G29", which drops trailing zeros
                            // (2.500 becomes "2.5"); any other type leaves val empty.
                            switch (objVal.GetType().Name)
                            {
                                case "Int":
                                case "Int32":
                                    val = Helper.GetRtfUnicodeEscapedString(Convert.ToInt32(objVal).ToString("N0"));
                                    break;
                                case "String":
                                    val = Helper.GetRtfUnicodeEscapedString(objVal.ToString());
                                    break;
                                case "Decimal":
                                    val = Helper.GetRtfUnicodeEscapedString(Convert.ToDecimal(objVal).ToString("G29"));
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // On failure the call text itself replaces the marker, so the error
                            // shows up inside the generated document.
                            val += funcion; // Mostrar función si da error
                        }
                    }

                    // Replace swaps every identical marker in the text at once, so a repeated
                    // marker is computed only once.
                    texto = texto.Replace(textoFunction, val);
                }
                // The next search restarts at i, where the replacement now starts; a replacement
                // that itself contains "<FUNC>" is processed again.
                if (i < texto.Length)
                    i = texto.IndexOf("<FUNC>", i, StringComparison.OrdinalIgnoreCase);
                else
                    i = -1;
            }
            return texto;
        }
        /// <summary>
        /// Call counter for GetListaTextos; callers reset it to 0 before each expansion, and it
        /// caps the recursion at five calls.
        /// </summary>
        int getListaTextoCount = 0;
        /// <summary>
        /// Expands a list of texts with the texts chosen by the material rules and with their child
        /// texts. It recurses on newly found texts for at most five calls and returns the union of
        /// all rounds.
        /// </summary>
        private List<TextoDL> GetListaTextos(List<TextoDL> listaTextos)
        {
            getListaTextoCount++;
            // Remembers the incoming ids so that texts added by the material rules can be told
            // apart further down.
            List<int> listaIDTextosEntrada = new List<int>();
            listaTextos.ForEach(x => { listaIDTextosEntrada.Add(x.ID_Texto); });

            List<TextoDL> listaTextosHijos = new List<TextoDL>();

            Console.Write("0.listaTextos = ");
            listaTextos.ForEach(x => { Console.Write(x.ID_Texto.ToString() + ","); } );
            Console.WriteLine();

            // The rule call may return a longer list; texts it adds beyond the input are queued
            // below for the next round.
            listaTextos = entidadRelacionesQueryBL.ObtenerTextosDeMateriales(listaTextos, _definicionProyecto.MaterialesDelPresupuesto, _parametrizacionProyecto.listaEntidadValorPreferente, lstNecesidadPropiedades);

            Console.Write("1.listaTextos = ");
            listaTextos.ForEach(x => { Console.Write(x.ID_Texto.ToString() + ","); });
            Console.WriteLine();

            foreach (TextoDL texto in listaTextos)
            {
                // Union with TextoDLComparer drops children that are found under more than one
                // parent.
                listaTextosHijos = listaTextosHijos.Union(textosBL.ObtenerIDTextosHijos(texto.ID_Texto), new TextoDLComparer()).ToList();
            }

            //eliminar textos ya introducidos en listaTextos
            for (int i = listaTextosHijos.Count - 1; i >= 0; i--)
            {
                // Walking backwards keeps the indexes valid while RemoveAt shifts the later items.
                TextoDL texto = listaTextosHijos[i];
                if (listaTextos.FindIndex(y => y.ID_Texto == texto.ID_Texto) != -1)
                    listaTextosHijos.RemoveAt(i);
            }

            Console.Write("2.listaTextosHijos = ");
            listaTextosHijos.ForEach(x => { Console.Write(x.ID_Texto.ToString() + ","); });
            Console.WriteLine();

            for (int i = 0; i < listaTextos.Count; i++)
            {
                // Texts returned by the rules but absent from the input are queued with the
                // children, so their own rules and children are expanded in the next round.
                if (listaIDTextosEntrada.FindIndex(x => x == listaTextos[i].ID_Texto) == -1)
                    listaTextosHijos.Add(listaTextos[i]);
            }

            Console.Write("3.listaTextosHijos = ");
            listaTextosHijos.ForEach(x => { Console.Write(x.ID_Texto.ToString() + ","); });
            Console.WriteLine();

            // Trace: the first call sets the counter to 1, and the call that raises it to 5 does
            // not recurse, so at most five levels run; an empty child list stops the recursion
            // earlier.
            if (getListaTextoCount < 5 && listaTextosHijos.Count() > 0)
                listaTextos = listaTextos.Union(GetListaTextos(listaTextosHijos), new TextoDLComparer()).ToList();

            return listaTextos;
        }
        /// <summary>
        /// Builds one section document as &lt;documento&gt;_&lt;id&gt;.docx in the project folder
        /// and returns its path, or "" when the file is locked or cannot be written. Text 0
        /// provides only the section layout, because its blocks are removed; the content is the
        /// rule-expanded texts ordered by OrdenTexto, inserted without numbered titles.
        /// </summary>
        private string GenerarDocumento(string documento)
        {
            string nombreDocumento = "";
            if (documento == "Memoria")
            {
                nombreDocumento += documento + "_" + _idProyectoActual + ".docx";
            }
            else
            {
                nombreDocumento += documento + "_" + _idProyectoActual + ".docx";
            }
            var rutaDoc = Path.Combine(DirPathProyectoActual, nombreDocumento);
            // Checked before any work, so a file that is open elsewhere produces a warning instead
            // of a generation run.
            if (Helper.FileIsLocked(rutaDoc, FileAccess.Write))
            {
                añadirVentanaAviso("Error: El fichero " + nombreDocumento + " está en uso");
                return "";
            }
            List<TextoDL> listaTextos = new List<TextoDL>();
            if (Program.logApp)
            {
                errores.Append("// Generar Documento " + documento + Environment.NewLine);
                errores.Append("// Calculo Reglas Textos" + Environment.NewLine);
                // Clears the rule error buffer so that the log written below covers only this
                // document.
                entidadRelacionesQueryBL.errores.Clear();
            }
            DocumentoTextoBL documentoTextoBL = new DocumentoTextoBL();
            List<DocumentoTextoDL> documentosTextoDL = documentoTextoBL.ObtenerDocumentosTexto("");
            // documento must equal a Documento entry in the mapping; otherwise Find returns null
            // and reading ID_Texto throws.
            int id_texto = documentosTextoDL.Find(m => m.Documento == documento).ID_Texto;

            TextoDL textIni = new TextoDL();
            textIni.ID_Texto = id_texto;
            listaTextos.Add(textIni);

            // Reset before expansion so that the five-call cap counts from this document.
            getListaTextoCount = 0;
            listaTextos = GetListaTextos(listaTextos);

            // OrderBy is stable, so texts with the same OrdenTexto keep the order GetListaTextos
            // produced.
            listaTextos = listaTextos.OrderBy(m => m.OrdenTexto).ToList();

            TextosBL textosBl = new TextosBL();
            TextoDL portada = textosBl.ObtenerTextos("id_texto = 0").FirstOrDefault();
            // Text 0 is imported as stored; no function replacement is applied to it here.
            documentFinal = providerRTF.Import(portada.MemoTexto);

            foreach (Section section in documentFinal.EnumerateChildrenOfType<Section>())
            {
                // Only Blocks are removed, so each section keeps its headers, footers and page
                // settings.
                section.Blocks.RemoveRange(0, section.Blocks.Count);
            }

            radFlowDocumentEditor = new RadFlowDocumentEditor(documentFinal);

            // Gives the editor an empty paragraph in the body before GenerarDocumentoRTF positions
            // it.
            radFlowDocumentEditor.InsertParagraph();
            if (Program.logApp)
            {
                if (errores.Length > 0)
                {
                    Log.Escribir(errores.ToString());
                }
                if (entidadRelacionesQueryBL.errores.Length > 0)
                {
                    Log.Escribir(entidadRelacionesQueryBL.errores.ToString());
                }
                entidadRelacionesQueryBL.errores.Clear();
            }

            // false means no title styles or numbered list are applied; chapter levels above 1 get
            // a five-space indent instead.
            GenerarDocumentoRTF(ref listaTextos, false);

            try
            {
                // File.Create overwrites any existing file with the same name.
                using (Stream output = File.Create(rutaDoc))
                {
                    providerDocx.Export(documentFinal, output);
                }
            }
            catch (Exception two)
            {
                // The exception is replaced by a fixed in-use message, and the empty path makes
                // the caller hide the link.
                añadirVentanaAviso("Error: El proceso no puede tener acceso el archivo porque está siendo utilizado por otro proceso.");
                rutaDoc = "";
            }
            return rutaDoc;
        }

        /// <summary>
        /// Adds a numbered hierarchical list for chapter titles. Every level gets 48 left and
        /// hanging indent, level 0 is centred, level 1 italic and level 3 normal; the StyleId
        /// assignment repeats the same value on each pass.
        /// </summary>
        public void CrearListaTitulos(RadFlowDocument document)
        {
            List list = document.Lists.Add(ListTemplateType.NumberedHierarchical);

            for (int i = 0; i < list.Levels.Count; i++)
            {
                list.Levels[i].ParagraphProperties.LeftIndent.LocalValue = 48;
                list.Levels[i].ParagraphProperties.HangingIndent.LocalValue = 48;
                list.StyleId = "StyleId0";
            }

            list.Levels[0].ParagraphProperties.TextAlignment.LocalValue = Alignment.Center;
            list.Levels[1].CharacterProperties.FontStyle.LocalValue = System.Windows.FontStyles.Italic;
            list.Levels[3].CharacterProperties.FontStyle.LocalValue = System.Windows.FontStyles.Normal;
        }
        /// <summary>
        /// Builds the full project as &lt;documento&gt;_&lt;id&gt;.docx: cover text 1 with its
        /// functions replaced, then every mapped document in ID_Documento order. Each document is
        /// expanded, ordered and inserted with numbered titles, then followed by a new section.
        /// Returns the path, or "" when the file is locked or the export fails.
        /// </summary>
        private string GenerarDocumentoProyectoCompleto(string documento)
        {
            string nombreDocumento = "";
            if (documento == "Memoria")
            {
                nombreDocumento += documento + "_" + _idProyectoActual + ".docx";
            }
            else
            {
                nombreDocumento += documento + "_" + _idProyectoActual + ".docx";
            }

            var rutaDoc = Path.Combine(DirPathProyectoActual, nombreDocumento);
            if (Helper.FileIsLocked(rutaDoc, FileAccess.Write))
            {
                añadirVentanaAviso("Error: El fichero " + nombreDocumento + " está en uso");
                return "";
            }
            List<TextoDL> listaTextos = new List<TextoDL>();
            if (Program.logApp)
            {
                errores.Append("// Generar Documento Proyecto " + documento + Environment.NewLine);
                errores.Append("// Calculo Reglas Textos" + Environment.NewLine);
                entidadRelacionesQueryBL.errores.Clear();
            }
            DocumentoTextoBL documentoTextoBL = new DocumentoTextoBL();
            List<DocumentoTextoDL> documentosTextoDL = documentoTextoBL.ObtenerDocumentosTexto("");

            TextosBL textosBl = new TextosBL();
            // Unlike in GenerarDocumento, the cover keeps its content and goes through
            // replaceFunctioninText first, so it can show project values.
            TextoDL portada = textosBl.ObtenerTextos("id_texto=1").FirstOrDefault();

            string portada_replaced = replaceFunctioninText(portada.MemoTexto, dtEntidadesConTipoEntidad);
            documentFinal = providerRTF.Import(portada_replaced);
            radFlowDocumentEditor = new RadFlowDocumentEditor(documentFinal);

            // Must run after the import and before the style loop, which reads the list's StyleId,
            // and before GenerarDocumentoRTF, which attaches titles to the first list.
            CrearListaTitulos(documentFinal);

            // ElementAt(0) is the list just added only when the imported cover has no list of its
            // own.
            string listStyleId = documentFinal.Lists.ElementAt(0).StyleId;
            // Renames the built-in styles Heading 1 to 4 to "Título 1" to 4; GenerarDocumentoRTF
            // finds title styles by these new names. First throws if any heading or TOC style is
            // missing.
            for (int i = 1; i <= 4; i++)
            {
                Style heading = documentFinal.StyleRepository.Styles.ToList().Where(x => x.Name == "Heading " + i).First();
                heading.Name = "Título " + i;//renombrar estilo
                heading.ParagraphProperties.SpacingAfter.LocalValue = 3.0;
                heading.ParagraphProperties.LeftIndent.LocalValue = 0;

                // AutoIndex Entries
                Style tocEntrie = documentFinal.StyleRepository.Styles.ToList().Where(x => x.Id == "TOC" + i).First();

                // The table-of-contents styles for the same four levels get size 13 and no spacing
                // after, and are tied to the title list's style.
                tocEntrie.CharacterProperties.FontSize.LocalValue = 13.0;
                tocEntrie.ParagraphProperties.StyleId = listStyleId;

                tocEntrie.ParagraphProperties.SpacingAfter.LocalValue = 0.0;
                tocEntrie.LinkedStyleId = listStyleId;
            }

            // Document sections except portada
            IEnumerable<Paragraph> enumParag = documentFinal.EnumerateChildrenOfType<Paragraph>();
            Paragraph paragraphBreak = null;
            // If the last paragraph sits in a footer, walk back to the nearest paragraph that does
            // not, so insertion lands in the body rather than the footer.
            if (enumParag.Last().Parent.GetType().Name != "Footer")
            {
                paragraphBreak = enumParag.Last();
            }
            else
            {
                for (int i = enumParag.Count() - 2; i >= 0; i--)
                {                    
                    paragraphBreak = enumParag.ElementAt(i);
                    if (paragraphBreak.Parent.GetType().Name != "Footer")
                    {
                        break;
                    }
                }
            }

            if (paragraphBreak != null)
            {
                // An empty paragraph gets an empty run so there is an inline to place the editor
                // after.
                if (paragraphBreak.Inlines.Count == 0)
                {
                    paragraphBreak.Inlines.AddRun("");
                }
                InlineBase inline = paragraphBreak.Inlines.Last();
                radFlowDocumentEditor = inline.GetEditorAfter();
            }
            // A new paragraph after the cover keeps the first document from merging into the
            // cover's last paragraph.
            radFlowDocumentEditor.InsertParagraph();

            // add documentos texto
            IEnumerable<int> enumIdTextos = documentosTextoDL.OrderBy(x => x.ID_Documento).Select(m => m.ID_Texto);

            // The same list is cleared and reseeded with each document's root text.
            foreach (int id_texto in enumIdTextos)
            {
                TextosBL documentotextoBL = new TextosBL();
                TextoDL texto = new TextoDL();
                texto.ID_Texto = id_texto;
                listaTextos.Clear();
                listaTextos.Add(texto);

                getListaTextoCount = 0;
                listaTextos = GetListaTextos(listaTextos);

                if (Program.logApp)
                {
                    if (errores.Length > 0)
                    {
                        Log.Escribir(errores.ToString());
                        // Unlike in GenerarDocumento, both buffers are cleared after writing, so
                        // each document's log entries are written once.
                        errores.Clear();
                    }
                    if (entidadRelacionesQueryBL.errores.Length > 0)
                    {
                        Log.Escribir(entidadRelacionesQueryBL.errores.ToString());
                        entidadRelacionesQueryBL.errores.Clear();
                    }
                }

                listaTextos = listaTextos.OrderBy(m => m.OrdenTexto).ToList();

                GenerarDocumentoRTF(ref listaTextos);
                // Every document is followed by a new section holding an empty run. The next
                // GenerarDocumentoRTF call finds that run as the last body inline and moves the
                // editor there, so each document starts in its own section.
                documentFinal.Sections.AddSection().Blocks.AddParagraph().Inlines.AddRun("");
            }

            try
            {
                using (Stream output = File.Create(rutaDoc))
                {
                    providerDocx.Export(documentFinal, output);
                }
            }
            catch (Exception two)
            {
                // Here the exception message itself is shown, unlike GenerarDocumento's fixed
                // text.
                añadirVentanaAviso("Error: " + two.Message);
                rutaDoc = "";
            }

            return rutaDoc;
        }
        /// <summary>
        /// Appends each text of the list to the end of documentFinal's body, after replacing its
        /// markers and importing its RTF. With aplicarListaTitulos set, the first paragraph of each
        /// chapter text becomes a numbered title; otherwise chapter levels above 1 are only
        /// indented with spaces. documentFinal and radFlowDocumentEditor must already be set by the
        /// caller.
        /// </summary>
        private void GenerarDocumentoRTF(ref List<TextoDL> listaTextos, bool aplicarListaTitulos = true)
        {
            RadFlowDocument documentTexto;

            Paragraph paragraphBreak = null;

            InsertDocumentOptions insertDocumentOptions = new Telerik.Windows.Documents.Flow.Model.Editing.InsertDocumentOptions();
            // When a fragment's style clashes by name with one in documentFinal, the final
            // document's definition wins, so the renamed title styles and the cover styles are
            // kept.
            insertDocumentOptions.ConflictingStylesResolutionMode = ConflictingStylesResolutionMode.UseTargetStyle;

            // Same footer-skipping search as in GenerarDocumentoProyectoCompleto, repeated on each
            // call because earlier calls have added content.
            paragraphBreak = documentFinal.EnumerateChildrenOfType<Paragraph>().Last();

            if (paragraphBreak.Parent.GetType().Name == "Footer")
            {
                IEnumerable<Paragraph> enumParag2 = documentFinal.EnumerateChildrenOfType<Paragraph>();

                for (int i = enumParag2.Count() - 2; i >= 0; i--)
                {
                    paragraphBreak = enumParag2.ElementAt(i);
                    if (paragraphBreak.Parent.GetType().Name != "Footer")
                    {
                        break;
                    }
                }
            }

            // If the paragraph found has no inlines, the editor stays where the caller left it.
            if (paragraphBreak != null && paragraphBreak.Inlines.Count > 0)
            {
                InlineBase inline = paragraphBreak.Inlines.Last();
                radFlowDocumentEditor = inline.GetEditorAfter();
            }

            foreach (TextoDL texto in listaTextos)
            {
                documentTexto = providerRTF.Import(replaceFunctioninText(texto.MemoTexto, dtEntidadesConTipoEntidad));
                //adecúo el tamaño de las tablas a las dimensiones del documento
                foreach (Telerik.Windows.Documents.Flow.Model.Table table in documentTexto.EnumerateChildrenOfType<Telerik.Windows.Documents.Flow.Model.Table>())
                {
                    // Every table in a fragment gets the same preferred width, whatever width its
                    // stored RTF gave it.
                    table.PreferredWidth = new TableWidthUnit(642.519);
                }

                if (aplicarListaTitulos)
                {
                    if (texto.NivelCapitulo != 0)
                    {

                        // Only levels 1 to 4 have a "Título" style, and only after
                        // GenerarDocumentoProyectoCompleto renamed them. For example,
                        // NivelCapitulo 2 uses "Título 2" and list level 1, which
                        // CrearListaTitulos made italic.
                        string styleNivel = documentFinal.StyleRepository.Styles.ToList().Where(x => x.Name == "Título " + texto.NivelCapitulo).First().Id;

                        // The fragment's first block must be a paragraph; the cast throws for a
                        // fragment that starts with a table.
                        Paragraph primerTitulo = (Paragraph)documentTexto.Sections.First().Blocks.ElementAt(0);
                        primerTitulo.StyleId = styleNivel;
                        primerTitulo.ListId = documentFinal.Lists.ElementAt(0).Id;
                        primerTitulo.ListLevel = texto.NivelCapitulo - 1;

                        // Level 1 titles keep the centring of list level 0; deeper titles are left
                        // aligned.
                        if (texto.NivelCapitulo != 1)
                        {
                            primerTitulo.TextAlignment = Alignment.Left;
                        }

                    }
                }
                else if (texto.NivelCapitulo > 1)
                {
                    // Inserted at the editor position just before the fragment, giving a visual
                    // indent in place of a title style.
                    radFlowDocumentEditor.InsertText("     ");
                }

                if (texto.NivelCapitulo == 0 && documentTexto.EnumerateChildrenOfType<Telerik.Windows.Documents.Flow.Model.Table>().Count() > 0)//eliminar la última linea vacía si es una tabla
                {
                    Section lastSection = documentTexto.Sections.Last();
                    lastSection.Blocks.RemoveAt(lastSection.Blocks.Count - 1);
                }

                // Each insertion moves the editor forward, so the fragments end up in list order.
                radFlowDocumentEditor.InsertDocument(documentTexto, insertDocumentOptions);
            }
        }

        /// <summary>
        /// Generates every checked document, shows or hides its link and unchecks each node it
        /// handles. Generation runs at high process priority with a wait cursor, and the shared
        /// document and editor are released at the end.
        /// </summary>
        private void btnGenerar_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            Global.process.PriorityClass = ProcessPriorityClass.High;

            // A checked root node generates its file and shows its link; an unchecked one hides
            // it. MostrarOcultarRutas also clears the check, so a node has to be checked again
            // before another click regenerates it.
            foreach (TreeNode node in tvMemoria.Nodes)
            {
                if (node.Checked)
                {
                    switch (node.Name)
                    {
                        case "ListaParametros":
                            // The link is shown before CrearRtfDocumento runs; the label then
                            // receives the returned path.
                            MostrarOcultarRutas(node, pbWordListaParametros, lblListaParametros, true);
                            lblListaParametros.Text = CrearRtfDocumento();
                            break;
                        case "ProyectoCompleto":
                            // The full project is built under the name "Proyecto", giving
                            // Proyecto_<id>.docx, the name the Load scan recognises.
                            lblProyectoCompleto.Text = GenerarDocumentoProyectoCompleto("Proyecto");
                            MostrarOcultarRutas(node, pbWordProyectoCompleto, lblProyectoCompleto, true);
                            break;
                    }
                }
                else
                {
                    switch (node.Name)
                    {
                        case "ListaParametros":
                            MostrarOcultarRutas(node, pbWordListaParametros, lblListaParametros, false);
                            break;
                        case "ProyectoCompleto":
                            MostrarOcultarRutas(node, pbWordProyectoCompleto, lblProyectoCompleto, false);
                            break;
                    }
                }
            }
            // Children of the Proyecto Completo node are generated whether or not the parent is
            // checked; unchecked children leave their links as they are.
            foreach (TreeNode node in tvMemoria.Nodes[1].Nodes)
            {
                if (node.Checked)
                {
                    string pathDoc = "";
                    switch (node.Name)
                    {
                        case "Memoria":
                            // Memoria, Calculos, Pliego and Presupuesto use their node names as
                            // document names; ListadoPlanos and Estudio map to names with spaces,
                            // which must match the mapping and Load's keywords.
                            pathDoc = GenerarDocumento(node.Name);
                            lblMemoria.Text = pathDoc;
                            // An empty path means the file was locked or could not be written, so
                            // the link is hidden.
                            if (!string.IsNullOrEmpty(lblMemoria.Text))
                            {
                                MostrarOcultarRutas(node, pbWordMemoria, lblMemoria, true);
                            }
                            else
                            {
                                MostrarOcultarRutas(node, pbWordMemoria, lblMemoria, false);
                            }
                            break;
                        case "Calculos":
                            pathDoc = GenerarDocumento(node.Name);
                            lblCalculo.Text = pathDoc;
                            if (!string.IsNullOrEmpty(lblCalculo.Text))
                            {
                                MostrarOcultarRutas(node, pbWordCalculo, lblCalculo, true);
                            }
                            else
                            {
                                MostrarOcultarRutas(node, pbWordCalculo, lblCalculo, false);
                            }
                            break;
                        case "Pliego":
                            pathDoc = GenerarDocumento(node.Name);
                            lblPliegos.Text = pathDoc;
                            if (!string.IsNullOrEmpty(lblPliegos.Text))
                            {
                                MostrarOcultarRutas(node, pbWordPliegos, lblPliegos, true);
                            }
                            else
                            {
                                MostrarOcultarRutas(node, pbWordPliegos, lblPliegos, false);
                            }
                            break;
                        case "Presupuesto":
                            pathDoc = GenerarDocumento(node.Name);
                            lblPresupuesto.Text = pathDoc;
                            if (!string.IsNullOrEmpty(lblPresupuesto.Text))
                            {
                                MostrarOcultarRutas(node, pbWordPresupuesto, lblPresupuesto, true);
                            }
                            else
                            {
                                MostrarOcultarRutas(node, pbWordPresupuesto, lblPresupuesto, false);
                            }
                            break;
                        case "ListadoPlanos":
                            pathDoc = GenerarDocumento("Listado Planos");
                            lblListadoPlanos.Text = pathDoc;
                            if (!string.IsNullOrEmpty(lblListadoPlanos.Text))
                            {
                                MostrarOcultarRutas(node, pbWordListado, lblListadoPlanos, true);
                            }
                            else
                            {
                                MostrarOcultarRutas(node, pbWordListado, lblListadoPlanos, false);
                            }
                            break;
                        case "Estudio":
                            pathDoc = GenerarDocumento("Estudio Basico Seguridad");
                            lblEstudioBasico.Text = pathDoc;
                            if (!string.IsNullOrEmpty(lblEstudioBasico.Text))
                            {
                                MostrarOcultarRutas(node, pbWordEstudio, lblEstudioBasico, true);
                            }
                            else
                            {
                                MostrarOcultarRutas(node, pbWordEstudio, lblEstudioBasico, false);
                            }
                            break;
                    }
                }
            }

            Global.process.PriorityClass = ProcessPriorityClass.Normal;

            // Dropping the references lets the finished document be released between clicks; each
            // generator builds a new one.
            documentFinal = null;
            radFlowDocumentEditor = null;
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Writes the full path of ../../Proyectos/, resolved against the current working
        /// directory, into every Label inside panMemoria, including the lblLine separator.
        /// </summary>
        private void PintarRutaLabels()
        {
            string rutaProyectos = Path.GetFullPath("../../Proyectos/");
            foreach (Label lbl in panMemoria.Controls.OfType<Label>())
            {
                lbl.Text = rutaProyectos;
            }
        }
        /// <summary>
        /// Shows or hides a link icon and its label together, and unchecks the node in every case.
        /// </summary>
        private void MostrarOcultarRutas(TreeNode nodo, PictureBox pb, Label label, bool activo)
        {
            pb.Visible = activo;
            label.Visible = activo;
            nodo.Checked = false;
        }
        /// <summary>
        /// Writes the visible rows of the parameter grid as a two-column RTF table to
        /// ListaDeParametros_&lt;id&gt;.rtf and returns the path, or "" when the file is locked.
        /// </summary>
        private string CrearRtfDocumento()
        {
            var rutaFichero = Path.Combine(DirPathProyectoActual, "ListaDeParametros_" + _idProyectoActual + ".rtf");
            if (Helper.FileIsLocked(rutaFichero, FileAccess.Write))
            {
                añadirVentanaAviso("Error: El fichero " + rutaFichero + " está en uso");
                return "";
            }
            // The grid must have columns named Opciones, Parametros, SeccionID, GrupoID and
            // EntidadID; a missing column makes the indexer return null and .Index throw.
            int varIndex = this._parametrosDataGrid.Columns["Opciones"].Index;
            int parametroIndex = this._parametrosDataGrid.Columns["Parametros"].Index;
            int seccionIndex = this._parametrosDataGrid.Columns["SeccionID"].Index;
            int grupoIndex = this._parametrosDataGrid.Columns["GrupoID"].Index;
            int entidadIndex = this._parametrosDataGrid.Columns["EntidadID"].Index;
            // The table gets one row per visible grid row, matching the filter in the loop below.
            int numeroParametrosVisibles = this._parametrosDataGrid.Rows.GetRowCount(DataGridViewElementStates.Visible);

            #region RTF
            RtfDocument doc = new RtfDocument(PaperSize.A4, PaperOrientation.Portrait, Lcid.Spanish); // Crear documento

            // Fonts and colours are registered in the RTF document; only seccionColor and
            // headerColor are used afterwards.
            doc.createFont("Times New Roman");
            doc.createFont("Courier New");
            doc.createColor(new RtfColor("ff0000"));
            doc.createColor(new RtfColor(0, 0, 255));
            ColorDescriptor seccionColor = doc.createColor(new RtfColor(Color.LightGray));
            doc.createColor(new RtfColor(255, 255, 255));
            ColorDescriptor headerColor = doc.createColor(new RtfColor("76923C"));
            doc.createColor(new RtfColor("D6E3BC"));
            doc.createColor(new RtfColor("FFFFFF"));

            // Crear título lista de parámetros
            RtfParagraph para2 = doc.addParagraph();
            para2.Alignment = Align.Center;
            para2.DefaultCharFormat.FontStyle.addStyle(FontStyleFlag.Underline);
            para2.DefaultCharFormat.FontStyle.addStyle(FontStyleFlag.Bold);
            para2.setText("PÁRAMETROS SELECCIONADOS\n\n");

            // The column widths 200 and 300 set below add up to the 500 passed here.
            RtfTable table = doc.addTable(numeroParametrosVisibles, 2, 500, 12);
            table.Margins[Direction.Bottom] = 20;

            table.setInnerBorder(Elistia.DotNetRtfWriter.BorderStyle.Dotted, 1);
            table.setOuterBorder(Elistia.DotNetRtfWriter.BorderStyle.Single, 2);
            table.setColWidth(0, 200f);
            table.setColWidth(1, 300f);
            table.HeaderBackgroundColour = headerColor;

            // Table row index, advanced only for visible grid rows, so hidden rows leave no gaps.
            int fila = 0;


            foreach (DataGridViewRow row in this._parametrosDataGrid.Rows)
            {
                if (row.Visible)
                {
                    // EntidadID 0 marks a section row, shaded light gray and bold across both
                    // cells; the cell value must be a boxed int for this cast.
                    if ((int)row.Cells[entidadIndex].Value == 0)
                    {
                        table.cell(fila, 0).BackgroundColour = seccionColor;
                        table.cell(fila, 0).DefaultCharFormat.FontStyle.addStyle(FontStyleFlag.Bold);
                        table.cell(fila, 1).BackgroundColour = seccionColor;
                        table.cell(fila, 1).DefaultCharFormat.FontStyle.addStyle(FontStyleFlag.Bold);
                    }

                    for (int j = 0; j < table.ColCount; j++)
                    {
                        if (j == 0)
                        {
                            // The first column is the parameter name, trimmed; its cell value must
                            // not be null.
                            table.cell(fila, j).addParagraph().setText(row.Cells[parametroIndex].Value.ToString().Trim());
                        }
                        else if (row.Cells[varIndex].Value != null)
                        {
                            // The second column uses FormattedValue, the text the grid displays,
                            // rather than the raw value; a null value gives an empty cell.
                            table.cell(fila, j).addParagraph().setText(row.Cells[varIndex].FormattedValue.ToString().Trim());
                        }
                        else
                        {
                            table.cell(fila, j).addParagraph().setText(String.Empty);
                        }
                    }
                    fila++;
                }
            }
            #endregion

            try
            {
                // Save failures are swallowed, so the path is returned even when nothing was
                // written.
                doc.save(rutaFichero);
            }
            catch (System.Exception ex) { }
            return rutaFichero;
        }
        #region Clicks
        /// <summary>
        /// Shared by the parameter-list icon and label. It opens the path held in the label when
        /// the label is visible and non-empty, and shows a warning if the process cannot start.
        /// </summary>
        private void pbWordListaParametros_Click(object sender, EventArgs e)
        {
            if (lblListaParametros.Visible && !string.IsNullOrEmpty(lblListaParametros.Text))
            {
                string ruta = lblListaParametros.Text;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = ruta;
                try
                {
                    process.Start();
                }
                catch (System.Exception ex)
                {
                    añadirVentanaAviso("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Shared by the full project icon and label; the label text is the path that is started.
        /// </summary>
        private void pbWordProyectoCompleto_Click(object sender, EventArgs e)
        {
            if (lblProyectoCompleto.Visible && !string.IsNullOrEmpty(lblProyectoCompleto.Text))
            {
                string ruta = lblProyectoCompleto.Text;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = ruta;
                try
                {
                    process.Start();
                }
                catch (System.Exception ex)
                {
                    añadirVentanaAviso("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Shared by the Memoria icon and label; it does nothing while the label is hidden.
        /// </summary>
        private void pbWordMemoria_Click(object sender, EventArgs e)
        {
            if (lblMemoria.Visible && !string.IsNullOrEmpty(lblMemoria.Text))
            {
                string ruta = lblMemoria.Text;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = ruta;
                try
                {
                    process.Start();
                }
                catch (System.Exception ex)
                {
                    añadirVentanaAviso("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Shared by the Cálculos icon and label; it opens whatever path the last scan or
        /// generation left in lblCalculo.
        /// </summary>
        private void pbWordCalculo_Click(object sender, EventArgs e)
        {
            if (lblCalculo.Visible && !string.IsNullOrEmpty(lblCalculo.Text))
            {
                string ruta = lblCalculo.Text;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = ruta;
                try
                {
                    process.Start();
                }
                catch (System.Exception ex)
                {
                    añadirVentanaAviso("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Shared by the Pliego icon and label; an empty label text after a failed generation is
        /// skipped.
        /// </summary>
        private void pbWordPliegos_Click(object sender, EventArgs e)
        {
            if (lblPliegos.Visible && !string.IsNullOrEmpty(lblPliegos.Text))
            {
                string ruta = lblPliegos.Text;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = ruta;
                try
                {
                    process.Start();
                }
                catch (System.Exception ex)
                {
                    añadirVentanaAviso("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Shared by the Presupuesto icon and label; failures to start are reported in the warning
        /// window.
        /// </summary>
        private void pbWordPresupuesto_Click(object sender, EventArgs e)
        {
            if (lblPresupuesto.Visible && !string.IsNullOrEmpty(lblPresupuesto.Text))
            {
                string ruta = lblPresupuesto.Text;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = ruta;
                try
                {
                    process.Start();
                }
                catch (System.Exception ex)
                {
                    añadirVentanaAviso("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Shared by the safety study icon and label; the path comes from lblEstudioBasico.
        /// </summary>
        private void pbWordEstudio_Click(object sender, EventArgs e)
        {
            if (lblEstudioBasico.Visible && !string.IsNullOrEmpty(lblEstudioBasico.Text))
            {
                string ruta = lblEstudioBasico.Text;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = ruta;
                try
                {
                    process.Start();
                }
                catch (System.Exception ex)
                {
                    añadirVentanaAviso("Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Despite its name, this handler is attached to both lblListadoPlanos and pbWordListado,
        /// and opens the plans-list file.
        /// </summary>
        private void lblListadoPlanos_Click(object sender, EventArgs e)
        {
            if (lblListadoPlanos.Visible && !string.IsNullOrEmpty(lblListadoPlanos.Text))
            {
                string ruta = lblListadoPlanos.Text;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = ruta;
                try
                {
                    process.Start();
                }
                catch (System.Exception ex)
                {
                    añadirVentanaAviso("Error: " + ex.Message);
                }
            }
        }
        #endregion
        /// <summary>
        /// Shows the message in a modal VentanaFallo owned by this control; the call blocks until
        /// the window is dismissed, and an OK result closes it explicitly.
        /// </summary>
        private void añadirVentanaAviso(string textoAMostrar)
        {
            VentanaFallo pFallo = new VentanaFallo(textoAMostrar);
            DialogResult dialogResult = pFallo.ShowDialog(this);
            if (dialogResult == DialogResult.OK)
            {
                pFallo.Close();
            }

        }
    }
}
