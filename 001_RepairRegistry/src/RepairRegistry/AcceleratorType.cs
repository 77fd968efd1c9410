namespace RepairRegistry
{
    /// <summary>
    /// Edition of the add-in the tool works on; Current is the default edition, used for any
    /// assembly Guid that is not one of the edition Guids in AppConstants.
    /// </summary>
    public enum AcceleratorType
    {
        Current = 0,
        Plus,
        Lite,
        Sage300
    }
}
