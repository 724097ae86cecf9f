/*
 * Prepares a student's card image and link from the Aluno passed in. Everything runs synchronously
 * in the constructor: when Aluno.DNE holds Base64 image data, URL and DNE are set and DisplayDNE
 * becomes true; otherwise both stay unset and DisplayNoDNE reads true.
 */
using App.Escola.Model;
using System;
using System.ComponentModel;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Escola.ViewModel
{
    public class DNEViewModel : INotifyPropertyChanged
    {
        #region Atributos
        ImageSource _DNE;
        string _URL;
        bool _DisplayDNE;
        bool _isLoading;
        #endregion

        #region Propriedades
        public ImageSource DNE
        {
            get { return _DNE; }
            set
            {
                if (_DNE == value) return;
                _DNE = value;
                OnPropertyChanged();
            }
        }

        public string URL
        {
            get { return _URL; }
            set
            {
                if (_URL == value) return;
                _URL = value;
                OnPropertyChanged();
            }
        }

        public bool DisplayDNE
        {
            get { return _DisplayDNE; }
            set
            {
                OnPropertyChanged();
                _DisplayDNE = value;
            }
        }

        /// <summary>
        /// Computed from the same field as DisplayDNE, with no setter or change notification of its
        /// own.
        /// </summary>
        public bool DisplayNoDNE
        {
            get { return !_DisplayDNE; }
        }


        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public DNEViewModel(Aluno aluno)
        {
            CarregarDNE(aluno);
        }
        #region Métodos
        void CarregarDNE(Aluno aluno)
        {
            IsLoading = true;
            if (!String.IsNullOrEmpty(aluno.DNE))
            {
                // Substring(4, 8) takes the eight characters at positions 4 to 11, so Aluno.Id
                // must have at least 12 characters or this throws ArgumentOutOfRangeException; for
                // a 12-character ID, the last eight characters are used.
                URL = "https://carteirinha.example/" + aluno.Id.Substring(4, 8);
                // Decoding happens inside the factory, so the Base64 text is decoded again each
                // time the image source opens the stream, and invalid Base64 fails at that point,
                // not here.
                DNE = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(aluno.DNE)));
                DisplayDNE = true;
            }
            IsLoading = false;
        }

        void OnPropertyChanged(string NameProperty = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        #endregion
    }
}
