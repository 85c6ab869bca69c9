/*
 * Settings dialog that preselects its radio buttons and combo boxes from ConfigHelper when loaded,
 * and writes each change back under the keys PreviewPos, Controller, SpaceLine, LineHeight and
 * Language. A radio-button click saves its tag and closes the dialog. A line-height change is also
 * applied at once to the owning MainWindow's text box. A language change relabels the window
 * through LanguageHelper.
 */
using System.Windows;
using System.Windows.Controls;
using XPromterLite.Tools;

namespace XPromterLite.Views
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        /// <summary>
        /// Holds the controller tag last clicked in this dialog, so the caller can read it after
        /// the dialog closes; it stays null if no controller button was clicked.
        /// </summary>
        public string Controller { get; internal set; }

        public SettingWindow()
        {
            InitializeComponent();
            // Labels start with whatever texts LanguageHelper holds at construction.
            SetLanguage("English");
        }

        /// <summary>
        /// Copies the current LanguageHelper texts onto the tab headers, labels and title, so it
        /// has to run after LanguageHelper.SelectLanguage for a new language to show.
        /// </summary>
        private void SetLanguage(string valLanguage)
        {
            tabPreview.Header = LanguageHelper.PreviewText;
            tabController.Header = LanguageHelper.ControllerText;
            tabChapter.Header = LanguageHelper.ChapterText;
            tabAbout.Header = LanguageHelper.AboutText;
            lbLineHeight.Text = LanguageHelper.LineHeightText;
            lbSpaceLine.Text = LanguageHelper.SpaceLineText;
            lbLanguage.Text = LanguageHelper.LanguageText;
            this.Title = LanguageHelper.SettingWindowText;
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Tags fall into two groups: the four corner tags are saved as PreviewPos, and the
            // seven controller tags are saved as Controller and also kept in the Controller
            // property. Each sender must be a RadioButton with a non-null Tag, or this throws.
            RadioButton radioButton = sender as RadioButton;

            string tag = radioButton.Tag.ToString();
            if (tag == "TopLeft")
            {
                ConfigHelper.AddValue("PreviewPos", tag);
            }
            else if (tag == "TopRight")
            {
                ConfigHelper.AddValue("PreviewPos", tag);
            }
            else if (tag == "BottomLeft")
            {
                ConfigHelper.AddValue("PreviewPos", tag);
            }
            else if (tag == "BottomRight")
            {
                ConfigHelper.AddValue("PreviewPos", tag);
            }

            if (tag == "Mouse")
            {
                ConfigHelper.AddValue("Controller", tag);
                Controller = tag;
            }
            else if (tag == "Keyboard")
            {
                ConfigHelper.AddValue("Controller", tag);
                Controller = tag;
            }
            else if (tag == "Controller")
            {
                ConfigHelper.AddValue("Controller", tag);
                Controller = tag;
            }
            else if (tag == "Controller1")
            {
                ConfigHelper.AddValue("Controller", tag);
                Controller = tag;
            }
            else if (tag == "Controller2")
            {
                ConfigHelper.AddValue("Controller", tag);
                Controller = tag;
            }
            else if (tag == "Controller3")
            {
                ConfigHelper.AddValue("Controller", tag);
                Controller = tag;
            }
            else if (tag == "Controller4")
            {
                ConfigHelper.AddValue("Controller", tag);
                Controller = tag;
            }
            // Every click ends here with DialogResult true, including a tag that matches neither
            // group; this closes the window when it was opened with ShowDialog.
            this.DialogResult = true;
        }

        /// <summary>
        /// Last applied line height; the 0.1f literal becomes about 0.100000001 as a double.
        /// </summary>
        public double LineHeight = 0.1f;
        /// <summary>
        /// Owner whose rtbMain receives line-height changes; it must be set before the window
        /// loads, because selecting the stored line height on load runs
        /// comboLineHeight_SelectionChanged.
        /// </summary>
        public MainWindow MainWindow = null;
        private void comboSpaceLine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem comboBoxItem = comboSpaceLine.SelectedItem as ComboBoxItem;
            // Stores the item's text as it is; nothing is parsed or applied here.
            ConfigHelper.AddValue("SpaceLine", comboBoxItem.Content.ToString());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            borderHero.Visibility = Visibility.Visible;
            borderPrompter.Visibility = Visibility.Hidden;

            // LstLanguageName is shared, so removing "中文" here hides it from every later use of
            // that list, not only from this combo; on later loads RemoveAll finds nothing.
            LanguageHelper.LstLanguageName.RemoveAll(it => it == "中文");
            string language = ConfigHelper.GetValue("Language");
            foreach (string item in LanguageHelper.LstLanguageName)
            {
                ComboBoxItem comboBoxItem  = new ComboBoxItem();
                comboBoxItem.Content = item;
                comboLanguage.Items.Add(comboBoxItem);
                // Exact string match with the stored language; if nothing matches, the combo stays
                // unselected and no language change runs.
                if(item == language)
                {
                    // Setting SelectedItem raises SelectionChanged, so the language handler below
                    // re-saves the same value and relabels the window.
                    comboLanguage.SelectedItem = comboBoxItem;
                }
            }

            string posPreview = ConfigHelper.GetValue("PreviewPos");
            string controller = ConfigHelper.GetValue("Controller");
            string spaceLine = ConfigHelper.GetValue("SpaceLine");
            string height = ConfigHelper.GetValue("LineHeight");
            // The foreach casts every child of stackPos to RadioButton, so any other child type
            // throws InvalidCastException. Only the first tag equal to the stored value is
            // checked, and setting IsChecked raises Checked but not Click, so the dialog stays
            // open.
            foreach (RadioButton item in stackPos.Children)
            {
                if (item.Tag.ToString() == posPreview)
                {
                    item.IsChecked = true;
                    break;
                }
            }

            foreach (RadioButton item in panelController.Children)
            {
                // A stored controller that matches no tag leaves every button unchecked.
                if (item.Tag.ToString() == controller)
                {
                    item.IsChecked = true;
                    break;
                }
            }

            foreach (ComboBoxItem item in comboSpaceLine.Items)
            {
                if(item.Content.ToString() == spaceLine)
                {
                    comboSpaceLine.SelectedItem = item;
                    break;
                }
            }

            //行距
            foreach (ComboBoxItem item in comboLineHeight.Items)
            {
                // Selecting the stored height raises SelectionChanged, which parses it and writes
                // it into MainWindow.rtbMain, so opening the dialog reapplies the saved height.
                if (item.Content.ToString() == height)
                {
                    comboLineHeight.SelectedItem = item;
                    break;
                }
            }
        }

        private void comboLineHeight_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem comboBoxItem = comboLineHeight.SelectedItem as ComboBoxItem;
            ConfigHelper.AddValue("LineHeight", comboBoxItem.Content.ToString());
            // double.Parse uses the current culture and throws on non-numeric text; for example,
            // "1.5" gives 1.5 where '.' is the decimal separator.
            LineHeight = double.Parse(comboBoxItem.Content.ToString());
            // A zero height is replaced by 0.1 because FlowDocument.LineHeight does not accept
            // zero.
            if (LineHeight == 0)
            {
                LineHeight = 0.1f;
            }
            // Applied immediately, so the editor shows the new spacing before the dialog closes.
            MainWindow.rtbMain.Document.LineHeight = LineHeight;
        }

        private void comboLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem comboBoxItem = comboLanguage.SelectedItem as ComboBoxItem;
            ConfigHelper.AddValue("Language", comboBoxItem.Content.ToString());
            // LanguageHelper has to switch first, because SetLanguage reads its texts.
            LanguageHelper.SelectLanguage(comboBoxItem.Content.ToString());
            SetLanguage(comboBoxItem.Content.ToString());
        }
    }
}
