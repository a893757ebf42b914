namespace GameCube.ISO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Writes a multi-game image in the GCOS single-layer layout: a header with the table of game
    /// offsets, then each game at the next multiple of 0x20000 with its name in its name field.
    /// </summary>
    public class GameCubeMultiGameISOWriter : GameCubeISOWriter
    {
        #region Fields (4)

        /// <summary>
        /// Where the first game starts; every game starts at a multiple of it
        /// </summary>
        private const long GameAlignment = 0x20000;

        /// <summary>
        /// The games, in the order on the disc
        /// </summary>
        private readonly IList<ISOEntry> _Games;

        /// <summary>
        /// The disc's region
        /// </summary>
        private readonly RegionCode _Region;

        /// <summary>
        /// The GCOS version whose ID the disc carries
        /// </summary>
        private readonly GCOSVersion _Version;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="GameCubeMultiGameISOWriter"/> class.
        /// </summary>
        /// <param name="games">The games, in the order on the disc</param>
        /// <param name="region">The disc's region</param>
        /// <param name="version">The GCOS version whose ID the disc carries</param>
        public GameCubeMultiGameISOWriter(IList<ISOEntry> games, RegionCode region, GCOSVersion version)
        {
            this._Games = games;
            this._Region = region;
            this._Version = version;
        }

        #endregion Constructors

        #region Methods (2)

        // Public Methods (1)

        /// <summary>
        /// Writes the multi-game image, each game from its compressed image where Compress is set.
        /// </summary>
        /// <param name="destinationImagePath">Where to write it</param>
        public void CreateImage(string destinationImagePath)
        {
            this.Write(destinationImagePath, this.WriteImage);
        }

        // Private Methods (1)

        private void WriteImage(FileStream output)
        {
            if (this._Games.Count > GameCubeISOReader.MaxGames)
            {
                throw new InvalidOperationException(string.Format("A multi-game image holds at most {0} games.", GameCubeISOReader.MaxGames));
            }

            byte[] header = new byte[GameAlignment];
            Encoding.ASCII.GetBytes(GameCubeISOReader.MultiGameIDs[(int)this._Version], 0, 6, header, 0);
            GameCubeISOReader.PutUInt32(header, 0x1C, GameCubeISOReader.Magic);
            GameCubeISOReader.PutUInt32(header, GameCubeISOReader.RegionOffset, (uint)this._Region);

            long[] starts = new long[this._Games.Count];
            long end = GameAlignment;
            long total = 0;
            for (int i = 0; i < starts.Length; i++)
            {
                starts[i] = (end + GameAlignment - 1) & ~(GameAlignment - 1);
                if (starts[i] >= 0x100000000L)
                {
                    throw new InvalidOperationException(this._Games[i].GameName + " would start at 4 GiB or beyond.");
                }

                GameCubeISOReader.PutUInt32(header, GameCubeISOReader.GameTableOffset + (i * 4), (uint)starts[i]);
                long length = this._Games[i].Compress ? this._Games[i].CompressedSize : this._Games[i].Size;
                end = starts[i] + length;
                total += length;
            }

            this.Total = total;
            output.Write(header, 0, header.Length);
            for (int i = 0; i < starts.Length; i++)
            {
                ISOEntry game = this._Games[i];
                output.Position = starts[i];
                using (FileStream source = new FileStream(game.Compress ? game.CompressedImagePath : game.ImagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    this.Copy(source, game.Compress ? 0 : game.Offset, output, game.Compress ? game.CompressedSize : game.Size, game.GameName);
                }

                // The name field holds the game's name, NUL-padded and NUL-ended.
                byte[] name = new byte[GameCubeISOReader.NameLength];
                byte[] text = Encoding.Default.GetBytes(game.GameName ?? string.Empty);
                Array.Copy(text, name, Math.Min(text.Length, name.Length - 1));
                output.Position = starts[i] + GameCubeISOReader.NameOffset;
                output.Write(name, 0, name.Length);
            }

            output.SetLength(end);
        }

        #endregion Methods
    }
}
