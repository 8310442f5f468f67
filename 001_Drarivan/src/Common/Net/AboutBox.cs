using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace Drarivan.Common.Net
{
	/// <summary>
	/// Summary description for AboutBox.
	/// </summary>
	/// <exclude/>
	internal class AboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelFax;
		private System.Windows.Forms.Label labelPhone;
		private System.Windows.Forms.Label labelSales;
		private System.Windows.Forms.Label labelSupport;
		private System.Windows.Forms.Label labelBuild;
		private System.Windows.Forms.Label labelWeb;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Label labelProduct;
		private System.Windows.Forms.PictureBox Logo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool copyrightStringChanged = false;

		public AboutBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// This method is used to change the displayed copyright text
		/// without having to rebuild the cs file and rebuild the Assembly.
		/// </summary>
		/// <param name="stringCopyright">String representing the new copyright text</param>
		public void ChangeCopyright(string stringCopyright)
		{
			labelCopyright.Text = stringCopyright;
			// If this runs before the form loads, the flag stops AboutBox_Load replacing the text
			// with the assembly attribute; after loading, the label change alone takes effect.
			copyrightStringChanged = true;
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelFax = new System.Windows.Forms.Label();
			this.labelPhone = new System.Windows.Forms.Label();
			this.labelSales = new System.Windows.Forms.Label();
			this.labelSupport = new System.Windows.Forms.Label();
			this.labelBuild = new System.Windows.Forms.Label();
			this.labelWeb = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.labelProduct = new System.Windows.Forms.Label();
			this.Logo = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Logo)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.labelFax);
			this.panel1.Controls.Add(this.labelPhone);
			this.panel1.Controls.Add(this.labelSales);
			this.panel1.Controls.Add(this.labelSupport);
			this.panel1.Controls.Add(this.labelBuild);
			this.panel1.Controls.Add(this.labelWeb);
			this.panel1.Controls.Add(this.labelCopyright);
			this.panel1.Controls.Add(this.labelProduct);
			this.panel1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.panel1.ForeColor = System.Drawing.SystemColors.GrayText;
			this.panel1.Location = new System.Drawing.Point(380, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(533, 240);
			this.panel1.TabIndex = 1;
			// 
			// labelFax
			// 
			this.labelFax.AutoSize = true;
			this.labelFax.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelFax.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelFax.Location = new System.Drawing.Point(338, 206);
			this.labelFax.Name = "labelFax";
			this.labelFax.Size = new System.Drawing.Size(134, 18);
			this.labelFax.TabIndex = 16;
			this.labelFax.Text = "FAX: 555.555.0199";
			this.labelFax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelPhone
			// 
			this.labelPhone.AutoSize = true;
			this.labelPhone.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelPhone.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelPhone.Location = new System.Drawing.Point(24, 206);
			this.labelPhone.Name = "labelPhone";
			this.labelPhone.Size = new System.Drawing.Size(176, 18);
			this.labelPhone.TabIndex = 15;
			this.labelPhone.Text = "Telephone: 555.555.0100";
			this.labelPhone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelSales
			// 
			this.labelSales.AutoSize = true;
			this.labelSales.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelSales.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelSales.Location = new System.Drawing.Point(338, 177);
			this.labelSales.Name = "labelSales";
			this.labelSales.Size = new System.Drawing.Size(185, 18);
			this.labelSales.TabIndex = 14;
			this.labelSales.Text = "Sales: sales@drarivan.example";
			this.labelSales.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelSupport
			// 
			this.labelSupport.AutoSize = true;
			this.labelSupport.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelSupport.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelSupport.Location = new System.Drawing.Point(24, 177);
			this.labelSupport.Name = "labelSupport";
			this.labelSupport.Size = new System.Drawing.Size(219, 18);
			this.labelSupport.TabIndex = 13;
			this.labelSupport.Text = "Support: support@drarivan.example";
			this.labelSupport.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelBuild
			// 
			this.labelBuild.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelBuild.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelBuild.Location = new System.Drawing.Point(8, 52);
			this.labelBuild.Name = "labelBuild";
			this.labelBuild.Size = new System.Drawing.Size(515, 18);
			this.labelBuild.TabIndex = 12;
			this.labelBuild.Text = "Build 1.0.0.0";
			this.labelBuild.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelWeb
			// 
			this.labelWeb.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelWeb.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelWeb.Location = new System.Drawing.Point(8, 140);
			this.labelWeb.Name = "labelWeb";
			this.labelWeb.Size = new System.Drawing.Size(515, 27);
			this.labelWeb.TabIndex = 11;
			this.labelWeb.Text = "Web: http://www.drarivan.example";
			this.labelWeb.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelCopyright
			// 
			this.labelCopyright.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelCopyright.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelCopyright.Location = new System.Drawing.Point(5, 80);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size(515, 50);
			this.labelCopyright.TabIndex = 10;
			this.labelCopyright.Text = "Copyright © 1997-2009 Contoso Ltd.\nAll Rights Reserved.";
			this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelProduct
			// 
			this.labelProduct.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelProduct.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelProduct.Location = new System.Drawing.Point(8, 11);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new System.Drawing.Size(515, 31);
			this.labelProduct.TabIndex = 9;
			this.labelProduct.Text = "Drarivan Contoso";
			this.labelProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Logo
			// 
			this.Logo.Image = ((System.Drawing.Image)(resources.GetObject("Logo.Image")));
			this.Logo.Location = new System.Drawing.Point(33, 42);
			this.Logo.Name = "Logo";
			this.Logo.Size = new System.Drawing.Size(276, 147);
			this.Logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.Logo.TabIndex = 2;
			this.Logo.TabStop = false;
			// 
			// AboutBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 16);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(919, 243);
			this.Controls.Add(this.Logo);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.Text = "About Drarivan Contoso";
			this.Load += new System.EventHandler(this.AboutBox_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.Logo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void AboutBox_Load(object sender, System.EventArgs e)
		{		
			// GetExecutingAssembly yields the assembly containing AboutBox, which need not be the
			// host application's.
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			System.Reflection.AssemblyName assemblyName = assembly.GetName();


			// Retrieve the name of the assembly and add it to the dialog title
			this.Text = "About " + assemblyName.Name;

			// Assign the name of the assembly to the product label
			labelProduct.Text = assemblyName.Name;

			// Assign the version to build label
			labelBuild.Text = "Build " + assemblyName.Version.ToString();

			// Only update the copyright label if it hasn't been
			// changed, as determined by the ChangeCopyright method.
			if (!copyrightStringChanged )
			{

				// Retrieve the copyright attribute and update the copyright
				// label
				Attribute[] a = Attribute.GetCustomAttributes(assembly,typeof(AssemblyCopyrightAttribute),false);
				if (a.Length > 0)
				{
					AssemblyCopyrightAttribute copyright = a[0] as AssemblyCopyrightAttribute;
				if (copyright != null)
					{
					labelCopyright.Text = copyright.Copyright.ToString();
					}
				}
			}

			if(System.IntPtr.Size == 4)
			{
				// 32 bit
				labelBuild.Text += " 32-bit";
			}
			else
			{
				if(System.IntPtr.Size == 8)
				{
					// 64 bit
					labelBuild.Text += " 64-bit";
				}
			}


		}
	}
}
