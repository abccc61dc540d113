using System.Collections.Generic;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Replaces each call to the method that has a move-result line by the code; the move-result
    /// line stays, so it takes the result of the code's last call.
    /// </summary>
    class MethodModifyCallWithResult : IPatchSmali
    {
        private readonly JavaMethod method;
        private readonly string code;

        public MethodModifyCallWithResult(string method, string code)
        {
            this.method = new JavaMethod(method);
            this.code = code;
        }

        public int Patch(List<SmaliLine> lines, LogOutput log)
        {
            int patches = 0;

            for (int i = 0; i < lines.Count; i++)
            {
                if (Utils.IsValidMethodCall(method, lines[i]) && Utils.FindResultLine(lines, i) != null)
                {
                    log("Method call replaced: " + lines[i].lineTrimed);

                    lines[i].line = code;
                    // the code may have several lines; i moves past them
                    Utils.SmaliLineExpandedHelper(lines, ref i);
                    patches++;
                }
            }

            return patches;
        }
    }
}
