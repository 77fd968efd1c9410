namespace SharedModule
{
    using System;

    /// <summary>
    /// Switches the calling thread's DPI awareness for the object's lifetime. Create it in a using
    /// block and dispose it on the same thread, since the context is per thread.
    /// </summary>
    internal class DPIContextBlock : IDisposable
    {
        DPIHelper.DPI_AWARENESS_CONTEXT resetContext;
        bool disposed = false;
        public DPIContextBlock(DPIHelper.DPI_AWARENESS_CONTEXT contextSwitchTo)
        {
            // The context returned here is the one Dispose restores.
            resetContext = DPIHelper.SetThreadDpiAwarenessContext(contextSwitchTo);
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The context is restored only on an explicit Dispose.
                    DPIHelper.SetThreadDpiAwarenessContext(resetContext);
                }
            }
            // Later Dispose calls do nothing.
            disposed = true;
        }

        #endregion
    }
}
