namespace RepairRegistry
{
    /// <summary>
    /// REG ROOT
    /// </summary>
    public enum DiRegistries
    {
        /// <summary>
        /// Values are explicit, so reordering or adding members never renumbers these; Classes
        /// is the name RegistryHelper uses for the classes root.
        /// </summary>
        ClassesRoot = 0,
        CurrentUser = 1,
        LocalMachine = 2,
        Classes = ClassesRoot
    }
}
