// Stands in for NJFLib.Controls.CollapsibleSplitter (formMain.Designer.cs, formMain.RemoteEditAndUI.cs): a
// Splitter that hides and shows ControlToHide on ToggleState() or when it is clicked without being
// dragged.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NJFLib.Controls
{
	public enum VisualStyles { XP }

	public class CollapsibleSplitter : Splitter
	{
		private Control m_ControlToHide;
		private bool m_IsCollapsed;
		private int m_AnimationDelay = 20;
		private int m_AnimationStep = 20;
		private Border3DStyle m_BorderStyle3D = Border3DStyle.Flat;
		private bool m_ExpandParentForm;
		private bool m_UseAnimations;
		private VisualStyles m_VisualStyle = VisualStyles.XP;
		private Point m_MouseDownAt;

		public CollapsibleSplitter()
		{
			Size = new Size(8, 8);
		}

		public bool IsCollapsed { get { return m_IsCollapsed; } }
		public Control ControlToHide { get { return m_ControlToHide; } set { m_ControlToHide = value; } }
		/// <summary>Milliseconds between two animation steps.</summary>
		public int AnimationDelay { get { return m_AnimationDelay; } set { m_AnimationDelay = value; } }
		/// <summary>Pixels per animation step.</summary>
		public int AnimationStep { get { return m_AnimationStep; } set { m_AnimationStep = value; } }
		public Border3DStyle BorderStyle3D { get { return m_BorderStyle3D; } set { m_BorderStyle3D = value; Invalidate(); } }
		/// <summary>When set, the form shrinks and grows by the hidden control's size.</summary>
		public bool ExpandParentForm { get { return m_ExpandParentForm; } set { m_ExpandParentForm = value; } }
		public bool UseAnimations { get { return m_UseAnimations; } set { m_UseAnimations = value; } }
		public VisualStyles VisualStyle { get { return m_VisualStyle; } set { m_VisualStyle = value; Invalidate(); } }

		public void ToggleState()
		{
			if (m_ControlToHide == null)
				return;
			int extent = Extent();
			if (m_IsCollapsed)
			{
				m_IsCollapsed = false;
				if (m_UseAnimations)
				{
					SetExtent(0);
					m_ControlToHide.Visible = true;
					Animate(0, extent);
				}
				m_ControlToHide.Visible = true;
			}
			else
			{
				m_IsCollapsed = true;
				if (m_UseAnimations)
				{
					Animate(extent, 0);
					SetExtent(extent);
				}
				m_ControlToHide.Visible = false;
			}
			Form form = FindForm();
			if (m_ExpandParentForm && form != null)
			{
				int change = m_IsCollapsed ? -extent : extent;
				if (IsHorizontal())
					form.Height += change;
				else
					form.Width += change;
			}
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			m_MouseDownAt = new Point(e.X, e.Y);
			// A collapsed splitter has nothing to resize.
			if (!m_IsCollapsed)
				base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!m_IsCollapsed)
				base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left && Math.Abs(e.X - m_MouseDownAt.X) <= 2 && Math.Abs(e.Y - m_MouseDownAt.Y) <= 2)
				ToggleState();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, m_BorderStyle3D);
			// A row of grip dots in the middle.
			for (int i = -3; i <= 3; i++)
			{
				int x = IsHorizontal() ? Width / 2 + i * 4 : Width / 2 - 1;
				int y = IsHorizontal() ? Height / 2 - 1 : Height / 2 + i * 4;
				e.Graphics.FillRectangle(SystemBrushes.ControlDark, x, y, 2, 2);
			}
		}

		private bool IsHorizontal()
		{
			return Dock == DockStyle.Top || Dock == DockStyle.Bottom;
		}

		private int Extent()
		{
			return IsHorizontal() ? m_ControlToHide.Height : m_ControlToHide.Width;
		}

		private void SetExtent(int extent)
		{
			if (IsHorizontal())
				m_ControlToHide.Height = extent;
			else
				m_ControlToHide.Width = extent;
		}

		private void Animate(int from, int to)
		{
			int step = Math.Max(1, m_AnimationStep);
			int size = from;
			while (size != to)
			{
				size = Math.Abs(to - size) <= step ? to : size + (to > size ? step : -step);
				SetExtent(size);
				if (Parent != null)
					Parent.Refresh();
				Thread.Sleep(Math.Max(0, m_AnimationDelay));
			}
		}
	}
}
