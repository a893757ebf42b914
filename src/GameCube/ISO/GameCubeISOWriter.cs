namespace GameCube.ISO
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Rewrites a GameCube image as a compressed image: the system area as it is, then every file
    /// of the file table at the next multiple of 0x8000. Reports its progress through the four
    /// events; no exception leaves its calls.
    /// </summary>
    public class GameCubeISOWriter
    {
        #region Fields (5)

        /// <summary>
        /// The image to compress
        /// </summary>
        private readonly ISOEntry _Entry;

        /// <summary>
        /// The copy buffer, one for all the copies of a write
        /// </summary>
        private readonly byte[] _Buffer = new byte[0x100000];

        /// <summary>
        /// Set by Cancel, read by the writing thread
        /// </summary>
        private volatile bool _Cancelled;

        /// <summary>
        /// Bytes copied so far and in all, for the progress reports
        /// </summary>
        private long _Written;
        private long _Total;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// Initializes a new instance of the <see cref="GameCubeISOWriter"/> class.
        /// </summary>
        /// <param name="entry">The image to compress; ImagePath from Offset on is read</param>
        public GameCubeISOWriter(ISOEntry entry)
        {
            this._Entry = entry;
        }

        /// <summary>
        /// Initializes a writer that writes no single entry.
        /// </summary>
        protected GameCubeISOWriter()
        {
        }

        #endregion Constructors

        #region Events (4)

        /// <summary>
        /// Raised once when writing starts
        /// </summary>
        public event ReportProgressHandler ReportStart;

        /// <summary>
        /// Raised with a message and 0-100 while writing
        /// </summary>
        public event ReportProgressHandler ReportProgress;

        /// <summary>
        /// Raised once, only on success
        /// </summary>
        public event ReportProgressHandler ReportEnd;

        /// <summary>
        /// Raised with the message on failure, with Progress 4 and cancelled set after Cancel
        /// </summary>
        public event ReportProgressHandler ReportError;

        #endregion Events

        #region Properties (1)

        /// <summary>
        /// Sets the number of bytes that the progress reports count to
        /// </summary>
        protected long Total
        {
            set { this._Total = value; }
        }

        #endregion Properties

        #region Methods (6)

        // Public Methods (2)

        /// <summary>
        /// Asks the writer to stop; it then reports an error with Progress 4.
        /// </summary>
        public void Cancel()
        {
            this._Cancelled = true;
        }

        /// <summary>
        /// Writes the compressed image and sets the entry's CompressedSize and CompressedImagePath.
        /// </summary>
        /// <param name="destinationImagePath">Where to write it</param>
        public void WriteCompressedImage(string destinationImagePath)
        {
            this.Write(destinationImagePath, this.WriteCompressed);
        }

        // Protected Methods (2)

        /// <summary>
        /// Runs <paramref name="write"/> on the created file by the report protocol: start, end
        /// only on success, else an error report and the file deleted.
        /// </summary>
        protected void Write(string destinationImagePath, Action<FileStream> write)
        {
            bool created = false;
            try
            {
                this.OnReport(this.ReportStart, new ReportProgressArgs("Starting", 0));
                using (FileStream output = new FileStream(destinationImagePath, FileMode.Create, FileAccess.Write))
                {
                    created = true;
                    write(output);
                }
            }
            catch (Exception ex)
            {
                ReportProgressArgs args = new ReportProgressArgs(ex.Message, 0);
                try
                {
                    if (created)
                    {
                        File.Delete(destinationImagePath);
                    }
                }
                catch (IOException)
                {
                }

                if (ex is OperationCanceledException)
                {
                    args = new ReportProgressArgs("Cancelled", 4);
                    args.cancelled = true;
                }

                this.OnReport(this.ReportError, args);
                return;
            }

            this.OnReport(this.ReportEnd, new ReportProgressArgs("Done", 100));
        }

        /// <summary>
        /// Copies bytes from <paramref name="source"/> to where <paramref name="output"/> stands,
        /// reporting progress and stopping after Cancel.
        /// </summary>
        /// <exception cref="OperationCanceledException">Cancel was called.</exception>
        /// <exception cref="EndOfStreamException">The source ends before.</exception>
        protected void Copy(Stream source, long position, Stream output, long length, string message)
        {
            source.Position = position;
            do
            {
                if (this._Cancelled)
                {
                    throw new OperationCanceledException();
                }

                int read = source.Read(this._Buffer, 0, (int)Math.Min(this._Buffer.Length, length));
                if (read <= 0 && length > 0)
                {
                    throw new EndOfStreamException(string.Format("The source of {0} ends before 0x{1:X} more bytes.", message, length));
                }

                output.Write(this._Buffer, 0, read);
                length -= read;
                this._Written += read;
                this.OnReport(this.ReportProgress, new ReportProgressArgs(message, (int)(this._Written * 100 / Math.Max(this._Total, 1))));
            }
            while (length > 0);
        }

        // Private Methods (2)

        private void WriteCompressed(FileStream output)
        {
            using (GameCubeISOReader reader = new GameCubeISOReader(this._Entry.ImagePath, this._Entry.Offset))
            {
                List<FileEntry> entries = reader.FileTable.FileEntries;
                long position = reader.SystemAreaSize();
                long total = position;
                foreach (FileEntry entry in entries)
                {
                    total += entry.flags == FileEntryType.TYPE_FILE ? entry.size : 0;
                }

                this.Total = total;
                this.Copy(reader.Stream, reader.Offset, output, position, "Copying the system area");

                byte[] word = new byte[4];
                for (int i = 0; i < entries.Count; i++)
                {
                    if (entries[i].flags != FileEntryType.TYPE_FILE)
                    {
                        continue;
                    }

                    position = (position + 0x7FFF) & ~0x7FFFL;
                    output.Position = position;
                    this.Copy(reader.Stream, reader.Offset + entries[i].offset, output, entries[i].size, "Compressing " + entries[i].name);

                    // The copied FST gets the file's new offset.
                    GameCubeISOReader.PutUInt32(word, 0, (uint)position);
                    output.Position = reader.FileTable.offset + (i * 12) + 4;
                    output.Write(word, 0, 4);
                    position += entries[i].size;
                }

                output.SetLength(position);
            }

            this._Entry.CompressedSize = output.Length;
            this._Entry.CompressedImagePath = output.Name;
        }

        private void OnReport(ReportProgressHandler handler, ReportProgressArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion Methods
    }
}
