/*
 * Declares a contract that maps a DBName string to a returned string.
 */
namespace App.Escola.Interface
{
    public interface IPath
    {
        string GetPath(string DBName);
    }
}
