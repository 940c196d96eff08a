/*
 * Plain holder of four display strings: a logo, the CodeEng and CodeMM texts and an image.
 */
namespace BralaVex.Model
{
   public class EmergancyClass
    {
        public string Logo { get; set; }
        public string CodeEng { get; set; }
        public string CodeMM { get; set; }
        public string Img { get; set; }
    }
}
