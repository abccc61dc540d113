using System.Collections.Generic;

namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Writes one message of a patch to the console and the log.
    /// </summary>
    delegate void LogOutput(string message);

    /// <summary>
    /// One operation of a smali patch script.
    /// </summary>
    interface IPatchSmali
    {
        /// <summary>
        /// Changes the lines of one file and returns how many patches were applied.
        /// </summary>
        int Patch(List<SmaliLine> lines, LogOutput log);
    }
}
