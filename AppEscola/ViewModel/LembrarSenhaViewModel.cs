/*
 * Drives the password-reminder screen. The entered e-mail is checked first, and if it passes, the
 * reminder is requested for the trimmed, lower-cased address. On success an alert is shown and the
 * app's main page is replaced by a fresh login page inside a new NavigationPage. Any exception is
 * shown as an alert with its message.
 */
using App.Escola.Class;
using App.Escola.Service;
using App.Escola.View;

using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    class LembrarSenhaViewModel : INotifyPropertyChanged
    {
        private string _Email;
        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                if (_Email == value) return;
                _Email = value;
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

        private string _emailValidation;
        public string EmailValidation
        {
            get
            {
                return _emailValidation;
            }
            set
            {
                if (_emailValidation == value) return;

                _emailValidation = value;
                // The visibility flag is derived before this property's change event fires. A
                // message that is not blank after trimming marks the field invalid, and an empty
                // message hides it.
                EmailValidationIsVisible = value.Trim().Length > 0;

                OnPropertyChanged();
            }
        }

        private bool _emailValidationIsVisible;
        public bool EmailValidationIsVisible
        {
            get
            {
                return _emailValidationIsVisible;
            }
            set
            {
                if (_emailValidationIsVisible == value) return;

                _emailValidationIsVisible = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Command EnviarCommand
        {
            get
            {
                // Each read yields a new Command wrapping the async send.
                return new Command(async () => await Enviar());
            }

        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }

        private async Task Enviar()
        {
            try
            {
                // The check below reads EmailValidationIsVisible right after this assignment; it
                // relies on the setter having updated the flag synchronously.
                EmailValidation = IsEmailValid.Check(Email);

                if (EmailValidationIsVisible)
                {
                    return;
                }

                IsLoading = true;

                await CredencialService.Lembrar(Email.Trim().ToLower());

                IsLoading = false;

                await Application.Current.MainPage.DisplayAlert("Sucesso", $"A senha foi enviada para a conta de e-mail cadastrada.", "Ok");

                // Replacing MainPage drops the current navigation stack instead of popping back to
                // an earlier page.
                Application.Current.MainPage = new NavigationPage(new LoginView());
            }
            catch (Exception ex)
            {
                IsLoading = false;

                await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
            }
        }
    }
}
