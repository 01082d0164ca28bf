using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Eldenia.Bugle.Agent
{
    public static class Extensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> sequence)
        {
            return sequence == null || !sequence.Any();
        }

        public static string PadCenter(this string s, int width)
        {
            return s.PadLeft((width + s.Length) / 2).PadRight(width);
        }

        public static string Beautify(this XmlDocument document)
        {
            using (var writer = new StringWriter())
            {
                using (var xml = new XmlTextWriter(writer) { Formatting = Formatting.Indented })
                {
                    document.WriteTo(xml);
                }

                return writer.ToString();
            }
        }
    }
}
