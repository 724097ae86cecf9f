/*
 * Collects a student ID and profile, validates both, asks the user to confirm, and then registers
 * the student through AlunosService. Each validation message property drives a matching visibility
 * flag, and Add reads those flags to decide whether to go on. After a successful registration it
 * sends "Refresh" from this instance, shows a success alert and pops the current page off the
 * navigation stack.
 */
using App.Escola.Service;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace App.Escola.ViewModel
{
    public class AlunoAddViewModel : INotifyPropertyChanged
    {
        #region Atributos

        string _ID;
        string _Perfil;
        bool _isLoading;
        string _IDValidation;
        bool _IDValidationIsVisible;
        string _perfilValidation;
        bool _perfilValidationIsVisible;
        #endregion

        #region Propriedades        
        public string ID
        {
            get { return _ID; }
            set
            {
                if (_ID == value) return;
                _ID = value;
                OnPropertyChanged();
            }
        }

        public string Perfil
        {
            get { return _Perfil; }
            set
            {
                if (_Perfil == value) return;
                _Perfil = value;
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

        public string IDValidation
        {
            get { return _IDValidation; }
            set
            {
                if (_IDValidation == value) return;
                _IDValidation = value;
                // Atualizando a visibilidade da label
                IDValidationIsVisible = value.Trim().Length > 0;
                OnPropertyChanged();
            }
        }

        public bool IDValidationIsVisible
        {
            get { return _IDValidationIsVisible; }
            set
            {
                if (_IDValidationIsVisible == value) return;
                _IDValidationIsVisible = value;
                OnPropertyChanged();
            }
        }

        public string PerfilValidation
        {
            get { return _perfilValidation; }
            set
            {
                if (_perfilValidation == value) return;
                _perfilValidation = value;
                // Atualizando a visibilidade da label
                PerfilValidationIsVisible = value.Trim().Length > 0;
                OnPropertyChanged();
            }
        }

        public bool PerfilValidationIsVisible
        {
            get { return _perfilValidationIsVisible; }
            set
            {
                if (_perfilValidationIsVisible == value) return;
                _perfilValidationIsVisible = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public AlunoAddViewModel()
        {

        }

        #region Commands
        /// <summary>
        /// Each read of this property builds a new Command wrapping Add; Add handles its own
        /// errors, since the command does not await it for the caller.
        /// </summary>
        public Command AddCommand { get { return new Command(async () => await Add()); } }
        #endregion

        #region Métodos
        void OnPropertyChanged(string NameProperty = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));

        async Task Add()
        {
            // The checks run in order, missing first and then length: "" gives the first message,
            // "ABC123" (6 characters) gives the length message, and any 12-character value gives
            // String.Empty, which hides the label.
            IDValidation = String.IsNullOrEmpty(ID) ? "Informe o ID do Aluno." : ID.Length != 12 ? "O ID do Aluno deve conter 12 digitos." : String.Empty;
            PerfilValidation = String.IsNullOrEmpty(Perfil) ? "Selecione um perfil." : String.Empty;

            // Se visível quer dizer que algo falhou.
            if (IDValidationIsVisible || PerfilValidationIsVisible) return;
            try
            {
                if (await Application.Current.MainPage.DisplayAlert("Confirmação", "Deseja registrar o aluno?", "Sim", "Não"))
                {
                    IsLoading = true;
                    // The ID is upper-cased before sending; IsLoading is turned on only after the
                    // user answers "Sim", so answering "Não" leaves the page untouched.
                    await AlunosService.Registrar(ID.ToUpper(), Perfil);
                    IsLoading = false;
                    MessagingCenter.Send(this, "Refresh");
                    await Application.Current.MainPage.DisplayAlert("Aviso", "O registro do aluno foi realizado com sucesso!", "Ok");
                    // The cast requires MainPage to be a NavigationPage; otherwise the exception
                    // falls into the catch below and is shown as an alert.
                    await ((NavigationPage)Application.Current.MainPage).Navigation.PopAsync(true);
                }
            }
            catch (Exception ex)
            {
                // Any failure from the service, the alerts or navigation resets the loading flag
                // and shows the exception message, and the page stays open so the user can try
                // again.
                IsLoading = false;
                await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
            }

        }

        #endregion

    }
}
