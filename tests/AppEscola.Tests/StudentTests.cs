/*
 * Drives the app's student screens end to end through the AppTest harness. Each test signs in
 * through StartSignedIn with a set of student IDs, then sends screen commands with Run ("pick",
 * "tap", "type", "back") and handles dialogs with Answer, optionally choosing a button. Results
 * are checked in three places: the rendered Screen text, the local AlunoRepository, and the
 * server's observados list, which is fetched with the account's access token.
 */
using App.Escola.Model;
using App.Escola.Repository;
using App.Escola.View;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace App.Escola.Tests
{
    /// <summary>The student list, refresh, add, the student page and the profile.</summary>
    public class StudentTests : AppTest
    {
        [Fact]
        public async Task StudentListFetchesTheLinkedStudentsWithThumbnailsAndOpensOne()
        {
            // The three IDs passed here become the three stored records counted below.
            await StartSignedIn("37B148AAEB85", "37B148AAEB6A", "3D87FFD18354");

            var screen = Screen;
            // Only this entry carries the image prefix. BIA LIMA has no photo, which the
            // missing-photo test below confirms.
            Assert.Contains("item imagem: (imagem) | MARIA CLARA SOUZA | ESCOLA MUNICIPAL MONTEIRO LOBATO | 5º ANO A", screen);
            Assert.Contains("item BIA LIMA | ESCOLA MUNICIPAL MONTEIRO LOBATO | 1º ANO C", screen);
            Assert.Contains("item GABRIEL SANTOS | COLÉGIO ESTADUAL CECÍLIA MEIRELES | 1ª SÉRIE EM", screen);
            // Ana Beatriz Lima is listed under her social name, so this ordering check runs on the
            // displayed text.
            Assert.True(screen.IndexOf("BIA LIMA") < screen.IndexOf("MARIA CLARA"));
            Assert.Equal(3, (await new AlunoRepository().List()).Count);

            Run("pick MARIA CLARA");
            Assert.StartsWith("== ALUNO ==", Screen);
            Assert.Contains("MARIA CLARA SOUZA", Screen);
        }

        [Fact]
        public async Task RefreshBringsTheStudentsFromTheCloudAfterConfirmation()
        {
            var account = await StartSignedIn("37B148AAEB6A");
            // The link is added on the server only, so the local list does not show JOÃO PEDRO
            // until a confirmed refresh.
            await Post("https://watchers-api.example/observados/incluir", new { idaluno = "37B148AAEB7D", perfil = "PAI" }, account.Token.Access_Token);

            Run("tap refresh.png");
            // Answering "Não" must leave the list untouched.
            Answer("Deseja atualizar os dados dos alunos cadastrados a partir da nuvem?", "Não");
            Assert.DoesNotContain("JOÃO PEDRO", Screen);

            Run("tap refresh.png");
            Answer("Deseja atualizar", "Sim");
            Answer("Cadastro de alunos atualizado com sucesso.");
            Assert.Contains("JOÃO PEDRO SOUZA | ESCOLA MUNICIPAL MONTEIRO LOBATO | 8º ANO B", Screen);
        }

        [Fact]
        public async Task AddStudentChecksTheIdAndProfileThenLinksItAndRefreshesTheList()
        {
            var account = await StartSignedIn();

            // Fourteen characters are typed, but the field keeps only the first twelve, as the
            // next assertion shows. No profile is picked yet, so the profile error appears.
            Run("tap add.png", "type ID do aluno = 37B148AAEB6A99", "tap CADASTRAR ALUNO");
            Assert.Contains("ID do aluno (fornecido pela escola): 37B148AAEB6A", Screen);
            Assert.Contains("Selecione um perfil.", Screen);

            // Six characters fail the twelve-digit length rule, even with a profile chosen.
            Run("type ID do aluno = 37B148", "pick MÃE", "tap CADASTRAR ALUNO");
            Assert.Contains("O ID do Aluno deve conter 12 digitos.", Screen);

            // This ID is well formed but matches no student. The page stays on the new-student
            // screen after the not-found message.
            Run("type ID do aluno = 37b148aaeb6b", "tap CADASTRAR ALUNO");
            Answer("Deseja registrar o aluno?", "Sim");
            Answer("Aluno não encontrado");
            Assert.StartsWith("== NOVO ALUNO ==", Screen);

            // A lowercase ID of an existing student is accepted, so letter case does not block
            // registration.
            Run("type ID do aluno = 37b148aaeb6a", "tap CADASTRAR ALUNO");
            Answer("Deseja registrar o aluno?", "Sim");
            Answer("O registro do aluno foi realizado com sucesso!");
            Assert.StartsWith("== ALUNOS ==", Screen);
            Assert.Contains("MARIA CLARA SOUZA", Screen);
            // The profile picked on the form reaches the server link.
            Assert.Contains("\"perfil\":\"MÃE\"", await Get("https://watchers-api.example/observados", account.Token.Access_Token));
        }

        [Fact]
        public async Task StudentPageShowsTheStudentAndDeletesItAfterConfirmation()
        {
            var account = await StartSignedIn("37B148AAEB6A", "37B148AAEB7D");

            Run("pick JOÃO PEDRO");
            // The student page joins the image, name, school and class lines with "\n".
            Assert.Contains("imagem: (imagem)\nJOÃO PEDRO SOUZA\nESCOLA MUNICIPAL MONTEIRO LOBATO\n8º ANO B", Screen);

            Run("tap excluir.png");
            Answer("Deseja excluir o cadastro deste aluno?", "Sim");
            Answer("Cadastro excluido com sucesso");
            Assert.StartsWith("== ALUNOS ==", Screen);
            Assert.DoesNotContain("JOÃO PEDRO", Screen);
            // Deletion removes the student from both the local repository and the server link
            // list.
            Assert.Null(await new AlunoRepository().Get("37B148AAEB7D"));
            Assert.DoesNotContain("37B148AAEB7D", await Get("https://watchers-api.example/observados", account.Token.Access_Token));

            Run("pick MARIA CLARA", "tap excluir.png");
            Answer("Deseja excluir o cadastro deste aluno?", "Sim");
            Answer("Cadastro excluido com sucesso");
            Assert.StartsWith("== ALUNOS ==", Screen);
            // Deleting the last student leaves the repository empty and still returns to the list.
            Assert.Empty(await new AlunoRepository().List());
        }

        [Fact]
        public async Task StudentPageWarnsOfAMissingPhotoAndClosesWhenTheStudentCannotBeLoaded()
        {
            await StartSignedIn("37B148AAEB85", "37B148AAEB6A");

            Run("pick BIA LIMA");
            Answer("O aluno não possui fotografia cadastrada.");
            Assert.Contains("ANA BEATRIZ LIMA", Screen);

            Run("back");
            // The stored token gets an unknown access value with an expiry one day ahead, so only
            // the token value is wrong. Opening a student then fails with Forbidden and closes
            // back to the list.
            Phone.Invoke(() => Application.Current.Properties["AppEscolaToken"] = JsonConvert.SerializeObject(new Token { Access_Token = "desconhecido", Expires = DateTime.Now.AddDays(1) }));
            Run("pick MARIA CLARA");
            Answer("código do erro: Forbidden");
            Assert.StartsWith("== ALUNOS ==", Screen);
        }

        [Fact]
        public async Task TrialCheckKeepsAnUnpaidStudentsPagesClosed()
        {
            await StartSignedIn("37B148AAEB6A");
            Run("pick MARIA CLARA");

            // Each of these four buttons must show the trial-ended message and keep the student
            // page open.
            foreach (var image in new[] { "perfil.png", "mensagens.png", "frequencia.png", "dne.png" })
            {
                Run("tap " + image);
                Answer("Período de Avaliação Encerrado");
                Assert.StartsWith("== ALUNO ==", Screen);
            }
        }

        [Fact]
        public async Task ProfileShowsTheFieldsTheStudentHas()
        {
            await StartSignedIn("37B148AAEB6A", "37B148AAEB85", "3D87FFD18354");
            var maria = await new AlunoRepository().Get("37B148AAEB6A");
            var ana = await new AlunoRepository().Get("37B148AAEB85");
            var gabriel = await new AlunoRepository().Get("3D87FFD18354");

            // Opens the profile page directly, skipping the list and the trial check.
            Open(() => new PerfilView(maria));
            var screen = Screen;
            Assert.Contains("NOME COMPLETO\nMARIA CLARA SOUZA\nNASCIMENTO\n12/04/2015\nCPF\n123.456.789-09\n", screen);
            Assert.Contains("MATRÍCULA\n2026001\nID\n37B148AAEB6A", screen);
            // Fields the student lacks are left off the page rather than shown blank.
            Assert.DoesNotContain("NOME SOCIAL", screen);
            Assert.DoesNotContain("Email", screen);

            Run("back");
            Open(() => new PerfilView(ana));
            // Ana Beatriz has a social name but no CPF, the opposite of Maria Clara.
            Assert.Contains("NOME SOCIAL\nBIA LIMA", Screen);
            Assert.DoesNotContain("CPF", Screen);

            Run("back");
            Open(() => new PerfilView(gabriel));
            // Birth dates are shown as day/month/year.
            Assert.Contains("NOME COMPLETO\nGABRIEL SANTOS\nNASCIMENTO\n08/11/2010\n", Screen);
            Assert.DoesNotContain("NOME SOCIAL", Screen);
            Assert.DoesNotContain("CPF", Screen);
        }
    }
}
