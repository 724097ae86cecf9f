/*
 * Backs a sign-up form. SiginCommand validates Nome, Email, Celular and Senha through the
 * Class.Is*Valid checkers, plus a confirmation match. Only when every check passes does it send
 * normalised values to CredencialService.Registrar and reset the main page to a new NavigationPage
 * on LoginView. Each ...Validation setter derives its matching ...IsVisible flag from whether the
 * trimmed text is non-empty, and SignIn stops on any raised flag. LoginCommand pops back to the
 * previous page, and IsLoading brackets the registration call.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;


namespace App.Escola.ViewModel
{
    public class SignInViewModel : INotifyPropertyChanged
    {
        private string _Nome;
        public string Nome { get { return _Nome; } set { if (_Nome == value) { return; } _Nome = value; OnPropertyChanged(); } }

        private string _Email;
        public string Email { get { return _Email; } set { if (_Email == value) { return; } _Email = value; OnPropertyChanged(); } }

        private string _Celular;
        public string Celular { get { return _Celular; } set { if (_Celular == value) { return; } _Celular = value; OnPropertyChanged(); } }

        private string _Senha;
        public string Senha { get { return _Senha; } set { if (_Senha == value) { return; } _Senha = value; OnPropertyChanged(); } }

        private string _SenhaConfirmacao;
        public string SenhaConfirmacao { get { return _SenhaConfirmacao; } set { if (_SenhaConfirmacao == value) { return; } _SenhaConfirmacao = value; OnPropertyChanged(); } }

        private bool _isLoading;
        public bool IsLoading { get { return _isLoading; } set { if (_isLoading == value) { return; } _isLoading = value; OnPropertyChanged(); } }



        private string _NomeValidation;
        /// <summary>
        /// Trim runs on any new value, so a null that differs from the current one throws, while a
        /// whitespace-only message counts as no error and hides the flag. The other ...Validation
        /// setters follow the same rule.
        /// </summary>
        public string NomeValidation { get { return _NomeValidation; } set { if (_NomeValidation == value) { return; } _NomeValidation = value; NomeValidationIsVisible = value.Trim().Length > 0; OnPropertyChanged(); } }

        private bool _NomeValidationIsVisible;
        public bool NomeValidationIsVisible { get { return _NomeValidationIsVisible; } set { if (_NomeValidationIsVisible == value) { return; } _NomeValidationIsVisible = value; OnPropertyChanged(); } }

        private string _emailValidation;
        public string EmailValidation { get { return _emailValidation; } set { if (_emailValidation == value) { return; } _emailValidation = value; EmailValidationIsVisible = value.Trim().Length > 0; OnPropertyChanged(); } }

        private bool _emailValidationIsVisible;
        public bool EmailValidationIsVisible { get { return _emailValidationIsVisible; } set { if (_emailValidationIsVisible == value) { return; } _emailValidationIsVisible = value; OnPropertyChanged(); } }

        private string _CelularValidation;
        public string CelularValidation { get { return _CelularValidation; } set { if (_CelularValidation == value) { return; } _CelularValidation = value; CelularValidationIsVisible = value.Trim().Length > 0; OnPropertyChanged(); } }

        private bool _CelularValidationIsVisible;
        public bool CelularValidationIsVisible { get { return _CelularValidationIsVisible; } set { if (_CelularValidationIsVisible == value) { return; } _CelularValidationIsVisible = value; OnPropertyChanged(); } }

        private string _FixoValidation;
        public string FixoValidation { get { return _FixoValidation; } set { if (_FixoValidation == value) { return; } _FixoValidation = value; FixoValidationIsVisible = value.Trim().Length > 0; OnPropertyChanged(); } }

        private bool _FixoValidationIsVisible;
        public bool FixoValidationIsVisible { get { return _FixoValidationIsVisible; } set { if (_FixoValidationIsVisible == value) { return; } _FixoValidationIsVisible = value; OnPropertyChanged(); } }

        private string _senhaValidation;
        public string SenhaValidation { get { return _senhaValidation; } set { if (_senhaValidation == value) { return; } _senhaValidation = value; SenhaValidationIsVisible = value.Trim().Length > 0; OnPropertyChanged(); } }

        private bool _senhaValidationIsVisible;
        public bool SenhaValidationIsVisible { get { return _senhaValidationIsVisible; } set { if (_senhaValidationIsVisible == value) { return; } _senhaValidationIsVisible = value; OnPropertyChanged(); } }

        private string _senhaConfirmacaoValidation;
        public string SenhaConfirmacaoValidation { get { return _senhaConfirmacaoValidation; } set { if (_senhaConfirmacaoValidation == value) { return; } _senhaConfirmacaoValidation = value; SenhaConfirmacaoValidationIsVisible = value.Trim().Length > 0; OnPropertyChanged(); } }

        private bool _senhaConfirmacaoValidationIsVisible;
        public bool SenhaConfirmacaoValidationIsVisible { get { return _senhaConfirmacaoValidationIsVisible; } set { if (_senhaConfirmacaoValidationIsVisible == value) { return; } _senhaConfirmacaoValidationIsVisible = value; OnPropertyChanged(); } }



        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Each read builds a new Command around SignIn; SignIn catches its own exceptions, so none
        /// escape the async lambda.
        /// </summary>
        public Command SiginCommand { get { return new Command(async () => await SignIn()); } }
        public Command LoginCommand { get { return new Command(() => Login()); } }



        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }





        /// <summary>
        /// All five checks run before any flag is read, so every failing field shows its message at
        /// once rather than only the first.
        /// </summary>
        private async System.Threading.Tasks.Task SignIn()
        {
            try
            {
                // Each checker's returned text is stored as is; its trimmed length alone decides
                // whether the field counts as failed.
                NomeValidation = Class.IsNameValid.Check(Nome, "Nome");
                EmailValidation = Class.IsEmailValid.Check(Email);
                CelularValidation = Class.IsPhoneValid.Check(Celular, "Celular");
                SenhaValidation = Class.IsPasswordValid.Check(Senha);

                // Cleared first so that a later match removes an earlier mismatch message. The
                // comparison is exact and ordinal, so "abc" and "abc " differ.
                SenhaConfirmacaoValidation = string.Empty;
                if (Senha != SenhaConfirmacao) { SenhaConfirmacaoValidation = "Não confere com a senha."; }

                // Any visible message stops here, before IsLoading is set or anything is sent.
                if (NomeValidationIsVisible || EmailValidationIsVisible || CelularValidationIsVisible || SenhaValidationIsVisible || SenhaConfirmacaoValidationIsVisible) { return; }

                IsLoading = true;
                // Values are normalised before sending: name upper-cased, email lower-cased, and
                // parentheses stripped from the phone, so "(11) 99999-0000" becomes "11
                // 99999-0000" with space and dash kept. The password is sent as it was validated
                // and as the login sends it.
                await Service.CredencialService.Registrar(Nome.Trim().ToUpper(), Email.Trim().ToLower().Trim(), Celular.Trim().Replace("(", string.Empty).Replace(")", string.Empty), Senha);
                IsLoading = false;
                // The alert is awaited, so the page is swapped only after the user dismisses it.
                await Application.Current.MainPage.DisplayAlert("Sucesso", "Seu registro foi efetuado com sucesso e agora você já poderá efetuar seu login.", "Ok");
                // Replacing MainPage discards the sign-up stack, so back navigation cannot return
                // to this form.
                Application.Current.MainPage = new NavigationPage(new View.LoginView());
            }
            catch (Exception e)
            {
                // The service's exception message is shown as is, and the fields keep their values
                // for another try.
                IsLoading = false;
                await Application.Current.MainPage.DisplayAlert("Aviso", e.Message, "Ok");
            }


        }

        /// <summary>
        /// Assumes this page sits on a NavigationPage; the pop is not awaited.
        /// </summary>
        private void Login() => ((NavigationPage)Application.Current.MainPage).Navigation.PopAsync();


    }
}
