using System.Collections.Generic;
using System.IO;

namespace smres_patcher.Patches
{
    /// <summary>
    /// Applies the script's text operations in order to each xml file and rewrites it, as
    /// SmaliPatchParser does for smali files.
    /// </summary>
    class XmlPatchParser : SmaliPatchParser
    {
        public XmlPatchParser(string filePath): base(filePath)
        {
        }

        protected override void AddPatchOperation(string operationName, List<string> arguments)
        {
            switch (operationName.ToLower())
            {
                case "text-replace":
                case "text-replace-regex":
                    base.AddPatchOperation(operationName, arguments);
                    break;

                default:
                    throw new InvalidDataException("Unknown patch operation: " + operationName);
            }
        }
    }
}
