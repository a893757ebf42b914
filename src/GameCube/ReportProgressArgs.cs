namespace GameCube
{
    using System;

    /// <summary>
    /// The delegate which is used by the ISO creator to Report it&apos;s progress
    /// </summary>
    /// <param name="Sender">The Creator sending the report</param>
    /// <param name="e">The progress report</param>
    public delegate void ReportProgressHandler(object Sender, ReportProgressArgs e);

    /// <summary>
    /// Used to report the ISO Creator&apos;s progress
    /// ie. How much percent has been reached, what the current task is used
    /// </summary>
    public class ReportProgressArgs : EventArgs
    {
        public ReportProgressArgs()
        {
            // Message starts empty rather than null, so handlers can display it directly.
            Message = "";
            Progress = 0;
            cancelled = false;
        }

        public ReportProgressArgs(string Message, int Progress)
            : this()
        {
            this.Message = Message;
            this.Progress = Progress;
        }

        /// <summary>
        /// Currect Status Message
        /// </summary>
        public string Message;

        /// <summary>
        /// Current Progress from 0 - 100 usually
        /// </summary>
        public int Progress;

        public bool cancelled;
    }
}
