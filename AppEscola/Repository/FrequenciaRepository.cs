/*
 * Reads and writes attendance records in dbap2024.db3. A student's month is selected with raw SQL,
 * and all of a student's records can be cleared at once.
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
    public class FrequenciaRepository
    {
        readonly SQLiteAsyncConnection _connection;

        public FrequenciaRepository()
        {
            var dbpath = DependencyService.Get<IPath>().GetPath("dbap2024.db3");

            // Dates are kept as text so that strftime in List can read their month; every
            // repository opens the file alike, since sqlite-net shares one connection per file.
            _connection = new SQLiteAsyncConnection(dbpath, storeDateTimeAsTicks: false);

            _connection.CreateTableAsync<Frequencia>().Wait();
        }

        /// <summary>
        /// Compares only the month, padded to two digits, so mes 3 matches '03' in any year. Dia is
        /// text, so the rows sort by string order.
        /// </summary>
        public async Task<List<Frequencia>> List(string idaluno, int mes)
        {
            return await _connection.QueryAsync<Frequencia>("select * from frequencias where idaluno = ? and strftime('%m', data) = ? order by dia", idaluno, mes.ToString("00"));
        }

        /// <summary>
        /// Matches Data exactly, including the time part, so a record stored at 08:00 is not found
        /// by a midnight value of the same day.
        /// </summary>
        public async Task<Frequencia> Get(string idaluno, DateTime data)
        {
            return await _connection.Table<Frequencia>().Where(x => x.IdAluno == idaluno && x.Data == data).FirstOrDefaultAsync();
        }

        public async Task Insert(Frequencia frequencia)
        {
            await _connection.InsertAsync(frequencia);
        }

        /// <summary>
        /// Deletes every record of the student; the scalar result is not used.
        /// </summary>
        public async Task Clear(string idaluno)
        {
            await _connection.ExecuteScalarAsync<int>("delete from frequencias where idaluno = ?", idaluno);
        }
    }
}
