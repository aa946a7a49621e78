/*
 * Wraps a DocItem as a display object whose properties format its name, folder, dates, size,
 * file-type description and shell icons from the item's OriginalPath. Each getter computes its
 * value on demand, so the size, time and type text query the file system or the registry on every
 * read. Those getters return empty text when the wrapped item is null or the file no longer
 * exists. EmptyItemTemplate reuses the same wrapper with fixed text for the case where there is no
 * file to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.IO;
using Microsoft.Win32;

namespace SolneNo
{
    public class DocItemTemplate
    {
        public DocItemTemplate(DocItem item)
        {
            this.item = item;
        }
        private DocItem item;

        public virtual String Name
        {
            get
            {
                return item.Name;
            }
        }

        public virtual string Desc
        {
            get
            {
                string desc;
                try
                {
                    // If GetDirectoryName throws, the catch shows the resource text instead of a
                    // folder.
                    string dir = System.IO.Path.GetDirectoryName(item.OriginalPath);
                    desc = string.Format("{0}", dir);
                }
                catch (Exception)
                {
                    desc = Properties.Resources.ActivityPage_FileNotExist_Panel;
                }

                return desc;
            }
        }

        // Note that this shouldn't be called from background thread
        public virtual ImageSource Icon
        {
            get
            {
                return IconUtil.GetShellIcon(item.OriginalPath);
            }
        }

        public virtual ImageSource LargeIcon
        {
            get
            {
                return IconUtil.GetShellLargeIcon(item.OriginalPath);
            }
        }



        public virtual bool Relevant { get; set; }
        public String Path
        {
            get{
                return item.OriginalPath;
            }
        }
        public String Date
        {
            get
            {
                // A null item yields empty text, just as LastModified below returns
                // default(DateTime) for the same case.
                if (item == null)
                {
                    return "";
                }
                return item.LastModified.ToString("yyyy-MM-dd");
            }
        }

        
        public DateTime LastModified
        {
            get
            {
                if (item == null)
                {
                    return new DateTime();
                }
                return item.LastModified;
            }
        }

        /// <summary>
        /// A null argument places this instance after it; otherwise the ordering comes from the
        /// wrapped items' own CompareTo.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null)
                return 1;
            else
            {
                var docItemTemplate = obj as DocItemTemplate;
                return item.CompareTo(docItemTemplate.item);
            }            
        }

        public String DateTime
        {
            get
            {
                if (item == null)
                {
                    return "";
                }
                // Unlike Date, this is blank for a file that has been deleted since the item was
                // recorded.
                if(false == File.Exists(item.OriginalPath))
                {
                    return "";
                }
                // The "tt" specifier inserts the current culture's AM/PM designator, so this text
                // follows the thread culture.
                return item.LastModified.ToString("yy.MM.dd tt h:mm:ss");
            }
        }

        public String ExtDesc
        {
            get
            {
                if (item == null)
                {
                    return "";
                }
                if (false == File.Exists(item.OriginalPath))
                {
                    return "";
                }
                // Fallback text with the extension in upper case and without its dot, e.g. ".docx"
                // becomes "DOCX".
                String ret = Properties.Resources.ActivityPage_UnknownExtension.Replace("%s", item.Extension.TrimStart('.').ToUpper());
                // Any exception during the lookup below ends in the catch and yields the fallback
                // text.
                try
                {
                    // If the registry contains both class name and description, return description.
                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(item.Extension))
                    {

                        if (key == null)
                        {
                            return ret;
                        }
                        // The extension key's default value names a class key, which is opened
                        // next to read its description.
                        String className = (String)key.GetValue(null, null);


                        using (RegistryKey classKey = Registry.ClassesRoot.OpenSubKey(className))
                        {

                            if (classKey == null)
                            {
                                return ret;
                            }
                            String desc = (String)classKey.GetValue(null, null);

                            if (String.IsNullOrWhiteSpace(desc))
                            {
                                return ret;
                            }
                            return desc;
                        }
                    }
                }
                catch (Exception)
                {
                    return ret;
                }
            }
        }

        public String Size
        {
            get
            {
                if (item == null)
                {
                    return "";
                }
                if (false == File.Exists(item.OriginalPath))
                {
                    return "";
                }
                long bytes = (new FileInfo(item.OriginalPath)).Length;
                const long factor = 1024;
                long unit = factor;
                // Walks the units from B upward and multiplies the limit by 1024 each step. For
                // 1536 bytes the B test fails, then 1536 < 1048576 gives 1536 * 1024 / 1048576 =
                // 1.50, shown as "1.50 KB". Byte counts have no space, e.g. "512B". Sizes of
                // 1024^6 bytes or more leave the loop and return empty text.
                String[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
                foreach (String unitName in units)
                {
                    if (bytes < unit)
                    {
                        if (unitName == "B")
                            return String.Format("{0}{1}", bytes, unitName);
                        else
                            return String.Format("{0:0.00} {1}", bytes * 1024d / unit, unitName);
                    }
                    unit *= factor;
                }
                return "";
            }
        }

        public int Count { get; set; }

        /// <summary>
        /// EmptyItemTemplate overrides this to "Center".
        /// </summary>
        public virtual String Align
        {
            get
            {
                return "Left";
            }
        }

        private static Dictionary<String, ImageSource> icons = new Dictionary<string, ImageSource>();
        private static Dictionary<String, ImageSource> largeIcons = new Dictionary<string, ImageSource>();
    }

    // Dummy one for 'no file' case
    public class EmptyItemTemplate : DocItemTemplate
    {
        /// <summary>
        /// The dummy item still backs Path, the dates, Size and LargeIcon, which this class does
        /// not override.
        /// </summary>
        public EmptyItemTemplate(DocItem dummy)
            : base(dummy)
        {
            // empty
        }

        public override string Name
        {
            get
            {
                return "no file";
            }
        }

        public override string Desc
        {
            get
            {
                return "asdf";
            }
        }

        // Note that this shouldn't be called from background thread
        public override ImageSource Icon
        {
            get
            {
                // No icon for the placeholder entry.
                return null;
            }
        }

        public override string Align
        {
            get
            {
                return "Center";
            }
        }
    }
}
