using System.Collections.Generic;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Points each call to the method at the new method, keeping its opcode and registers: the
    /// parts set in the new reference replace the call's.
    /// </summary>
    class MethodCallModify : IPatchSmali
    {
        private readonly JavaMethod method, newMethod;

        public MethodCallModify(string method, string newMethod)
        {
            this.method = new JavaMethod(method);
            this.newMethod = new JavaMethod(newMethod);
        }

        public int Patch(List<SmaliLine> lines, LogOutput log)
        {
            int patches = 0;

            foreach (SmaliLine line in lines)
            {
                if (Utils.IsValidMethodCall(method, line))
                {
                    string oldLine = line.lineTrimed;
                    JavaMethod called = line.method;

                    if (newMethod.jClass != null) called.jClass = newMethod.jClass;
                    if (newMethod.jName != null) called.jName = newMethod.jName;
                    if (newMethod.jArguments != null) called.jArguments = newMethod.jArguments;
                    if (newMethod.jReturn != null) called.jReturn = newMethod.jReturn;

                    Utils.WriteMethodCall(line);
                    log("Method call modified: " + oldLine + " => " + line.lineTrimed);
                    patches++;
                }
            }

            return patches;
        }
    }
}
