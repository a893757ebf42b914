/*
 * Exercises the single-game writer, which copies an image with its files packed at new offsets,
 * and the multi-game writer, which places several games behind one header. Each test writes an
 * image and reads it back with GameCubeISOReader. Record turns the writers' start, end and error
 * events into strings, so a test can assert the whole event sequence, including an error's
 * progress, cancelled flag and message. AssertSameFiles compares file names and contents between a
 * source image and a copy at any offset.
 */
namespace GameCube.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using GameCube.ISO;
    using Xunit;

    public class GameCubeISOWriterTests : IDisposable
    {
        private readonly string _Directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(this._Directory, true);
        }

        [Fact]
        public void CompressedImageIsSmallerAndReadsBackWithItsFilesAtNewOffsets()
        {
            string source = TestImage.Write(this._Directory, "game.iso", "Test Game");
            ISOEntry entry = ReadEntry(source, 0);
            string destination = Path.Combine(this._Directory, entry.CompressedImageName);
            GameCubeISOWriter writer = new GameCubeISOWriter(entry);
            List<string> log = Record(writer);

            writer.WriteCompressedImage(destination);

            // A successful write raises only start and end, and it fills in the entry's
            // CompressedImagePath and CompressedSize from the file written.
            Assert.Equal(new[] { "start", "end" }, log);
            Assert.Equal(destination, entry.CompressedImagePath);
            Assert.Equal(new FileInfo(destination).Length, entry.CompressedSize);
            Assert.True(entry.CompressedSize < entry.Size);
            AssertSameFiles(source, 0, destination, 0);
        }

        [Fact]
        public void CancelGivesAnErrorWithProgress4AndLeavesNoFile()
        {
            string destination = Path.Combine(this._Directory, "out.iso");
            GameCubeISOWriter writer = new GameCubeISOWriter(ReadEntry(TestImage.Write(this._Directory, "game.iso", "Test Game"), 0));
            List<string> log = Record(writer);
            // Cancelling from the first progress event ends the write with an error at progress 4,
            // flagged as cancelled, and no destination file remains.
            writer.ReportProgress += (s, e) => writer.Cancel();

            writer.WriteCompressedImage(destination);

            Assert.Equal(new[] { "start", "error 4 True Cancelled" }, log);
            Assert.False(File.Exists(destination));
        }

        [Fact]
        public void SourceThatCannotBeReadGivesAnErrorWithItsMessage()
        {
            string destination = Path.Combine(this._Directory, "out.iso");
            // The entry points at a file that does not exist, so the error comes at progress 0,
            // not cancelled, and its message names that file.
            GameCubeISOWriter writer = new GameCubeISOWriter(new ISOEntry { ImagePath = Path.Combine(this._Directory, "missing.iso") });
            List<string> log = Record(writer);

            writer.WriteCompressedImage(destination);

            Assert.Equal(2, log.Count);
            Assert.StartsWith("error 0 False ", log[1]);
            Assert.Contains("missing.iso", log[1]);
            Assert.False(File.Exists(destination));
        }

        [Fact]
        public void MultiGameImageHoldsHeaderTableAndEachGameWithItsNameAndFiles()
        {
            ISOEntry first = ReadEntry(TestImage.Write(this._Directory, "first.iso", "First"), 0);
            new GameCubeISOWriter(first).WriteCompressedImage(Path.Combine(this._Directory, first.CompressedImageName));
            // The first game already has a compressed copy and is marked Compress. The second is
            // not marked, and it gets a new GameName that the reader must give back.
            first.Compress = true;
            ISOEntry second = ReadEntry(TestImage.Write(this._Directory, "second.iso", "Second"), 0);
            second.GameName = "Renamed";
            string destination = Path.Combine(this._Directory, "multi.iso");
            GameCubeMultiGameISOWriter writer = new GameCubeMultiGameISOWriter(new[] { first, second }, RegionCode.USA, GCOSVersion.Version4_0);
            List<string> log = Record(writer);

            writer.CreateImage(destination);

            Assert.Equal(new[] { "start", "end" }, log);
            byte[] header = File.ReadAllBytes(destination);
            Assert.Equal("RGCOSD", System.Text.Encoding.ASCII.GetString(header, 0, 6));
            // The big-endian word at 0x458 reads 1 for this USA image.
            Assert.Equal(new byte[] { 0, 0, 0, 1 }, Slice(header, 0x458, 4));
            // Games start on 0x20000 boundaries, and the first starts right after the header. For
            // example, a compressed first game of 0x31000 bytes ends at 0x51000, so the second
            // starts at 0x60000.
            long secondStart = (0x20000 + first.CompressedSize + 0x1FFFF) & ~0x1FFFFL;
            // The table at 0x40 holds big-endian start words, 0x20000 and then secondStart,
            // followed by a zero word. The byte pattern holds only while secondStart is below
            // 0x1000000.
            Assert.Equal(new byte[] { 0, 2, 0, 0, 0, (byte)(secondStart >> 16), 0, 0, 0, 0, 0, 0 }, Slice(header, 0x40, 12));

            List<ISOEntry> games = GameCubeISOReader.ReadMultiGameImage(destination);
            Assert.Equal(new[] { "First", "Renamed" }, games.ConvertAll(g => g.GameName));
            Assert.Equal(new[] { 0x20000L, secondStart }, games.ConvertAll(g => g.Offset));
            // The last game runs to the end of the file, so its size is whatever remains after its
            // start.
            Assert.Equal(header.Length - secondStart, games[1].Size);
            AssertSameFiles(first.ImagePath, 0, destination, 0x20000);
            AssertSameFiles(second.ImagePath, 0, destination, secondStart);
        }

        [Fact]
        public void GameExtractedFromMultiGameImageReadsBackAsItsSource()
        {
            string source = TestImage.Write(this._Directory, "second.iso", "Second");
            string multi = Path.Combine(this._Directory, "multi.iso");
            ISOEntry[] games = { ReadEntry(TestImage.Write(this._Directory, "first.iso", "First"), 0), ReadEntry(source, 0) };
            new GameCubeMultiGameISOWriter(games, RegionCode.PAL, GCOSVersion.Version3_0).CreateImage(multi);
            ISOEntry game = GameCubeISOReader.ReadMultiGameImage(multi)[1];
            string destination = Path.Combine(this._Directory, "extracted.iso");

            // The game read from the multi-game image carries its start offset, so the writer
            // copies it out as a standalone image at offset 0.
            new GameCubeISOWriter(game).WriteCompressedImage(destination);

            Assert.Equal("Second", ReadEntry(destination, 0).GameName);
            AssertSameFiles(source, 0, destination, 0);
        }

        [Fact]
        public void TooManyGamesOrAGameBeyond4GiBIsAnError()
        {
            ISOEntry game = ReadEntry(TestImage.Write(this._Directory, "game.iso", "Game"), 0);
            ISOEntry huge = new ISOEntry { ImagePath = game.ImagePath, GameName = "Huge", Size = 0x100000000L };
            string destination = Path.Combine(this._Directory, "multi.iso");

            // Forty-nine null entries trip the count check, so that check has to run before any
            // entry is read.
            GameCubeMultiGameISOWriter tooMany = new GameCubeMultiGameISOWriter(new List<ISOEntry>(new ISOEntry[49]), RegionCode.USA, GCOSVersion.Version3_0);
            List<string> log = Record(tooMany);
            tooMany.CreateImage(destination);
            Assert.Equal(new[] { "start", "error 0 False A multi-game image holds at most 48 games." }, log);

            // huge claims 4 GiB, so the game after it would start at or beyond 4 GiB, past what
            // the header's 4-byte start words hold. This error also leaves no destination file.
            GameCubeMultiGameISOWriter beyond = new GameCubeMultiGameISOWriter(new[] { huge, game }, RegionCode.USA, GCOSVersion.Version3_0);
            log = Record(beyond);
            beyond.CreateImage(destination);
            Assert.Equal(new[] { "start", "error 0 False Game would start at 4 GiB or beyond." }, log);
            Assert.False(File.Exists(destination));
        }

        /// <summary>
        /// Keeps the reader open only while CreateEntry reads the image at the given offset.
        /// </summary>
        private static ISOEntry ReadEntry(string path, long offset)
        {
            using (GameCubeISOReader reader = new GameCubeISOReader(path, offset))
            {
                return reader.CreateEntry();
            }
        }

        private static List<string> Record(GameCubeISOWriter writer)
        {
            List<string> log = new List<string>();
            writer.ReportStart += (s, e) => log.Add("start");
            writer.ReportEnd += (s, e) => log.Add("end");
            // Errors log their progress, cancelled flag and message, as in "error 4 True
            // Cancelled".
            writer.ReportError += (s, e) => log.Add(string.Format("error {0} {1} {2}", e.Progress, e.cancelled, e.Message));
            return log;
        }

        /// <summary>
        /// Asserts that both images hold the same files with the same contents, the copy's each at
        /// a multiple of 0x8000 where it was moved.
        /// </summary>
        private static void AssertSameFiles(string expected, long expectedOffset, string actual, long actualOffset)
        {
            using (GameCubeISOReader original = new GameCubeISOReader(expected, expectedOffset))
            using (GameCubeISOReader copy = new GameCubeISOReader(actual, actualOffset))
            {
                Assert.Equal(original.FileTable.FileEntries.ConvertAll(f => f.name), copy.FileTable.FileEntries.ConvertAll(f => f.name));
                // Index 0 is the root and directories carry no data, so only file entries past the
                // root are compared. Each is read at its image's start plus the file's own offset.
                for (int i = 1; i < copy.FileTable.FileEntries.Count; i++)
                {
                    FileEntry file = copy.FileTable.FileEntries[i];
                    if (file.flags == FileEntryType.TYPE_FILE)
                    {
                        Assert.True(file.offset % 0x8000 == 0);
                        Assert.Equal(TestImage.ReadFile(expected, expectedOffset, original.FileTable.FileEntries[i]), TestImage.ReadFile(actual, actualOffset, file));
                    }
                }
            }
        }

        private static byte[] Slice(byte[] buffer, int index, int count)
        {
            byte[] slice = new byte[count];
            Array.Copy(buffer, index, slice, 0, count);
            return slice;
        }
    }
}
