/*
 * Describes one attendance record of a student in the Frequencias table, with entry and exit
 * times, kinds and images kept as text.
 */
using SQLite;
using System;
using Xamarin.Forms;

namespace App.Escola.Model
{
    [Table("Frequencias")]
    public class Frequencia
    {
        /// <summary>
        /// SQLite assigns the auto-increment Key on insert, so FrequenciaRepository finds records
        /// by IdAluno and Data instead.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Key { get; set; }
        public string IdAluno { get; set; }
        public DateTime Data { get; set; }
        public string Mes { get; set; }
        public string Dia { get; set; }
        public string DiaSemana { get; set; }
        public string Categoria { get; set; }
        public string HoraEntrada { get; set; }
        public string HoraSaida { get; set; }
        public string Entrada { get; set; }
        public string Saida { get; set; }
        public string TipoEntrada { get; set; }
        public string TipoSaida { get; set; }
        public string ImagemEntrada { get; set; }
        public string ImagemSaida { get; set; }
        public bool Alerta { get; set; }
        public string CorFundo { get; set; }
        /// <summary>
        /// True when either image is present; for example, an empty ImagemEntrada with a set
        /// ImagemSaida still gives true.
        /// </summary>
        public bool HasImage
        {
            get
            {
                return !string.IsNullOrEmpty(ImagemEntrada) || !string.IsNullOrEmpty(ImagemSaida);
            }
        }
    }
}
