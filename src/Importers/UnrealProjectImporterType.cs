/*
 * Describes the Unreal project importer. It accepts .uproject files for Compound arrangements only
 * and creates UnrealProjectImporter instances. Manual reimport, automatic reimport and saved
 * import data are all switched off. It lists the project's folders as associated files and, for
 * watchers, registers a cooked xpindata file as a dependency. When the importer version changes
 * and automatic reimport is off, it sets the ForceDesyncInd pin instead of reimporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlalor.Common.Sys;
using Garlalor.Common.Base;
using Garlalor.Model.Modules.Importers;
using Garlalor.Model.Modules.Base;
using System.IO;
using Garlalor.Common.IO;
using Garlalor.Model.Modules.PinTypes;
using Garlalor.Common.Deploying;

namespace Garlalor.Plugins.Unreal.Importers
{
	internal sealed class UnrealProjectImporterType : CompoundIncrementalImporterType, IFileType
	{
		public UnrealProjectImporterType()
		{
			this.OrderIndex = 850;
			this.FileExtensions = new string[] { "uproject" };

			// Watching this extension matches the xpindata file registered in CollectDependencies.
			Singleton<FileManager>.Instance.RegisterWatchedExtensions(new string[] { "xpindata" });
		}

		public override string Name
		{
			get { return "UnrealProject"; }
		}

		public override int Version
		{
			get { return 6; }
		}

		public override string DisplayName
		{
			get { return Properties.Resources.Importer_UnrealProject_DisplayName; }
		}

		public override bool IsLinked
		{
			get { return true; }
		}

		public override bool IsContentLocked
		{
			get { return true; }
		}

		public override bool AllowManualReimport
		{
			get { return false; }
		}

		public override bool AllowAutoReimport
		{
			get { return false; }
		}

		public int OrderIndex { get; private set; }
		public string[] FileExtensions { get; private set; }
		public int FileInformationVersion { get { return 2; } }
		/// <summary>
		/// False here matches SaveFileInformation, which always throws.
		/// </summary>
		public bool CanSaveFileInformation { get { return false; } }

		public override bool SupportsArrangementType(ArrangementType type)
		{
			return type.Name == "Compound";
		}

		protected override bool UseSavedImportData { get { return false; } }

		public FileInformation GetFileInformation(string path, bool thumbnail)
		{
			// No file information is provided for project files.
			return null;
		}

		public void SaveFileInformation(string path, FileInformation info)
		{
			throw new NotSupportedException();
		}

		public string[] GetAssociatedFiles(string path)
		{
			// For "C:\P\Game.uproject" the result is C:\P\Config and C:\P\Content, plus
			// C:\P\Saved\Cooked only if that folder exists.
			string dir = Path.GetDirectoryName(path);

			List<string> files = new List<string>() {
				dir + "\\Config",
				dir + "\\Content",
			};

			string cookedDir = dir + "\\Saved\\Cooked";
			if (Directory.Exists(cookedDir)) files.Add(cookedDir);

			return files.ToArray();
		}

		public override void CollectDependencies(CompoundModule compound, DependencyCollection dependencies)
		{
			base.CollectDependencies(compound, dependencies);
			// The extra dependency is added only when collecting for watchers.
			if (!dependencies.ForWatchers) return;

			string path = CompoundImporterType.GetImportSourcePath(compound, false);
			if (path == null) return;
			// Only an existing project file gets its cooked data file watched.
			if (!File.Exists(path)) return;

			try {
				path = Path.GetDirectoryName(path) + "\\Saved\\Cooked\\Garlalor.xpindata";
				// Creating the Cooked folder first lets the file be watched before it exists; any
				// IO failure is swallowed so dependency collection continues.
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				// The referrer is the compound's outmost non-locked module.
				dependencies.Add(path, new ModuleDependencyReferrer() { Module = compound.OutmostNonLocked }, DependencyStatus.ReceivingOnly, false, true);
			} catch {}
		}

		protected override Type InstanceType { get { return typeof(UnrealProjectImporter); } }

		protected override void HandleVersionChangeWhenNoAutoReimport(CompoundModule compound)
		{
			ForceDesyncIndicator(compound);
		}

		private void ForceDesyncIndicator(CompoundModule compound)
		{
			ModuleBase unreal = compound.Children.FirstOrDefault();
			// Does nothing unless the first child is the UnrealProject module.
			if (unreal?.TypeInfo?.Name != "UnrealProject") return;

			InputPin pin = unreal.InputPin("ForceDesyncInd");
			pin.Value.InnerValue = true;
		}
    }
}
