/*
 * Declares a contract that takes a file name and bytes, returning a string.
 */
namespace App.Escola.Interface
{
    public interface IFileSave
    {
        string Save(string filename, byte[] bytes);
    }
}
