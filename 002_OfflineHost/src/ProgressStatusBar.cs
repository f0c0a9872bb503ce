using System.Windows.Forms;
using System.Drawing;

namespace OfflineHost
{
	/// <summary>
	/// Knobby Status bar that supports inline progress bar in a panel.
	/// Watch out:  it is not able to handle arbitray panel changes yet.
	/// </summary>
	public class ProgressStatusBar : System.Windows.Forms.StatusBar
	{
		public ProgressBar progressBar = new ProgressBar();
		private int progressBarPanel = -1;
		
		/// <summary>
		/// Progress bar stays hidden until the owner-draw panel is first painted, then it is sized
		/// over that panel.
		/// </summary>
		public ProgressStatusBar()
		{
			progressBar.Hide();    
			this.Controls.Add(progressBar);
			this.DrawItem += new StatusBarDrawItemEventHandler(this.ProgressStatusBar_DrawItem);
		}

		public int ProgressBarPanel
		{
			get
			{
				return progressBarPanel;
			}

			// Setting the index switches that panel to owner-draw so DrawItem fires for it; an
			// out-of-range index throws here.
			set
			{
				progressBarPanel = value;
				Panels[progressBarPanel].Style = StatusBarPanelStyle.OwnerDraw;
			}
		}
	
		private void ProgressStatusBar_DrawItem
			(object sender, StatusBarDrawItemEventArgs sbdevent)
		{

			// Bar is moved to the panel bounds on every redraw so it follows resizes of the panel.
			progressBar.Location = new Point(sbdevent.Bounds.X, sbdevent.Bounds.Y);
			progressBar.Size = new Size(sbdevent.Bounds.Width, sbdevent.Bounds.Height);
			progressBar.Show();
		}
	}
} // namespace OfflineHost
