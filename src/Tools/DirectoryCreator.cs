/*
 * Builds a directory path from pieces and creates it on disk. Pieces are joined without
 * separators. The + operator copies the list before appending, so it returns a new creator and
 * leaves the original unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Tools
{
    public class DirectoryCreator
    {
        List<string> directoryList = new List<string>();

        public DirectoryCreator(string startDir)
        {
            AppendDirectory(startDir);
        }

        public DirectoryCreator(DirectoryCreator rhs)
        {
            this.directoryList = rhs.directoryList.ToList();
        }

        public void AppendDirectory(string dir)
        {
            directoryList.Add(dir);
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent directories.
        /// </summary>
        public void CreateDirectory()
        {
            string fullPath = GetFullPath();
            if (Directory.Exists(fullPath) == false)
            {
                Directory.CreateDirectory(fullPath);
            }
        }

        public string GetFullPath()
        {
            // Each piece must carry its own separator: C:\data\ plus logs gives C:\data\logs,
            // while C:\data plus logs gives C:\datalogs.
            return string.Join("", directoryList); 
        }

        public static DirectoryCreator operator +(DirectoryCreator c1, string c2)
        {
            DirectoryCreator result = new DirectoryCreator(c1);
            result.AppendDirectory(c2);

            return result;
        }
    }
}
