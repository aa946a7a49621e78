// Stand-in for the Windows Script Host shortcut object (see WshShell.cs). Save writes a shell link
// file: the header, a LinkInfo with the target as local base path, and the description, arguments
// and icon location as Unicode string data. An existing link's target is read back from its
// LinkInfo.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class IWshShortcut
    {
        private const int HeaderSize = 0x4C;
        private const int LinkInfoHeaderSize = 0x24;
        private const int VolumeIdSize = 0x11;
        private const uint HasLinkTargetIdList = 0x01;
        private const uint HasLinkInfo = 0x02;
        private const uint HasName = 0x04;
        private const uint HasArguments = 0x20;
        private const uint HasIconLocation = 0x40;
        private const uint IsUnicode = 0x80;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        private readonly string linkPath;

        public string Description { get; set; }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string IconLocation { get; set; }

        internal IWshShortcut(string linkPath)
        {
            this.linkPath = linkPath;
            TargetPath = "";
            try
            {
                if (File.Exists(linkPath))
                {
                    Read(File.ReadAllBytes(linkPath));
                }
            }
            catch (ArgumentException)
            {
                // A link cut short or not in the format leaves the target empty.
                TargetPath = "";
            }
        }

        public void Save()
        {
            string[] strings = { Description, Arguments, IconLocation };
            uint[] stringFlags = { HasName, HasArguments, HasIconLocation };
            uint flags = HasLinkInfo | IsUnicode;
            for (int i = 0; i < strings.Length; i++)
            {
                if (!string.IsNullOrEmpty(strings[i]))
                {
                    flags |= stringFlags[i];
                }
            }

            using (BinaryWriter writer = new BinaryWriter(File.Create(linkPath)))
            {
                // ShellLinkHeader: size, class id, flags, then attributes, times, size and icon
                // index left 0, show command 1 (normal window), hot key and reserved fields 0.
                writer.Write(HeaderSize);
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                writer.Write(new byte[36]);
                writer.Write(1);
                writer.Write(new byte[12]);

                WriteLinkInfo(writer, TargetPath ?? "");

                foreach (string text in strings)
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        writer.Write((ushort)text.Length);
                        writer.Write(Encoding.Unicode.GetBytes(text));
                    }
                }
                // Terminal block of the extra data.
                writer.Write(0);
            }
        }

        // LinkInfo with a VolumeID (fixed drive) and the target as local base path, in the
        // system's ANSI code page and in Unicode; the common path suffix is empty.
        private static void WriteLinkInfo(BinaryWriter writer, string target)
        {
            byte[] ansiPath = Encoding.Default.GetBytes(target + "\0");
            byte[] unicodePath = Encoding.Unicode.GetBytes(target + "\0");
            int localBasePathOffset = LinkInfoHeaderSize + VolumeIdSize;
            int commonPathSuffixOffset = localBasePathOffset + ansiPath.Length;
            int localBasePathOffsetUnicode = commonPathSuffixOffset + 1;
            int commonPathSuffixOffsetUnicode = localBasePathOffsetUnicode + unicodePath.Length;

            writer.Write(commonPathSuffixOffsetUnicode + 2);
            writer.Write(LinkInfoHeaderSize);
            writer.Write(1);
            writer.Write(LinkInfoHeaderSize);
            writer.Write(localBasePathOffset);
            writer.Write(0);
            writer.Write(commonPathSuffixOffset);
            writer.Write(localBasePathOffsetUnicode);
            writer.Write(commonPathSuffixOffsetUnicode);

            writer.Write(VolumeIdSize);
            writer.Write(3);
            writer.Write(0);
            writer.Write(0x10);
            writer.Write((byte)0);

            writer.Write(ansiPath);
            writer.Write((byte)0);
            writer.Write(unicodePath);
            writer.Write((short)0);
        }

        private void Read(byte[] data)
        {
            if (data.Length < HeaderSize || BitConverter.ToInt32(data, 0) != HeaderSize)
            {
                return;
            }
            uint flags = BitConverter.ToUInt32(data, 0x14);
            int position = HeaderSize;
            if ((flags & HasLinkTargetIdList) != 0)
            {
                position += 2 + BitConverter.ToUInt16(data, position);
            }
            if ((flags & HasLinkInfo) == 0 || (BitConverter.ToInt32(data, position + 8) & 1) == 0)
            {
                return;
            }

            int headerSize = BitConverter.ToInt32(data, position + 4);
            if (headerSize >= LinkInfoHeaderSize)
            {
                TargetPath = ReadString(data, position + BitConverter.ToInt32(data, position + 28), Encoding.Unicode)
                    + ReadString(data, position + BitConverter.ToInt32(data, position + 32), Encoding.Unicode);
            }
            else
            {
                TargetPath = ReadString(data, position + BitConverter.ToInt32(data, position + 16), Encoding.Default)
                    + ReadString(data, position + BitConverter.ToInt32(data, position + 24), Encoding.Default);
            }
        }

        // A NUL-terminated string: one zero byte ends ANSI text, two at an even step end Unicode.
        private static string ReadString(byte[] data, int start, Encoding encoding)
        {
            int step = (encoding == Encoding.Unicode) ? 2 : 1;
            int end = start;
            while (end + step <= data.Length && (data[end] != 0 || (step == 2 && data[end + 1] != 0)))
            {
                end += step;
            }
            return encoding.GetString(data, start, end - start);
        }
    }
}
