/*
 * Brings a student's messages from the messages API into the local MensagemRepository and reads
 * them back from it. When the network is up, Listar merges the server's list into the cache, and
 * it answers from the cache. ObterRegistrarLeitura needs the network: it fetches one message,
 * overwrites its stored copy and marks it read. Both methods build the request from the student
 * id, the logged-in account's token Id and a school key. Both pass the answer to Verificar, which
 * FrequenciaService also calls; it turns any status other than OK or NoContent into an exception.
 */
using App.Escola.Class;
using App.Escola.Model;
using App.Escola.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace App.Escola.Service
{
    /// <summary>
    /// A student's messages from the messages API, kept in the local cache so they can be read
    /// offline.
    /// </summary>
    public class MensagensService
    {
        private const string ApiMensagens = "https://messages-api.example";
        private const string EscolaKey = "YOUR_MESSAGES_API_KEY";

        /// <summary>
        /// Stores what the server returns (new messages inserted, known ones updated) and returns
        /// the stored list; offline, the stored list as it is.
        /// </summary>
        public async Task<List<Mensagem>> Listar(string idaluno)
        {
            // Offline, no request is made and the method returns what the cache already holds.
            if (NetworkService.Check())
            {
                var ide = new IDAluno(idaluno);
                var response = await APIService.GetWithKey(ApiMensagens, "caixapostal", string.Format("/{0}/{1}", idaluno, AuthService.TokenGet().Id), ide.IdEscola, ide.AnoLetivo, EscolaKey);
                // Verificar lets NoContent through as well as OK, so a NoContent answer skips the
                // merge below and leaves the cache as it was.
                Verificar(response, "na obtenção das mensagens");

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var mensagens = JsonConvert.DeserializeObject<List<Mensagem>>(await response.Content.ReadAsStringAsync());
                    var repositorio = new MensagemRepository();
                    foreach (var mensagem in mensagens)
                    {
                        // IdAluno is set before the lookup and the write, so the row is stored
                        // under this student and found again by Get(Id, idaluno).
                        mensagem.IdAluno = idaluno;
                        if (await repositorio.Get(mensagem.Id, idaluno) == null)
                        {
                            await repositorio.Insert(mensagem);
                        }
                        else
                        {
                            await repositorio.Update(mensagem);
                        }
                    }
                }
            }

            // Nothing in Listar deletes rows, so messages the server no longer sends stay in the
            // returned list.
            return await new MensagemRepository().List(idaluno);
        }

        /// <summary>
        /// Fetching one message records its reading on the server; the stored copy is updated and
        /// marked read.
        /// </summary>
        public async Task<Mensagem> ObterRegistrarLeitura(Mensagem mensagem)
        {
            if (!NetworkService.Check())
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }

            var ide = new IDAluno(mensagem.IdAluno);
            var response = await APIService.GetWithKey(ApiMensagens, "caixapostal", string.Format("/{0}/{1}/{2}", mensagem.IdAluno, AuthService.TokenGet().Id, mensagem.Id), ide.IdEscola, ide.AnoLetivo, EscolaKey);
            Verificar(response, "na obtenção da mensagem");

            // A NoContent answer gets past Verificar but ends here.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("Não foi encontrada a mensagem solicitada.");
            }

            var retorno = JsonConvert.DeserializeObject<MensagemRetorno>(await response.Content.ReadAsStringAsync());
            var repositorio = new MensagemRepository();
            await repositorio.Update(new Mensagem
            {
                Id = mensagem.Id,
                IdAluno = mensagem.IdAluno,
                Tipo = retorno.Tipo,
                Assunto = retorno.Assunto,
                Texto = retorno.Texto,
                DataHora = retorno.DataHora,
                TipoRemetente = retorno.TipoRemetente,
                Leituras = retorno.Leituras,
                Lido = retorno.Lido,
                Anexo = retorno.Anexo
            });
            // The read mark is written after the Update, whose Lido comes from the server's
            // answer.
            await repositorio.RegistrarLeitura(mensagem.Id);

            return await repositorio.Get(mensagem.Id, mensagem.IdAluno);
        }

        /// <summary>
        /// Throws the server's first error, or the status code, unless the answer is OK or
        /// NoContent.
        /// </summary>
        internal static void Verificar(HttpResponseMessage response, string operacao)
        {
            if (response == null)
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }

            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                // The loop throws on the first element, so only the first error's mensagem is
                // shown. An empty array falls through to the status check, which reports
                // BadRequest.
                var erros = JArray.Parse(response.Content.ReadAsStringAsync().Result);
                foreach (var item in erros)
                {
                    throw new Exception(((JObject)item).GetValue("mensagem").ToString());
                }
            }

            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent)
            {
                // For example, a NotFound while listing gives "Ocorreu um erro na obtenção das
                // mensagens (código do erro: NotFound)."
                throw new Exception(string.Format("Ocorreu um erro {0} (código do erro: {1}).", operacao, response.StatusCode));
            }
        }
    }
}
