namespace GameCube.Tests
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Builds small GameCube images for the tests: header, apploader, a DOL, and an FST holding the
    /// root file opening.bnr and a directory "files" with a.bin and b.bin, spread out so that
    /// compressing shrinks the image.
    /// </summary>
    internal static class TestImage
    {
        /// <summary>
        /// Where each file lies in the image and how long it is: opening.bnr, a.bin, b.bin
        /// </summary>
        internal static readonly int[] FileOffsets = { 0x10000, 0x30000, 0x60000 };
        internal static readonly int[] FileSizes = { 0x1820, 0x1234, 0x800 };

        internal static string Write(string directory, string fileName, string gameName)
        {
            byte[] image = new byte[0x80000];
            Encoding.ASCII.GetBytes("GTST01", 0, 6, image, 0);
            Put(image, 0x1C, 0xC2339F3D);
            Encoding.ASCII.GetBytes(gameName, 0, gameName.Length, image, 0x20);
            Put(image, 0x420, 0x3000);
            Put(image, 0x424, 0x4000);
            Put(image, 0x428, 5 * 12 + 30);
            Put(image, 0x42C, 5 * 12 + 30);

            // Apploader: code and trailer sizes; a DOL with a text and a data section.
            Put(image, 0x2454, 0x100);
            Put(image, 0x2458, 0x20);
            Put(image, 0x3000, 0x100);
            Put(image, 0x3000 + 0x90, 0x200);
            Put(image, 0x3000 + (7 * 4), 0x300);
            Put(image, 0x3000 + 0x90 + (7 * 4), 0x100);

            // FST: root, opening.bnr, files/, files/a.bin, files/b.bin; then the string table.
            uint[] words =
            {
                0x01000000, 0, 5,
                0x00000000, (uint)FileOffsets[0], (uint)FileSizes[0],
                0x0100000C, 0, 5,
                0x00000012, (uint)FileOffsets[1], (uint)FileSizes[1],
                0x00000018, (uint)FileOffsets[2], (uint)FileSizes[2],
            };
            for (int i = 0; i < words.Length; i++)
            {
                Put(image, 0x4000 + (i * 4), words[i]);
            }

            Encoding.ASCII.GetBytes("opening.bnr\0files\0a.bin\0b.bin\0", 0, 30, image, 0x4000 + 60);

            for (int f = 1; f < FileOffsets.Length; f++)
            {
                for (int i = 0; i < FileSizes[f]; i++)
                {
                    image[FileOffsets[f] + i] = (byte)((i * 7) + f + gameName.Length);
                }
            }

            // Banner: pixel (0,0) opaque red as RGB5A1; pixel (5,1), in the second tile, blue at
            // alpha 4 of 7 as RGB4A3.
            Encoding.ASCII.GetBytes("BNR1", 0, 4, image, FileOffsets[0]);
            image[FileOffsets[0] + 0x20] = 0xFC;
            image[FileOffsets[0] + 0x20 + ((16 + 5) * 2)] = 0x40;
            image[FileOffsets[0] + 0x20 + ((16 + 5) * 2) + 1] = 0x0F;

            string path = Path.Combine(directory, fileName);
            File.WriteAllBytes(path, image);
            return path;
        }

        /// <summary>
        /// Reads a file's contents from the image that starts at <paramref name="offset"/>.
        /// </summary>
        internal static byte[] ReadFile(string path, long offset, FileEntry file)
        {
            byte[] data = new byte[file.size];
            using (FileStream stream = File.OpenRead(path))
            {
                stream.Position = offset + file.offset;
                stream.Read(data, 0, data.Length);
            }

            return data;
        }

        private static void Put(byte[] buffer, int index, uint value)
        {
            buffer[index] = (byte)(value >> 24);
            buffer[index + 1] = (byte)(value >> 16);
            buffer[index + 2] = (byte)(value >> 8);
            buffer[index + 3] = (byte)value;
        }
    }
}
