using System;
using System.Collections.Generic;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Makes the ".implements" line naming the interface name the new type; with no new type the
    /// line is deleted.
    /// </summary>
    class ClassInterfaceChange : IPatchSmali
    {
        private readonly string directive;
        protected readonly string type, newType;

        public ClassInterfaceChange(string type, string newType): this(".implements", type, newType)
        {
        }

        /// <summary>
        /// Changes the type named last on the directive's lines.
        /// </summary>
        protected ClassInterfaceChange(string directive, string type, string newType)
        {
            this.directive = directive;
            this.type = type.Trim();
            this.newType = newType?.Trim();
        }

        public virtual int Patch(List<SmaliLine> lines, LogOutput log)
        {
            int patches = 0;

            foreach (SmaliLine line in lines)
            {
                if (line.OPCode == SmaliOPCodes.Directive
                    && line.lineTrimed.StartsWith(directive + " ", StringComparison.OrdinalIgnoreCase)
                    && Utils.LastSubstringPart(line.lineTrimed) == type)
                {
                    if (newType == null)
                    {
                        log("Line removed: " + line.lineTrimed);
                        line.line = null;
                    }
                    else
                    {
                        line.line = line.line.Substring(0, line.line.LastIndexOf(type)) + newType;
                        log("Line changed: " + directive + " " + type + " => " + newType);
                    }

                    line.ParseAgain();
                    patches++;
                }
            }

            return patches;
        }
    }
}
