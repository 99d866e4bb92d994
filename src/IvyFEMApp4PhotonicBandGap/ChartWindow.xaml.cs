/*
 * Window that only loads its XAML layout and adds no behavior of its own.
 */
using System.Windows;

namespace IvyFEMApp4PhotonicBandGap
{
    /// <summary>
    /// ChartWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ChartWindow : Window
    {
        public ChartWindow()
        {
            this.InitializeComponent();
        }
    }
}
