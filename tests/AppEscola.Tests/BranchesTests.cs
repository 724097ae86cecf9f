/*
 * Tests for the entry behaviours and for the service and view-model paths the screens rely on.
 * Each test starts the app through the shared base first. The behaviour test attaches behaviours
 * to bare Entry controls inside Phone.Invoke. The service tests change local or server state and
 * check the repositories afterwards. The month-arrow test drives FrequenciaViewModel directly and
 * polls it with Wait, because loading a month finishes asynchronously.
 */
using App.Escola.Behavior;
using App.Escola.Model;
using App.Escola.Repository;
using App.Escola.Service;
using App.Escola.ViewModel;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace App.Escola.Tests
{
    /// <summary>The behaviours and service branches the app rests on.</summary>
    public class BranchesTests : AppTest
    {
        [Fact]
        public void EntryBehavioursMaskThePhoneAndLimitTheLength()
        {
            Start();
            Phone.Invoke(() =>
            {
                var phone = new Entry();
                // With the mask, 11 digits become "(11)987654321". A digit beyond the mask's
                // length is refused, and clearing the text leaves it empty.
                phone.Behaviors.Add(new MaskedBehavior { Mask = "(XX)XXXXXXXXX" });
                phone.Text = "11987654321";
                Assert.Equal("(11)987654321", phone.Text);
                phone.Text += "0";
                Assert.Equal("(11)987654321", phone.Text);
                phone.Text = "";
                Assert.Equal("", phone.Text);

                var id = new Entry { Text = "" };
                // Text longer than 12 characters is cut to its first 12, shorter text is kept, and
                // null passes through unchanged.
                id.Behaviors.Add(new EntryLengthValidatorBehavior { MaxLength = 12 });
                id.Text = "37B148AAEB6A123";
                Assert.Equal("37B148AAEB6A", id.Text);
                id.Text = "37B1";
                Assert.Equal("37B1", id.Text);
                id.Text = null;
                Assert.Null(id.Text);
            });
        }

        [Fact]
        public async Task ExcluirTakesAStudentTheSchoolNoLongerKnowsAsRemoved()
        {
            await StartSignedIn("37B148AAEB6A");
            // Stored only in the local cache, so the school has no record of this student.
            var desconhecido = new Aluno { Id = "37B148AAEB6B", Nome = "ALUNO ANTIGO", NomeSocial = "" };
            await new AlunoRepository().Insert(desconhecido);

            await AlunosService.Excluir(desconhecido.Id);

            // Excluir removes only the unknown student; the followed one stays cached.
            Assert.Null(await new AlunoRepository().Get(desconhecido.Id));
            Assert.NotNull(await new AlunoRepository().Get("37B148AAEB6A"));
        }

        [Fact]
        public async Task AtualizarClearsTheCacheWhenTheAccountFollowsNoStudents()
        {
            var account = await StartSignedIn("37B148AAEB6A");
            Assert.Single(await new AlunoRepository().List());
            Assert.Single(await FotosService.ListarThumb());

            // The server stops the account following its only student before the local refresh
            // runs.
            await Post("https://watchers-api.example/observados/excluir", new { idaluno = "37B148AAEB6A" }, account.Token.Access_Token);
            await AlunosService.Atualizar();

            // With no followed students left, Atualizar empties both the cached student list and
            // the thumbnails.
            Assert.Empty(await new AlunoRepository().List());
            Assert.Empty(await FotosService.ListarThumb());
        }

        [Fact]
        public async Task MonthArrowsStopAtJanuaryAndDecember()
        {
            await StartSignedIn("37B148AAEB6A");
            var frequencia = new FrequenciaViewModel("37B148AAEB6A");

            // Thirteen presses reach December from any month; the extra presses show the view
            // model stops there.
            for (int i = 0; i < 13; i++) frequencia.Right();
            Assert.False(frequencia.Max);
            Assert.True(frequencia.Min);
            // The month change loads asynchronously, so the test waits for the name and for
            // loading to end.
            Wait(() => frequencia.Mes == "DEZEMBRO" && !frequencia.IsLoading);

            for (int i = 0; i < 13; i++) frequencia.Left();
            Assert.False(frequencia.Min);
            Assert.True(frequencia.Max);
            Wait(() => frequencia.Mes == "JANEIRO" && !frequencia.IsLoading);
        }

        /// <summary>
        /// Checks the condition every 50 ms for up to 10 seconds, then asserts once more, so a
        /// timeout shows up as a failed assertion.
        /// </summary>
        static void Wait(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < 10000) Thread.Sleep(50);
            Assert.True(condition());
        }
    }
}
