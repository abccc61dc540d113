using System.Collections.Generic;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Injects the code before or after the first line of each matching method whose text
    /// contains the anchor.
    /// </summary>
    class MethodCodeInjection : IPatchSmali
    {
        private readonly JavaMethod method;
        private readonly bool before;
        private readonly string anchor, code;

        public MethodCodeInjection(string method, bool before, string anchor, string code)
        {
            this.method = new JavaMethod(method);
            this.before = before;
            this.anchor = anchor.Trim();
            this.code = code;
        }

        public int Patch(List<SmaliLine> lines, LogOutput log)
        {
            int patches = 0;

            for (int i = 0; i < lines.Count; i++)
            {
                if (!Utils.IsValidMethodDefinition(method, lines[i]))
                {
                    continue;
                }

                bool found = false;
                for (int j = i + 1; j < lines.Count && lines[j].OPCode != SmaliOPCodes.MethodEnd; j++)
                {
                    if (lines[j].line != null && lines[j].lineTrimed.Contains(anchor))
                    {
                        log("Code injected " + (before ? "before: " : "after: ") + lines[j].lineTrimed);
                        Utils.InsertCode(lines, before ? j : j + 1, code);
                        patches++;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    log("Anchor not found: " + anchor + " in " + lines[i].lineTrimed);
                }
            }

            return patches;
        }
    }
}
