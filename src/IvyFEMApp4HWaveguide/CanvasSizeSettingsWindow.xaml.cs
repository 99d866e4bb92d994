/*
 * A dialog that shows a canvas width and height in two text boxes and, when it closes, parses them
 * back into CanvasWidth and CanvasHeight. Callers pass the current size through Init before
 * showing it, then read the two properties once it has closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IvyFEMApp4HWaveguide
{
    /// <summary>
    /// CanvasSizeSettingsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CanvasSizeSettingsWindow : Window
    {
        /// <summary>
        /// Stays 0 until Init runs. After a close it holds the parsed text, or the earlier value if
        /// parsing failed.
        /// </summary>
        public double CanvasWidth { get; private set; } = 0;
        public double CanvasHeight { get; private set; } = 0;

        public CanvasSizeSettingsWindow()
        {
            InitializeComponent();
        }

        public void Init(double w, double h)
        {
            this.CanvasWidth = w;
            this.CanvasHeight = h;
            this.Set();
        }

        void Set()
        {
            this.widthTextBox.Text = string.Format("{0}", this.CanvasWidth);
            this.heightTextBox.Text = string.Format("{0}", this.CanvasHeight);
        }

        /// <summary>
        /// Width and height are parsed in separate try blocks, so a bad width such as "abc" shows
        /// its message and keeps the old width while the height is still read.
        /// </summary>
        void Get()
        {
            try
            {
                string ws = this.widthTextBox.Text;
                this.CanvasWidth = double.Parse(ws);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }

            try
            {
                string hs = this.heightTextBox.Text;
                this.CanvasHeight = double.Parse(hs);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// The close is never cancelled here, so a parse error only shows a message box and the
        /// window still closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Get();
        }
    }
}
