namespace Drarevel
{
    partial class AbrirProyecto
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnCopiar = new System.Windows.Forms.Button();
            this.btnEditar = new System.Windows.Forms.Button();
            this.btnBorrar = new System.Windows.Forms.Button();
            this.btnFiltrar = new System.Windows.Forms.Button();
            this.gridProyectos = new System.Windows.Forms.DataGridView();
            this.IDProyecto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NombreProyecto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TituloProyecto = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Fecha = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblHasta = new System.Windows.Forms.Label();
            this.lblDesde = new System.Windows.Forms.Label();
            this.txtTitulo = new System.Windows.Forms.TextBox();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.txtProyecto_Hasta = new System.Windows.Forms.TextBox();
            this.lblProyectoHasta = new System.Windows.Forms.Label();
            this.txtProyecto_Desde = new System.Windows.Forms.TextBox();
            this.lblProyecto = new System.Windows.Forms.Label();
            this.dtFechaDesde = new System.Windows.Forms.DateTimePicker();
            this.dtFechaHasta = new System.Windows.Forms.DateTimePicker();
            this.btnSalir = new System.Windows.Forms.Button();
            this.btnExportar = new System.Windows.Forms.Button();
            this.btnImportar = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridProyectos)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCopiar
            // 
            this.btnCopiar.BackColor = System.Drawing.Color.White;
            this.btnCopiar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCopiar.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnCopiar.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.btnCopiar.Location = new System.Drawing.Point(486, 385);
            this.btnCopiar.Name = "btnCopiar";
            this.btnCopiar.Size = new System.Drawing.Size(115, 34);
            this.btnCopiar.TabIndex = 11;
            this.btnCopiar.Text = "Copiar";
            this.btnCopiar.UseVisualStyleBackColor = false;
            this.btnCopiar.Click += new System.EventHandler(this.btnCopiar_Click);
            // 
            // btnEditar
            // 
            this.btnEditar.BackColor = System.Drawing.Color.White;
            this.btnEditar.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnEditar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEditar.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnEditar.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.btnEditar.Location = new System.Drawing.Point(336, 385);
            this.btnEditar.Name = "btnEditar";
            this.btnEditar.Size = new System.Drawing.Size(115, 34);
            this.btnEditar.TabIndex = 10;
            this.btnEditar.Text = "Editar";
            this.btnEditar.UseVisualStyleBackColor = false;
            this.btnEditar.Click += new System.EventHandler(this.btnEditar_Click);
            // 
            // btnBorrar
            // 
            this.btnBorrar.BackColor = System.Drawing.Color.White;
            this.btnBorrar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBorrar.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnBorrar.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.btnBorrar.Location = new System.Drawing.Point(187, 385);
            this.btnBorrar.Name = "btnBorrar";
            this.btnBorrar.Size = new System.Drawing.Size(115, 34);
            this.btnBorrar.TabIndex = 9;
            this.btnBorrar.Text = "Borrar";
            this.btnBorrar.UseVisualStyleBackColor = false;
            this.btnBorrar.Click += new System.EventHandler(this.btnBorrar_Click);
            // 
            // btnFiltrar
            // 
            this.btnFiltrar.BackColor = System.Drawing.Color.White;
            this.btnFiltrar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFiltrar.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnFiltrar.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.btnFiltrar.Location = new System.Drawing.Point(561, 76);
            this.btnFiltrar.Name = "btnFiltrar";
            this.btnFiltrar.Size = new System.Drawing.Size(98, 37);
            this.btnFiltrar.TabIndex = 6;
            this.btnFiltrar.Text = "Filtrar";
            this.btnFiltrar.UseVisualStyleBackColor = false;
            this.btnFiltrar.Click += new System.EventHandler(this.btnFiltrar_Click);
            // 
            // gridProyectos
            // 
            this.gridProyectos.AllowUserToAddRows = false;
            this.gridProyectos.AllowUserToDeleteRows = false;
            this.gridProyectos.AllowUserToResizeColumns = false;
            this.gridProyectos.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(227, 233, 236);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(231, 249, 252);
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            this.gridProyectos.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.gridProyectos.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.gridProyectos.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(175, 175, 178);
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(70, 70, 70);
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridProyectos.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.gridProyectos.ColumnHeadersHeight = 30;
            this.gridProyectos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.gridProyectos.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IDProyecto,
            this.NombreProyecto,
            this.TituloProyecto,
            this.Fecha});
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(231, 249, 252);
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gridProyectos.DefaultCellStyle = dataGridViewCellStyle3;
            this.gridProyectos.Location = new System.Drawing.Point(10, 120);
            this.gridProyectos.MultiSelect = false;
            this.gridProyectos.Name = "gridProyectos";
            this.gridProyectos.ReadOnly = true;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridProyectos.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.gridProyectos.RowHeadersVisible = false;
            this.gridProyectos.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridProyectos.Size = new System.Drawing.Size(774, 246);
            this.gridProyectos.TabIndex = 7;
            // 
            // IDProyecto
            // 
            this.IDProyecto.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.IDProyecto.DataPropertyName = "IDProyecto";
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IDProyecto.DefaultCellStyle = dataGridViewCellStyle5;
            this.IDProyecto.HeaderText = "Nº";
            this.IDProyecto.Name = "IDProyecto";
            this.IDProyecto.ReadOnly = true;
            this.IDProyecto.Width = 44;
            // 
            // NombreProyecto
            // 
            this.NombreProyecto.DataPropertyName = "NombreProyecto";
            this.NombreProyecto.HeaderText = "Nombre Proyecto";
            this.NombreProyecto.Name = "NombreProyecto";
            this.NombreProyecto.ReadOnly = true;
            this.NombreProyecto.Visible = false;
            // 
            // TituloProyecto
            // 
            this.TituloProyecto.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.TituloProyecto.DataPropertyName = "TituloProyecto";
            this.TituloProyecto.HeaderText = "TÍTULO";
            this.TituloProyecto.MinimumWidth = 167;
            this.TituloProyecto.Name = "TituloProyecto";
            this.TituloProyecto.ReadOnly = true;
            // 
            // Fecha
            // 
            this.Fecha.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Fecha.DataPropertyName = "Fecha";
            this.Fecha.HeaderText = "FECHA";
            this.Fecha.MinimumWidth = 80;
            this.Fecha.Name = "Fecha";
            this.Fecha.ReadOnly = true;
            this.Fecha.Width = 80;
            // 
            // lblHasta
            // 
            this.lblHasta.AutoSize = true;
            this.lblHasta.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblHasta.Location = new System.Drawing.Point(385, 87);
            this.lblHasta.Name = "lblHasta";
            this.lblHasta.Size = new System.Drawing.Size(46, 20);
            this.lblHasta.TabIndex = 62;
            this.lblHasta.Text = "Hasta:";
            // 
            // lblDesde
            // 
            this.lblDesde.AutoSize = true;
            this.lblDesde.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblDesde.Location = new System.Drawing.Point(209, 87);
            this.lblDesde.Name = "lblDesde";
            this.lblDesde.Size = new System.Drawing.Size(47, 20);
            this.lblDesde.TabIndex = 54;
            this.lblDesde.Text = "Desde:";
            // 
            // txtTitulo
            // 
            this.txtTitulo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTitulo.Location = new System.Drawing.Point(174, 45);
            this.txtTitulo.Name = "txtTitulo";
            this.txtTitulo.Size = new System.Drawing.Size(485, 20);
            this.txtTitulo.TabIndex = 3;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblTitulo.Location = new System.Drawing.Point(92, 48);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(45, 20);
            this.lblTitulo.TabIndex = 52;
            this.lblTitulo.Text = "Título:";
            // 
            // txtProyecto_Hasta
            // 
            this.txtProyecto_Hasta.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtProyecto_Hasta.Location = new System.Drawing.Point(529, 13);
            this.txtProyecto_Hasta.Name = "txtProyecto_Hasta";
            this.txtProyecto_Hasta.Size = new System.Drawing.Size(130, 20);
            this.txtProyecto_Hasta.TabIndex = 2;
            this.txtProyecto_Hasta.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtProyecto_Hasta_KeyPress);
            // 
            // lblProyectoHasta
            // 
            this.lblProyectoHasta.AutoSize = true;
            this.lblProyectoHasta.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblProyectoHasta.Location = new System.Drawing.Point(472, 14);
            this.lblProyectoHasta.Name = "lblProyectoHasta";
            this.lblProyectoHasta.Size = new System.Drawing.Size(46, 20);
            this.lblProyectoHasta.TabIndex = 50;
            this.lblProyectoHasta.Text = "Hasta:";
            // 
            // txtProyecto_Desde
            // 
            this.txtProyecto_Desde.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtProyecto_Desde.Location = new System.Drawing.Point(174, 13);
            this.txtProyecto_Desde.Name = "txtProyecto_Desde";
            this.txtProyecto_Desde.Size = new System.Drawing.Size(130, 20);
            this.txtProyecto_Desde.TabIndex = 1;
            this.txtProyecto_Desde.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtProyecto_Desde_KeyPress);
            // 
            // lblProyecto
            // 
            this.lblProyecto.AutoSize = true;
            this.lblProyecto.Font = new System.Drawing.Font("Titillium Web", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblProyecto.Location = new System.Drawing.Point(93, 14);
            this.lblProyecto.Name = "lblProyecto";
            this.lblProyecto.Size = new System.Drawing.Size(63, 20);
            this.lblProyecto.TabIndex = 48;
            this.lblProyecto.Text = "Nº desde:";
            // 
            // dtFechaDesde
            // 
            this.dtFechaDesde.CalendarTitleBackColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.dtFechaDesde.CustomFormat = "";
            this.dtFechaDesde.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtFechaDesde.Location = new System.Drawing.Point(278, 85);
            this.dtFechaDesde.Name = "dtFechaDesde";
            this.dtFechaDesde.Size = new System.Drawing.Size(93, 20);
            this.dtFechaDesde.TabIndex = 4;
            this.dtFechaDesde.ValueChanged += new System.EventHandler(this.dtFechaDesde_ValueChanged);
            // 
            // dtFechaHasta
            // 
            this.dtFechaHasta.CalendarTitleBackColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.dtFechaHasta.CustomFormat = "";
            this.dtFechaHasta.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtFechaHasta.Location = new System.Drawing.Point(442, 85);
            this.dtFechaHasta.Name = "dtFechaHasta";
            this.dtFechaHasta.Size = new System.Drawing.Size(93, 20);
            this.dtFechaHasta.TabIndex = 5;
            this.dtFechaHasta.ValueChanged += new System.EventHandler(this.dtFechaHasta_ValueChanged);
            // 
            // btnSalir
            // 
            this.btnSalir.BackColor = System.Drawing.Color.White;
            this.btnSalir.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnSalir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSalir.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnSalir.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.btnSalir.Location = new System.Drawing.Point(38, 385);
            this.btnSalir.Name = "btnSalir";
            this.btnSalir.Size = new System.Drawing.Size(115, 34);
            this.btnSalir.TabIndex = 8;
            this.btnSalir.Text = "Salir";
            this.btnSalir.UseVisualStyleBackColor = false;
            this.btnSalir.Click += new System.EventHandler(this.btnSalir_Click);
            // 
            // btnExportar
            // 
            this.btnExportar.BackColor = System.Drawing.Color.White;
            this.btnExportar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExportar.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnExportar.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.btnExportar.Location = new System.Drawing.Point(633, 384);
            this.btnExportar.Name = "btnExportar";
            this.btnExportar.Size = new System.Drawing.Size(115, 34);
            this.btnExportar.TabIndex = 63;
            this.btnExportar.Text = "Exportar";
            this.btnExportar.UseVisualStyleBackColor = false;
            this.btnExportar.Click += new System.EventHandler(this.btnExportar_Click);
            // 
            // btnImportar
            // 
            this.btnImportar.BackColor = System.Drawing.Color.White;
            this.btnImportar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnImportar.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold);
            this.btnImportar.ForeColor = System.Drawing.Color.FromArgb(0, 51, 204);
            this.btnImportar.Location = new System.Drawing.Point(683, 76);
            this.btnImportar.Name = "btnImportar";
            this.btnImportar.Size = new System.Drawing.Size(98, 37);
            this.btnImportar.TabIndex = 64;
            this.btnImportar.Text = "Importar";
            this.btnImportar.UseVisualStyleBackColor = false;
            this.btnImportar.Click += new System.EventHandler(this.btnImportar_Click);
            // 
            // AbrirProyecto
            // 
            this.AcceptButton = this.btnEditar;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnSalir;
            this.ClientSize = new System.Drawing.Size(794, 435);
            this.ControlBox = false;
            this.Controls.Add(this.btnImportar);
            this.Controls.Add(this.btnExportar);
            this.Controls.Add(this.btnSalir);
            this.Controls.Add(this.dtFechaHasta);
            this.Controls.Add(this.dtFechaDesde);
            this.Controls.Add(this.btnCopiar);
            this.Controls.Add(this.btnEditar);
            this.Controls.Add(this.btnBorrar);
            this.Controls.Add(this.btnFiltrar);
            this.Controls.Add(this.gridProyectos);
            this.Controls.Add(this.lblHasta);
            this.Controls.Add(this.lblDesde);
            this.Controls.Add(this.txtTitulo);
            this.Controls.Add(this.lblTitulo);
            this.Controls.Add(this.txtProyecto_Hasta);
            this.Controls.Add(this.lblProyectoHasta);
            this.Controls.Add(this.txtProyecto_Desde);
            this.Controls.Add(this.lblProyecto);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Location = new System.Drawing.Point(0, 10);
            this.Name = "AbrirProyecto";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Proyectos";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AbrirProyecto_FormClosing);
            this.Load += new System.EventHandler(this.AbrirProyecto_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridProyectos)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCopiar;
        private System.Windows.Forms.Button btnEditar;
        private System.Windows.Forms.Button btnBorrar;
        private System.Windows.Forms.Button btnFiltrar;
        private System.Windows.Forms.DataGridView gridProyectos;
        private System.Windows.Forms.Label lblHasta;
        private System.Windows.Forms.Label lblDesde;
        private System.Windows.Forms.TextBox txtTitulo;
        private System.Windows.Forms.Label lblTitulo;
        private System.Windows.Forms.TextBox txtProyecto_Hasta;
        private System.Windows.Forms.Label lblProyectoHasta;
        private System.Windows.Forms.TextBox txtProyecto_Desde;
        private System.Windows.Forms.Label lblProyecto;
        private System.Windows.Forms.DateTimePicker dtFechaDesde;
        private System.Windows.Forms.DateTimePicker dtFechaHasta;
        private System.Windows.Forms.Button btnSalir;
        private System.Windows.Forms.DataGridViewTextBoxColumn IDProyecto;
        private System.Windows.Forms.DataGridViewTextBoxColumn NombreProyecto;
        private System.Windows.Forms.DataGridViewTextBoxColumn TituloProyecto;
        private System.Windows.Forms.DataGridViewTextBoxColumn Fecha;
        private System.Windows.Forms.Button btnExportar;
        private System.Windows.Forms.Button btnImportar;
    }
}
