namespace LandaTro.helpers
{
    /// <summary>
    /// Where a task pane lives: the main explorer window or a compose (inspector) window.
    /// </summary>
    public enum Mode
    {
        Explorer,
        Compose
    }
}
