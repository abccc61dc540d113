namespace smres_patcher
{
    /// <summary>
    /// The kind of a smali line, as SmaliLine sets it when the line is parsed.
    /// </summary>
    enum SmaliOPCodes
    {
        LineDeleted,
        Unknown,
        EmptyLine,
        Comment,
        Annotation,
        MethodStart,
        MethodEnd,
        Directive,
        Label,

        // invoke-*
        InvokeStatic,
        InvokeVirtual,
        InvokeSuper,
        InvokeDirect,
        InvokeInterface,

        // invoke-*/range
        InvokeStatic_Range,
        InvokeVirtual_Range,
        InvokeSuper_Range,
        InvokeDirect_Range,
        InvokeInterface_Range,

        // move-*
        MoveException,
        MoveResult,
        MoveResultObject,
        MoveResultWide
    }
}
