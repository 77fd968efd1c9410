namespace LandaTro.WebView
{
    /// <summary>
    /// The WebView2 hosts whose initialization failures WebViewHealth tracks separately: the task
    /// pane and the modal web dialog.
    /// </summary>
    public enum WebViewSurface
    {
        TaskPane,
        Modal
    }
}
