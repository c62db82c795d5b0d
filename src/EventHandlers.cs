using System;

namespace Plugin.EvteTor
{
    /// <summary>
    /// Representerar den EventHandler som används för att skicka events från backroundworkern till rapporten.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void ProgressUpdateEventHandler(object sender, ProgressUpdateEventArgs args);

    /// <summary>
    /// Texten för det steg som inläsningen börjar med.
    /// </summary>
    public class ProgressUpdateEventArgs : EventArgs
    {
        private string text;

        /// <summary>
        /// The text is stored as given; null is accepted and is then returned by Text.
        /// </summary>
        public ProgressUpdateEventArgs(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Text is read-only, so one handler cannot change the text that later handlers see.
        /// </summary>
        public string Text
        {
            get { return this.text; }
        }
    }
}
