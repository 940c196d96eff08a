/*
 * Column-mapped feedback record of name, emails, remark and user platform, all strings; remark
 * allows 1000 characters, emails and name 255, and platform 50.
 */
using SQLite;

namespace BralaVex.Model
{
    public class FeedbackInfo
    {
        [MaxLength(255)]
        [Column("name")]
        public string name { get; set; }

      
        [MaxLength(255)]
        [Column("emails")]
        public string emails { get; set; }

        [MaxLength(1000)]
        [Column("remark")]
        public string remark { get; set; }

        [MaxLength(50)]
        [Column("user_platform")]
        public string user_platform { get; set; }

    }
}
