using smres_patcher.Patches.Smali;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace smres_patcher.Patches
{
    /// <summary>
    /// Applies the script's smali operations in order to each file and rewrites it.
    /// </summary>
    class SmaliPatchParser : PatchParser
    {
        private readonly List<IPatchSmali> patchOperations = new List<IPatchSmali>();

        public SmaliPatchParser(string filePath): base(filePath)
        {
        }

        protected override void AddPatchOperation(string operationName, List<string> arguments)
        {
            IPatchSmali operation;

            try
            {
                switch (operationName.ToLower())
                {
                    case "method-code-injection":
                        bool before;
                        // Argument order: target method, "before" or "after", anchor text, then
                        // the code to inject.
                        switch (arguments[1].ToLower())
                        {
                            case "before":
                                before = true;
                                break;
                            case "after":
                                before = false;
                                break;
                            default:
                                throw new FormatException("Invalid insert position in method-code-injection: " + arguments[1]);
                        }
                        operation = new MethodCodeInjection(arguments[0], before, arguments[2], ConcatLastArguments(arguments, 3));
                        break;

                    case "methods-stub-call-with-result":
                        string returnType = arguments[0];
                        // The first argument is the return type; blanking it lets CleanArguments
                        // drop it from the method list.
                        arguments[0] = string.Empty;

                        operation = new MethodsStubCallWithResult(returnType, Utils.CleanArguments(arguments));
                        break;

                    case "methods-remove-call":
                        operation = new MethodsCallRemove(Utils.CleanArguments(arguments));
                        break;

                    case "method-modify-call-with-result":
                        operation = new MethodModifyCallWithResult(arguments[0], ConcatLastArguments(arguments, 1));
                        break;

                    case "text-replace":
                        operation = new TextReplace(arguments[0], ConcatLastArguments(arguments, 1));
                        break;

                    case "text-replace-regex":
                        operation = new TextReplaceRegex(arguments[0], ConcatLastArguments(arguments, 1));
                        break;

                    case "class-interface-remove":
                        operation = new ClassInterfaceRemove(arguments[0]);
                        break;

                    case "class-super-change":
                        // With no second argument the new superclass is java.lang.Object.
                        string newSuper = arguments.Count > 1 ? arguments[1] : "Ljava/lang/Object;";
                        operation = new ClassSuperChange(arguments[0], newSuper);
                        break;

                    case "class-interface-change":
                        operation = new ClassInterfaceChange(arguments[0], arguments.Count > 1 ? arguments[1] : null);
                        break;

                    case "method-call-modify":
                        operation = new MethodCallModify(arguments[0], ConcatLastArguments(arguments, 1));
                        break;

                    case "method-hook-before":
                        operation = new MethodHook(true, arguments[0], ConcatLastArguments(arguments, 1));
                        break;
                    case "method-hook-after":
                        operation = new MethodHook(false, arguments[0], ConcatLastArguments(arguments, 1));
                        break;

                    default:
                        throw new InvalidDataException("Unknown patch operation: " + operationName);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new InvalidDataException("Invalid argument count for " + operationName);
            }

            patchOperations.Add(operation);
        }

        public override void PatchFile(string smaliBasePath, string smaliPath, string backupDir)
        {
            int patchesApplied = 0;
            string fullPath = Path.Combine(smaliBasePath, smaliPath);
            List<SmaliLine> lines = new List<SmaliLine>();

            bool print = true;
            // Prints the file path before the first message only, so files with no changes log
            // nothing.
            LogOutput logOutput = new LogOutput((string message) =>
            {
                if (print)
                {
                    // print path once per file
                    string path = smaliPath + ":";
                    Console.WriteLine(path);
                    log.WriteLine(path);

                    print = false;
                }

                message = "    " + message;

                Console.WriteLine(message);
                log.WriteLine(message);
            });


            using (StreamReader sr = new StreamReader(fullPath, new UTF8Encoding(false)))
            {
                string currentLine;
                while ((currentLine = sr.ReadLine()) != null)
                {
                    SmaliLine line = new SmaliLine(currentLine);


                    // Annotation blocks are the worst
                    // this fix allow use the text-replace operation with annotations
                    if (line.annotationStart && !line.annotationEnd)
                    {
                        StringBuilder builder = new StringBuilder(line.line.Length + 128);

                        builder.AppendLine(line.line);
                        // read  until the end of the annotation block
                        while ((currentLine = sr.ReadLine()) != null)
                        {
                            SmaliLine temp = new SmaliLine(currentLine);
                            if (temp.annotationEnd)
                            {
                                // without break line
                                builder.Append(temp.line);
                                break;
                            }

                            builder.AppendLine(temp.line);
                        }

                        line.annotationEnd = true;
                        line.line = builder.ToString();
                        line.lineTrimed = line.line.Trim();
                    }


                    lines.Add(line);
                }
            }

            // Operations run in script order on the same list, so each sees the changes of the
            // ones before it.
            foreach (IPatchSmali operation in patchOperations)
            {
                patchesApplied += operation.Patch(lines, logOutput);
            }


            // Backup runs before the save below, so it copies the file as it was before patching;
            // files with no patches get no backup.
            if (backupDir != null && patchesApplied > 0)
            {
                BackupFile(backupDir, smaliPath, fullPath);
            }

            // save file
            using (StreamWriter sw = new StreamWriter(fullPath, false, new UTF8Encoding(false)))
            {
                sw.NewLine = Environment.NewLine;

                foreach (SmaliLine l in lines)
                {
                    // Lines set to null by a patch are deleted and not written.
                    if (l.line == null)
                    {
                        continue;
                    }

                    sw.WriteLine(l.line);
                }

                sw.Flush();
            }

            if (patchesApplied > 0)
            {
                Console.WriteLine(Environment.NewLine + patchesApplied + " patches applied!" + Environment.NewLine);
            }
        }
    }
}
