/*
 * Declares a contract with one parameterless method that returns a boolean.
 */
namespace App.Escola.Interface
{
    public interface INotificationsInterface
    {
        bool RegisteredForNotifications();
    }
}
