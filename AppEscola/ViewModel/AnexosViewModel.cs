/*
 * Lists the attachments of one message and opens whichever one the user selects. The constructor
 * stores the message and loads the list on a background task. Selecting an item sets
 * AnexoSelected, whose setter calls Anexo; that method checks connectivity, then uses the
 * lower-cased extension to choose between the built-in PDF page, an external app, the image page,
 * or a notice giving the saved path. Every path through Anexo with a non-null attachment sets
 * AnexoSelected back to null, which re-enters the setter with null and clears the selection so the
 * same item can be chosen again.
 */
using App.Escola.Model;
using App.Escola.Service;
using App.Escola.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    public class AnexosViewModel : INotifyPropertyChanged
    {
        #region Atributos
        Mensagem _mensagem;
        ObservableCollection<Anexo> _anexos;
        Anexo _anexoSelected;
        bool _isLoading;
        #endregion

        #region Propriedades
        public Mensagem Mensagem
        {
            get { return _mensagem; }
            set
            {
                if (_mensagem == value) return;
                _mensagem = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Anexo> Anexos
        {
            get { return _anexos; }
            set
            {
                if (_anexos == value) return;
                _anexos = value;
                OnPropertyChanged();
            }
        }

        [Obsolete]
        public Anexo AnexoSelected
        {
            get { return _anexoSelected; }
            set
            {
                if (_anexoSelected == value) return;
                _anexoSelected = value;
                OnPropertyChanged();
                // Selection is the trigger: setting a non-null value opens that attachment, and
                // the null that Anexo writes back also reaches this call, where it is ignored.
                Anexo(value);
            }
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

        #region Interface
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Métodos
        void OnPropertyChanged(string NameProperty = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));

        public AnexosViewModel(Mensagem mensagem)
        {
            this.Mensagem = mensagem;
            // Not awaited, so Anexos arrives later from a thread-pool thread through
            // PropertyChanged.
            Task.Run(() => CarregarAnexos());
        }

        // [Efetua a listagem de anexos ao qual uma mensagem possui]
        public async Task CarregarAnexos()
        {
            try
            {
                IsLoading = true;
                // Uses the stored message; the result replaces the whole collection instead of
                // adding to the existing one.
                List<Anexo> anexos = await new AnexosService().Listar(_mensagem);
                this.Anexos = new ObservableCollection<Anexo>(anexos);
                IsLoading = false;
            }
            catch (Exception ex)
            {
                IsLoading = false;
                // The catch runs off the UI thread, so the alert is posted to the main thread
                // without waiting for it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                });
            }

        }

        // [Envia o anexo selecionado para a visualização correta de acordo com a extensão do anexo]
        [Obsolete]
        async void Anexo(Anexo anexo)
        {
            if (anexo != null)
            {
                // Se não tiver conexão com a internet não é possível baixar o anexo.
                if (!NetworkService.Check())
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("Aviso", "Não há conexão com a internet, não é possível ver o anexo.", "Ok");
                    });
                    // The selection is cleared at once, while the alert is still queued, so the
                    // same item can be chosen again.
                    AnexoSelected = null;
                    return;
                }

                try
                {
                    IsLoading = true;
                    // Tipo is lower-cased for every comparison, so "PDF" and "pdf" take the same
                    // branch; PDFs are not fetched here, because the PDF page receives the message
                    // and the attachment.
                    if (anexo.Tipo.ToLower() == "pdf")
                    {
                        // O aplicatico possui internamente um visualizador de PDF.
                        await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new PDFView(_mensagem, anexo));
                        AnexoSelected = null;
                    }
                    else
                    {
                        // O caminho do anexo em questão.
                        string caminho = await AnexosService.Obter(_mensagem, anexo);

                        if (anexo.Tipo.ToLower() == "doc" || anexo.Tipo.ToLower() == "docx")
                        {
                            // The path is appended after the ofe|u| prefix of the scheme, and
                            // Launcher hands the URI to whichever app handles that scheme.
                            await Launcher.OpenAsync(new Uri("ms-word:ofe|u|" + caminho));

                        }
                        else if (anexo.Tipo.ToLower() == "xls" || anexo.Tipo.ToLower() == "xlsx")
                        {
                            await Launcher.OpenAsync(new Uri("ms-excel:ofe|u|" + caminho));
                        }
                        else if (anexo.Tipo.ToLower() == "ppt" || anexo.Tipo.ToLower() == "pptx")
                        {
                            await Launcher.OpenAsync(new Uri("ms-powerpoint:ofe|u|" + caminho));
                        }
                        else if (anexo.Tipo.ToLower() == "jpg" || anexo.Tipo.ToLower() == "gif" ||
                            anexo.Tipo.ToLower() == "bmp" || anexo.Tipo.ToLower() == "png")
                        {
                            // jpg, gif, bmp and png files open in the in-app image page with the
                            // same path.
                            await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new ImagemView(caminho));
                        }
                        else
                        {
                            // Any other extension is only reported, and the message includes the
                            // path.
                            await Application.Current.MainPage.DisplayAlert("Aviso", "O anexo " + caminho + " foi salvo na " +
                                "pasta downloads no caso do Android ou na pasta documentos no caso do iOS", "Ok");
                        }

                        AnexoSelected = null;

                    }

                    // Reached after either branch, so the loading flag covers both the page push
                    // and the download.
                    IsLoading = false;
                }
                catch (Exception ex)
                {
                    IsLoading = false;
                    // Failures from the download, the launch or navigation also clear the
                    // selection, so the item can be retried.
                    AnexoSelected = null;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                    });
                }
            }
        }
        #endregion
    }
}
