/*
 * Backs a notification setting page. Construction starts loading the stored Push value from
 * PushService, then subscribes to "PushSet" messages from a PushView bound to this instance; each
 * message enables or disables notifications to match Push. After the load and after each change,
 * the device's own registration is checked, and IsVisible is set when Push is on but the device is
 * not registered. IsLoading is true around each service call, and any failure is shown in an
 * alert, after which the current page is popped.
 */
using App.Escola.Service;
using App.Escola.View;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    public class PushViewModel : INotifyPropertyChanged
    {
        private bool _push;
        public bool Push { get { return _push; } set { if (_push == value) { return; } _push = value; OnPropertyChanged(); } }


        private bool _isLoading;
        public bool IsLoading { get { return _isLoading; } set { if (_isLoading == value) { return; } _isLoading = value; OnPropertyChanged(); } }

        private bool _isVisible;
        public bool IsVisible { get { return _isVisible; } set { if (_isVisible == value) { return; } _isVisible = value; OnPropertyChanged(); } }



        public event PropertyChangedEventHandler PropertyChanged;

        public PushViewModel()
        {
            // Loading runs on a thread-pool task that is not awaited, so the constructor returns
            // at once and property changes may be raised off the main thread.
            Task.Run(() => CarregarPush());
        }



        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }




        private async Task CarregarPush()
        {
            try
            {
                IsLoading = true;
                Push = await PushService.Obter();
                // Subscribed only after the stored value is loaded, so a "PushSet" sent earlier is
                // not handled; there is no matching Unsubscribe, so only this view model's own page
                // is heeded, not one opened before it.
                MessagingCenter.Subscribe<PushView>(this, "PushSet", async (sender) => { if (sender.BindingContext == this) await PushSet(); });
                IsLoading = false;

                VerificarPushDispositivo();

            }
            catch (Exception e)
            {
                IsLoading = false;
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Aviso", e.Message, "Ok"));
                // The page is popped because it cannot work without the stored value; this assumes
                // MainPage is a NavigationPage.
                await Device.InvokeOnMainThreadAsync(() => (Application.Current.MainPage as NavigationPage).Navigation.PopAsync(true));
            }
        }

        private async Task PushSet()
        {
            try
            {
                IsLoading = true;
                // Acts on the current Push value: true enables, false disables.
                if (Push) await PushService.Habilitar(); else await PushService.Desabilitar();
                IsLoading = false;
                VerificarPushDispositivo();

            }
            catch (Exception e)
            {
                IsLoading = false;
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Aviso", e.Message, "Ok"));
                await (Application.Current.MainPage as NavigationPage).Navigation.PopAsync(true);
            }
        }

        private void VerificarPushDispositivo()
        {
            try
            {
                // Warns only when Push is on but the platform INotificationsInterface reports no
                // registration; IsVisible is true in that case and false otherwise.
                if (!DependencyService.Get<Interface.INotificationsInterface>().RegisteredForNotifications() && Push)
                {
                    string mensagem = "O recebimento de notificações deste aplicativo para este dispositivo está desabilitado. Para habilitá-lo vá em configurações do aplicativo e habilite o recebimento de notificações.";
                    Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Aviso", mensagem, "Ok"));
                    IsVisible = true;
                }
                else
                {
                    IsVisible = false;
                }
            }
            catch (Exception e)
            {
                // A failing platform check only shows the alert and leaves IsVisible as it was.
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Aviso", e.Message, "Ok"));
            }
        }
    }
}
