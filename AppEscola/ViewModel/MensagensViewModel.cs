/*
 * Lists the messages for one student and opens a message when it is selected. The constructor
 * starts a background load and subscribes to "Refresh" from MensagemViewModel. Opening an unread
 * message records its reading and sends that message, which reloads this list. Selecting a message
 * pushes its page and resets the selection to null, and the refresh command reloads on demand.
 * Load errors are shown as an alert on the main thread.
 */
using App.Escola.Model;
using App.Escola.Service;
using App.Escola.View;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    public class MensagensViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Student whose messages every load asks for; fixed at construction.
        /// </summary>
        private readonly string _idAluno;

        private ObservableCollection<Mensagem> _mensagens;
        public ObservableCollection<Mensagem> Mensagens
        {
            get
            {
                return _mensagens;
            }
            set
            {
                if (_mensagens == value) return;
                _mensagens = value;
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

        private Mensagem _MensagemSelected;
        public Mensagem MensagemSelected
        {
            get
            {
                return _MensagemSelected;
            }
            set
            {
                if (_MensagemSelected == value) return;
                _MensagemSelected = value;
                OnPropertyChanged();
                // Called after the change event. Passing null does nothing, which is what ends the
                // reset done in Mensagem.
                Mensagem(value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Command RefreshClicked
        {
            get
            {
                return new Command(Refresh);
            }
        }

        public MensagensViewModel(string idaluno)
        {
            _idAluno = idaluno;

            Task.Run(() => CarregarMensagens());

            // The handler awaits the same load the constructor started, replacing the whole
            // collection.
            MessagingCenter.Subscribe<MensagemViewModel>(this, "Refresh", async (sender) =>
            {
                await CarregarMensagens();
            });
        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }

        public async Task CarregarMensagens()
        {
            try
            {
                IsLoading = true;

                List<Mensagem> lista = await new MensagensService().Listar(_idAluno);

                // A new collection replaces the old one rather than editing it in place, so the
                // view rebinds to the full list.
                Mensagens = new ObservableCollection<Mensagem>(lista);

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

        private void Mensagem(Mensagem mensagem)
        {
            if (mensagem != null)
            {
                ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new MensagemView(mensagem));

                // Resets the selection so the same message can be chosen again; the setter
                // re-enters this method with null and stops.
                MensagemSelected = null;
            }
        }

        private async void Refresh(object obj)
        {
            await CarregarMensagens();
        }
    }
}
