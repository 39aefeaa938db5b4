using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using mshtml;

namespace MultiWorld_Explorer
{
	/// <summary>
	/// Loads one world file and wires its menus, buttons and scripts to the shared browser.
	/// Functions are direct children of the maincode element, matched by their name or condition
	/// attribute.
	/// </summary>
	class WorldManage
	{
		WebBrowser webMain;
		XmlNode description = null;
		XmlNode code = null;
		XmlDocument mainDoc = null;
		XmlNode ui = null;
		string fileName = string.Empty;
		string next_function = string.Empty;
		// The applied world, the only one that handles page loads.
		static WorldManage current = null;

		public WorldManage(string filename, WebBrowser webbrowser)
		{
			webMain= webbrowser;
			XmlDocument doc= new XmlDocument();
			try
			{
				// A load failure is swallowed, leaving every node null and fileName empty.
				doc.Load(filename);
				mainDoc = doc;
				description= doc.SelectSingleNode("world/description");
				ui= doc.SelectSingleNode("world/ui");
				code= doc.SelectSingleNode("world/maincode");
				fileName = filename;
			}
			catch {
			}
		}

		public void FillListViewWithConstants(ListView lstConstants)
		{
			lstConstants.Items.Clear();
			// The leading // searches the whole document, not just maincode. Each element child
			// of a constants element becomes one row: name, value, and the owning function's name
			// attribute (empty when it has none); the row's Tag keeps the function for
			// SaveConstantsToXml.
			foreach (XmlNode node in code.SelectNodes("//constants"))
			for (int i=0 ; i < node.ChildNodes.Count ; i++) 
			{
				if (node.ChildNodes[i].NodeType != XmlNodeType.Element) continue;
				String[] saStrings = new String[] { node.ChildNodes[i].Name, node.ChildNodes[i].InnerText, 
				                                  node.ParentNode.Attributes["name"] == null ? "" : node.ParentNode.Attributes["name"].Value };
				ListViewItem lvItem= new ListViewItem(saStrings);
				lvItem.Tag= node.ParentNode;
				lstConstants.Items.Add(lvItem);
			}
		}

		public void SaveConstantsToXml(ListView lstConstants)
		{
			// First remove all constants previously defined
			foreach (XmlNode node in code)
			if (node.SelectSingleNode("constants") != null)
				node.RemoveChild(node.SelectSingleNode("constants"));
			XmlNode xnConstantList = null;
			// Then put new constants from the list view to their corresponding places
			foreach (ListViewItem item in lstConstants.Items) 
			{
				// The row's function, as FillListViewWithConstants found it.
				XmlNode xnFunction = (XmlNode)item.Tag;
				// The constants element is created for a function's first row and reused for its
				// later rows, so row order becomes element order.
				if (xnFunction.SelectSingleNode("constants") == null)
				{
					xnConstantList = mainDoc.CreateNode(XmlNodeType.Element, "", "constants", string.Empty);					
					xnFunction.AppendChild(xnConstantList);
				}
				else 
				{
					xnConstantList = xnFunction.SelectSingleNode("constants");
				}
				// The Name column becomes an element name, so it must be a valid XML name.
				XmlNode newNode = mainDoc.CreateNode(XmlNodeType.Element, "", item.SubItems[0].Text, string.Empty);
				newNode.InnerText = item.SubItems[1].Text;
				xnConstantList.AppendChild(newNode);
			}
			// Writes back to the path the world was loaded from.
			mainDoc.Save(fileName);
		}

		public void LoadProfile()
		{
			// The last applied world stops handling page loads and this one starts.
			if (current != null) current.webMain.DocumentCompleted-= new WebBrowserDocumentCompletedEventHandler(current.webMain_DocumentCompleted);
			current= this;
			webMain.DocumentCompleted+= new WebBrowserDocumentCompletedEventHandler(webMain_DocumentCompleted);
			RunOnCondition("OnProfileLoad");
		}

		#region Properties

		public string Description
		{
			get
			{
				string desc = "";
				// One line per element child, e.g. <version>2</version> gives "version: 2\r\n".
				foreach (XmlNode node in description.SelectNodes("*"))
				{
					desc += string.Format("{0}: {1}\r\n", node.Name, node.InnerText);
				}
				return desc;
			}
		}

		#endregion

		#region Methods

		// Dynamic method - gets and returns the pertaining function XmlNode
		//					from the code section.
		XmlNode GetFunction(string name)
		{
			// Only element children of maincode are searched; the first match wins and nodes
			// without a name attribute are skipped.
			foreach (XmlNode node in code.SelectNodes("*"))
			{
				if (node.Attributes["name"] != null && node.Attributes["name"].Value == name)
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// The main menu item for the world
		/// </summary>
		public MenuItem Menus
		{
			get
			{
				// Each read builds a new menu tree. The menus element must carry a caption
				// attribute.
				XmlNode menus = ui.SelectSingleNode("menus");
				if (menus == null) return null;
				MenuItem parent_item= new MenuItem();
				parent_item.Text= menus.Attributes["caption"].Value;
				foreach (XmlNode node in menus.SelectNodes("*")) 
				{
					MenuItem item= new MenuItem();
					foreach (XmlNode c_node in node.ChildNodes)
					{
						switch (c_node.Name) {
							case "name": item.Text= c_node.InnerText; break;
							// Tag holds the function name that CustomClick matches against.
							case "run": item.Tag= c_node.InnerText; break;
						}
					}
					item.Click+= new EventHandler(CustomClick);
					parent_item.MenuItems.Add(item);
				}
				return parent_item;
			}
		}

		/// <summary>
		/// Fills the buttons on the specified toolbar
		/// </summary>
		/// <param name="toolBar">Container</param>
		public void FillButtons(ToolStrip toolBar)
		{
			// Return, if there are no buttons in this world
			XmlNode node_btns = ui.SelectSingleNode("buttons");
			if (node_btns == null) return;
			// Iterate through each button
			foreach (XmlNode button in node_btns.SelectNodes("*")) 
			{
				ToolStripButton newBtn= new ToolStripButton();
				XmlNode xnName = button.SelectSingleNode("name");
				if (xnName != null) newBtn.Text= xnName.InnerText;
				XmlNode xnRun= button.SelectSingleNode("run");
				if (xnRun != null) newBtn.Tag= xnRun.InnerText;
				XmlNode xnImage= button.SelectSingleNode("image");
				if (xnImage != null)
				{
					try
					{
						// The path is relative, so it resolves against the current working
						// directory. Any failure in this block, including a missing text_position
						// attribute, is swallowed and the button is still added.
						Image image= Image.FromFile("worlds/" + xnImage.InnerText);
						newBtn.Image= image;
						if (xnImage.Attributes["text_position"].Value == "as title")
						{
							newBtn.Text= "";
							newBtn.ToolTipText= xnName.InnerText;
						}
					}
					catch
					{
					}
				}
				toolBar.Items.Add(newBtn);
				newBtn.Click+= new EventHandler(CustomClick);
			}
		}

		/// <summary>
		/// Event handler when a button/menu item clicked
		/// </summary>
		public void CustomClick(object sender, EventArgs e)
		{
			string runcode = sender is MenuItem ? 
				((MenuItem)sender).Tag.ToString() : 
				((ToolStripButton)sender).Tag.ToString();
			XmlNode node = GetFunction(runcode);
			if (node != null) 
			{
				// next_function is only overwritten when the function has next_in_chain; the
				// chained function runs on the next DocumentCompleted.
				if (node.Attributes["next_in_chain"] != null)
					next_function= node.Attributes["next_in_chain"].Value;
				ExecuteJScript(node.SelectSingleNode("code"), node.SelectSingleNode("constants"));
			}
		}

		// Dynamic method - replaces the token with the data bind from the constants section.
		//					So you can change the value of constants easily
		string TokenDataBind(string input, XmlNode constants) 
		{
			string output = input;
			for (int i=0; i < constants.ChildNodes.Count; i++) 
			{
				// Tokens are {name}; e.g. constant <url>a.htm</url> turns "go('{url}')" into
				// "go('a.htm')". Replacements run in child order, so a value containing a later
				// token is expanded too.
				output = output.Replace("{" + constants.ChildNodes[i].Name + "}", 
					constants.ChildNodes[i].InnerText);
			}
			return output;
		}

		private void webMain_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// While a chain is pending, DocumentCompleted condition functions do not run. The
			// chain advances one step per DocumentCompleted event; a missing function ends it.
			if (next_function.Length > 0) {
				XmlNode node = GetFunction(next_function);
				if (node != null)
				{
					if (node.Attributes["next_in_chain"] != null)
						next_function= node.Attributes["next_in_chain"].Value;
					else next_function= string.Empty;
					ExecuteJScript(node.SelectSingleNode("code"), 
						node.SelectSingleNode("constants"));
				}
				else next_function= string.Empty;
			} 
			else RunOnCondition("DocumentCompleted");
		}

		public void RunOnCondition(string condition)
		{
			foreach (XmlNode node in code.SelectNodes("*")) 
			{
				// Only the first function with a matching condition runs.
				if (node.Attributes["condition"] != null && node.Attributes["condition"].Value == condition)
				{
					if (node.Attributes["next_in_chain"] != null)
						next_function= node.Attributes["next_in_chain"].Value;
					ExecuteJScript(node.SelectSingleNode("code"), 
						node.SelectSingleNode("constants"));
					break;
				}
			}
		}

		/// <summary>
		/// Execute specified JScript code
		/// </summary>
		/// <param name="code">XML node containing the actual code</param>
		void ExecuteJScript(XmlNode code, XmlNode constants)
		{
			// Any failure, including having no loaded document, is swallowed.
			try
			{
			    IHTMLDocument2 doc = (IHTMLDocument2)webMain.Document.DomDocument;
				IHTMLWindow2 win = doc.parentWindow;
				
				// Line breaks and tabs are removed before binding, so statements need semicolons
				// and a // comment would swallow the rest of the script; tabs inside constant
				// values survive.
				string jscode = constants == null ? code.InnerText.Replace("\r\n", "").Replace("\t", string.Empty) : 
						TokenDataBind(code.InnerText.Replace("\r\n", "").Replace("\t", string.Empty), constants);

				win.execScript(jscode, "JScript");
			}
			catch
			{
			}
		}

		#endregion
	}
}
