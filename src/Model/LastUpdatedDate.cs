/*
 * Table row keyed by LastUpdatedDateID that holds a total count, an update date stored as text, an
 * updated count and an integer update type. BaseRepository creates this table when it is
 * constructed.
 */
using SQLite;

namespace BralaVex.Model
{
    [Table("LastUpdatedDate")]
    public class LastUpdatedDate
    {
        [PrimaryKey]
        [Column("LastUpdatedDateID")]
        public int LastUpdatedDateID { get; set; }

        [Column("TotalCount")]
        public int TotalCount { get; set; }

        [Column("UpdatedDate")]
        public string UpdatedDate { get; set; }

        [Column("UpdatedCount")]
        public int UpdatedCount { get; set; }

        [Column("UpdatedType")]
        public int UpdatedType { get; set; }
    }
}
