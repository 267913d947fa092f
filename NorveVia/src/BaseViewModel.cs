using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace NorveVia
{
    /// <summary>
    /// Base de los modelos enlazados a la interfaz: avisa de los cambios de sus propiedades.
    /// IsReference igual que en sus clases derivadas, que se serializan con DataContractSerializer.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
