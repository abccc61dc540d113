using Xunit;

namespace smres_patcher.Tests
{
    public class ClassAndTextTests : PatcherTest
    {
        private const string Smali = """
            .class public LA;
            .super Lcom/a/Base;
            .implements Lcom/a/Checker;
            .implements Lcom/a/Runner;

            .annotation system Ldalvik/annotation/MemberClasses;
                value = {
                    LA$1;
                }
            .end annotation

            .method public constructor <init>()V
                .locals 1
                invoke-direct {p0}, Lcom/a/Base;-><init>()V
                invoke-static {}, LA$1;->c()V
                const/4 v0, 0x0
                return-void
            .end method

            """;

        [Fact]
        public void TextReplaceMatchesWildcardsAndAnnotationBlocks()
        {
            string smali = PatchSmali(Smali, """
                [text-replace]
                .annotation system*MemberClasses;*.end annotation
                [text-replace]
                LA$1;->?()V
                LA$2;->d()V
                    nop
                """);

            Assert.Equal(Smali.Replace("""
                .annotation system Ldalvik/annotation/MemberClasses;
                    value = {
                        LA$1;
                    }
                .end annotation
                """, "").Replace("LA$1;->c()V", "LA$2;->d()V\n    nop"), smali);
        }

        [Fact]
        public void TextReplaceRegexUsesGroups()
        {
            string smali = PatchSmali(Smali, "[text-replace-regex]\nconst/4 (v\\d+), 0x0\nconst/4 $1, 0x1\n");

            Assert.Equal(Smali.Replace("const/4 v0, 0x0", "const/4 v0, 0x1"), smali);
        }

        [Fact]
        public void InterfacesAreRemovedOrChanged()
        {
            string smali = PatchSmali(Smali, """
                [class-interface-remove]
                Lcom/a/Checker;
                [class-interface-change]
                Lcom/a/Runner;
                Ljava/lang/Runnable;
                """);

            Assert.Equal(Smali.Replace(".implements Lcom/a/Checker;\n", "").Replace("Lcom/a/Runner;", "Ljava/lang/Runnable;"), smali);
        }

        [Fact]
        public void SuperChangeAlsoMovesTheConstructorCall()
        {
            string smali = PatchSmali(Smali, "[class-super-change]\nLcom/a/Base;\n");

            Assert.Equal(Smali.Replace("Lcom/a/Base;", "Ljava/lang/Object;"), smali);
            Assert.Contains("2 patches applied!", output);
        }
    }
}
