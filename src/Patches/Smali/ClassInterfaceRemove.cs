namespace smres_patcher.Patches.Smali
{
    /// <summary>
    /// Deletes the ".implements" line naming the interface.
    /// </summary>
    class ClassInterfaceRemove : ClassInterfaceChange
    {
        public ClassInterfaceRemove(string type): base(type, null)
        {
        }
    }
}
