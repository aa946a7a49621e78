using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace SolneNo
{
    /// <summary>
    /// 최근 활동: 달력, 날짜별 문서 목록, 선택한 문서의 정보
    /// </summary>
    public partial class ActivityPage : Page
    {
        public ActivityPage()
        {
            InitializeComponent();

            List<DocItem> docs = DocUtil.GetRecentDocs(Environment.GetFolderPath(Environment.SpecialFolder.Recent));

            DocList.ItemsSource = docs.Select(doc => new DocItemTemplate(doc)).ToList();
            DocList.Update();

            Calendar.HighlightDates = docs.Select(doc => doc.LastModified).ToList();
            Calendar.UpdateColors();

            // 날짜를 고르면 목록을 그 날짜의 머리글로 옮긴다.
            Calendar.SelectedDateChanged = arg => DocList.ScrollIntoDate(Calendar.SelectedDate.ToString("yyyy-MM-dd"));

            // 머리글을 오른쪽 클릭하면 문서 없이(null) 불린다.
            DocList.SelectionChanged = (sender, e) =>
            {
                if (sender != null)
                {
                    InfoPanel.DocItem = (DocItemTemplate)sender;
                    InfoPanel.UpdateInfo();
                }
            };
        }
    }
}
