// Replacement for the COM object Scripting.FileSystemObject, over System.IO, with only the members the library calls.
// Windows paths with backslashes are accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Scripting
{
    public class FileSystemObject
    {
        internal static string LocalPath(string path)
        {
            return path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Opens the file for reading as ASCII, one byte a character.
        /// </summary>
        public TextStream OpenTextFile(string path)
        {
            return new TextStream(Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(LocalPath(path))));
        }

        public Folder GetFolder(string path)
        {
            DirectoryInfo info = new DirectoryInfo(LocalPath(path));
            if (info.Exists == false)
            {
                throw new DirectoryNotFoundException("Path not found: " + path);
            }
            return new Folder(info);
        }

        public bool FileExists(string path)
        {
            return System.IO.File.Exists(LocalPath(path));
        }
    }

    public class TextStream
    {
        private string m_Text = string.Empty;
        private int m_Position = 0;

        internal TextStream(string text)
        {
            m_Text = text;
        }

        /// <summary>
        /// Returns the text up to the next LF, less a CR just before it; the last line needs no LF.
        /// </summary>
        public string ReadLine()
        {
            if (m_Position >= m_Text.Length)
            {
                throw new EndOfStreamException("Input past end of file");
            }
            int end = m_Text.IndexOf('\n', m_Position);
            if (end < 0)
            {
                end = m_Text.Length;
            }
            string line = m_Text.Substring(m_Position, end - m_Position);
            m_Position = end + 1;
            return line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
        }

        /// <summary>
        /// Ends the stream. The file was read whole when it was opened, so no handle stays open.
        /// </summary>
        public void Close()
        {
            m_Text = string.Empty;
            m_Position = 0;
        }
    }

    public class Folder
    {
        private DirectoryInfo m_Info = null;

        internal Folder(DirectoryInfo info)
        {
            m_Info = info;
        }

        /// <summary>
        /// The full path, with no trailing separator.
        /// </summary>
        public string Path
        {
            get
            {
                return System.IO.Path.TrimEndingDirectorySeparator(m_Info.FullName);
            }
        }

        public IEnumerable<Folder> Subfolders
        {
            get
            {
                return m_Info.GetDirectories().Select(d => new Folder(d)).ToList();
            }
        }

        public IEnumerable<File> Files
        {
            get
            {
                return m_Info.GetFiles().Select(f => new File(f.Name)).ToList();
            }
        }
    }

    public class File
    {
        private string m_Name = string.Empty;

        internal File(string name)
        {
            m_Name = name;
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }
    }
}
