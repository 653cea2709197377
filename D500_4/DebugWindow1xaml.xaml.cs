/*
 * Window whose constructor only loads its XAML content, with no further code-behind logic.
 */
using System.Windows.Controls;

namespace D500._4
{
    /// <summary>
    /// DebugWindow1xaml.xaml 的交互逻辑
    /// </summary>
    public partial class DebugWindow1xaml
    {
        public DebugWindow1xaml()
        {
            InitializeComponent();
        }
    }
}
