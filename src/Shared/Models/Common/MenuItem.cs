/*
 * Persists one named menu entry as a SQLite row with an auto-incremented key.
 */
using SQLite;

namespace Shared.Models.Common
{
    public class MenuItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
