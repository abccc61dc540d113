using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace smres_patcher.Patches
{
    class Utils
    {
        static readonly char[] WILDCARDS = new char[] { '?', '*' };
        private const char WILDCARD_ONE_CHAR = '?';
        private const char WILDCARD_ZERO_OR_MORE_CHARS = '*';

        /// <summary>
        /// Non-exact matching, so only the parts set in the reference must match the call.
        /// </summary>
        public static bool IsValidMethodCall(JavaMethod reference, SmaliLine def)
        {
            return def.line != null && def.method != null
                && reference.Equals(def.method, false, true);
        }

        /// <summary>
        /// Tells whether the line is a ".method" line whose method matches the reference, compared
        /// as IsValidMethodCall compares calls.
        /// </summary>
        internal static bool IsValidMethodDefinition(JavaMethod reference, SmaliLine def)
        {
            return def.OPCode == SmaliOPCodes.MethodStart
                && reference.Equals(new JavaMethod(LastSubstringPart(def.lineTrimed)), false, true);
        }

        /// <summary>
        /// '*' becomes ".*" and '?' becomes "."; other text is escaped, e.g. "a*b?" gives "a.*b.".
        /// The match is not anchored.
        /// </summary>
        public static Regex BuildRegexFromWildcards(string wilcardPattern)
        {
            string[] split = wilcardPattern.Split(WILDCARDS);
            StringBuilder sb = new StringBuilder(wilcardPattern.Length * 2);
            int offset = 0;

            for (int i = 0; i < split.Length; i++)
            {
                // append the token between the wildcard
                sb.Append(Regex.Escape(split[i]));

                // replace the wilcard with a valid regex syntax
                offset = wilcardPattern.IndexOfAny(WILDCARDS, offset);
                // Split gives one more piece than there are wildcards, so the last piece finds no
                // wildcard and adds nothing.
                if (offset >= 0)
                {
                    char wilcard = wilcardPattern[offset];

                    switch (wilcard)
                    {
                        // Zero or Many times wildcard
                        case WILDCARD_ZERO_OR_MORE_CHARS:
                            sb.Append(".*");
                            break;

                        // One character wildcard
                        case WILDCARD_ONE_CHAR:
                            sb.Append(".");
                            break;
                    }

                    offset++; // next character
                }
            }

            return new Regex(sb.ToString(),
                RegexOptions.CultureInvariant
                | RegexOptions.Compiled // caching
                | RegexOptions.Singleline);
        }

        internal static string LastSubstringPart(string str)
        {
            int offset = str.LastIndexOfAny(new char[] { ' ', '\t' });
            if (offset < 0)
            {
                return str;
            }

            return str.Substring(offset + 1);
        }

        /// <summary>
        /// Finds the move-result that follows a call, skipping lines that are not code; any other
        /// instruction before it means there is no result, so null.
        /// </summary>
        internal static SmaliLine FindResultLine(List<SmaliLine> lines, int methodCallIndex)
        {
            for (int i = methodCallIndex + 1; i < lines.Count; i++)
            {
                if (lines[i].line != null)
                {
                    switch (lines[i].OPCode)
                    {
                        // valid line, but no useful
                        case SmaliOPCodes.Directive:
                        case SmaliOPCodes.Comment:
                        case SmaliOPCodes.EmptyLine:
                        case SmaliOPCodes.Label:
                        case SmaliOPCodes.Annotation:
                            continue;

                        case SmaliOPCodes.MoveResult:
                        case SmaliOPCodes.MoveResultWide:
                        case SmaliOPCodes.MoveResultObject:
                            return lines[i];

                        // directive or method invocation not expected
                        default:
                            return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Both arrays must be non-null unless they are the same reference; a single null throws.
        /// </summary>
        public static bool ArrayAreEquals(string[] a, string[] b)
        {
            if(a == b)
            {
                return true;
            }

            if(a.Length != b.Length)
            {
                return false;
            }

            for (int i = 0; i < a.Length; i++)
            {
                if(a[i] != b[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes a call line back from its changed method, keeping the opcode and registers
        /// before the comma that follows the "{...}" part.
        /// </summary>
        internal static void WriteMethodCall(SmaliLine call)
        {
            int comma = call.line.IndexOf(',', call.line.IndexOf('}'));

            call.line = call.line.Substring(0, comma + 1) + " " + call.method;
            call.ParseAgain();
        }

        // break-line multiple lines must not be present
        public static void SmaliLineExpandedHelper(List<SmaliLine> lines, ref int index)
        {
            SmaliLine sl = lines[index];

            if (sl.line != null && sl.line.IndexOf('\n') >= 0)
            {
                // starting from the 2nd line to last line
                string[] split = sl.line.Replace("\r\n", "\n").Split('\n');

                // first line is the same of the break-line line,
                // so doesn't need a new instance
                sl.line = split[0];

                // the number of new instances is the same as the split minus 1 
                SmaliLine[] newLines = new SmaliLine[split.Length - 1];

                if (newLines.Length > 0)
                {
                    for (int i = 0; i < newLines.Length; i++)
                    {
                        newLines[i] = new SmaliLine(split[i + 1]);
                    }

                    // add new lines to the instruction list (order is important)
                    lines.InsertRange(index + 1, newLines);

                    // ignore the new instances
                    index = index + newLines.Length;
                }
            }

            // The first line is parsed again because its text was replaced.
            sl.ParseAgain();
        }



        /// <summary>
        /// Inserts the code as new lines at index and returns how many lines were inserted.
        /// </summary>
        internal static int InsertCode(List<SmaliLine> lines, int index, string code)
        {
            int last = index;

            lines.Insert(index, new SmaliLine(code));
            SmaliLineExpandedHelper(lines, ref last);

            return last - index + 1;
        }

        /// <summary>
        /// Trims the list in place and returns its non-empty entries in order.
        /// </summary>
        public static string[] CleanArguments(List<string> arguments)
        {
            int fcount = 0;

            // remove all null instances or with length 0
            for (int i = arguments.Count - 1; i >= 0; i--)
            {
                arguments[i] = arguments[i].Trim();
                if (arguments[i].Length > 0)
                {
                    fcount++;
                }
            }

            int f = 0;
            string[] split = new string[fcount];

            // this should not fail because it's count-verified
            foreach (string currentArg in arguments)
            {
                if (currentArg.Length > 0)
                {
                    split[f++] = currentArg;
                }
            }

            return split;
        }
    }
}
