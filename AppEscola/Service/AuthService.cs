/*
 * Keeps the login token as a JSON string in Application.Current.Properties under the key
 * "AppEscolaToken". Login validates input, posts the credentials through APIService.Auth, stores
 * the returned Token, enables push, and tags the OneSignal user with the token's Id. TokenGet
 * reads the stored value back, and TokenCheck uses it to decide whether the session is still
 * valid. In Login, TokenSave must run before TokenGet, since the Id is read from storage.
 */
using App.Escola.Model;
using App.Escola.View;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OneSignalSDK.Xamarin;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace App.Escola.Service
{
    public class AuthService
    {
        /// <summary>
        /// Returns true only when a stored token deserializes and its Expires lies after the
        /// device's local time. A missing key, a null value or unreadable JSON all give false.
        /// </summary>
        public static bool TokenCheck()
        {
            if (Application.Current.Properties.ContainsKey("AppEscolaToken"))
            {
                if (Application.Current.Properties["AppEscolaToken"] == null)
                {
                    return false;
                }

                Token token = TokenGet();

                if (token != null)
                {
                    return token.Expires > DateTime.Now;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static async Task Login(string email, string senha)
        {
            // When offline, this fails at once with an exception, before any input check or
            // request.
            if (NetworkService.Check())
            {
                if (String.IsNullOrEmpty(email))
                {
                    throw new Exception("Email inválido");
                }

                if (String.IsNullOrEmpty(senha))
                {
                    throw new Exception("Senha inválido");
                }

                HttpResponseMessage response = await APIService.Auth(email, senha);

                // Only 200 counts as success. A 400 means the server rejected the email and
                // password, and any other code is reported by its value.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Token token = JsonConvert.DeserializeObject<Token>(response.Content.ReadAsStringAsync().Result);

                    TokenSave(token);
                    await PushService.Habilitar();
                    OneSignal.Default.SetExternalUserId(TokenGet().Id);
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    throw new Exception($"Login inválido. Confira seu email e senha. Caso não tenha acesso ou é a 1ª vez no aplicativo, clique no botão 'REGISTRAR-SE'!");
                }
                else
                {
                    throw new Exception($"Ocorreu um erro na sua tentativa de login e não é possível continuar (código do erro: {response.StatusCode})");
                }
            }
            else
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }
        }

        static void TokenSave(Token token)
        {

            if (!Application.Current.Properties.ContainsKey("AppEscolaToken"))
            {
                Application.Current.Properties.Add("AppEscolaToken", null);
            }

            Application.Current.Properties["AppEscolaToken"] = JsonConvert.SerializeObject(token);

            // SavePropertiesAsync is not awaited, so the write to disk finishes in the background
            // while the in-memory value is already visible to TokenGet.
            Application.Current.SavePropertiesAsync();
        }

        public static Token TokenGet()
        {
            try
            {
                if (Application.Current.Properties.ContainsKey("AppEscolaToken"))
                {
                    // A null stored value makes ToString throw, and bad JSON makes deserialization
                    // throw; both land in the catch and return null.
                    return JsonConvert.DeserializeObject<Token>(Application.Current.Properties["AppEscolaToken"].ToString());
                }
            }
            catch
            {
                return null;
            }

            return null;
        }
    }
}
