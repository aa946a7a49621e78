using SolneNo.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static SolneNo.DocUtil;

namespace SolneNo
{
    /// <summary>
    ///  문저리스트의 항목을 표현하는 컨트롤
    /// </summary>
    public partial class ActivityListItem : UserControl
    {

        /// <summary>
        /// 문서 데이터 모델 템플릿 객체
        /// </summary>
        public DocItemTemplate DocItem;

        /// <summary>
        /// 문서 데이터 모델 필드 invalidate 여부
        /// </summary>
        private bool _relevant = true;

        /// <summary>
        /// 문서 데이터 모델 필드 invalidate 여부
        /// </summary>
        public bool Relevant
        {
            // Relevant drives the item's height: a relevant row is 26 for a header or 64 for an
            // unfolded document, and a row that is not relevant gets 0, so it takes no space in the
            // StackPanel.
            get => _relevant; set
            {
                _relevant = value;
                UpdateRelevant();
            }
        }

        /// <summary>
        /// 선택 여부 Binding
        /// </summary>
        private bool _selected = false;

        /// <summary>
        /// 선택 여부 Binding
        /// </summary>
        public bool Selected
        {
            // Setting Selected repaints at once; a cleared selection falls back to the hover or
            // plain colour, depending on MouseHit.
            get => _selected; set
            {
                _selected = value;
                UpdateBackground();
            }
        }

        /// <summary>
        /// 마우스 Hit 여부 Binding
        /// </summary>
        public bool MouseHit = false;

        /// <summary>
        /// 폴딩 여부 Binding
        /// </summary>
        private bool _folded = false;

        /// <summary>
        /// 폴딩 여부 Binding
        /// </summary>
        public bool Folded
        {
            // For a header, Folded only swaps the fold and unfold signs; for a document row it
            // collapses the height to 0 and stops the title taking focus.
            get => _folded; set
            {
                _folded = value;
                UpdateFold();
            }
        }

        /// <summary>
        /// 현재 항목이 날짜 header 여부 Binding
        /// </summary>
        public bool Header = false;

        /// <summary>
        /// 날짜 header 라벨 문자열 필드
        /// </summary>
        public string HeaderText;

        /// <summary>
        /// 스크롤오버 필드, ListViewItem이 StackPanel보다 커질 때 채우는 용도
        /// </summary>
        private double _scrollover = 0;

        /// <summary>
        /// 스크롤오버 필드, ListViewItem이 StackPanel보다 커질 때 채우는 용도
        /// </summary>
        public double ScrollOver
        {
            get => _scrollover;
            set
            {
                _scrollover = value;
                UpdateScrollOver();
            }
        }

        /// <summary>
        /// 첫 항목 여부
        /// </summary>
        private bool _first = false;

        /// <summary>
        /// 첫 항목 여부 필드 바인딩
        /// </summary>
        public bool FirstHeader
        {
            // The first header drops its top border, so the list does not begin with a double line
            // against the outer edge.
            get => _first;
            set
            {
                _first = value;
                if (value)
                {
                    Bd_Header.BorderThickness = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    Bd_Header.BorderThickness = new Thickness(0, 1, 0, 0);
                }
            }
        }

        /// <summary>
        /// 마지막 항목 여부
        /// </summary>
        private bool _last = false;

        /// <summary>
        /// 마지막 항목 여부 필드 바인딩
        /// </summary>
        public bool LastItem
        {
            // Only the last document of a date group gets a bottom border, which closes that group
            // before the next header.
            get => _last;
            set
            {
                _last = value;
                if (value)
                {
                    Bd.BorderThickness = new Thickness(0, 0, 0, 1);
                }
                else
                {
                    Bd.BorderThickness = new Thickness(0, 0, 0, 0);
                }
            }
        }

        //Component Constructors

        /// <summary>
        /// 리스트 항목 컨트롤 생성자
        /// </summary>
        /// <param name="content"></param>
        public ActivityListItem(DocItemTemplate content)
        {
            DocItem = content;
            // DocItem is assigned before InitializeComponent, and Relevant is set after it;
            // Relevant's setter writes Height, so the template has to be loaded first.
            InitializeComponent();
            Relevant = true;
            Icon.Source = DocItem.Icon;
            Title.Text = DocItem.Name;
            Desc.Text = DocItem.Desc;
        }

        /// <summary>
        /// 헤더타입 항목 생성자
        /// </summary>
        /// <param name="headerText"></param>
        public ActivityListItem(string headerText)
        {
            // Header must be true before anything reads it, because UpdateRelevant and UpdateFold
            // choose the 26 or 64 height from this flag.
            HeaderText = headerText;
            Header = true;
            InitializeComponent();
            Height = 26;
            header.Text = HeaderText;
            // A header hides the document Border and shows Bd_Header; both sit in the same Grid
            // cell, so only one may be visible.
            Bd.Visibility = Visibility.Hidden;
            Bd_Header.Visibility = Visibility.Visible;
        }


        //Helper Methods

        /// <summary>
        /// 스크롤 오버를 업데이트하여 마지막 ListViewItem의 높이를 수정한다.
        /// 목록이 짧을 때 남은 공간을 배경색 높이로 메꾸는데 쓰임
        /// </summary>
        private void UpdateScrollOver()
        {
            // A ScrollOver item is a filler only: both content borders are hidden, and its height
            // is set to the amount of space still missing, so a value of 0 leaves it with zero
            // height.
            Bd.Visibility = Visibility.Hidden;
            Bd_Header.Visibility = Visibility.Hidden;
            if (_scrollover > 0)
            {
                Bd_ScrollOver.Visibility = Visibility.Visible;
            }
            else
            {
                Bd_ScrollOver.Visibility = Visibility.Hidden;
            }
            Height = _scrollover;
            Bd_ScrollOver.Height = _scrollover;
        }

        /// <summary>
        /// 리스트 항목 모델이 변경될 수 있으며, Relevant 바인딩 필드가 리스트 표시의 여부를 결정하는데 쓴다. 이를 방지하기 위한 메서드
        /// </summary>
        private void UpdateRelevant()
        {
            if (_relevant)
            {
                if (Header)
                {
                    Height = 26;
                }
                else
                {
                    Height = _folded ? 0 : 64;
                }
            }
            else
            {
                Height = 0;
            }
        }

        /// <summary>
        /// 폴딩 여부 바인딩 필드에 따라 연결된 컨트롤의 폴딩을 맞추는 함수
        /// </summary>
        private void UpdateFold()
        {
            if (_folded)
            {
                if (Header)
                {
                    Sign_fold.Visibility = Visibility.Visible;
                    Sign_unfold.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Folding sets the height directly instead of hiding the row, so the offsets
                    // summed in ScrollIntoDate have to treat folded rows as 0.
                    Height = 0;
                    Title.Focusable = false;
                }
            }
            else
            {
                if (Header)
                {
                    Sign_fold.Visibility = Visibility.Hidden;
                    Sign_unfold.Visibility = Visibility.Visible;
                }
                else
                {
                    Height = _relevant ? 64 : 0;
                    Title.Focusable = true;
                }
            }
        }

        /// <summary>
        /// 배경색을 적용하는 함수
        /// </summary>
        private void UpdateBackground()
        {
            if (_selected)
            {
                // A selected row ignores hover, so moving the mouse in or out does not change its
                // colour.
                Bd.Background = (Brush)new BrushConverter().ConvertFrom("#EBEBEB");
            }
            else
            {
                if (MouseHit)
                {
                    Bd.Background = (Brush)new BrushConverter().ConvertFrom("#F5F5F5");
                    Bd_Header.Background = (Brush)new BrushConverter().ConvertFrom("#EBEBEB");
                    Bd_Header_Bottom_Hover.BorderThickness = new Thickness(0, 0, 0, 1);
                }
                else
                {
                    Bd.Background = (Brush)new BrushConverter().ConvertFrom("#FFFFFF");
                    Bd_Header.Background = (Brush)new BrushConverter().ConvertFrom("#F5F5F5");
                    Bd_Header_Bottom_Hover.BorderThickness = new Thickness(0, 0, 0, 0);
                }
            }
        }


        /// <summary>
        /// 마우스 컨트롤 오버이벤트 핸들러
        /// </summary>
        public void OnMouseEnter(object sender, EventArgs e)
        {
            MouseHit = true;
            UpdateBackground();
        }

        /// <summary>
        /// 마우스 컨트롤 오버 이벤트 핸들러
        /// </summary>
        public void OnMouseLeave(object sender, EventArgs e)
        {
            // While the title holds keyboard focus, the row stays marked as hit. Space, Enter and
            // clicks find their target through MouseHit, so clearing it here would lose that row.
            if (Title.IsFocused) { return; }
            MouseHit = false;
            UpdateBackground();
        }

        /// <summary>
        /// TextBlock 포커스 이벤트 핸들러
        /// </summary>
        private void Title_GotFocus(object sender, RoutedEventArgs e)
        {
            MouseHit = true;
            UpdateBackground();
        }

        /// <summary>
        /// TextBlock 포커스 이벤트 핸들러
        /// </summary>
        private void Title_LostFocus(object sender, RoutedEventArgs e)
        {
            MouseHit = false;
            UpdateBackground();
        }
    }
}
