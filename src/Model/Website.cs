/*
 * Type and URL text for one website; BusinessApiDTO checks only the first entry's URL.
 */
using System;

namespace BralaVex.Model
{
    public class Website
    {
        public string Type { get; set; }
        public string URL { get; set; }
    }
}
