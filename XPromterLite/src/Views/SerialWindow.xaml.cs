/*
 * Window whose code-behind only loads its XAML layout and holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace XPromterLite.Views
{
    /// <summary>
    /// SerialWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SerialWindow : Window
    {
        public SerialWindow()
        {
            InitializeComponent();
        }
    }
}
