using System;

public class LateBind
{
    public static string version;

    public LateBind()
    {
    }

    /// <summary>
    /// Stops the runtime from running a finalizer for this instance.
    /// </summary>
    public void wq()
    {
        GC.SuppressFinalize(this);
    }
}
