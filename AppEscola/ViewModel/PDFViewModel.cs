/*
 * Loads a message attachment as a PDF stream for a viewer to bind. The constructor hands the load
 * to a background task. The stream returned by the attachments service is assigned to
 * PdfDocumentStream, with IsLoading set to true before the call and back to false after it. Errors
 * are shown as an alert queued on the main thread.
 */
using App.Escola.Model;
using App.Escola.Service;

using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace App.Escola.ViewModel
{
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
                // Reference comparison: assigning the same stream object again raises no event.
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
            // Runs off the UI thread; errors are caught inside and shown as an alert.
            Task.Run(() => CarregarPDF(mensagem, anexo));
        }

        private async void CarregarPDF(Mensagem mensagem, Anexo anexo)
        {
            try
            {
                IsLoading = true;

                // IsLoading turns false only after the stream is assigned, so a view can hide its
                // indicator once the document is set.
                PdfDocumentStream = await AnexosService.PDF(mensagem, anexo);

                IsLoading = false;
            }
            catch (Exception ex)
            {
                IsLoading = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                });
            }
        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }
    }
}
