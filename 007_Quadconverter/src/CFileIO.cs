/*
 * Provides the file helpers used by the output writers. Text files are written relative to
 * CConfig.OutputPath and read relative to CConfig.ProjectPath, with target folders created first,
 * and several zip archives can be merged into one. Names are appended to those paths by plain
 * concatenation, so every file name passed in must start with a backslash, e.g.
 * \quadconfig\transfer\transfer.log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace Quadconverter
{
    class CFileIO
    {
        /// <summary>
        /// Default encoding for writeToFile and readFromFile; with ASCII, characters outside that
        /// range are written as '?'.
        /// </summary>
        public static Encoding encoding = Encoding.ASCII;
        public static String zipExtractingPath = @"\temp\zip\";

        public static void writeToFile(List<string> _content, String _filename)
        {
            String path = CConfig.OutputPath + _filename;
            CLog.logInfo("WRITING file: " + path);
            checkDirs(path);
            // Lines are joined with the platform newline and one more is appended, so the file
            // ends with a line break; an existing file is overwritten.
            File.WriteAllText(path, String.Join(Environment.NewLine, _content.ToArray()) + Environment.NewLine, encoding);
        }
        /// <summary>
        /// write files to folder with specific encoding
        /// </summary>
        public static void writeToFile(List<string> _content, String _filename, Encoding _enc)
        {
            String path = CConfig.OutputPath + _filename;
            CLog.logInfo("WRITING file: " + path);
            checkDirs(path);
            File.WriteAllText(path, String.Join(Environment.NewLine, _content.ToArray()) + Environment.NewLine, _enc);
        }

        public static void copyFile(String _fileSrc, String _fileDst)
        {
            String pathSrc = CConfig.OutputPath + _fileSrc;
            String pathDst = CConfig.OutputPath + _fileDst;
            checkDirs(pathDst);
            File.Copy(pathSrc, pathDst, true);
        }

        /// <summary>
        /// read one file, check if it does not exists, return empty list
        /// </summary>
        public static List<string> readFromFile(String _filename)
        {
            // A missing file gives an empty list instead of an exception, so callers can treat an
            // absent project file as having no lines.
            if (File.Exists(CConfig.ProjectPath + _filename))
            {
                String path = CConfig.ProjectPath + _filename;
                CLog.logInfo("READING file: " + path);
                return new List<String>(File.ReadAllLines(path, encoding));
            }
            else
                return new List<String>();
            ;
        }

        public static void checkDirs(String _path)
        {
            String dir = Path.GetDirectoryName(_path);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Opens each source with ZipFile and maps every entry name to the first source that
        /// contains it; because mergeZip runs this before the target exists, a source that cannot
        /// be read as a zip throws before any output file is created.
        /// </summary>
        public static void checkDuplicates(List<String> _sources)
        {
            Dictionary<String, String> files = new Dictionary<string, string>();
            foreach (String filename in _sources)
            {
                ZipFile zip = new ZipFile(filename);
                foreach (ZipEntry e in zip)
                {
                    if (!files.ContainsKey(e.Name))
                    {
                        files[e.Name] = filename;
                    }
                }
            }
        }

        /// <summary>
        /// Copies all entries of the sources, in list order, into one new archive at OutputPath +
        /// _target with compression level 9, replacing any existing target. It returns the entry
        /// names in the order written, including names that occur in more than one source. Only
        /// each entry's name is carried over, and its content is streamed in 2048-byte chunks until
        /// Read returns 0, which marks the end of the current entry.
        /// </summary>
        public static List<String> mergeZip(List<String> _sources, String _target)
        {
            List<String> savedEntries = new List<string>();
            checkDuplicates(_sources);
            checkDirs(CConfig.OutputPath + _target);
            ZipOutputStream zipout = new ZipOutputStream(File.Create(CConfig.OutputPath + _target));
            zipout.SetLevel(9);

            foreach (String filename in _sources)
            {
                CLog.logInfo("MERGING '" + filename + "' to '" + _target + "'");
                using (ZipInputStream zipin = new ZipInputStream(File.OpenRead(filename)))
                {
                    ZipEntry entry = zipin.GetNextEntry();
                    while (entry != null)
                    {
                        savedEntries.Add(entry.Name);
                        zipout.PutNextEntry(new ZipEntry(entry.Name));
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = zipin.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                zipout.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        entry = zipin.GetNextEntry();
                    }
                    zipin.Close();
                }
            }

            zipout.Close();
            return savedEntries;
        }
    }
}
