using System.Text.RegularExpressions;

namespace App.Escola.Class
{
    /// <summary>
    /// Class para validar name de usuario.
    /// </summary>
    public class IsNameValid
    {
        // Define os caracteres aceitáveis no name do usuario (a-z,A-Z, letras acentuadas, espaço e ponto)
        public const string regex = @"^[a-zA-ZãáàâäéèêëíìïõóòôöúùüçÃÁÀÂÄÉÈÊËÍÌÏÕÓÒÔÖÚÙÜÇ \.]{0,100}$";
        public const int max = 100;
        /// <summary>
        /// The length is checked before the regex, so the regex's upper bound of 100 agrees with
        /// max.
        /// </summary>
        public const int min = 5;

        /// <summary>
        /// Verifica se o name segue uma regex.
        /// </summary>
        /// <param name="name">name</param>
        /// <returns>retorna uma mensagem de erro, caso case contrario retorna "".</returns>
        public static string Check(string name, string dado)
        {
            if (string.IsNullOrEmpty(name))
                return "Preencha o " + dado + ".";

            if (name.Length > max || name.Length < min)
                return string.Format("{0} deve conter entre {1} e {2} caracteres.", dado, min, max);

            // Only letters, accented letters, spaces and dots are allowed.
            if (Regex.Match(name, regex).Success)
                return string.Empty;

            return dado + " inválido, não use números ou caracteres especiais.";
        }
    }
}
