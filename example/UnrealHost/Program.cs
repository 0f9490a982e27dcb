// Example host: does Garlalor's part for the Unreal plug-in, on the stand-ins of stubs/.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Garlalor.Common.Sys;
using Garlalor.Controls.Axi.Docking;
using Garlalor.Model.Modules.Base;
using Garlalor.Model.Modules.Importers;
using Garlalor.Plugins.Unreal.Views;

namespace UnrealHost
{
	static class Program
	{
		/// <summary>
		/// The plug-in assembly is reached through a type it defines; Create and the reflective
		/// call to PluginStartup both look up their types in it.
		/// </summary>
		private static readonly Assembly Plugin = typeof(UnrealLogView).Assembly;

		[STAThread]
		static void Main(string[] args)
		{
			// Subscribed before PluginStartup, so messages logged during startup, import and
			// resynchronization are printed too; the project log lines fed in further down also
			// pass through here and reach the console.
			Logger.Logged += item => Console.WriteLine("[" + item.Level + "] " + item.Text);
			// The host calls PluginStartup once its licence check for the "Unreal" feature has passed; the stand-in has none.
			Plugin.GetType("Garlalor.Plugins.Unreal.ComponentInfo").GetMethod("PluginStartup", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

			CompoundIncrementalImporterType importer = Create<CompoundIncrementalImporterType>("Importers.UnrealProjectImporterType");
			Arrangement arrangement = new Arrangement() { Type = new ArrangementType() { Name = "Compound" } };
			// If the importer refuses this arrangement type, Main returns without importing or
			// printing anything.
			if (!importer.SupportsArrangementType(arrangement.Type)) return;
			CompoundModule compound = new CompoundModule() { Arrangement = arrangement };
			// args[0] must be the path of the project file; run with no argument, this line throws
			// IndexOutOfRangeException.
			importer.Import(compound, args[0]);
			Print("Imported", compound);

			// The engine sets DesyncIndicator when the running Unreal project's pins change.
			arrangement.IsRunning = true;
			// The first imported child must have a DesyncIndicator input: First throws if the
			// import added no module, and InputPin returns null for a missing pin, so the
			// assignment throws.
			compound.Children.First().InputPin("DesyncIndicator").Value.InnerValue = true;
			ModuleTypeExtenderBase extender = Create<ModuleTypeExtenderBase>("Extenders.UnrealProjectExtender");
			if (extender.CanHandleModule(compound))
				foreach (IModuleExtenderAction action in extender.Actions.Where(a => a.Name == "Resynchronize Pins" && a.IsEnabled(compound))) action.Execute(compound);
			Print("Resynchronized", compound);

			UnrealLogView view = new UnrealLogView();
			Form form = new Form() { Text = view.Title, Width = 640, Height = 400 };
			form.Controls.Add(new AxiDockingPanel(view) { Dock = DockStyle.Fill });
			// The log is looked up beside the project, for example D:\Proj\Game.uproject gives
			// D:\Proj\Saved\Logs\Game.log; a missing file is skipped.
			string log = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), "Saved", "Logs", Path.GetFileNameWithoutExtension(args[0]) + ".log");
			if (File.Exists(log))
				foreach (string line in File.ReadLines(log)) Logger.Log(LogLevel.Info, line, 1);
			Application.Run(form);
		}

		/// <summary>
		/// The name is relative to Garlalor.Plugins.Unreal, and the true argument allows non-public
		/// constructors; an unknown name makes GetType return null, and CreateInstance then throws.
		/// </summary>
		private static T Create<T>(string name) { return (T)Activator.CreateInstance(Plugin.GetType("Garlalor.Plugins.Unreal." + name), true); }

		/// <summary>
		/// Vector values (float arrays) are joined with spaces, for example 1 2.5 0; anything else
		/// uses the invariant culture, so 1.5 prints as 1.5 in every locale and null as an empty
		/// string.
		/// </summary>
		private static string Text(object value) { return value is float[] ? string.Join(" ", (float[])value) : Convert.ToString(value, CultureInfo.InvariantCulture); }

		private static void Print(string title, CompoundModule compound)
		{
			Console.WriteLine(title + ":");
			foreach (ModuleBase module in compound.Children)
				Console.WriteLine("  " + module.Name + " (" + module.TypeInfo.Name + "): " + string.Join(", ", module.TypeInfo.InputPins.Select(p => p.Name + "=" + Text(module.InputPin(p.Name).Value.InnerValue)).Where(t => !t.EndsWith("="))));
			// Each exposure is printed as its name and the module pin it stands for.
			foreach (var e in compound.Exposions) Console.WriteLine("  " + (e.Input ? "input " : "output ") + e.Name + " = " + e.Module.Name + "." + e.Pin);
			foreach (var c in compound.Connections) Console.WriteLine("  " + c.From.Name + "." + c.OutPin + " -> " + c.To.Name + "." + c.InPin);
		}
	}
}
