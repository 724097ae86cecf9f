/*
 * Describes a student row in the Alunos table, keyed by a string Id. Its photos live in the
 * FotoApp and FotoThumb tables, which AlunoRepository.DeleteAll drops along with this one.
 */
using SQLite;
using System;

namespace App.Escola.Model
{
    [Table("Alunos")]
    public class Aluno
    {
        /// <summary>
        /// As the primary key, Id is what Update and Delete in AlunoRepository match on, so SQLite
        /// rejects a second insert with the same Id.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        public string IdInstituicao { get; set; }
        public string NomeInstituicao { get; set; }
        public string Turma { get; set; }
        public string Matricula { get; set; }
        public string CPF { get; set; }
        public string Nome { get; set; }
        public string NomeSocial { get; set; }
        public DateTime Nascimento { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public bool Fotografia { get; set; }
        public string Perfil { get; set; }
        public string CodigoUso { get; set; }
        public string Versao { get; set; }        
        public bool MensagensNovas { get; set; }
        public string DNE { get; set; }
        public bool Pago { get; set; }
    }
}
