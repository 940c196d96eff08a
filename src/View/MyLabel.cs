using Xamarin.Forms;

namespace BralaVex.View
{
    /// <summary>
    /// The label of the rows' Myanmar text.
    /// </summary>
    public class MyLabel : Label
    {
    }
}
