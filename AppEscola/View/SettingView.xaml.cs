/*
 * Settings page whose three button handlers each open another page, but only when
 * NetworkService.Check() reports a connection; otherwise navigation is left unchanged and a
 * warning alert is shown. Pages are pushed through the application's main page rather than through
 * this page.
 */
using App.Escola.Service;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingView : ContentPage
    {
        public SettingView()
        {
            // Builds the controls declared in the compiled XAML, so it must run before anything
            // touches them.
            InitializeComponent();
        }

        private void CredentialClicked(object sender, EventArgs e)
        {
            // The check runs on every click, so a connection lost after this page opened is still
            // caught.
            if (NetworkService.Check())
            {
                Application.Current.MainPage.Navigation.PushAsync(new CredencialView());
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Aviso", "Sem conexão com a Internet, não é possível continuar.", "Ok");
            }
        }

        private void PushClicked(object sender, EventArgs e)
        {
            if (NetworkService.Check())
            {
                Application.Current.MainPage.Navigation.PushAsync(new PushView());
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Aviso", "Sem conexão com a Internet, não é possível continuar.", "Ok");
            }
        }

        /// <summary>
        /// Same guard and alert text as the other handlers; only the pushed page differs.
        /// </summary>
        private void PasswordClicked(object sender, EventArgs e)
        {
            if (NetworkService.Check())
            {
                Application.Current.MainPage.Navigation.PushAsync(new PasswordView());
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Aviso", "Sem conexão com a Internet, não é possível continuar.", "Ok");
            }
        }
    }
}
