using System.IO;
using Xunit;

namespace smres_patcher.Tests
{
    public class ProgramTests : PatcherTest
    {
        [Fact]
        public void ArgumentsAreChecked()
        {
            Assert.Equal(2, Main("-r"));
            Assert.Contains("{-p patch_file.in}  {-i input_folder}", output);

            Assert.Equal(1, Main("-r", "-p"));
            Assert.Contains("Missing value for argument -p", output);

            Assert.Equal(1, Main("-t", "java", "-i", input));
            Assert.Contains("Unknown option for -t java", output);

            Assert.Equal(1, Main("-p", patchFile, "-i", input));
            Assert.Contains("Missing patch file", output);

            File.WriteAllText(patchFile, "");
            Assert.Equal(1, Main("-p", patchFile, "-i", Path.Combine(dir, "none")));
            Assert.Contains("Missing input folder", output);
        }

        [Theory]
        [InlineData("smali", "[method-hook]\na", "Unknown patch operation: method-hook")]
        [InlineData("xml", "[methods-remove-call]\na", "Unknown patch operation: methods-remove-call")]
        [InlineData("xml", "[text-replace]", "Invalid argument count for text-replace")]
        [InlineData("smali", "[method-code-injection]\na\ninside\nb\nnop", "Invalid insert position in method-code-injection: inside")]
        [InlineData("smali", "[text-replace\na", "Syntax error: [text-replace")]
        [InlineData("smali", "a\n[text-replace]\na", "Expecting patcher operation found: a")]
        public void InvalidScriptsAreRefused(string type, string script, string error)
        {
            Write("a." + type, "a");

            Assert.Equal(1, Patch(script, "-t", type));
            Assert.Contains(error, output);
            Assert.Equal("a", Read("a." + type));
        }
    }
}
