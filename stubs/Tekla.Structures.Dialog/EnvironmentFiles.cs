// Stand-in for Tekla.Structures.Dialog (the dialog library of the Tekla Structures host): see README.
// Attribute files are searched in the model's attributes folder, the model folder and the folders
// listed in TEKLA_ATTRIBUTE_DIRS (separated by the path separator).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Tekla.Structures.Dialog.UIControls
{
    public static class EnvironmentFiles
    {
        public static List<string> GetStandardPropertyFileDirectories()
        {
            var modelPath = new Tekla.Structures.Model.Model().GetInfo().ModelPath;
            var directories = new List<string> { Path.Combine(modelPath, "attributes"), modelPath };
            var extra = Environment.GetEnvironmentVariable("TEKLA_ATTRIBUTE_DIRS");
            if (!string.IsNullOrEmpty(extra))
            {
                directories.AddRange(extra.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries));
            }

            return directories;
        }

        /// <summary>The first existing file of that name in the folders, or null.</summary>
        public static FileInfo GetAttributeFile(List<string> directories, string fileName) =>
            directories.Select(d => new FileInfo(Path.Combine(d, fileName))).FirstOrDefault(f => f.Exists);

        public static FileInfo GetAttributeFile(string fileName) => GetAttributeFile(GetStandardPropertyFileDirectories(), fileName);

        /// <summary>
        /// The names of the files with that extension in the folders, without the extension (which
        /// may hold dots itself: "standard.X.britemex.json" with extension "X.britemex.json" is "standard").
        /// </summary>
        public static List<string> GetMultiDirectoryFileList(List<string> directories, string extension)
        {
            var suffix = "." + extension.TrimStart('.');
            return directories.Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "*" + suffix))
                .Select(f => Path.GetFileName(f))
                .Where(f => f.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                .Select(f => f.Substring(0, f.Length - suffix.Length))
                .Distinct()
                .ToList();
        }

        public static List<string> GetAttributeFiles(string extension) =>
            GetMultiDirectoryFileList(GetStandardPropertyFileDirectories(), extension);
    }
}
