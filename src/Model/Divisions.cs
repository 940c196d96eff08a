/*
 * Maps the local Divisions table for sqlite-net, with one row per division keyed by Division_ID
 * and holding its name.
 */
using SQLite;

namespace BralaVex.Model
{
    /// <summary>
    /// Local table of divisions (regions).
    /// </summary>
    [Table("Divisions")]
    public class Divisions
    {
        [PrimaryKey]
        [MaxLength(36)]
        [Column("Division_ID")]
        public string Division_ID { get; set; }

        [MaxLength(255)]
        [Column("Name")]
        public string Name { get; set; }
    }
}
