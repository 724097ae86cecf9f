/*
 * Treats an address as valid when System.Net.Mail.MailAddress can construct it; any exception
 * returns the fixed error message.
 */
namespace App.Escola.Class
{
    public class IsEmailValid
    {
        public static string Check(string emailaddress)
        {
            try
            {
                System.Net.Mail.MailAddress address = new System.Net.Mail.MailAddress(emailaddress);
                return string.Empty;
            }
            catch
            {
                return "Email inválido.";
            }
        }
    }
}
