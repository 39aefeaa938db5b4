/*
 * Hosts the main browser window: a WebBrowser filling the form, a ToolStrip above it and a
 * StatusStrip holding a load progress bar. At load a Base menu is built whose two items open the
 * world manager and a JScript command line, each as a new modeless window. The progress bar
 * appears on Navigating, tracks ProgressChanged and hides again on DocumentCompleted. ResetMenu
 * clears every top-level menu but the first, so an applied world's menu can take the place of the
 * previous one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using mshtml;

namespace MultiWorld_Explorer
{
	public class frmMain : System.Windows.Forms.Form
	{
		public WebBrowser webMain;
		public ToolStrip tspMain;
		private StatusStrip stsMain;
		private ToolStripProgressBar prbDocumentLoad;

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
			this.webMain = new System.Windows.Forms.WebBrowser();
			this.tspMain = new System.Windows.Forms.ToolStrip();
			this.stsMain = new System.Windows.Forms.StatusStrip();
			this.prbDocumentLoad = new System.Windows.Forms.ToolStripProgressBar();
			this.stsMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// webMain
			// 
			this.webMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webMain.Location = new System.Drawing.Point(0, 25);
			this.webMain.Name = "webMain";
			this.webMain.ScriptErrorsSuppressed = true;
			this.webMain.Size = new System.Drawing.Size(630, 307);
			this.webMain.Url = new System.Uri("about:blank", System.UriKind.Absolute);
			this.webMain.ProgressChanged += new System.Windows.Forms.WebBrowserProgressChangedEventHandler(this.webMain_ProgressChanged);
			this.webMain.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webMain_Navigating);
			this.webMain.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webMain_DocumentCompleted);
			// 
			// tspMain
			// 
			this.tspMain.Location = new System.Drawing.Point(0, 0);
			this.tspMain.Name = "tspMain";
			this.tspMain.Size = new System.Drawing.Size(630, 25);
			this.tspMain.TabIndex = 1;
			this.tspMain.Text = "toolStrip1";
			// 
			// stsMain
			// 
			this.stsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.prbDocumentLoad});
			this.stsMain.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
			this.stsMain.Location = new System.Drawing.Point(0, 332);
			this.stsMain.Name = "stsMain";
			this.stsMain.Size = new System.Drawing.Size(630, 22);
			this.stsMain.TabIndex = 2;
			this.stsMain.Text = "statusStrip1";
			// 
			// prbDocumentLoad
			// 
			this.prbDocumentLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
			this.prbDocumentLoad.Name = "prbDocumentLoad";
			this.prbDocumentLoad.Size = new System.Drawing.Size(100, 15);
			this.prbDocumentLoad.Text = "toolStripProgressBar1";
			this.prbDocumentLoad.Visible = false;
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(630, 354);
			this.Controls.Add(this.webMain);
			this.Controls.Add(this.tspMain);
			this.Controls.Add(this.stsMain);
			this.Name = "frmMain";
			this.Text = "MultiWorld Explorer";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.stsMain.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Methods

		public frmMain()
		{
			InitializeComponent();
		}

		public WebBrowser MainWebBrowser
		{
			get { return webMain; }
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// Topmost Menus
			MainMenu mnuMenu= new MainMenu();
			MenuItem mnuBase= new MenuItem("Base");
			mnuBase.MenuItems.Add("Manage Worlds", new EventHandler(ManageWorlds));
			mnuBase.MenuItems.Add("JScript Command Line", new EventHandler(RunJScript));			
			mnuMenu.MenuItems.Add(mnuBase);
			// Base is the first top-level item, index 0, which ResetMenu keeps.
			Menu= mnuMenu;
		}

		private void ManageWorlds(object sender, EventArgs e)
		{
			// The manager gets this form so it can reset the menu, fill tspMain and reach the
			// browser through MainWebBrowser.
			frmManageWorlds manageWorlds = new frmManageWorlds(this);
			manageWorlds.Show();
		}

		private void RunJScript(object sender, EventArgs e)
		{
			Form commandLine = new JScriptCommandLine(webMain);
			commandLine.Show();
		}

		void DOMExplorer(object sender, EventArgs e)
		{
		}

		public void ResetMenu()
		{
			// A copy is walked, since items are removed from Menu.MenuItems inside the loop.
			foreach (MenuItem mnuItem in new System.Collections.ArrayList(Menu.MenuItems)) 
			{
				// Index 0 is the Base menu built in frmMain_Load, so it survives each reset.
				if (mnuItem.Index > 0) Menu.MenuItems.Remove(mnuItem);
			}
		}
		#endregion

		private void webMain_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
		{
			// Maximum is set before Value, and the browser's progress, which can be -1 or above the
			// maximum, is kept inside the new range.
			prbDocumentLoad.Maximum = Convert.ToInt32(e.MaximumProgress);
			prbDocumentLoad.Value = Math.Max(0, Math.Min(prbDocumentLoad.Maximum, Convert.ToInt32(e.CurrentProgress)));
		}

		private void webMain_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			prbDocumentLoad.Visible = true;
		}

		private void webMain_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// The applied WorldManage also handles this event on the same browser; this handler only
			// hides the progress bar.
			prbDocumentLoad.Visible = false;
		}
	}
}
