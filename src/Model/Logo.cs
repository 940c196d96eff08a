/*
 * One logo entry: a src path plus title and alt text; BusinessApiDTO shows the first entry's src.
 */
namespace BralaVex.Model
{
    public class Logo
    {
        public string src { get; set; }
        public string title { get; set; }
        public string alt { get; set; }
    }
}
