using System;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Representerar den EventHandler som används för att skicka events från backroundworkern till rapporten.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void ProgressUpdateEventHandler(object sender, ProgressUpdateEventArgs args);
}
