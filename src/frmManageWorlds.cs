/*
 * Lists the world XML files in the worlds folder beside the executable and lets the user preview
 * and apply one. Clicking a world loads it into a WorldManage, shows its description and fills the
 * constants list; double-clicking a row or pressing Enter on it opens an in-place box for the
 * Value column, committed by Enter or by leaving the box. Apply replaces the main form's world
 * menu and toolbar, writes the constants back to the file, makes the world the one handling page
 * loads and closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace MultiWorld_Explorer
{
	public class frmManageWorlds : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstWorlds;
		private System.Windows.Forms.TextBox txtContent;
		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lstConstants;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ColumnHeader ConstantName;
		private System.Windows.Forms.ColumnHeader ConstantValue;
		private System.Windows.Forms.ColumnHeader ConstantFunction;
		private System.Windows.Forms.TextBox editBox;
		private WorldManage worldManage;
		private frmMain MainForm;
	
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
			this.lstWorlds = new System.Windows.Forms.ListBox();
			this.txtContent = new System.Windows.Forms.TextBox();
			this.cmdApply = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.lstConstants = new System.Windows.Forms.ListView();
			this.ConstantName = new System.Windows.Forms.ColumnHeader();
			this.ConstantValue = new System.Windows.Forms.ColumnHeader();
			this.ConstantFunction = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.editBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lstWorlds
			// 
			this.lstWorlds.FormattingEnabled = true;
			this.lstWorlds.Location = new System.Drawing.Point(12, 12);
			this.lstWorlds.Name = "lstWorlds";
			this.lstWorlds.Size = new System.Drawing.Size(120, 95);
			this.lstWorlds.TabIndex = 0;
			this.lstWorlds.Click += new System.EventHandler(this.lstWorlds_Click);
			// 
			// txtContent
			// 
			this.txtContent.Location = new System.Drawing.Point(138, 12);
			this.txtContent.Multiline = true;
			this.txtContent.Name = "txtContent";
			this.txtContent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtContent.Size = new System.Drawing.Size(296, 95);
			this.txtContent.TabIndex = 1;
			// 
			// cmdApply
			// 
			this.cmdApply.Location = new System.Drawing.Point(12, 113);
			this.cmdApply.Name = "cmdApply";
			this.cmdApply.Size = new System.Drawing.Size(120, 23);
			this.cmdApply.TabIndex = 2;
			this.cmdApply.Text = "Apply Current";
			this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(138, 113);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(266, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "Constants defined in this world (double click to change):";
			// 
			// lstConstants
			// 
			this.lstConstants.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ConstantName,
            this.ConstantValue,
            this.ConstantFunction});
			this.lstConstants.FullRowSelect = true;
			this.lstConstants.GridLines = true;
			this.lstConstants.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstConstants.Location = new System.Drawing.Point(138, 129);
			this.lstConstants.MultiSelect = false;
			this.lstConstants.Name = "lstConstants";
			this.lstConstants.Size = new System.Drawing.Size(296, 97);
			this.lstConstants.TabIndex = 4;
			this.lstConstants.View = System.Windows.Forms.View.Details;
			this.lstConstants.DoubleClick += new System.EventHandler(this.lstConstants_DoubleClick);
			this.lstConstants.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstConstants_KeyPress);
			// 
			// ConstantName
			// 
			this.ConstantName.Text = "Name";
			this.ConstantName.Width = 75;
			// 
			// ConstantValue
			// 
			this.ConstantValue.Text = "Value";
			this.ConstantValue.Width = 75;
			// 
			// ConstantFunction
			// 
			this.ConstantFunction.Text = "Function";
			this.ConstantFunction.Width = 75;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(137, 229);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(297, 36);
			this.label2.TabIndex = 5;
			this.label2.Text = "Caution: The specified values will be written the \r\nsource file on applying.";
			// 
			// editBox
			// 
			this.editBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.editBox.Location = new System.Drawing.Point(256, 245);
			this.editBox.Multiline = true;
			this.editBox.Name = "editBox";
			this.editBox.Size = new System.Drawing.Size(100, 15);
			this.editBox.TabIndex = 6;
			this.editBox.Visible = false;
			this.editBox.Leave += new System.EventHandler(this.FocusOver);
			this.editBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EditOver);
			// 
			// frmManageWorlds
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(446, 277);
			this.Controls.Add(this.editBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lstConstants);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmdApply);
			this.Controls.Add(this.txtContent);
			this.Controls.Add(this.lstWorlds);
			this.Name = "frmManageWorlds";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Manage Worlds";
			this.Load += new System.EventHandler(this.frmManageWorlds_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frmManageWorlds(frmMain OpenerForm)
		{
			MainForm= OpenerForm;
			InitializeComponent();
		}

		private void frmManageWorlds_Load(object sender, System.EventArgs e)
		{
			// Without a worlds folder the list stays empty, so no world can be loaded and Apply
			// does nothing.
			if (!Directory.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\worlds")) return;
			DirectoryInfo dWorlds = new DirectoryInfo(Path.GetDirectoryName(Application.ExecutablePath) + "\\worlds");
			// Only file names are listed; lstWorlds_Click rebuilds the full path from the same
			// folder.
			foreach (FileInfo xml in dWorlds.GetFiles("*.xml"))
			{
				lstWorlds.Items.Add(xml.Name);
			}
		}

		void CreateEditBox()
		{
			// Does nothing without a selected row. GetItemRect returns the whole row, so the editor
			// covers the row while editing only the Value column.
			if (lstConstants.SelectedItems.Count == 0) return;
			ListViewItem selItem = lstConstants.SelectedItems[0];
			Rectangle cellBounds = lstConstants.GetItemRect(selItem.Index);
			// The box is moved into the list view because the row rectangle is in list view
			// coordinates, which places it over the row.
			lstConstants.Controls.Add(editBox);
			editBox.Location = new Point(cellBounds.X, cellBounds.Y);
			editBox.Size = new Size(cellBounds.Width, cellBounds.Height);
			editBox.Show();
			editBox.Text = selItem.SubItems[1].Text;
			editBox.Focus();
			editBox.SelectAll();
		}

		private void FocusOver(object sender, System.EventArgs e)
		{
			// Copies the edited text into the Value column of the selected row; the XML changes
			// only when Apply calls SaveConstantsToXml.
			lstConstants.SelectedItems[0].SubItems[1].Text = editBox.Text;
			editBox.Hide();
		}

		private void EditOver(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r') 
			{
				lstConstants.SelectedItems[0].SubItems[1].Text = editBox.Text;
				editBox.Hide();
				// Handled, so the multiline box never takes the line break.
				e.Handled = true;
			}
		}

		private void lstWorlds_Click(object sender, System.EventArgs e)
		{
			// A new WorldManage is created on every click on a world; a click below the worlds,
			// with none selected, loads nothing.
			if (((ListBox)sender).SelectedItem == null) return;
			worldManage = new WorldManage(Path.GetDirectoryName(Application.ExecutablePath) + 
				"\\worlds\\" + ((ListBox)sender).SelectedItem, MainForm.MainWebBrowser);
			txtContent.Text= worldManage.Description;
			worldManage.FillListViewWithConstants(lstConstants);
		}

		private void cmdApply_Click(object sender, System.EventArgs e)
		{
			if (worldManage == null) return;
			// Remove all custom menus
			MainForm.ResetMenu();
			// Menus builds a new MenuItem tree on each get, so the item added is the one built by
			// the second call.
			if (worldManage.Menus != null) MainForm.Menu.MenuItems.Add(worldManage.Menus);
			MainForm.tspMain.Items.Clear();
			worldManage.FillButtons(MainForm.tspMain);
			// Saving first also rewrites the in-memory constants, so the OnProfileLoad function
			// run by LoadProfile already uses the edited values.
			worldManage.SaveConstantsToXml(lstConstants);
			worldManage.LoadProfile();
			this.Close();
		}

		private void lstConstants_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r') CreateEditBox();
		}

		private void lstConstants_DoubleClick(object sender, System.EventArgs e)
		{
			CreateEditBox();
		}

	}
}
