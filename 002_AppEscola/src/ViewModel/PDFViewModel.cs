using App.Escola.Model;
using App.Escola.Service;

using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    /// <summary>
    /// Loads one attachment as a PDF stream for a viewer to bind to.
    /// </summary>
    public class PDFViewModel : INotifyPropertyChanged
    {
        private Stream _pdfDocumentStream;
        public Stream PdfDocumentStream
        {
            get
            {
                return _pdfDocumentStream;
            }
            set
            {
                if (_pdfDocumentStream == value) return;
                _pdfDocumentStream = value;
                OnPropertyChanged();
            }
        }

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

        public event PropertyChangedEventHandler PropertyChanged;

        public PDFViewModel(Mensagem mensagem, Anexo anexo)
        {
            // Runs off the UI thread; CarregarPDF is async void, so an exception from the service
            // is not caught here or by this constructor.
            Task.Run(() => CarregarPDF(mensagem, anexo));
        }

        private async void CarregarPDF(Mensagem mensagem, Anexo anexo)
        {
            IsLoading = true;

            PdfDocumentStream = await AnexosService.PDF(mensagem, anexo);

            // Only reached when the load succeeds; if the service throws, IsLoading stays true.
            IsLoading = false;
        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }
    }
}
