using System.Collections.Generic;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Makes the ".super" line naming the old class name the new one, and points the
    /// invoke-super and invoke-direct calls on the old class (such as the constructor's "&lt;init&gt;"
    /// call) at the new class.
    /// </summary>
    class ClassSuperChange : ClassInterfaceChange
    {
        public ClassSuperChange(string oldSuper, string newSuper): base(".super", oldSuper, newSuper)
        {
        }

        public override int Patch(List<SmaliLine> lines, LogOutput log)
        {
            int patches = base.Patch(lines, log);

            foreach (SmaliLine line in lines)
            {
                switch (line.OPCode)
                {
                    case SmaliOPCodes.InvokeSuper:
                    case SmaliOPCodes.InvokeDirect:
                    case SmaliOPCodes.InvokeSuper_Range:
                    case SmaliOPCodes.InvokeDirect_Range:
                        if (line.method.jClass == type)
                        {
                            string oldLine = line.lineTrimed;

                            line.method.jClass = newType;
                            Utils.WriteMethodCall(line);
                            log("Method call modified: " + oldLine + " => " + line.lineTrimed);
                            patches++;
                        }
                        break;
                }
            }

            return patches;
        }
    }
}
