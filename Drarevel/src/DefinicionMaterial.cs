using Drarevel.Controles;
using LanvoTor;
using NorveVia;
using NorveVia.InterfazUsuario;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Drarevel
{
    /// <summary>
    /// Definición de un material: cada característica con su elemento asignado, que se elige entre
    /// los elementos que el catálogo tiene para ese material y esa característica. Aceptar entrega
    /// a Event_Aceptar_DefinicionMaterial [0] la fila del material y [1] copias de todas sus
    /// características con el elemento elegido; quien escucha las graba y recalcula, y la fila
    /// queda con el nuevo importe del material. Sin cambios se cierra como Cancelar.
    /// </summary>
    public class DefinicionMaterial : Ventana
    {
        public DefinicionProyecto _definicionProyecto;
        public event EventHandler Event_Aceptar_DefinicionMaterial;

        private readonly cGridPresupuestos seleccionado;
        private readonly BindingList<cGridDefinicionMaterialUI> filas = new BindingList<cGridDefinicionMaterialUI>();
        private readonly List<ComboBox> combos = new List<ComboBox>();

        public DefinicionMaterial(cGridPresupuestos seleccionado, List<TVPEntidadValorDL> preferentes, List<cGridPresupuestos> presupuesto) : base("Material: " + seleccionado.NOMBREMATERIAL, 200)
        {
            this.seleccionado = seleccionado;
            Text = "Definición de Material";
            ClientSize = new Size(560, ClientSize.Height);
            MaterialDL material = seleccionado.Material;
            if (material != null && material.LstMaterialCaracteristicaDL != null && material.LstMaterialCaracteristicaDL.Count > 0)
            {
                List<ElementoDL> elementos = new ElementoBL().ElementosDeMaterialesCaracteristicas(material) ?? new List<ElementoDL>();
                foreach (MaterialCaracteristicaDL itemMaterialCaracteristica in material.LstMaterialCaracteristicaDL)
                {
                    CaracteristicaDL caracteristica = itemMaterialCaracteristica.Caracteristica;
                    List<ElementoDL> posibles = elementos.Where(el => el.ID_Caracteristica == caracteristica.ID_Caracteristica).ToList();
                    if (!posibles.Exists(el => el.ID_Elemento == caracteristica.ElementoAsignado.ID_Elemento))
                        posibles.Insert(0, caracteristica.ElementoAsignado);
                    filas.Add(new cGridDefinicionMaterialUI(caracteristica, posibles));
                }
            }
            // Una fila por característica: su nombre y el desplegable de sus elementos. (El desplegable
            // de un DataGridView de Mono pierde el valor de la celda al empezar a editarla.)
            TableLayoutPanel tabla = new TableLayoutPanel { ColumnCount = 2, AutoScroll = true, Padding = new Padding(12, 0, 12, 0) };
            tabla.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            tabla.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            foreach (cGridDefinicionMaterialUI fila in filas)
            {
                ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
                combo.Items.AddRange(fila.Caracteristica.Elementos.Select(Texto).ToArray());
                combo.SelectedIndex = fila.Caracteristica.Elementos.FindIndex(el => el.ID_Elemento == fila.Caracteristica.ElementoAsignado.ID_Elemento);
                tabla.Controls.Add(new Label { Text = fila.NombreCaracteristica, AutoSize = true, Padding = new Padding(0, 4, 0, 0) });
                tabla.Controls.Add(combo);
                combos.Add(combo);
            }
            Centro(tabla);
            Button btnAceptar = Boton("Aceptar", DialogResult.None);
            btnAceptar.Enabled = filas.Count > 0;
            btnAceptar.Click += (s, e) => Aceptar();
            CancelButton = Boton("Cancelar", DialogResult.Cancel);
        }

        private static string Texto(ElementoDL elemento)
        {
            return elemento.ValTXTCaracteristica ?? elemento.ValNumCaracteristica?.ToString("0.##") ?? "";
        }

        private void Aceptar()
        {
            bool cambiado = false;
            for (int i = 0; i < filas.Count; i++)
            {
                CaracteristicaDL caracteristica = filas[i].Caracteristica;
                ElementoDL elegido = caracteristica.Elementos[combos[i].SelectedIndex];
                if (elegido.ID_Elemento != caracteristica.ElementoAsignado.ID_Elemento)
                {
                    caracteristica.ElementoAsignado = elegido;
                    cambiado = true;
                }
            }
            if (cambiado)
            {
                Event_Aceptar_DefinicionMaterial?.Invoke(new List<object> { seleccionado, filas }, EventArgs.Empty);
                seleccionado.IMPORTEORIGINAL = seleccionado.IMPORTE = seleccionado.Material.ImporteTotal;
            }
            DialogResult = cambiado ? DialogResult.OK : DialogResult.Cancel;
        }
    }
}
