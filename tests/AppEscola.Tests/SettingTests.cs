/*
 * UI tests for the settings page and the three pages it opens: notifications, account data and
 * password change. The offline case runs a second copy of the head in a separate process whose
 * network namespace has no network. That process is driven through stdin and its output is read in
 * full. The other tests use the in-process phone, then check the server with the account's token.
 * Push state is also checked on the OneSignal default instance. HeadNotifications.Allowed is
 * static, so the test that turns it off resets it in finally.
 */
using App.Escola.Head;
using OneSignalSDK.Xamarin;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace App.Escola.Tests
{
    /// <summary>Settings, push notifications, account data and password.</summary>
    public class SettingTests : AppTest
    {
        [Fact]
        public async Task SettingsOpenTheirPagesOnlineAndShowANoticeOffline()
        {
            await StartSignedIn();
            Run("tap setting.png", "tap Recebimento de Notificações");
            Assert.StartsWith("== NOTIFICAÇÕES ==", Screen);
            Run("back", "tap Dados da Credencial");
            Assert.StartsWith("== CREDENCIAL ==", Screen);
            Run("back", "tap Alterar a Senha");
            Assert.StartsWith("== SENHA ==", Screen);

            // The same head, started in a network namespace of its own with no network.
            var head = Path.Combine(Path.GetDirectoryName(typeof(Phone).Assembly.Location), "Head.dll");
            // `unshare -n` gives the child a new network namespace with no connectivity. It
            // receives the same Data folder, so it starts signed in.
            var start = new ProcessStartInfo("unshare", $"-n dotnet \"{head}\" \"{Data}\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                // Each line is one command. Closing stdin afterwards ends the input.
                process.StandardInput.Write("Ok\ntap setting.png\ntap Dados da Credencial\nOk\nquit\n");
                process.StandardInput.Close();
                // All output is read before WaitForExit, so the child cannot block on a full
                // output pipe.
                var output = await process.StandardOutput.ReadToEndAsync();
                process.WaitForExit();
                // Offline, the credential page is not opened: the app shows the notice, and after
                // Ok it stays on the settings page.
                Assert.Contains("> tap Dados da Credencial\n!! Aviso: Sem conexão com a Internet, não é possível continuar. [Ok]\n> Ok\n== CONFIGURAÇÕES ==", output);
            }
        }

        [Fact]
        public async Task PushChoiceIsLoadedRecordedAndBlockedByTheDeviceShowsTheBanner()
        {
            var account = await StartSignedIn();
            Run("tap setting.png", "tap Recebimento de Notificações");
            Assert.Contains("chave desligada", Screen);

            Run("toggle chave");
            // Turning push on records it on the server and enables push on the device, with no
            // banner.
            Assert.Contains("chave ligada", Screen);
            Assert.Contains("\"pushNotification\":true", await Get("https://api-admin.example/obter", account.Token.Access_Token));
            Assert.True(OneSignal.Default.PushEnabled);
            Assert.DoesNotContain("Esta configuração habilita", Screen);

            // Reopening the page reloads the stored choice.
            Run("back", "tap Recebimento de Notificações");
            Assert.Contains("chave ligada", Screen);
            Run("toggle chave");
            Assert.Contains("\"pushNotification\":false", await Get("https://api-admin.example/obter", account.Token.Access_Token));
            Assert.False(OneSignal.Default.PushEnabled);

            HeadNotifications.Allowed = false;
            try
            {
                // When the device blocks notifications, turning the switch on shows an alert and
                // then the explanatory banner.
                Run("toggle chave");
                Answer("O recebimento de notificações deste aplicativo para este dispositivo está desabilitado.");
                Assert.Contains("Esta configuração habilita o recebimento de notificações", Screen);
            }
            finally
            {
                // Restored even if an assertion fails, so later tests see notifications allowed.
                HeadNotifications.Allowed = true;
            }
        }

        [Fact]
        public async Task AccountDataIsLoadedCheckedAndUpdated()
        {
            var account = await StartSignedIn();
            Run("tap setting.png", "tap Dados da Credencial");
            Assert.Contains("Nome Completo: CONTA DE TESTE\n[2] Celular: (11)987654321", Screen);

            // Invalid values keep the page open with field messages; the single phone digit is
            // already shown masked.
            Run("type Nome Completo = Zé", "type Celular = 1", "tap Atualizar");
            Assert.Contains("Nome deve conter entre 5 e 100 caracteres.", Screen);
            Assert.Contains("Celular inválido", Screen);
            Assert.Contains("Celular: (1", Screen);

            Run("type Nome Completo = José Moreira", "type Celular = 21998765432", "tap Atualizar");
            Answer("Seu registro foi atualizado com sucesso.");
            var conta = await Get("https://api-admin.example/obter", account.Token.Access_Token);
            // The server stores the name in upper case and the phone as digits only.
            Assert.Contains("\"nome\":\"JOSÉ MOREIRA\",", conta);
            Assert.Contains("\"celular\":\"21998765432\"", conta);
        }

        [Fact]
        public async Task PasswordChangeChecksTheFieldsAndTheCurrentPassword()
        {
            var account = await StartSignedIn();
            // Only the new password is typed, so all three field messages appear together.
            Run("tap setting.png", "tap Alterar a Senha", "type Nova Senha = abc", "tap Alterar");
            Assert.Contains("Preencha a senha.", Screen);
            Assert.Contains("Senha inválida, use entre 6 e 50 caracteres.", Screen);
            Assert.Contains("Não confere com a senha.", Screen);

            Run("type Senha Atual = Errada1", "type Nova Senha = Segredo2", "type Confirmação da Nova Senha = Segredo2", "tap Alterar");
            // The server's reason is shown in the alert, and the app stays on the password page.
            Answer("Ocorreu um erro na atualização da senha: Senha atual não confere. - senha;");
            Assert.StartsWith("== SENHA ==", Screen);
            // The mismatch message clears once the confirmation matches.
            Assert.DoesNotContain("Não confere com a senha.", Screen);

            // Only the current password is retyped; the other two fields keep their values.
            Run("type Senha Atual = Segredo1", "tap Alterar");
            Answer("Seu registro foi atualizado com sucesso.");
            Assert.StartsWith("== CONFIGURAÇÕES ==", Screen);
            // The new password now authenticates.
            var auth = await Post("https://api-admin.example/auth", new { email = account.Email, senha = "Segredo2" });
            Assert.True(auth.IsSuccessStatusCode);
        }
    }
}
