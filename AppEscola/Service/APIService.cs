/*
 * Static helpers that send one HTTP call each to the back end, each through a new HttpClient, and
 * return the raw HttpResponseMessage for the caller to read. Every request carries an idsistema
 * header from Tools.IdSistema(). The variants add a bearer token, function-key and school headers,
 * or a JSON body. GET targets are built by joining strings, while POSTs set BaseAddress and pass
 * action as a relative path. Only GetWithKey catches errors; the rest let network and URI
 * exceptions reach the caller.
 */
using App.Escola.Model;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace App.Escola.Service
{
    public class APIService
    {
        /// <summary>
        /// The target is url + "/" + action + parametros with no encoding, so parametros must
        /// already hold any leading "?" and escaping. For action "notas" and parametros "?id=7",
        /// the path ends in "/notas?id=7".
        /// </summary>
        public static async Task<HttpResponseMessage> Get(string url, string action, string parametros = "")
        {
            HttpClient httpClient = new HttpClient();

            try
            {
                httpClient.DefaultRequestHeaders.Add("idsistema", Tools.IdSistema());

                return await httpClient.GetAsync(new Uri($"{url}/{action}{parametros}"));
            }
            finally
            {
                // Disposal runs only after the awaited GetAsync completes, so the returned
                // response stays readable by the caller, who owns it.
                httpClient?.Dispose();
            }
        }

        public static async Task<HttpResponseMessage> GetWithToken(string url, string action, string parametros, string token)
        {
            HttpClient httpClient = new HttpClient();

            try
            {
                // The token is sent as "Bearer <token>", and the URL is built exactly as in Get.
                httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                httpClient.DefaultRequestHeaders.Add("idsistema", Tools.IdSistema());

                return await httpClient.GetAsync(new Uri($"{url}/{action}{parametros}"));
            }
            finally
            {
                httpClient?.Dispose();
            }
        }

        public static async Task<HttpResponseMessage> GetWithKey(string url, string action, string parametros, string idescola, int anoletivo, string key)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // A null key or idescola is sent as an empty header value, and anoletivo is
                    // sent as its decimal text, so 5 becomes "5".
                    httpClient.DefaultRequestHeaders.Add("x-functions-key", key ?? "");
                    httpClient.DefaultRequestHeaders.Add("idescola", idescola ?? "");
                    httpClient.DefaultRequestHeaders.Add("anoletivo", $"{anoletivo}");
                    httpClient.DefaultRequestHeaders.Add("idsistema", Tools.IdSistema());

                    return await httpClient.GetAsync(new Uri($"{url}/{action}{parametros}"));
                }
            }
            catch
            {
                // Any failure, from a bad URI to a network error, yields null instead of an
                // exception, so callers must test the result for null before reading StatusCode.
                return null;
            }
        }

        public static async Task<HttpResponseMessage> Post(string url, string action, object objeto)
        {
            HttpClient httpClient = new HttpClient();

            try
            {
                // Raises the timeout from HttpClient's default of 100 seconds to 30 minutes.
                httpClient.Timeout = TimeSpan.FromMinutes(30);
                // action is resolved against this base by standard Uri rules, so a base with a
                // path but no trailing slash loses its last segment.
                httpClient.BaseAddress = new Uri(url);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("idsistema", Tools.IdSistema());

                // The object is serialized with Newtonsoft defaults and sent as UTF-8 JSON.
                StringContent content = new StringContent(JsonConvert.SerializeObject(objeto), Encoding.UTF8, "application/json");

                return await httpClient.PostAsync(action, content);
            }
            finally
            {
                httpClient?.Dispose();
            }
        }

        public static async Task<HttpResponseMessage> PostWithToken(string url, string action, object objeto, string token)
        {
            HttpClient httpClient = new HttpClient();

            try
            {
                httpClient.Timeout = TimeSpan.FromMinutes(30);
                // Same setup as Post, with the token added as a bearer Authorization header.
                httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
                httpClient.BaseAddress = new Uri(url);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("idsistema", Tools.IdSistema());

                StringContent content = new StringContent(JsonConvert.SerializeObject(objeto), Encoding.UTF8, "application/json");

                return await httpClient.PostAsync(action, content);
            }
            finally
            {
                httpClient?.Dispose();
            }
        }

        public static async Task<HttpResponseMessage> Auth(string email, string senha)
        {
            HttpClient httpClient = new HttpClient();

            try
            {
                // An anonymous object, so the JSON body has exactly the keys email and senha.
                var dadosAcesso = new
                {
                    email = email,
                    senha = senha
                };

                // The base is fixed here instead of passed in, and the request goes to its "auth"
                // path.
                httpClient.BaseAddress = new Uri("https://api-admin.example");
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("idsistema", Tools.IdSistema());

                StringContent content = new StringContent(JsonConvert.SerializeObject(dadosAcesso), Encoding.UTF8, "application/json");

                return await httpClient.PostAsync("auth", content);
            }
            finally
            {
                httpClient?.Dispose();
            }
        }
    }
}
