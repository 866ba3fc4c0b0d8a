// Stand-in for the Live2D SDK, made for this project: only what the project's scripts call.

using System.Collections.Generic;
using System.IO;

namespace live2d
{
    // Text of our .moc and of .mtn: entries NAME=value, one a line; empty lines and '#' lines are skipped.
    internal static class Entries
    {
        internal static IEnumerable<KeyValuePair<string, string>> Read(byte[] buf)
        {
            StreamReader reader = new StreamReader(new MemoryStream(buf));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || eq < 0) continue;
                yield return new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }
    }

    public static class Live2D
    {
        // The SDK sets itself up here; the stand-in has nothing to set up.
        public static void init()
        {
        }
    }
}
