/*
 * Wraps the account endpoints of the back end: registration, profile update, password change,
 * password reminder and fetching the current credential. Each method first asks
 * NetworkService.Check. When offline, Obter throws, while the other four methods return without
 * doing anything. The update, password and fetch calls need a prior Login, since they take
 * Access_Token from the token AuthService stored. A 400 response is parsed as a list of Erro, and
 * only the first entry's mensagem and atributo go into the thrown message. Other unexpected codes
 * are reported by value.
 */
using App.Escola.Class;
using App.Escola.Model;
using App.Escola.View;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Escola.Service
{
    public class CredencialService 
    {
        /// <summary>
        /// Success is only 201 Created. Any other status throws, and a 400 is handled by reading
        /// the server's error list.
        /// </summary>
        public static async Task Registrar(string nome, string email, string celular, string senha)
        {
            if (NetworkService.Check())
            {
                var credencial = new
                {
                    nome = nome,
                    email = email,
                    celular = celular,
                    senha = senha
                };

                HttpResponseMessage response = await APIService.Post("https://api-admin.example", "registrar", credencial);

                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    List<Erro> erros = JsonConvert.DeserializeObject<List<Erro>>(await response.Content.ReadAsStringAsync());
                    // For a 400 body like [{"mensagem":"m","atributo":"email"}], the message ends
                    // in "m - email;"; only the first entry is used.
                    throw new Exception($"Ocorreu um erro no registro da credencial: {erros[0].mensagem} - {erros[0].atributo};");
                }
                else if (response.StatusCode != HttpStatusCode.Created)
                {
                    throw new Exception($"Ocorreu um erro no registro da credencial: (código do erro: {response.StatusCode});");
                }
            }
        }

        public static async Task Atualizar(string nome, string celular)
        {
            if (NetworkService.Check())
            {
                var credencial = new
                {
                    nome = nome,
                    celular = celular
                };
                // TokenGet returns null when nothing is stored, so this line needs a token saved
                // by Login.
                string token = AuthService.TokenGet().Access_Token;

                HttpResponseMessage response = await APIService.PostWithToken("https://api-admin.example", "alterar", credencial, token);

                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    List<Erro> erros = JsonConvert.DeserializeObject<List<Erro>>(await response.Content.ReadAsStringAsync());
                    throw new Exception($"Ocorreu um erro na atualização da credencial: {erros[0].mensagem} - {erros[0].atributo};");
                }
                else if (response.StatusCode != HttpStatusCode.OK)
                {
                    // Any status other than 200 or 400, such as 401 or 500, ends here.
                    throw new Exception($"Ocorreu um erro na atualização da credencial: (código do erro: {response.StatusCode});");
                }
            }
        }

        public static async Task MudarSenha(string senha, string senhanova)
        {
            if (NetworkService.Check())
            {
                var credencial = new
                {
                    senha = senha,
                    senhanova = senhanova
                };

                string token = AuthService.TokenGet().Access_Token;

                // The body holds the current password as senha and the new one as senhanova, and
                // is sent with the bearer token.
                HttpResponseMessage response = await APIService.PostWithToken("https://api-admin.example", "alterarsenha", credencial, token);

                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    List<Erro> erros = JsonConvert.DeserializeObject<List<Erro>>(await response.Content.ReadAsStringAsync());
                    throw new Exception($"Ocorreu um erro na atualização da senha: {erros[0].mensagem} - {erros[0].atributo};");
                }
                else if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception($"Ocorreu um erro na atualização da senha: (código do erro: {response.StatusCode});");
                }
            }
        }

        public static async Task Lembrar(string email)
        {
            if (NetworkService.Check())
            {
                var credencial = new
                {
                    email = email,
                };

                // The reminder is requested by email alone and without a token, so it works before
                // any login.
                HttpResponseMessage response = await APIService.Post("https://api-admin.example", "lembrarsenha", credencial);

                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    List<Erro> erros = JsonConvert.DeserializeObject<List<Erro>>(await response.Content.ReadAsStringAsync());
                    throw new Exception($"Solicitação inválida. Não foi possível recuperar a senha do e-mail: {erros[0].mensagem} - {erros[0].atributo};");
                }
                else if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception($"Solicitação inválida. Não foi possível recuperar a senha do e-mail: (código do erro: {response.StatusCode});");
                }
            }
        }

        public static async Task<Credencial> Obter()
        {
            if (NetworkService.Check())
            {
                // An empty parametros makes the request target the base followed by "/obter".
                HttpResponseMessage response = await APIService.GetWithToken("https://api-admin.example", "obter", string.Empty, AuthService.TokenGet().Access_Token);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<Credencial>(response.Content.ReadAsStringAsync().Result);
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    JArray array = JArray.Parse(response.Content.ReadAsStringAsync().Result);

                    // The loop throws on its first element, so only the first server message
                    // surfaces. An empty array skips the loop, and the method falls through to
                    // return null.
                    foreach (JObject x in array.Cast<JObject>())
                    {
                        string mensagem = x.GetValue("mensagem").ToString();
                        string atributo = x.GetValue("atributo").ToString();

                        throw new Exception(mensagem ?? "");
                    }
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    // A 403 sends the user to the login screen by pushing LoginView onto the
                    // navigation stack, which requires MainPage to be a NavigationPage, and then
                    // returns null.
                    await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new LoginView());
                }
                else
                {
                    throw new Exception($"Ocorreu um erro na obtenção da credencial (código do erro: {response.StatusCode}).");
                }
            }
            else
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }

            // Reached only after a 403 or an empty 400 error list, so callers get null instead of
            // a Credencial.
            return null;
        }
    }
}
