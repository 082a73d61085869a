using System.Drawing;
using System.IO;

namespace alvonia.Properties
{
    /// <summary>The add-in's resources embedded in the assembly: its art, and the ribbon XML Ribbon1 reads.</summary>
    internal static class Resources
    {
        internal static byte[] Logo => Read("alvonia.Logo.ico").ToArray();

        internal static Image loading => Image.FromStream(Read("alvonia.loading.png"));

        internal static MemoryStream Read(string name)
        {
            var copy = new MemoryStream();
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
                stream.CopyTo(copy);
            copy.Position = 0;
            return copy;
        }
    }
}
