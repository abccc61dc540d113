using Xunit;

namespace smres_patcher.Tests
{
    public class MethodBodyTests : PatcherTest
    {
        private const string Smali = """
            .class public LA;
            .super Ljava/lang/Object;

            .method public a()Z
                .locals 1
                const/4 v0, 0x0
                if-eqz v0, :cond_0
                return v0
                :cond_0
                return v0
            .end method

            .method public b()Z
                .locals 1
                const/4 v0, 0x0
                return v0
            .end method

            """;

        [Fact]
        public void CodeInjectionGoesBeforeOrAfterTheAnchor()
        {
            string smali = PatchSmali(Smali, """
                [method-code-injection]
                LA;->a()Z
                after
                if-eqz
                    nop
                [method-code-injection]
                a
                before
                const/4 v0
                    const/4 v1, 0x1
                    nop
                [method-code-injection]
                b
                after
                if-eqz
                    nop
                """);

            Assert.Equal(Smali.Replace("""
                    const/4 v0, 0x0
                    if-eqz v0, :cond_0

                """, """
                    const/4 v1, 0x1
                    nop
                    const/4 v0, 0x0
                    if-eqz v0, :cond_0
                    nop

                """), smali);
            Assert.Contains("Anchor not found: if-eqz in .method public b()Z", output);
        }

        [Fact]
        public void HookBeforeRunsFirst()
        {
            string smali = PatchSmali(Smali, "[method-hook-before]\na()Z\n    nop\n");

            Assert.Equal(Smali.Replace("""
                .method public a()Z
                    .locals 1

                """, """
                .method public a()Z
                    .locals 1
                    nop

                """), smali);
        }

        [Fact]
        public void HookAfterRunsBeforeEachReturn()
        {
            string smali = PatchSmali(Smali, "[method-hook-after]\na\n    nop\n");

            Assert.Equal(Smali.Replace("""
                    if-eqz v0, :cond_0
                    return v0
                    :cond_0
                    return v0

                """, """
                    if-eqz v0, :cond_0
                    nop
                    return v0
                    :cond_0
                    nop
                    return v0

                """), smali);
            Assert.Contains("2 patches applied!", output);
        }
    }
}
