/*
 * Folder helpers: a temp download folder created on demand, and a trailing backslash added in
 * place. Inside this class Path means itself, so System.IO.Path is written in full.
 */
namespace SolneNo.UpdateCheck.UpdateControl.Util
{
    class Path
    {
        //  임시 폴더 아래의 다운로드 폴더, 없으면 만든다
        public static string GetDownloadTempPath()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TalretecUpdate");
            System.IO.Directory.CreateDirectory(path);
            return path;
        }

        public static void AddBackslash(ref string path)
        {
            if (!path.EndsWith(@"\"))
            {
                path += @"\";
            }
        }
    }
}
