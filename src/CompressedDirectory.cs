using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace DRAVOLIA.Vision.Vissig
{
    /// <summary>
    /// A directory whose files are packed into a zip archive (used to write the parts of an
    /// Excel workbook into the .xlsx file). The entries are named by their path relative to the
    /// directory, with forward slashes.
    /// </summary>
    public class CompressedDirectory
    {
        private string directory_;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompressedDirectory"/> class.
        /// </summary>
        /// <param name="directory">The directory whose files are compressed.</param>
        public CompressedDirectory(string directory)
        {
            directory_ = directory;
        }

        /// <summary>
        /// Writes all files of the directory and its subdirectories into a zip archive.
        /// An existing file is overwritten.
        /// </summary>
        /// <param name="fileName">The name of the zip archive to write.</param>
        public void Compress(string fileName)
        {
            string root = Path.GetFullPath(directory_).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);

            using (ZipOutputStream zip = new ZipOutputStream(File.Create(fileName)))
            {
                zip.SetLevel(6);
                foreach (string file in files)
                {
                    string relativeName = file.Substring(root.Length + 1);
                    FileInfo info = new FileInfo(file);
                    ZipEntry entry = new ZipEntry(ZipEntry.CleanName(relativeName));
                    entry.DateTime = info.LastWriteTime;
                    entry.Size = info.Length;
                    zip.PutNextEntry(entry);
                    using (FileStream input = File.OpenRead(file))
                    {
                        input.CopyTo(zip);
                    }
                    zip.CloseEntry();
                }
                zip.Finish();
            }
        }
    }
}
