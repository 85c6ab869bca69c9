using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using XPromterLite.Models;
using XPromterLite.Tools;
using XPromterLite.Views;

namespace XPromterLite
{
    /// <summary>
    /// The start window: the script editor, and the owner of the prompter and its other windows.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string ScriptFilter = "XAML (*.xaml)|*.xaml";

        private readonly XPromterWindow promterWindow;
        private readonly PreviewWindow previewWindow;
        private readonly MarkerWindow markerWindow;
        private readonly ReplaceWindow replaceWindow;
        private readonly List<MarkerInfo> lstMarkerInfo = new List<MarkerInfo>();
        private int promterX = 0, promterY = 0;

        public MainWindow()
        {
            InitializeComponent();

            // The other windows take their captions when they are built, so the language comes first.
            LanguageHelper.InitLanguageInfo();
            string language = ConfigHelper.GetValue("Language");
            if (!string.IsNullOrEmpty(language))
            {
                LanguageHelper.SelectLanguage(language);
            }

            // The service is bound before the preview window, whose timer reads it, is built.
            promterWindow = new XPromterWindow();
            XPromterLiteService.PromterWindow = promterWindow;
            previewWindow = new PreviewWindow { mainWindow = this };
            markerWindow = new MarkerWindow();
            markerWindow.ClickEvent += markerWindow_ClickEvent;
            replaceWindow = new ReplaceWindow();
            replaceWindow.ClickEvent += replaceWindow_ClickEvent;

            SetLanguage(language);
            comboFontFamily.ItemsSource = Fonts.SystemFontFamilies.OrderBy(it => it.Source);
            comboFontSize.ItemsSource = new double[] { 12, 16, 20, 24, 32, 40, 48, 60, 72, 96 };
            ApplyDocumentSetting();
        }

        private void SetLanguage(string valLanguage)
        {
            menuFile.Header = LanguageHelper.FileText;
            menuNew.Header = LanguageHelper.NewText;
            menuOpen.Header = LanguageHelper.OpenText;
            menuSaveAs.Header = LanguageHelper.SaveAsText;
            menuSetting.Header = LanguageHelper.SettingText;
            menuHelp.Header = LanguageHelper.HelpText;
            btnUndo.Content = LanguageHelper.UndoText;
            btnRedo.Content = LanguageHelper.RedoText;
            comboFontFamily.ToolTip = LanguageHelper.FontFamilyText;
            comboFontSize.ToolTip = LanguageHelper.FontSizeText;
            btnBold.Content = LanguageHelper.BoldText;
            btnItalic.Content = LanguageHelper.ItalicText;
            btnUnderline.Content = LanguageHelper.UnderLineText;
            btnLeft.Content = LanguageHelper.LeftText;
            btnCenter.Content = LanguageHelper.CenterText;
            btnRight.Content = LanguageHelper.RightText;
            btnFindReplace.Content = LanguageHelper.FindReplaceText;
            btnAddMarker.Content = LanguageHelper.AddMarkerText;
            btnMarkerMgr.Content = LanguageHelper.MarkerMgrText;
            btnStart.Content = LanguageHelper.StartText;
            btnPause.Content = LanguageHelper.PauseText;
            btnSync.Content = LanguageHelper.SyncText;
        }

        /// <summary>
        /// The prompter window is laid out off screen at the size of the screen that holds
        /// PromterX/PromterY, within the 1920 × 1080 buffers; the renderer shows what it captures.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            promterX = int.Parse(ConfigHelper.GetValue("PromterX"));
            promterY = int.Parse(ConfigHelper.GetValue("PromterY"));
            System.Drawing.Rectangle screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(promterX, promterY)).Bounds;
            int width = Math.Min(screen.Width, 1920);
            int height = Math.Min(screen.Height, 1080);
            promterWindow.Left = SystemParameters.VirtualScreenLeft - width;
            promterWindow.Top = SystemParameters.VirtualScreenTop;
            promterWindow.Show();

            previewWindow.Owner = this;
            markerWindow.Owner = this;
            replaceWindow.Owner = this;
            ApplyPreviewPos();
            previewWindow.Show();
            promterWindow.SetPreviewHandle(previewWindow.Handle);
            // Width first: the height setter rebuilds the renderer with both.
            promterWindow.PromterWidth = width;
            promterWindow.PromterHeight = height;
        }

        /// <summary>
        /// Closes every window this one opened; the marker and find windows only hide until
        /// NeedExit is set.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            markerWindow.NeedExit = true;
            replaceWindow.NeedExit = true;
            markerWindow.Close();
            replaceWindow.Close();
            previewWindow.Close();
            promterWindow.Close();
        }

        #region 文件
        private void menuNew_Click(object sender, RoutedEventArgs e)
        {
            rtbMain.Document.Blocks.Clear();
            ResetScript();
        }

        private void menuOpen_Click(object sender, RoutedEventArgs e)
        {
            string path = FileHelper.SelectFile(LanguageHelper.OpenText, ScriptFilter);
            if (path == null)
                return;
            if (!RTBContentHelper.OpenContent(rtbMain, path))
                return;
            ApplyDocumentSetting();
            ResetScript();
        }

        private void menuSaveAs_Click(object sender, RoutedEventArgs e)
        {
            string path = FileHelper.GetSaveFile("", ScriptFilter);
            if (path == "")
                return;
            RTBContentHelper.SaveContent(rtbMain, path);
        }

        /// <summary>
        /// A new script has no markers, and the prompter takes it from the top at speed 0.
        /// </summary>
        private void ResetScript()
        {
            lstMarkerInfo.Clear();
            markerWindow.RefreshUI(lstMarkerInfo);
            previewWindow.Reset();
            promterWindow.SetContent(rtbMain);
        }
        #endregion

        #region 编辑
        private void comboFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            rtbMain.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, comboFontFamily.SelectedItem);
            rtbMain.Focus();
        }

        private void comboFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            rtbMain.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, comboFontSize.SelectedItem);
            rtbMain.Focus();
        }

        private void rtbMain_TextChanged(object sender, TextChangedEventArgs e)
        {
            promterWindow?.SetContent(rtbMain);
        }
        #endregion

        #region 查找替换
        private void btnFindReplace_Click(object sender, RoutedEventArgs e)
        {
            replaceWindow.Reset();
            replaceWindow.Show();
            replaceWindow.Activate();
        }

        /// <summary>
        /// Replace first changes the selection when it is the text looked for; then both select the
        /// next match after the selection.
        /// </summary>
        private void replaceWindow_ClickEvent(object sender, bool valFindOrReplace, bool valForward, string valFindStr, string valReplaceStr)
        {
            if (string.IsNullOrEmpty(valFindStr))
                return;
            if (!valFindOrReplace && rtbMain.Selection.Text == valFindStr)
            {
                rtbMain.Selection.Text = valReplaceStr;
            }
            TextRange found = FindText(rtbMain.Selection.End, valFindStr);
            if (found == null)
            {
                replaceWindow.ShowInfo = LanguageHelper.NotFoundText;
                return;
            }
            replaceWindow.ShowInfo = "";
            rtbMain.Selection.Select(found.Start, found.End);
            found.Start.Paragraph?.BringIntoView();
        }

        /// <summary>
        /// The first match at or after valStart that lies within one run of text, or null.
        /// </summary>
        private static TextRange FindText(TextPointer valStart, string valText)
        {
            for (TextPointer pointer = valStart; pointer != null; pointer = pointer.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (pointer.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text)
                    continue;
                int index = pointer.GetTextInRun(LogicalDirection.Forward).IndexOf(valText, StringComparison.Ordinal);
                if (index >= 0)
                {
                    return new TextRange(pointer.GetPositionAtOffset(index), pointer.GetPositionAtOffset(index + valText.Length));
                }
            }
            return null;
        }
        #endregion

        #region 标记
        private void btnAddMarker_Click(object sender, RoutedEventArgs e)
        {
            MarkerEditWindow editWindow = new MarkerEditWindow { Owner = this, LstMarkerInfo = lstMarkerInfo };
            if (editWindow.ShowDialog() != true)
                return;
            lstMarkerInfo.Add(new MarkerInfo
            {
                MarkerId = editWindow.MarkerId,
                Comment = editWindow.Comment,
                Shortcut = editWindow.Shortcut,
                // Forward: text typed at the marker goes before it, so it stays on what follows.
                Position = rtbMain.CaretPosition.GetPositionAtOffset(0, LogicalDirection.Forward)
            });
            markerWindow.RefreshUI(lstMarkerInfo);
        }

        private void btnMarkerMgr_Click(object sender, RoutedEventArgs e)
        {
            markerWindow.RefreshUI(lstMarkerInfo);
            markerWindow.Show();
            markerWindow.Activate();
        }

        private void markerWindow_ClickEvent(object sender, MarkerInfo valMarker)
        {
            if (valMarker == null)
                return;
            JumpToMarker(valMarker);
        }

        /// <summary>
        /// The prompter's document is a copy of the editor's, so the marker's place there is the
        /// same offset from the start.
        /// </summary>
        private void JumpToMarker(MarkerInfo valMarker)
        {
            int offset = rtbMain.Document.ContentStart.GetOffsetToPosition(valMarker.Position);
            FlowDocument document = promterWindow.rtbMain.Document;
            TextPointer place = document.ContentStart.GetPositionAtOffset(offset) ?? document.ContentEnd;
            promterWindow.CurPos = GetPromterRow(place);
        }
        #endregion

        #region 提词
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            promterWindow.SetXY(promterX, promterY);
            promterWindow.SetPlayState(XPromterLiteTool.EPlayState.Play);
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            promterWindow.SetPlayState(XPromterLiteTool.EPlayState.Pause);
        }

        private void btnSync_Click(object sender, RoutedEventArgs e)
        {
            promterWindow.SetContent(rtbMain);
        }

        public void doPageUp()
        {
            SetPromterPos(promterWindow.CurPos - promterWindow.PromterHeight);
        }

        public void doPageDown()
        {
            SetPromterPos(promterWindow.CurPos + promterWindow.PromterHeight);
        }

        /// <summary>
        /// Kept within 0 and MoveHeight, so a short text stays at 0.
        /// </summary>
        private void SetPromterPos(int valPos)
        {
            promterWindow.CurPos = Math.Max(0, Math.Min(valPos, promterWindow.MoveHeight));
        }

        /// <summary>
        /// To the start of the paragraph above the prompter's position, or to the top.
        /// </summary>
        public void doChapterUp()
        {
            int pos = promterWindow.CurPos;
            promterWindow.CurPos = GetParagraphRows().Where(it => it < pos).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// To the start of the next paragraph below the prompter's position; after the last one it
        /// stays.
        /// </summary>
        public void doChapterDown()
        {
            int pos = promterWindow.CurPos;
            promterWindow.CurPos = GetParagraphRows().Where(it => it > pos).DefaultIfEmpty(pos).Min();
        }

        private IEnumerable<int> GetParagraphRows()
        {
            return promterWindow.rtbMain.Document.Blocks.Select(it => GetPromterRow(it.ContentStart));
        }

        /// <summary>
        /// The content row of a place in the prompter's document.
        /// </summary>
        private int GetPromterRow(TextPointer valPointer)
        {
            RichTextBox rtb = promterWindow.rtbMain;
            rtb.UpdateLayout();
            return (int)(valPointer.GetCharacterRect(LogicalDirection.Forward).Top + rtb.VerticalOffset);
        }

        /// <summary>
        /// PageUp and PageDown page the prompter, and a marker's shortcut letter jumps to it; the
        /// preview window hands its keys on to here. Keys typed while the editor has the keyboard
        /// focus stay text.
        /// </summary>
        public void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (rtbMain.IsKeyboardFocusWithin)
                return;
            if (e.Key == Key.PageUp)
            {
                doPageUp();
            }
            else if (e.Key == Key.PageDown)
            {
                doPageDown();
            }
            else
            {
                MarkerInfo marker = lstMarkerInfo.Find(it => it.Shortcut == e.Key.ToString());
                if (marker != null)
                    JumpToMarker(marker);
            }
        }
        #endregion

        #region 设置
        private void menuSetting_Click(object sender, RoutedEventArgs e)
        {
            ShowSettingWindow(false);
        }

        private void menuHelp_Click(object sender, RoutedEventArgs e)
        {
            ShowSettingWindow(true);
        }

        /// <summary>
        /// The dialog applies line height and language itself; the rest is applied once it closes.
        /// </summary>
        private void ShowSettingWindow(bool valAbout)
        {
            SettingWindow settingWindow = new SettingWindow { Owner = this, MainWindow = this };
            if (valAbout)
            {
                settingWindow.tabAbout.IsSelected = true;
            }
            settingWindow.ShowDialog();
            SetLanguage(ConfigHelper.GetValue("Language"));
            ApplyPreviewPos();
            ApplyDocumentSetting();
        }

        /// <summary>
        /// Moves the preview window to the saved corner of the work area; with none saved it stays
        /// where it is.
        /// </summary>
        private void ApplyPreviewPos()
        {
            string pos = ConfigHelper.GetValue("PreviewPos");
            if (pos == "")
                return;
            Rect area = SystemParameters.WorkArea;
            previewWindow.Left = pos.EndsWith("Right") ? area.Right - previewWindow.Width : area.Left;
            previewWindow.Top = pos.StartsWith("Bottom") ? area.Bottom - previewWindow.Height : area.Top;
        }

        /// <summary>
        /// The saved line height, applied as SettingWindow applies it, and the saved paragraph
        /// spacing: SpaceLine blank lines' space after each paragraph.
        /// </summary>
        private void ApplyDocumentSetting()
        {
            double lineHeight;
            if (double.TryParse(ConfigHelper.GetValue("LineHeight"), out lineHeight))
            {
                rtbMain.Document.LineHeight = lineHeight == 0 ? 0.1 : lineHeight;
            }
            int spaceLine;
            if (int.TryParse(ConfigHelper.GetValue("SpaceLine"), out spaceLine))
            {
                // A line is never lower than its font, whatever the line height says.
                double line = rtbMain.FontSize * rtbMain.FontFamily.LineSpacing;
                if (!double.IsNaN(rtbMain.Document.LineHeight))
                {
                    line = Math.Max(line, rtbMain.Document.LineHeight);
                }
                foreach (Block block in rtbMain.Document.Blocks)
                {
                    block.Margin = new Thickness(0, 0, 0, spaceLine * line);
                }
            }
        }
        #endregion
    }
}
