using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using SolneNo.Properties;
using System.IO;
using System.Diagnostics;
using static SolneNo.DocUtil;
using static SolneNo.IconUtil;

namespace SolneNo
{
    /// <summary>
    /// 문서의 정보를 표시해주는 컨트롤
    /// </summary>
    public partial class DocInfoPanel : UserControl
    {
        /// <summary>
        /// 문서 정보 바인딩 변수
        /// </summary>
        public DocItemTemplate DocItem;

        /// <summary>
        /// 문서 정보 컨트롤 생성자
        /// </summary>
        public DocInfoPanel()
        {
            InitializeComponent();
            LoadStrings();
        }

        /// <summary>
        /// These extension lists and iconPreset are not read anywhere in this class.
        /// </summary>
        private string[] ext_hwp = new string[] { "hwp", "hwpx","hwt" };
        private string[] ext_show = new string[] { "show", "ppt", "pptx" };
        private string[] ext_cell = new string[] { "cell", "xls", "xlsx" };
        private string[] ext_word = new string[] { "doc", "docx","hwdt" };

         

        private Dictionary<string, BitmapImage> iconPreset = new Dictionary<string, BitmapImage>();

        /// <summary>
        /// 바인딩된 문서의 정보를 각 표시 컨트롤에 반영함
        /// </summary>
        public void UpdateInfo()
        {
            //Source, Name, Type, Size, Date
            icon.Source = Icon;
            nameText.Text = NameDesc;
            // A document that has gone missing still shows its name, but type, size and date are
            // blanked and the error text is given a fixed 60px height.
            if (System.IO.File.Exists(DocItem.Path)) 
            {
                typeText.Text = TypeDesc;
                sizeText.Text = SizeDesc;
                dateText.Text = DateDesc;
                errorText.Text = "";
                errorText.Height = 0;
            }
            else
            {
                errorText.Height = 60;
                errorText.Text = Properties.Resources.ActivityPage_FileNotExist_Panel;
                typeText.Text = "";
                sizeText.Text = "";
                dateText.Text = "";
            }
        }

        /// <summary>
        /// 생성자-Locale에 따른 문자열 변경
        /// </summary>
        private void LoadStrings()
        {          
            iconOverlay.Text = Properties.Resources.DocInfoPanel_IconOverlayText;
        }

        private void SetIconPresetMode(bool value)
        {
            // The value argument is not used; both preset and shell icons get the same 80x96
            // layout.
            icon.Width = 80;
            icon.Height = 96;
            icon.Margin = new Thickness(1, 0, 0, 0);
            iconOverlay.Margin = new Thickness(0, 81, 0, 0);
        }

        /// <summary>
        /// 문서 아이콘 프로퍼티
        /// </summary>
        public ImageSource Icon
        {
            get {
                // Reading this property also resets the icon layout, so it has a side effect on
                // every get. DocItem has to be set first.
                ImageSource src = IconUtil.GetPresetIcon(DocItem.Path);
                if (src != null)
                {
                    SetIconPresetMode(true);
                    return src;
                }
                else
                {
                    SetIconPresetMode(false);
                    return GetShellLargeIcon(DocItem.Path);
                }
            }
        }

        /// <summary>
        /// 문서 Type 문자열 프로퍼티
        /// </summary>
        public string TypeDesc => "• " + Properties.Resources.DocInfoPanel_Type + ": " + DocItem.ExtDesc;

        /// <summary>
        /// 문서 이름 프로퍼티
        /// </summary>
        public string NameDesc => DocItem.Name;

        /// <summary>
        /// 문서 크기 프로퍼티
        /// </summary>
        public string SizeDesc => "• " + Properties.Resources.DocInfoPanel_Size + ": " + DocItem.Size;

        /// <summary>
        /// 문서 날짜 프로퍼티
        /// </summary>
        public string DateDesc => "• " + Properties.Resources.DocInfoPanel_Date + ": " + DocItem.DateTime;

        /// <summary>
        /// 아이콘 오버레이 이벤트, 마우스가 올라가면 오버레이 배경을 진하게 함
        /// </summary>
        public void icon_MouseEnter(object sender, MouseEventArgs e)
        {
            // The overlay alpha goes from 153 (about 60%) to 204 (80%) on hover, matching
            // #99000000 in the XAML.
            iconOverlay.Background = new SolidColorBrush(Color.FromArgb(204, 0, 0, 0));
        }

        /// <summary>
        /// 아이콘 오버레이 이벤트, 마우스가 벗어나면 오버레이 배경을 원래대로 함
        /// </summary>
        public void icon_MouseLeave(object sender, MouseEventArgs e)
        {
            iconOverlay.Background = new SolidColorBrush(Color.FromArgb(153, 0, 0, 0));
        }

        /// <summary>
        /// 바인딩된 경로에 맞는 파일을 실행시킴
        /// </summary>
        public void icon_Click(object sender, MouseButtonEventArgs e)
        {
            // A file that exists but cannot be opened shows the launch error.
            if(DocItem != null && System.IO.File.Exists(DocItem.Path))
            {
                try
                {
                    System.Diagnostics.Process.Start(DocItem.Path);
                }catch(Exception e1)
                {
                    new HomePageMsgBox(e1.Message).Show();
                }
                return;
            }
            if (DocItem == null) { return; }
            HomePageMsgBox msg = new HomePageMsgBox(Properties.Resources.ActivityPage_FileNotExist.Replace("%s", DocItem.Name));
            msg.Show();
        }


    }
}
