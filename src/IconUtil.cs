/*
 * Turns files into WPF images: either the shell's associated icon at 16 or 32 pixels, or, for
 * office document extensions, the matching app picture from Constants. PresetExtensions row i
 * belongs to the app at index i of Constants.EssentialAppsArray and EssentialAppsImagePng.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SolneNo
{
    public static class IconUtil
    {
        // 오피스 앱(Constants.EssentialAppsArray 순서)이 여는 문서의 확장자
        private static readonly string[][] PresetExtensions =
        {
            new[] { "hwp", "hwpx", "hwt" },
            new[] { "cell", "xls", "xlsx" },
            new[] { "show", "ppt", "pptx" },
            new[] { "pdf" },
            new[] { "doc", "docx", "hwdt" }
        };

        // GetHbitmap이 만든 GDI 비트맵을 지운다
        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);

        public static ImageSource GetShellIcon(string path)
        {
            return GetShellIcon(path, 16);
        }

        public static ImageSource GetShellLargeIcon(string path)
        {
            return GetShellIcon(path, 32);
        }

        // 오피스 앱의 문서이면 그 앱의 그림, 아니면 null
        public static ImageSource GetPresetIcon(string path)
        {
            // Example: report.HWPX gives hwpx, which is found in row 0, so the picture of the
            // first office app is used.
            string extension = Path.GetExtension(path).TrimStart('.').ToLower();
            for (int i = 0; i < PresetExtensions.Length; i++)
            {
                if (PresetExtensions[i].Contains(extension))
                {
                    // GetHbitmap creates a GDI bitmap the caller owns, so it is freed once the
                    // image source has been built.
                    IntPtr hBitmap = Constants.EssentialAppsImagePng[i].GetHbitmap();
                    ImageSource icon = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(hBitmap);
                    return icon;
                }
            }
            return null;
        }

        // 셸이 이 파일에 쓰는 아이콘, 파일이 없으면 null
        private static ImageSource GetShellIcon(string path, int size)
        {
            // Checked first because ExtractAssociatedIcon throws for a missing file.
            if (!File.Exists(path))
            {
                return null;
            }
            using (Icon icon = Icon.ExtractAssociatedIcon(path))
            {
                // The icon is disposed on leaving the using block; the size option scales the
                // result to size by size pixels.
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(size, size));
            }
        }
    }
}
