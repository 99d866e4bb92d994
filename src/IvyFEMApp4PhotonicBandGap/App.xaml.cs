using System.Windows;

namespace IvyFEMApp4PhotonicBandGap
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
    }
}
