namespace About
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using TextResources;

	internal class AboutForm : Form
	{
		private Panel infoPanel;
		private Label bottomRightLabel;
		private Label bottomLeftLabel;
		private Label middleRightLabel;
		private Label middleLeftLabel;
		private Label versionLabel;
		private Label infoLabel;
		private Label descriptionLabel;
		private Label titleLabel;
		private PictureBox logoPictureBox;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Set by SetDescription so the Load handler keeps the caller's text.
		/// </summary>
		private bool descriptionSet;

		public AboutForm()
		{
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		public void SetDescription(string description)
		{
			this.descriptionLabel.Text = description;
			this.descriptionSet = true;
		}

		/// <summary>
		/// The logo comes from an embedded manifest resource, and falls back to the resx image if
		/// that throws.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.infoPanel = new Panel();
			this.bottomRightLabel = new Label();
			this.bottomLeftLabel = new Label();
			this.middleRightLabel = new Label();
			this.middleLeftLabel = new Label();
			this.versionLabel = new Label();
			this.infoLabel = new Label();
			this.descriptionLabel = new Label();
			this.titleLabel = new Label();
			this.logoPictureBox = new PictureBox();
			this.infoPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.logoPictureBox).BeginInit();
			base.SuspendLayout();
			this.infoPanel.Controls.Add(this.bottomRightLabel);
			this.infoPanel.Controls.Add(this.bottomLeftLabel);
			this.infoPanel.Controls.Add(this.middleRightLabel);
			this.infoPanel.Controls.Add(this.middleLeftLabel);
			this.infoPanel.Controls.Add(this.versionLabel);
			this.infoPanel.Controls.Add(this.infoLabel);
			this.infoPanel.Controls.Add(this.descriptionLabel);
			this.infoPanel.Controls.Add(this.titleLabel);
			this.infoPanel.Font = new System.Drawing.Font(TextTable.GetString161(), 9.75f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			this.infoPanel.ForeColor = System.Drawing.SystemColors.GrayText;
			this.infoPanel.Location = new System.Drawing.Point(380, 0);
			this.infoPanel.Name = TextTable.GetString162();
			this.infoPanel.Size = new System.Drawing.Size(533, 240);
			this.infoPanel.TabIndex = 1;
			
			this.bottomRightLabel.AutoSize = true;
			this.bottomRightLabel.Font = new System.Drawing.Font(TextTable.GetString161(), 9f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			this.bottomRightLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.bottomRightLabel.Location = new System.Drawing.Point(338, 206);
			this.bottomRightLabel.Name = TextTable.GetString163();
			this.bottomRightLabel.Size = new System.Drawing.Size(134, 18);
			this.bottomRightLabel.TabIndex = 16;
			this.bottomRightLabel.Text = TextTable.GetString164();
			this.bottomRightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.bottomLeftLabel.AutoSize = true;
			this.bottomLeftLabel.Font = new System.Drawing.Font(TextTable.GetString161(), 9f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			this.bottomLeftLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.bottomLeftLabel.Location = new System.Drawing.Point(24, 206);
			this.bottomLeftLabel.Name = TextTable.GetString165();
			this.bottomLeftLabel.Size = new System.Drawing.Size(176, 18);
			this.bottomLeftLabel.TabIndex = 15;
			this.bottomLeftLabel.Text = TextTable.GetString166();
			this.bottomLeftLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.middleRightLabel.AutoSize = true;
			this.middleRightLabel.Font = new System.Drawing.Font(TextTable.GetString161(), 9f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			this.middleRightLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.middleRightLabel.Location = new System.Drawing.Point(338, 177);
			this.middleRightLabel.Name = TextTable.GetString167();
			this.middleRightLabel.Size = new System.Drawing.Size(185, 18);
			this.middleRightLabel.TabIndex = 14;
			this.middleRightLabel.Text = TextTable.GetString168();
			this.middleRightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.middleLeftLabel.AutoSize = true;
			this.middleLeftLabel.Font = new System.Drawing.Font(TextTable.GetString161(), 9f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			this.middleLeftLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.middleLeftLabel.Location = new System.Drawing.Point(24, 177);
			this.middleLeftLabel.Name = TextTable.GetString169();
			this.middleLeftLabel.Size = new System.Drawing.Size(219, 18);
			this.middleLeftLabel.TabIndex = 13;
			this.middleLeftLabel.Text = TextTable.GetString170();
			this.middleLeftLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.versionLabel.Font = new System.Drawing.Font(TextTable.GetString161(), 9f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			this.versionLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.versionLabel.Location = new System.Drawing.Point(8, 52);
			this.versionLabel.Name = TextTable.GetString171();
			this.versionLabel.Size = new System.Drawing.Size(515, 18);
			this.versionLabel.TabIndex = 12;
			this.versionLabel.Text = TextTable.GetString172();
			this.versionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.infoLabel.Font = new System.Drawing.Font(TextTable.GetString161(), 9f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			this.infoLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.infoLabel.Location = new System.Drawing.Point(8, 140);
			this.infoLabel.Name = TextTable.GetString173();
			this.infoLabel.Size = new System.Drawing.Size(515, 27);
			this.infoLabel.TabIndex = 11;
			this.infoLabel.Text = TextTable.GetString174();
			this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.descriptionLabel.Font = new System.Drawing.Font(TextTable.GetString161(), 9f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			this.descriptionLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.descriptionLabel.Location = new System.Drawing.Point(5, 80);
			this.descriptionLabel.Name = TextTable.GetString175();
			this.descriptionLabel.Size = new System.Drawing.Size(515, 50);
			this.descriptionLabel.TabIndex = 10;
			this.descriptionLabel.Text = TextTable.GetString176();
			this.descriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			this.titleLabel.Font = new System.Drawing.Font(TextTable.GetString161(), 11.25f, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, 0);
			this.titleLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.titleLabel.Location = new System.Drawing.Point(8, 11);
			this.titleLabel.Name = TextTable.GetString177();
			this.titleLabel.Size = new System.Drawing.Size(515, 31);
			this.titleLabel.TabIndex = 9;
			this.titleLabel.Text = TextTable.GetString178();
			this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			
			try
			{
				// The image reads from its stream for as long as it lives, so the stream stays open.
				System.IO.Stream str = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(TextTable.GetString179());
				this.logoPictureBox.Image = System.Drawing.Image.FromStream(str);
			}
			catch
			{
				this.logoPictureBox.Image = (System.Drawing.Image)resources.GetObject(TextTable.GetString180());
			}
			this.logoPictureBox.Location = new System.Drawing.Point(33, 42);
			this.logoPictureBox.Name = TextTable.GetString181();
			this.logoPictureBox.Size = new System.Drawing.Size(276, 147);
			this.logoPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
			this.logoPictureBox.TabIndex = 2;
			this.logoPictureBox.TabStop = false;
			
			base.AutoScaleBaseSize = new System.Drawing.Size(6, 16);
			this.BackColor = System.Drawing.Color.White;
			base.ClientSize = new System.Drawing.Size(919, 243);
			base.Controls.Add(this.logoPictureBox);
			base.Controls.Add(this.infoPanel);
			this.Font = new System.Drawing.Font(TextTable.GetString161(), 7.8f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = TextTable.GetString182();
			base.ShowInTaskbar = false;
			this.Text = TextTable.GetString183();
			base.Load += new EventHandler(this.AboutForm_Load);
			this.infoPanel.ResumeLayout(false);
			this.infoPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.logoPictureBox).EndInit();
			base.ResumeLayout(false);
			this.PerformLayout();
		}

		private void AboutForm_Load(object sender, EventArgs e)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			AssemblyName assemblyName = assembly.GetName();
			this.Text = TextTable.GetString184() + assemblyName.Name;
			this.titleLabel.Text = assemblyName.Name;
			this.versionLabel.Text = TextTable.GetString185() + assemblyName.Version.ToString();
			if (!this.descriptionSet)
			{
				Attribute[] attributes = (Attribute[])assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
				if (attributes.Length != 0)
				{
					AssemblyCopyrightAttribute copyright = attributes[0] as AssemblyCopyrightAttribute;
					if (copyright != null)
					{
						this.descriptionLabel.Text = copyright.Copyright.ToString();
					}
				}
			}
			// The suffix marks a 32-bit (4-byte pointer) or 64-bit (8-byte) process; any other
			// size adds none.
			if (IntPtr.Size == 4)
			{
				this.versionLabel.Text += TextTable.GetString186();
				return;
			}
			if (IntPtr.Size == 8)
			{
				this.versionLabel.Text += TextTable.GetString187();
			}
		}
	}
}
