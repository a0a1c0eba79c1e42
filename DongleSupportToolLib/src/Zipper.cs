using System.Collections.Generic;
using Ionic.Zip;

namespace DongleSupportToolLib
{
    /// <summary>
    /// Collects files into one archive that is written, and then released, only when Zip is called.
    /// </summary>
    public class Zipper
    {
        private ZipFile _zipFile;

        public string FileToZip { get; private set; }
        /// <param name="fileToZip">The name of the zip file to create</param>
        public Zipper(string fileToZip)
        {
            FileToZip = fileToZip;
            _zipFile = new ZipFile(FileToZip);
        }

        public void AddFiles(IEnumerable<string> files, string dirInZip)
        {
            // The false argument keeps files out of any directory structure other than dirInZip.
            _zipFile.AddFiles(files, false, dirInZip);
        }

        public void AddFile(string file, string dirInZip)
        {
            _zipFile.AddFile(file, dirInZip);
        }

        /// <summary>
        /// Add files to the zip file that match the file filter in the directory specified. Only adds the files to the root of the zip file.
        /// </summary>
        /// <param name="directory">Directory containing the files to ad to the zip file</param>
        /// <param name="fileFilter">A file filter to use when typing to find the files to add.</param>
        public void AddFilesFilter(string directory, string fileFilter)
        {
            // Only the top level of the directory is searched; subdirectories are not.
            var files = System.IO.Directory.GetFiles(directory, fileFilter);
            foreach (var file in files)
            {
                AddFile(file, "");
            }
        }

        public void Zip()
        {
            using (_zipFile)
            {
                _zipFile.Save(FileToZip);
            }
        }

        public void AddFolder(string folder)
        {
            _zipFile.AddDirectory(folder);
        }
    }
}
