using SQLite;

namespace BralaVex.Model
{
    /// <summary>
    /// Links a business to a category; Main is 1 for the business's main category.
    /// </summary>
    [Table("BusinessCategory")]
    public class BusinessCategory
    {
        [Column("Business_ID")]
        public int Business_ID { get; set; }

        [MaxLength(36)]
        [Column("Category_ID")]
        public string Category_ID { get; set; }

        [Column("Main")]
        public int Main { get; set; }
    }
}
