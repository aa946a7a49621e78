/*
 * Downloads one AppInfo's setup file over HTTP and reports the server's status code. DownloadApps
 * streams the body in 64 KB chunks, passes progress to HomePage.ProgressValue, and stops early
 * once HomePage.IsDownloadAbort turns true. Complete then tells the caller whether the setup file
 * was kept.
 */
using System;
using System.IO;
using System.Net;

namespace SolneNo
{
    /// <summary>
    /// Downloads one app's setup to AppDownloadDir as "<Product>_Setup.exe". The data goes to a
    /// partial file first, so a broken or cancelled download never looks finished.
    /// </summary>
    public class AppsDownloadClient
    {
        private AppInfo TargetInfo;

        public bool Complete { get; private set; }

        public AppsDownloadClient(AppInfo targetInfo)
        {
            TargetInfo = targetInfo;
        }

        // 응답의 상태 코드(오류 응답 포함), 응답이 없으면 null
        public HttpStatusCode? DownloadApps()
        {
            string SetupPath = Constants.AppDownloadDir + TargetInfo.Product + "_Setup.exe";
            string PartialPath = SetupPath + ".part";
            // Reset first so a client used again never reports an earlier success.
            Complete = false;

            HttpWebResponse Response;
            try
            {
                Response = (HttpWebResponse)WebRequest.Create(TargetInfo.UpdateURL).GetResponse();
            }
            catch (WebException ex)
            {
                // Error replies such as 404 arrive as a WebException carrying the response; its
                // status code is returned and Complete stays false.
                Response = ex.Response as HttpWebResponse;
                if (Response == null)
                {
                    // No response at all, as when the host cannot be reached.
                    return null;
                }
                Response.Close();
                return Response.StatusCode;
            }

            using (Response)
            {
                try
                {
                    Directory.CreateDirectory(Constants.AppDownloadDir);
                    using (Stream Input = Response.GetResponseStream())
                    using (FileStream Output = File.Create(PartialPath))
                    {
                        long Total = Response.ContentLength;
                        long Received = 0;
                        byte[] Buffer = new byte[64 * 1024];
                        int Read;
                        while (!HomePage.IsDownloadAbort && (Read = Input.Read(Buffer, 0, Buffer.Length)) > 0)
                        {
                            Output.Write(Buffer, 0, Read);
                            Received += Read;
                            // ContentLength is -1 when the server sends no length, so progress is
                            // skipped.
                            if (Total > 0)
                            {
                                HomePage.ProgressValue(Received, Total, 2);
                            }
                        }
                        // Examples: Total 1000 and Received 1000 gives true; Received 800 of 1000
                        // gives false; Total -1 accepts any length. An abort always gives false.
                        Complete = !HomePage.IsDownloadAbort && (Total < 0 || Received == Total);
                    }

                    if (Complete)
                    {
                        // File.Move fails when the destination exists, so an older setup is
                        // deleted first.
                        File.Delete(SetupPath);
                        File.Move(PartialPath, SetupPath);
                    }
                }
                catch (Exception)
                {
                    Complete = false;
                }

                if (!Complete && File.Exists(PartialPath))
                {
                    File.Delete(PartialPath);
                }
                return Response.StatusCode;
            }
        }
    }
}
