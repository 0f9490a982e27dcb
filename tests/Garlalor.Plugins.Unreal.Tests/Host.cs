using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Garlalor.Common.Sys;
using Garlalor.Model.Modules.Base;
using Garlalor.Model.Modules.Importers;

namespace Garlalor.Plugins.Unreal.Tests
{
	// Does the host's part: starts the plug-in behind its licence check and imports as the host does.
	static class Host
	{
		public static string NewFolder() { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName; }

		// The host calls PluginStartup once its licence check for the "Unreal" feature has passed; the stand-in has none.
		public static void StartPlugin() { Plugin("ComponentInfo").GetMethod("PluginStartup", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); }

		// Starts the plug-in on a new Unreal plug-in folder holding ResyncData.txt, one pin a line; returns the folder.
		public static string Start(params string[] pins)
		{
			string folder = NewFolder(), file = Path.Combine(AppInfo.BinDirectory, "__UnrealPluginDir.txt");
			WritePins(folder, pins);
			File.WriteAllText(file, folder);
			StartPlugin();
			File.Delete(file);
			return folder;
		}

		public static void WritePins(string folder, params string[] pins) { File.WriteAllLines(Path.Combine(folder, "ResyncData.txt"), pins); }

		public static T Create<T>(string name) { return (T)Activator.CreateInstance(Plugin(name), true); }
		private static Type Plugin(string name) { return typeof(Views.UnrealLogView).Assembly.GetType("Garlalor.Plugins.Unreal." + name); }

		// Imports a new Game.uproject into a new compound of a Compound arrangement.
		public static CompoundModule Import()
		{
			string path = Path.Combine(NewFolder(), "Game.uproject");
			File.WriteAllText(path, "{}");
			CompoundModule compound = new CompoundModule() { Arrangement = new Arrangement() { Type = new ArrangementType() { Name = "Compound" } } };
			Create<CompoundIncrementalImporterType>("Importers.UnrealProjectImporterType").Import(compound, path);
			return compound;
		}

		public static ModuleBase Project(this CompoundModule compound) { return compound.Children.Single(m => m.Name == "Project"); }
		public static object Pin(this ModuleBase module, string name) { return module.InputPin(name).Value.InnerValue; }
		public static string[] Exposed(this CompoundModule compound, bool input) { return compound.Exposions.Where(e => e.Input == input).Select(e => e.Name + "=" + e.Module.Name + "." + e.Pin).ToArray(); }
	}
}
