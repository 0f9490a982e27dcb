/*
 * Checks UnrealLogView, a docked list box fed by Logger. It shows only messages logged with target
 * 1 at or above its Level, and it clears on an Init ">> Game" message while ClearOnNewDocument is
 * set. It keeps at most 3000 lines and stops listening once disposed. Its right-click menu clears
 * the list and sets both options, and Texts marks a checked item with "*".
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Garlalor.Common.Sys;
using Garlalor.Controls.Axi.Docking;
using Garlalor.Plugins.Unreal.Views;
using Xunit;

namespace Garlalor.Plugins.Unreal.Tests
{
	public class LogViewTests
	{
		[Fact]
		public void TheViewShowsTargetOneAtItsLevelAndClearsOnANewDocument()
		{
			UnrealLogView view = new UnrealLogView();
			ListBox box = (ListBox)view.Content;
			Logger.Log(LogLevel.Info, "shown", 1);
			Logger.Log(LogLevel.Warning, "other target");
			// Info is the default level, so this Debug line is dropped, and the Warning above has
			// no target.
			Logger.Log(LogLevel.Debug, "below the level", 1);
			Assert.Equal(new[] { "shown" }, box.Items.Cast<string>());
			Logger.Log(LogLevel.Init, ">> Game");
			Assert.Empty(box.Items);

			view.ClearOnNewDocument = false;
			for (int i = 0; i <= 3000; i++) Logger.Log(LogLevel.Error, "line " + i, 1);
			Logger.Log(LogLevel.Init, ">> Game");
			Assert.Equal(new object[] { 3000, "line 1" }, new[] { box.Items.Count, box.Items[0] });
			view.ClearOnNewDocument = true;
			// After Dispose the view no longer reacts, so the next ">> Game" leaves the list as it
			// is.
			view.Dispose();
			Logger.Log(LogLevel.Init, ">> Game");
			Assert.Equal(3000, box.Items.Count);
		}

		[Fact]
		public void TheRightClickMenuClearsAndSetsTheOptions()
		{
			UnrealLogView view = new UnrealLogView();
			using (Form form = new Form()) {
				form.Controls.Add(new AxiDockingPanel(view));
				form.Show();
				Logger.Log(LogLevel.Info, "shown", 1);
				ToolStripItemCollection menu = RightClick(view.Content);
				Assert.Equal(new[] { "Clear", "Clear On Open/New*", "-", "Level" }, Texts(menu));
				Assert.Equal(new[] { "Debug", "Info*", "Init", "Warning", "Error" }, Texts(((ToolStripMenuItem)menu[3]).DropDownItems));
				menu[0].PerformClick();
				// Clear empties the list, the second item toggles ClearOnNewDocument off, and the
				// fourth level item below picks Warning.
				menu[1].PerformClick();
				((ToolStripMenuItem)menu[3]).DropDownItems[3].PerformClick();
				Assert.Equal(new object[] { 0, false, LogLevel.Warning }, new object[] { ((ListBox)view.Content).Items.Count, view.ClearOnNewDocument, view.Level });
				// The menu is read again after a new right click, so its checks show the new
				// settings.
				menu = RightClick(view.Content);
				Assert.Equal(new[] { "Clear On Open/New", "Warning*" }, new[] { Texts(menu)[1], Texts(((ToolStripMenuItem)menu[3]).DropDownItems)[3] });
			}
		}

		private static ToolStripItemCollection RightClick(Control box)
		{
			// OnMouseDown is protected, so reflection raises a right click at 5,5 as the list box
			// would receive it.
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
			return box.ContextMenuStrip.Items;
		}

		private static string[] Texts(ToolStripItemCollection items) { return items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text + (((ToolStripMenuItem)i).Checked ? "*" : "")).ToArray(); }
	}
}
