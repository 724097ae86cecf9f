/*
 * Describes a message row in the Mensagens table, and in MensagemRetorno the same message fields
 * together with its attachment list.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace App.Escola.Model
{
    [Table("Mensagens")]
    public class Mensagem
    {
        /// <summary>
        /// The local auto-increment Key is the primary key, while Id is the message Guid that
        /// repository lookups pair with IdAluno.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Key { get; set; }
        public Guid Id { get; set; }
        public string IdAluno { get; set; }
        public string Tipo { get; set; }
        public string Assunto { get; set; }
        public string Texto { get; set; }
        public DateTime DataHora { get; set; }
        public string TipoRemetente { get; set; }
        public int Leituras { get; set; }
        public bool Lido { get; set; }
        public bool Anexo { get; set; }
    }

    /// <summary>
    /// Has no Key and no Table attribute, so it is not stored as is; its Anexos list holds the
    /// Anexo rows for the message.
    /// </summary>
    public class MensagemRetorno
    {
        public Guid Id { get; set; }
        public string IdAluno { get; set; }
        public string Tipo { get; set; }
        public string Assunto { get; set; }
        public string Texto { get; set; }
        public DateTime DataHora { get; set; }
        public string TipoRemetente { get; set; }
        public int Leituras { get; set; }
        public bool Lido { get; set; }
        public bool Anexo { get; set; }
        public List<Anexo> Anexos { get; set; }
    }

}
