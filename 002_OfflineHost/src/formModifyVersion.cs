/*
 * Implements a small modal dialog for entering a new major.minor version of a project, plus a
 * Panel that paints a multi-stop gradient background. The caller fills the public fields, shows
 * the form, and on the first Activated event those values and localized captions are copied into
 * the controls. OK copies the two spinners back into NewVersionMajor and NewVersionMinor and
 * returns DialogResult.OK; Cancel only sets DialogResult.Cancel. GradientPanel draws into a cached
 * off-screen bitmap sized to its client area and copies it to the screen, recreating the bitmap
 * when the panel is resized.
 */
namespace OfflineHost
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	public class formModifyVersion : GradientFormEx {
		private System.Windows.Forms.Label labelProjectName;
		private System.Windows.Forms.Label labelProjectValue;
		private System.Windows.Forms.Label labelCurrentVersionName;
		private System.Windows.Forms.Label labelCurrentVersionValue;
		private System.Windows.Forms.Label labelDateTimeName;
		private System.Windows.Forms.Label labelDateTimeValue;
		private System.Windows.Forms.Label labelNewVersionName;
		private System.Windows.Forms.Label labelNewVersionSeparator;
		private System.Windows.Forms.NumericUpDown numericUpDownNewVersionMinorValue;
		private BitmapButton buttonHelp;
		private BitmapButton buttonCancel;
		private BitmapButton buttonOK;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Prevents the captions and initial values from being set more than once.
		/// </summary>
		private bool m_AlreadyActivated = false;


		/// <summary>
		/// ProjectName, CurrentVersion and ModifiedDateTime are display-only inputs; they must be
		/// set before the form is first activated, because later changes are not copied into the
		/// labels.
		/// </summary>
		public string ProjectName;
		public string CurrentVersion;
		public string ModifiedDateTime;
		private System.Windows.Forms.NumericUpDown numericUpDownNewVersionMajorValue;
		/// <summary>
		/// Both an input and an output: its value seeds the major spinner and buttonOK_Click
		/// overwrites it with the spinner's value, so it must lie in 0..9999 when the form first
		/// activates.
		/// </summary>
		public int NewVersionMajor;
		public int NewVersionMinor;
		/// <summary>
		/// When false the major spinner is disabled, so only the minor part can change and the
		/// major part comes back as it was passed in.
		/// </summary>
		public bool EnableMajorVersion;


		public formModifyVersion() {
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the designer container only when called from Dispose(), not from the finalizer,
		/// then lets the base form release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Both spinners keep the default minimum of 0 with a maximum of 9999 and sit on either
		/// side of the bold "." label. AcceptButton and CancelButton map Enter and Esc to the OK
		/// and Cancel buttons.
		/// </summary>
		private void InitializeComponent() {
			this.labelProjectName = new System.Windows.Forms.Label();
			this.labelProjectValue = new System.Windows.Forms.Label();
			this.labelCurrentVersionName = new System.Windows.Forms.Label();
			this.labelCurrentVersionValue = new System.Windows.Forms.Label();
			this.labelDateTimeName = new System.Windows.Forms.Label();
			this.labelDateTimeValue = new System.Windows.Forms.Label();
			this.labelNewVersionName = new System.Windows.Forms.Label();
			this.labelNewVersionSeparator = new System.Windows.Forms.Label();
			this.numericUpDownNewVersionMinorValue = new System.Windows.Forms.NumericUpDown();
			this.buttonHelp = new BitmapButton();
			this.buttonCancel = new BitmapButton();
			this.buttonOK = new BitmapButton();
			this.numericUpDownNewVersionMajorValue = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownNewVersionMinorValue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownNewVersionMajorValue)).BeginInit();
			this.SuspendLayout();
			// labelProjectName
			this.labelProjectName.BackColor = System.Drawing.Color.Transparent;
			this.labelProjectName.Location = new System.Drawing.Point(8, 8);
			this.labelProjectName.Name = "labelProjectName";
			this.labelProjectName.Size = new System.Drawing.Size(112, 23);
			this.labelProjectName.TabIndex = 0;
			this.labelProjectName.Text = "Project:";
			// labelProjectValue
			this.labelProjectValue.BackColor = System.Drawing.Color.Transparent;
			this.labelProjectValue.Location = new System.Drawing.Point(128, 8);
			this.labelProjectValue.Name = "labelProjectValue";
			this.labelProjectValue.Size = new System.Drawing.Size(136, 23);
			this.labelProjectValue.TabIndex = 1;
			// labelCurrentVersionName
			this.labelCurrentVersionName.BackColor = System.Drawing.Color.Transparent;
			this.labelCurrentVersionName.Location = new System.Drawing.Point(8, 40);
			this.labelCurrentVersionName.Name = "labelCurrentVersionName";
			this.labelCurrentVersionName.Size = new System.Drawing.Size(112, 23);
			this.labelCurrentVersionName.TabIndex = 2;
			this.labelCurrentVersionName.Text = "Current Version:";
			// labelCurrentVersionValue
			this.labelCurrentVersionValue.BackColor = System.Drawing.Color.Transparent;
			this.labelCurrentVersionValue.Location = new System.Drawing.Point(128, 40);
			this.labelCurrentVersionValue.Name = "labelCurrentVersionValue";
			this.labelCurrentVersionValue.Size = new System.Drawing.Size(136, 23);
			this.labelCurrentVersionValue.TabIndex = 3;
			// labelDateTimeName
			this.labelDateTimeName.BackColor = System.Drawing.Color.Transparent;
			this.labelDateTimeName.Location = new System.Drawing.Point(8, 72);
			this.labelDateTimeName.Name = "labelDateTimeName";
			this.labelDateTimeName.Size = new System.Drawing.Size(112, 23);
			this.labelDateTimeName.TabIndex = 4;
			this.labelDateTimeName.Text = "Modified Date/Time:";
			// labelDateTimeValue
			this.labelDateTimeValue.BackColor = System.Drawing.Color.Transparent;
			this.labelDateTimeValue.Location = new System.Drawing.Point(128, 72);
			this.labelDateTimeValue.Name = "labelDateTimeValue";
			this.labelDateTimeValue.Size = new System.Drawing.Size(136, 23);
			this.labelDateTimeValue.TabIndex = 5;
			// labelNewVersionName
			this.labelNewVersionName.BackColor = System.Drawing.Color.Transparent;
			this.labelNewVersionName.Location = new System.Drawing.Point(8, 104);
			this.labelNewVersionName.Name = "labelNewVersionName";
			this.labelNewVersionName.Size = new System.Drawing.Size(112, 23);
			this.labelNewVersionName.TabIndex = 6;
			this.labelNewVersionName.Text = "New Version:";
			// labelNewVersionSeparator
			this.labelNewVersionSeparator.BackColor = System.Drawing.Color.Transparent;
			this.labelNewVersionSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelNewVersionSeparator.Location = new System.Drawing.Point(176, 104);
			this.labelNewVersionSeparator.Name = "labelNewVersionSeparator";
			this.labelNewVersionSeparator.Size = new System.Drawing.Size(8, 23);
			this.labelNewVersionSeparator.TabIndex = 22;
			this.labelNewVersionSeparator.Text = ".";
			this.labelNewVersionSeparator.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// numericUpDownNewVersionMinorValue
			this.numericUpDownNewVersionMinorValue.Location = new System.Drawing.Point(184, 104);
			this.numericUpDownNewVersionMinorValue.Maximum = new System.Decimal(new int[] {
																							  9999,
																							  0,
																							  0,
																							  0});
			this.numericUpDownNewVersionMinorValue.Name = "numericUpDownNewVersionMinorValue";
			this.numericUpDownNewVersionMinorValue.Size = new System.Drawing.Size(48, 20);
			this.numericUpDownNewVersionMinorValue.TabIndex = 8;
			// buttonHelp
			this.buttonHelp.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonHelp.FocusRectangleEnabled = true;
			this.buttonHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonHelp.Image = null;
			this.buttonHelp.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonHelp.ImageBorderEnabled = true;
			this.buttonHelp.ImageDropShadow = true;
			this.buttonHelp.ImageFocused = null;
			this.buttonHelp.ImageInactive = null;
			this.buttonHelp.ImageMouseOver = null;
			this.buttonHelp.ImageNormal = null;
			this.buttonHelp.ImagePressed = null;
			this.buttonHelp.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonHelp.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonHelp.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonHelp.Location = new System.Drawing.Point(184, 136);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.OffsetPressedContent = true;
			this.buttonHelp.Padding = 5;
			this.buttonHelp.Size = new System.Drawing.Size(80, 23);
			this.buttonHelp.StretchImage = false;
			this.buttonHelp.TabIndex = 20;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.TextDropShadow = false;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// buttonCancel
			this.buttonCancel.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FocusRectangleEnabled = true;
			this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonCancel.Image = null;
			this.buttonCancel.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonCancel.ImageBorderEnabled = true;
			this.buttonCancel.ImageDropShadow = true;
			this.buttonCancel.ImageFocused = null;
			this.buttonCancel.ImageInactive = null;
			this.buttonCancel.ImageMouseOver = null;
			this.buttonCancel.ImageNormal = null;
			this.buttonCancel.ImagePressed = null;
			this.buttonCancel.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonCancel.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonCancel.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonCancel.Location = new System.Drawing.Point(96, 136);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.OffsetPressedContent = true;
			this.buttonCancel.Padding = 5;
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.StretchImage = false;
			this.buttonCancel.TabIndex = 19;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.TextDropShadow = false;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// buttonOK
			this.buttonOK.BorderColor = System.Drawing.Color.DarkBlue;
			this.buttonOK.FocusRectangleEnabled = true;
			this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonOK.Image = null;
			this.buttonOK.ImageBorderColor = System.Drawing.Color.Chocolate;
			this.buttonOK.ImageBorderEnabled = true;
			this.buttonOK.ImageDropShadow = true;
			this.buttonOK.ImageFocused = null;
			this.buttonOK.ImageInactive = null;
			this.buttonOK.ImageMouseOver = null;
			this.buttonOK.ImageNormal = null;
			this.buttonOK.ImagePressed = null;
			this.buttonOK.InnerBorderColor = System.Drawing.Color.LightGray;
			this.buttonOK.InnerBorderColor_Focus = System.Drawing.Color.LightBlue;
			this.buttonOK.InnerBorderColor_MouseOver = System.Drawing.Color.Gold;
			this.buttonOK.Location = new System.Drawing.Point(8, 136);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.OffsetPressedContent = true;
			this.buttonOK.Padding = 5;
			this.buttonOK.Size = new System.Drawing.Size(80, 23);
			this.buttonOK.StretchImage = false;
			this.buttonOK.TabIndex = 18;
			this.buttonOK.Text = "OK";
			this.buttonOK.TextDropShadow = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// numericUpDownNewVersionMajorValue
			this.numericUpDownNewVersionMajorValue.Location = new System.Drawing.Point(128, 104);
			this.numericUpDownNewVersionMajorValue.Maximum = new System.Decimal(new int[] {
																							  9999,
																							  0,
																							  0,
																							  0});
			this.numericUpDownNewVersionMajorValue.Name = "numericUpDownNewVersionMajorValue";
			this.numericUpDownNewVersionMajorValue.Size = new System.Drawing.Size(48, 20);
			this.numericUpDownNewVersionMajorValue.TabIndex = 21;
			this.numericUpDownNewVersionMajorValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numericUpDownNewVersionMajorValue.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
			// formModifyVersion
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(274, 165);
			this.Controls.Add(this.numericUpDownNewVersionMajorValue);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.numericUpDownNewVersionMinorValue);
			this.Controls.Add(this.labelNewVersionSeparator);
			this.Controls.Add(this.labelNewVersionName);
			this.Controls.Add(this.labelDateTimeValue);
			this.Controls.Add(this.labelDateTimeName);
			this.Controls.Add(this.labelCurrentVersionValue);
			this.Controls.Add(this.labelCurrentVersionName);
			this.Controls.Add(this.labelProjectValue);
			this.Controls.Add(this.labelProjectName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.GradientStartColor = System.Drawing.Color.LightGray;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formModifyVersion";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ModifyVersion";
			this.Activated += new System.EventHandler(this.ModifyVersion_Activated);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownNewVersionMinorValue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownNewVersionMajorValue)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Set the captions and initial values the first time the form is activated.
		/// </summary>
		private void ModifyVersion_Activated(object sender, System.EventArgs e) {
			// Only do this if we're not already initialized.
			if(m_AlreadyActivated == true) {
				// Activated fires every time the dialog regains focus; without this guard,
				// switching away and back would reset the spinners and discard the user's edits.
				return;
			}
			m_AlreadyActivated = true;
			
			// These localized captions replace the English design-time texts set in
			// InitializeComponent.
			buttonOK.Text = Helper.GetString(Define.STRINGID_OK);
			buttonCancel.Text = Helper.GetString(Define.STRINGID_CANCEL);
			buttonHelp.Text = Helper.GetString(Define.STRINGID_HELP);
			// Each name label is the localized word followed by the shared name/value separator
			// string.
			labelProjectName.Text = Helper.GetString(Define.STRINGID_PROJECT) + Helper.GetString(Define.STRINGID_NAMEVALUESEPARATOR);
			labelCurrentVersionName.Text = Helper.GetString(Define.STRINGID_CURRENTVERSION) + Helper.GetString(Define.STRINGID_NAMEVALUESEPARATOR);
			labelDateTimeName.Text = Helper.GetString(Define.STRINGID_MODIFIEDDATETIME) + Helper.GetString(Define.STRINGID_NAMEVALUESEPARATOR);
			labelNewVersionName.Text = Helper.GetString(Define.STRINGID_NEWVERSION) + Helper.GetString(Define.STRINGID_NAMEVALUESEPARATOR);
			this.Text = Helper.GetString(Define.STRINGID_MODIFYVERSION);


			// Set the initial values
			labelProjectValue.Text = ProjectName;
			labelCurrentVersionValue.Text = CurrentVersion;
			labelDateTimeValue.Text = ModifiedDateTime;
			// NumericUpDown.Value throws ArgumentOutOfRangeException for values outside
			// Minimum..Maximum, so a NewVersionMajor or NewVersionMinor outside 0..9999 fails
			// here.
			numericUpDownNewVersionMajorValue.Value = NewVersionMajor;
			numericUpDownNewVersionMinorValue.Value = NewVersionMinor;
			numericUpDownNewVersionMajorValue.Enabled = EnableMajorVersion;
		}

		/// <summary>
		/// Ok Clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonOK_Click(object sender, System.EventArgs e) {

			try {
				// The spinners hold whole decimals in 0..9999, so the conversion yields that same
				// integer.
				NewVersionMajor = Convert.ToInt32(numericUpDownNewVersionMajorValue.Value);
				NewVersionMinor = Convert.ToInt32(numericUpDownNewVersionMinorValue.Value);
			} catch(Exception ex) {
				// If conversion throws, the fields not yet assigned keep their incoming values and
				// the dialog still returns OK below.
				Helper.LogException(ex, Define.LOG_LEVEL.WARNING, "Unable to convert version");
			}

			// The caller is expected to read NewVersionMajor and NewVersionMinor only when
			// ShowDialog returns DialogResult.OK.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Cancel Clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonCancel_Click(object sender, System.EventArgs e) {
			// For a form shown with ShowDialog, assigning DialogResult ends the modal loop and
			// hides the form, so the caller sees Cancel and the public fields keep the values it
			// set.
			this.DialogResult = DialogResult.Cancel;
			//Don't close, as it would dispose of the object.
		}

		/// <summary>
		/// Show Help content.
		/// </summary>
		private void buttonHelp_Click(object sender, System.EventArgs e) {
			try {
				// The help page is given as a relative path under the Help folder.
				Help.ShowHelp(this, "Help\\Manager\\cs\\modifyversion.html");
			} catch {
				// Any failure to open help, such as a missing file, is reported to the user as a
				// localized warning instead of propagating.
				MessageBox.Show(this, Helper.GetString(Define.STRINGID_HELPDNE), "Interact Xpress Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}


	#region GradientPanel

	/// <summary>
	/// Provides a simple Panel based control that provides
	/// gradient shaded background.
	/// </summary>
	public class GradientPanel : System.Windows.Forms.Panel {
		// The currently selected color used to paint the gradient background
		private System.Drawing.Bitmap bmDoubleBuffer;
		/// <summary>
		/// Defaults to a vertical gradient; each of the four LinearGradientMode values has its own
		/// case in paint_Background.
		/// </summary>
		private LinearGradientMode mLinearGradientMode = LinearGradientMode.Vertical;
		/// <summary>
		/// Base color from which all six blend stops in paint_Background are derived.
		/// </summary>
		private System.Drawing.Color mStartColor = Color.Gray;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Get or set the current gradient background color of the control.
		/// This will be used for background painting of the control
		/// but treated more as a starting gradient color.
		/// </summary>
		[
		System.ComponentModel.Description("Starting Gradient Color"),
		System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint),
		System.ComponentModel.Browsable(true),
		System.ComponentModel.Category("Appearance")
		]
		public System.Drawing.Color GradientStartColor {
			get { return mStartColor; }
			// Invalidate forces a repaint so the new color shows immediately; the
			// LinearGradientMode setter below does the same.
			set { mStartColor = value; Invalidate(); }
		}

		/// <summary>
		/// Determines the desired gradient painting mode for the
		/// single color specified.
		/// </summary>
		[
		System.ComponentModel.Description("Gradient Painting Mode"),
		System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint),
		System.ComponentModel.Browsable(true),
		System.ComponentModel.Category("Appearance")
		]
		public LinearGradientMode LinearGradientMode {
			get { return mLinearGradientMode; }
			set { mLinearGradientMode = value; Invalidate(); }
		}

		/// <summary>
		/// Create a new GradientPanel control instance.
		/// </summary>
		public GradientPanel() {
			// DoubleBuffer with AllPaintingInWmPaint makes all drawing happen in OnPaint without a
			// separate background erase, and ResizeRedraw repaints the whole panel on resize so
			// the gradient stretches to the new size.
			InitializeComponent();

			// Set style flags for double buffer and blending
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		/// <summary>
		/// Resize event
		/// </summary>
		/// <param name="eventargs"></param>
		protected override void OnResize(EventArgs eventargs) {
			// Recreate buffer if already there
			if (bmDoubleBuffer != null) 
				if (this.ClientSize.Width != 0) 
					if (this.ClientSize.Height != 0) 
						// Create new buffer of new size 
						DoubleBufferImage = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);

			// Flow event
			base.OnResize(eventargs);
		}


		/// <summary>
		/// OnPaint override.. Paint the background here
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe) {
			// Only paint when there is a visible area
			if (Width > 0 && Height > 0)
				// Paint with gradient onto client rectangle
				paint_Background(pe);

			// Raising the base Paint after the gradient lets child paint handlers draw on top of
			// it.
			base.OnPaint(pe);
		}

		/// <summary>
		/// Performs the gradient painting of the background
		/// of the control using the current set parameters.
		/// </summary>
		private void paint_Background(PaintEventArgs e) {
			// Returns early on a null event or Graphics, so nothing is drawn and the buffer is not
			// touched.
			if (e == null) return;

			if (e.Graphics == null) return;

			// Create In-Memory graphics for better performance and result
			Graphics g = Graphics.FromImage(DoubleBufferImage);

			// Define a rectangle for the size of the area we are painting
			Rectangle clientRect = new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);

			// Define Base Color for our Painting
			Color c1 = this.GradientStartColor;

			Color[] c = null;
			float[] p = null;

			// Six stops run from light to dark: for a gray start color of 128, Blend toward white
			// at 80 gives 128 + 127*80/100 = 229, and toward black at 30 gives 128 - 128*30/100 =
			// 90.
			c = new Color[6]{Blend(c1, Color.White, 80),Blend(c1, Color.White, 90),Blend(c1, Color.White, 30),Blend(c1, Color.White, 0),Blend(c1, Color.Black, 30),Blend(c1, Color.Black, 20) };
			// ColorBlend positions must start at 0, end at 1.0 and have one entry per color, so
			// this array and the color array above must stay the same length.
			p = new float[6]{0,  .15f, .4f, .65f, .8f, 1.0f};

			System.Drawing.Drawing2D.ColorBlend cb = new System.Drawing.Drawing2D.ColorBlend();
			cb.Colors = c;
			cb.Positions = p;

			switch (mLinearGradientMode) {
				case LinearGradientMode.BackwardDiagonal:{
					// Once InterpolationColors is assigned, the brush's two constructor colors are
					// replaced, so only the six-stop blend decides the fill; only the direction
					// differs between the cases.
					System.Drawing.Drawing2D.LinearGradientBrush lgb = new System.Drawing.Drawing2D.LinearGradientBrush(clientRect, GradientStartColor, Blend(GradientStartColor, GradientStartColor, 20), System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal);
					lgb.InterpolationColors = cb;
					g.FillRectangle(lgb, clientRect);
					lgb.Dispose();
				}break;
				case LinearGradientMode.ForwardDiagonal:{
					System.Drawing.Drawing2D.LinearGradientBrush lgb = new System.Drawing.Drawing2D.LinearGradientBrush(clientRect, GradientStartColor, Blend(GradientStartColor, GradientStartColor, 20), System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);
					lgb.InterpolationColors = cb;
					g.FillRectangle(lgb, clientRect);
					lgb.Dispose();
				}break;
				case LinearGradientMode.Horizontal:{
					System.Drawing.Drawing2D.LinearGradientBrush lgb = new System.Drawing.Drawing2D.LinearGradientBrush(clientRect, GradientStartColor, Blend(GradientStartColor, GradientStartColor, 20), System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
					lgb.InterpolationColors = cb;
					g.FillRectangle(lgb, clientRect);
					lgb.Dispose();
				}break;
				case LinearGradientMode.Vertical:{
					System.Drawing.Drawing2D.LinearGradientBrush lgb = new System.Drawing.Drawing2D.LinearGradientBrush(clientRect, GradientStartColor, Blend(GradientStartColor, GradientStartColor, 20), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
					lgb.InterpolationColors = cb;
					g.FillRectangle(lgb, clientRect);
					lgb.Dispose();
				}break;
			}

			// Send In-Memory graphics for rendering and Dispose of memory object
			Graphics dc = e.Graphics;

			// The whole buffer is copied at the origin, so the buffer must match the current
			// client size, which OnResize and DoubleBufferImage maintain.
			dc.DrawImage(DoubleBufferImage, 0, 0);

			// Only the buffer's Graphics is disposed; the bitmap itself stays cached for the next
			// paint.
			g.Dispose();
		}

		/// <summary>
		/// Create the Region for Irregular Shape provided the rectangle contract for form
		/// </summary>
		/// <param name="nContract"></param>
		private void CreateRegion(int nContract) {
			// Define Polygon point for irregular shape
			Point[] polygon = border_Get(0,0,Width, Height);

			// Create Graphic Path and add polygon to it
			// This is the irregular border
			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			// AddLines joins the twelve points in order into one outline, which becomes the
			// panel's clipping Region.
			path.AddLines(polygon);

			// Define the region of our irregular shape
			this.Region = new System.Drawing.Region(path);
		}


		/// <summary>
		/// Define border of irregular screen with co-ordinates
		/// </summary>
		/// <param name="nLeftEdge"></param>
		/// <param name="nTopEdge"></param>
		/// <param name="nWidth"></param>
		/// <param name="nHeight"></param>
		/// <returns></returns>
		private Point[] border_Get(int nLeftEdge, int nTopEdge, int nWidth, int nHeight) {
			// 12 corner value
			int nRight = nWidth;
			int nBottom = nHeight;
			// Traces the edge clockwise with each corner cut by one pixel: for 100 by 50 it starts
			// at (1,0), goes to (99,0), steps to (100,1), runs down to (100,49) and returns up the
			// left side to (0,1) and (1,1).
			Point[] borderline = new Point[12] {
												   new Point(1, 0),
												   new Point(nRight - 1, 0),
												   new Point(nRight - 1, 1),
												   new Point(nRight, 1),
												   new Point(nRight, nBottom - 1),
												   new Point(nRight - 1, nBottom - 1),
												   new Point(nRight - 1, nBottom),
												   new Point(1, nBottom),
												   new Point(1, nBottom - 1),
												   new Point(0, nBottom - 1),
												   new Point(0, 1),
												   new Point(1, 1)
											   };
			// Shifts every point by the requested left and top edge, so a nonzero origin moves the
			// whole outline.
			for (int nIndex = 0; nIndex < borderline.Length; nIndex++) {
				/* Offset according to the requested edges */
				borderline[nIndex].Offset(nLeftEdge, nTopEdge);
			}/*End of for*/
			return borderline;
		}

		/// <summary>
		/// Blend 2 colors together according to percentage provided
		/// </summary>
		/// <param name="SColor"></param>
		/// <param name="DColor"></param>
		/// <param name="Percentage"></param>
		/// <returns>blended color</returns>
		private static Color Blend(Color SColor, Color DColor, int Percentage) {
			int R1 = SColor.R;
			int G1 = SColor.G;
			int B1 = SColor.B;
			int R2 = DColor.R;
			int G2 = DColor.G;
			int B2 = DColor.B;
			// Linear interpolation per channel with integer division truncating toward zero; 0
			// percent returns the source color and 100 the destination. Alpha is dropped, so the
			// result is always opaque.
			int rf = R1 + (R2 - R1) * Percentage/100;
			int gf = G1 + (G2 - G1) * Percentage/100;
			int bf = B1 + (B2 - B1) * Percentage/100;
			return Color.FromArgb(rf,gf,bf);
		}


		/// <summary>
		/// Return the double buffer image, creating it when needed.
		/// </summary>
		private System.Drawing.Bitmap DoubleBufferImage{
			// Creates the buffer lazily at the current client size; Bitmap rejects a zero
			// dimension, so with an empty client area this returns null.
			get {
				// Create New Image Buffer
				if (this.bmDoubleBuffer == null) 
					if (this.ClientSize.Width != 0) 
						if (this.ClientSize.Height != 0) 
							// Create new buffer of new size 
							bmDoubleBuffer = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);

				// Return active image buffer
				return bmDoubleBuffer;
			}
			// Disposes the old bitmap before replacing it, which is why OnResize can assign a new
			// buffer without disposing the old one itself.
			set {
				// Dispose previous buffer
				if (bmDoubleBuffer != null) bmDoubleBuffer.Dispose();

				// Set new image buffer reference
				bmDoubleBuffer = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) 
					components.Dispose();
				// The cached bitmap holds GDI+ memory, so it is released along with the designer
				// components.
				if (bmDoubleBuffer != null)
					bmDoubleBuffer.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// GradientPanel
			this.ResumeLayout(false);

		}

	}

	#endregion
}
