/*
 * Takes script typed into a multiline box and, when Run is clicked, executes it as JScript in the
 * window of the page loaded in the WebBrowser given to the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using mshtml;

namespace MultiWorld_Explorer
{
	/// <summary>
	/// Runs typed JScript in the page shown by the main browser.
	/// </summary>
	public class JScriptCommandLine : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtScript;
		private System.Windows.Forms.Button cmdRun;
		private WebBrowser webMain;

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.txtScript = new System.Windows.Forms.TextBox();
			this.cmdRun = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtScript
			// 
			this.txtScript.Location = new System.Drawing.Point(12, 12);
			this.txtScript.Multiline = true;
			this.txtScript.Name = "txtScript";
			this.txtScript.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtScript.Size = new System.Drawing.Size(422, 150);
			this.txtScript.TabIndex = 0;
			// 
			// cmdRun
			// 
			this.cmdRun.Location = new System.Drawing.Point(12, 168);
			this.cmdRun.Name = "cmdRun";
			this.cmdRun.Size = new System.Drawing.Size(120, 23);
			this.cmdRun.TabIndex = 1;
			this.cmdRun.Text = "Run";
			this.cmdRun.Click += new System.EventHandler(this.cmdRun_Click);
			// 
			// JScriptCommandLine
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(446, 203);
			this.Controls.Add(this.cmdRun);
			this.Controls.Add(this.txtScript);
			this.Name = "JScriptCommandLine";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "JScript Command Line";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public JScriptCommandLine(WebBrowser webbrowser)
		{
			// Kept only as a reference; Dispose does not dispose this browser.
			webMain= webbrowser;
			InitializeComponent();
		}

		private void cmdRun_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Any exception on this path, such as one from a browser with no page, is ignored
				// by the empty catch.
				IHTMLDocument2 doc = (IHTMLDocument2)webMain.Document.DomDocument;
				IHTMLWindow2 win = doc.parentWindow;
				// The script's return value is discarded, so nothing is shown.
				win.execScript(txtScript.Text, "JScript");
			}
			catch
			{
			}
		}
	}
}
