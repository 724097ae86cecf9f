/*
 * Gives async access to the Anexos table in dbap2024.db3, listing a message's attachments by
 * IdMensagem and reading one attachment by its Guid.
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
    public class AnexoRepository
    {
        readonly SQLiteAsyncConnection _connection;

        public AnexoRepository()
        {
            var dbpath = DependencyService.Get<IPath>().GetPath("dbap2024.db3");

            _connection = new SQLiteAsyncConnection(dbpath, storeDateTimeAsTicks: false);

            _connection.CreateTableAsync<Anexo>().Wait();
        }

        /// <summary>
        /// An unknown message Guid yields an empty list rather than null.
        /// </summary>
        public async Task<List<Anexo>> List(Guid idmensagem)
        {
            return await _connection.Table<Anexo>().Where(x => x.IdMensagem == idmensagem).ToListAsync();
        }

        public async Task Insert(Anexo anexo)
        {
            await _connection.InsertAsync(anexo);
        }

        /// <summary>
        /// Matches the stored row by its Guid primary key; if no row has that key, nothing is
        /// changed.
        /// </summary>
        public async Task Update(Anexo anexo)
        {
            await _connection.UpdateAsync(anexo);
        }

        /// <summary>
        /// Returns null when no attachment has that Guid.
        /// </summary>
        public async Task<Anexo> Get(Guid idanexo)
        {
            return await _connection.Table<Anexo>().Where(x => x.Id == idanexo).FirstOrDefaultAsync();
        }
    }
}
