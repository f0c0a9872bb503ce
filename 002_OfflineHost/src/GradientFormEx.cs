/*
 * Paints a form's client area with a six-stop linear gradient derived from one start color, as a
 * base for other forms. OnPaint hands each paint to paint_Background. That method draws the
 * gradient into an offscreen bitmap, held in bmDoubleBuffer and reached through the
 * DoubleBufferImage property, and then copies the bitmap to the screen. OnResize swaps in a bitmap
 * of the new client size, and the property setter disposes the previous one, so one buffer is held
 * at a time. Changing GradientStartColor or LinearGradientMode invalidates the form, so the next
 * paint uses the new values.
 */
namespace OfflineHost {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Security.Permissions;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Form with a gradient painted background.
	/// </summary>
	public class GradientFormEx : System.Windows.Forms.Form {
		/// <summary>
		/// Offscreen buffer sized to the client area; the DoubleBufferImage getter creates it on
		/// demand, and its setter or Dispose releases it.
		/// </summary>
		private Bitmap bmDoubleBuffer;
		private LinearGradientMode mLinearGradientMode = LinearGradientMode.Vertical;
		/// <summary>
		/// Every gradient stop is computed from this color, so this one value sets the whole
		/// palette.
		/// </summary>
		private System.Drawing.Color mStartColor = Color.Gray;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		[RefreshProperties(System.ComponentModel.RefreshProperties.Repaint),
		Browsable(true),
		Category("Appearance"),
		Description("Starting Gradient Color")]
		public Color GradientStartColor {
			get {
				return this.mStartColor;
			}
			set {
				this.mStartColor = value;
				// Invalidate queues a repaint so the new palette appears without waiting for some
				// other redraw trigger.
				this.Invalidate();
			}
		}

		[Description("Gradient Painting Mode"),
		Category("Appearance"),
		RefreshProperties(System.ComponentModel.RefreshProperties.Repaint),
		Browsable(true)]
		public LinearGradientMode LinearGradientMode {
			get {
				return this.mLinearGradientMode;
			}
			set {
				this.mLinearGradientMode = value;
				this.Invalidate();
			}
		}

		public GradientFormEx() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// ResizeRedraw repaints the whole client area on every resize, which the gradient
			// needs because its stops stretch with the size. AllPaintingInWmPaint and DoubleBuffer
			// skip the separate background erase, which reduces flicker.
			this.SetStyle( ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
		}

		protected override void OnResize( EventArgs eventargs ) {
			// Only an existing buffer is replaced; if none exists yet, the getter creates one at
			// the right size on first paint. A zero dimension is skipped because a Bitmap cannot
			// have zero width or height.
			if ( this.bmDoubleBuffer != null ) {
				if ( ClientSize.Width != 0 ) {
					if ( ClientSize.Height != 0 ) {
						this.DoubleBufferImage = new Bitmap( ClientSize.Width, ClientSize.Height );
					}
				}
			}
			base.OnResize( eventargs );
		}

		/// <summary>
		/// OnPaint
		/// </summary>
		protected override void OnPaint( PaintEventArgs pe ) {
			if ( this.Width > 0 && this.Height > 0 ) {
				this.paint_Background( pe );
			}
			base.OnPaint ( pe );
		}

		#region Paint form background
		/// <summary>
		/// Paint form background
		/// </summary>
		private void paint_Background ( PaintEventArgs e ) {
			if ( e == null ) {
				return;
			}
			if ( e.Graphics == null ) {
				return;
			}

			#region Paint well background
			{ 
				// The gradient is drawn into the buffer rather than straight onto e.Graphics, and
				// the finished image is copied in a single DrawImage call.
				Graphics g = Graphics.FromImage( this.DoubleBufferImage );
				int nLeft = 0;
				int nTop = 0;
				Rectangle rectangleGradient = new Rectangle ( nLeft, nTop, ClientSize.Width, ClientSize.Height );
				{
					Color cbgColor = this.GradientStartColor;

					Color[] colors = null;
					float[] positions = null;
					{
						Color color = GradientStartColor;
						// Stops run from light to dark. For example, with LightGray (211,211,211),
						// 80% toward white gives 211 + (44*80)/100 = 246, and 30% toward black
						// gives 211 - 63 = 148.
						colors = new Color[] { 
							Blend ( color, Color.White, 80 ), 
							Blend ( color, Color.White, 90 ), 
							Blend ( color, Color.White, 30 ), 
							Blend ( color, Color.White, 0 ),
							Blend ( color, Color.Black, 30 ),
							Blend ( color, Color.Black, 20 )
						};
						// One position per color, in ascending order; GDI+ requires the first
						// position to be 0 and the last to be 1.
						positions = new float[] { 0.0f, 0.15f, 0.40f, 0.65f, 0.80f, 1.0f };
					}
					ColorBlend colorblend = new ColorBlend( );
					colorblend.Colors = colors;
					colorblend.Positions = positions;

					switch ( mLinearGradientMode ) {
						case LinearGradientMode.BackwardDiagonal: {
							// Both colors passed here equal GradientStartColor, since blending a
							// color with itself changes nothing; InterpolationColors then replaces
							// them. The four cases differ only in the mode that sets the
							// gradient's direction.
							LinearGradientBrush linearbrush = new LinearGradientBrush ( 
								rectangleGradient, 
								GradientStartColor,
								Blend ( GradientStartColor, GradientStartColor, 20 ), 
								System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal );
							linearbrush.InterpolationColors = colorblend;
							g.FillRectangle ( linearbrush, rectangleGradient );

							linearbrush.Dispose ( );
						} break;
						case LinearGradientMode.ForwardDiagonal: {
							LinearGradientBrush linearbrush = new LinearGradientBrush ( 
								rectangleGradient, 
								GradientStartColor,
								Blend ( GradientStartColor, GradientStartColor, 20 ), 
								System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal  );
							linearbrush.InterpolationColors = colorblend;
							g.FillRectangle ( linearbrush, rectangleGradient );

							linearbrush.Dispose ( );
						} break;
						case LinearGradientMode.Horizontal: {
							LinearGradientBrush linearbrush = new LinearGradientBrush ( 
								rectangleGradient, 
								GradientStartColor,
								Blend ( GradientStartColor, GradientStartColor, 20 ), 
								System.Drawing.Drawing2D.LinearGradientMode.Horizontal );
							linearbrush.InterpolationColors = colorblend;
							g.FillRectangle ( linearbrush, rectangleGradient );

							linearbrush.Dispose ( );
						} break;
						case LinearGradientMode.Vertical: {
							LinearGradientBrush linearbrush = new LinearGradientBrush ( 
								rectangleGradient, 
								GradientStartColor,
								Blend ( GradientStartColor, GradientStartColor, 20 ), 
								System.Drawing.Drawing2D.LinearGradientMode.Vertical );
							linearbrush.InterpolationColors = colorblend;
							g.FillRectangle ( linearbrush, rectangleGradient );

							linearbrush.Dispose ( );
						} break;
					}

				}
				// Drawn at the origin because the buffer is exactly the client area's size.
				e.Graphics.DrawImage( this.DoubleBufferImage, 0, 0 );
				g.Dispose ( );
			}
			#endregion
		}
		#endregion

		/// <summary>
		/// CreateRegion
		/// </summary>
		/// <param name="nContract"></param>
		private void CreateRegion ( int nContract ) {
			// Uses the outer form size, not ClientSize, so the region covers the borders and title
			// bar as well.
			Point[] points = this.border_Get( 0, 0, this.Width, this.Height );
			
			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath ( );
			path.AddLines ( points );

			// Assigning Region clips the window to the polygon traced by the points.
			this.Region = new Region ( path );
		}

		/// <summary>
		/// Returns twelve points tracing an nWidth by nHeight rectangle with each corner cut back
		/// by one pixel, shifted by the left and top edges. For example, a width of 100 gives a top
		/// edge from (1,0) to (99,0).
		/// </summary>
		private Point[] border_Get ( int nLeftEdge, int nTopEdge, int nWidth, int nHeight ) {
			int x1 = nWidth;
			int y1 = nHeight;
			Point[] original = new Point[] { 
												new Point ( 1,   0 ), 
												new Point ( x1 - 1,  0 ), 
												new Point ( x1 - 1,  1 ), 
												new Point ( x1,  1 ), 
												new Point ( x1,  y1 - 1 ), 
												new Point ( x1 - 1,  y1 - 1 ), 
												new Point ( x1 - 1,  y1 ), 
												new Point ( 1,   y1 ), 
												new Point ( 1,   y1 - 1 ), 
												new Point ( 0,   y1 - 1 ), 
												new Point ( 0,   1 ),
												new Point ( 1,  1 )
											};
			for ( int i = 0; i < original.Length; i++ ) {
				original[i].Offset ( nLeftEdge, nTopEdge );
			}
			return original;
		}

		/// <summary>
		/// Blend
		/// </summary>
		/// <param name="SColor"></param>
		/// <param name="DColor"></param>
		/// <param name="Percentage"></param>
		/// <returns></returns>
		private static Color Blend ( Color SColor, Color DColor, int Percentage ) { 
			// Moves each channel Percentage percent of the way from SColor toward DColor, using
			// integer division that truncates toward zero. Percentages outside 0 to 100 can push a
			// channel outside 0 to 255, which FromArgb rejects with an exception. Alpha is not
			// carried over, so the result is always opaque.
			int RNew = SColor.R + ( ( DColor.R - SColor.R ) * Percentage ) / 100; 
			int GNew = SColor.G + ( ( DColor.G - SColor.G ) * Percentage ) / 100; 
			int BNew = SColor.B + ( ( DColor.B - SColor.B ) * Percentage ) / 100; 
			return Color.FromArgb( RNew, GNew, BNew ); 
		}

		/// <summary>
		/// DoubleBufferImage
		/// </summary>
		private Bitmap DoubleBufferImage {
			get {
				// Stays null while either client dimension is zero, since no buffer is created
				// then.
				if ( this.bmDoubleBuffer == null ) {
					if ( ClientSize.Width != 0 ) {
						if ( ClientSize.Height != 0 ) {
							this.bmDoubleBuffer = new Bitmap ( ClientSize.Width, ClientSize.Height );
						}
					}
				}

				return this.bmDoubleBuffer; 
			}
			set {
				// The old bitmap is disposed before it is replaced, so repeated resizes don't pile
				// up undisposed bitmaps.
				if ( this.bmDoubleBuffer != null ) {
					this.bmDoubleBuffer.Dispose ( );
				}

				this.bmDoubleBuffer = value; 
			}
		}

			/// <summary>
			/// Clean up any resources being used.
			/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null )
					components.Dispose();
				// The buffer is not held by components, so it has to be released here explicitly.
				if( this.bmDoubleBuffer != null )
					this.bmDoubleBuffer.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			this.ResumeLayout(false);
		}
		#endregion

	}
}
