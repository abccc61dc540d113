using System;
using System.IO;
using System.Linq;
using smres_patcher;
using Xunit;

// The tests redirect the console, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace smres_patcher.Tests
{
    /// <summary>
    /// Runs the program as a user would on files written into a new folder.
    /// </summary>
    public abstract class PatcherTest : IDisposable
    {
        protected readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly string input, backup, patchFile;
        protected string output;

        protected PatcherTest()
        {
            input = Path.Combine(dir, "in");
            backup = Path.Combine(dir, "backup");
            patchFile = Path.Combine(dir, "patch.txt");
            Directory.CreateDirectory(input);
        }

        protected void Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(input, name), text);
        }

        protected string Read(string name)
        {
            return File.ReadAllText(Path.Combine(input, name));
        }

        /// <summary>
        /// Runs the script on the input folder with a backup folder.
        /// </summary>
        protected int Patch(string script, params string[] options)
        {
            File.WriteAllText(patchFile, script);
            return Main(options.Concat(new[] { "-b", backup, "-p", patchFile, "-i", input }).ToArray());
        }

        /// <summary>
        /// Runs the script on "A.smali" holding the text and returns the file as it is left.
        /// </summary>
        protected string PatchSmali(string smali, string script)
        {
            Write("A.smali", smali);
            Assert.Equal(0, Patch(script));
            return Read("A.smali");
        }

        protected int Main(params string[] args)
        {
            StringWriter writer = new StringWriter();
            TextWriter stdout = Console.Out, stderr = Console.Error;
            Console.SetOut(writer);
            Console.SetError(writer);
            try
            {
                return (int)typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
                output = writer.ToString();
            }
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }
    }
}
