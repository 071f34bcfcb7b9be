// Stand-in for SevenZipSharp: only the members PelnoDor calls, on SharpCompress (managed, no 7z.dll needed).
namespace SevenZip
{
    /// <summary>Only the library-path setting is stood in for; nothing is compressed.</summary>
    public class SevenZipCompressor
    {
        /// <summary>The path last given to SetLibraryPath.</summary>
        internal static string LibraryPath { get; private set; }

        /// <summary>
        /// Remembers the path of the native 7-Zip library. SharpCompress is managed code and needs
        /// no native library, so the path is not loaded and need not exist.
        /// </summary>
        public static void SetLibraryPath(string libraryPath)
        {
            LibraryPath = libraryPath;
        }
    }
}
