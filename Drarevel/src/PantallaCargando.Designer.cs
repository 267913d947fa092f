using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Drarevel.Properties;

namespace Drarevel
{
    partial class PantallaCargando
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PantallaCargando));
            this.tableLayoutPanelProyecto = new TableLayoutPanel();
            this.splitContainerLogos = new SplitContainer();
            this.pictureBoxAmikit = new PictureBox();
            this.pictureBoxIxrato = new PictureBox();
            this.panel1 = new Panel();
            this.btnGuardar = new PictureBox();
            this.btnCerrar = new PictureBox();
            this.btnAbrir = new PictureBox();
            this.btnNuevo = new PictureBox();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.picFooter = new PictureBox();
            this.tableLayoutPanelProyecto.SuspendLayout();
            ((ISupportInitialize)(this.splitContainerLogos)).BeginInit();
            this.splitContainerLogos.Panel1.SuspendLayout();
            this.splitContainerLogos.Panel2.SuspendLayout();
            this.splitContainerLogos.SuspendLayout();
            ((ISupportInitialize)(this.pictureBoxAmikit)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxIxrato)).BeginInit();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.btnGuardar)).BeginInit();
            ((ISupportInitialize)(this.btnCerrar)).BeginInit();
            ((ISupportInitialize)(this.btnAbrir)).BeginInit();
            ((ISupportInitialize)(this.btnNuevo)).BeginInit();
            this.panel3.SuspendLayout();
            ((ISupportInitialize)(this.picFooter)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelProyecto
            // 
            this.tableLayoutPanelProyecto.BackColor = SystemColors.Window;
            this.tableLayoutPanelProyecto.ColumnCount = 1;
            this.tableLayoutPanelProyecto.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelProyecto.Controls.Add(this.splitContainerLogos, 0, 0);
            this.tableLayoutPanelProyecto.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanelProyecto.Controls.Add(this.panel2, 0, 2);
            this.tableLayoutPanelProyecto.Controls.Add(this.panel3, 0, 4);
            this.tableLayoutPanelProyecto.Dock = DockStyle.Fill;
            this.tableLayoutPanelProyecto.Location = new Point(0, 0);
            this.tableLayoutPanelProyecto.Name = "tableLayoutPanelProyecto";
            this.tableLayoutPanelProyecto.RowCount = 5;
            this.tableLayoutPanelProyecto.RowStyles.Add(new RowStyle(SizeType.Absolute, 65F));
            this.tableLayoutPanelProyecto.RowStyles.Add(new RowStyle(SizeType.Absolute, 52F));
            this.tableLayoutPanelProyecto.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanelProyecto.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelProyecto.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanelProyecto.Size = new Size(1349, 706);
            this.tableLayoutPanelProyecto.TabIndex = 1;
            // 
            // splitContainerLogos
            // 
            this.splitContainerLogos.Dock = DockStyle.Fill;
            this.splitContainerLogos.Enabled = false;
            this.splitContainerLogos.Location = new Point(3, 3);
            this.splitContainerLogos.Name = "splitContainerLogos";
            this.splitContainerLogos.Panel1.Controls.Add(this.pictureBoxAmikit);
            this.splitContainerLogos.Panel2.Controls.Add(this.pictureBoxIxrato);
            this.splitContainerLogos.Size = new Size(1343, 59);
            this.splitContainerLogos.SplitterDistance = 660;
            this.splitContainerLogos.TabIndex = 2;
            // 
            // pictureBoxAmikit
            // 
            this.pictureBoxAmikit.BackgroundImage = Resources.amikit;
            this.pictureBoxAmikit.BackgroundImageLayout = ImageLayout.Zoom;
            this.pictureBoxAmikit.Dock = DockStyle.Left;
            this.pictureBoxAmikit.Location = new Point(0, 0);
            this.pictureBoxAmikit.Name = "pictureBoxAmikit";
            this.pictureBoxAmikit.Size = new Size(270, 59);
            this.pictureBoxAmikit.TabIndex = 0;
            this.pictureBoxAmikit.TabStop = false;
            // 
            // pictureBoxIxrato
            // 
            this.pictureBoxIxrato.BackgroundImage = Resources.logo;
            this.pictureBoxIxrato.BackgroundImageLayout = ImageLayout.Zoom;
            this.pictureBoxIxrato.Dock = DockStyle.Right;
            this.pictureBoxIxrato.Location = new Point(445, 0);
            this.pictureBoxIxrato.Name = "pictureBoxIxrato";
            this.pictureBoxIxrato.Size = new Size(234, 59);
            this.pictureBoxIxrato.TabIndex = 0;
            this.pictureBoxIxrato.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.FromArgb(224, 224, 224);
            this.panel1.Controls.Add(this.btnGuardar);
            this.panel1.Controls.Add(this.btnCerrar);
            this.panel1.Controls.Add(this.btnAbrir);
            this.panel1.Controls.Add(this.btnNuevo);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 65);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(1349, 52);
            this.panel1.TabIndex = 3;
            // 
            // btnGuardar
            // 
            this.btnGuardar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnGuardar.Image = Resources.guardar;
            this.btnGuardar.Location = new Point(104, 4);
            this.btnGuardar.Margin = new Padding(0);
            this.btnGuardar.Name = "btnGuardar";
            this.btnGuardar.Size = new Size(40, 45);
            this.btnGuardar.SizeMode = PictureBoxSizeMode.Zoom;
            this.btnGuardar.TabIndex = 27;
            this.btnGuardar.TabStop = false;
            // 
            // btnCerrar
            // 
            this.btnCerrar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnCerrar.Image = Resources.cancelar;
            this.btnCerrar.Location = new Point(150, 4);
            this.btnCerrar.Margin = new Padding(0);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new Size(40, 45);
            this.btnCerrar.SizeMode = PictureBoxSizeMode.Zoom;
            this.btnCerrar.TabIndex = 18;
            this.btnCerrar.TabStop = false;
            // 
            // btnAbrir
            // 
            this.btnAbrir.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnAbrir.Image = Resources.abrir;
            this.btnAbrir.Location = new Point(58, 4);
            this.btnAbrir.Margin = new Padding(0);
            this.btnAbrir.Name = "btnAbrir";
            this.btnAbrir.Size = new Size(40, 45);
            this.btnAbrir.SizeMode = PictureBoxSizeMode.Zoom;
            this.btnAbrir.TabIndex = 17;
            this.btnAbrir.TabStop = false;
            // 
            // btnNuevo
            // 
            this.btnNuevo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnNuevo.Image = Resources.nuevo;
            this.btnNuevo.Location = new Point(12, 4);
            this.btnNuevo.Margin = new Padding(0);
            this.btnNuevo.Name = "btnNuevo";
            this.btnNuevo.Size = new Size(40, 45);
            this.btnNuevo.SizeMode = PictureBoxSizeMode.Zoom;
            this.btnNuevo.TabIndex = 16;
            this.btnNuevo.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.FromArgb(0, 51, 204);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(0, 117);
            this.panel2.Margin = new Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(1349, 40);
            this.panel2.TabIndex = 4;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.picFooter);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(0, 676);
            this.panel3.Margin = new Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(1349, 30);
            this.panel3.TabIndex = 5;
            // 
            // picFooter
            // 
            this.picFooter.Dock = DockStyle.Fill;
            this.picFooter.Image = ((Image)(resources.GetObject("picFooter.Image")));
            this.picFooter.Location = new Point(0, 0);
            this.picFooter.Margin = new Padding(0);
            this.picFooter.Name = "picFooter";
            this.picFooter.Size = new Size(1349, 30);
            this.picFooter.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picFooter.TabIndex = 1;
            this.picFooter.TabStop = false;
            // 
            // PantallaCargando
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ActiveCaptionText;
            this.ClientSize = new Size(1349, 706);
            this.Controls.Add(this.tableLayoutPanelProyecto);
            this.DoubleBuffered = true;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PantallaCargando";
            this.ShowInTaskbar = false;
            this.Text = "Amikit";
            this.WindowState = FormWindowState.Maximized;
            this.tableLayoutPanelProyecto.ResumeLayout(false);
            this.splitContainerLogos.Panel1.ResumeLayout(false);
            this.splitContainerLogos.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainerLogos)).EndInit();
            this.splitContainerLogos.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBoxAmikit)).EndInit();
            ((ISupportInitialize)(this.pictureBoxIxrato)).EndInit();
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.btnGuardar)).EndInit();
            ((ISupportInitialize)(this.btnCerrar)).EndInit();
            ((ISupportInitialize)(this.btnAbrir)).EndInit();
            ((ISupportInitialize)(this.btnNuevo)).EndInit();
            this.panel3.ResumeLayout(false);
            ((ISupportInitialize)(this.picFooter)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel tableLayoutPanelProyecto;
        private SplitContainer splitContainerLogos;
        private PictureBox pictureBoxAmikit;
        private PictureBox pictureBoxIxrato;
        private Panel panel1;
        private PictureBox btnGuardar;
        private PictureBox btnCerrar;
        private PictureBox btnAbrir;
        private PictureBox btnNuevo;
        private Panel panel2;
        private Panel panel3;
        private PictureBox picFooter;
    }
}
