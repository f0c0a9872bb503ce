/*
 * Extends a status bar so that one panel hosts a live ProgressBar and another an optional Button.
 * Both controls are created in the constructor, kept hidden and parented to the bar. Callers pick
 * the panels by index, and those panels are switched to owner-draw so the bar raises DrawItem for
 * them. The DrawItem handler then moves and sizes the matching control over the panel's bounds and
 * shows it. The button's visibility follows PanelsButtonShow, and its clicks are re-raised as
 * ButtonClicked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace OfflineHost
{
    public class ProgressStatusBarWithButton : StatusBar
    {
        private bool buttonShow = false;

        /// <summary>
        /// Raised with the inner button as sender whenever it is clicked; while no handler is
        /// attached it stays null and clicks are dropped.
        /// </summary>
        public virtual event EventHandler ButtonClicked = null;

        // Where should I place those guys? They are public to make coding easier.
        public ProgressBar progressBar = new ProgressBar();
        public Button button = new Button();

        /// <summary>
        /// Panel indices start at -1, which matches no panel, so DrawItemEx positions nothing until
        /// an index is assigned.
        /// </summary>
        private int progressBarPanel = -1;
        private int buttonPanel = -1;

        public ProgressStatusBarWithButton()
        {
            // hide them for a start
            progressBar.Hide();
            this.button.Hide();

            // add them to the status bar controls
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.button);

            // events
            this.DrawItem += new StatusBarDrawItemEventHandler(ProgressStatusBar_DrawItem);
            this.button.Click +=new EventHandler(button_Click);

        }

        public int PanelsProgressBarIndex
        {
            get
            {
                return this.progressBarPanel;
            }
            set
            {
                // sets the progress bar panel index and setting the ownerdraw style
                this.progressBarPanel = value;
                // Owner-draw is what makes the bar raise DrawItem for this panel; the value must
                // be a valid index into Panels or the indexer throws.
                this.Panels[progressBarPanel].Style = StatusBarPanelStyle.OwnerDraw;
            }

        }

        public int PanelsButtonIndex
        {
            get
            {
                return this.buttonPanel;
            }
            set
            {
                // sets the button panel index + updates the Ownerdraw style
                this.buttonPanel = value;
                this.UpdateButtonPanel();
            }
        }

        public bool PanelsButtonShow
        {
            get
            {
                return this.buttonShow;
            }
            set
            {
                this.buttonShow = value;
                // Requires PanelsButtonIndex to be set first; with the index still at -1 the
                // Panels lookup in UpdateButtonPanel throws.
                this.UpdateButtonPanel();
            }
        }

        private void UpdateButtonPanel()
        {
            if (this.buttonShow)
            {
                this.Panels[this.buttonPanel].Style = StatusBarPanelStyle.OwnerDraw;
            }
            else
            {
                this.Panels[this.buttonPanel].Style = StatusBarPanelStyle.Text;
            }
              // Re-applies placement with the button's current bounds rather than the panel's, so
              // a newly shown button keeps its old position until the bar next raises DrawItem for
              // that panel.
              DrawItemEx(buttonPanel,this.button.Bounds);
        }

        public string PanelsButtonText
        {
            get
            {
                return this.button.Text;
            }
            set
            {
                this.button.Text = value;
            }
        }

        private void ProgressStatusBar_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
        {
            DrawItemEx(sbdevent.Index,sbdevent.Bounds);
        }

        private void DrawItemEx(int index, Rectangle bounds)
        {
            // The progress bar is checked first, so if both indices name the same panel the button
            // is never placed there.
            if (index == this.progressBarPanel)
            {
                this.progressBar.Location = new Point(bounds.X, bounds.Y);
                this.progressBar.Size = new Size(bounds.Width, bounds.Height);
                this.progressBar.Show();
                return;
            }

            if (index == this.buttonPanel)
            {
                if (this.buttonShow)
                {
                    this.button.Location = new Point(bounds.X, bounds.Y);
                    this.button.Size = new Size(bounds.Width, bounds.Height);
                    this.button.Show();
                }
                else
                {
                    // The panel has just been switched back to text style, and clearing its text
                    // leaves it blank once the button is hidden.
                    this.Panels[this.buttonPanel].Text = string.Empty;
                    this.button.Hide();
                }
            }
        }

        private void button_Click(object sender, EventArgs e)
        {
            if (ButtonClicked != null)
            {
                ButtonClicked(sender,e);
            }
        }
    }// END CLASS DEFINITION ProgressStatusBarWithButton
}
