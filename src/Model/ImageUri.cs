/*
 * Holds a single image URI as a plain string, with no validation.
 */
namespace BralaVex.Model
{
   public class ImageUri
    {
        public string uri { get; set; } 
    }
}
