/*
 * Tests the Unreal importer type as a file type and as a source of dependencies, on projects made
 * by the test host. The first test checks the extension, the display name, the registered pin-data
 * extension and which folders beside the project file count as associated files. The second checks
 * what CollectDependencies reports to watchers and to other collections, and the third how a
 * changed import version is handled.
 */
using System.IO;
using System.Linq;
using Garlalor.Common.Base;
using Garlalor.Common.Deploying;
using Garlalor.Common.IO;
using Garlalor.Model.Modules.Base;
using Garlalor.Model.Modules.Importers;
using Xunit;

namespace Garlalor.Plugins.Unreal.Tests
{
	public class FileTypeTests
	{
		[Fact]
		public void TheFileTypeListsConfigContentAndCookedWhereItExists()
		{
			IFileType type = Host.Create<IFileType>("Importers.UnrealProjectImporterType");
			string dir = Host.NewFolder(), path = Path.Combine(dir, "Game.uproject");
			Assert.Equal(new object[] { "uproject", "Imports an Unreal Engine project", true }, new object[] { type.FileExtensions.Single(), type.DisplayName, Singleton<FileManager>.Instance.WatchedExtensions.Contains("xpindata") });
			// The expected paths are joined with a backslash, so this holds on Windows path
			// separators only.
			Assert.Equal(new[] { dir + "\\Config", dir + "\\Content" }, type.GetAssociatedFiles(path));
			Directory.CreateDirectory(Path.Combine(dir, "Saved/Cooked"));
			// Saved\Cooked is listed only once its directory exists, after Config and Content.
			Assert.Equal(new[] { dir + "\\Config", dir + "\\Content", dir + "\\Saved\\Cooked" }, type.GetAssociatedFiles(path));
		}

		[Fact]
		public void WatchersGetTheCookedPinDataOfAnExistingProject()
		{
			Host.Start();
			CompoundModule outer = new CompoundModule(), compound = Host.Import();
			// The parent is set so that the assertion below can show that the watcher entry refers
			// to the outer compound, not to the imported one.
			compound.Parent = outer;
			string dir = Path.GetDirectoryName(compound.ImportSourcePath);
			DependencyCollection others = new DependencyCollection(), watchers = new DependencyCollection() { ForWatchers = true };
			compound.ImporterType.CollectDependencies(compound, others);
			compound.ImporterType.CollectDependencies(compound, watchers);
			var entry = watchers.Entries.Single();
			// Watchers get one entry, the cooked Garlalor.xpindata, marked ReceivingOnly; the
			// import has also created the Saved/Cooked directory.
			Assert.Equal(new object[] { dir + "\\Saved\\Cooked\\Garlalor.xpindata", outer, DependencyStatus.ReceivingOnly, true }, new object[] { entry.Path, ((ModuleDependencyReferrer)entry.Referrer).Module, entry.Status, Directory.Exists(Path.Combine(dir, "Saved/Cooked")) });
			// A collection that is not for watchers gets nothing.
			Assert.Empty(others.Entries);

			File.Delete(compound.ImportSourcePath);
			compound.ImporterType.CollectDependencies(compound, watchers);
			// The collection still holds the first entry; with the project file deleted, the
			// second call adds none, so it stays at one.
			Assert.Single(watchers.Entries);
		}

		[Fact]
		public void AVersionChangeSetsForceDesyncIndInsteadOfAReimport()
		{
			Host.Start("0\tSpeed\t4\t1\t1.5");
			CompoundModule compound = Host.Import();
			compound.Arrangement.IsRunning = true;
			// The assertions rely on 5 differing from the importer's Version, because CheckVersion
			// returns early only when the two match.
			compound.ImportVersion = 5;
			((CompoundIncrementalImporterType)compound.ImporterType).CheckVersion(compound);
			// ForceDesyncInd is set to true, and the compound keeps the two exposures it was
			// imported with.
			Assert.Equal(new object[] { true, 2 }, new object[] { compound.Project().Pin("ForceDesyncInd"), compound.Exposions.Count });
		}
	}
}
