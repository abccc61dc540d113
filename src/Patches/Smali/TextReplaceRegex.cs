using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Replaces the matches of a regular expression in every line; "$1"-style groups may be used
    /// in the replacement. With no replacement the matched text is removed.
    /// </summary>
    class TextReplaceRegex : IPatchSmali
    {
        private readonly Regex regex;
        private readonly string replacement;

        public TextReplaceRegex(string pattern, string replacement): this(new Regex(pattern), replacement)
        {
        }

        protected TextReplaceRegex(Regex regex, string replacement)
        {
            this.regex = regex;
            this.replacement = replacement ?? string.Empty;
        }

        public int Patch(List<SmaliLine> lines, LogOutput log)
        {
            int patches = 0;

            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].line != null && regex.IsMatch(lines[i].line))
                {
                    log("Text replaced: " + lines[i].lineTrimed);

                    lines[i].line = regex.Replace(lines[i].line, replacement);
                    // a replacement with line breaks becomes several lines; i moves past them
                    Utils.SmaliLineExpandedHelper(lines, ref i);
                    patches++;
                }
            }

            return patches;
        }
    }
}
