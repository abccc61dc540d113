using System;
using System.Collections.Generic;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Adds the code to each matching method: before, at the start of its body so it runs first;
    /// after, before each return so it runs last on each way out.
    /// </summary>
    class MethodHook : IPatchSmali
    {
        private readonly bool before;
        private readonly JavaMethod method;
        private readonly string code;

        public MethodHook(bool before, string method, string code)
        {
            this.before = before;
            this.method = new JavaMethod(method);
            this.code = code;
        }

        public int Patch(List<SmaliLine> lines, LogOutput log)
        {
            int patches = 0;
            StringComparison comp = StringComparison.OrdinalIgnoreCase;

            for (int i = 0; i < lines.Count; i++)
            {
                if (!Utils.IsValidMethodDefinition(method, lines[i]))
                {
                    continue;
                }

                for (int j = i + 1; j < lines.Count && lines[j].OPCode != SmaliOPCodes.MethodEnd; j++)
                {
                    if (lines[j].line == null)
                    {
                        continue;
                    }

                    if (before && (lines[j].lineTrimed.StartsWith(".registers", comp) || lines[j].lineTrimed.StartsWith(".locals", comp)))
                    {
                        log("Hook added at the start of: " + lines[i].lineTrimed);
                        Utils.InsertCode(lines, j + 1, code);
                        patches++;
                        break;
                    }

                    if (!before && lines[j].lineTrimed.StartsWith("return", comp))
                    {
                        log("Hook added before: " + lines[j].lineTrimed + " in " + lines[i].lineTrimed);
                        // skip the inserted lines, so j stays on the return
                        j += Utils.InsertCode(lines, j, code);
                        patches++;
                    }
                }
            }

            return patches;
        }
    }
}
