/*
 * Shows a modal progress window while a GameCubeMultiGameISOWriter builds the image on a
 * background thread. The writer's four report events arrive on the worker thread, and each handler
 * re-runs itself on the UI thread through the Dispatcher. Callers build the window with the
 * writer, set DestinationImagePath, then call Run, which returns only after the window has closed.
 * The window closes only once an end or error report has set _isFinished; the cancel button and
 * user closes just ask the writer to cancel.
 */
namespace MultiGameISOCreator
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using GameCube;
    using GameCube.ISO;
    using System.Threading;

    /// <summary>
    /// Interaction logic for CreateProgressWindow.xaml
    /// </summary>
    public partial class CreateProgressWindow : Window
    {
        private GameCubeMultiGameISOWriter _multiGameWriter;
        /// <summary>
        /// A background thread, so it does not hold the process open once the application's
        /// foreground threads end.
        /// </summary>
        private Thread thread;

        private delegate void DoWorkDelegate();

        /// <summary>
        /// Lets each report method queue itself on the UI thread with the same argument.
        /// </summary>
        private delegate void ReportDelegate(ReportProgressArgs e);

        public event EventHandler Completed;

        public event EventHandler Cancelled;

        private string _destinationImagePath;

        /// <summary>
        /// Set once the writer has reported its end or error, so the window may close.
        /// </summary>
        private bool _isFinished;

        public CreateProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The writer's events are wired here, before Run starts the worker thread, so no report is
        /// missed.
        /// </summary>
        public CreateProgressWindow(GameCubeMultiGameISOWriter multiGameWriter)
            : this()
        {
            this._destinationImagePath = null;

            this._multiGameWriter = multiGameWriter;
            this._multiGameWriter.ReportProgress += new ReportProgressHandler(_multiGameWriter_ReportProgress);
            this._multiGameWriter.ReportEnd += new ReportProgressHandler(_multiGameWriter_ReportEnd);
            this._multiGameWriter.ReportStart += new ReportProgressHandler(_multiGameWriter_ReportStart);
            this._multiGameWriter.ReportError += new ReportProgressHandler(_multiGameWriter_ReportError);
        }

        public void Run()
        {
            if (this.DestinationImagePath == null)
                throw new InvalidOperationException("ImageName can not be null.");

            ThreadStart ts = new ThreadStart(DoWork);
            this.thread = new Thread(ts);
            this.thread.IsBackground = true;
            // The worker starts before ShowDialog because ShowDialog blocks this call until the
            // window closes.
            this.thread.Start();


            this.ShowDialog();
        }


        private void DoWork()
        {

            this._multiGameWriter.CreateImage(this.DestinationImagePath);
        }


        private void _multiGameWriter_ReportStart(object Sender, ReportProgressArgs e)
        {
            this.ReportStart(e);
        }

        private void ReportStart(ReportProgressArgs e)
        {
            if (Dispatcher.CheckAccess()) // running on the UI thread
            {
                this.progressBar.Maximum = 100;
            }
            else
            {
                // Invoke waits until the UI thread has run the call, so the worker blocks here
                // until then.
                Dispatcher.Invoke(DispatcherPriority.Normal, new ReportDelegate(ReportStart), e);
            }
        }

        private void _multiGameWriter_ReportEnd(object Sender, ReportProgressArgs e)
        {
            this.ReportEnd(e);
        }

        private void ReportEnd(ReportProgressArgs e)
        {
            if (Dispatcher.CheckAccess()) // running on the UI thread
            {
                // Completed is raised first; _isFinished must be set before Close, or
                // Window_Closing would cancel the close and ask the writer to cancel.
                this.OnCompleted(new EventArgs());
                this._isFinished = true;
                Close();
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new ReportDelegate(ReportEnd), e);
            }
        }

        private void _multiGameWriter_ReportProgress(object Sender, ReportProgressArgs e)
        {
            this.ReportProgress(e);
        }

        private void ReportProgress(ReportProgressArgs e)
        {
            if (Dispatcher.CheckAccess()) // running on the UI thread
            {
                this.infoLabel.Text = e.Message;
                this.progressBar.Value = e.Progress;
            }
            else
            {
                // Progress uses BeginInvoke, so the worker goes on without waiting for the UI;
                // queued updates at the same priority run before a later end or error call.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ReportDelegate(ReportProgress), e);
            }
        }

        private void _multiGameWriter_ReportError(object Sender, ReportProgressArgs e)
        {
            this.ReportError(e);
        }

        private void ReportError(ReportProgressArgs e)
        {
            if (Dispatcher.CheckAccess()) // running on the UI thread
            {
                Hide();
                // A report with Progress equal to 4 is passed on as Cancelled with no message box;
                // any other value shows e.Message as an error.
                if (e.Progress == 4)
                    OnCancelled(new EventArgs());
                else
                    MessageBox.Show(this, e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                this._isFinished = true;
                Close();
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new ReportDelegate(ReportError), e);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only a request; the window stays open until the writer reports an end or error.
            this._multiGameWriter.Cancel();
        }

        /// <summary>
        /// A close by the user while the writer runs only asks the writer to stop, as Cancel
        /// does; the window closes when the writer reports the cancel.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this._isFinished)
            {
                e.Cancel = true;
                this._multiGameWriter.Cancel();
            }
        }

        private void OnCompleted(EventArgs e)
        {
            if (Completed != null)
                Completed(this, e);
        }

        private void OnCancelled(EventArgs e)
        {
            if (Cancelled != null)
                Cancelled(this, e);
        }

        public string DestinationImagePath
        {
            get { return _destinationImagePath; }
            set { _destinationImagePath = value; }
        }
    }
}
