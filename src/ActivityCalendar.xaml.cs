/*
 * Builds a month calendar from a fixed pool of 42 day cells, laid out as six rows of seven, and
 * recolours them to show the displayed month, the selected day and a caller-supplied set of marked
 * days. The constructor creates the cells once and wires their mouse handlers. DrawMonth maps cell
 * i to DisplayDateStart plus i days, and every handler turns a cell back into a date through its
 * list position. Month navigation by button or Space, and clicks on days, change DisplayDate or
 * SelectedDate, repaint through UpdateColor and then raise DisplayDateChanged or
 * SelectedDateChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using System.Data;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Globalization;

namespace SolneNo
{
    public partial class ActivityCalendar : UserControl
    {
        /// <summary>
        /// Callback type shared by both notifications: DisplayDateChanged always passes null, while
        /// SelectedDateChanged passes the previously selected date.
        /// </summary>
        public delegate void ACEvent(object arg);

        /// <summary>
        /// Day cells in grid order; a cell's index is its day offset from DisplayDateStart, which
        /// BorderToDate relies on, so the list must keep its creation order.
        /// </summary>
        List<Border> dayButtons = new List<Border>();
        /// <summary>
        /// The Sunday on or before the first of DisplayDate's month; DrawMonth sets it and every
        /// cell-to-date conversion reads it.
        /// </summary>
        DateTime DisplayDateStart;
        DateTime DisplayDateEnd;
        public DateTime ActivityDateStart;
        public DateTime ActivityDateEnd;

        /// <summary>
        /// Drawing reads only its year and month; the day part is just carried along by AddMonths.
        /// </summary>
        public DateTime DisplayDate;
        public DateTime SelectedDate;
        /// <summary>
        /// Days drawn with the marked style and tooltip, compared by date only; edits show only
        /// after UpdateColors or the next DrawMonth.
        /// </summary>
        public List<DateTime> HighlightDates = new List<DateTime>();
        public ACEvent DisplayDateChanged;
        public ACEvent SelectedDateChanged;

        public ActivityCalendar()
        {
            InitializeComponent();

            // The day-of-week labels keep their existing text only for ko-KR; every other culture
            // gets these English abbreviations.
            if (Properties.Resources.Culture.IetfLanguageTag != "ko-KR")
            {
                this.sunLabel.Text = "Sun";
                this.monLabel.Text = "Mon";
                this.tueLabel.Text = "Tue";
                this.wedLabel.Text = "Wed";
                this.thuLabel.Text = "Thu";
                this.friLabel.Text = "Fri";
                this.satLabel.Text = "Sat";
            }


            int i;
            // Creates the six-by-seven pool once; later months reuse these cells and change only
            // their text and colours.
            for (i = 0; i < 42; i++)
            {
                Border newDayButton = new Border();
                TextBlock newDayButtonText = new TextBlock();
                newDayButtonText.VerticalAlignment = VerticalAlignment.Center;
                newDayButtonText.HorizontalAlignment = HorizontalAlignment.Center;
                newDayButtonText.TextAlignment = TextAlignment.Center;
                newDayButtonText.FontFamily = new FontFamily("Tahoma");
                newDayButtonText.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x33, 0x33));

                // Placeholder of column and row numbers; DrawMonth at the end of the constructor
                // replaces it with the day number.
                newDayButtonText.Text = (i % 7).ToString() + "," + (i / 7 + 2).ToString();

                newDayButton.Child = newDayButtonText;
                newDayButton.BorderBrush = null;
                newDayButton.BorderThickness = new Thickness(1);
                newDayButton.Margin = new Thickness(0,1,3,0);
                newDayButton.Background = null;
                newDayButton.SnapsToDevicePixels = true;

                newDayButton.MouseEnter += new MouseEventHandler(day_MouseEnter);
                newDayButton.MouseLeave += new MouseEventHandler(day_MouseLeave);
                newDayButton.MouseDown += new MouseButtonEventHandler(day_MousePush);
                newDayButton.MouseUp += new MouseButtonEventHandler(day_MouseClick);

                Grid.SetColumn(newDayButton, i % 7);
                // Weeks start at grid row 3: cell 0 lands in column 0, row 3 and cell 41 in column
                // 6, row 8.
                Grid.SetRow(newDayButton, 1 + (i / 7) + 2);
                grid.Children.Add(newDayButton);
                dayButtons.Add(newDayButton);
            }

            // Mirroring for Arabic Language.
            if (Properties.Resources.Culture.IetfLanguageTag == "ar-SA")
            {
                // Change Button.
                this.prevButton.RenderTransformOrigin = new Point(0.5, 0.5);
                // Flips the arrow buttons horizontally around their centre so they point the other
                // way in the mirrored layout.
                ScaleTransform prevScale = new ScaleTransform();
                prevScale.ScaleX = -1;
                this.prevButton.RenderTransform = prevScale;

                this.nextButton.RenderTransformOrigin = new Point(0.5, 0.5);
                ScaleTransform nextScale = new ScaleTransform();
                nextScale.ScaleX = -1;
                this.nextButton.RenderTransform = nextScale;

                // Change the date format of the current culture.
                CultureInfo arCulture = new CultureInfo("ar");

                // A new DateTimeFormatInfo is culture-independent, so the long date pattern is the
                // only setting here that differs from those defaults.
                DateTimeFormatInfo info = new DateTimeFormatInfo();
                info.LongDatePattern = "MM/dd/yyyy";
                arCulture.DateTimeFormat = info;

                // This changes formatting for the whole UI thread, not just this control.
                System.Threading.Thread.CurrentThread.CurrentCulture = arCulture;
        
            }

            // DrawMonth needs DisplayDate set first; SelectedDate keeps its default value until a
            // day is clicked.
            DisplayDate = DateTime.Now;
            DrawMonth();
        }

        public void PrevClick(object sender, RoutedEventArgs e)
        {
            // Reapplies the hover look, replacing the pressed colours that PrevPush set.
            prev_MouseEnter(sender, e);

            // AddMonths clamps the day to the target month's length, which does not affect drawing
            // because only the year and month are read.
            DisplayDate = DisplayDate.AddMonths(-1);
            DrawMonth();

            if (DisplayDateChanged != null)
                DisplayDateChanged(null);
        }

        public void NextClick(object sender, RoutedEventArgs e)
        {
            next_MouseEnter(sender, e);

            DisplayDate = DisplayDate.AddMonths(1);
            DrawMonth();

            if (DisplayDateChanged != null)
                DisplayDateChanged(null);
        }

        /// <summary>
        /// Inverse of DrawMonth's layout: index i maps to DisplayDateStart plus i days, so index 10
        /// (row 1, column 3) is the Wednesday of the second week.
        /// </summary>
        internal DateTime BorderToDate(Border border)
        {
            int i = dayButtons.IndexOf(border);
            return DisplayDateStart.AddDays(i);
        }

        /// <summary>
        /// True when year, month and day all match, ignoring time of day, so a DateTime.Now value
        /// still matches a midnight cell date.
        /// </summary>
        internal bool DateEquals(DateTime x, DateTime y)
        {
            string str1 = x.Year.ToString() + "-" + x.Month.ToString() + "-" + x.Day.ToString();
            string str2 = y.Year.ToString() + "-" + y.Month.ToString() + "-" + y.Day.ToString();

            return str1.Equals(str2);
        }

        public void day_MouseEnter(object sender, RoutedEventArgs e)
        {
            Border dayButton = (Border)sender;

            // Cells spilling in from the previous or next month get no hover look.
            if (BorderToDate(dayButton).Month != DisplayDate.Month)
            {
                return;
            }

            BrushConverter bc = new BrushConverter();
            dayButton.Background = (Brush)bc.ConvertFrom("#D9E2F6");
            dayButton.BorderBrush = (Brush)bc.ConvertFrom("#90A5DC");
            dayButton.BorderThickness = new Thickness(1);

        }

        public void day_MouseLeave(object sender, RoutedEventArgs e)
        {
            Border dayButton = (Border)sender;

            UpdateColor(dayButton);
        }

        public void day_MousePush(object sender, RoutedEventArgs e)
        {
            Border dayButton = (Border)sender;

            // Applies the pressed colour whatever the month; MouseLeave or the next repaint
            // restores the cell's normal look.
            dayButton.Background = (Brush)(new BrushConverter().ConvertFrom("#C0CDEC"));

        }

        public void day_MouseClick(object sender, RoutedEventArgs e)
        {
            Border dayButton = (Border)sender;

            DateTime newDate = BorderToDate(dayButton);
            // Clicks on spill-over days are ignored, so a selection can only come from the
            // displayed month.
            if (newDate.Month != DisplayDate.Month)
            {
                return;
            }

            DateTime oldDate = SelectedDate;
            SelectedDate = newDate;
            // Repaints all cells so the previously selected one loses its selected style.
            UpdateColors();

            // Handlers receive the old date and read the new one from SelectedDate.
            if (SelectedDateChanged != null)
                SelectedDateChanged(oldDate);
        }
        
        public void UpdateColors()
        {
            foreach (Border dayButton in dayButtons)
            {
                UpdateColor(dayButton);
            }
        }

        /// <summary>
        /// Styles one cell in priority order: base text colour by month and Sunday, then the
        /// selected style, then the marked style for in-month days, otherwise a plain transparent
        /// cell.
        /// </summary>
        private void UpdateColor(Border border)
        {
            DateTime date = BorderToDate(border);
            TextBlock text = (TextBlock)border.Child;


            if (date.Month == DisplayDate.Month)
            {
                if (date.DayOfWeek == DayOfWeek.Sunday)
                    text.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0xB4, 0x46, 0x37));
                else
                    text.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x33, 0x33));
            }
            else
            {
                if (date.DayOfWeek == DayOfWeek.Sunday)
                    text.Foreground = Brushes.LightPink;
                else
                    text.Foreground = Brushes.LightGray;
            }

            BrushConverter bc = new BrushConverter();
            // Cleared first because cells are reused across months and only the marked branch sets
            // a tooltip.
            border.ToolTip = null;
            // This check has no month test, so the selected day is also drawn as selected where it
            // appears as a spill-over cell of a neighbouring month.
            if (DateEquals(SelectedDate, date))
            {
                border.Background = (Brush)bc.ConvertFrom("#4C73D5");
                border.BorderThickness = new Thickness(0);
                text.Foreground = Brushes.White;
                text.FontWeight = FontWeights.Bold;
                return;
            }

            // Spill-over cells never get the marked style, even if their date is in
            // HighlightDates.
            if ((date.Month == DisplayDate.Month) && (HighlightDates.Where<DateTime>(x => DateEquals(x, date)).Count() > 0))
            {
                border.BorderBrush = (Brush)bc.ConvertFrom("#90A5DC");
                border.Background = (Brush)bc.ConvertFrom("#E9EEFB");
                border.BorderThickness = new Thickness(1);
                border.ToolTip = Properties.Resources.ActivityPage_DayHasFile;
                text.Foreground = (Brush)bc.ConvertFrom("#335095");
                text.FontWeight = FontWeights.Bold;
                return;
            }
            // Clears hover or marked leftovers; the text colour was already set above.
            border.Background = Brushes.Transparent;
            border.BorderBrush = Brushes.Transparent;
            text.FontWeight = FontWeights.Normal;
            
        }

        /// <summary>
        /// Hover look for the previous-month button; PrevClick also calls it to leave the pressed
        /// state.
        /// </summary>
        public void prev_MouseEnter(object sender, RoutedEventArgs e)
        {
            prevBorder.BorderThickness = new Thickness(1d);
            prevBorder.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xd9, 0xe2, 0xf6));
            prevButton.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x50, 0x95));
        }

        public void prev_MouseLeave(object sender, RoutedEventArgs e)
        {
            prevBorder.BorderThickness = new Thickness(0d);
            prevBorder.Background = Brushes.Transparent;
            prevButton.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x33, 0x33));
        }

        /// <summary>
        /// Pressed look for the previous-month button, which PrevClick later swaps back to the
        /// hover look.
        /// </summary>
        public void PrevPush(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            prevBorder.BorderThickness = new Thickness(1);
            
            prevBorder.Background = (Brush)(bc.ConvertFrom("#C0CDEC"));

            prevButton.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x50, 0x95));
        }

        public void next_MouseEnter(object sender, RoutedEventArgs e)
        {
            nextBorder.BorderThickness = new Thickness(1);
            nextBorder.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xd9, 0xe2, 0xf6));
            nextButton.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x50, 0x95));
        }

        public void next_MouseLeave(object sender, RoutedEventArgs e)
        {
            nextBorder.BorderThickness = new Thickness(0);
            nextBorder.Background = Brushes.Transparent;
            nextButton.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x33, 0x33));
        }

        public void NextPush(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            nextBorder.BorderThickness = new Thickness(1);
            nextBorder.Background = (Brush)bc.ConvertFrom("#C0CDEC"); 
            nextButton.Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0x33, 0x50, 0x95));
        }

        /// <summary>
        /// Recomputes the visible range from DisplayDate and refreshes the text and colours of all
        /// 42 cells. If the first of the month is a Wednesday (DayOfWeek 3), DisplayDateStart is
        /// three days earlier, and cell 3 shows day 1. The first falls at most six cells in and a
        /// month has at most 31 days, so 42 cells always cover the whole month.
        /// </summary>
        public void DrawMonth()
        {
            DateTime d = DisplayDate;
            DateTime firstDayOfMonth = new DateTime(d.Year, d.Month, 1);
            DateTime lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);

            DisplayDateStart = firstDayOfMonth.AddDays(-1 * (int)firstDayOfMonth.DayOfWeek);
            // The Sunday after the last day; a last day on Saturday (6) adds one day.
            DisplayDateEnd = lastDayOfMonth.AddDays(7 - (int)lastDayOfMonth.DayOfWeek);

            String strTitle;
            // Year, a dot and a space, then the unpadded month number, so year Y and month 3 give
            // "Y. 3".
            strTitle = d.Year + ". " + d.Month.ToString();
            monthLabel.Text = strTitle;

            int i;
            for (i = 0; i < 42; i++)
            {
                Border dayButton = dayButtons[i];
                TextBlock dayButtonText = (TextBlock)dayButton.Child;

                DateTime currentDay = DisplayDateStart.AddDays(i);
                dayButtonText.Text = currentDay.Day.ToString();

                UpdateColor(dayButton);
            }
        }

        private void prevBorder_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void nextBorder_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// On release of Space, moves back one month, the keyboard counterpart of PrevClick without
        /// the hover styling.
        /// </summary>
        private void prevBorder_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                DisplayDate = DisplayDate.AddMonths(-1);
                DrawMonth();

                if (DisplayDateChanged != null)
                    DisplayDateChanged(null);
            }
        }

        private void nextBorder_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // On release of Space, moves forward one month, like NextClick.
            if (e.Key == Key.Space)
            {
                DisplayDate = DisplayDate.AddMonths(1);
                DrawMonth();

                if (DisplayDateChanged != null)
                    DisplayDateChanged(null);
            }
        }
                
    }
}
