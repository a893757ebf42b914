namespace GameCube
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a FST
    /// </summary>
    public class FileEntryTable
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="FileEntryTable"/> class.
        /// </summary>
        public FileEntryTable()
        {
        }

        #endregion Constructors

        #region Fields (7)

        /// <summary>
        /// Offset to main .dol executeable
        /// </summary>
        public uint mainexec;

        /// <summary>
        /// The offset
        /// </summary>
        public long offset;

        /// <summary>
        /// Size of this table
        /// </summary>
        public uint size;

        /// <summary>
        /// Maximum entries
        /// </summary>
        public uint max;

        /// <summary>
        /// Number of active entries
        /// </summary>
        public uint num_entries;

        /// <summary>
        /// Offset to the FST string table
        /// </summary>
        public long string_base;

        /// <summary>
        /// The file entries
        /// </summary>
        public List<FileEntry> FileEntries = new List<FileEntry>();

        #endregion Fields
    }

    /// <summary>
    /// Represents the return result after searchin the FST
    /// </summary>
    public enum FST_Result
    {
        /// <summary>
        /// Returned when the last object of the search was found to be a file when a directory was expected
        /// </summary>
        FST_NOTDIR = 0,

        /// <summary>
        /// Returned when the last object of the search was found to be a directory
        /// </summary>
        FST_FOUNDPARENT = 1,

        /// <summary>
        /// Returned when a part of the search wasnt found
        /// </summary>
        FST_INVALIDENTRY = -1
    };
}
