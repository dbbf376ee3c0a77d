using System.Collections.Generic;
using System.Text;

namespace Selroro.Server.Utils
{
    public class StringWrapper
    {
        /// <summary>
        /// The text broken into lines of at most width characters, joined by '\n'. By word breaks at spaces
        /// (a word longer than a line is cut); by char (East Asian text) cuts every width characters.
        /// </summary>
        public string Wrap(string text, int width, bool byWord = true)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            var lines = new List<string>();
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                if (!byWord)
                {
                    for (int i = 0; i < paragraph.Length; i += width)
                    {
                        lines.Add(paragraph.Substring(i, System.Math.Min(width, paragraph.Length - i)));
                    }
                    if (paragraph.Length == 0) lines.Add(string.Empty);
                    continue;
                }

                var line = new StringBuilder();
                foreach (var word in paragraph.Split(' '))
                {
                    var rest = word;
                    if (line.Length > 0 && line.Length + 1 + rest.Length > width)
                    {
                        lines.Add(line.ToString());
                        line.Clear();
                    }
                    while (rest.Length > width)
                    {
                        lines.Add(rest.Substring(0, width));
                        rest = rest.Substring(width);
                    }
                    if (line.Length > 0) line.Append(' ');
                    line.Append(rest);
                }
                lines.Add(line.ToString());
            }

            return string.Join("\n", lines);
        }
    }
}
