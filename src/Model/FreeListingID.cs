/*
 * Wraps one integer id and nothing else; it has no logic.
 */
namespace BralaVex.Model
{
    public class FreeListingID
    {
        
           public int id { get; set; }
        
    }
}
