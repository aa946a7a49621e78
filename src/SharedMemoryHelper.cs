/*
 * Keeps one UTF-8 text in a named memory-mapped segment, reusing a segment this process already
 * opened. OpenSharedMemory must succeed before any read or write, since it creates the view.
 * Appending reads the whole text, then rewrites it from offset 0.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace SolneNo
{
    /// <summary>
    /// A named shared-memory segment holding one NUL-terminated text. Entries written one by one
    /// are joined with ';'. A segment this process has opened stays open, kept by name, for as
    /// long as the process runs; Dispose releases only this helper's view.
    /// </summary>
    public class SharedMemoryHelper
    {
        /// <summary>
        /// Entries are never removed, so each mapping stays alive after Dispose.
        /// </summary>
        private static Dictionary<string, MemoryMappedFile> OpenedMemory = new Dictionary<string, MemoryMappedFile>();
        private MemoryMappedFile SharedMemory = null;
        private MemoryMappedViewAccessor Accessor = null;
        private int Size = 0;

        public bool OpenSharedMemory(string name, int size)
        {
            // A repeated call keeps the first view and size.
            if (SharedMemory != null)
            {
                return true;
            }

            try
            {
                // When the name is already mapped, the size argument sets only the view's length.
                if (!OpenedMemory.TryGetValue(name, out SharedMemory))
                {
                    SharedMemory = MemoryMappedFile.CreateOrOpen(name, size);
                    OpenedMemory[name] = SharedMemory;
                }
                Accessor = SharedMemory.CreateViewAccessor(0, size);
                Size = size;
                return true;
            }
            catch (Exception)
            {
                // Drops the partly opened state, so a later call can retry.
                Dispose();
                return false;
            }
        }

        public void WriteMemory(string entry)
        {
            string text = ReadMemory();
            // For example, "Left:1" followed by entry "Top:2" becomes "Left:1;Top:2".
            Write(text == "" ? entry : text + ";" + entry);
        }

        public string ReadMemory()
        {
            byte[] data = new byte[Size];
            Accessor.ReadArray(0, data, 0, Size);
            // With no zero byte, as when a write filled the segment, all Size bytes are decoded.
            int length = Array.IndexOf(data, (byte)0);
            return Encoding.UTF8.GetString(data, 0, length < 0 ? Size : length);
        }

        public void ResetMemory()
        {
            Write("");
        }

        public void Dispose()
        {
            if (Accessor != null)
            {
                Accessor.Dispose();
                Accessor = null;
            }
            SharedMemory = null;
        }

        private void Write(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text + "\0");
            // Text longer than the segment is cut, losing its terminating zero.
            Accessor.WriteArray(0, data, 0, Math.Min(data.Length, Size));
        }
    }
}
