namespace MultiGameISOCreator
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GameCube;
    using GameCube.ISO;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for Page2.xaml: extract mode.
    /// </summary>
    public partial class Page2 : Page
    {
        #region Field Region

        /// <summary>
        /// The window that shows this page.
        /// </summary>
        private MainWindow _MasterWindow;

        #endregion

        #region Constructor Region

        /// <summary>
        /// Initializes a new instance of the Page2 class.
        /// </summary>
        public Page2()
        {
            this.InitializeComponent();
        }

        #endregion Constructor Region

        #region Property Region

        /// <summary>
        /// Gets or sets the window that shows this page.
        /// </summary>
        public MainWindow MasterWindow
        {
            get { return this._MasterWindow; }
            set { this._MasterWindow = value; }
        }

        #endregion

        #region CommandHandler Region

        /// <summary>
        /// Extracts the selected game as a standalone compressed image.
        /// </summary>
        private void CommandExtract(object sender, ExecutedRoutedEventArgs e)
        {
            ISOEntry entry = this.lstGames.SelectedItem as ISOEntry;
            if (entry == null)
            {
                return;
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "GameCube images (*.iso)|*.iso";
            if (dialog.ShowDialog(this.MasterWindow) != true)
            {
                return;
            }

            CompressProgressWindow window = new CompressProgressWindow(new GameCubeISOWriter(entry));
            window.Owner = this.MasterWindow;
            window.DestinationImagePath = dialog.FileName;
            if (window.Run())
            {
                this.MasterWindow.SetStatus(null, "Extracted " + entry.GameName + " to " + dialog.FileName);
            }
        }

        #endregion

        #region EventHandler Region

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.MasterWindow.SetStatus("Extract mode", "Open a multi-game image.");
        }

        /// <summary>
        /// Lists the games of the chosen multi-game image; any other file is refused with a
        /// message.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "GameCube images (*.iso;*.gcm)|*.iso;*.gcm|All files (*.*)|*.*";
            if (dialog.ShowDialog(this.MasterWindow) != true)
            {
                return;
            }

            try
            {
                this.lstGames.ItemsSource = GameCubeISOReader.ReadMultiGameImage(dialog.FileName);
                this.MasterWindow.SetStatus(null, dialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this.MasterWindow, ex.Message, "Open", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion
    }
}
