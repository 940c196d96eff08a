// Page tracking for an analytics service that cannot be had here: a stand-in that writes the
// page name to the app's log (standard output).
using System;

namespace BralaVex
{
    public static class FASCall
    {
        /// <summary>
        /// Records that a page was opened.
        /// </summary>
        public static void Track_App_Page(string pageName)
        {
            Console.WriteLine("track: " + pageName);
        }
    }
}
