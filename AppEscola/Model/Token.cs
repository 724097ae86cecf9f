/*
 * Holds an access token string, its expiry time and an Id.
 */
using System;

namespace App.Escola.Model
{
    public class Token
    {
        public string Access_Token { get; set; }
        public DateTimeOffset Expires { get; set; }
        public string Id { get; set; }
    }
}
