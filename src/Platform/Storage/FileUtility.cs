/*
 * String helpers for paths that join with '/' but recognise both '/' and '\\' when splitting, plus
 * directory operations on the real file system. The extension methods work on plain strings.
 * filesTree walks an IWritableStorage by rebuilding relative paths. The delete and copy helpers
 * handle a folder's children before or after the folder itself, as the file system requires.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Platform.Storage {
    public static class FileUtility {
        // is used for all Path Combine operations
        public const char PathSeparator = '/';
        /// <summary>
        /// Used with LastIndexOfAny, so file and folder splits work on paths that mix separators.
        /// </summary>
        public static readonly char[] Separators = { PathSeparator, WindowsPathSeparator };
        public const char WindowsPathSeparator = '\\';

        public static bool isSeparator(char c) {
            return c == PathSeparator || c == WindowsPathSeparator;
        }

        // combines left and right path together
        // avoids double separator and is safe to call with empty string
        public static string combinePath(string left, string right) {
            // Only the last character of left is checked: ("a", "b") and ("a/", "b") both give
            // "a/b". An empty side returns the other side unchanged.
            if (String.IsNullOrEmpty(left))
                return right;
            if (String.IsNullOrEmpty(right))
                return left;

            char end = left[left.Length - 1];
            if (isSeparator(end)) {
                return left + right;

            }
            return left + PathSeparator + right;
        }

        public static string combinePaths(string left, string right) {
            return combinePath(left, right);
        }

        // removes last extension of path if it exists
        public static string withoutExtension(this string sourcePath) {
            // Cuts at the last dot anywhere in the string, so "dir.v2/file" becomes "dir".
            int index = sourcePath.LastIndexOf('.');
            if (index != -1) {
                return sourcePath.Substring(0, index);
            }
            return sourcePath;
        }

        // removes whole part of string from last separator
        // in practice this means file name
        public static string onlyFileName(this string sourcePath) {
            // "a/b\\c.txt" gives "c.txt"; a name without separators is returned as it is.
            int index = sourcePath.LastIndexOfAny(Separators);
            if (index != -1) {
                return sourcePath.Substring(index + 1);
            }
            return sourcePath;
        }

        // removes last part of string to last separator from file name
        // returns empty string if path has no separator
        public static string onlyFolderPath(this string sourcePath) {
            // "a/b/c.txt" gives "a/b".
            int index = sourcePath.LastIndexOfAny(Separators);
            if (index == -1) {
                return String.Empty;
            }
            return sourcePath.Substring(0, index);
        }

        public static bool doesFileNameHaveExtension(this string fileName) {
            // Any dot counts, including one in a folder name.
            return fileName.IndexOf('.') != -1;
        }

        public static string appendToPath(this string sourcePath, string pathToAppend) {
            return combinePath(sourcePath, pathToAppend);
        }

        public static List<string> filesTree(this IWritableStorage storage, string path) {
            List<string> all = new List<string>();
            filesTree(storage, all, path);
            return all;
        }

        static void filesTree(IWritableStorage storage, List<string> result, string path) {
            // Files of a folder come before those of its subfolders. The storage returns directory
            // entries as full paths, so only the last segment is kept and joined to the relative
            // path for the next call.
            result.AddRange(storage.getFiles(path));
            foreach (var directory in storage.getDirectories(path)) {
                filesTree(storage, result, FileUtility.appendToPath(path, Path.GetFileName(directory)));
            }
        }

        public static string toUnixPath(this string path) {
            return path.Replace('\\', FileUtility.PathSeparator);
        }

        public static bool isPathRelativeTo(this string path, string basePath) {
            // A plain prefix test, so "ab/c" counts as relative to "a".
            return path.StartsWith(basePath);
        }

        public static string pathRelativeTo(this string path, string basePath) {
            if (path.isPathRelativeTo(basePath) && basePath.Length > 0) {
                bool hadSeparator = isSeparator(basePath[basePath.Length - 1]);
                // The cut also skips the separator after the base when the base does not end with
                // one: ("base/x", "base") and ("base/x", "base/") both give "x". Math.Min makes
                // ("base", "base") give an empty string, and an empty base returns path unchanged.
                var relativePath = path.Substring(Math.Min(path.Length, basePath.Length + (hadSeparator ? 0 : 1)));
                return relativePath;
            }
            return path;
        }

        public static void createDirectoryForFile(string fullPathToFile) {
            string directoryPath = Path.GetDirectoryName(fullPathToFile);
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(directoryPath);
        }

        /// <summary>
        /// Deletes folder containing files and subfolders
        /// Using System.IO.Directory.Delete(recursive: true boolean option) doesn't work when deletion target folder has read only files or folders
        /// </summary>
        public static void deleteDirectoryRecursive(string targetDirectory) {
            string[] files = Directory.GetFiles(targetDirectory);
            string[] childDirectories = Directory.GetDirectories(targetDirectory);

            // Delete files
            foreach (string file in files) {
                // Clearing the attributes lets read-only files be deleted.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            // Recursively delete child folders
            foreach (string childDirectory in childDirectories) {
                deleteDirectoryRecursive(childDirectory);
            }

            // The non-recursive delete succeeds here because every file and child folder has
            // already been removed.
            Directory.Delete(targetDirectory, false);
        }

        public static void copyAndReplaceDirectory(string sourcePath, string targetPath) {
            // A missing source leaves the target untouched. Otherwise any existing folder or file
            // at the target is removed first, so the copy is never merged with old content.
            if (!Directory.Exists(sourcePath)) {
                return;
            }
            if (Directory.Exists(targetPath)) {
                deleteDirectoryRecursive(targetPath);
            }
            if (File.Exists(targetPath)) {
                File.Delete(targetPath);
            }
            Directory.CreateDirectory(targetPath);
            //Copy all the files
            foreach (string dirPath in Directory.GetFiles(sourcePath)) {
                // The target folder has just been created, so File.Copy without overwrite finds no
                // existing file.
                File.Copy(dirPath, Path.Combine(targetPath, Path.GetFileName(dirPath)));
            }

            //Copy all the subdirectories
            foreach (string newPath in Directory.GetDirectories(sourcePath)) {
                copyAndReplaceDirectory(newPath, Path.Combine(targetPath, Path.GetFileName(newPath)));
            }
        }
    }
}
