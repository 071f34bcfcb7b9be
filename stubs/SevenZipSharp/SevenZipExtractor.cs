// Stand-in for SevenZipSharp: only the members PelnoDor calls, on SharpCompress (managed, no 7z.dll needed).
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;
using SharpCompress.Readers;

namespace SevenZip
{
    /// <summary>Reads a .7z archive, password-protected or not, from a stream the caller owns.</summary>
    public class SevenZipExtractor : IDisposable
    {
        private readonly SevenZipArchive _archive;
        private ReadOnlyCollection<string> _archiveFileNames;

        /// <summary>Opens the archive; the stream stays open after Dispose (the caller closes it).</summary>
        public SevenZipExtractor(Stream archiveStream, string password)
        {
            _archive = SevenZipArchive.Open(archiveStream, new ReaderOptions
            {
                Password = password,
                LeaveStreamOpen = true
            });
        }

        /// <summary>The names (with their paths inside the archive) of all the archive's entries.</summary>
        public ReadOnlyCollection<string> ArchiveFileNames
        {
            get
            {
                if (_archiveFileNames == null)
                {
                    _archiveFileNames = _archive.Entries.Select(e => e.Key).ToList().AsReadOnly();
                }

                return _archiveFileNames;
            }
        }

        /// <summary>Extracts every entry into the folder, keeping the archive's paths and overwriting files already there.</summary>
        public void ExtractArchive(string directory)
        {
            Directory.CreateDirectory(directory);
            using (IReader reader = _archive.ExtractAllEntries())
            {
                reader.WriteAllToDirectory(directory, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
            }
        }

        public void Dispose()
        {
            _archive.Dispose();
        }
    }
}
