// OxyPlot.Wpf の代用品。
// OxyPlot.Wpf パッケージはここでは入手できないので、アプリが呼ぶメンバーだけを書いたもの。
// PlotModel を OxyPlot.SkiaSharp の PngExporter でコントロールの大きさの画像にして表示する。
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf {
	public class PlotView : ContentControl {
		private PlotModel _Model = null;
		private Image Image = new Image { Stretch = System.Windows.Media.Stretch.Fill };

		public PlotModel Model {
			get { return _Model; }
			set {
				_Model = value;
				InvalidatePlot(true);
			}
		}

		public PlotView() {
			Content = Image;
		}

		/// <summary>
		/// グラフを描き直す
		/// </summary>
		/// <param name="updateData">データを更新するか(常に更新する)</param>
		public void InvalidatePlot(bool updateData = true) {
			int width = (int)(ActualWidth > 0 ? ActualWidth : (double.IsNaN(Width) ? 400 : Width));
			int height = (int)(ActualHeight > 0 ? ActualHeight : (double.IsNaN(Height) ? 240 : Height));
			if (_Model == null || width <= 0 || height <= 0) {
				Image.Source = null;
				return;
			}
			// The model is rendered to a PNG bitmap through SkiaSharp, unlike OxyPlot.Wpf, which
			// draws the plot onto a WPF canvas.
			var exporter = new OxyPlot.SkiaSharp.PngExporter { Width = width, Height = height };
			var stream = new MemoryStream();
			exporter.Export(_Model, stream);
			stream.Position = 0;
			var bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.StreamSource = stream;
			bitmap.EndInit();
			Image.Source = bitmap;
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
			base.OnRenderSizeChanged(sizeInfo);
			InvalidatePlot(false);
		}
	}
}
