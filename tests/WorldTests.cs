using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace MultiWorld_Explorer.Tests
{
	/// <summary>
	/// The jobs of the main form and the world manager, on a world file written to a temporary
	/// folder. Needs a display (the README runs the tests under Xvfb).
	/// </summary>
	public class WorldTests : IDisposable
	{
		// Comments, and a function with only a condition, sit before the elements that jobs look for.
		const string World =
			"<world>" +
			"<description><!-- about --><author>me</author><version>2</version></description>" +
			"<ui>" +
			"<menus caption=\"Tools\"><!-- items -->" +
			"<item><name>Go</name><run>go</run></item>" +
			"<item><name>Home</name><run>home</run></item>" +
			"</menus>" +
			"<buttons><!-- buttons -->" +
			"<button><name>Go</name><run>go</run></button>" +
			"<button><name>Home</name><run>home</run></button>" +
			"</buttons>" +
			"</ui>" +
			"<maincode><!-- functions -->" +
			"<function name=\"go\" next_in_chain=\"home\"><code>go('{url}');</code><constants><url>a.htm</url></constants></function>" +
			"<function condition=\"DocumentCompleted\" next_in_chain=\"go\"><code>wait({ms});</code><constants><!-- delay --><ms>5</ms></constants></function>" +
			"<function name=\"home\" condition=\"OnProfileLoad\"><code>home({page});</code><constants><page>1</page></constants></function>" +
			"</maincode>" +
			"</world>";

		readonly string worldFile = Path.GetTempFileName();
		readonly frmMain main = new frmMain();

		public WorldTests()
		{
			File.WriteAllText(worldFile, World);
			main.Show();
		}

		public void Dispose()
		{
			main.Dispose();
			File.Delete(worldFile);
		}

		static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		// Raises a control's event the way a user's action does, through its protected On... method.
		static void Raise(Control control, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		// Opens Manage Worlds with the world selected, as a click on it in the list does.
		frmManageWorlds OpenManager()
		{
			frmManageWorlds manager = new frmManageWorlds(main);
			manager.Show();
			WorldManage worldManage = new WorldManage(worldFile, main.MainWebBrowser);
			manager.GetType().GetField("worldManage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, worldManage);
			worldManage.FillListViewWithConstants((ListView)Field(manager, "lstConstants"));
			return manager;
		}

		[Fact]
		public void StartShowsBaseMenu()
		{
			MenuItem mnuBase = main.Menu.MenuItems[0];
			Assert.Equal("Base", mnuBase.Text);
			Assert.Equal(new[] { "Manage Worlds", "JScript Command Line" },
				new[] { mnuBase.MenuItems[0].Text, mnuBase.MenuItems[1].Text });

			// The page's progress is kept inside the bar's range.
			WebBrowser webMain = main.MainWebBrowser;
			MethodInfo progress = typeof(WebBrowser).GetMethod("OnProgressChanged", BindingFlags.NonPublic | BindingFlags.Instance);
			progress.Invoke(webMain, new object[] { new WebBrowserProgressChangedEventArgs(150, 100) });
			progress.Invoke(webMain, new object[] { new WebBrowserProgressChangedEventArgs(-1, 100) });
		}

		[Fact]
		public void WorldShowsDescriptionAndConstants()
		{
			WorldManage worldManage = new WorldManage(worldFile, main.MainWebBrowser);
			Assert.Equal("author: me\r\nversion: 2\r\n", worldManage.Description);
			ListView lstConstants = new ListView();
			worldManage.FillListViewWithConstants(lstConstants);
			Assert.Equal(3, lstConstants.Items.Count);
			Assert.Equal(new[] { "url", "a.htm", "go" }, new[] { lstConstants.Items[0].SubItems[0].Text,
				lstConstants.Items[0].SubItems[1].Text, lstConstants.Items[0].SubItems[2].Text });
			Assert.Equal(new[] { "ms", "" }, new[] { lstConstants.Items[1].SubItems[0].Text, lstConstants.Items[1].SubItems[2].Text });
			Assert.Equal("home", lstConstants.Items[2].SubItems[2].Text);

			// A click below the worlds, with none selected, loads nothing.
			frmManageWorlds manager = new frmManageWorlds(main);
			manager.Show();
			Raise((Control)Field(manager, "lstWorlds"), "OnClick", EventArgs.Empty);
			Assert.Null(Field(manager, "worldManage"));
			manager.Dispose();
		}

		[Fact]
		public void EditBoxOpensAndCommits()
		{
			frmManageWorlds manager = OpenManager();
			ListView lstConstants = (ListView)Field(manager, "lstConstants");
			TextBox editBox = (TextBox)Field(manager, "editBox");
			// Enter with no row selected opens nothing.
			Raise(lstConstants, "OnKeyPress", new KeyPressEventArgs('\r'));
			Assert.False(editBox.Visible);
			lstConstants.Items[0].Selected = true;

			// Double click opens the box on the row's value; Enter commits and is kept from the box.
			Raise(lstConstants, "OnDoubleClick", EventArgs.Empty);
			Assert.True(editBox.Visible);
			Assert.Equal("a.htm", editBox.Text);
			editBox.Text = "b.htm";
			KeyPressEventArgs enter = new KeyPressEventArgs('\r');
			Raise(editBox, "OnKeyPress", enter);
			Assert.True(enter.Handled);
			Assert.False(editBox.Visible);
			Assert.Equal("b.htm", lstConstants.Items[0].SubItems[1].Text);

			// Enter on the list opens it too; leaving the box commits.
			Raise(lstConstants, "OnKeyPress", new KeyPressEventArgs('\r'));
			Assert.True(editBox.Visible);
			editBox.Text = "c.htm";
			Raise(editBox, "OnLeave", EventArgs.Empty);
			Assert.Equal("c.htm", lstConstants.Items[0].SubItems[1].Text);
			manager.Dispose();
		}

		[Fact]
		public void ApplyReplacesMenuAndButtonsAndSavesConstants()
		{
			frmManageWorlds manager = OpenManager();
			((ListView)Field(manager, "lstConstants")).Items[0].SubItems[1].Text = "b.htm";
			((Button)Field(manager, "cmdApply")).PerformClick();
			// A second apply replaces the first world's menu, buttons and page load handler.
			frmManageWorlds second = OpenManager();
			((Button)Field(second, "cmdApply")).PerformClick();
			frmManageWorlds viewed = OpenManager();
			// Two page loads: the DocumentCompleted function, then the first step of its chain.
			MethodInfo completed = typeof(WebBrowser).GetMethod("OnDocumentCompleted", BindingFlags.NonPublic | BindingFlags.Instance);
			for (int i = 0; i < 2; i++)
				completed.Invoke(main.MainWebBrowser, new object[] { new WebBrowserDocumentCompletedEventArgs(new Uri("about:blank")) });
			Assert.Equal(new[] { "", "home", "" }, new[] { (string)Field(Field(manager, "worldManage"), "next_function"),
				(string)Field(Field(second, "worldManage"), "next_function"), (string)Field(Field(viewed, "worldManage"), "next_function") });

			Assert.Equal(2, main.Menu.MenuItems.Count);
			MenuItem mnuWorld = main.Menu.MenuItems[1];
			Assert.Equal("Tools", mnuWorld.Text);
			Assert.Equal(new[] { "Go", "Home" }, new[] { mnuWorld.MenuItems[0].Text, mnuWorld.MenuItems[1].Text });
			Assert.Equal(2, main.tspMain.Items.Count);
			Assert.Equal(new[] { "Home", "home" }, new[] { main.tspMain.Items[1].Text, (string)main.tspMain.Items[1].Tag });
			// The click passes over the comment and the function with only a condition.
			mnuWorld.MenuItems[1].PerformClick();

			XmlDocument saved = new XmlDocument();
			saved.Load(worldFile);
			Assert.Equal("b.htm", saved.SelectSingleNode("world/maincode/function[@name='go']/constants/url").InnerText);
			Assert.Equal("1", saved.SelectSingleNode("world/maincode/function[@name='home']/constants/page").InnerText);
			Assert.Equal("5", saved.SelectSingleNode("world/maincode/function[@condition='DocumentCompleted']/constants/ms").InnerText);
		}
	}
}
