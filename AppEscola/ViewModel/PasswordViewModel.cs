/*
 * Backs the change-password form with current, new and confirmation fields. Change clears all
 * three messages and validates the current and new passwords with the shared check. It flags the
 * confirmation when it differs from the new password, and any non-blank message stops the request.
 * Otherwise the service is asked to change the password, a success alert is shown and the page is
 * popped off the navigation stack. Failures reset IsLoading and show the exception message.
 */
using App.Escola.Class;
using App.Escola.Service;

using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    public class PasswordViewModel : INotifyPropertyChanged
    {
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

        private string _SenhaNova;
        public string SenhaNova
        {
            get
            {
                return _SenhaNova;
            }
            set
            {
                if (_SenhaNova == value) return;
                _SenhaNova = value;
                OnPropertyChanged();
            }
        }

        private string _SenhaConfirmacao;
        public string SenhaConfirmacao
        {
            get
            {
                return _SenhaConfirmacao;
            }
            set
            {
                if (_SenhaConfirmacao == value) return;
                _SenhaConfirmacao = value;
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
                // Each message property drives its own visibility flag: a message that is
                // non-blank after trimming shows it, and an empty one hides it. The value is
                // trimmed here, so it is expected to be a string.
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

        private string _senhaNovaValidation;
        public string SenhaNovaValidation
        {
            get
            {
                return _senhaNovaValidation;
            }
            set
            {
                if (_senhaNovaValidation == value) return;

                _senhaNovaValidation = value;
                SenhaNovaValidationIsVisible = value.Trim().Length > 0;

                OnPropertyChanged();
            }
        }

        private bool _senhaNovaValidationIsVisible;
        public bool SenhaNovaValidationIsVisible
        {
            get
            {
                return _senhaNovaValidationIsVisible;
            }
            set
            {
                if (_senhaNovaValidationIsVisible == value) return;

                _senhaNovaValidationIsVisible = value;
                OnPropertyChanged();
            }
        }

        private string _senhaConfirmacaoValidation;
        public string SenhaConfirmacaoValidation
        {
            get
            {
                return _senhaConfirmacaoValidation;
            }
            set
            {
                if (_senhaConfirmacaoValidation == value) return;

                _senhaConfirmacaoValidation = value;
                SenhaConfirmacaoValidationIsVisible = value.Trim().Length > 0;

                OnPropertyChanged();
            }
        }

        private bool _senhaConfirmacaoValidationIsVisible;
        public bool SenhaConfirmacaoValidationIsVisible
        {
            get
            {
                return _senhaConfirmacaoValidationIsVisible;
            }
            set
            {
                if (_senhaConfirmacaoValidationIsVisible == value) return;

                _senhaConfirmacaoValidationIsVisible = value;
                OnPropertyChanged();
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each read builds a new Command around Change.
        /// </summary>
        public Command ChangeCommand
        {
            get
            {
                return new Command(async () => await Change());
            }

        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }

        private async Task Change()
        {
            try
            {
                // Clearing first matters most for the confirmation message, which is only set on a
                // mismatch. Without this, a "Não confere" left from an earlier attempt would still
                // block the request after the fields match.
                SenhaValidation = string.Empty;
                SenhaNovaValidation = string.Empty;
                SenhaConfirmacaoValidation = string.Empty;

                SenhaValidation = IsPasswordValid.Check(Senha);
                SenhaNovaValidation = IsPasswordValid.Check(SenhaNova);

                // Plain, case-sensitive string comparison: "abc123" and "Abc123" differ and set
                // the message, while two null fields count as equal. The confirmation is only
                // compared, never run through the password check.
                if (SenhaNova != SenhaConfirmacao)
                {
                    SenhaConfirmacaoValidation = "Não confere com a senha.";
                }

                // The setters above updated all three flags synchronously, so this test sees this
                // attempt's results. For example, a valid current password with a mismatched
                // confirmation still returns here.
                if (SenhaValidationIsVisible || SenhaNovaValidationIsVisible || SenhaConfirmacaoValidationIsVisible)
                {
                    return;
                }

                IsLoading = true;

                // Sends the current and new passwords; if the service throws, the catch shows the
                // message and the page stays open.
                await CredencialService.MudarSenha(Senha, SenhaNova);

                IsLoading = false;

                await Application.Current.MainPage.DisplayAlert("Sucesso", $"Seu registro foi atualizado com sucesso.", "Ok");

                // Waits for the user to dismiss the success alert, then pops this page with
                // animation. The cast requires the main page to be a NavigationPage.
                await ((NavigationPage)Application.Current.MainPage).Navigation.PopAsync(true);
            }
            catch (Exception ex)
            {
                IsLoading = false;

                await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
            }
        }
    }
}
