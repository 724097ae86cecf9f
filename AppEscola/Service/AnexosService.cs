/*
 * Fetches message attachments from a remote API, authenticated with a fixed key plus the IdEscola
 * and AnoLetivo read from new IDAluno(message.IdAluno), and records them in AnexoRepository.
 * Listar fills a message's attachment list from local storage, calling the API only when none are
 * stored. Obter and PDF download one attachment, save the bytes through the platform IFileSave
 * service, and keep Save's return value in Anexo.Arquivo so that later downloads reuse that name.
 * Failures surface as exceptions: the server's first BadRequest message, a not-found message, or a
 * message carrying the status code.
 */
using App.Escola.Interface;
using App.Escola.Model;
using App.Escola.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using App.Escola.Class;
using Xamarin.Forms;

namespace App.Escola.Service
{
    public class AnexosService
    {
        private const string ApiMensagens = "https://messages-api.example";
        /// <summary>
        /// Key sent with every GetWithKey call here, together with IdEscola and AnoLetivo.
        /// </summary>
        private const string EscolaKey = "YOUR_MESSAGES_API_KEY";

        /// <summary>
        /// Returns stored attachments when any exist. Otherwise, when online, it asks "caixapostal"
        /// with the path "/{IdAluno}/{token Id}/{message Id}". Offline with none stored, it returns
        /// the empty or null list without throwing.
        /// </summary>
        public async Task<List<Anexo>> Listar(Mensagem mensagem)
        {
            var anexos = await new AnexoRepository().List(mensagem.Id);
            if (anexos == null || anexos.Count <= 0)
            {
                if (NetworkService.Check())
                {
                    var ide = new IDAluno(mensagem.IdAluno);
                    var response = await APIService.GetWithKey(ApiMensagens, "caixapostal", string.Format("/{0}/{1}/{2}", mensagem.IdAluno, AuthService.TokenGet().Id, mensagem.Id), ide.IdEscola, ide.AnoLetivo, EscolaKey);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var retorno = JsonConvert.DeserializeObject<MensagemRetorno>(response.Content.ReadAsStringAsync().Result);
                        // The caller gets the API's own objects; the rows written to the store are
                        // separate copies with IdMensagem set, Tipo upper-cased and Arquivo empty.
                        anexos = retorno.Anexos;
                        foreach (var item in anexos)
                        {
                            var anexoTemp = await new AnexoRepository().Get(item.Id);
                            // Only attachments not yet stored are inserted, so an existing row
                            // keeps its saved Arquivo.
                            if (anexoTemp == null)
                            {
                                var anexo = new Anexo { Id = item.Id, IdMensagem = mensagem.Id, Tipo = item.Tipo.ToUpper(), Descricao = item.Descricao, Arquivo = string.Empty };
                                await new AnexoRepository().Insert(anexo);
                            }
                        }
                    }
                }
            }
            return anexos;
        }
        /// <summary>
        /// Returns what IFileSave.Save gave back for the saved file, or an empty string when
        /// offline, since this method then skips the download without throwing.
        /// </summary>
        public static async Task<string> Obter(Mensagem mensagem, Anexo anexo)
        {
            var retorno = string.Empty;
            string fileName;

            if (string.IsNullOrEmpty(anexo.Arquivo))
            {
                // The first download builds a name from Tipo and the local time. With Tipo "PDF"
                // at 14:05:09 on 3 March it gives "Anexo-PDF-0303-020509.pdf", as hh is the
                // 12-hour clock.
                fileName = string.Format("Anexo-{0}-{1:MMdd-hhmmss}.{2}", anexo.Tipo, DateTime.Now, anexo.Tipo.Trim().ToLower());
            }
            else
            {
                // Once Arquivo holds the value Save returned earlier, that value is reused as the
                // name for every re-download.
                fileName = anexo.Arquivo;
            }

            if (NetworkService.Check())
            {
                var ide = new IDAluno(mensagem.IdAluno);
                var response = await APIService.GetWithKey(ApiMensagens, "downloadanexo", string.Format("/{0}", anexo.Id), ide.IdEscola, ide.AnoLetivo, EscolaKey);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream stream = response.Content.ReadAsStreamAsync().Result;
                    byte[] buffer;
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // The whole attachment is buffered in memory before it is handed to Save.
                        stream.CopyTo(memoryStream);
                        buffer = memoryStream.ToArray();
                    }

                    retorno = DependencyService.Get<IFileSave>().Save(fileName, buffer);

                    anexo.Arquivo = retorno;
                    await new AnexoRepository().Update(anexo);
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var erros = JArray.Parse(response.Content.ReadAsStringAsync().Result);
                    foreach (var item in erros)
                    {
                        var jobject = (JObject)item;
                        var mensagemretorno = jobject.GetValue("mensagem").ToString();
                        var atributo = jobject.GetValue("atributo").ToString();
                        throw new Exception(mensagemretorno);
                    }
                }
                else if (response.StatusCode == HttpStatusCode.NoContent || response.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new Exception("Não foi encontrado o arquivo anexo solicitado.");
                }
                else
                {
                    throw new Exception(string.Format("Ocorreu um erro na obtenção do arquivo anexo solicitado (código do erro: {0}).", response.StatusCode));
                }
            }
            return retorno;
        }

        /// <summary>
        /// Same download and save as Obter, but the name always ends in .pdf and the bytes come
        /// back as a stream. Unlike Obter it throws when offline, and NotFound falls to the
        /// status-code message.
        /// </summary>
        public static async Task<Stream> PDF(Mensagem mensagem, Anexo anexo)
        {
            string fileName;

            if (string.IsNullOrEmpty(anexo.Arquivo))
            {
                fileName = string.Format("Anexo-PDF-{0:MMdd-hhmmss}.pdf", DateTime.Now);
            }
            else
            {
                fileName = anexo.Arquivo;
            }

            if (NetworkService.Check())
            {
                var ide = new IDAluno(mensagem.IdAluno);
                var response = await APIService.GetWithKey(ApiMensagens, "downloadanexo", string.Format("/{0}", anexo.Id), ide.IdEscola, ide.AnoLetivo, EscolaKey);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream stream = response.Content.ReadAsStreamAsync().Result;
                    byte[] buffer;
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        buffer = memoryStream.ToArray();
                    }


                    anexo.Arquivo = DependencyService.Get<IFileSave>().Save(fileName, buffer);
                    await new AnexoRepository().Update(anexo);

                    // A new stream over the buffer starts at position 0, independent of the saved
                    // file.
                    return new MemoryStream(buffer);
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var erros = JArray.Parse(response.Content.ReadAsStringAsync().Result);
                    foreach (var item in erros)
                    {
                        var jobject = (JObject)item;
                        var mensagemretorno = jobject.GetValue("mensagem").ToString();
                        var atributo = jobject.GetValue("atributo").ToString();
                        throw new Exception(mensagemretorno);
                    }
                }
                else if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    throw new Exception("Não foi encontrado o arquivo anexo solicitado.");
                }
                else
                {
                    throw new Exception(string.Format("Ocorreu um erro na obtenção do arquivo anexo solicitado (código do erro: {0}).", response.StatusCode));
                }
            }

            // Offline ends here with an exception instead of Obter's empty result.
            throw new Exception("Sem conexão com a Internet, não é possível continuar.");
        }
    }
}
