/*
 * Gives async access to the FotosApp table in dbap2024.db3. Reads and writes go by the string Id
 * key, and DeleteAll drops the whole table.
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
    public class FotoAppRepository
    {
        readonly SQLiteAsyncConnection _connection;

        public FotoAppRepository()
        {
            var dbpath = DependencyService.Get<IPath>().GetPath("dbap2024.db3");

            _connection = new SQLiteAsyncConnection(dbpath, storeDateTimeAsTicks: false);

            // Wait keeps the constructor from returning before the table exists, so the methods
            // can be called at once.
            _connection.CreateTableAsync<FotoApp>().Wait();
        }

        public async Task<List<FotoApp>> List()
        {
            return await _connection.Table<FotoApp>().ToListAsync();
        }

        /// <summary>
        /// Returns null when no photo has that Id.
        /// </summary>
        public async Task<FotoApp> Get(string id)
        {
            return await _connection.Table<FotoApp>().Where(x => x.Id == id).FirstOrDefaultAsync();
        }

        public async Task Insert(FotoApp foto)
        {
            await _connection.InsertAsync(foto);
        }

        public async Task Update(FotoApp foto)
        {
            await _connection.UpdateAsync(foto);
        }

        public async Task Delete(FotoApp foto)
        {
            await _connection.DeleteAsync(foto);
        }

        /// <summary>
        /// Dropping rather than emptying removes the table itself; AlunoRepository.DeleteAll calls
        /// this when clearing students.
        /// </summary>
        public async Task DeleteAll()
        {
            await _connection.DropTableAsync<FotoApp>();
        }
    }
}
