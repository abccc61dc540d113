using System.IO;
using Xunit;

namespace smres_patcher.Tests
{
    public class MethodCallTests : PatcherTest
    {
        private const string Smali = """
            .class public LA;
            .super Ljava/lang/Object;

            .method public a()V
                .locals 2
                invoke-static {}, Lcom/a/L;->check()Z
                move-result v0
                invoke-static {v0}, Lcom/a/L;->check(Z)V
                invoke-virtual {p0}, LA;->time()J
                move-result-wide v0
                return-void
            .end method

            """;

        [Fact]
        public void RemoveCallDeletesCallsAndTheirResults()
        {
            string smali = PatchSmali(Smali, "[methods-remove-call]\nLcom/a/L;->check\n");

            Assert.Equal(Smali.Replace("""
                    invoke-static {}, Lcom/a/L;->check()Z
                    move-result v0
                    invoke-static {v0}, Lcom/a/L;->check(Z)V

                """, ""), smali);
            Assert.Contains("2 patches applied!", output);
            Assert.Equal(Smali, File.ReadAllText(Path.Combine(backup, "A.smali")));
        }

        [Fact]
        public void StubCallLoadsTheValueIntoTheResultRegister()
        {
            string smali = PatchSmali(Smali, "[methods-stub-call-with-result]\n0x1\ncheck()Z\n\nLA;->time\n");

            Assert.Equal(Smali.Replace("""
                    invoke-static {}, Lcom/a/L;->check()Z
                    move-result v0
                    invoke-static {v0}, Lcom/a/L;->check(Z)V
                    invoke-virtual {p0}, LA;->time()J
                    move-result-wide v0

                """, """
                    const v0, 0x1
                    invoke-static {v0}, Lcom/a/L;->check(Z)V
                    const-wide v0, 0x1

                """), smali);
        }

        [Fact]
        public void ModifyCallWithResultReplacesOnlyCallsWithAResult()
        {
            string smali = PatchSmali(Smali, "[method-modify-call-with-result]\nLcom/a/L;->check\n    const/4 v1, 0x0\n    invoke-static {v1}, Lcom/b/M;->get(I)Z\n");

            Assert.Equal(Smali.Replace("""
                    invoke-static {}, Lcom/a/L;->check()Z

                """, """
                    const/4 v1, 0x0
                    invoke-static {v1}, Lcom/b/M;->get(I)Z

                """), smali);
        }

        [Theory]
        [InlineData("check(Z)V")]
        [InlineData("(Z)V")]
        public void CallModifyReplacesTheGivenParts(string reference)
        {
            string smali = PatchSmali(Smali, "[method-call-modify]\n" + reference + "\nLcom/b/M;->verify\n");

            Assert.Equal(Smali.Replace("Lcom/a/L;->check(Z)V", "Lcom/b/M;->verify(Z)V"), smali);
        }

        [Fact]
        public void NoMatchingCallChangesNothing()
        {
            string smali = PatchSmali(Smali, "[methods-remove-call]\nLcom/x/None;->nothing()V\n");

            Assert.Equal(Smali, smali);
            Assert.DoesNotContain("patches applied", output);
            Assert.False(Directory.Exists(backup));
        }
    }
}
