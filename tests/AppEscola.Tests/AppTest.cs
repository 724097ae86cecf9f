using App.Escola.Head;
using App.Escola.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Escola.Tests
{
    /// <summary>
    /// Runs the real App in the head, against the server stand-in that the README's test command
    /// starts; each test gets its own data folder and its own account.
    /// </summary>
    public abstract class AppTest
    {
        protected static readonly HttpClient Http = new HttpClient();
        protected readonly string Data = Path.Combine(Path.GetTempPath(), "appescola-tests", Guid.NewGuid().ToString("N"));
        protected Phone Phone;

        protected string Screen => Phone.Screen();

        protected void Start() => Phone = Head.Phone.Start(Data);

        protected static async Task<HttpResponseMessage> Post(string url, object body, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            if (token != null) request.Headers.Add("Authorization", "Bearer " + token);
            return await Http.SendAsync(request);
        }

        /// <summary>A new account on the server, signed in, with these students linked.</summary>
        protected static async Task<(string Email, Token Token)> Account(params string[] alunos)
        {
            var email = $"conta{Guid.NewGuid():N}@example.com";
            await Post("https://api-admin.example/registrar", new { nome = "CONTA DE TESTE", email, celular = "11987654321", senha = "Segredo1" });
            var auth = await Post("https://api-admin.example/auth", new { email, senha = "Segredo1" });
            var token = JsonConvert.DeserializeObject<Token>(await auth.Content.ReadAsStringAsync());
            foreach (var aluno in alunos)
                await Post("https://watchers-api.example/observados/incluir", new { idaluno = aluno, perfil = "MÃE" }, token.Access_Token);
            return (email, token);
        }

        /// <summary>Saves the sign-in where the app keeps it, as if it had signed in before.</summary>
        protected void SaveToken(Token token)
        {
            Directory.CreateDirectory(Data);
            var properties = new Dictionary<string, string> { ["AppEscolaToken"] = JsonConvert.SerializeObject(token) };
            File.WriteAllText(Path.Combine(Data, "properties.json"), JsonConvert.SerializeObject(properties));
        }

        protected async Task<(string Email, Token Token)> StartSignedIn(params string[] alunos)
        {
            var account = await Account(alunos);
            SaveToken(account.Token);
            Start();
            return account;
        }

        protected void Run(params string[] commands)
        {
            foreach (var command in commands) Phone.Run(command);
        }

        /// <summary>Answers the open alert after checking that it says what is expected.</summary>
        protected void Answer(string expected, string answer = "Ok")
        {
            Assert.Contains(expected, Phone.Alert);
            Phone.Answer(answer);
        }

        /// <summary>Opens a page on top of the current one, as its page in the app would.</summary>
        protected void Open(Func<Page> page)
        {
            Phone.Invoke(() => { Application.Current.MainPage.Navigation.PushAsync(page()); });
            Phone.Settle();
        }

        protected static async Task<string> Get(string url, string token = null, string idescola = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (token != null) request.Headers.Add("Authorization", "Bearer " + token);
            if (idescola != null)
            {
                request.Headers.Add("x-functions-key", "YOUR_MESSAGES_API_KEY");
                request.Headers.Add("idescola", idescola);
                request.Headers.Add("anoletivo", "2026");
            }
            return await (await Http.SendAsync(request)).Content.ReadAsStringAsync();
        }
    }
}
