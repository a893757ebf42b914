namespace GameCube
{
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// Class representing a single gamecube iso image to be 
    /// added to the multigame dvd image
    /// </summary>
    public class ISOEntry
    {
        #region Fields (7) 

        /// <summary>
        /// Is this image to be attempted to be compressed to fit onto the dvd
        /// </summary>
        private bool _Compress;

        /// <summary>
        /// The games name
        /// </summary>
        private string _GameName;

        /// <summary>
        /// The games banner graphic
        /// </summary>
        private Bitmap _Graphic;

        /// <summary>
        /// Full path to the iso image
        /// </summary>
        private string _ImagePath;

        /// <summary>
        /// The size in bytes of this iso
        /// </summary>
        private long _size;
        /// <summary>
        /// Zero until a compression pass sets it; the constructor starts every entry uncompressed.
        /// </summary>
        private long _CompressedSize;
        private string _compressedImagePath;

        /// <summary>
        /// Where the image starts inside the file at ImagePath
        /// </summary>
        private long _Offset;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Default constructor
        /// </summary>
        public ISOEntry()
        {
            // Compression is opt-in, so a new entry counts at its full Size until Compress is set.
            _CompressedSize = 0;
            _Compress = false;
        }

        #endregion Constructors 

        #region Properties (8) 

        /// <summary>
        /// Gets or sets the games name
        /// </summary>
        public string GameName
        {
            get { return _GameName; }
            set { _GameName = value; }
        }
        /// <summary>
        /// Gets or sets the banner graphic
        /// </summary>
        public Bitmap Graphic
        {
            get { return _Graphic; }
            set { _Graphic = value; }
        }
        /// <summary>
        /// Full path to the image
        /// </summary>
        public string ImagePath
        {
            get { return _ImagePath; }
            set { _ImagePath = value; }
        }
        /// <summary>
        /// Gets or sets where the image starts inside ImagePath, 0 for a plain image
        /// </summary>
        public long Offset
        {
            get { return _Offset; }
            set { _Offset = value; }
        }
        /// <summary>
        /// The size in bytes of the iso
        /// </summary>
        public long Size
        {
            get { return _size; }
            set { _size = value; }
        }
        /// <summary>
        /// The size of this iso image after compressing it
        /// </summary>
        public long CompressedSize
        {
            get { return _CompressedSize; }
            set { _CompressedSize = value; }
        }
        /// <summary>
        /// Gets the compressed image&apos;s file name
        /// </summary>
        public string CompressedImageName
        {
            // Only a file name is built here, for example "game.iso" gives "game.compressed.iso";
            // CompressedImagePath holds the full location separately.
            get { return System.IO.Path.GetFileNameWithoutExtension(_ImagePath) + ".compressed.iso"; }
        }
        /// <summary>
        /// Gets or sets the path to the images compressed version
        /// </summary>
        public string CompressedImagePath
        {
            get { return _compressedImagePath; }
            set { _compressedImagePath = value; }
        }
        /// <summary>
        /// Gets or sets if this image is to be compressed
        /// </summary>
        public bool Compress
        {
            get { return _Compress; }
            set { _Compress = value; }
        }

        #endregion Properties 

        #region Methods (2) 

        // Public Methods (2) 

        public override bool Equals(object obj)
        {
            // Two entries are equal when their image paths match exactly, so adding the same file
            // twice is detected whatever its name or graphic. The match is ordinal and
            // case-sensitive.
            ISOEntry entry = obj as ISOEntry;
            if (entry == null) return false;
            if (ImagePath == entry.ImagePath) return true;
            return false;
        }

        /// <summary>
        /// Follows ImagePath, which Equals compares, so equal entries hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ImagePath == null ? 0 : ImagePath.GetHashCode();
        }

        #endregion Methods 
    }
}
