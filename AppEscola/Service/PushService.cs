/*
 * Reads and changes whether the logged-in account gets push notifications. Obter reads the stored
 * credential. Habilitar and Desabilitar post the choice to the admin API with the access token,
 * then set OneSignal's PushEnabled to match once the server answers OK.
 */
using App.Escola.Class;
using Newtonsoft.Json;
using OneSignalSDK.Xamarin;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace App.Escola.Service
{
    /// <summary>
    /// The account's choice to receive push notifications, kept by the admin API; the device's
    /// OneSignal subscription follows it.
    /// </summary>
    public class PushService
    {
        public static async Task<bool> Obter()
        {
            var credencial = await CredencialService.Obter();
            // No stored credential counts as off.
            return credencial != null && credencial.PushNotification;
        }

        public static async Task Habilitar()
        {
            await Registrar(true);
        }

        public static async Task Desabilitar()
        {
            await Registrar(false);
        }

        private static async Task Registrar(bool push)
        {
            // Offline, nothing is sent, no error is raised and the device's subscription is left
            // as it was.
            if (NetworkService.Check())
            {
                var credencial = new
                {
                    pushnotification = push
                };

                string token = AuthService.TokenGet().Access_Token;

                HttpResponseMessage response = await APIService.PostWithToken("https://api-admin.example", "alterarpush", credencial, token);

                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    List<Erro> erros = JsonConvert.DeserializeObject<List<Erro>>(await response.Content.ReadAsStringAsync());
                    throw new Exception($"Ocorreu um erro na atualização das notificações: {erros[0].mensagem} - {erros[0].atributo};");
                }
                else if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception($"Ocorreu um erro na atualização das notificações: (código do erro: {response.StatusCode});");
                }

                // Reached only after an OK answer, so a failed request leaves the device's setting
                // unchanged.
                OneSignal.Default.PushEnabled = push;
            }
        }
    }
}
