/*
 * UI tests for app start, sign-in, account registration and forgotten-password requests. Start
 * chooses its first page from the token kept in properties.json under the Data folder. The tests
 * write that token directly, or corrupt the file, before starting. The form tests type into
 * fields, tap buttons and answer alerts. Then they check the server with the account's token and
 * check OneSignal's default instance for push registration.
 */
using App.Escola.Model;
using Newtonsoft.Json;
using OneSignalSDK.Xamarin;
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace App.Escola.Tests
{
    /// <summary>Start, sign in, register an account, forgotten password.</summary>
    public class SignInTests : AppTest
    {
        [Fact]
        public async Task StartOpensTheStudentListOnlyWithASavedValidToken()
        {
            Start();
            Assert.StartsWith("== LOGIN ==", Screen);

            var account = await Account();
            // A saved, unexpired token skips the login page.
            SaveToken(account.Token);
            Start();
            Assert.StartsWith("== ALUNOS ==", Screen);

            // An expired token sends the user back to login.
            account.Token.Expires = DateTimeOffset.Now.AddMinutes(-1);
            SaveToken(account.Token);
            Start();
            Assert.StartsWith("== LOGIN ==", Screen);
        }

        [Fact]
        public void StartShowsAFailureDuringSetUpOnTheWarningPage()
        {
            Directory.CreateDirectory(Data);
            // An unreadable properties file makes setup fail. The warning page shows the
            // exception's message, "One or more errors occurred."
            File.WriteAllText(Path.Combine(Data, "properties.json"), "not json");

            Start();

            Assert.StartsWith("== AVISO ==", Screen);
            Assert.Contains("One or more errors occurred.", Screen);
        }

        [Fact]
        public async Task SignInChecksTheFieldsThenSavesTheTokenTurnsPushOnAndOpensTheStudentList()
        {
            var account = await Account();
            Start();

            // A bad email and an empty password are both reported at once.
            Run("type Email = não é email", "tap ENTRAR");
            Assert.Contains("Email inválido.", Screen);
            Assert.Contains("Preencha a senha.", Screen);

            Run($"type Email = {account.Email}", "type Senha = Errada1", "tap ENTRAR");
            Answer("Login inválido. Confira seu email e senha.");
            Assert.StartsWith("== LOGIN ==", Screen);

            // The email is typed in upper case and still signs in.
            Run($"type Email = {account.Email.ToUpper()}", "type Senha = Segredo1", "tap ENTRAR");
            Assert.StartsWith("== ALUNOS ==", Screen);
            var saved = File.ReadAllText(Path.Combine(Data, "properties.json"));
            Assert.Contains("AppEscolaToken", saved);
            // The saved token is read back from the application properties, the same store written
            // to properties.json.
            var token = JsonConvert.DeserializeObject<Token>(Xamarin.Forms.Application.Current.Properties["AppEscolaToken"].ToString());
            Assert.Contains("\"pushNotification\":true", await Get("https://api-admin.example/obter", token.Access_Token));
            Assert.True(OneSignal.Default.PushEnabled);
            // The device is registered for push under the token's Id.
            Assert.Equal(token.Id, OneSignal.Default.ExternalUserId);
        }

        [Fact]
        public async Task RegisterChecksEveryFieldAndCreatesTheAccount()
        {
            // A new address each run, so registration never meets an existing account.
            var email = $"nova{Guid.NewGuid():N}@example.com";
            Start();
            // The registration page links back to login.
            Run("tap REGISTRAR-SE", "tap Acesse-se aqui");
            Assert.StartsWith("== LOGIN ==", Screen);

            // Every field is invalid, and the confirmation differs from the password.
            Run("tap REGISTRAR-SE", "type Nome Completo = Ana", "type Email = ana", "type Celular = 0198",
                "type Senha = abc", "type Senha de Confirmação = abd", "tap Efetuar Registro");
            Assert.Contains("Nome deve conter entre 5 e 100 caracteres.", Screen);
            Assert.Contains("Email inválido.", Screen);
            Assert.Contains("Celular inválido", Screen);
            Assert.Contains("Senha inválida, use entre 6 e 50 caracteres.", Screen);
            Assert.Contains("Não confere com a senha.", Screen);

            Run("type Nome Completo = Ana Maria", $"type Email = {email}", "type Celular = 11987654321",
                "type Senha = Segredo1", "type Senha de Confirmação = Segredo1", "tap Efetuar Registro");
            Answer("Seu registro foi efetuado com sucesso");
            Assert.StartsWith("== LOGIN ==", Screen);

            // Signing in as the new account shows it exists. Its name is stored in upper case.
            var auth = await Post("https://api-admin.example/auth", new { email, senha = "Segredo1" });
            var token = JsonConvert.DeserializeObject<Token>(await auth.Content.ReadAsStringAsync());
            var conta = await Get("https://api-admin.example/obter", token.Access_Token);
            Assert.Contains("\"nome\":\"ANA MARIA\"", conta);
            Assert.Contains("\"celular\":\"11987654321\"", conta);

            Run("tap REGISTRAR-SE", "type Nome Completo = Ana Maria", $"type Email = {email}", "type Celular = 11987654321",
                "type Senha = Segredo1", "type Senha de Confirmação = Segredo1", "tap Efetuar Registro");
            // Registering the same email again shows the server's reason, and the app stays on the
            // registration page.
            Answer("Ocorreu um erro no registro da credencial: E-mail já cadastrado. - email;");
            Assert.StartsWith("== REGISTRO ==", Screen);
        }

        [Fact]
        public async Task ForgottenPasswordIsRequestedForAKnownEmail()
        {
            var account = await Account();
            Start();

            Run("tap Esqueceu a senha?", "tap ENVIAR A SENHA");
            // An empty email fails the email check before any request.
            Assert.Contains("Email inválido.", Screen);

            Run("type Email = ninguem@example.com", "tap ENVIAR A SENHA");
            // An unknown email shows the server's reason, and the app stays on the page.
            Answer("Não foi possível recuperar a senha do e-mail: E-mail não cadastrado. - email;");
            Assert.StartsWith("== LEMBRAR SENHA ==", Screen);

            Run($"type Email = {account.Email}", "tap ENVIAR A SENHA");
            Answer("A senha foi enviada para a conta de e-mail cadastrada.");
            // After a successful request, the app returns to login.
            Assert.StartsWith("== LOGIN ==", Screen);
        }
    }
}
