/*
 * Holds an image value for display: the constructor stores the given string in Imagem, with
 * IsLoading set to true before the assignment and back to false after it.
 */
using System.ComponentModel;

namespace App.Escola.ViewModel
{
    public class ImagemViewModel : INotifyPropertyChanged
    {
        private string _imagem;

        private bool _isLoading;
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public string Imagem
        {
            get
            {
                return _imagem;
            }
            set
            {
                if (_imagem == value) return;
                _imagem = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ImagemViewModel(string imagem)
        {
            CarregarImagem(imagem);
        }

        /// <summary>
        /// Runs from the constructor, before any handler can subscribe, so the three property
        /// changes raise no events. The view reads the final values when it binds.
        /// </summary>
        private void CarregarImagem(string imagem)
        {
            IsLoading = true;

            Imagem = imagem;

            IsLoading = false;
        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }
    }
}
