/*
 * Create mode: each chosen file is read as one GameCube image from its start into an ISOEntry and
 * kept in _Games, which lstGames shows. The order of _Games is the order the games take on the
 * disc and in the header's table of game offsets. Games can be renamed, removed, moved and
 * compressed, and GameCubeMultiGameISOWriter finally writes them all as one image. UpdateSize runs
 * after each add, remove and compress click. MasterWindow must be set before the page loads, since
 * the handlers call its SetStatus.
 */
namespace MultiGameISOCreator
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GameCube;
    using GameCube.ISO;
    using Microsoft.Win32;
    using MultiGameISOCreator.Controls;

    /// <summary>
    /// Interaction logic for Page1.xaml: create mode.
    /// </summary>
    public partial class Page1 : Page
    {
        #region Field Region

        /// <summary>
        /// The listed games, in the order on the disc.
        /// </summary>
        private readonly ObservableCollection<ISOEntry> _Games = new ObservableCollection<ISOEntry>();

        /// <summary>
        /// The entry being renamed, null while none is.
        /// </summary>
        private ISOEntry _EditedEntry;

        /// <summary>
        /// The window that shows this page.
        /// </summary>
        private MainWindow _MasterWindow;

        #endregion

        #region Constructor Region

        /// <summary>
        /// Initializes a new instance of the Page1 class.
        /// </summary>
        public Page1()
        {
            this.InitializeComponent();
            // Binding the observable collection makes Add, Remove and Move show in the list by
            // themselves; after a rename or a compress the rows are redrawn with Items.Refresh.
            this.lstGames.ItemsSource = this._Games;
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

        private void EditingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Accept and cancel are offered only while an entry is being renamed, which keeps
            // CommandAcceptEdit away from a null _EditedEntry.
            e.CanExecute = this._EditedEntry != null;
            e.Handled = true;
        }

        private void CommandEdit(object sender, ExecutedRoutedEventArgs e)
        {
            // With nothing selected the cast gives null, so no edit starts and the accept and
            // cancel commands stay off.
            this._EditedEntry = this.lstGames.SelectedItem as ISOEntry;
            if (this._EditedEntry != null)
            {
                this.txtName.Text = this._EditedEntry.GameName;
                this.txtName.IsEnabled = true;
                this.txtName.Focus();
                this.txtName.SelectAll();
            }
        }

        private void CommandAcceptEdit(object sender, ExecutedRoutedEventArgs e)
        {
            // The text is taken as typed, even empty; the multi-game writer later stores it
            // NUL-padded, cut to NameLength - 1 bytes.
            this._EditedEntry.GameName = this.txtName.Text;
            this.MasterWindow.SetStatus(null, "Renamed to " + this.txtName.Text);
            // Cancelling clears the edit state and refreshes the rows, so the new name shows.
            this.CommandCancelEdit(sender, e);
        }

        private void CommandCancelEdit(object sender, ExecutedRoutedEventArgs e)
        {
            this._EditedEntry = null;
            this.txtName.Text = string.Empty;
            this.txtName.IsEnabled = false;
            this.lstGames.Items.Refresh();
            this.lstGames.Focus();
        }

        private void CommandRemoveGame(object sender, ExecutedRoutedEventArgs e)
        {
            ISOEntry entry = this.lstGames.SelectedItem as ISOEntry;
            if (entry != null)
            {
                // Only the selected entry is removed; the size and status follow.
                this._Games.Remove(entry);
                this.UpdateSize();
                this.MasterWindow.SetStatus(null, "Removed " + entry.GameName);
            }
        }

        private void CommandMoveGameUp(object sender, ExecutedRoutedEventArgs e)
        {
            this.MoveGame(Direction.Up);
        }

        private void CommandMoveGameDown(object sender, ExecutedRoutedEventArgs e)
        {
            this.MoveGame(Direction.Down);
        }

        #endregion

        #region EventHandler Region

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.MasterWindow.SetStatus("Create mode", "Add the games to put on the disc.");
        }

        /// <summary>
        /// Adds the chosen images; a file that is not a GameCube image, or one already listed, is
        /// refused with a message and the others are still added.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "GameCube images (*.iso;*.gcm)|*.iso;*.gcm|All files (*.*)|*.*";
            dialog.Multiselect = true;
            if (dialog.ShowDialog(this.MasterWindow) != true)
            {
                return;
            }

            foreach (string fileName in dialog.FileNames)
            {
                try
                {
                    // Offset 0 reads the file as one image from its start. Anything this throws is
                    // shown as a message, and the remaining files are still tried.
                    using (GameCubeISOReader reader = new GameCubeISOReader(fileName, 0))
                    {
                        ISOEntry entry = reader.CreateEntry();
                        // Contains compares by ISOEntry's equality, so that type decides what
                        // counts as already listed.
                        if (this._Games.Contains(entry))
                        {
                            MessageBox.Show(this.MasterWindow, fileName + " is already in the list.", "Add", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            this._Games.Add(entry);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this.MasterWindow, ex.Message, "Add", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            this.UpdateSize();
            this.MasterWindow.SetStatus(null, string.Format("{0} games listed", this._Games.Count));
        }

        /// <summary>
        /// Compresses the entry when its box is ticked; Compress goes back off on cancel or error.
        /// </summary>
        private void chkCompress_Click(object sender, RoutedEventArgs e)
        {
            ISOEntry entry = (ISOEntry)((FrameworkElement)sender).DataContext;
            // The compression window is opened only when Compress is set; in every case the shown
            // size is worked out again.
            if (entry.Compress)
            {
                CompressProgressWindow window = new CompressProgressWindow(new GameCubeISOWriter(entry));
                window.Owner = this.MasterWindow;
                // The compressed copy is written in the source file's folder, named by
                // CompressedImageName.
                window.DestinationImagePath = Path.Combine(Path.GetDirectoryName(entry.ImagePath), entry.CompressedImageName);
                // The window's result becomes Compress, so after a cancel or failure the game is
                // copied uncompressed. On success the writer has set CompressedSize and
                // CompressedImagePath, which UpdateSize and the multi-game writer read.
                entry.Compress = window.Run();
                this.lstGames.Items.Refresh();
                this.MasterWindow.SetStatus(null, entry.Compress ? "Compressed " + entry.GameName : "Not compressed: " + entry.GameName);
            }

            this.UpdateSize();
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // An empty list would give an image with only a header, so it is refused first.
            if (this._Games.Count == 0)
            {
                MessageBox.Show(this.MasterWindow, "Add at least one game before creating the image.", "Create", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "GameCube images (*.iso)|*.iso";
            if (dialog.ShowDialog(this.MasterWindow) != true)
            {
                return;
            }

            // The writer gets the live list, so the disc follows its current order. More than
            // MaxGames games, or a game that would start at 4 GiB or beyond, ends as an error
            // report, and the new file is deleted.
            CreateProgressWindow window = new CreateProgressWindow(new GameCubeMultiGameISOWriter(this._Games, (RegionCode)this.cmbRegion.SelectedItem, (GCOSVersion)this.cmbVersion.SelectedItem));
            window.Owner = this.MasterWindow;
            window.DestinationImagePath = dialog.FileName;
            // Completed carries the status only on success; errors are left to the progress
            // window.
            window.Completed += delegate { this.MasterWindow.SetStatus(null, "Created " + dialog.FileName); };
            window.Run();
        }

        #endregion

        #region Utility Region

        /// <summary>
        /// Moves the selected game one place up or down.
        /// </summary>
        /// <param name="direction">Up or Down.</param>
        private void MoveGame(Direction direction)
        {
            int index = this.lstGames.SelectedIndex;
            // Example: at index 0, Up gives target -1 and nothing moves; with no selection, index
            // is -1 and nothing moves either.
            int target = direction == Direction.Up ? index - 1 : index + 1;
            if (index >= 0 && target >= 0 && target < this._Games.Count)
            {
                this._Games.Move(index, target);
            }
        }

        /// <summary>
        /// Shows the bytes that the listed games take, each compressed one at its CompressedSize.
        /// </summary>
        private void UpdateSize()
        {
            long size = 0;
            foreach (ISOEntry entry in this._Games)
            {
                // Example: one 1,459,978,240-byte game plus one compressed to 300,000,000 bytes
                // shows 1,759,978,240. The 0x20000-byte header and the padding of each start to
                // 0x20000 are not counted.
                size += entry.Compress ? entry.CompressedSize : entry.Size;
            }

            this.sizePreviewer.ImageSize = size;
        }

        #endregion
    }
}
