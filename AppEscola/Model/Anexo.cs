/*
 * Describes an attachment row in the Anexos table, tied to its message through IdMensagem, which
 * AnexoRepository.List filters on.
 */
using SQLite;
using System;

namespace App.Escola.Model
{
    [Table("Anexos")]
    public class Anexo
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid IdMensagem { get; set; }
        public string Tipo { get; set; }
        public string Descricao { get; set; }
        public string Arquivo { get; set; }
    }
}
