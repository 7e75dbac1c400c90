/*
 * Decides whether a file is an intact gzip stream without throwing; any failure yields false.
 * IsValidGZipFile runs the checks in order. It opens the file and rejects anything shorter than
 * the 10-byte header plus the 8-byte trailer. It then reads the trailer's CRC-32 and uncompressed
 * size. Finally, it decompresses the whole file into memory and compares the content's length and
 * checksum with those trailer values.
 */
using System;
using System.IO;
using System.IO.Compression;
using Force.Crc32;

namespace Norlelia.Common.Validators
{
    public static class GZipFileValidator
    {
        private const int GZipHeaderSize = 10;
        private const int GZipTrailerSize = 8;
        private const int MinimumGZipFileSize = GZipHeaderSize + GZipTrailerSize;

        private static bool IsValidFilePath(string filePath)
        {
            return !string.IsNullOrWhiteSpace(filePath);
        }

        private static bool TryOpenFileForValidation(string filePath, out FileStream fileStream)
        {
            // Starts as null so the catch block knows whether there is a stream to dispose.
            fileStream = null;
            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                if (fileStream.Length < MinimumGZipFileSize)
                {
                    // A short file is closed here, so the caller receives a stream only on
                    // success.
                    fileStream.Dispose();
                    fileStream = null;
                    return false;
                }

                return true;
            }
            catch
            {
                fileStream?.Dispose();
                return false;
            }
        }

        private static bool TryReadTrailer(FileStream fileStream, out uint crc32, out uint size)
        {
            crc32 = 0;
            size = 0;

            try
            {
                // The trailer is the last eight bytes: the CRC-32 at offset 0 and the uncompressed
                // size at offset 4.
                fileStream.Seek(-GZipTrailerSize, SeekOrigin.End);
                byte[] trailer = new byte[GZipTrailerSize];
                if (fileStream.Read(trailer, 0, GZipTrailerSize) != GZipTrailerSize)
                {
                    return false;
                }

                crc32 = BitConverter.ToUInt32(trailer, 0);
                size = BitConverter.ToUInt32(trailer, 4);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool TryValidateContent(FileStream fileStream, uint expectedCrc32, uint expectedSize)
        {
            try
            {
                // Rewinds, because reading the trailer left the position at the end of the file.
                fileStream.Position = 0;

                // The GZipStream is created without leaveOpen, so disposing it also closes the
                // file stream; the caller's using block then disposes it again.
                using (var gzipStream = new GZipStream(fileStream, CompressionMode.Decompress))
                using (var memoryStream = new MemoryStream())
                {
                    gzipStream.CopyTo(memoryStream);
                    byte[] contentBytes = memoryStream.ToArray();

                    if (contentBytes.Length != (int)expectedSize)
                    {
                        return false;
                    }

                    // Force.Crc32 computes the checksum over the decompressed bytes.
                    uint actualCrc32 = Crc32Algorithm.Compute(contentBytes);
                    return actualCrc32 == expectedCrc32;
                }
            }
            catch
            {
                return false;
            }
        }

        public static bool IsValidGZipFile(string filePath)
        {
            if (!IsValidFilePath(filePath))
            {
                return false;
            }

            if (!TryOpenFileForValidation(filePath, out var fileStream))
            {
                return false;
            }

            using (fileStream)
            {
                if (!TryReadTrailer(fileStream, out var expectedCrc32, out var expectedSize))
                {
                    return false;
                }

                return TryValidateContent(fileStream, expectedCrc32, expectedSize);
            }
        }
    }
}
