using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FirmwareBinVer
{
	/// <summary>
	/// Button that draws its own border, image and text for the current BtnState.
	/// </summary>
	public class BitmapButton : Button
	{
		/// <summary>
		/// The mouse-tracking state; State reports Inactive instead whenever the control is
		/// disabled, so this value survives a disable and is shown again once the control is
		/// re-enabled.
		/// </summary>
		private BtnState m_State = BtnState.Normal;
		private bool m_MouseInside = false;

		private Color m_BorderColor = Color.DarkBlue;
		private Color m_ImageBorderColor = Color.Chocolate;
		private Color m_InnerBorderColor = Color.LightGray;
		private Color m_InnerBorderColor_Focus = Color.LightBlue;
		private Color m_InnerBorderColor_MouseOver = Color.Gold;
		private Image m_ImageFocused, m_ImageInactive, m_ImageMouseOver, m_ImageNormal, m_ImagePressed;
		private int m_Padding = 5;

		public Color BorderColor { get { return m_BorderColor; } set { m_BorderColor = value; Invalidate(); } }
		public Color ImageBorderColor { get { return m_ImageBorderColor; } set { m_ImageBorderColor = value; Invalidate(); } }
		public Color InnerBorderColor { get { return m_InnerBorderColor; } set { m_InnerBorderColor = value; Invalidate(); } }
		public Color InnerBorderColor_Focus { get { return m_InnerBorderColor_Focus; } set { m_InnerBorderColor_Focus = value; Invalidate(); } }
		public Color InnerBorderColor_MouseOver { get { return m_InnerBorderColor_MouseOver; } set { m_InnerBorderColor_MouseOver = value; Invalidate(); } }
		public bool FocusRectangleEnabled { get; set; } = true;
		public bool ImageBorderEnabled { get; set; } = true;
		public bool ImageDropShadow { get; set; } = true;
		public bool TextDropShadow { get; set; } = true;
		public bool OffsetPressedContent { get; set; } = true;
		public bool StretchImage { get; set; }
		public Image ImageFocused { get { return m_ImageFocused; } set { m_ImageFocused = value; Invalidate(); } }
		public Image ImageInactive { get { return m_ImageInactive; } set { m_ImageInactive = value; Invalidate(); } }
		public Image ImageMouseOver { get { return m_ImageMouseOver; } set { m_ImageMouseOver = value; Invalidate(); } }
		public Image ImageNormal { get { return m_ImageNormal; } set { m_ImageNormal = value; Invalidate(); } }
		public Image ImagePressed { get { return m_ImagePressed; } set { m_ImagePressed = value; Invalidate(); } }

		/// <summary>
		/// Space in pixels between the border and the content.
		/// </summary>
		public new int Padding { get { return m_Padding; } set { m_Padding = value; Invalidate(); } }

		[Browsable(false)]
		public BtnState State
		{
			// Enabled is checked on every read, so no state change is needed when Enabled flips;
			// OnEnabledChanged only has to repaint.
			get { return Enabled ? m_State : BtnState.Inactive; }
		}

		/// <summary>
		/// Repaints only when the state really changes, so repeated mouse events for the same state
		/// cost nothing.
		/// </summary>
		private void SetState(BtnState state)
		{
			if (m_State != state)
			{
				m_State = state;
				Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e) { m_MouseInside = true; SetState(BtnState.MouseOver); base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { m_MouseInside = false; SetState(BtnState.Normal); base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e) { if (e.Button == MouseButtons.Left) SetState(BtnState.Pushed); base.OnMouseDown(e); }
		/// <summary>
		/// Any button release leaves the pushed look, not only the left button, and returns to
		/// MouseOver only while the pointer is still over the control.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) { SetState(m_MouseInside ? BtnState.MouseOver : BtnState.Normal); base.OnMouseUp(e); }
		protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }
		protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
		protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }

		/// <summary>
		/// The image for the state: its own image when set, else ImageNormal, else Image.
		/// </summary>
		private Image StateImage(BtnState state)
		{
			Image img = null;
			switch (state)
			{
				case BtnState.Inactive: img = m_ImageInactive; break;
				case BtnState.MouseOver: img = m_ImageMouseOver; break;
				case BtnState.Pushed: img = m_ImagePressed; break;
			}
			// The focused image is a fallback only for states that have no image of their own, and
			// it is never used while disabled.
			if (img == null && Focused && state != BtnState.Inactive)
				img = m_ImageFocused;
			if (img == null)
				img = m_ImageNormal;
			if (img == null)
				img = Image;
			// Checks the index range so an ImageIndex beyond the list gives no image rather than
			// an exception.
			if (img == null && ImageList != null && ImageIndex >= 0 && ImageIndex < ImageList.Images.Count)
				img = ImageList.Images[ImageIndex];
			return img;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			BtnState state = State;
			Rectangle rc = ClientRectangle;
			g.Clear(BackColor);
			// A pushed button shifts its image and text one pixel right and down when
			// OffsetPressedContent is set.
			int offset = (OffsetPressedContent && state == BtnState.Pushed) ? 1 : 0;

			// Outer border, then the inner border in the colour of the state.
			using (Pen pen = new Pen(state == BtnState.Inactive ? SystemColors.GrayText : m_BorderColor))
				g.DrawRectangle(pen, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
			Color inner = m_InnerBorderColor;
			if (state == BtnState.MouseOver || state == BtnState.Pushed)
				inner = m_InnerBorderColor_MouseOver;
			else if (Focused)
				inner = m_InnerBorderColor_Focus;
			// DrawRectangle covers one pixel more than the size given, hence Width - 1 for the
			// outer border; the 2-pixel inner pen starts at inset 2 with Width - 5.
			using (Pen pen = new Pen(inner, 2))
				g.DrawRectangle(pen, rc.X + 2, rc.Y + 2, rc.Width - 5, rc.Height - 5);

			// With a 100x40 client area and Padding 5 the content box is (5, 5, 90, 30), or (6, 6,
			// 90, 30) while pushed; a padding over half the size clamps width or height to 0.
			Rectangle content = new Rectangle(rc.X + m_Padding + offset, rc.Y + m_Padding + offset,
				Math.Max(0, rc.Width - 2 * m_Padding), Math.Max(0, rc.Height - 2 * m_Padding));

			Image img = StateImage(state);
			if (img != null)
			{
				// An unstretched image is centred and keeps its own size, so a 40-pixel-high image
				// in a 30-pixel box starts 5 pixels above the content box.
				Rectangle imgRect = StretchImage ? content : new Rectangle(
					content.X + (content.Width - img.Width) / 2, content.Y + (content.Height - img.Height) / 2, img.Width, img.Height);
				// The shadow is painted first and 2 pixels down and right, so the image covers all
				// of it except that edge.
				if (ImageDropShadow && state != BtnState.Inactive)
					using (Brush shadow = new SolidBrush(Color.FromArgb(80, Color.Black)))
						g.FillRectangle(shadow, imgRect.X + 2, imgRect.Y + 2, imgRect.Width, imgRect.Height);
				// Drawing into imgRect scales the image when StretchImage is set, because imgRect
				// is then the whole content box.
				g.DrawImage(img, imgRect);
				if (ImageBorderEnabled)
					using (Pen pen = new Pen(m_ImageBorderColor))
						g.DrawRectangle(pen, imgRect.X, imgRect.Y, imgRect.Width - 1, imgRect.Height - 1);
			}

			if (!string.IsNullOrEmpty(Text))
			{
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				if (TextDropShadow && state != BtnState.Inactive)
					using (Brush shadow = new SolidBrush(Color.FromArgb(80, Color.Black)))
						g.DrawString(Text, Font, shadow, new RectangleF(content.X + 1, content.Y + 1, content.Width, content.Height), sf);
				using (Brush brush = new SolidBrush(state == BtnState.Inactive ? SystemColors.GrayText : ForeColor))
					g.DrawString(Text, Font, brush, content, sf);
			}

			// ShowFocusCues is false while Windows hides keyboard cues, so the dotted rectangle
			// only appears when focus indicators are due.
			if (FocusRectangleEnabled && Focused && ShowFocusCues)
				ControlPaint.DrawFocusRectangle(g, new Rectangle(rc.X + 4, rc.Y + 4, rc.Width - 8, rc.Height - 8));
		}
	}
}
