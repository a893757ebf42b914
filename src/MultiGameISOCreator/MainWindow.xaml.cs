namespace MultiGameISOCreator
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GameCube;
    using GameCube.ISO;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for MainWindow.xaml.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Constructor Region

        /// <summary>
        /// Initializes a new instance of the MainWindow class.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            // The window always opens in create mode, so the menu check marks start in step with
            // the frame.
            this.SwitchPage(new Page1());
        }

        #endregion Constructor Region

        #region CommandHandler Region

        private void SwitchToCreateMode(object sender, ExecutedRoutedEventArgs e)
        {
            // Switching only when the item is unchecked avoids building a fresh page, and losing
            // its state, when that mode is already shown.
            if (this.menuPage1.IsChecked == false)
            {
                this.SwitchPage(new Page1());
            }
        }

        private void SwitchToExtractMode(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.menuPage2.IsChecked == false)
            {
                this.SwitchPage(new Page2());
            }
        }
        #endregion

        #region Utility Region
        /// <summary>
        /// Sets the current active page and changes the checked status within
        /// the menu.
        /// </summary>
        /// <param name="page">Page reference to switch to.</param>
        private void SwitchPage(Page page)
        {
            // Any page that is not Page1 is cast to Page2, so passing another Page type throws
            // InvalidCastException.
            if (page is Page1)
            {
                this.menuPage1.IsChecked = true;
                this.menuPage2.IsChecked = false;
                ((Page1)page).MasterWindow = this;
            }
            else
            {
                this.menuPage1.IsChecked = false;
                this.menuPage2.IsChecked = true;
                ((Page2)page).MasterWindow = this;
            }

            // The menu check marks are set before the page is shown, so the guards in the command
            // handlers see the new mode.
            this.frame.Content = page;
        }

        /// <summary>
        /// Either argument may be null or empty to leave that part of the status bar unchanged, so
        /// text can only be replaced, never cleared.
        /// </summary>
        public void SetStatus(string modeText, string infoText)
        {
            if (string.IsNullOrEmpty(modeText) == false)
            {
                this.sbiMode.Content = modeText;
            }

            if (string.IsNullOrEmpty(infoText) == false)
            {
                this.sbiInfo.Text = infoText;
            }
        }

        /// <summary>
        /// Command&apos;s CanExecute eventhandler. Allows all commands.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">EventArgs.</param>
        private void AlwaysCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            // Marking the event handled stops the query routing further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// Close application.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void CommandClose(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Show the about dialog.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void menuAbout_Click(object sender, RoutedEventArgs e)
        {
            new AboutWindow { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Checks a chosen image: AnalyseWindow shows the progress while every file of its file
        /// table is checked to lie inside the image, then the result.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void menuImageCheck_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "GameCube images (*.iso;*.gcm)|*.iso;*.gcm|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            AnalyseWindow window = new AnalyseWindow { Owner = this };
            string imagePath = dialog.FileName;
            Thread thread = new Thread(delegate()
            {
                string result;
                try
                {
                    result = string.Join(Environment.NewLine, GameCubeISOReader.CheckImage(imagePath, delegate(object Sender, ReportProgressArgs args)
                    {
                        window.Dispatcher.BeginInvoke(new Action(delegate { window.infoLabel.Text = args.Message; window.progressBar.Value = args.Progress; }));
                    }));
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }

                window.Dispatcher.BeginInvoke(new Action(delegate { window.infoLabel.Text = result; window.progressBar.Value = 100; }));
            });
            thread.IsBackground = true;
            thread.Start();
            window.ShowDialog();
        }
        #endregion
    }
}
