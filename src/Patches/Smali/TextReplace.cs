namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Replaces the text in every line; the text may hold the wildcards '*' and '?', and the
    /// replacement is taken as written.
    /// </summary>
    class TextReplace : TextReplaceRegex
    {
        // "$" is doubled so smali names such as "Lcom/a/B$1;" are not read as group references.
        public TextReplace(string text, string replacement): base(Utils.BuildRegexFromWildcards(text), replacement?.Replace("$", "$$"))
        {
        }
    }
}
