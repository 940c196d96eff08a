/*
 * Text and Value pair for a business's extra category, both plain strings.
 */
namespace BralaVex.Model
{
    public class OtherBusinessCategory
    {
        public string Text { get; set; }
        public string Value { get; set; }

    }
}
