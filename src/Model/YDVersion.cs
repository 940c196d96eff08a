/*
 * Holds one Version string of up to 36 characters, which VersionRepository.GetVersion fills.
 */
using System;
using SQLite;

namespace BralaVex.Model
{
    public class YDVersion
    {

        [MaxLength(36)]
        [Column("Version")]
        public string Version { get; set; } 

    }
}
