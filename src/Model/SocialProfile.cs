/*
 * Type and URL text for one social link; BusinessApiDTO checks only the first entry's URL for
 * Facebook.
 */
using System;

namespace BralaVex.Model
{
    public class SocialProfile
    {
        public string Type { get; set; }
        public string URL { get; set; }
    }
}
