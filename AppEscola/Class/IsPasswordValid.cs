namespace App.Escola.Class
{
    public class IsPasswordValid
    {
        // entre 6 e 50 caracteres, com maiúscula, minúscula e pelo menos um número ou símbolo
        public const string regex = @"(?=^.{6,50}$)((?=.*\d)|(?=.*\W+))(?![.\n])(?=.*[A-Z])(?=.*[a-z]).*$";
        public const int min = 6;
        public const int max = 50;

        /// <summary>
        /// Only presence and a length of 6 to 50 are checked here, and an empty result means valid.
        /// </summary>
        public static string Check(string password)
        {
            if (string.IsNullOrEmpty(password))
                return "Preencha a senha.";

            if (password.Length > max || password.Length < min)
                return string.Format("Senha inválida, use entre {0} e {1} caracteres.", min, max);

            return string.Empty;
        }
    }
}
