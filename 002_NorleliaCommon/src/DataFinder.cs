/*
 * Searches byte arrays and streams for the first occurrence of a byte pattern, and reads single
 * bytes by index. It returns NotFoundValue (-1) when nothing matches or the index is outside the
 * data. Both searches try the pattern at each start position in turn. The stream methods seek, so
 * the stream must support seeking. After a search or a successful read, they leave the stream at
 * offset 0 rather than at the caller's position.
 */
using System.IO;

namespace Norlelia.Common
{
    internal class DataFinder : IDataFinder
    {
        public const int NotFoundValue = -1;

        public int FindIndexOf(byte[] source, byte[] pattern)
        {
            ValidateUtilities.CheckArgumentNull(source, nameof(source));
            ValidateUtilities.CheckArgumentNullOrEmpty(pattern, nameof(pattern));

            if (pattern.Length > source.Length)
            {
                return NotFoundValue;
            }

            // The last start tried is source.Length - pattern.Length. For source {1,2,3,2,3} and
            // pattern {2,3}, the match at start 1 is returned.
            for (var i = 0; i <= source.Length - pattern.Length; i++)
            {
                var found = true;
                for (var j = 0; j < pattern.Length; j++)
                {
                    if (source[i + j] != pattern[j])
                    {
                        found = false;
                        break;
                    }
                }

                if (found)
                {
                    return i;
                }
            }

            return NotFoundValue;
        }

        public int FindIndexOf(Stream source, byte[] pattern)
        {
            ValidateUtilities.CheckArgumentNull(source, nameof(source));
            ValidateUtilities.CheckArgumentNullOrEmpty(pattern, nameof(pattern));

            if (pattern.Length > source.Length)
            {
                return NotFoundValue;
            }

            // find first byte of pattern match in stream
            source.Seek(0, SeekOrigin.Begin);
            int i = -1;
            int read;
            do
            {
                i++;
                // Each attempt seeks back to start i, because a partial match has already read
                // past it.
                source.Seek(i, SeekOrigin.Begin);
                read = source.ReadByte();
                var found = true;

                for (var j = 0; j < pattern.Length; j++)
                {
                    if (read == pattern[j])
                    {
                        read = source.ReadByte();
                    }
                    else
                    {
                        found = false;
                        break;
                    }
                }

                if (found)
                {
                    source.Seek(0, SeekOrigin.Begin);
                    return i;
                }
            } while (read >= 0);

            source.Seek(0, SeekOrigin.Begin);
            return NotFoundValue;
        }

        public int FindByte(byte[] source, int index)
        {
            ValidateUtilities.CheckArgumentNull(source, nameof(source));
            if (index < 0 || index >= source.Length)
            {
                return NotFoundValue;
            }

            // The byte is returned as a value from 0 to 255, so it cannot be confused with
            // NotFoundValue.
            return source[index];
        }

        public int FindByte(Stream source, int index)
        {
            ValidateUtilities.CheckArgumentNull(source, nameof(source));
            if (index < 0 || index >= source.Length)
            {
                return NotFoundValue;
            }

            source.Position = index;
            int code = source.ReadByte();
            source.Seek(0, SeekOrigin.Begin);

            return code;
        }
    }
}
