/*
 * Stores a thumbnail photo as text under a string key in the FotosThumb table.
 */
using SQLite;
using Xamarin.Forms;

namespace App.Escola.Model
{
    [Table("FotosThumb")]
    public class FotoThumb
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string Foto { get; set; }
    }
}
