/*
 * Reads the program's embedded resources by name: each read of an icon property builds a new Icon,
 * and each read of MousePlusJson copies the profile's bytes into a fresh array.
 */
using System.Drawing;
using System.IO;

namespace MousePlus.Properties
{
    /// <summary>
    /// The embedded resources: the tray icons (blank placeholder art) and the default profile.
    /// </summary>
    internal class Resources
    {
        private static Stream Open(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream(name);
        }

        internal static Icon MousePlus => new Icon(Open("MousePlus.ico"));

        internal static Icon Mouse => new Icon(Open("Mouse.ico"));

        internal static byte[] MousePlusJson
        {
            get
            {
                using (var stream = new MemoryStream())
                {
                    // Copying through a MemoryStream turns the resource stream into one complete
                    // byte array without needing its length first.
                    Open("MousePlus.json").CopyTo(stream);
                    return stream.ToArray();
                }
            }
        }
    }
}
