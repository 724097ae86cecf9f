/*
 * Loads a credential and lets the user edit its name and mobile number. The constructor starts the
 * load on a background task and copies Nome and Celular out of the loaded Credencial into separate
 * editable properties. Update validates both fields through IsNameValid and IsPhoneValid, sends
 * normalised values to CredencialService.Atualizar, and reloads Credencial so it reflects the
 * saved record. A load failure shows an alert and pops the page.
 */
using App.Escola.Class;
using App.Escola.Service;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Escola.ViewModel
{
    public class CredencialViewModel : INotifyPropertyChanged
    {
        #region Atributos
        /// <summary>
        /// Holds the record as last loaded; Nome and Celular are edited separately, and this only
        /// changes when it is reloaded after a successful update.
        /// </summary>
        Model.Credencial _credencial;
        string _Nome;
        string _Celular;
        bool _isLoading;
        string _NomeValidation;
        bool _NomeValidationIsVisible;
        string _CelularValidation;
        bool _CelularValidationIsVisible;
        #endregion

        #region Propriedades
        public Model.Credencial Credencial
        {
            get { return _credencial; }
            set
            {
                if (_credencial == value) return;
                _credencial = value;
                OnPropertyChanged();
            }
        }

        public string Nome
        {
            get { return _Nome; }
            set
            {
                if (_Nome == value) return;
                _Nome = value;
                OnPropertyChanged();
            }
        }

        public string Celular
        {
            get { return _Celular; }
            set
            {
                if (_Celular == value) return;
                _Celular = value;
                OnPropertyChanged();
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

        public string NomeValidation
        {
            get { return _NomeValidation; }
            set
            {
                if (_NomeValidation == value) return;
                _NomeValidation = value;
                // Atualizando a visibilidade da label
                NomeValidationIsVisible = value.Trim().Length > 0;
                OnPropertyChanged();
            }
        }

        public bool NomeValidationIsVisible
        {
            get { return _NomeValidationIsVisible; }
            set
            {
                if (_NomeValidationIsVisible == value) return;
                _NomeValidationIsVisible = value;
                OnPropertyChanged();
            }
        }

        public string CelularValidation
        {
            get { return _CelularValidation; }
            set
            {
                if (_CelularValidation == value) return;
                _CelularValidation = value;
                // Same rule as NomeValidation: the label shows only when the message has non-blank
                // text.
                CelularValidationIsVisible = value.Trim().Length > 0;
                OnPropertyChanged();
            }
        }

        public bool CelularValidationIsVisible
        {
            get { return _CelularValidationIsVisible; }
            set
            {
                if (_CelularValidationIsVisible == value) return;
                _CelularValidationIsVisible = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public CredencialViewModel()
        {
            // Not awaited, so the properties are filled later from a thread-pool thread.
            Task.Run(() => CarregarCredencial());
        }

        #region Commands
        public Command UpdateCommand { get { return new Command(async () => await Update()); } }
        #endregion

        #region Métodos
        void OnPropertyChanged(string NameProperty = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));

        async Task CarregarCredencial()
        {
            try
            {
                this.IsLoading = true;
                this.Credencial = await CredencialService.Obter();
                // The fields are copied so that edits in the form leave Credencial unchanged until
                // Update saves and reloads it.
                this.Nome = Credencial.Nome;
                this.Celular = Credencial.Celular;
                this.IsLoading = false;
            }
            catch (Exception ex)
            {
                this.IsLoading = false;
                // The alert is posted without waiting, and the pop below is dispatched right after
                // it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                });

                await Device.InvokeOnMainThreadAsync(() => ((NavigationPage)Application.Current.MainPage).Navigation.PopAsync(true));
            }
        }

        async Task Update()
        {
            try
            {
                // Validações
                NomeValidation = IsNameValid.Check(Nome, "Nome");
                // Both checks run before the test, so one tap updates both labels; a blank result
                // hides its label and lets the update go ahead.
                CelularValidation = IsPhoneValid.Check(Celular, "Celular");

                if (NomeValidationIsVisible || CelularValidationIsVisible) return;

                IsLoading = true;
                // Example: Nome " abc " becomes "ABC", and Celular "(11) 91234-5678" becomes "11
                // 91234-5678"; only the parentheses are removed, while spaces and hyphens stay.
                await CredencialService.Atualizar(Nome.Trim().ToUpper(), Celular.Trim().Replace("(", string.Empty).Replace(")", string.Empty));
                // The record is reloaded after saving, so Credencial shows the stored values and
                // not just the local edits.
                this.Credencial = await CredencialService.Obter();
                IsLoading = false;
                await Application.Current.MainPage.DisplayAlert("Sucesso", "Seu registro foi atualizado com sucesso.", "Ok");
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by the validators, resets the loading flag and
                // shows the exception message.
                IsLoading = false;
                await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
            }
        }
        #endregion
    }
}
