/*
 * Backs the login screen. Login lower-cases and trims the e-mail, then runs both the e-mail and
 * password checks so that both messages can show together. It stops if either message is
 * non-blank. Otherwise it authenticates and replaces the main page with the main screen inside a
 * new NavigationPage. The sign-up and password-reminder commands push their pages onto the current
 * stack, which requires the main page to be a NavigationPage. Errors from authentication are shown
 * as an alert.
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
    public class LoginViewModel : INotifyPropertyChanged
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

        private string _Senha;
        public string Senha
        {
            get
            {
                return _Senha;
            }
            set
            {
                if (_Senha == value) return;
                _Senha = value;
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
                // A non-blank message means the field is invalid; the flag is set before this
                // property's own change event fires.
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

        private string _senhaValidation;
        public string SenhaValidation
        {
            get
            {
                return _senhaValidation;
            }
            set
            {
                if (_senhaValidation == value) return;

                _senhaValidation = value;
                // The same rule applies to the password: a message that is non-blank after
                // trimming shows it and blocks Login.
                SenhaValidationIsVisible = value.Trim().Length > 0;

                OnPropertyChanged();
            }
        }

        private bool _senhaValidationIsVisible;
        public bool SenhaValidationIsVisible
        {
            get
            {
                return _senhaValidationIsVisible;
            }
            set
            {
                if (_senhaValidationIsVisible == value) return;

                _senhaValidationIsVisible = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A new Command is created on each read; it awaits Login.
        /// </summary>
        public Command LoginCommand
        {
            get
            {
                return new Command(async () => await Login());
            }

        }

        public Command SiginCommand
        {
            get
            {
                return new Command(SignIn);
            }
        }

        public Command LembrarSenhaCommand
        {
            get
            {
                return new Command(LembrarSenha);
            }
        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }

        private async Task Login()
        {
            // Normalizes the e-mail before validation. The null-conditional keeps an e-mail that
            // was never typed as null instead of throwing, and assigning back to Email also
            // updates the bound entry.
            Email = Email?.ToLower().Trim();

            try
            {
                EmailValidation = IsEmailValid.Check(Email);
                // Both checks run before the test below, so each field shows its own message in
                // the same attempt.
                SenhaValidation = IsPasswordValid.Check(Senha);

                if (SenhaValidationIsVisible || EmailValidationIsVisible)
                {
                    return;
                }

                IsLoading = true;

                // If this throws, the catch resets IsLoading and shows the exception's message,
                // and the page is not replaced.
                await AuthService.Login(Email, Senha);

                IsLoading = false;

                // Replacing MainPage starts a new navigation stack, so the login page is no longer
                // on it.
                Application.Current.MainPage = new NavigationPage(new MainView());
            }
            catch (Exception ex)
            {
                IsLoading = false;

                await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// PushAsync is not awaited, and the cast throws if the main page is not a NavigationPage.
        /// </summary>
        private void SignIn()
        {
            ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new SignInView());
        }

        private void LembrarSenha()
        {
            ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new LembrarSenhaView());
        }
    }
}
