namespace GameCube
{
    using System;

    /// <summary>
    /// Represents the type in FST can either be a File or a Directory
    /// </summary>
    public enum FileEntryType : byte
    {
        /// <summary>
        /// File Type
        /// </summary>
        TYPE_FILE = 0,

        /// <summary>
        /// Dir Type
        /// </summary>
        TYPE_DIR = 1,
    };

    /// <summary>
    /// Represents an FST Entry. Can either be a File or Directory.
    /// </summary>
    public class FileEntry
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="FileEntry"/> class.
        /// </summary>
        public FileEntry()
        {
        }

        #endregion Constructors

        #region Fields (5)

        /// <summary>
        /// The type
        /// </summary>
        public FileEntryType flags;

        /// <summary>
        /// Position of file name within string table
        /// </summary>
        public long strpos;

        /// <summary>
        /// File position on disc
        /// </summary>
        public long offset;

        /// <summary>
        /// File size and number of files under directory
        /// </summary>
        public uint size;

        /// <summary>
        /// This entry's name
        /// </summary>
        public string name;

        #endregion Fields
    }
}
