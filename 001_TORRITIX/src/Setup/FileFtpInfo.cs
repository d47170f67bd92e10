/*
 * Holds the values Download parses from one line of an FTP directory listing: the name, size, kind
 * flags, owner details and modification time.
 */
using System;

namespace TORRITIX.Setup
{
    public class FileFtpInfo
    {
        public string Name { get; set; }
        public int Size { get; set; }
        public string Permissions { get; set; }
        public int Iondes { get; set; }
        public bool IsDirectory { get; set; }
        public bool IsFile { get; set; }
        public DateTime LastModified { get; set; }
        public string User { get; set; }
        public int Owner { get; set; }
    }
}
