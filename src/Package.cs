/*
 * Pairs a display name with a file name. ToString returns the display name, so wherever a Package
 * is turned into text, that name appears.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace DormeZa
{
    public class Package
    {
        public Package(string friendlyName, string fileName)
        {
            this.FriendlyName = friendlyName;

            this.FileName = fileName;
        }

        public string FriendlyName { get; private set; }

        public string FileName { get; private set; }

        public override string ToString()
        {
            return FriendlyName;
        }
    }
}
