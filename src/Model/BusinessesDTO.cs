/*
 * Row type for the local BusinessesDTO table, one row per business keyed by Business_ID. It
 * flattens the API shape: values that BusinessApiDTO holds as lists are kept here as single
 * strings, with columns up to 4000 wide. Four get-only properties derive display values from those
 * strings, each testing only for null or empty, so their rules are looser than the list-based
 * checks in BusinessApiDTO.
 */
using SQLite;

namespace BralaVex.Model
{
    [Table("BusinessesDTO")]
    public class BusinessesDTO 
    {
        /// <summary>
        /// As the primary key, Business_ID must be unique; a plain insert of an ID that is already
        /// stored fails with a constraint error.
        /// </summary>
        [PrimaryKey]
        [Column("Business_ID")]
        public int Business_ID { get; set; }

        [MaxLength(500)]
        [Column("Name")]
        public string Name { get; set; }

        [MaxLength(500)]
        [Column("Name_Myanmar")]
        public string Name_Myanmar { get; set; }

        [MaxLength(500)]
        [Column("Name_Myanmar3")]
        public string Name_Myanmar3 { get; set; }

        [MaxLength(500)]
        [Column("Phones")]
        public string Phones { get; set; }

        [MaxLength(1000)]
        [Column("Emails")]
        public string Emails { get; set; }

        [MaxLength(1000)]
        [Column("Address")]
        public string Address { get; set; }

        [MaxLength(36)]
        [Column("Township_ID")]
        public string Township_ID { get; set; }

        [MaxLength(255)]
        [Column("Township")]
        public string Township { get; set; }

        [Column("Points")]
        public decimal Points { get; set; }

        [MaxLength(4000)]
        [Column("BusinessProfile")]
        public string BusinessProfile { get; set; }

        [MaxLength(1000)]
        [Column("Website")]
        public string Website { get; set; }

        [MaxLength(1000)]
        [Column("Logo")]
        public string Logo { get; set; }

        [MaxLength(1000)]
        [Column("SocialProfile")]
        public string SocialProfile { get; set; }

        [MaxLength(4000)]
        [Column("ProductService")]
        public string ProductService { get; set; }

        [MaxLength(4000)]
        [Column("Specialization")]
        public string Specialization { get; set; }

        [MaxLength(4000)]
        [Column("GoogleMap")]
        public string GoogleMap { get; set; }

        [MaxLength(4000)]
        [Column("WorkingHour")]
        public string WorkingHour { get; set; }

        [MaxLength(2000)]
        [Column("VideoLink")]
        public string VideoLink { get; set; }

        [MaxLength(4000)]
        [Column("Photos")]
        public string Photos { get; set; }

        [MaxLength(500)]
        [Column("CatName")]
        public string CatName { get; set; }

        [MaxLength(500)]
        [Column("CatNameMyanmar")]
        public string CatNameMyanmar { get; set; }

        [MaxLength(500)]
        [Column("CatNameMyanmar3")]
        public string CatNameMyanmar3 { get; set; }

        public string IsDefaultLogoVisible
        {
            get {
                // Returns the stored Logo text unchanged when it is non-empty; for example, ""
                // gives "guide_logo.jpg".
                if (!string.IsNullOrEmpty(Logo))
                {
                    return Logo;
                }else {

                    return "guide_logo.jpg";
                }
               

            }
            
            
        }

        public string IsWebSiteVisible
        {
            get
            {
                if (!string.IsNullOrEmpty(Website))
                {

                    return "True";
                }else {

                    return "False";
                }
            }
        }
        public string IsFacebookVisible
        {
            get
            {
                // No Facebook check is made here: any non-empty SocialProfile text gives "True",
                // even if it points elsewhere.
                if (!string.IsNullOrEmpty(SocialProfile))
                {

                    return "True";
                }
                else
                {

                    return "False";
                }
            }
        }
        public string IsEmailVisible
        {
            get {
                // Whitespace-only Emails still counts as present, since only null and empty are
                // rejected.
                if (!string.IsNullOrEmpty(Emails)){
                    
                    return "True";
                }else {

                    return "False";
                }
            }
        }

        
    }
}
