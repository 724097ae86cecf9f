/*
 * Stores one photo as text under a string key in the FotosApp table.
 */
using SQLite;

namespace App.Escola.Model
{
    [Table("FotosApp")]
    public class FotoApp
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Foto { get; set; }
    }
}
