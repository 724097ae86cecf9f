/*
 * Gives async access to the FotosThumb table in dbap2024.db3, in the same way as
 * FotoAppRepository: lookups and writes by the string Id key, and a DeleteAll that drops the
 * table.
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
    public class FotoThumbRepository
    {
        readonly SQLiteAsyncConnection _connection;

        public FotoThumbRepository()
        {
            var dbpath = DependencyService.Get<IPath>().GetPath("dbap2024.db3");

            _connection = new SQLiteAsyncConnection(dbpath, storeDateTimeAsTicks: false);

            // Wait makes the constructor block until the table exists, so later calls find it.
            _connection.CreateTableAsync<FotoThumb>().Wait();
        }

        public async Task<List<FotoThumb>> List()
        {
            return await _connection.Table<FotoThumb>().ToListAsync();
        }

        /// <summary>
        /// Returns null when no thumbnail has that Id.
        /// </summary>
        public async Task<FotoThumb> Get(string id)
        {
            return await _connection.Table<FotoThumb>().Where(x => x.Id == id).FirstOrDefaultAsync();
        }

        public async Task Insert(FotoThumb foto)
        {
            await _connection.InsertAsync(foto);
        }

        public async Task Update(FotoThumb foto)
        {
            await _connection.UpdateAsync(foto);
        }

        public async Task Delete(FotoThumb foto)
        {
            await _connection.DeleteAsync(foto);
        }

        /// <summary>
        /// Removes the table itself, not only its rows; AlunoRepository.DeleteAll calls this after
        /// dropping the students.
        /// </summary>
        public async Task DeleteAll()
        {
            await _connection.DropTableAsync<FotoThumb>();
        }
    }
}
