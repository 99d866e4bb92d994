using System.Windows;

namespace IvyFEMApp4PhotonicBandGap
{
    /// <summary>
    /// DrawWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DrawWindow : Window
    {
        public DrawWindow()
        {
            this.InitializeComponent();
        }
    }
}
