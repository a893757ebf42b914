/*
 * Shows a modal progress window while a background thread writes a compressed image through the
 * given writer. The writer's start, progress, end and error reports arrive on that thread and are
 * marshalled to the UI dispatcher. There they update the bar and label, or set DialogResult and
 * close the window. Run needs DestinationImagePath set first. Closing or Cancel before a result
 * only asks the writer to cancel, and an error report with progress 4 marks the window cancelled.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using GameCube.ISO;

namespace MultiGameISOCreator
{
    public partial class CompressProgressWindow : Window
    {
        private GameCubeISOWriter _ISOWriter;
        /// <summary>
        /// The thread is marked background, so a write that is still running does not keep the
        /// process alive after the UI exits.
        /// </summary>
        private Thread thread;

        private string _destinationImagePath;
        private bool _isCancelled;

        private delegate void DoWorkDelegate();
        private delegate void ReportDelegate(GameCube.ReportProgressArgs e);

        public event EventHandler Completed;

        public event EventHandler Cancelled;

        public CompressProgressWindow()
        {
        }

        public CompressProgressWindow(GameCubeISOWriter ISOWriter)
        {
            InitializeComponent();

            _destinationImagePath = null;
            _ISOWriter = ISOWriter;

            // Subscribed here, before Run starts the thread, so no report from the write is
            // missed.
            _ISOWriter.ReportProgress += new GameCube.ReportProgressHandler(_ISOWriter_ReportProgress);
            _ISOWriter.ReportEnd += new GameCube.ReportProgressHandler(_ISOWriter_ReportEnd);
            _ISOWriter.ReportStart += new GameCube.ReportProgressHandler(_ISOWriter_ReportStart);
            _ISOWriter.ReportError += new GameCube.ReportProgressHandler(_ISOWriter_ReportError);
        }

        public bool Run()
        {
            // Checked before the thread starts, so an empty path throws on the caller's thread
            // without showing the window.
            if (string.IsNullOrEmpty(DestinationImagePath))
            {
                throw new InvalidOperationException("ImageName can not be empty.");
            }

            ThreadStart threadMethod = new ThreadStart(DoWork);
            thread = new Thread(threadMethod);
            thread.IsBackground = true;
            thread.Start();

            // Blocks until a report handler sets DialogResult; Window_Closing keeps the window
            // open until then.
            return this.ShowDialog().Value;
        }

        private void DoWork()
        {
            // create the image
            _ISOWriter.WriteCompressedImage(DestinationImagePath);
        }

        #region ISOWriter Reports

        private void _ISOWriter_ReportStart(object Sender, GameCube.ReportProgressArgs e)
        {
            ReportStart(e);
        }

        private void ReportStart(GameCube.ReportProgressArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.progressBar.Maximum = 100;
            }
            else
            {
                // Invoke waits for the UI thread, so the bar's maximum is set before the writer
                // goes on to send progress.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ReportDelegate(ReportStart), e);
            }
        }

        private void _ISOWriter_ReportEnd(object Sender, GameCube.ReportProgressArgs e)
        {
            ReportEnd(e);
        }

        private void ReportEnd(GameCube.ReportProgressArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Completed is raised before DialogResult is set, so handlers run while the window
                // is still open. Setting DialogResult ends ShowDialog, so Run returns true.
                this.OnCompleted(new EventArgs());

                this.DialogResult = true;
                this.Close();
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ReportDelegate(ReportEnd), e);
            }
        }

        private void _ISOWriter_ReportProgress(object Sender, GameCube.ReportProgressArgs e)
        {
            ReportProgress(e);
        }

        private void ReportProgress(GameCube.ReportProgressArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.infoLabel.Text = e.Message;
                this.progressBar.Value = e.Progress;
            }
            else
            {
                // BeginInvoke does not wait, so frequent progress reports do not stall the
                // writer's thread.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ReportDelegate(ReportProgress), e);
            }
        }

        private void _ISOWriter_ReportError(object Sender, GameCube.ReportProgressArgs e)
        {
            ReportError(e);
        }

        private void ReportError(GameCube.ReportProgressArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Progress 4 on an error report is handled as a cancel: the window closes without
                // a message and IsCancelled becomes true. Any other error hides the window and
                // shows e.Message before closing.
                if (e.Progress == 4)
                {
                    this.DialogResult = false;
                    this._isCancelled = true;
                    this.OnCancelled(new EventArgs());
                }
                else
                {
                    this.DialogResult = false;
                    this.Hide();
                    MessageBox.Show(this, e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                this.Close();
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ReportDelegate(ReportError), e);
            }
        }
        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // This only requests the stop, and the window stays open until a report from the
            // writer sets DialogResult.
            this._ISOWriter.Cancel();
        }

        /// <summary>
        /// A close by the user while the writer runs only asks the writer to stop, as Cancel
        /// does; the window closes when the writer reports the cancel.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == null)
            {
                // DialogResult stays null until a report handler sets it, so this is the only case
                // in which closing is blocked.
                e.Cancel = true;
                this._ISOWriter.Cancel();
            }
        }

        private void OnCompleted(EventArgs e)
        {
            if (Completed != null)
            {
                Completed(this, e);
            }
        }

        private void OnCancelled(EventArgs e)
        {
            if (Cancelled != null)
            {
                Cancelled(this, e);
            }
        }

        #region Properties

        public string DestinationImagePath
        {
            get { return this._destinationImagePath; }
            set { this._destinationImagePath = value; }
        }

        /// <summary>
        /// True only after an error report with progress 4. Read it after Run returns false to tell
        /// a cancel from a failure.
        /// </summary>
        public bool IsCancelled
        {
            get { return this._isCancelled; }
        }

        #endregion
    }
}
