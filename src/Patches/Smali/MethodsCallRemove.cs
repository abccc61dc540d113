using System.Collections.Generic;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Deletes every call to one of the methods, with its move-result line when it has one.
    /// </summary>
    class MethodsCallRemove : IPatchSmali
    {
        private readonly JavaMethod[] methods;

        public MethodsCallRemove(string[] methods)
        {
            this.methods = new JavaMethod[methods.Length];
            for (int i = 0; i < methods.Length; i++)
            {
                this.methods[i] = new JavaMethod(methods[i]);
            }
        }

        public int Patch(List<SmaliLine> lines, LogOutput log)
        {
            int patches = 0;

            for (int i = 0; i < lines.Count; i++)
            {
                foreach (JavaMethod method in methods)
                {
                    if (Utils.IsValidMethodCall(method, lines[i]))
                    {
                        // The result line is looked up before the call is deleted.
                        SmaliLine result = Utils.FindResultLine(lines, i);
                        string message = "Method call removed: " + lines[i].lineTrimed;

                        lines[i].line = null;
                        lines[i].ParseAgain();

                        if (result != null)
                        {
                            message += ", " + PatchResult(result);
                        }

                        log(message);
                        patches++;
                        break;
                    }
                }
            }

            return patches;
        }

        /// <summary>
        /// Deletes the move-result line of a removed call and returns what was done for the log.
        /// </summary>
        protected virtual string PatchResult(SmaliLine result)
        {
            string message = "result removed: " + result.lineTrimed;

            result.line = null;
            result.ParseAgain();

            return message;
        }
    }
}
