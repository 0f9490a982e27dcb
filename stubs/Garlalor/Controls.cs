// Stand-in for the host program Garlalor: its documents, flow editor and views, as far as the Unreal plug-in uses them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garlalor.Common.Sys;
using Garlalor.Controls.Doc;
using Garlalor.Model.Modules.Base;

namespace Garlalor.Controls.FlowControl.Model
{
	// The flow view calls OnClicked on a click of an enabled button, and OnRemoving when the node goes away.
	public interface IFlowNodeButtonBinder
	{
		void OnClicked();
		void OnRemoving();
	}

	public sealed class FlowNodeButton
	{
		public FlowNodeButton(Image icon, string toolTip, Image checkedIcon, bool isCheckable, bool isChecked, bool isToggle) { }

		public Image DisabledIcon { get; set; }
		public bool IsClickOnUp { get; set; }
		public bool Enabled { get; set; } = true;
		public IFlowNodeButtonBinder Binder { get; set; }
	}

	public sealed class FlowNode
	{
		public object Tag { get; set; }
		public List<FlowNodeButton> Buttons { get; } = new List<FlowNodeButton>();
	}
}

namespace Garlalor.Controls.Doc
{
	public sealed class DocumentType
	{
		public string Name { get; set; }
	}

	public class Document
	{
	}

	public sealed class DocumentManager
	{
		public Document ActiveDocument { get; set; }
	}
}

namespace Garlalor.Composer.ArrangementDocuments
{
	public sealed class ArrangementView
	{
		public List<ModuleBase> SelectedModules { get; } = new List<ModuleBase>();
	}

	public class ArrangementDocumentBase : Document
	{
		public ArrangementView View { get; } = new ArrangementView();
	}
}

namespace Garlalor.Controls.App
{
	public class AppDockedLogBox : ListBox
	{
		public AppDockedLogBox() { Logger.Logged += Add; }

		public int[] Targets { get; set; } = new int[] { 0 };
		public LogLevel MinLevel { get; set; }
		public int MaxLines { get; set; } = 1000;

		public void Clear() { Items.Clear(); }

		private void Add(LogItem item)
		{
			if (!Targets.Contains(item.Target) || item.Level < MinLevel) return;
			Items.Add(item.Text);
			while (Items.Count > MaxLines) Items.RemoveAt(0);
		}
	}
}

namespace Garlalor.Controls.App.Actions
{
	public sealed class PopupActionSet
	{
		internal readonly List<object> Items = new List<object>();

		public PopupActionSet(object owner, object context) { }

		// Groups that are no submenu are set apart by a separator.
		public void ShowMenu(Control control, int offset, bool keyboard)
		{
			control.ContextMenuStrip = new ContextMenuStrip();
			Fill(control.ContextMenuStrip.Items, Items);
			control.ContextMenuStrip.Show(control, control.PointToClient(Control.MousePosition));
		}

		private static void Fill(ToolStripItemCollection menu, List<object> items)
		{
			foreach (object item in items) {
				PopupAction action = item as PopupAction;
				PopupActionGroup group = item as PopupActionGroup;
				if (action != null) menu.Add(new ToolStripMenuItem(action.Text, null, (s, e) => action.Execute(action)) { Checked = action.Checked });
				else if (group.IsSubMenu) {
					ToolStripMenuItem subMenu = new ToolStripMenuItem(group.Text);
					Fill(subMenu.DropDownItems, group.Items);
					menu.Add(subMenu);
				} else {
					if (menu.Count > 0) menu.Add(new ToolStripSeparator());
					Fill(menu, group.Items);
				}
			}
		}
	}

	public sealed class PopupActionGroup
	{
		internal readonly List<object> Items = new List<object>();

		public PopupActionGroup(PopupActionSet set, string name, string text, PopupActionGroup parent = null)
		{
			this.Text = text ?? name;
			(parent?.Items ?? set.Items).Add(this);
		}

		public string Text { get; private set; }
		public bool IsSubMenu { get; set; }
	}

	public sealed class PopupAction
	{
		internal readonly Action<PopupAction> Execute;

		public PopupAction(PopupActionSet set, string name, string text, Action<PopupAction> execute, PopupActionGroup group = null)
		{
			this.Text = text ?? name;
			this.Execute = execute;
			(group?.Items ?? set.Items).Add(this);
		}

		public string Text { get; private set; }
		public bool Checked { get; set; }
	}
}

namespace Garlalor.Controls.Axi
{
	public interface IView : IDisposable
	{
		Guid ID { get; }
		int OrderIndex { get; }
		string Title { get; }
		Image Image { get; }
		Control Content { get; }
		Control HeaderContent { get; }
		Control DefaultFocused { get; }
		bool ShowFrame { get; }
		object CommandContext { get; }
		bool AutoHide { get; }
		void FirstAppeared(Garlalor.Controls.Axi.Docking.AxiDockingPanel panel);
		bool SupportsDocumentType(DocumentType docType);
	}
}

namespace Garlalor.Controls.Axi.Gui
{
	public sealed class AutoCreateRestrictedViewAttribute : Attribute
	{
	}
}

namespace Garlalor.Controls.Axi.Docking
{
	public class AxiDockingPanel : Panel
	{
		public AxiDockingPanel(Garlalor.Controls.Axi.IView view)
		{
			this.Text = view.Title;
			view.Content.Dock = DockStyle.Fill;
			Controls.Add(view.Content);
			view.FirstAppeared(this);
		}
	}
}
