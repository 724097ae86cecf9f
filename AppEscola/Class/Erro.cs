namespace App.Escola.Class
{
    /// <summary>
    /// Erro da validação do modelo.
    /// </summary>
    public class Erro
    {
        /// <summary>
        /// Message shown to the user for a failed validation.
        /// </summary>
        public string mensagem { get; set; }
        /// <summary>
        /// Name of the model attribute the message refers to.
        /// </summary>
        public string atributo { get; set; }
    }
}
