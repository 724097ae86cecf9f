/*
 * Keeps messages per student in dbap2024.db3. It lists them newest first, finds one by its Guid
 * plus student, updates the stored row in place and marks messages read by Guid.
 */
using App.Escola.Interface;
using App.Escola.Model;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App.Escola.Repository
{
    public class MensagemRepository
    {
        readonly SQLiteAsyncConnection _connection;

        public MensagemRepository()
        {
            var dbpath = DependencyService.Get<IPath>().GetPath("dbap2024.db3");

            _connection = new SQLiteAsyncConnection(dbpath, storeDateTimeAsTicks: false);

            _connection.CreateTableAsync<Mensagem>().Wait();
        }

        /// <summary>
        /// Ordered by DataHora descending, so the most recent message comes first.
        /// </summary>
        public async Task<List<Mensagem>> List(string idaluno)
        {
            return await _connection.Table<Mensagem>().Where(x => x.IdAluno == idaluno).OrderByDescending(x => x.DataHora).ToListAsync();
        }

        /// <summary>
        /// Both values are matched, so a message Guid stored for another student is not returned;
        /// the result is null when there is no match.
        /// </summary>
        public async Task<Mensagem> Get(Guid id, string idaluno)
        {
            return await _connection.Table<Mensagem>().Where(x => x.Id == id && x.IdAluno == idaluno).FirstOrDefaultAsync();
        }

        public async Task Insert(Mensagem mensagem)
        {
            await _connection.InsertAsync(mensagem);
        }

        public async Task Update(Mensagem mensagem)
        {
            // Looks up by Id and student to obtain the stored Key, since UpdateAsync matches on the
            // primary key and the caller's Key may not be set.
            var msg = await _connection.Table<Mensagem>().Where(x => x.Id == mensagem.Id && x.IdAluno == mensagem.IdAluno).FirstOrDefaultAsync();

            // When no stored row matches, nothing is written and no row is inserted.
            if (msg != null)
            {
                msg.IdAluno = mensagem.IdAluno;
                msg.Tipo = mensagem.Tipo;
                msg.Assunto = mensagem.Assunto;
                msg.Texto = mensagem.Texto;
                msg.DataHora = mensagem.DataHora;
                msg.TipoRemetente = mensagem.TipoRemetente;
                msg.Leituras = mensagem.Leituras;
                msg.Lido = mensagem.Lido;
                msg.Anexo = mensagem.Anexo;

                // Id and Key are left as stored, so only the content fields change.
                await _connection.UpdateAsync(msg);
            }
        }

        /// <summary>
        /// DeleteAsync matches on the primary key, so the passed message must carry the Key of the
        /// stored row.
        /// </summary>
        public async Task Delete(Mensagem mensagem)
        {
            await _connection.DeleteAsync(mensagem);
        }

        public async Task RegistrarLeitura(Guid idmensagem)
        {
            // Marks every row with this Id as read, whatever the student; the Guid is bound in its
            // string form.
            await _connection.ExecuteScalarAsync<int>("update Mensagens set Lido = 1 where Id = ?", idmensagem.ToString());
        }
    }
}
