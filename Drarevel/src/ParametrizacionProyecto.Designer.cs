namespace Drarevel
{
    partial class ParametrizacionProyecto
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
	        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
	        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
	        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
	        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
	        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
	        this.splitContainerParametros = new System.Windows.Forms.SplitContainer();
	        this.PanelDatos = new System.Windows.Forms.Panel();
	        this.btnVerOcultos = new System.Windows.Forms.Button();
	        this.pictureBoxRefresh = new System.Windows.Forms.PictureBox();
	        this.btnAnalisis = new System.Windows.Forms.Button();
	        this.btnExportToRTF = new System.Windows.Forms.Button();
	        this.parametrosDataGrid = new System.Windows.Forms.DataGridView();
	        this.SeccionID = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.GrupoID = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.EntidadID = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.NombreControl = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.TipoEnitdad = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.Parametros = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.Opciones = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.EsManual = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.lblParametrizacionTotal = new System.Windows.Forms.Label();
	        this.tableLayoutPanelImagen = new System.Windows.Forms.TableLayoutPanel();
	        this.pictureBoxImagen = new System.Windows.Forms.PictureBox();
	        this.toolTipTextBox = new System.Windows.Forms.TextBox();
	        ((System.ComponentModel.ISupportInitialize)(this.splitContainerParametros)).BeginInit();
	        this.splitContainerParametros.Panel1.SuspendLayout();
	        this.splitContainerParametros.Panel2.SuspendLayout();
	        this.splitContainerParametros.SuspendLayout();
	        this.PanelDatos.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRefresh)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.parametrosDataGrid)).BeginInit();
	        this.tableLayoutPanelImagen.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImagen)).BeginInit();
	        this.SuspendLayout();
	        // 
	        // splitContainerParametros
	        // 
	        this.splitContainerParametros.BackColor = System.Drawing.SystemColors.Window;
	        this.splitContainerParametros.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.splitContainerParametros.IsSplitterFixed = true;
	        this.splitContainerParametros.Location = new System.Drawing.Point(0, 0);
	        this.splitContainerParametros.Margin = new System.Windows.Forms.Padding(0);
	        this.splitContainerParametros.Name = "splitContainerParametros";
	        // 
	        // splitContainerParametros.Panel1
	        // 
	        this.splitContainerParametros.Panel1.BackColor = System.Drawing.SystemColors.Window;
	        this.splitContainerParametros.Panel1.Controls.Add(this.PanelDatos);
	        this.splitContainerParametros.Panel1.Padding = new System.Windows.Forms.Padding(15, 15, 3, 5);
	        // 
	        // splitContainerParametros.Panel2
	        // 
	        this.splitContainerParametros.Panel2.BackColor = System.Drawing.SystemColors.Window;
	        this.splitContainerParametros.Panel2.Controls.Add(this.tableLayoutPanelImagen);
	        this.splitContainerParametros.Panel2.Padding = new System.Windows.Forms.Padding(15, 15, 15, 5);
	        this.splitContainerParametros.Size = new System.Drawing.Size(1191, 685);
	        this.splitContainerParametros.SplitterDistance = 780;
	        this.splitContainerParametros.TabIndex = 5;
	        // 
	        // PanelDatos
	        // 
	        this.PanelDatos.AutoSize = true;
	        this.PanelDatos.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	        this.PanelDatos.Controls.Add(this.btnVerOcultos);
	        this.PanelDatos.Controls.Add(this.pictureBoxRefresh);
	        this.PanelDatos.Controls.Add(this.btnAnalisis);
	        this.PanelDatos.Controls.Add(this.btnExportToRTF);
	        this.PanelDatos.Controls.Add(this.parametrosDataGrid);
	        this.PanelDatos.Controls.Add(this.lblParametrizacionTotal);
	        this.PanelDatos.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.PanelDatos.ForeColor = System.Drawing.SystemColors.Window;
	        this.PanelDatos.Location = new System.Drawing.Point(15, 15);
	        this.PanelDatos.Margin = new System.Windows.Forms.Padding(0);
	        this.PanelDatos.Name = "PanelDatos";
	        this.PanelDatos.Size = new System.Drawing.Size(762, 665);
	        this.PanelDatos.TabIndex = 0;
	        // 
	        // btnVerOcultos
	        // 
	        this.btnVerOcultos.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
	        this.btnVerOcultos.BackColor = System.Drawing.Color.FromArgb(118, 118, 139);
	        this.btnVerOcultos.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
	        this.btnVerOcultos.ForeColor = System.Drawing.Color.White;
	        this.btnVerOcultos.Location = new System.Drawing.Point(525, 4);
	        this.btnVerOcultos.Name = "btnVerOcultos";
	        this.btnVerOcultos.Size = new System.Drawing.Size(103, 30);
	        this.btnVerOcultos.TabIndex = 1117;
	        this.btnVerOcultos.Text = "Ver Ocultos";
	        this.btnVerOcultos.UseVisualStyleBackColor = false;
	        this.btnVerOcultos.Visible = false;
	        this.btnVerOcultos.Click += new System.EventHandler(this.btnVerOcultos_Click);
	        // 
	        // pictureBoxRefresh
	        // 
	        this.pictureBoxRefresh.BackColor = System.Drawing.Color.Transparent;
	        this.pictureBoxRefresh.Image = global::Drarevel.Properties.Resources.Spinner_1s_200px;
	        this.pictureBoxRefresh.Location = new System.Drawing.Point(286, 58);
	        this.pictureBoxRefresh.Name = "pictureBoxRefresh";
	        this.pictureBoxRefresh.Size = new System.Drawing.Size(111, 104);
	        this.pictureBoxRefresh.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
	        this.pictureBoxRefresh.TabIndex = 1090;
	        this.pictureBoxRefresh.TabStop = false;
	        this.pictureBoxRefresh.Visible = false;
	        // 
	        // btnAnalisis
	        // 
	        this.btnAnalisis.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
	        this.btnAnalisis.BackColor = System.Drawing.Color.FromArgb(118, 118, 139);
	        this.btnAnalisis.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
	        this.btnAnalisis.ForeColor = System.Drawing.Color.White;
	        this.btnAnalisis.Location = new System.Drawing.Point(634, 3);
	        this.btnAnalisis.Name = "btnAnalisis";
	        this.btnAnalisis.Size = new System.Drawing.Size(72, 30);
	        this.btnAnalisis.TabIndex = 1116;
	        this.btnAnalisis.Text = "Analisis";
	        this.btnAnalisis.UseVisualStyleBackColor = false;
	        this.btnAnalisis.Visible = false;
	        this.btnAnalisis.Click += new System.EventHandler(this.btnAnalisis_Click);
	        // 
	        // btnExportToRTF
	        // 
	        this.btnExportToRTF.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
	        this.btnExportToRTF.BackColor = System.Drawing.Color.FromArgb(118, 118, 139);
	        this.btnExportToRTF.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
	        this.btnExportToRTF.ForeColor = System.Drawing.Color.White;
	        this.btnExportToRTF.Location = new System.Drawing.Point(712, 3);
	        this.btnExportToRTF.Name = "btnExportToRTF";
	        this.btnExportToRTF.Size = new System.Drawing.Size(43, 30);
	        this.btnExportToRTF.TabIndex = 1;
	        this.btnExportToRTF.Text = "Rtf";
	        this.btnExportToRTF.UseVisualStyleBackColor = false;
	        this.btnExportToRTF.Click += new System.EventHandler(this.btnExportToRTF_Click);
	        // 
	        // parametrosDataGrid
	        // 
	        this.parametrosDataGrid.AllowUserToAddRows = false;
	        this.parametrosDataGrid.AllowUserToDeleteRows = false;
	        this.parametrosDataGrid.AllowUserToResizeColumns = false;
	        this.parametrosDataGrid.AllowUserToResizeRows = false;
	        dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
	        dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
	        dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(212, 215, 227);
	        dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
	        this.parametrosDataGrid.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
	        this.parametrosDataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
	        this.parametrosDataGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
	        dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
	        dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(175, 175, 178);
	        dataGridViewCellStyle2.Font = new System.Drawing.Font("Titillium Web", 10F, System.Drawing.FontStyle.Bold);
	        dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
	        dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(70, 70, 70);
	        dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.Window;
	        dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
	        this.parametrosDataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
	        this.parametrosDataGrid.ColumnHeadersHeight = 25;
	        this.parametrosDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
	        this.parametrosDataGrid.ColumnHeadersVisible = false;
	        this.parametrosDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SeccionID,
            this.GrupoID,
            this.EntidadID,
            this.NombreControl,
            this.TipoEnitdad,
            this.Parametros,
            this.Opciones,
            this.EsManual});
	        dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
	        dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
	        dataGridViewCellStyle3.Font = new System.Drawing.Font("Titillium Web", 9.25F);
	        dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.Window;
	        dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(0, 51, 204);
	        dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.WindowText;
	        dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
	        this.parametrosDataGrid.DefaultCellStyle = dataGridViewCellStyle3;
	        this.parametrosDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.parametrosDataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
	        this.parametrosDataGrid.Location = new System.Drawing.Point(0, 35);
	        this.parametrosDataGrid.Margin = new System.Windows.Forms.Padding(0);
	        this.parametrosDataGrid.MultiSelect = false;
	        this.parametrosDataGrid.Name = "parametrosDataGrid";
	        this.parametrosDataGrid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
	        dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
	        dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
	        dataGridViewCellStyle4.Font = new System.Drawing.Font("Titillium Web", 9.25F);
	        dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
	        dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.FromArgb(212, 215, 227);
	        dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.Window;
	        dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
	        this.parametrosDataGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
	        this.parametrosDataGrid.RowHeadersVisible = false;
	        dataGridViewCellStyle5.BackColor = System.Drawing.Color.Empty;
	        dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
	        dataGridViewCellStyle5.SelectionBackColor = System.Drawing.Color.FromArgb(212, 215, 227);
	        this.parametrosDataGrid.RowsDefaultCellStyle = dataGridViewCellStyle5;
	        this.parametrosDataGrid.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.Color.Empty;
	        this.parametrosDataGrid.RowTemplate.Height = 27;
	        this.parametrosDataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
	        this.parametrosDataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
	        this.parametrosDataGrid.Size = new System.Drawing.Size(762, 630);
	        this.parametrosDataGrid.TabIndex = 1115;
	        this.parametrosDataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.parametrosDataGrid_CellClick);
	        this.parametrosDataGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.parametrosDataGrid_CellValidating);
	        this.parametrosDataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.parametrosDataGrid_DataError);
	        this.parametrosDataGrid.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.parametrosDataGrid_EditingControlShowing);
	        // 
	        // SeccionID
	        // 
	        this.SeccionID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
	        this.SeccionID.HeaderText = "Seccion ID";
	        this.SeccionID.Name = "SeccionID";
	        this.SeccionID.Visible = false;
	        // 
	        // GrupoID
	        // 
	        this.GrupoID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
	        this.GrupoID.FillWeight = 237.4531F;
	        this.GrupoID.HeaderText = "Grupo ID";
	        this.GrupoID.Name = "GrupoID";
	        this.GrupoID.Resizable = System.Windows.Forms.DataGridViewTriState.False;
	        this.GrupoID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
	        this.GrupoID.Visible = false;
	        this.GrupoID.Width = 5;
	        // 
	        // EntidadID
	        // 
	        this.EntidadID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
	        this.EntidadID.FillWeight = 2.964578F;
	        this.EntidadID.HeaderText = "Entidad ID";
	        this.EntidadID.Name = "EntidadID";
	        this.EntidadID.Visible = false;
	        this.EntidadID.Width = 131;
	        // 
	        // NombreControl
	        // 
	        this.NombreControl.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
	        this.NombreControl.FillWeight = 10.67248F;
	        this.NombreControl.HeaderText = "Nombre Control";
	        this.NombreControl.Name = "NombreControl";
	        this.NombreControl.Visible = false;
	        // 
	        // TipoEnitdad
	        // 
	        this.TipoEnitdad.HeaderText = "Tipo Entidad";
	        this.TipoEnitdad.Name = "TipoEnitdad";
	        this.TipoEnitdad.Visible = false;
	        // 
	        // Parametros
	        // 
	        this.Parametros.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
	        this.Parametros.FillWeight = 5.050193F;
	        this.Parametros.HeaderText = "Parametros";
	        this.Parametros.Name = "Parametros";
	        this.Parametros.ReadOnly = true;
	        this.Parametros.Resizable = System.Windows.Forms.DataGridViewTriState.False;
	        this.Parametros.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
	        // 
	        // Opciones
	        // 
	        this.Opciones.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
	        this.Opciones.FillWeight = 5.050193F;
	        this.Opciones.HeaderText = "Opciones";
	        this.Opciones.Name = "Opciones";
	        this.Opciones.ReadOnly = false;
	        this.Opciones.Resizable = System.Windows.Forms.DataGridViewTriState.False;
	        this.Opciones.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
	        // 
	        // EsManual
	        // 
	        this.EsManual.HeaderText = "Es Manual";
	        this.EsManual.Name = "EsManual";
	        this.EsManual.Visible = false;
	        // 
	        // lblParametrizacionTotal
	        // 
	        this.lblParametrizacionTotal.BackColor = System.Drawing.Color.FromArgb(62, 62, 78);
	        this.lblParametrizacionTotal.Dock = System.Windows.Forms.DockStyle.Top;
	        this.lblParametrizacionTotal.Font = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
	        this.lblParametrizacionTotal.ForeColor = System.Drawing.Color.White;
	        this.lblParametrizacionTotal.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
	        this.lblParametrizacionTotal.Location = new System.Drawing.Point(0, 0);
	        this.lblParametrizacionTotal.Margin = new System.Windows.Forms.Padding(0);
	        this.lblParametrizacionTotal.Name = "lblParametrizacionTotal";
	        this.lblParametrizacionTotal.Size = new System.Drawing.Size(762, 35);
	        this.lblParametrizacionTotal.TabIndex = 1053;
	        this.lblParametrizacionTotal.Text = " PARAMETRIZACIÓN";
	        this.lblParametrizacionTotal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // tableLayoutPanelImagen
	        // 
	        this.tableLayoutPanelImagen.AutoSize = true;
	        this.tableLayoutPanelImagen.BackColor = System.Drawing.Color.White;
	        this.tableLayoutPanelImagen.ColumnCount = 1;
	        this.tableLayoutPanelImagen.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	        this.tableLayoutPanelImagen.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
	        this.tableLayoutPanelImagen.Controls.Add(this.pictureBoxImagen, 0, 0);
	        this.tableLayoutPanelImagen.Controls.Add(this.toolTipTextBox, 0, 1);
	        this.tableLayoutPanelImagen.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.tableLayoutPanelImagen.Location = new System.Drawing.Point(15, 15);
	        this.tableLayoutPanelImagen.Name = "tableLayoutPanelImagen";
	        this.tableLayoutPanelImagen.RowCount = 2;
	        this.tableLayoutPanelImagen.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
	        this.tableLayoutPanelImagen.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
	        this.tableLayoutPanelImagen.Size = new System.Drawing.Size(377, 665);
	        this.tableLayoutPanelImagen.TabIndex = 0;
	        // 
	        // pictureBoxImagen
	        // 
	        this.pictureBoxImagen.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	        this.pictureBoxImagen.BackColor = System.Drawing.Color.White;
	        this.pictureBoxImagen.Image = global::Drarevel.Properties.Resources.presentacion;
	        this.pictureBoxImagen.Location = new System.Drawing.Point(15, 15);
	        this.pictureBoxImagen.Margin = new System.Windows.Forms.Padding(15);
	        this.pictureBoxImagen.Name = "pictureBoxImagen";
	        this.pictureBoxImagen.Size = new System.Drawing.Size(347, 302);
	        this.pictureBoxImagen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
	        this.pictureBoxImagen.TabIndex = 0;
	        this.pictureBoxImagen.TabStop = false;
	        // 
	        // toolTipTextBox
	        // 
	        this.toolTipTextBox.BackColor = System.Drawing.Color.White;
	        this.toolTipTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
	        this.toolTipTextBox.Cursor = System.Windows.Forms.Cursors.Arrow;
	        this.toolTipTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.toolTipTextBox.Font = new System.Drawing.Font("Titillium Web", 11.25F);
	        this.toolTipTextBox.Location = new System.Drawing.Point(30, 362);
	        this.toolTipTextBox.Margin = new System.Windows.Forms.Padding(30);
	        this.toolTipTextBox.Multiline = true;
	        this.toolTipTextBox.Name = "toolTipTextBox";
	        this.toolTipTextBox.ReadOnly = true;
	        this.toolTipTextBox.Size = new System.Drawing.Size(317, 273);
	        this.toolTipTextBox.TabIndex = 1;
	        // 
	        // ParametrizacionProyecto
	        // 
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
	        this.AutoSize = true;
	        this.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
	        this.Controls.Add(this.splitContainerParametros);
	        this.DoubleBuffered = true;
	        this.Margin = new System.Windows.Forms.Padding(0);
	        this.Name = "ParametrizacionProyecto";
	        this.Size = new System.Drawing.Size(1191, 685);
	        this.Load += new System.EventHandler(this.Defincion_Load);
	        this.splitContainerParametros.Panel1.ResumeLayout(false);
	        this.splitContainerParametros.Panel1.PerformLayout();
	        this.splitContainerParametros.Panel2.ResumeLayout(false);
	        this.splitContainerParametros.Panel2.PerformLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.splitContainerParametros)).EndInit();
	        this.splitContainerParametros.ResumeLayout(false);
	        this.PanelDatos.ResumeLayout(false);
	        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxRefresh)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.parametrosDataGrid)).EndInit();
	        this.tableLayoutPanelImagen.ResumeLayout(false);
	        this.tableLayoutPanelImagen.PerformLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImagen)).EndInit();
	        this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.SplitContainer splitContainerParametros;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelImagen;
	    private System.Windows.Forms.PictureBox pictureBoxImagen;
        private System.Windows.Forms.TextBox toolTipTextBox;
	    private System.Windows.Forms.DataGridViewTextBoxColumn SeccionID;
		private System.Windows.Forms.DataGridViewTextBoxColumn GrupoID;
		private System.Windows.Forms.DataGridViewTextBoxColumn EntidadID;
		private System.Windows.Forms.DataGridViewTextBoxColumn NombreControl;
		private System.Windows.Forms.DataGridViewTextBoxColumn TipoEnitdad;
	    private System.Windows.Forms.DataGridViewTextBoxColumn Parametros;
	    private System.Windows.Forms.DataGridViewTextBoxColumn Opciones;
	    private System.Windows.Forms.DataGridViewTextBoxColumn EsManual;
	    public System.Windows.Forms.Label lblParametrizacionTotal;
        private System.Windows.Forms.Panel PanelDatos;
	    private System.Windows.Forms.Button btnExportToRTF;
	    private System.Windows.Forms.Button btnAnalisis;
	    private System.Windows.Forms.PictureBox pictureBoxRefresh;
	    public System.Windows.Forms.DataGridView parametrosDataGrid;
	    private System.Windows.Forms.Button btnVerOcultos;
    }
}
