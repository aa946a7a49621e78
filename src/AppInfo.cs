namespace SolneNo
{
    /// <summary>
    /// 다운로드 대기 목록의 한 항목
    /// </summary>
    public class AppInfo
    {
        public string UpdateURL { get; set; }       // 설치 파일 주소
        public string Product { get; set; }         // 제품 이름(<Product>_Setup.exe)
        public string DownloadIndex { get; set; }   // 앱의 인덱스(Tag)
    }
}
