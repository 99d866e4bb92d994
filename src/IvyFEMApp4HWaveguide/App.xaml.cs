namespace IvyFEMApp4HWaveguide
{
  using System.Windows;

  /// <summary>
  /// App.xaml の相互作用ロジック
  /// </summary>
  public partial class App : Application
  {
  }
}
