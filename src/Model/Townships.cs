using SQLite;

namespace BralaVex.Model
{
    /// <summary>
    /// Local table of townships, each in one division.
    /// </summary>
    [Table("Townships")]
    public class Townships
    {
        [PrimaryKey]
        [MaxLength(36)]
        [Column("Township_ID")]
        public string Township_ID { get; set; }

        [MaxLength(36)]
        [Column("Division_ID")]
        public string Division_ID { get; set; }

        [MaxLength(255)]
        [Column("Name")]
        public string Name { get; set; }
    }
}
