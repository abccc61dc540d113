using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace smres_patcher.Patches
{
    /// <summary>
    /// Reads a patch script at construction: a "[name]" line starts an operation, and the lines
    /// after it are its arguments until the next header. Creates "&lt;script&gt;.yml" as the log.
    /// </summary>
    abstract class PatchParser: IDisposable
    {
        protected readonly StreamWriter log;

        public PatchParser(string filePath)
        {
            using (StreamReader srp = new StreamReader(filePath))
            {
                string currentPatchMode = null;
                List<string> currentPatchArguments = new List<string>();

                while (!srp.EndOfStream)
                {
                    string line = srp.ReadLine();
                    string lineTrimed = line.Trim();

                    // Lines starting with ':' are comments in the script and are never kept as
                    // arguments.
                    if (lineTrimed.Length > 0 && lineTrimed[0] == ':')
                    {
                        continue;
                    }

                    if (lineTrimed.Length > 0 && lineTrimed[0] == '[')
                    {
                        int end = lineTrimed.IndexOf(']');
                        if (end < 0)
                        {
                            throw new FormatException("Syntax error: " + line);
                        }

                        if (currentPatchMode != null)
                        {
                            // Each operation is added when the next header appears, since its
                            // arguments end there; the list is cleared and reused.
                            AddPatchOperation(currentPatchMode, currentPatchArguments);
                            currentPatchArguments.Clear();
                        }

                        currentPatchMode = lineTrimed.Substring(1, end - 1);
                        continue;
                    }

                    if (currentPatchMode == null)
                    {
                        if (lineTrimed.Length >= 1)
                        {
                            // Text before the first header has no operation to belong to; blank
                            // lines there are ignored.
                            throw new FormatException("Expecting patcher operation found: " + line);
                        }

                        continue;
                    }

                    // The line is kept untrimmed, so injected code keeps its indentation; blank
                    // lines also count as arguments.
                    currentPatchArguments.Add(line);
                }

                // apply the last operation if this incomplete
                if (currentPatchMode != null)
                {
                    AddPatchOperation(currentPatchMode, currentPatchArguments);
                }
            }

            // FileShare.ReadWrite lets the log be read while the tool still writes it.
            this.log = new StreamWriter(new FileStream(filePath + ".yml", FileMode.Create, FileAccess.Write, FileShare.ReadWrite), new UTF8Encoding(false));
        }

        protected abstract void AddPatchOperation(string operationName, List<string> currentPatchArguments);

        public abstract void PatchFile(string fileBasePath, string filePath, string backupDir);

        /// <summary>
        /// Joins the arguments from index on with line breaks but none after the last; null when
        /// index equals the count.
        /// </summary>
        protected static string ConcatLastArguments(List<string> arguments, int index)
        {
            if (index == arguments.Count)
            {
                return null;
            }

            int max = arguments.Count;
            StringBuilder builder = new StringBuilder();

            for (; index < max; index++)
            {
                if ((index + 1) >= max)
                {
                    // last argument without break line
                    builder.Append(arguments[index]);
                }
                else
                {
                    builder.AppendLine(arguments[index]);
                }
            }

            return builder.ToString();
        }

        protected static void BackupFile(string backupDir, string filePath, string fullFilePath)
        {
            string backupFilename = Path.Combine(backupDir, filePath);
            string backupDirectory = Path.GetDirectoryName(backupFilename);

            // A file where the backup folder must go would stop the folder from being made, so the
            // file is deleted.
            if (File.Exists(backupDirectory))
            {
                // delete a file with a similar name of the target directory
                // because some Directory functions throw an exception if a file with a similar name exists
                File.Delete(backupDirectory);
            }
            Directory.CreateDirectory(backupDirectory);


            // An old backup is replaced because File.Copy without overwrite throws when the target
            // exists.
            if (File.Exists(backupFilename))
            {
                File.Delete(backupFilename);
            }

            File.Copy(fullFilePath, backupFilename);
        }

        public void Dispose()
        {
            if (log != null)
            {
                log.Flush();
                log.Dispose();
            }
        }
    }
}
