/*
 * A Windows Forms base form that paints its client area with a six-stop linear gradient derived
 * from a single start color. OnPaint calls paint_Background, which fills an offscreen bitmap from
 * DoubleBufferImage with a LinearGradientBrush and then copies that bitmap to the screen. Setting
 * either appearance property invalidates the form, so the next paint uses the new value. OnResize
 * swaps in a bitmap of the new client size, but only after one has been created.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FirmwareBinVer
{
    public class GradientFormEx : Form
    {
        [RefreshProperties(RefreshProperties.Repaint)]
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Starting Gradient Color")]
        public Color GradientStartColor
        {
            get { return mStartColor; }
            set
            {
                mStartColor = value;
                // Invalidate schedules a repaint, so the new color shows without any further call.
                this.Invalidate();
            }
        }

        [Description("Gradient Painting Mode")]
        [Category("Appearance")]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public LinearGradientMode LinearGradientMode
        {
            get { return mLinearGradientMode; }
            set
            {
                mLinearGradientMode = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Defaults used until the designer or the caller sets the properties: a vertical gradient
        /// based on gray.
        /// </summary>
        LinearGradientMode mLinearGradientMode = LinearGradientMode.Vertical;
        Color mStartColor = Color.Gray;

        public GradientFormEx()
        {
            InitializeComponent();
            // ResizeRedraw repaints the whole form on every resize, and AllPaintingInWmPaint skips
            // the separate background erase, which avoids flicker under the gradient.
            this.SetStyle(ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer, true);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            // A zero width or height occurs when the form is minimized; Bitmap rejects zero
            // dimensions, so the old buffer is kept. The DoubleBufferImage setter disposes the
            // bitmap being replaced.
            if (bmDoubleBuffer != null)
                if (ClientSize.Width != 0 && ClientSize.Height != 0)
                    DoubleBufferImage = new Bitmap(ClientSize.Width, ClientSize.Height);
            base.OnResize(eventargs);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (this.Width > 0 && this.Height > 0)
                paint_Background(pe);
            base.OnPaint(pe);
        }

        private void paint_Background(PaintEventArgs e)
        {
            if (e == null)
                return;
            if (e.Graphics == null)
                return;
            // Reading DoubleBufferImage creates the bitmap lazily on the first paint.
            Graphics offscreen = Graphics.FromImage(DoubleBufferImage);
            Rectangle rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
            Color startingColor = GradientStartColor;
            Color[] colors = null;
            float[] positions = null;
            // Each stop moves the start color toward white, then toward black. For Gray
            // (128,128,128) the stops are 229, 242, 166, 128, 90 and 103 per channel. For example,
            // Black at 20% gives 128 + (-128*20/100) = 128 - 25.
            colors = new Color[]{ Blend(startingColor,Color.White,80),
                Blend(startingColor,Color.White,90),Blend(startingColor,Color.White,30),
                Blend(startingColor,Color.White,0),Blend(startingColor,Color.Black,30),
                Blend(startingColor,Color.Black,20)};
            // There is one position per color. GDI+ requires the first position to be 0 and the
            // last to be 1 for InterpolationColors.
            positions = new float[] { 0f, .15f, .4f, .65f, .8f, 1f };
            ColorBlend blend = new ColorBlend();
            blend.Colors = colors;
            blend.Positions = positions;

            switch (mLinearGradientMode)
            {
                case LinearGradientMode.BackwardDiagonal:
                    // The end color Blend(c, c, 20) is just c. Both end colors are overridden once
                    // InterpolationColors is assigned, so only the mode and the rectangle matter
                    // here.
                    LinearGradientBrush bdiagBrush = new LinearGradientBrush(
                        rect, GradientStartColor,
                        Blend(GradientStartColor, GradientStartColor, 20),
                        LinearGradientMode.BackwardDiagonal);
                    bdiagBrush.InterpolationColors = blend;
                    offscreen.FillRectangle(bdiagBrush, rect);
                    bdiagBrush.Dispose();
                    break;
                case LinearGradientMode.ForwardDiagonal:
                    LinearGradientBrush fdiagBrush = new LinearGradientBrush(
                        rect, GradientStartColor,
                        Blend(GradientStartColor, GradientStartColor, 20),
                        LinearGradientMode.ForwardDiagonal);
                    fdiagBrush.InterpolationColors = blend;
                    offscreen.FillRectangle(fdiagBrush, rect);
                    fdiagBrush.Dispose();
                    break;
                case LinearGradientMode.Horizontal:
                    LinearGradientBrush hbrush = new LinearGradientBrush(
                        rect, GradientStartColor,
                        Blend(GradientStartColor, GradientStartColor, 20),
                        LinearGradientMode.Horizontal);
                    hbrush.InterpolationColors = blend;
                    offscreen.FillRectangle(hbrush, rect);
                    hbrush.Dispose();
                    break;
                case LinearGradientMode.Vertical:
                    LinearGradientBrush vbrush = new LinearGradientBrush(
                        rect, GradientStartColor,
                        Blend(GradientStartColor, GradientStartColor, 20),
                        LinearGradientMode.Vertical);
                    vbrush.InterpolationColors = blend;
                    offscreen.FillRectangle(vbrush, rect);
                    vbrush.Dispose();
                    break;
            }
            // The finished bitmap is copied in a single draw at the client origin, then the
            // offscreen Graphics is released.
            e.Graphics.DrawImage(DoubleBufferImage, 0, 0);
            offscreen.Dispose();
        }

        /// <summary>
        /// Builds a polygon over the full form size from border_Get. Assigning Region clips the
        /// form to it, and the region closes the open line path implicitly.
        /// </summary>
        private void CreateRegion(int nContract)
        {
            // Create polygon
            Point[] screenPolygon = border_Get(0, 0, this.Width, this.Height);
            GraphicsPath graphicsPath = new GraphicsPath();
            graphicsPath.AddLines(screenPolygon);
            this.Region = new Region(graphicsPath);
        }

        /// <summary>
        /// Returns twelve points that trace the rectangle with a one-pixel step cut into each
        /// corner. For width 100 and height 50 the points run (1,0), (99,0), (99,1), (100,1),
        /// (100,49), (99,49), (99,50), (1,50), (1,49), (0,49), (0,1), (1,1). Every point is then
        /// shifted by the left and top edges.
        /// </summary>
        private Point[] border_Get(int nLeftEdge, int nTopEdge,int nWidth, int nHeight)
        {
            int nRight = nWidth;
            int nBottom = nHeight;
            Point[] aptPolygon =  {
                new Point(1, 0),         //    1					
		        new Point(nRight - 1, 0),//    2		
		        new Point(nRight - 1, 1),//    3		
		        new Point(nRight    , 1),//    4			
		        new Point(nRight    , nBottom - 1),//    5		
		        new Point(nRight - 1, nBottom - 1),//    6		
		        new Point(nRight - 1, nBottom),    //    7	
		        new Point(1         , nBottom),     //    8	
		        new Point(1         , nBottom - 1), //    9		
                new Point(0         , nBottom - 1), //    10		
                new Point(0         , 1),           //    11	
                new Point(1         , 1)            //    12	
};
            for (int i = 0; i < aptPolygon.Length; i++)
            {
                aptPolygon[i].Offset(nLeftEdge, nTopEdge);
            }
            return aptPolygon;
        }

        /// <summary>
        /// Interpolates each channel linearly from SColor toward DColor. Percentage 0 returns
        /// SColor's channels and 100 returns DColor's. Integer division truncates toward zero, and
        /// alpha is dropped, so the result is opaque.
        /// </summary>
        private static Color Blend(Color SColor, Color DColor, int Percentage)
        {
            int newred = SColor.R + ((DColor.R - SColor.R) * Percentage / 100);
            int newgreen = SColor.G + ((DColor.G - SColor.G) * Percentage / 100);
            int newblue = SColor.B + ((DColor.B - SColor.B) * Percentage / 100);
            return Color.FromArgb(newred, newgreen, newblue);
        }

        /// <summary>
        /// Double Buffer Image.
        /// </summary>
        private Bitmap DoubleBufferImage
        {
            get
            {
                // Returns null while the client area has a zero width or height. Otherwise the
                // bitmap is created once and reused until OnResize replaces it.
                if (bmDoubleBuffer == null)
                    if (ClientSize.Width != 0 && ClientSize.Height != 0)
                        bmDoubleBuffer = new Bitmap(ClientSize.Width, ClientSize.Height);
                return bmDoubleBuffer;
            }
            set
            {
                // The previous bitmap is disposed before being dropped, because each one holds a
                // GDI+ image handle.
                if (bmDoubleBuffer != null)
                    bmDoubleBuffer.Dispose();
                bmDoubleBuffer = value;
            }
        }

        private Bitmap bmDoubleBuffer;

        private IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The buffer bitmap is not in components, so it is disposed separately here.
            if (disposing && (bmDoubleBuffer != null))
            {
                bmDoubleBuffer.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GradientFormEx
            // 
            this.ResumeLayout(false);
        }

        #endregion
    }
}
