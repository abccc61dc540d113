using System.IO;
using Xunit;

namespace smres_patcher.Tests
{
    public class XmlPatchParserTests : PatcherTest
    {
        [Fact]
        public void OnlyMatchingXmlFilesArePatchedAndBackedUp()
        {
            Write("a.xml", "<bool name=\"premium\">false</bool>\n");
            Write("b.xml", "<string name=\"title\">A</string>\n");
            Write("c.smali", "<bool name=\"premium\">false</bool>\n");

            Assert.Equal(0, Patch("[text-replace]\n\"premium\">*<\n\"premium\">true<\n", "-t", "xml"));

            Assert.Equal("<bool name=\"premium\">true</bool>\n", Read("a.xml"));
            Assert.Equal("<bool name=\"premium\">false</bool>\n", File.ReadAllText(Path.Combine(backup, "a.xml")));
            Assert.Equal("<string name=\"title\">A</string>\n", Read("b.xml"));
            Assert.False(File.Exists(Path.Combine(backup, "b.xml")));
            Assert.Equal("<bool name=\"premium\">false</bool>\n", Read("c.smali"));
            Assert.StartsWith("a.xml:\n    Text replaced: ", File.ReadAllText(patchFile + ".yml"));
            Assert.Contains("### 50.00% completed", output);
        }
    }
}
