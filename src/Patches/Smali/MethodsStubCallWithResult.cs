namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Deletes every call to one of the methods; its move-result line loads the given value
    /// instead, so the code after it sees that value as the call's result.
    /// </summary>
    class MethodsStubCallWithResult : MethodsCallRemove
    {
        private readonly string value;

        public MethodsStubCallWithResult(string value, string[] methods): base(methods)
        {
            this.value = value.Trim();
        }

        protected override string PatchResult(SmaliLine result)
        {
            // keep the indentation of the move-result line
            string indentation = result.line.Substring(0, result.line.Length - result.lineTrimed.Length);
            string constOpcode = result.OPCode == SmaliOPCodes.MoveResultWide ? "const-wide " : "const ";

            result.line = indentation + constOpcode + result.registers[0] + ", " + value;
            result.ParseAgain();

            return "result replaced: " + result.lineTrimed;
        }
    }
}
