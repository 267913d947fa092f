/*
 * Extends CapitulosDL with a chapter amount that tracks its materials. Assigning Materiales
 * subscribes to each item's PropertyChanged and sums their ImporteMaterialPresupuesto into
 * ImporteCapitulo. Any later property change of a subscribed item sums them again. ImporteCapitulo
 * raises its notification only when the value actually changes.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NorveVia
{
    public class Presupuestos_UI : CapitulosDL
    {
        #region Atributos
        decimal _importeCapitulo;
        ObservableCollection<PresupuestoMaterial_UI> _materiales;

        #endregion

        #region Setters y Getters
        public decimal ImporteCapitulo
        {
            get
            { return _importeCapitulo; }

            set
            {
                if (value != _importeCapitulo)
                {
                    _importeCapitulo = value;
                    NotifyPropertyChanged("ImporteCapitulo");
                }
            }
        }

        public ObservableCollection<PresupuestoMaterial_UI> Materiales
        {
            get { return _materiales; }
            set
            {
                if (value != _materiales)
                {
                    _materiales = value;
                    // Only items in the collection at the time of assignment are subscribed. Items
                    // added afterwards do not trigger a new sum until Materiales is assigned
                    // again.
                    foreach (PresupuestoMaterial_UI m in _materiales)
                    {
                        m.PropertyChanged += new PropertyChangedEventHandler(ChildOnPropertyChanged);
                    }
                    NotifyPropertyChanged("Materiales");
                    ImporteCapitulo = _materiales.Sum(p => p.ImporteMaterialPresupuesto);
                }
            }

        }
        #endregion

        /// <summary>
        /// Sums again after any property change of any subscribed material. For example, amounts of
        /// 100 and 50.25 give 150.25.
        /// </summary>
        void ChildOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            ImporteCapitulo = Materiales.Sum(p => p.ImporteMaterialPresupuesto);
        }
    }
}
