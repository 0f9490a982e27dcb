/*
 * Provides a dockable log view that shows logger output in an AppDockedLogBox limited to target 1
 * and 3000 lines. It subscribes to Logger.Logged only to clear the box on a particular init
 * message, and unsubscribes when disposed. Level and ClearOnNewDocument are registered as
 * preferences through Options. A right-click menu clears the box, toggles clearing on open/new and
 * picks the minimum level.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Garlalor.Common;
using Garlalor.Common.Base;
using Garlalor.Common.Sys;
using Garlalor.Controls.App;
using Garlalor.Controls.Axi;
using Garlalor.Controls.App.Actions;
using Garlalor.Common.Imaging;
using Garlalor.Controls.Doc;
using Garlalor.Controls.Axi.Gui;
using Garlalor.Controls.Axi.Docking;

namespace Garlalor.Plugins.Unreal.Views
{
	[AutoCreateRestrictedView]
	public sealed class UnrealLogView : Disposable, IView
	{
		public Guid ID { get; private set; }
		public UnrealLogView()
		{
			this.ID = new Guid("{5D377F25-C817-4CA5-BA8B-310E7152EB9D}");
			Logger.Logged += Logger_Logged;
			logBox = new AppDockedLogBox() { Targets = new int[] { 1 }, MaxLines = 3000 };
			logBox.MouseDown += logBox_MouseDown;
			this.Level = LogLevel.Info;
			// Registration comes after logBox is created because the Level getter reads from it.
			Options.AddObjectAuto(null, this);
		}

		protected override void DisposeInternal()
		{
			Logger.Logged -= Logger_Logged;
		}

		[Options("Preferences")]
		public bool ClearOnNewDocument { get; set; } = true;

		[Options("Preferences")]
		public LogLevel Level
		{
			// Level has no backing field; it reads and writes the box's MinLevel directly.
			get { return logBox.MinLevel; }
			set { logBox.MinLevel = value; }
		}

		private void Logger_Logged(LogItem item)
		{
			// Clearing happens only while the option is on, and only for Init-level items whose
			// text starts with ">> ".
			if (ClearOnNewDocument && item.Level == LogLevel.Init && item.Text.StartsWith(">> "))
				logBox.Clear();
		}

		#region logBox

		AppDockedLogBox logBox;

		void logBox_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right) return;
			logBox.Focus();
			PopupActionSet actions = new PopupActionSet(null, null);

			new PopupAction(actions, "Clear", null, s => { logBox.Clear(); });
			// The check mark reflects the option's state when the menu opens.
			new PopupAction(actions, "Clear On Open/New", null, s => { ClearOnNewDocument = !ClearOnNewDocument; }).Checked = ClearOnNewDocument;

			PopupActionGroup levelGrp = new PopupActionGroup(actions, "LevelGrp", null);
			PopupActionGroup grp = new PopupActionGroup(actions, "Level", null, levelGrp) { IsSubMenu = true };
			// Each action captures its own iteration's level, so choosing an entry sets that
			// level, and the current level is shown checked.
			foreach (LogLevel level in Enum.GetValues(typeof(LogLevel))) {
				new PopupAction(actions, level.ToString(), NameUtils.Slice(level.ToString()), s => { this.Level = level; }, grp).Checked = this.Level == level;
			}

			actions.ShowMenu(logBox, 2, false);
		}

		#endregion

		#region IView members

		public int OrderIndex
		{
			get { return 9020; }
		}

		public string Title
		{
			get { return "Unreal Engine Log"; }
		}

		public Image Image
		{
			get { return Properties.Resources.report; }
		}

		public Control Content
		{
			get { return logBox; }
		}

		public Control HeaderContent
		{
			get { return null; }
		}

		public Control DefaultFocused
		{
			get { return null; }
		}

		public bool ShowFrame
		{
			get { return true; }
		}

		public void FirstAppeared(AxiDockingPanel panel)
		{}

		public object CommandContext
		{
			get { return null; }
		}

		public bool AutoHide
		{
			get { return false; }
		}

		public bool SupportsDocumentType(DocumentType docType)
		{
			// The view is offered for every document type.
			return true;
		}

		#endregion
	}
}
