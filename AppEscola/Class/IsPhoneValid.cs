/*
 * Validates a phone number after removing only parentheses. It needs 10 to 12 digits, with a
 * nonzero first digit and a third digit from 2 to 9. Spaces or dashes fail, and dado names the
 * field in errors.
 */
using System.Text.RegularExpressions;

namespace App.Escola.Class
{
    public class IsPhoneValid
    {
        public const string regex = @"^[1-9]{1}[0-9]{1}[2-9]{1}[0-9]{7,9}$";

        public static string Check(string phone, string dado = "")
        {
            if (phone == null)
                return "Preencha o " + dado + ".";

            phone = phone.Replace("(", string.Empty).Replace(")", "");

            if (string.IsNullOrEmpty(phone))
                return "Preencha o " + dado + ".";

            if (!Regex.Match(phone, regex).Success)
                return dado + " inválido, não use letras ou caracteres especiais.";

            return string.Empty;
        }
    }
}
