using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Drarevel.Controles
{
    /// <summary>
    /// Ventana modal de la aplicación: el texto arriba, un control opcional en el centro (alto
    /// píxeles) y los botones abajo, de derecha a izquierda en el orden en que se añaden.
    /// </summary>
    public class Ventana : Form
    {
        private readonly FlowLayoutPanel botones = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };

        protected Ventana(string texto, int alto = 0)
        {
            Text = "Amikit.NET";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Label label = new Label { Text = texto, Dock = DockStyle.Top, Padding = new Padding(12), TextAlign = ContentAlignment.MiddleCenter };
            label.Height = TextRenderer.MeasureText(texto, Font, new Size(416, 0), TextFormatFlags.WordBreak).Height + 32;
            ClientSize = new Size(440, label.Height + alto + 40);
            Controls.Add(label);
            Controls.Add(botones);
        }

        /// <summary>
        /// El control ocupa el espacio entre el texto y los botones.
        /// </summary>
        protected void Centro(Control control)
        {
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            control.BringToFront();
        }

        protected Button Boton(string texto, DialogResult resultado)
        {
            Button boton = new Button { Text = texto, DialogResult = resultado, AutoSize = true };
            botones.Controls.Add(boton);
            return boton;
        }
    }

    /// <summary>
    /// Mensaje o aviso con un único botón Aceptar (OK).
    /// </summary>
    public class VentanaFallo : Ventana
    {
        public VentanaFallo(string texto) : base(texto)
        {
            AcceptButton = Boton("Aceptar", DialogResult.OK);
        }
    }

    /// <summary>
    /// Pregunta de sí o no: Sí devuelve OK y No, Cancel.
    /// </summary>
    public class VentanaSalir : Ventana
    {
        public VentanaSalir(string texto) : base(texto)
        {
            AcceptButton = Boton("Sí", DialogResult.OK);
            CancelButton = Boton("No", DialogResult.Cancel);
        }
    }

    /// <summary>
    /// Confirmación con una nota debajo del texto; quien la abre puede cambiar el texto de los
    /// botones.
    /// </summary>
    public class VentanaConfirmacion : Ventana
    {
        private readonly Button btnAceptar;
        private readonly Button btnCancelar;

        public VentanaConfirmacion(string texto, string nota) : base(texto + Environment.NewLine + nota)
        {
            AcceptButton = btnAceptar = Boton("Aceptar", DialogResult.OK);
            CancelButton = btnCancelar = Boton("Cancelar", DialogResult.Cancel);
        }

        public Button GetBtnAceptar()
        {
            return btnAceptar;
        }

        public Button GetBtnCancelar()
        {
            return btnCancelar;
        }
    }

    /// <summary>
    /// Pide un texto libre; el título de la ventana lo pone quien la abre.
    /// </summary>
    public class VentanaEscribirTexto : Ventana
    {
        public TextBox textBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical };

        public VentanaEscribirTexto(string texto) : base("Escriba el texto:", 100)
        {
            textBox.Text = texto;
            Centro(textBox);
            AcceptButton = Boton("Aceptar", DialogResult.OK);
            CancelButton = Boton("Cancelar", DialogResult.Cancel);
        }

        public string GetText()
        {
            return textBox.Text;
        }
    }

    public class VentanaAcercaDe : Ventana
    {
        public VentanaAcercaDe() : base("Amikit.NET" + Environment.NewLine + "Versión " + Application.ProductVersion + Environment.NewLine + Environment.NewLine + "Diseño de centros de transformación: parámetros, materiales, presupuesto, esquema, planos y memoria del proyecto.")
        {
            AcceptButton = Boton("Aceptar", DialogResult.OK);
        }
    }

    public class Ayuda : Ventana
    {
        public Ayuda() : base("Ayuda de Amikit.NET", 230)
        {
            Text = "Ayuda";
            Centro(new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Text = string.Join(Environment.NewLine, new[]
                {
                    "1. Nuevo crea un proyecto; Abrir carga, copia, borra, exporta o importa proyectos guardados.",
                    "2. Escriba el título y elija los valores de los parámetros en la pantalla de Definición.",
                    "3. Construir calcula las necesidades, los materiales y el presupuesto.",
                    "4. Esquema y Presupuesto muestran el resultado: en ellos se añaden, sustituyen, definen o borran materiales.",
                    "5. Desde el presupuesto se genera la hoja de cálculo y el fichero bc3 de Presto; desde el esquema, los planos CAD (dxf).",
                    "6. Memoria genera los documentos del proyecto (memoria, cálculos, pliego, presupuesto, planos y estudio de seguridad).",
                    "7. Guardar escribe el proyecto en su carpeta; Cerrar lo cierra y Salir termina la aplicación."
                })
            });
            AcceptButton = Boton("Aceptar", DialogResult.OK);
        }
    }

    /// <summary>
    /// Lista los planos dxf generados y abre el elegido con el programa que los tenga asociados.
    /// </summary>
    public class SeleccionarPlano : Ventana
    {
        private readonly List<string> ficheros;
        private readonly ListBox lista = new ListBox();

        public SeleccionarPlano(List<string> ficherosDxf) : base("Seleccione el plano que desea abrir:", 160)
        {
            ficheros = ficherosDxf;
            lista.Items.AddRange(ficheros.Select(Path.GetFileName).ToArray());
            lista.DoubleClick += (s, e) => Abrir();
            Centro(lista);
            CancelButton = Boton("Cerrar", DialogResult.Cancel);
            Boton("Abrir", DialogResult.None).Click += (s, e) => Abrir();
        }

        private void Abrir()
        {
            if (lista.SelectedIndex < 0) return;
            try
            {
                Process.Start(ficheros[lista.SelectedIndex]);
            }
            catch (Exception ex)
            {
                new VentanaFallo(ex.Message).ShowDialog(this);
            }
        }
    }
}
