using App.Escola.Class;
using App.Escola.Model;
using App.Escola.Repository;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace App.Escola.Service
{
    /// <summary>
    /// A student's attendance, fetched a whole school year at a time from the messages API and
    /// read a month at a time from the local cache.
    /// </summary>
    public class FrequenciaService
    {
        private const string ApiMensagens = "https://messages-api.example";
        private const string EscolaKey = "YOUR_MESSAGES_API_KEY";

        /// <summary>
        /// Replaces the student's stored rows with the server's; offline, the stored rows stay.
        /// </summary>
        public async Task Listar(string idaluno)
        {
            if (NetworkService.Check())
            {
                var ide = new IDAluno(idaluno);
                var response = await APIService.GetWithKey(ApiMensagens, "frequencia", string.Format("/{0}", idaluno), ide.IdEscola, ide.AnoLetivo, EscolaKey);
                MensagensService.Verificar(response, "na obtenção da frequência");

                var repositorio = new FrequenciaRepository();
                await repositorio.Clear(idaluno);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var frequencias = JsonConvert.DeserializeObject<List<Frequencia>>(await response.Content.ReadAsStringAsync());
                    foreach (var frequencia in frequencias)
                    {
                        frequencia.IdAluno = idaluno;
                        await repositorio.Insert(frequencia);
                    }
                }
            }
        }

        public async Task<List<Frequencia>> Listar(string idaluno, int mes)
        {
            return await new FrequenciaRepository().List(idaluno, mes);
        }
    }
}
