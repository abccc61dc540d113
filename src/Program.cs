using System;
using System.IO;

namespace smres_patcher 
{
    class Program
    {
        /// <summary>
        /// -t (target): smali or xml
        /// -b (backup): copy the original smali/xml to a backup_folder path (optional)
        /// -r (recursive): process all files in child folders (optional)
        /// -p (patch file): the file with the patch commands
        /// -i (input folder): folder with the files to patch
        /// </summary>
        static int Main(string[] args)
        {
            Console.WriteLine("smres-patcher by Sample Author");
            Console.WriteLine();

            // Fewer than two arguments cannot include both required options.
            if (args.Length < 2)
            {
                Console.WriteLine("Usage:");
                Console.WriteLine("smres-patcher    [-t smali|xml] [-b backup_folder] [-r] {-p patch_file.in}  {-i input_folder}");
                Console.WriteLine("-t:      indicates the target files (defaults to smali)");
                Console.WriteLine("-b:      backups every modified file in the specified path");
                Console.WriteLine("-r:      process all files in sub-folders (disabled by default)");
                Console.WriteLine("-p:      the file with the patch commands");
                Console.WriteLine("-i:      folder with the files to patch");
                Console.WriteLine();

                return 2;
            }

            string patchFile = null;
            string inputFolder = null;
            bool recusive = false;
            bool patchSmali = true;
            string backupFolder = null;

            int i = 0;
            try
            {
                // Unknown options are skipped; a later repeat of an option replaces the earlier
                // value.
                for (; i < args.Length; i++)
                {
                    switch (args[i].ToUpper())
                    {
                        case "-T":
                            i++;
                            // A value is read by moving i past the option, so an option given last
                            // throws IndexOutOfRangeException and is reported below.
                            switch (args[i].ToUpper())
                            {
                                case "SMALI":
                                    patchSmali = true;
                                    break;
                                case "XML":
                                    patchSmali = false;
                                    break;
                                default:
                                    Console.WriteLine("Unknown option for -t {0}. expected xml or smali", args[i]);
                                    return 1;
                            }
                            break;

                        case "-B":
                            i++;
                            backupFolder = args[i];
                            break;

                        case "-R":
                            recusive = true;
                            break;
                        case "-P":
                            i++;
                            patchFile = args[i];
                            break;
                        case "-I":
                            i++;
                            // Made absolute here because the files found are later cut by this
                            // path's length.
                            inputFolder = Path.GetFullPath(args[i]);
                            break;
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                // i has already moved past the option, so i - 1 is the option whose value is
                // missing.
                Console.Error.WriteLine("Missing value for argument " + args[i - 1]);
                return 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }


            // check arguments
            if (patchFile == null || !File.Exists(patchFile))
            {
                Console.Error.WriteLine("Missing patch file");
                return 1;
            }

            if (inputFolder == null || !Directory.Exists(inputFolder))
            {
                Console.Error.WriteLine("Missing input folder");
                return 1;
            }


            Console.Write("Enumerating files . . .");
            string[] files = GetFilesFromDirectory(inputFolder, patchSmali ? "smali" : "xml", recusive);
            Console.WriteLine(" {0} found", files.Length);

            if (files.Length < 1)
            {
                Console.WriteLine("No files found to process in: " + inputFolder);
                return 0/*abort, but successful*/;
            }

            // remove the unnecessary part of the path to avoid the following exceptions
            // - IOException: some directories cannot be created due its size exceeded the file path length limit of the operating system
            // - UnauthorizedAccessException: a directory containing an invalid character (for example: ':') cannot be created
            for (int j = 0; j < files.Length; j++)
            {
                // Leaves paths relative to the input folder, e.g. "C:\in\a\b.smali" with folder
                // "C:\in" gives "a\b.smali", so a backup copies only the relative tree.
                files[j] = files[j].Substring(inputFolder.Length).TrimStart(Path.DirectorySeparatorChar);
            }

            Patches.PatchParser patches;

            try
            {
                if (patchSmali)
                {
                    patches = new Patches.SmaliPatchParser(patchFile);
                }
                else
                {
                    patches = new Patches.XmlPatchParser(patchFile);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(ex.StackTrace);
                return 1;
            }


            float progress = 0;
            // Each file adds 100/count percent; a line is printed each time another 10% mark is
            // passed, e.g. 3 files give 33.33, 66.67 and 100.
            float progressIncrement = (100 / (float)files.Length);
            float progressMark = 10;

            foreach (string file in files)
            {
                try
                {
                    // A failure in one file is reported and the loop goes on with the next.
                    patches.PatchFile(inputFolder, file, backupFolder);

                    // update and show progress
                    progress += progressIncrement;
                    if (progress >= progressMark)
                    {
                        Console.WriteLine("### {0}% completed", progress.ToString("0.00"));
                        progressMark += 10;
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("ERROR processing the file: " + file);
                    Console.Error.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace);
                    Console.Error.WriteLine();
                }
            }

            // writes out the log file
            patches.Dispose();

            Console.WriteLine("### 100% completed");
            return 0;
        }


        private static string[] GetFilesFromDirectory(string directory, string fileExtension, bool recursive)
        {
            var options = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            return Directory.GetFiles(directory, "*."+ fileExtension, options);
        }
    }
}
