/*
 * Gives three registry roots the fixed codes 0, 1 and 2, nested in an otherwise empty class.
 */
namespace LandaTro.Interop.Enums
{
    public class REGISTRY
    {
        /// <summary>
        /// REG ROOT
        /// </summary>
        public enum DiRegistries
        {
            ClassesRoot = 0,
            CurrentUser = 1,
            LocalMachine = 2
        }

        public REGISTRY() { }
    }
}
