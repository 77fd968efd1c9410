namespace LandaTro.helpers
{
    /// <summary>
    /// The add-in edition, chosen by the assembly Guid (Utils.GetAcceleratorType). Current is the
    /// default edition and the one an unknown Guid gives.
    /// </summary>
    public enum AcceleratorType
    {
        Current = 0,
        Plus,
        Lite,
        Sage300
    }
}
