/*
 * UI tests for the message list, a single message, its attachment list and the PDF and image
 * attachment pages. Most tests start through OpenMessages, which signs in and opens the message
 * list for the student in Maria. Navigation goes through Run commands such as "pick" and "tap",
 * and each result is checked in Screen, in the local repositories and, for read state, on the
 * messages server. Console capture and Phone.Alert reveal how an attachment was opened or saved.
 * Saved files are looked for under the Data folder's downloads directory.
 */
using App.Escola.Model;
using App.Escola.Repository;
using App.Escola.View;
using App.Escola.ViewModel;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace App.Escola.Tests
{
    /// <summary>Messages, one message, attachments, PDF and image attachments.</summary>
    public class MessageTests : AppTest
    {
        const string Maria = "37B148AAEB6A";

        /// <summary>
        /// Returns the signed-in account so tests can query the server with its token.
        /// </summary>
        async Task<(string Email, Token Token)> OpenMessages()
        {
            var account = await StartSignedIn(Maria);
            Open(() => new MensagensView(Maria));
            return account;
        }

        [Fact]
        public async Task MessagesAreListedNewestFirstWithTheirReadMarker()
        {
            // João's school sends Maria the same school-wide messages; each student keeps a copy.
            await StartSignedIn("37B148AAEB7D", Maria);
            // Opening the other student's list first must not add to Maria's list: the checks
            // below still expect exactly three messages.
            Open(() => new MensagensView("37B148AAEB7D"));
            Run("back");
            Open(() => new MensagensView(Maria));

            var lines = Screen.Split('\n').Where(l => l.Contains("item")).ToList();
            Assert.Equal(3, lines.Count);
            // Newest first by date. Unread messages show the unread.png marker.
            Assert.Contains("LEMBRETE | PROFESSOR  |  01/12 às 14:15 | Passeio ao museu | imagem: unread.png", lines[0]);
            Assert.Contains("COMUNICADO | DIREÇÃO  |  20/11 às 10:30 | Reunião de pais e mestres | imagem: unread.png", lines[1]);
            Assert.Contains("AVISO | SECRETARIA  |  03/11 às 08:00 | Feriado da Proclamação da República", lines[2]);
            Assert.Equal(3, (await new MensagemRepository().List(Maria)).Count);

            // Refreshing neither duplicates nor drops rows.
            Run("tap refresh.png");
            Assert.Equal(3, Screen.Split('\n').Count(l => l.Contains("item")));

            Run("pick Feriado");
            Assert.StartsWith("== MENSAGEM ==", Screen);
        }

        [Fact]
        public async Task OpeningAnUnreadMessageRecordsTheReadingAndShowsItsText()
        {
            var account = await OpenMessages();

            Run("pick Passeio ao museu");
            // The message page shows type, sender and date, then the subject, an attachment button
            // and the HTML body.
            Assert.Contains("LEMBRETE\n  PROFESSOR  |  01/12 às 14:15\nPasseio ao museu\n[1] imagem anexo.png\nhtml: <p>Devolva a autorização assinada até sexta-feira.</p>", Screen);

            var stored = (await new MensagemRepository().List(Maria)).Single(m => m.Assunto == "Passeio ao museu");
            Assert.True(stored.Lido);
            // The server inbox is read for the same school ID that the rules tests expect for this
            // student's ID.
            var server = await Get($"https://messages-api.example/caixapostal/{Maria}/{account.Token.Id}", idescola: "12345679");
            Assert.Contains("\"assunto\":\"Passeio ao museu\",\"texto\":\"<p>Devolva a autorização assinada até sexta-feira.</p>\",\"dataHora\":\"2026-12-01T14:15:00\",\"tipoRemetente\":\"PROFESSOR\",\"leituras\":", server);
            Assert.Contains("\"lido\":true", server);

            Run("back");
            // Back on the list, only the message just opened switches to read.png.
            Assert.Contains("Passeio ao museu | imagem: read.png", Screen);
            Assert.Contains("Reunião de pais e mestres | imagem: unread.png", Screen);

            Run("pick Feriado");
            // A message without attachments shows no attachment button.
            Assert.DoesNotContain("anexo.png", Screen);
        }

        [Fact]
        public async Task AttachmentsOpenByTypeOrAreSaved()
        {
            await OpenMessages();
            Run("pick Passeio ao museu", "tap anexo.png");
            // Attachment rows show a kind and, for generic files, the extension before the title.
            Assert.Contains("item ARQUIVO | JPG | Cartaz do passeio", Screen);
            Assert.Contains("item WORD | Autorização de saída", Screen);
            Assert.Contains("item ARQUIVO | ZIP | Fotos do último passeio", Screen);

            // Opening a Word attachment is seen as a "[launcher]" line; Console.Out is restored in
            // finally either way.
            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try
            {
                Run("pick Autorização de saída");
            }
            finally
            {
                Console.SetOut(console);
            }
            // Takes the text after the "ms-word:ofe|u|" prefix and keeps only its file name,
            // rebuilding the expected path under Data/downloads.
            var docx = Path.Combine(Data, "downloads", Path.GetFileName(printed.ToString().Trim().Split("ms-word:ofe|u|")[1]));
            // Downloaded files are named with an "Anexo-" prefix and the attachment type.
            Assert.StartsWith("[launcher] ms-word:ofe|u|" + Path.Combine(Data, "downloads", "Anexo-DOCX-"), printed.ToString());
            Assert.True(File.Exists(docx));

            Run("pick Fotos do último passeio");
            Assert.Contains("foi salvo na pasta downloads", Phone.Alert);
            // The saved path is the text between "O anexo " and " foi salvo" in the alert.
            var zip = Phone.Alert.Split("O anexo ")[1].Split(" foi salvo")[0];
            Phone.Answer("Ok");
            Assert.Equal("Fotos do último passeio - Passeio ao museu", File.ReadAllText(zip));
            // After a file is saved, the app stays on the attachment list.
            Assert.StartsWith("== ANEXOS ==", Screen);
        }

        [Fact]
        public async Task PdfAttachmentIsDownloadedSavedAndShown()
        {
            await OpenMessages();
            Run("pick Reunião de pais", "tap anexo.png", "pick PDF");

            Assert.StartsWith("== ANEXO | PDF ==", Screen);
            // The attachment record, found by its fixed ID, keeps the path of the downloaded file.
            var anexo = await new AnexoRepository().Get(new Guid("a0000000-0000-4000-8000-000000000001"));
            Assert.StartsWith(Path.Combine(Data, "downloads", "Anexo-PDF-"), anexo.Arquivo);
            var bytes = File.ReadAllBytes(anexo.Arquivo);
            Assert.StartsWith("%PDF-1.4", System.Text.Encoding.ASCII.GetString(bytes));
            // The page reports the size of the saved file in bytes.
            Assert.Contains($"pdf: {bytes.Length} bytes", Screen);

            Run("back");
            var mensagem = (await new MensagemRepository().List(Maria)).Single(m => m.Assunto == "Reunião de pais e mestres");
            // A fresh random ID matches no attachment, so the download fails.
            Open(() => new PDFView(mensagem, new Anexo { Id = Guid.NewGuid(), Tipo = "PDF" }));
            Answer("Ocorreu um erro na obtenção do arquivo anexo solicitado");
            Assert.Contains("pdf: vazio", Screen);
            // After the failure, the page shows an empty document and loading has ended.
            Assert.False(((PDFViewModel)Phone.CurrentPage.BindingContext).IsLoading);
        }

        [Fact]
        public async Task ImageAttachmentIsShownFromTheSavedFile()
        {
            await OpenMessages();
            Run("pick Passeio ao museu", "tap anexo.png", "pick Cartaz do passeio");

            Assert.StartsWith("== ANEXO | IMAGEM ==", Screen);
            var anexo = await new AnexoRepository().Get(new Guid("a0000000-0000-4000-8000-000000000002"));
            // The image page shows the saved file's path, not a remote address.
            Assert.Contains("imagem: " + anexo.Arquivo, Screen);
            Assert.Equal(0x89, File.ReadAllBytes(anexo.Arquivo)[0]);
        }
    }
}
