/*
 * Shows the product version and a registration status in a fixed designer layout. The constructor
 * builds the controls first and then replaces the designer placeholder texts, so the finished form
 * never shows "Checking..." or the designer version text.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Controls
{
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lbl_reg;
		private System.Windows.Forms.Label lbl_version;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;

		public AboutForm(string regCode,byte[] rpn)
		{
			InitializeComponent();

			// The status depends only on whether InTheHand.Registration.Check accepts rpn together
			// with regCode.
			if (InTheHand.Registration.Check(rpn, regCode))
			{
				lbl_reg.Text = "Registered";
			}
			else
			{
				lbl_reg.Text = "Demo Version";
			}
			lbl_version.Text =Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this.label1 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lbl_reg = new System.Windows.Forms.Label();
			this.lbl_version = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(48, 16);
			this.label1.Size = new System.Drawing.Size(202, 30);
			this.label1.Text = "Tortavo Remote ";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(50, 196);
			this.label5.Size = new System.Drawing.Size(190, 38);
			this.label5.Text = "Copyright © 2003 Tortavo Corp, All rights reserved. \t";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(4, 0);
			this.pictureBox1.Size = new System.Drawing.Size(28, 152);
			// 
			// lbl_reg
			// 
			this.lbl_reg.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.lbl_reg.Location = new System.Drawing.Point(50, 88);
			this.lbl_reg.Size = new System.Drawing.Size(212, 38);
			this.lbl_reg.Text = "Checking...";
			// 
			// lbl_version
			// 
			this.lbl_version.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lbl_version.Location = new System.Drawing.Point(52, 56);
			this.lbl_version.Text = "Version 3.1";
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label3.Location = new System.Drawing.Point(50, 168);
			this.label3.Size = new System.Drawing.Size(156, 20);
			this.label3.Text = "support@remote-vendor.example";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Size = new System.Drawing.Size(34, 326);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Black;
			this.panel2.Location = new System.Drawing.Point(0, 258);
			this.panel2.Size = new System.Drawing.Size(260, 60);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(50, 148);
			this.label4.Size = new System.Drawing.Size(178, 20);
			this.label4.Text = "http://www.remote-vendor.example";
			// 
			// AboutForm
			//     
			this.ClientSize = new System.Drawing.Size(254, 288);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lbl_version);
			this.Controls.Add(this.lbl_reg);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label1);
			this.Text = "FormAbout";
		}
		#endregion

	}
}
