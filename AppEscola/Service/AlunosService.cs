/*
 * Keeps a local AlunoRepository store of the students in the API's "observados" list in step with
 * that API, which is called with the auth token. Listar reads the store and, when it is empty,
 * falls back to Atualizar, which pulls the full list. Registrar and Excluir post an add or remove
 * request and then update the one local row through RegistrarCache or ExcluirCache. Every student
 * written to the store first gets its DNE filled by a Base64 blob download, null when that
 * download fails, and is then handed to FotosService.RegistrarCache. Each method that calls
 * NetworkService.Check() throws when it is false, and a BadRequest reply, outside Excluir's
 * not-found case, becomes an exception carrying the server's first "mensagem".
 */
using App.Escola.Class;
using App.Escola.Model;
using App.Escola.Repository;
using App.Escola.Service;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace App.Escola.Service
{
    public class AlunosService
    {
        /// <summary>
        /// Base passed to every APIService call in this class, with the paths "observados",
        /// "observados/incluir" and "observados/excluir".
        /// </summary>
        private const string ApiObservadores = "https://watchers-api.example";
        /// <summary>
        /// Prefix that ObterDNE joins with the upper-cased student id to name the blob.
        /// </summary>
        private const string StorageDNES = "https://blobs.example/cards/";

        /// <summary>
        /// Serves the local store first. Only an empty store triggers Atualizar and a second read,
        /// so a store with any rows is never refreshed here. An empty store while offline throws
        /// from Atualizar, and a NoContent reply leaves the second read empty.
        /// </summary>
        public static async Task<List<Aluno>> Listar()
        {
            var alunos = await new AlunoRepository().List();
            if (alunos.Count == 0)
            {
                await Atualizar();
                alunos = await new AlunoRepository().List();
            }

            return alunos;
        }
        /// <summary>
        /// Re-caches this one student from the API before reading, so it needs a connection and
        /// throws offline. When the API list lacks the id, the store is left as it was and Get
        /// returns whatever it already held.
        /// </summary>
        public static async Task<Aluno> Obter(string idaluno)
        {
            await RegistrarCache(idaluno);
            return await new AlunoRepository().Get(idaluno);
        }

        /// <summary>
        /// Asks the API to add idaluno with the given perfil. Only Created counts as success, after
        /// which the student is fetched into the store.
        /// </summary>
        public static async Task Registrar(string idaluno, string perfil)
        {
            if (NetworkService.Check())
            {
                var request = new
                {
                    idaluno,
                    perfil
                };

                var response = await APIService.PostWithToken(ApiObservadores, "observados/incluir", request, AuthService.TokenGet().Access_Token);
                if (response.StatusCode == HttpStatusCode.Created)
                {
                    await RegistrarCache(idaluno);
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    // A BadRequest body is a JSON array of objects with "mensagem" and "atributo".
                    // The loop throws on the first object, so only its mensagem reaches the
                    // caller, and an empty array lets the method return as if it had succeeded.
                    var erros = JArray.Parse(response.Content.ReadAsStringAsync().Result);
                    var erro = erros.Cast<JObject>();

                    foreach (var item in erro)
                    {
                        var mensagem = item.GetValue("mensagem").ToString();
                        var atributo = item.GetValue("atributo").ToString();
                        throw new Exception(mensagem);
                    }
                }
                else
                {
                    throw new Exception(string.Format("Ocorreu um erro na sua tentativa de registro do aluno (código do erro: {0}).", response.StatusCode));
                }
            }
            else
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }
        }

        /// <summary>
        /// Pulls the whole followed list and inserts or updates each entry by Id. Rows for students
        /// missing from a non-empty reply stay in the store, while NoContent deletes every row.
        /// </summary>
        public static async Task Atualizar()
        {
            if (NetworkService.Check())
            {
                var response = await APIService.GetWithToken(ApiObservadores, "observados", string.Empty, AuthService.TokenGet().Access_Token);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var alunos = JsonConvert.DeserializeObject<List<Aluno>>(response.Content.ReadAsStringAsync().Result);
                    foreach (var aluno in alunos)
                    {
                        // Null elements of the reply array are skipped.
                        if (aluno != null)
                        {
                            var alunoTemp = await new AlunoRepository().Get(aluno.Id);
                            // DNE is downloaded before the write so it is saved with the record; a
                            // failed download stores null over any earlier value.
                            aluno.DNE = await ObterDNE(aluno.Id);
                            if (alunoTemp == null)
                            {
                                await new AlunoRepository().Insert(aluno);
                            }
                            else
                            {
                                await new AlunoRepository().Update(aluno);
                            }

                            await FotosService.RegistrarCache(aluno);
                        }
                    }
                }
                else if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    await new AlunoRepository().DeleteAll();
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    // Same first-error handling as in Registrar.
                    var erros = JArray.Parse(response.Content.ReadAsStringAsync().Result);
                    var erro = erros.Cast<JObject>();

                    foreach (var item in erro)
                    {
                        var mensagem = item.GetValue("mensagem").ToString();
                        var atributo = item.GetValue("atributo").ToString();
                        throw new Exception(mensagem);
                    }
                }
                else
                {
                    throw new Exception(string.Format("Ocorreu um erro na sua tentativa de atualização do cadastro de alunos (código do erro: {0}).", response.StatusCode));
                }
            }
            else
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }
        }

        /// <summary>
        /// Refreshes only the DNE of a student. A null aluno does nothing, and a null or empty
        /// download leaves the stored record, including its old DNE, untouched.
        /// </summary>
        public static async Task AtualizarDNE(Aluno aluno)
        {
            if (NetworkService.Check())
            {
                if (aluno != null)
                {
                    aluno.DNE = await ObterDNE(aluno.Id);
                    if (!string.IsNullOrEmpty(aluno.DNE))
                    {
                        await new AlunoRepository().Update(aluno);
                        await FotosService.RegistrarCache(aluno);
                    }
                }
            }
            else
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }
        }

        /// <summary>
        /// Fetches the full list and caches just the entry whose Id equals idaluno exactly
        /// (ordinal, case-sensitive). A missing id writes nothing and deletes nothing.
        /// </summary>
        private static async Task RegistrarCache(string idaluno)
        {
            if (NetworkService.Check())
            {
                var response = await APIService.GetWithToken(ApiObservadores, "observados", string.Empty, AuthService.TokenGet().Access_Token);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var alunos = JsonConvert.DeserializeObject<List<Aluno>>(response.Content.ReadAsStringAsync().Result);
                    var aluno = alunos.FirstOrDefault(x => x.Id == idaluno);
                    if (aluno != null)
                    {
                        var alunoTemp = await new AlunoRepository().Get(aluno.Id);
                        aluno.DNE = await ObterDNE(aluno.Id);
                        if (alunoTemp == null)
                        {
                            await new AlunoRepository().Insert(aluno);
                        }
                        else
                        {
                            await new AlunoRepository().Update(aluno);
                        }

                        await FotosService.RegistrarCache(aluno);
                    }
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var erros = JArray.Parse(response.Content.ReadAsStringAsync().Result);
                    var erro = erros.Cast<JObject>();

                    foreach (var item in erro)
                    {
                        var mensagem = item.GetValue("mensagem").ToString();
                        var atributo = item.GetValue("atributo").ToString();
                        throw new Exception(mensagem);
                    }
                }
                // NoContent: the user follows no students, so there is nothing to cache.
                else if (response.StatusCode != HttpStatusCode.NoContent)
                {
                    throw new Exception(string.Format("Ocorreu um erro na sua tentativa de registro em cache do aluno (código do erro: {0}).", response.StatusCode));
                }
            }
            else
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }
        }

        /// <summary>
        /// Asks the API to remove idaluno. OK and NotFound both count as removed, so the local row
        /// is dropped even when the server no longer has it.
        /// </summary>
        public static async Task Excluir(string idaluno)
        {
            if (NetworkService.Check())
            {
                var request = new
                {
                    idaluno
                };

                var response = await APIService.PostWithToken(ApiObservadores, "observados/excluir", request, AuthService.TokenGet().Access_Token);
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.NotFound)
                {
                    await ExcluirCache(idaluno);
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var erros = JArray.Parse(response.Content.ReadAsStringAsync().Result);
                    var erro = erros.Cast<JObject>();

                    foreach (var item in erro)
                    {
                        var mensagem = item.GetValue("mensagem").ToString();
                        var atributo = item.GetValue("atributo").ToString();
                        // A BadRequest carrying exactly this message is likewise treated as
                        // already removed; the first other message is thrown.
                        if (mensagem == "Aluno não encontrado")
                        {
                            await ExcluirCache(idaluno);
                        }
                        else
                        {
                            throw new Exception(mensagem);
                        }
                    }
                }
                else
                {
                    throw new Exception(string.Format("Ocorreu um erro na sua tentativa de excluir registro do aluno (código do erro: {0}).", response.StatusCode));
                }
            }
            else
            {
                throw new Exception("Sem conexão com a Internet, não é possível continuar.");
            }
        }

        /// <summary>
        /// Goes through Obter, which re-caches the student from the API first, so deleting a local
        /// row needs a connection.
        /// </summary>
        private static async Task ExcluirCache(string idaluno)
        {
            var aluno = await Obter(idaluno);
            await new AlunoRepository().Delete(aluno);
        }

        /// <summary>
        /// Upper-cases the id for the blob name, e.g. id "ab12" reads StorageDNES + "AB12"; the
        /// result is Base64 text or null.
        /// </summary>
        private static async Task<string> ObterDNE(string idaluno)
        {
            return await ObterBase64(StorageDNES + idaluno.ToUpper());
        }

        /// <summary>
        /// Downloads a blob as Base64; a failed download gives null.
        /// </summary>
        internal static async Task<string> ObterBase64(string url)
        {
            // A client is created per call and disposed in finally, on both the success and the
            // failure path.
            HttpClient httpClient = new HttpClient();
            try
            {
                var bytes = await httpClient.GetByteArrayAsync(url);
                return Convert.ToBase64String(bytes);
            }
            catch
            {
                // Every exception is swallowed here, including the HttpRequestException that
                // GetByteArrayAsync raises for a non-success status.
                return null;
            }
            finally
            {
                httpClient.Dispose();
            }
        }

    }
}
