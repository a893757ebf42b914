/*
 * Exercises the GameCube image reader against the image TestImage builds. The constructor checks
 * and loads the image, CreateEntry derives name, size and banner, Search resolves paths in the
 * file table, and the static ReadMultiGameImage and CheckImage work from a path. Each test gets a
 * fresh temporary directory that Dispose removes.
 */
namespace GameCube.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using GameCube.ISO;
    using Xunit;

    public class GameCubeISOReaderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test writes into its own directory,
        /// and Dispose deletes it with its contents.
        /// </summary>
        private readonly string _Directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(this._Directory, true);
        }

        [Fact]
        public void CreateEntryReadsNameSizeFilesAndBannerInRealColours()
        {
            string path = TestImage.Write(this._Directory, "game.iso", "Test Game");
            using (GameCubeISOReader reader = new GameCubeISOReader(path, 0))
            {
                ISOEntry entry = reader.CreateEntry();

                Assert.Equal("Test Game", entry.GameName);
                Assert.Equal(new FileInfo(path).Length, entry.Size);
                // The table lists the root first with an empty name, then entries in order, a
                // directory before its children.
                Assert.Equal(new[] { "", "opening.bnr", "files", "a.bin", "b.bin" }, reader.FileTable.FileEntries.ConvertAll(f => f.name));
                Assert.Equal(0x3000u, reader.FileTable.mainexec);
                Assert.Equal(5u, reader.FileTable.num_entries);
                // Index 3 is a.bin, the second file, so its offset is FileOffsets[1].
                Assert.Equal(TestImage.FileOffsets[1], reader.FileTable.FileEntries[3].offset);
                // Pixel (0,0) holds 0xFC00, whose set top bit selects RGB5A1 and gives full red at
                // alpha 255. Pixel (5,1) holds 0x400F, whose clear top bit selects RGB4A3, so blue
                // 15 becomes 255 and alpha 4 of 7 scales to 4 * 255 / 7 = 145.
                Assert.Equal(Color.FromArgb(255, 255, 0, 0), entry.Graphic.GetPixel(0, 0));
                Assert.Equal(Color.FromArgb(4 * 255 / 7, 0, 0, 255), entry.Graphic.GetPixel(5, 1));
                Assert.Equal(new Size(96, 32), entry.Graphic.Size);
            }
        }

        [Fact]
        public void SearchGivesEachOfItsThreeAnswers()
        {
            using (GameCubeISOReader reader = new GameCubeISOReader(TestImage.Write(this._Directory, "game.iso", "Test Game"), 0))
            {
                int index;
                // A path that ends at a file and a path that runs on through a file both answer
                // FST_NOTDIR with that file's index. A directory answers FST_FOUNDPARENT, and a
                // name absent at the level searched answers FST_INVALIDENTRY.
                Assert.Equal(FST_Result.FST_NOTDIR, reader.Search("files/b.bin", out index));
                Assert.Equal(4, index);
                Assert.Equal(FST_Result.FST_FOUNDPARENT, reader.Search("files", out index));
                Assert.Equal(2, index);
                Assert.Equal(FST_Result.FST_NOTDIR, reader.Search("opening.bnr/x", out index));
                Assert.Equal(1, index);
                Assert.Equal(FST_Result.FST_INVALIDENTRY, reader.Search("a.bin", out index));
            }
        }

        [Fact]
        public void FileWithoutTheMagicIsRefused()
        {
            string path = Path.Combine(this._Directory, "notes.iso");
            File.WriteAllBytes(path, new byte[0x1000]);

            InvalidDataException error = Assert.Throws<InvalidDataException>(() => new GameCubeISOReader(path, 0));
            Assert.Contains("not a GameCube image", error.Message);
        }

        [Fact]
        public void PlainImageIsRefusedAsMultiGameImage()
        {
            string path = TestImage.Write(this._Directory, "game.iso", "Test Game");

            InvalidDataException error = Assert.Throws<InvalidDataException>(() => GameCubeISOReader.ReadMultiGameImage(path));
            Assert.Contains("not a multi-game image", error.Message);
        }

        [Fact]
        public void CheckPassesAGoodImageAndNamesTheFileOfAnImageCutShort()
        {
            string path = TestImage.Write(this._Directory, "game.iso", "Test Game");
            List<int> progress = new List<int>();

            // The count of three covers only the files, not the root or the directory, and the
            // last progress value is 100.
            Assert.Equal(new[] { "Test Game: all 3 files lie inside the image." }, GameCubeISOReader.CheckImage(path, (s, e) => progress.Add(e.Progress)));
            Assert.Equal(100, progress[progress.Count - 1]);

            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                // Cutting the image to 0x60400 keeps a.bin whole but ends inside b.bin, which runs
                // from 0x60000 to 0x60800.
                stream.SetLength(TestImage.FileOffsets[2] + 0x400);
            }

            Assert.Equal(new[] { "Test Game: b.bin lies outside the image." }, GameCubeISOReader.CheckImage(path, (s, e) => { }));
        }

        [Fact]
        public void EntriesForOnePathHashAlike()
        {
            ISOEntry first = new ISOEntry { ImagePath = "/games/a.iso", GameName = "A" };
            ISOEntry second = new ISOEntry { ImagePath = "/games/a.iso", GameName = "B" };

            // The entries differ only in GameName, so neither equality nor the hash code takes the
            // name into account.
            Assert.Equal(first, second);
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
        }
    }
}
