using System;
using System.IO;

namespace SolneNo
{
    /// <summary>
    /// 최근 문서 하나: 파일 이름, 경로, 확장자(점 포함), 수정한 날짜
    /// </summary>
    public class DocItem : IComparable<DocItem>
    {
        public string Name { get; private set; }
        public string OriginalPath { get; private set; }
        public string Extension { get; private set; }
        public DateTime LastModified { get; private set; }

        public DocItem(string path)
        {
            OriginalPath = path;
            Name = Path.GetFileName(path);
            Extension = Path.GetExtension(path);
            LastModified = File.GetLastWriteTime(path);
        }

        // 최근 문서가 앞에 온다.
        public int CompareTo(DocItem other)
        {
            return other.LastModified.CompareTo(LastModified);
        }
    }
}
