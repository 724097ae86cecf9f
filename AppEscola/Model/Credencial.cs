/*
 * Holds a user's registration data; unlike the model types with a Table attribute, no repository
 * here stores it in the local database.
 */
using System;

namespace App.Escola.Model
{
    public class Credencial
    {
        public Guid Id { get; set; }
        public string Nome { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public bool PushNotification { get; set; }
        public DateTimeOffset Cadastro { get; set; }
        public bool Ativo { get; set; }
        public string Sistema { get; set; }
    }
}
