/*
 * Wraps one Frequencia record for a page that shows its entry and exit photos, and reports whether
 * each photo is present.
 */
using App.Escola.Model;
using System.ComponentModel;
using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    public class FotosViewModel : INotifyPropertyChanged
    {
        #region Atributos
        Frequencia _frequencia;
        #endregion

        #region Propriedades
        public Frequencia Frequencia
        {
            get { return _frequencia; }
            set
            {
                if (_frequencia == value) return;
                _frequencia = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Both flags are read on demand from Frequencia without change notification; a null or
        /// empty image string gives false, and a null Frequencia throws.
        /// </summary>
        public bool ImagemEntrada { get { return !string.IsNullOrEmpty(Frequencia.ImagemEntrada); } }
        public bool ImagemSaida { get { return !string.IsNullOrEmpty(Frequencia.ImagemSaida); } }

        #endregion

        #region Interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public FotosViewModel(Frequencia frequencia)
        {
            Frequencia = frequencia;
        }

        #region Métodos
        void OnPropertyChanged(string NameProperty = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        #endregion
    }
}
