using System;

namespace Tools.Timers
{
    /// <summary>
    /// Called by StopWatchTimer each time its interval has passed.
    /// </summary>
    public delegate void Elapsed(object sender, EventArgs e);
}
