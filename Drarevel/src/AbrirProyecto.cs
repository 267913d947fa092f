/*
 * Lists saved projects from an XML index file in a grid, lets the user filter them by number
 * range, title prefix and date range, and on Editar hands the chosen project's number, title and
 * file path back to the code that opened the dialog. The DataTable dtProyectos mirrors the index
 * file: it is loaded in the constructor, and every delete, copy or import changes it, writes it
 * back with its schema, and rebinds it to the grid. Each project's files live in a folder named by
 * the NombreFichero setting followed directly by the project number, so the row's IDProyecto is
 * what ties the index to its folder. Export zips one project folder, and import unpacks a zip into
 * a newly numbered folder and renumbers the file names inside it.
 */
using Drarevel.Controles;
using Ionic.Zip;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Drarevel
{
    public partial class AbrirProyecto : Form
    {
        #region VARIABLES
        /// <summary>
        /// In-memory copy of the index file and the grid's usual data source. The filter binds a
        /// copy instead, so after filtering the grid may show fewer rows than this table holds.
        /// </summary>
        DataTable dtProyectos;
        NorveVia.ProyectosDL proyectosDL = new NorveVia.ProyectosDL();
        /// <summary>
        /// Set by Editar, Exportar and Importar; the caller reads it together with tituloProyecto
        /// and ficheroProyectoXml once the dialog returns.
        /// </summary>
        public int idProyecto;
        public string ficheroProyectoXml = ""; // solo hay valor en este campo si se ha pulsado en el botón Editar correctamente
        public string tituloProyecto = "";
        #endregion

        public AbrirProyecto(DefinicionProyecto dP)
        {
            InitializeComponent();
            // Loads the index before sorting, because the sort needs the bound columns to already
            // hold rows.
            CargaProyectos();

            // Column 0 is IDProyecto, so the highest numbers, which are the most recently created,
            // copied or imported projects, come first.
            gridProyectos.Sort(gridProyectos.Columns[0], System.ComponentModel.ListSortDirection.Descending);

        }

        #region EVENTOS

        #region ADDED202012
        private void AbrirProyecto_Load(object sender, EventArgs e)
        {
            // Shifts the dialog 30 pixels down from wherever CenterParent placed it.
            this.Location = new System.Drawing.Point(this.Location.X, this.Location.Y + 30);

            TimeSpan tsOneYearAgo = new TimeSpan(365, 0, 0, 0);

            // The start date defaults to 365 days before today and can never be later than today.
            this.dtFechaDesde.Value = DateTime.Today.Subtract(tsOneYearAgo);
            this.dtFechaDesde.MaxDate = DateTime.Today;

            TimeSpan tsOneDayLess = new TimeSpan(0, 23, 59, 59);
            // The end bound is 23:59:59 today, so projects saved at any time today stay
            // selectable.
            this.dtFechaHasta.MaxDate = DateTime.Today.Add(tsOneDayLess);
            // The end date cannot go below the start date; the two ValueChanged handlers keep this
            // pairing as either picker moves.
            this.dtFechaHasta.MinDate = this.dtFechaDesde.Value;

            gridProyectos.Focus();
        }
        #endregion

        private void btnFiltrar_Click(object sender, EventArgs e)
        {
            // If the table has no rows, it is reloaded from the index first, so a project added to
            // the file meanwhile can still be found.
            if (dtProyectos.Rows.Count == 0)
            {
                CargaProyectos();
            }
            if (dtProyectos.Rows.Count > 0)
            {
                // AbsoluteEnd widens the end day to its last tick, so a project saved at 18:00 on
                // the end date still matches.
                string expresion = "Fecha >= '" + dtFechaDesde.Value.Date + "' AND Fecha  <= '" + AbsoluteEnd(dtFechaHasta.Value) + "'";
                if (!string.IsNullOrEmpty(txtTitulo.Text))
                {
                    // The trailing * makes this a prefix match: typing "Nave" keeps titles such as
                    // "Nave industrial" but not "Gran nave".
                    expresion = expresion + " AND TituloProyecto LIKE '" + EscaparFiltroLike(txtTitulo.Text) + "*'";
                }
                // The KeyPress handlers drop typed characters other than digits and control
                // keys, but pasted text may not be a number: such a bound is left out.
                if (int.TryParse(txtProyecto_Desde.Text, out int proyectoDesde))
                {
                    expresion = expresion + " AND IDProyecto >= '" + proyectoDesde + "'";
                }
                if (int.TryParse(txtProyecto_Hasta.Text, out int proyectoHasta))
                {
                    expresion = expresion + " AND IDProyecto <= '" + proyectoHasta + "'";
                }

                // The count check comes first because CopyToDataTable throws on an empty row set,
                // so the no-match case must take the other branch.
                if (dtProyectos.Select(expresion).Count() > 0)
                {
                    this.gridProyectos.DataSource = (dtProyectos.Select(expresion, "IDProyecto DESC")).CopyToDataTable();
                    gridProyectos.Sort(gridProyectos.Columns[0], System.ComponentModel.ListSortDirection.Descending);
                }
                else
                {
                    // An empty copy: clearing the bound table could empty dtProyectos, and an
                    // import would then write an index holding only its own row.
                    gridProyectos.DataSource = dtProyectos.Clone();
                }

            }

        }

        private void btnBorrar_Click(object sender, EventArgs e)
        {
            if (gridProyectos.RowCount > 0)
            {
                if (gridProyectos.SelectedRows.Count > 0)
                {
                    // The delete only runs after the user confirms with OK in the confirmation
                    // window.
                    VentanaSalir vf = new VentanaSalir(Mensajes.Diccionario["txtBorrarProyecto"]);

                    if (vf.ShowDialog(this) == DialogResult.OK)
                    {
                        // Cell 0 holds IDProyecto; the matching DataRow is looked up in
                        // dtProyectos, not in the grid, since the grid may be bound to a filtered
                        // copy.
                        int id = Convert.ToInt32(gridProyectos.SelectedRows[0].Cells[0].Value);

                        DataRow rF = dtProyectos.Select("IDProyecto = '" + id + "'").FirstOrDefault();
                        string folderAEliminar = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + id);
                        try
                        {
                            // Deletes the project folder recursively. Any failure, such as a
                            // folder that no longer exists, is ignored, so the index entry is
                            // still removed.
                            Directory.Delete(folderAEliminar, true);
                        }
                        catch (Exception)
                        {
                        }
                        dtProyectos.Rows.Remove(rF);

                        string indiceProyectos = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"]);
                        // Rewrites the whole index with its schema, so the next load gets the same
                        // column types.
                        dtProyectos.WriteXml(indiceProyectos, XmlWriteMode.WriteSchema);

                        // Rebinding to the full table discards any filter that was showing.
                        gridProyectos.DataSource = dtProyectos;
                    }
                }
                else
                {
                    añadirVentanaFallo(Mensajes.Diccionario["NoSeleccionados"]);
                }
            }
            else
            {
                añadirVentanaFallo(Mensajes.Diccionario["NoEliminados"]);
            }
        }

        /// <summary>
        /// The Editar button carries DialogResult.OK, so the dialog closes with OK unless this
        /// handler switches the result to Abort, which AbrirProyecto_FormClosing then uses to keep
        /// the window open.
        /// </summary>
        private void btnEditar_Click(object sender, EventArgs e)
        {
            if (gridProyectos.RowCount > 0)
            {
                if (gridProyectos.SelectedRows.Count > 0)
                {
                    DataGridViewRow row = gridProyectos.SelectedRows[0];
                    idProyecto = (int)Convert.ToInt32(row.Cells[0].Value);
                    tituloProyecto = row.Cells["TituloProyecto"].Value.ToString();
                    // For example, with NombreFichero "Proyecto" and project 7, the folder is
                    // "Proyecto7" under Global.folderProyectos.
                    string folderProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + idProyecto.ToString());
                    ficheroProyectoXml = Path.Combine(folderProyecto, "Proyecto.xml");
                    if (!File.Exists(ficheroProyectoXml))
                    {
                        // An empty path tells the caller that the project exists in the index but
                        // its Proyecto.xml does not.
                        ficheroProyectoXml = "";
                    }
                }
                else
                {
                    añadirVentanaFallo(Mensajes.Diccionario["NoSeleccionados"]);
                    this.DialogResult = System.Windows.Forms.DialogResult.Abort;
                }
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Abort;
            }
        }

        private void btnCopiar_Click(object sender, EventArgs e)
        {
            if (gridProyectos.RowCount > 0 && gridProyectos.SelectedRows.Count > 0)
            {
                DataGridViewRow row = gridProyectos.SelectedRows[0];
                int idOriginal = (int)Convert.ToInt32(row.Cells[0].Value);

                // The copy takes the highest number in the whole index plus one, so it never
                // reuses a number still held by another row, even one hidden by the filter.
                int newIdProyecto = dtProyectos.AsEnumerable().Max(r => r.Field<int>("IDProyecto")) + 1;

                // This is the path prefix without a number; numbers are appended by plain
                // concatenation, not with Path.Combine.
                string folderProyectos = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"]);

                string newFichero = string.Empty;
                string oldFichero = string.Empty;

                string folderProyectoOriginal = folderProyectos + idOriginal.ToString();
                string folderProyectoDestino = folderProyectos + newIdProyecto.ToString();

                if (Directory.Exists(folderProyectoOriginal))
                {
                    // Only files at the top level of the source folder are copied, overwriting any
                    // of the same name. The target folder is created only if at least one file
                    // exists.
                    string[] files = Directory.GetFiles(folderProyectoOriginal);
                    foreach (string s in files)
                    {
                        newFichero = Path.GetFileName(s);
                        string folderProyectoDestinoPath = folderProyectoDestino;

                        if (!Directory.Exists(folderProyectoDestinoPath))
                        {
                            Directory.CreateDirectory(folderProyectoDestinoPath);
                        }

                        oldFichero = Path.Combine(folderProyectoDestinoPath, newFichero);
                        File.Copy(s, oldFichero, true);
                    }
                } 

                DataRow newRow = dtProyectos.NewRow();
                newRow["IDProyecto"] = newIdProyecto;
                newRow["NombreProyecto"] = "Proyecto" + newIdProyecto;
                // The copy keeps the source title and gets the current time as its date, so it
                // sorts first by number.
                newRow["TituloProyecto"] = row.Cells["TituloProyecto"].Value.ToString();
                newRow["Fecha"] = DateTime.Now;
                dtProyectos.Rows.Add(newRow);

                string indiceProyectos = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"]);
                dtProyectos.WriteXml(indiceProyectos, XmlWriteMode.WriteSchema);

                // Reloads the table from the file just written before rebinding, so the grid shows
                // exactly what the index now holds.
                CargarProyectosDesdeXml();
                gridProyectos.DataSource = dtProyectos;

                // The same window that shows errors is used here to report the successful copy.
                añadirVentanaFallo(Mensajes.Diccionario["ProyectoCopiado"]);
            }
            else
            {
                añadirVentanaFallo(Mensajes.Diccionario["NoSeleccionados"]);
            }
        }

        private void btnSalir_Click(object sender, EventArgs e)
        {
            // Only hides the form; the button's DialogResult of Cancel is what ends a modal
            // ShowDialog.
            this.Hide(); 
        }

        /// <summary>
        /// Drops any typed character that is neither a digit nor a control key such as Backspace,
        /// so the bound can be parsed as a number by the filter.
        /// </summary>
        private void txtProyecto_Desde_KeyPress(object sender, KeyPressEventArgs e)
        {
            if(!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void txtProyecto_Hasta_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        #endregion
        #region METODOS
        /// <summary>
        /// Returns the last tick of the given day: a value at 15:30 becomes 23:59:59.9999999 of the
        /// same day, by adding one day to midnight and taking away one tick.
        /// </summary>
        public System.DateTime AbsoluteEnd(System.DateTime dateTime)
        {
            System.DateTime endOfDay = AbsoluteStart(dateTime);
            endOfDay = endOfDay.AddDays(1);
            return endOfDay.AddTicks(-1);
        }

        public System.DateTime AbsoluteStart(System.DateTime dateTime)
        {
            return dateTime.Date;
        } 

        /// <summary>
        /// Prepares text for a LIKE pattern in a DataTable filter expression. The wildcards * and
        /// %, and the brackets [ and ], are wrapped in brackets so they match themselves, and
        /// single quotes are doubled so they cannot end the quoted string. For example, a*b'c
        /// becomes a[*]b''c.
        /// </summary>
        private static string EscaparFiltroLike(string valor)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in valor)
            {
                if (ch == '[' || ch == ']' || ch == '*' || ch == '%')
                {
                    sb.Append('[').Append(ch).Append(']');
                }
                else if (ch == '\'')
                {
                    sb.Append("''");
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }
        #region Message Boxes
        /// <summary>
        /// Shows a modal message window owned by this form, used for both error and information
        /// messages.
        /// </summary>
        private void añadirVentanaFallo(string textoAMostrar)
        {
            VentanaFallo vf = new VentanaFallo(textoAMostrar);
            if (vf.ShowDialog(this) == DialogResult.OK)
            {
                vf.Close();
            }
        }

        private void añadirVentanaSalir(string textoAMostrar)
        {
            VentanaSalir vs = new VentanaSalir(textoAMostrar);

            if (vs.ShowDialog(this) == DialogResult.OK)
            {
                this.Hide();
                vs.Close();
            }
            if (vs.ShowDialog(this) == DialogResult.Cancel)
            {
                vs.Close();
            }
        }
        #endregion
        public void CargaProyectos() 
        {
            CargarProyectosDesdeXml();

            gridProyectos.DataSource = dtProyectos;
        }

        /// <summary>
        /// Clear keeps the existing columns and removes only the rows, so a second call reads the
        /// file back into the same schema.
        /// </summary>
        public void CargarProyectosDesdeXml()
        {
            if (dtProyectos != null)
            {
                dtProyectos.Clear();
            }
            else
            {
                dtProyectos = new DataTable("DatosProyectos");
            }

            string indiceProyectos = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"]);
            // On first use the index file does not exist yet, so the four columns are defined and
            // an empty index with that schema is written. The ReadXml call that follows then
            // always has a file to read.
            if (!File.Exists(indiceProyectos))
            {
                dtProyectos.Columns.Add("IDProyecto", typeof(int));
                dtProyectos.Columns.Add("NombreProyecto", typeof(string));
                dtProyectos.Columns.Add("TituloProyecto", typeof(string));
                dtProyectos.Columns.Add("Fecha", typeof(DateTime));

                dtProyectos.WriteXml(indiceProyectos, XmlWriteMode.WriteSchema);
            }
            dtProyectos.ReadXml(indiceProyectos);
        } 
        #endregion

        private void dtFechaDesde_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the end picker from going below the start date.
            this.dtFechaHasta.MinDate = this.dtFechaDesde.Value;
        }

        private void dtFechaHasta_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the start picker from going past the end date, so the range stays ordered from
            // either side.
            this.dtFechaDesde.MaxDate = this.dtFechaHasta.Value;
        }

        private void AbrirProyecto_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Set by btnEditar_Click when there is nothing to edit; cancelling the close keeps the
            // dialog on screen.
            if (this.DialogResult == DialogResult.Abort)
            {
                e.Cancel = true;
            }
        }

        private void btnExportar_Click(object sender, EventArgs e)
        {
            if ((gridProyectos.RowCount > 0) && (gridProyectos.SelectedRows.Count > 0))
            {
                DataGridViewRow row = gridProyectos.SelectedRows[0];
                idProyecto = (int)Convert.ToInt32(row.Cells[0].Value);
                tituloProyecto = row.Cells["TituloProyecto"].Value.ToString();
                string folderGuardarProyecto = string.Empty;

                using (var fbd = new FolderBrowserDialog())
                {
                    fbd.RootFolder = System.Environment.SpecialFolder.Desktop;
                    fbd.SelectedPath = Global.folderProyectos;
                    DialogResult result = fbd.ShowDialog();

                    // A cancelled or empty selection leaves folderGuardarProyecto empty, so
                    // nothing is exported.
                    if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                    {
                        folderGuardarProyecto = fbd.SelectedPath;
                    }
                }

                if (!string.IsNullOrEmpty(folderGuardarProyecto))
                {
                    string folderProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + idProyecto.ToString(), "Proyecto.xml");
                    string[] extensiones = { "*.rtf", "*.dxf", "*.docx" };
                    // Export only proceeds when Proyecto.xml exists in the project folder.
                    if (File.Exists(folderProyecto))
                    {
                        using (ZipFile zip = new ZipFile())
                        {
                            foreach (string ext in extensiones)
                            {
                                // Collects the .rtf, .dxf and .docx files at the top level of the
                                // project folder only; subfolders are not searched.
                                foreach (string archivoProyecto in Directory.GetFiles(Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + idProyecto.ToString()), ext, SearchOption.TopDirectoryOnly))
                                {
                                    zip.AddFile(archivoProyecto, @"\");
                                }
                            }
                            // Proyecto.xml is always included, and Proyecto_presu.xml and
                            // Proyecto.dat only when they exist.
                            zip.AddFile(folderProyecto, "");
                            folderProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + idProyecto.ToString(), "Proyecto_presu.xml");
                            if (File.Exists(folderProyecto))
                            {
                                zip.AddFile(folderProyecto, "");
                            }
                            folderProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + idProyecto.ToString(), "Proyecto.dat");
                            if (File.Exists(folderProyecto))
                            {
                                zip.AddFile(folderProyecto, "");
                            }

                            // The archive is named Proyecto_<number>_<title>.zip, for example
                            // Proyecto_7_Nave.zip, inside the chosen folder.
                            folderProyecto = Path.Combine(folderGuardarProyecto, "Proyecto_" + idProyecto.ToString() + "_" + tituloProyecto + ".zip"); 
                            zip.Save(folderProyecto);
                            // The variable is reused to hold the message text: the folder, a line
                            // break, then the file name, shown in the window below.
                            folderProyecto = folderGuardarProyecto + Environment.NewLine + "Proyecto_" + idProyecto.ToString() + "_" + tituloProyecto + ".zip";
                        }
                        VentanaFallo vf = new VentanaFallo(folderProyecto);
                        vf.ShowDialog(this);
                    }
                    else
                    {
                        string ficheroProyectoXml = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"] + idProyecto.ToString()) + @"\Proyecto_" + idProyecto.ToString() + "_" + tituloProyecto + ".xml";
                        VentanaFallo vf = new VentanaFallo("No existe el fichero de proyecto: " + ficheroProyectoXml);
                        vf.ShowDialog(this);
                    }
                }
            }
        }

        private void btnImportar_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                string folderProyecto = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["NombreFichero"]);
                string rutaArchivodatosProyecto = Global.folderProyectos;
                openFileDialog.InitialDirectory = rutaArchivodatosProyecto;
                openFileDialog.Filter = "zip files (*.zip)|*.zip|All files (*.*)|*.*";
                openFileDialog.FilterIndex = 1;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    int id;
                    if (dtProyectos.Rows.Count > 0)
                    {
                        // Same numbering rule as the copy, but an empty index starts at 1, since
                        // Max on no rows would throw.
                        id = dtProyectos.AsEnumerable().Max(r => r.Field<int>("IDProyecto")) + 1;
                    }
                    else
                    {
                        id = 1;
                    }

                    // The title comes from the zip's file name, so Proyecto_7_Nave.zip gives
                    // "Proyecto_7_Nave", which later gets " importado" added.
                    tituloProyecto = Path.GetFileNameWithoutExtension(openFileDialog.FileName);

                    string folderProyectoExtract = folderProyecto + id;
                    if (!Directory.Exists(folderProyectoExtract))
                    {
                        Directory.CreateDirectory(folderProyectoExtract);
                    }

                    // The trailing separator makes the prefix check exact: with folder
                    // ...\Proyecto1\, an entry resolving into ...\Proyecto12\ does not count as
                    // inside.
                    string baseExtract = Path.GetFullPath(folderProyectoExtract);
                    if (!baseExtract.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        baseExtract += Path.DirectorySeparatorChar;
                    }

                    using (ZipFile zip = ZipFile.Read(openFileDialog.FileName))
                    {
                        foreach (ZipEntry entry in zip)
                        {
                            // Each entry's name is resolved against the target folder, and any
                            // entry that would land outside it, for example through ..\ segments,
                            // is skipped.
                            string destinoEntrada = Path.GetFullPath(Path.Combine(baseExtract, entry.FileName.TrimStart('/', '\\')));
                            if (!destinoEntrada.StartsWith(baseExtract, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            entry.Extract(folderProyectoExtract, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                    string[] extensiones = { "*.rtf", "*.dxf", "*.docx" };

                    //copiado de archivos da error si ya existen!!!
                    string ssdn = "";
                    string fileName = "";
                    foreach (string ext in extensiones)
                    {
                        foreach (var ifileVer in Directory.GetFiles(folderProyectoExtract, ext, SearchOption.TopDirectoryOnly))
                        {
                            string filepath = ifileVer;
                            //playing with fileName string
                            int i = filepath.LastIndexOf(Path.DirectorySeparatorChar, filepath.Length - 1);
                            // i is the position of the last directory separator, so this keeps
                            // only the file name, and the move below reuses the folder part up to
                            // i.
                            fileName = filepath.Substring(i + 1);
                            // When Helper.stringBetween returns a non-empty text, every "_text_"
                            // in the name is replaced by the new number. For example, if it
                            // returns "7" for Proyecto_7_plano.dxf and the new number is 12, the
                            // file becomes Proyecto_12_plano.dxf.
                            ssdn = Helper.stringBetween(fileName, "_", "_");

                            if (ssdn.Length > 0)
                            {
                                fileName = fileName.Replace("_" + ssdn + "_", "_" + id.ToString() + "_");
                                File.Move(filepath, filepath.Substring(0, i + 1) + fileName);
                            }
                        }
                    }

                    DataRow rF = dtProyectos.NewRow();
                    rF["IDProyecto"] = id;
                    rF["NombreProyecto"] = "Proyecto" + id;
                    rF["TituloProyecto"] = tituloProyecto + " importado";
                    rF["Fecha"] = DateTime.Now;
                    dtProyectos.Rows.Add(rF);

                    string indiceProyectos = Path.Combine(Global.folderProyectos, ConfigurationManager.AppSettings["ProyectoIndice"]);
                    // The new row is written to the index and reloaded, as in the copy, so the
                    // imported project shows up at the top of the grid.
                    dtProyectos.WriteXml(indiceProyectos, XmlWriteMode.WriteSchema);

                    CargarProyectosDesdeXml();
                    gridProyectos.DataSource = dtProyectos;

                    // Leaves the imported project's number available to the caller, just as Editar
                    // and Exportar do.
                    idProyecto = id;
                }


            }
        }
    }
}
