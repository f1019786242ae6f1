using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using SyriFen.Branding;
using SyriFen.Library;

namespace SyriFen.YA3
{

	/// <summary>
	/// Shows the product name and version over the splash image. The branding enforcer colours and
	/// places it like the splash; a click or Escape closes it.
	/// </summary>
	public class AboutWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label productLabel;
		private System.Windows.Forms.Label versionLabel;
		private SyriFen.Controls.BrandingControl brandingControl1;
		private System.Windows.Forms.PictureBox pictureBox1;

		public AboutWindow()
		{
			InitializeComponent();

			string productName = (string)AppBrand.GetElement("Product Name", System.Globalization.CultureInfo.InvariantCulture.Name);
			Version v = Assembly.GetEntryAssembly().GetName().Version;
			Text = productName;
			productLabel.Text = productName;
			versionLabel.Text = LocalizationHelper.LoadString("version", ResourceHelper.GetResourceManager())
				+ " " + v.Major + "." + v.Minor + "." + v.Build + "." + v.Revision;
		}

		private void InitializeComponent()
		{
			this.productLabel = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.brandingControl1 = new SyriFen.Controls.BrandingControl();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// productLabel
			// 
			this.productLabel.AutoSize = true;
			this.productLabel.BackColor = System.Drawing.Color.Transparent;
			this.productLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(71)), ((System.Byte)(71)), ((System.Byte)(71)));
			this.productLabel.Location = new System.Drawing.Point(14, 234);
			this.productLabel.Name = "productLabel";
			this.productLabel.Click += new EventHandler(OnClick);
			// 
			// versionLabel
			// 
			this.versionLabel.AutoSize = true;
			this.versionLabel.BackColor = System.Drawing.Color.Transparent;
			this.versionLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(71)), ((System.Byte)(71)), ((System.Byte)(71)));
			this.versionLabel.Location = new System.Drawing.Point(14, 251);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Click += new EventHandler(OnClick);
			// 
			// brandingControl1
			// 
			this.brandingControl1.BackColor = System.Drawing.Color.Black;
			this.brandingControl1.Location = new System.Drawing.Point(0, 0);
			this.brandingControl1.Name = "brandingControl1";
			this.brandingControl1.Size = new System.Drawing.Size(0, 0);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new EventHandler(OnClick);
			// 
			// AboutWindow
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(400, 280);
			this.ControlBox = false;
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.productLabel);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.brandingControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Click += new EventHandler(OnClick);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public Color SplashColor
		{
			set
			{
				pictureBox1.BackColor = value;
			}
		}

		public Color TextColor
		{
			set
			{
				productLabel.ForeColor = value;
				versionLabel.ForeColor = value;
			}
		}

		public Image SplashImage
		{
			set
			{
				pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
				pictureBox1.Image = value;
			}
		}

		/// <summary>
		/// The version line sits 17 pixels below the product name.
		/// </summary>
		public Point InfoLocation
		{
			set
			{
				productLabel.Location = value;
				versionLabel.Location = new Point(value.X, value.Y + 17);
			}
		}

		private void OnClick(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
			base.OnKeyDown(e);
		}
	}
}
