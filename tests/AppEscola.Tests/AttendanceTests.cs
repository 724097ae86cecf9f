/*
 * UI tests for the attendance page, its photos page and the student card. Each test signs in
 * through the shared base, opens a page and checks the text in Screen. It drives the page with Run
 * commands and dismisses alerts with Answer. Expected rows are built from the current month of the
 * 2026 school year, so which days are checked depends on when the suite runs. The first test also
 * reads label colours from the live view tree inside Phone.Invoke. The card test captures console
 * output to see which addresses the app opens.
 */
using App.Escola.Model;
using App.Escola.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace App.Escola.Tests
{
    /// <summary>Attendance, its photos and the student card.</summary>
    public class AttendanceTests : AppTest
    {
        /// <summary>
        /// Student ID used for most of the attendance checks; it is passed both to StartSignedIn
        /// and to the page constructors.
        /// </summary>
        const string Maria = "37B148AAEB6A";

        /// <summary>
        /// Month names in calendar order, indexed by month number minus one, so month 3 reads
        /// Meses[2].
        /// </summary>
        static readonly string[] Meses = { "JANEIRO", "FEVEREIRO", "MARÇO", "ABRIL", "MAIO", "JUNHO", "JULHO", "AGOSTO", "SETEMBRO", "OUTUBRO", "NOVEMBRO", "DEZEMBRO" };

        /// <summary>
        /// Flattens a view tree into its labels. A Label yields itself, a Layout recurses over its
        /// children, and any other element adds nothing. A label inside a non-Layout container is
        /// therefore never found.
        /// </summary>
        static IEnumerable<Label> Labels(Element element) => element is Label label ? new[] { label }
            : element is Layout layout ? layout.Children.SelectMany(Labels) : Enumerable.Empty<Label>();

        [Fact]
        public async Task AttendanceShowsTheCurrentMonthWithStatusColoursAndStepsBetweenMonths()
        {
            await StartSignedIn(Maria);
            Open(() => new FrequenciaView(Maria));

            // The seed's school year is 2026; the page lists the current month's school days.
            var mes = DateTime.Now.Month;
            // Weekdays of the current month in 2026. For February there are 28 days from a Sunday,
            // which leaves 20 weekdays.
            var dias = Enumerable.Range(1, DateTime.DaysInMonth(2026, mes)).Select(d => new DateTime(2026, mes, d))
                .Where(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday).ToList();
            // The month name is wrapped in newlines, so it must be a whole screen line and not
            // part of a longer line.
            Assert.Contains($"\n{Meses[mes - 1]}\n", Screen);
            // One list row per weekday, each rendered as a line containing "] item ".
            Assert.Equal(dias.Count, Screen.Split('\n').Count(l => l.Contains("] item ")));
            // The first weekday whose day ends in 3 (the 3rd, 13th or 23rd) is expected to carry
            // the late entry.
            var atrasado = dias.First(d => d.Day % 10 == 3);
            Assert.Contains($"item {atrasado:dd} | ", Screen);
            // Row format: entry time, exit time, entry status, exit status.
            Assert.Contains("| 07:25 | 12:05 | ATRASADA | NORMAL\n", Screen);

            var cores = Phone.Invoke(() =>
            {
                // The cell is found by matching the bound Frequencia's Dia against the two-digit
                // day, the same text the row shows.
                var lista = Phone.CurrentPage.FindByName<ListView>("frequencias");
                var celula = lista.TemplatedItems.Cast<ViewCell>().Single(c => ((Frequencia)c.BindingContext).Dia == atrasado.ToString("dd"));
                return Labels(celula.View).Where(l => l.Text == "ATRASADA" || l.Text == "NORMAL").Select(l => l.BackgroundColor).ToList();
            });
            // The late status label must be orange and the normal one green, in that label order.
            // These are the same colours ConverterColor gives in the rules tests.
            Assert.Equal(new[] { Color.DarkOrange, Color.DarkGreen }, cores);

            // January has no earlier month, so there the test steps forward to February and back.
            // Any other month steps back one and then forward again.
            var outro = mes == 1 ? 2 : mes - 1;
            Run(mes == 1 ? "tap right.png" : "tap left.png");
            Assert.Contains($"\n{Meses[outro - 1]}\n", Screen);
            Run(mes == 1 ? "tap left.png" : "tap right.png");
            Assert.Contains($"\n{Meses[mes - 1]}\n", Screen);
        }

        [Fact]
        public async Task AttendancePhotosShowEntryAndExitWhenThereAreAny()
        {
            await StartSignedIn(Maria);
            Open(() => new FrequenciaView(Maria));
            var mes = DateTime.Now.Month;

            // Days 10, 20 and 30 have both photos; days 5, 15 and 25 only the entry's.
            var ambas = new[] { 10, 20, 30 }.Where(d => d <= DateTime.DaysInMonth(2026, mes)).Select(d => new DateTime(2026, mes, d))
                .First(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday);
            var entrada = new[] { 5, 15, 25 }.Select(d => new DateTime(2026, mes, d))
                .First(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday);

            var linhas = Screen.Split('\n').ToList();
            // The eye icon is the screen line right after the day's row.
            var olho = linhas[linhas.FindIndex(l => l.Contains($"] item {ambas:dd} | ")) + 1];
            Assert.Contains("] imagem eye.png", olho);
            // Turns a line such as "[7] imagem eye.png" into "tap 7". The number sits between the
            // opening bracket and the first ']'.
            Run("tap " + olho.Trim().Substring(1, olho.Trim().IndexOf(']') - 1));
            // With both photos, the page lists the entry image and then the exit image, and
            // nothing else.
            Assert.Equal($"== IMAGENS DE ACESSOS ==\nENTRADA\nimagem: https://blobs.example/attendance/{Maria}/{ambas:yyyyMMdd}-entrada\n" +
                $"SAÍDA\nimagem: https://blobs.example/attendance/{Maria}/{ambas:yyyyMMdd}-saida\n", Screen);

            Run("back");
            linhas = Screen.Split('\n').ToList();
            olho = linhas[linhas.FindIndex(l => l.Contains($"] item {entrada:dd} | ")) + 1];
            Run("tap " + olho.Trim().Substring(1, olho.Trim().IndexOf(']') - 1));
            // For a day that has only an entry photo, the exit section is left out entirely.
            Assert.Equal($"== IMAGENS DE ACESSOS ==\nENTRADA\nimagem: https://blobs.example/attendance/{Maria}/{entrada:yyyyMMdd}-entrada\n", Screen);
            // The address shown for the photo must really be served.
            Assert.Equal(200, (int)(await Http.GetAsync($"https://blobs.example/attendance/{Maria}/{entrada:yyyyMMdd}-entrada")).StatusCode);
        }

        [Fact]
        public async Task StudentCardShowsTheCardAndItsValidationAddressOrTheNoCardText()
        {
            // The account follows two students: one with a card and one without.
            await StartSignedIn(Maria, "37B148AAEB7D");
            var maria = await new Repository.AlunoRepository().Get(Maria);
            var joao = await new Repository.AlunoRepository().Get("37B148AAEB7D");
            Assert.NotNull(maria.DNE);
            Assert.Null(joao.DNE);

            Open(() => new DNEView(maria));
            Assert.Contains("imagem: (imagem)", Screen);
            Assert.Contains("qrcode: https://carteirinha.example/48AAEB6A", Screen);
            Assert.DoesNotContain("Você ainda não tem", Screen);

            // Opening a browser is seen as a "[browser]" line on the console. Console.Out is
            // swapped for a writer and restored in finally, so later output is not lost even if a
            // tap fails.
            var printed = new System.IO.StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try
            {
                Run("tap VALIDAR", "tap Compre agora");
            }
            finally
            {
                Console.SetOut(console);
            }
            // One line per tap, in tap order: VALIDAR opens the card's validation address and
            // Compre agora opens the store.
            Assert.Equal("[browser] https://carteirinha.example/48AAEB6A\n[browser] https://vendas.loja-dne.example/your_system_id\n", printed.ToString());

            Run("back");
            Open(() => new DNEView(joao));
            // A student with no card gets the notice text and neither the validate button nor the
            // QR code.
            Assert.Contains("Você ainda não tem o Documento Nacional do Estudante - DNE", Screen);
            Assert.DoesNotContain("VALIDAR", Screen);
            Assert.DoesNotContain("qrcode", Screen);
        }
    }
}
