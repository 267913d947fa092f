namespace Drarevel
{
    partial class Memoria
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Lista de Parámetros");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Memoria");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Cálculos");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Pliego");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Presupuesto");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Listado Planos");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Estudio Básico de Seguridad y Salud");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Proyecto Completo", new System.Windows.Forms.TreeNode[] {
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7});
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.ckGenerarConIDs = new System.Windows.Forms.CheckBox();
            this.panMemoria = new System.Windows.Forms.Panel();
            this.lblLine = new System.Windows.Forms.Label();
            this.pbWordEstudio = new System.Windows.Forms.PictureBox();
            this.pbWordListado = new System.Windows.Forms.PictureBox();
            this.pbWordPresupuesto = new System.Windows.Forms.PictureBox();
            this.pbWordPliegos = new System.Windows.Forms.PictureBox();
            this.pbWordCalculo = new System.Windows.Forms.PictureBox();
            this.pbWordMemoria = new System.Windows.Forms.PictureBox();
            this.pbWordProyectoCompleto = new System.Windows.Forms.PictureBox();
            this.pbWordListaParametros = new System.Windows.Forms.PictureBox();
            this.lblEstudioBasico = new System.Windows.Forms.Label();
            this.lblListadoPlanos = new System.Windows.Forms.Label();
            this.lblPresupuesto = new System.Windows.Forms.Label();
            this.lblPliegos = new System.Windows.Forms.Label();
            this.lblCalculo = new System.Windows.Forms.Label();
            this.lblMemoria = new System.Windows.Forms.Label();
            this.lblProyectoCompleto = new System.Windows.Forms.Label();
            this.lblListaParametros = new System.Windows.Forms.Label();
            this.tvMemoria = new System.Windows.Forms.TreeView();
            this.lblTitulo = new System.Windows.Forms.Label();
            this.btnGenerar = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panMemoria.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordEstudio)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordListado)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordPresupuesto)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordPliegos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordCalculo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordMemoria)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordProyectoCompleto)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordListaParametros)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.ckGenerarConIDs);
            this.splitContainer1.Panel1.Controls.Add(this.panMemoria);
            this.splitContainer1.Panel1.Controls.Add(this.lblTitulo);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.btnGenerar);
            this.splitContainer1.Size = new System.Drawing.Size(1156, 523);
            this.splitContainer1.SplitterDistance = 384;
            this.splitContainer1.TabIndex = 0;
            // 
            // ckGenerarConIDs
            // 
            this.ckGenerarConIDs.AutoSize = true;
            this.ckGenerarConIDs.Location = new System.Drawing.Point(262, 6);
            this.ckGenerarConIDs.Name = "ckGenerarConIDs";
            this.ckGenerarConIDs.Size = new System.Drawing.Size(104, 17);
            this.ckGenerarConIDs.TabIndex = 4;
            this.ckGenerarConIDs.Text = "Generar con IDs";
            this.ckGenerarConIDs.UseVisualStyleBackColor = true;
            this.ckGenerarConIDs.Visible = false;
            // 
            // panMemoria
            // 
            this.panMemoria.AutoSize = true;
            this.panMemoria.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panMemoria.Controls.Add(this.lblLine);
            this.panMemoria.Controls.Add(this.pbWordEstudio);
            this.panMemoria.Controls.Add(this.pbWordListado);
            this.panMemoria.Controls.Add(this.pbWordPresupuesto);
            this.panMemoria.Controls.Add(this.pbWordPliegos);
            this.panMemoria.Controls.Add(this.pbWordCalculo);
            this.panMemoria.Controls.Add(this.pbWordMemoria);
            this.panMemoria.Controls.Add(this.pbWordProyectoCompleto);
            this.panMemoria.Controls.Add(this.pbWordListaParametros);
            this.panMemoria.Controls.Add(this.lblEstudioBasico);
            this.panMemoria.Controls.Add(this.lblListadoPlanos);
            this.panMemoria.Controls.Add(this.lblPresupuesto);
            this.panMemoria.Controls.Add(this.lblPliegos);
            this.panMemoria.Controls.Add(this.lblCalculo);
            this.panMemoria.Controls.Add(this.lblMemoria);
            this.panMemoria.Controls.Add(this.lblProyectoCompleto);
            this.panMemoria.Controls.Add(this.lblListaParametros);
            this.panMemoria.Controls.Add(this.tvMemoria);
            this.panMemoria.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panMemoria.Font = new System.Drawing.Font("Titillium Web", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panMemoria.Location = new System.Drawing.Point(0, 36);
            this.panMemoria.Name = "panMemoria";
            this.panMemoria.Size = new System.Drawing.Size(1156, 348);
            this.panMemoria.TabIndex = 2;
            // 
            // lblLine
            // 
            this.lblLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblLine.Location = new System.Drawing.Point(0, 347);
            this.lblLine.Name = "lblLine";
            this.lblLine.Size = new System.Drawing.Size(1156, 1);
            this.lblLine.TabIndex = 34;
            // 
            // pbWordEstudio
            // 
            this.pbWordEstudio.BackgroundImage = global::Drarevel.Properties.Resources.edit_material;
            this.pbWordEstudio.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbWordEstudio.Location = new System.Drawing.Point(454, 313);
            this.pbWordEstudio.Name = "pbWordEstudio";
            this.pbWordEstudio.Size = new System.Drawing.Size(27, 23);
            this.pbWordEstudio.TabIndex = 33;
            this.pbWordEstudio.TabStop = false;
            this.pbWordEstudio.Visible = false;
            this.pbWordEstudio.Click += new System.EventHandler(this.pbWordEstudio_Click);
            // 
            // pbWordListado
            // 
            this.pbWordListado.BackgroundImage = global::Drarevel.Properties.Resources.edit_material;
            this.pbWordListado.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbWordListado.Location = new System.Drawing.Point(454, 272);
            this.pbWordListado.Name = "pbWordListado";
            this.pbWordListado.Size = new System.Drawing.Size(27, 23);
            this.pbWordListado.TabIndex = 32;
            this.pbWordListado.TabStop = false;
            this.pbWordListado.Visible = false;
            this.pbWordListado.Click += new System.EventHandler(this.lblListadoPlanos_Click);
            // 
            // pbWordPresupuesto
            // 
            this.pbWordPresupuesto.BackgroundImage = global::Drarevel.Properties.Resources.edit_material;
            this.pbWordPresupuesto.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbWordPresupuesto.Location = new System.Drawing.Point(454, 231);
            this.pbWordPresupuesto.Name = "pbWordPresupuesto";
            this.pbWordPresupuesto.Size = new System.Drawing.Size(27, 23);
            this.pbWordPresupuesto.TabIndex = 31;
            this.pbWordPresupuesto.TabStop = false;
            this.pbWordPresupuesto.Visible = false;
            this.pbWordPresupuesto.Click += new System.EventHandler(this.pbWordPresupuesto_Click);
            // 
            // pbWordPliegos
            // 
            this.pbWordPliegos.BackgroundImage = global::Drarevel.Properties.Resources.edit_material;
            this.pbWordPliegos.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbWordPliegos.Location = new System.Drawing.Point(454, 190);
            this.pbWordPliegos.Name = "pbWordPliegos";
            this.pbWordPliegos.Size = new System.Drawing.Size(27, 23);
            this.pbWordPliegos.TabIndex = 30;
            this.pbWordPliegos.TabStop = false;
            this.pbWordPliegos.Visible = false;
            this.pbWordPliegos.Click += new System.EventHandler(this.pbWordPliegos_Click);
            // 
            // pbWordCalculo
            // 
            this.pbWordCalculo.BackgroundImage = global::Drarevel.Properties.Resources.edit_material;
            this.pbWordCalculo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbWordCalculo.Location = new System.Drawing.Point(454, 149);
            this.pbWordCalculo.Name = "pbWordCalculo";
            this.pbWordCalculo.Size = new System.Drawing.Size(27, 23);
            this.pbWordCalculo.TabIndex = 29;
            this.pbWordCalculo.TabStop = false;
            this.pbWordCalculo.Visible = false;
            this.pbWordCalculo.Click += new System.EventHandler(this.pbWordCalculo_Click);
            // 
            // pbWordMemoria
            // 
            this.pbWordMemoria.BackgroundImage = global::Drarevel.Properties.Resources.edit_material;
            this.pbWordMemoria.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbWordMemoria.Location = new System.Drawing.Point(454, 110);
            this.pbWordMemoria.Name = "pbWordMemoria";
            this.pbWordMemoria.Size = new System.Drawing.Size(27, 23);
            this.pbWordMemoria.TabIndex = 28;
            this.pbWordMemoria.TabStop = false;
            this.pbWordMemoria.Visible = false;
            this.pbWordMemoria.Click += new System.EventHandler(this.pbWordMemoria_Click);
            // 
            // pbWordProyectoCompleto
            // 
            this.pbWordProyectoCompleto.BackgroundImage = global::Drarevel.Properties.Resources.edit_material;
            this.pbWordProyectoCompleto.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbWordProyectoCompleto.Location = new System.Drawing.Point(454, 70);
            this.pbWordProyectoCompleto.Name = "pbWordProyectoCompleto";
            this.pbWordProyectoCompleto.Size = new System.Drawing.Size(27, 23);
            this.pbWordProyectoCompleto.TabIndex = 27;
            this.pbWordProyectoCompleto.TabStop = false;
            this.pbWordProyectoCompleto.Visible = false;
            this.pbWordProyectoCompleto.Click += new System.EventHandler(this.pbWordProyectoCompleto_Click);
            // 
            // pbWordListaParametros
            // 
            this.pbWordListaParametros.BackgroundImage = global::Drarevel.Properties.Resources.edit_material;
            this.pbWordListaParametros.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbWordListaParametros.Location = new System.Drawing.Point(454, 29);
            this.pbWordListaParametros.Name = "pbWordListaParametros";
            this.pbWordListaParametros.Size = new System.Drawing.Size(27, 23);
            this.pbWordListaParametros.TabIndex = 26;
            this.pbWordListaParametros.TabStop = false;
            this.pbWordListaParametros.Visible = false;
            this.pbWordListaParametros.Click += new System.EventHandler(this.pbWordListaParametros_Click);
            // 
            // lblEstudioBasico
            // 
            this.lblEstudioBasico.AutoSize = true;
            this.lblEstudioBasico.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEstudioBasico.Location = new System.Drawing.Point(483, 320);
            this.lblEstudioBasico.Name = "lblEstudioBasico";
            this.lblEstudioBasico.Size = new System.Drawing.Size(139, 19);
            this.lblEstudioBasico.TabIndex = 25;
            this.lblEstudioBasico.Text = "estudio basico seguridad";
            this.lblEstudioBasico.Visible = false;
            this.lblEstudioBasico.Click += new System.EventHandler(this.pbWordEstudio_Click);
            // 
            // lblListadoPlanos
            // 
            this.lblListadoPlanos.AutoSize = true;
            this.lblListadoPlanos.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblListadoPlanos.Location = new System.Drawing.Point(483, 279);
            this.lblListadoPlanos.Name = "lblListadoPlanos";
            this.lblListadoPlanos.Size = new System.Drawing.Size(82, 19);
            this.lblListadoPlanos.TabIndex = 24;
            this.lblListadoPlanos.Text = "listado planos";
            this.lblListadoPlanos.Visible = false;
            this.lblListadoPlanos.Click += new System.EventHandler(this.lblListadoPlanos_Click);
            // 
            // lblPresupuesto
            // 
            this.lblPresupuesto.AutoSize = true;
            this.lblPresupuesto.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPresupuesto.Location = new System.Drawing.Point(484, 238);
            this.lblPresupuesto.Name = "lblPresupuesto";
            this.lblPresupuesto.Size = new System.Drawing.Size(75, 19);
            this.lblPresupuesto.TabIndex = 23;
            this.lblPresupuesto.Text = "presupuesto";
            this.lblPresupuesto.Visible = false;
            this.lblPresupuesto.Click += new System.EventHandler(this.pbWordPresupuesto_Click);
            // 
            // lblPliegos
            // 
            this.lblPliegos.AutoSize = true;
            this.lblPliegos.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPliegos.Location = new System.Drawing.Point(483, 197);
            this.lblPliegos.Name = "lblPliegos";
            this.lblPliegos.Size = new System.Drawing.Size(40, 19);
            this.lblPliegos.TabIndex = 22;
            this.lblPliegos.Text = "pliego";
            this.lblPliegos.Visible = false;
            this.lblPliegos.Click += new System.EventHandler(this.pbWordPliegos_Click);
            // 
            // lblCalculo
            // 
            this.lblCalculo.AutoSize = true;
            this.lblCalculo.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCalculo.Location = new System.Drawing.Point(484, 156);
            this.lblCalculo.Name = "lblCalculo";
            this.lblCalculo.Size = new System.Drawing.Size(50, 19);
            this.lblCalculo.TabIndex = 21;
            this.lblCalculo.Text = "calculos";
            this.lblCalculo.Visible = false;
            this.lblCalculo.Click += new System.EventHandler(this.pbWordCalculo_Click);
            // 
            // lblMemoria
            // 
            this.lblMemoria.AutoSize = true;
            this.lblMemoria.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMemoria.Location = new System.Drawing.Point(484, 117);
            this.lblMemoria.Name = "lblMemoria";
            this.lblMemoria.Size = new System.Drawing.Size(54, 19);
            this.lblMemoria.TabIndex = 20;
            this.lblMemoria.Text = "memoria";
            this.lblMemoria.Visible = false;
            this.lblMemoria.Click += new System.EventHandler(this.pbWordMemoria_Click);
            // 
            // lblProyectoCompleto
            // 
            this.lblProyectoCompleto.AutoSize = true;
            this.lblProyectoCompleto.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProyectoCompleto.Location = new System.Drawing.Point(483, 77);
            this.lblProyectoCompleto.Name = "lblProyectoCompleto";
            this.lblProyectoCompleto.Size = new System.Drawing.Size(103, 19);
            this.lblProyectoCompleto.TabIndex = 19;
            this.lblProyectoCompleto.Text = "proyecto completo";
            this.lblProyectoCompleto.Visible = false;
            this.lblProyectoCompleto.Click += new System.EventHandler(this.pbWordProyectoCompleto_Click);
            // 
            // lblListaParametros
            // 
            this.lblListaParametros.AutoSize = true;
            this.lblListaParametros.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblListaParametros.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblListaParametros.Location = new System.Drawing.Point(484, 36);
            this.lblListaParametros.Name = "lblListaParametros";
            this.lblListaParametros.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblListaParametros.Size = new System.Drawing.Size(109, 19);
            this.lblListaParametros.TabIndex = 18;
            this.lblListaParametros.Text = "lista de parametros";
            this.lblListaParametros.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblListaParametros.Visible = false;
            this.lblListaParametros.Click += new System.EventHandler(this.pbWordListaParametros_Click);
            // 
            // tvMemoria
            // 
            this.tvMemoria.BackColor = System.Drawing.Color.WhiteSmoke;
            this.tvMemoria.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvMemoria.CheckBoxes = true;
            this.tvMemoria.Font = new System.Drawing.Font("Titillium Web", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tvMemoria.Indent = 60;
            this.tvMemoria.ItemHeight = 40;
            this.tvMemoria.Location = new System.Drawing.Point(45, 18);
            this.tvMemoria.Name = "tvMemoria";
            treeNode1.Name = "ListaParametros";
            treeNode1.NodeFont = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode1.Text = "Lista de Parámetros";
            treeNode2.Name = "Memoria";
            treeNode2.NodeFont = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode2.Text = "Memoria";
            treeNode3.Name = "Calculos";
            treeNode3.NodeFont = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode3.Text = "Cálculos";
            treeNode4.Name = "Pliego";
            treeNode4.NodeFont = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode4.Text = "Pliego";
            treeNode5.Name = "Presupuesto";
            treeNode5.NodeFont = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode5.Text = "Presupuesto";
            treeNode6.Name = "ListadoPlanos";
            treeNode6.NodeFont = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode6.Text = "Listado Planos";
            treeNode7.Name = "Estudio";
            treeNode7.NodeFont = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode7.Text = "Estudio Básico de Seguridad y Salud";
            treeNode8.Name = "ProyectoCompleto";
            treeNode8.NodeFont = new System.Drawing.Font("Titillium Web", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode8.Text = "Proyecto Completo";
            this.tvMemoria.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode8});
            this.tvMemoria.Scrollable = false;
            this.tvMemoria.ShowPlusMinus = false;
            this.tvMemoria.ShowRootLines = false;
            this.tvMemoria.Size = new System.Drawing.Size(327, 341);
            this.tvMemoria.TabIndex = 17;
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.BackColor = System.Drawing.Color.Transparent;
            this.lblTitulo.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitulo.Font = new System.Drawing.Font("Titillium Web", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitulo.Location = new System.Drawing.Point(0, 0);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.lblTitulo.Size = new System.Drawing.Size(137, 36);
            this.lblTitulo.TabIndex = 3;
            this.lblTitulo.Text = "MEMORIA";
            // 
            // btnGenerar
            // 
            this.btnGenerar.BackColor = System.Drawing.Color.White;
            this.btnGenerar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnGenerar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnGenerar.Font = new System.Drawing.Font("Titillium Web", 9.25F, System.Drawing.FontStyle.Bold);
            this.btnGenerar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(76)))), ((int)(((byte)(112)))), ((int)(((byte)(219)))));
            this.btnGenerar.Image = global::Drarevel.Properties.Resources.edit_memoria_small;
            this.btnGenerar.Location = new System.Drawing.Point(0, 0);
            this.btnGenerar.Name = "btnGenerar";
            this.btnGenerar.Size = new System.Drawing.Size(1156, 135);
            this.btnGenerar.TabIndex = 2;
            this.btnGenerar.Text = "GENERAR APARTADOS SELECCIONADOS";
            this.btnGenerar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnGenerar.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnGenerar.UseVisualStyleBackColor = false;
            this.btnGenerar.Click += new System.EventHandler(this.btnGenerar_Click);
            // 
            // Memoria
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.splitContainer1);
            this.DoubleBuffered = true;
            this.Name = "Memoria";
            this.Size = new System.Drawing.Size(1156, 523);
            this.Load += new System.EventHandler(this.PanelEsquema_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panMemoria.ResumeLayout(false);
            this.panMemoria.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordEstudio)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordListado)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordPresupuesto)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordPliegos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordCalculo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordMemoria)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordProyectoCompleto)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWordListaParametros)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panMemoria;
        private System.Windows.Forms.Label lblLine;
        private System.Windows.Forms.PictureBox pbWordEstudio;
        private System.Windows.Forms.PictureBox pbWordListado;
        private System.Windows.Forms.PictureBox pbWordPresupuesto;
        private System.Windows.Forms.PictureBox pbWordPliegos;
        private System.Windows.Forms.PictureBox pbWordCalculo;
        private System.Windows.Forms.PictureBox pbWordMemoria;
        private System.Windows.Forms.PictureBox pbWordProyectoCompleto;
        private System.Windows.Forms.PictureBox pbWordListaParametros;
        private System.Windows.Forms.Label lblEstudioBasico;
        private System.Windows.Forms.Label lblListadoPlanos;
        private System.Windows.Forms.Label lblPresupuesto;
        private System.Windows.Forms.Label lblPliegos;
        private System.Windows.Forms.Label lblCalculo;
        private System.Windows.Forms.Label lblMemoria;
        private System.Windows.Forms.Label lblProyectoCompleto;
        private System.Windows.Forms.Label lblListaParametros;
        private System.Windows.Forms.TreeView tvMemoria;
        private System.Windows.Forms.Label lblTitulo;
        private System.Windows.Forms.Button btnGenerar;
        private System.Windows.Forms.CheckBox ckGenerarConIDs;
    }
}
