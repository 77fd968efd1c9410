namespace LandaTro.helpers
{
    /// <summary>
    /// Holds a method name and its arguments as a plain pair.
    /// </summary>
    public class ScriptObject
    {
        public string Method;
        public object[] args;
    }
}
