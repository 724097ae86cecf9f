/*
 * Gives async access to the Alunos table in the shared dbap2024.db3 file. The constructor blocks
 * until the table exists, and DeleteAll also empties both photo tables.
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
    public class AlunoRepository
    {
        readonly SQLiteAsyncConnection _connection;

        public AlunoRepository()
        {
            var dbpath = DependencyService.Get<IPath>().GetPath("dbap2024.db3");

            _connection = new SQLiteAsyncConnection(dbpath, storeDateTimeAsTicks: false);

            // Wait blocks the constructor so that no query runs before the table is created;
            // CreateTableAsync leaves an existing table in place.
            _connection.CreateTableAsync<Aluno>().Wait();
        }

        public async Task<List<Aluno>> List()
        {
            return await _connection.Table<Aluno>().OrderBy(x=> x.Nome).ToListAsync();
        }

        public async Task<Aluno> Get(string id)
        {
            return await _connection.Table<Aluno>().Where(x => x.Id == id).FirstOrDefaultAsync();
        }

        public async Task Insert(Aluno aluno)
        {
            await _connection.InsertAsync(aluno);
        }

        public async Task Update(Aluno aluno)
        {
            await _connection.UpdateAsync(aluno);
        }

        public async Task Delete(Aluno aluno)
        {
            await _connection.DeleteAsync(aluno);
        }

        /// <summary>
        /// Drops the tables instead of deleting rows, so they come back only when a repository
        /// constructor runs CreateTableAsync again.
        /// </summary>
        public async Task DeleteAll()
        {
            await _connection.DropTableAsync<Aluno>();
            await new FotoAppRepository().DeleteAll();
            await new FotoThumbRepository().DeleteAll();
        }
    }
}
