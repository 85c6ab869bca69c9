/*
 * Tool window listing markers in the dgKeyMap grid. Double-clicking a row raises ClickEvent with
 * the selected marker. The context menu's edit item opens MarkerEditWindow on the selected marker,
 * writes the result back into the same list object and rebinds the grid. Closing only hides the
 * window unless NeedExit has been set first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using XPromterLite.Models;
using XPromterLite.Tools;

namespace XPromterLite.Views
{
    /// <summary>
    /// Interaction logic for MarkerWindow.xaml
    /// </summary>
    public partial class MarkerWindow : Window
    {
        /// <summary>
        /// Must be set to true before Close for the window to really close; otherwise Close just
        /// hides it.
        /// </summary>
        public bool NeedExit = false;
        
        public delegate void MarkerEventHandler(object sender, MarkerInfo valMarker);
        public MarkerEventHandler ClickEvent;

     
        public MarkerWindow()
        {
            InitializeComponent();
            SetLanguage("English");
        }

        private void SetLanguage(string valLanguage)
        {
            headerNo.Header = LanguageHelper.NoText;
            headerComment.Header = LanguageHelper.CommentText;
            headerShortcut.Header = LanguageHelper.ShortcutText;
            Title = LanguageHelper.MarkerWindowText;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (NeedExit == false)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void dgKeyMap_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // If no row is selected, the handler receives null.
            ClickEvent?.Invoke(this, (MarkerInfo)dgKeyMap.SelectedItem);
        }

        /// <summary>
        /// Edits the selected marker's comment and shortcut; it keeps its own id, and its shortcut
        /// is checked against the other markers only.
        /// </summary>
        private void MenuItem_Edit_Click(object sender, RoutedEventArgs e)
        {
            MarkerInfo marker = dgKeyMap.SelectedItem as MarkerInfo;
            if (marker == null)
                return;
            // The grid's ItemsSource must be a List<MarkerInfo>, as RefreshUI sets it.
            List<MarkerInfo> lstMarkerInfo = (List<MarkerInfo>)dgKeyMap.ItemsSource;
            MarkerEditWindow editWindow = new MarkerEditWindow();
            editWindow.Owner = this;
            // Leaving the edited marker out lets it keep its own shortcut without the dialog
            // flagging it as taken.
            editWindow.LstMarkerInfo = lstMarkerInfo.FindAll(it => it != marker);
            editWindow.tbComment.Text = marker.Comment;
            editWindow.tbShortcut.Text = marker.Shortcut;
            if (editWindow.ShowDialog() != true)
                return;
            // The dialog's new MarkerId is not copied, so the marker keeps its id.
            marker.Comment = editWindow.Comment;
            marker.Shortcut = editWindow.Shortcut;
            RefreshUI(lstMarkerInfo);
        }

        public void RefreshUI(List<MarkerInfo> valLstMarkerInfo)
        {
            // Numbers the rows from 1 in list order, so three markers get "1", "2" and "3".
            for (int i = 0; i < valLstMarkerInfo.Count; i++) valLstMarkerInfo[i].No = (i + 1).ToString();
            // Clearing the source first makes the grid rebind even when the same list instance is
            // passed back, so that changed fields show.
            dgKeyMap.ItemsSource = null;
            dgKeyMap.ItemsSource = valLstMarkerInfo;

        }

       
    }
}
