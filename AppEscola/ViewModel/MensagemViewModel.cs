/*
 * Shows one message. The constructor loads it on a background task. A message already marked as
 * read is shown as given. An unread one is fetched through the service call that records the
 * reading, and a "Refresh" message is then sent so subscribers such as the messages list reload.
 * The attachments command opens the attachments page for the loaded message.
 */
using App.Escola.Model;
using App.Escola.Service;
using App.Escola.View;

using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    public class MensagemViewModel : INotifyPropertyChanged
    {
        private Mensagem _mensagem;
        public Mensagem Mensagem
        {
            get
            {
                return _mensagem;
            }
            set
            {
                if (_mensagem == value) return;
                _mensagem = value;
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

        public Command AnexosTapped
        {
            get
            {
                return new Command(Anexos);
            }
        }

        public MensagemViewModel(Mensagem mensagem)
        {
            // Not awaited. Until the load finishes, Mensagem is null, which the attachments
            // command checks.
            Task.Run(() => CarregarMensagem(mensagem));
        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }

        public async Task CarregarMensagem(Mensagem mensagem)
        {
            if (mensagem.Lido)
            {
                Mensagem = mensagem;
            }
            else
            {
                try
                {
                    IsLoading = true;

                    // The displayed message is the one the service returns, not the argument.
                    Mensagem = await new MensagensService().ObterRegistrarLeitura(mensagem);

                    // Sent only after the reading is recorded; on failure the catch shows an alert
                    // and no refresh is sent.
                    MessagingCenter.Send(this, "Refresh");

                    IsLoading = false;
                }
                catch (Exception ex)
                {
                    IsLoading = false;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                    });
                }
            }
        }


        private void Anexos()
        {
            if (Mensagem != null)
            {
                ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new AnexosView(Mensagem));
            }
        }
    }
}
