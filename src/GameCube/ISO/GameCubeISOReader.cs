namespace GameCube.ISO
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Reads one GameCube image that starts at a given offset of a file: its name, its file table
    /// and its banner. Also lists the games of a multi-game image and checks an image's files.
    /// </summary>
    public class GameCubeISOReader : IDisposable
    {
        #region Fields (13)

        /// <summary>
        /// The magic word at 0x1C of every GameCube image
        /// </summary>
        internal const uint Magic = 0xC2339F3D;

        /// <summary>
        /// Offset and length of the game name field
        /// </summary>
        internal const int NameOffset = 0x20;
        internal const int NameLength = 0x3E0;

        /// <summary>
        /// Offset of the multi-game image's table of game offsets, its number of words and the
        /// offset of the region word
        /// </summary>
        internal const int GameTableOffset = 0x40;
        internal const int MaxGames = 48;
        internal const int RegionOffset = 0x458;

        /// <summary>
        /// The IDs of a multi-game image, indexed by GCOSVersion
        /// </summary>
        internal static readonly string[] MultiGameIDs = { "GGCOSD", "RGCOSD" };

        /// <summary>
        /// The opened file
        /// </summary>
        private readonly FileStream _Stream;

        /// <summary>
        /// Full path to the file
        /// </summary>
        private readonly string _ImagePath;

        /// <summary>
        /// Where the image starts inside the file
        /// </summary>
        private readonly long _Offset;

        /// <summary>
        /// The first 0x440 bytes of the image
        /// </summary>
        private readonly byte[] _Header;

        /// <summary>
        /// The games name
        /// </summary>
        private readonly string _GameName;

        /// <summary>
        /// The image's file table
        /// </summary>
        private readonly FileEntryTable _FileTable;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Opens the image that starts at <paramref name="offset"/> of the file and reads its file
        /// table.
        /// </summary>
        /// <param name="imagePath">Full path to the file</param>
        /// <param name="offset">Where the image starts inside the file</param>
        /// <exception cref="InvalidDataException">The file holds no GameCube image there.</exception>
        public GameCubeISOReader(string imagePath, long offset)
        {
            this._ImagePath = imagePath;
            this._Offset = offset;
            this._Stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (this._Stream.Length < offset + 0x440)
            {
                this._Stream.Dispose();
                throw new InvalidDataException(imagePath + " is not a GameCube image.");
            }

            this._Header = this.Read(0, 0x440);
            if (ToUInt32(this._Header, 0x1C) != Magic)
            {
                this._Stream.Dispose();
                throw new InvalidDataException(imagePath + " is not a GameCube image.");
            }

            this._GameName = ToString(this._Header, NameOffset, NameLength);
            this._FileTable = this.ReadFileTable();
        }

        #endregion Constructors

        #region Properties (4)

        /// <summary>
        /// Gets the games name
        /// </summary>
        public string GameName
        {
            get { return this._GameName; }
        }

        /// <summary>
        /// Gets the image's file table
        /// </summary>
        public FileEntryTable FileTable
        {
            get { return this._FileTable; }
        }

        /// <summary>
        /// Gets the opened file
        /// </summary>
        internal FileStream Stream
        {
            get { return this._Stream; }
        }

        /// <summary>
        /// Gets where the image starts inside the file
        /// </summary>
        internal long Offset
        {
            get { return this._Offset; }
        }

        #endregion Properties

        #region Methods (15)

        // Public Methods (6)

        /// <summary>
        /// Walks the path from the root, expecting directories.
        /// </summary>
        /// <param name="path">Names separated by '/'</param>
        /// <param name="index">The index of the last object found, -1 when a part is missing</param>
        /// <returns>FST_NOTDIR when the last object found is a file, FST_FOUNDPARENT when it is a
        /// directory, FST_INVALIDENTRY when a part is missing</returns>
        public FST_Result Search(string path, out int index)
        {
            List<FileEntry> entries = this._FileTable.FileEntries;
            index = 0;
            foreach (string part in path.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (entries[index].flags != FileEntryType.TYPE_DIR)
                {
                    return FST_Result.FST_NOTDIR;
                }

                // A directory's size is the index of the first entry after its contents.
                int next = index + 1;
                while (next < entries[index].size && string.Equals(entries[next].name, part, StringComparison.OrdinalIgnoreCase) == false)
                {
                    next = entries[next].flags == FileEntryType.TYPE_DIR ? (int)entries[next].size : next + 1;
                }

                if (next >= entries[index].size)
                {
                    index = -1;
                    return FST_Result.FST_INVALIDENTRY;
                }

                index = next;
            }

            return entries[index].flags == FileEntryType.TYPE_DIR ? FST_Result.FST_FOUNDPARENT : FST_Result.FST_NOTDIR;
        }

        /// <summary>
        /// Decodes the 96x32 picture of the root file opening.bnr.
        /// </summary>
        /// <returns>The banner in its real colours, null when the image has none</returns>
        public Bitmap ReadBanner()
        {
            int index;
            if (this.Search("opening.bnr", out index) != FST_Result.FST_NOTDIR || this._FileTable.FileEntries[index].size < 0x1820)
            {
                return null;
            }

            byte[] banner = this.Read(this._FileTable.FileEntries[index].offset, 0x1820);
            string magic = Encoding.ASCII.GetString(banner, 0, 4);
            if (magic != "BNR1" && magic != "BNR2")
            {
                return null;
            }

            // The structs read blue from the lowest bits, so their R, G, B, A fill the bytes in
            // the order B, G, R, A that a Format32bppArgb bitmap keeps.
            byte[] pixels = new byte[96 * 32 * 4];
            for (int i = 0; i < 96 * 32; i++)
            {
                int word = (banner[0x20 + i * 2] << 8) | banner[0x21 + i * 2];
                int tile = i / 16;
                int x = (tile % 24 * 4) + (i % 4);
                int y = (tile / 24 * 4) + (i % 16 / 4);
                int pixel = ((y * 96) + x) * 4;
                if ((word & 0x8000) != 0)
                {
                    RGB5A1_COLOR color = new RGB5A1_COLOR(word);
                    SetPixel(pixels, pixel, color.R(), color.G(), color.B(), color.A());
                }
                else
                {
                    RGB4A3_COLOR color = new RGB4A3_COLOR(word);
                    SetPixel(pixels, pixel, color.R(), color.G(), color.B(), color.A());
                }
            }

            Bitmap bitmap = new Bitmap(96, 32, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, 96, 32), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            bitmap.UnlockBits(data);
            return bitmap;
        }

        /// <summary>
        /// Makes the entry of this image, its Size running to the end of the file.
        /// </summary>
        public ISOEntry CreateEntry()
        {
            ISOEntry entry = new ISOEntry();
            entry.ImagePath = this._ImagePath;
            entry.Offset = this._Offset;
            entry.GameName = this._GameName;
            entry.Graphic = this.ReadBanner();
            entry.Size = this._Stream.Length - this._Offset;
            return entry;
        }

        /// <summary>
        /// Lists the games of a multi-game image, in the order of its table.
        /// </summary>
        /// <param name="imagePath">Full path to the multi-game image</param>
        /// <exception cref="InvalidDataException">The file is not a multi-game image.</exception>
        public static List<ISOEntry> ReadMultiGameImage(string imagePath)
        {
            return ListGames(imagePath) ?? throw new InvalidDataException(imagePath + " is not a multi-game image.");
        }

        /// <summary>
        /// Checks that every file of the image's file table, of each game's for a multi-game
        /// image, lies inside the image.
        /// </summary>
        /// <param name="imagePath">Full path to the image</param>
        /// <param name="progress">Told of each file as it is checked</param>
        /// <returns>A line for each game: its name and that all its files lie inside, or the first
        /// file that does not</returns>
        public static List<string> CheckImage(string imagePath, ReportProgressHandler progress)
        {
            List<ISOEntry> games = ListGames(imagePath) ?? new List<ISOEntry> { new ISOEntry { ImagePath = imagePath, Size = new FileInfo(imagePath).Length } };

            List<string> results = new List<string>();
            foreach (ISOEntry game in games)
            {
                using (GameCubeISOReader reader = new GameCubeISOReader(game.ImagePath, game.Offset))
                {
                    results.Add(reader.Check(game.Size, progress));
                }
            }

            return results;
        }

        /// <summary>
        /// Closes the file.
        /// </summary>
        public void Dispose()
        {
            this._Stream.Dispose();
        }

        // Internal Methods (4)

        /// <summary>
        /// Reads bytes of the image.
        /// </summary>
        /// <param name="position">Where to read, from the image's start</param>
        /// <param name="count">How many bytes</param>
        /// <exception cref="EndOfStreamException">The file ends before.</exception>
        internal byte[] Read(long position, int count)
        {
            byte[] buffer = new byte[count];
            this._Stream.Position = this._Offset + position;
            int done = 0;
            int read;
            while (done < count && (read = this._Stream.Read(buffer, done, count - done)) > 0)
            {
                done += read;
            }

            if (done < count)
            {
                throw new EndOfStreamException(string.Format("{0} ends before its data at 0x{1:X}.", this._ImagePath, this._Offset + position));
            }

            return buffer;
        }

        /// <summary>
        /// Gets the length of the system area: up to the furthest end of apploader, DOL and FST.
        /// </summary>
        internal long SystemAreaSize()
        {
            byte[] apploader = this.Read(0x2440, 0x20);
            long end = 0x2460L + ToUInt32(apploader, 0x14) + ToUInt32(apploader, 0x18);

            // The DOL ends at the largest end of its 18 sections.
            byte[] dol = this.Read(this._FileTable.mainexec, 0xD8);
            for (int i = 0; i < 18; i++)
            {
                end = Math.Max(end, this._FileTable.mainexec + (long)ToUInt32(dol, i * 4) + ToUInt32(dol, 0x90 + (i * 4)));
            }

            return Math.Max(end, this._FileTable.offset + this._FileTable.size);
        }

        /// <summary>
        /// Reads a big-endian word.
        /// </summary>
        internal static uint ToUInt32(byte[] buffer, int index)
        {
            return (uint)((buffer[index] << 24) | (buffer[index + 1] << 16) | (buffer[index + 2] << 8) | buffer[index + 3]);
        }

        /// <summary>
        /// Writes a big-endian word.
        /// </summary>
        internal static void PutUInt32(byte[] buffer, int index, uint value)
        {
            buffer[index] = (byte)(value >> 24);
            buffer[index + 1] = (byte)(value >> 16);
            buffer[index + 2] = (byte)(value >> 8);
            buffer[index + 3] = (byte)value;
        }

        // Private Methods (5)

        private FileEntryTable ReadFileTable()
        {
            FileEntryTable table = new FileEntryTable();
            table.mainexec = ToUInt32(this._Header, 0x420);
            table.offset = ToUInt32(this._Header, 0x424);
            table.size = ToUInt32(this._Header, 0x428);
            table.max = ToUInt32(this._Header, 0x42C);

            byte[] fst = this.Read(table.offset, (int)table.size);
            table.num_entries = ToUInt32(fst, 8);
            table.string_base = table.offset + (table.num_entries * 12);
            for (int i = 0; i < table.num_entries; i++)
            {
                FileEntry entry = new FileEntry();
                entry.flags = (FileEntryType)fst[i * 12];
                entry.strpos = ToUInt32(fst, i * 12) & 0xFFFFFF;
                entry.offset = ToUInt32(fst, (i * 12) + 4);
                entry.size = ToUInt32(fst, (i * 12) + 8);
                // The root has no name.
                entry.name = i == 0 ? string.Empty : ToString(fst, (int)((table.num_entries * 12) + entry.strpos), fst.Length);
                table.FileEntries.Add(entry);
            }

            return table;
        }

        private string Check(long size, ReportProgressHandler progress)
        {
            List<FileEntry> entries = this._FileTable.FileEntries;
            int files = 0;
            for (int i = 1; i < entries.Count; i++)
            {
                progress(this, new ReportProgressArgs(this._GameName + ": " + entries[i].name, i * 100 / (entries.Count - 1)));
                if (entries[i].flags != FileEntryType.TYPE_FILE)
                {
                    continue;
                }

                if (entries[i].offset + entries[i].size > size)
                {
                    return string.Format("{0}: {1} lies outside the image.", this._GameName, entries[i].name);
                }

                files++;
            }

            return string.Format("{0}: all {1} files lie inside the image.", this._GameName, files);
        }

        /// <summary>
        /// Lists the games of a multi-game image; null when the file carries no multi-game ID.
        /// </summary>
        private static List<ISOEntry> ListGames(string imagePath)
        {
            byte[] header = new byte[GameTableOffset + (MaxGames * 4)];
            List<long> offsets = new List<long>();
            long length;
            using (FileStream stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                length = stream.Length;
                stream.Read(header, 0, header.Length);
            }

            if (Array.IndexOf(MultiGameIDs, Encoding.ASCII.GetString(header, 0, 6)) < 0)
            {
                return null;
            }

            for (int i = 0; i < MaxGames; i++)
            {
                if (ToUInt32(header, GameTableOffset + (i * 4)) != 0)
                {
                    offsets.Add(ToUInt32(header, GameTableOffset + (i * 4)));
                }
            }

            List<ISOEntry> games = new List<ISOEntry>();
            for (int i = 0; i < offsets.Count; i++)
            {
                using (GameCubeISOReader reader = new GameCubeISOReader(imagePath, offsets[i]))
                {
                    ISOEntry game = reader.CreateEntry();
                    game.Size = (i + 1 < offsets.Count ? offsets[i + 1] : length) - offsets[i];
                    games.Add(game);
                }
            }

            return games;
        }

        private static string ToString(byte[] buffer, int index, int length)
        {
            int end = Array.IndexOf(buffer, (byte)0, index, Math.Min(length, buffer.Length - index));
            return Encoding.Default.GetString(buffer, index, (end < 0 ? Math.Min(length, buffer.Length - index) : end) - index);
        }

        private static void SetPixel(byte[] pixels, int index, int first, int second, int third, int alpha)
        {
            pixels[index] = (byte)first;
            pixels[index + 1] = (byte)second;
            pixels[index + 2] = (byte)third;
            pixels[index + 3] = (byte)alpha;
        }

        #endregion Methods
    }
}
