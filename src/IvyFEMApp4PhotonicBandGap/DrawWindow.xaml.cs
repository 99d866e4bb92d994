/*
 * Hosts a GLControl and passes its load, resize and paint events to a CalcDraw2D with a 1 × 1
 * background. Each handler makes the control's GL context current before any GL call. Load sets a
 * black clear color, which the white background quad then covers.
 */
using System;
using System.Windows;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using IvyFEMProtoApp;

namespace IvyFEMApp4PhotonicBandGap
{
    /// <summary>
    /// DrawWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DrawWindow : Window
    {
        public CalcDraw2D CalcDraw { get; private set; } = null;

        public DrawWindow()
        {
            this.InitializeComponent();
            this.CalcDraw = new CalcDraw2D(this.GLControl, 1.0, 1.0);
        }

        private void GLControl_Load(object sender, EventArgs e)
        {
            this.GLControl.MakeCurrent();
            GL.ClearColor(Color4.Black);
        }

        private void GLControl_Resize(object sender, EventArgs e)
        {
            this.GLControl.MakeCurrent();
            this.CalcDraw.PanelResize();
        }

        private void GLControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            this.GLControl.MakeCurrent();
            this.CalcDraw.PanelPaint();
        }
    }
}
