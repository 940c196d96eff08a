using SQLite;

namespace BralaVex.Model
{
    /// <summary>
    /// Local table of categories, filled from the directory service; Is_Favourite is 1 for a
    /// favourite.
    /// </summary>
    [Table("Categories")]
    public class Categories
    {
        [PrimaryKey]
        [MaxLength(36)]
        [Column("Category_ID")]
        public string Category_ID { get; set; }

        [MaxLength(500)]
        [Column("Name")]
        public string Name { get; set; }

        [MaxLength(500)]
        [Column("Name_Myanmar")]
        public string Name_Myanmar { get; set; }

        [MaxLength(500)]
        [Column("Name_Myanmar3")]
        public string Name_Myanmar3 { get; set; }

        [MaxLength(255)]
        [Column("Heading")]
        public string Heading { get; set; }

        [Column("Is_Favourite")]
        public int Is_Favourite { get; set; }

        /// <summary>
        /// The star icon of the row: selected for a favourite, else the outline.
        /// </summary>
        public string IsFavouriteVisible
        {
            get
            {
                if (Is_Favourite == 1)
                {
                    return "star_selected.png";
                }
                else
                {
                    return "star_outline.png";
                }
            }
        }
    }
}
