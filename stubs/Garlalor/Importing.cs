// Stand-in for the host program Garlalor: importing files into compounds, as far as the Unreal plug-in uses it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Garlalor.Common.Base;
using Garlalor.Common.Deploying;
using Garlalor.Common.Sys;
using Garlalor.Model.Modules.Base;
using Garlalor.Model.Modules.Importers;
using Garlalor.Model.Modules.PinTypes;

namespace Garlalor.Model.Modules.Importers
{
	public enum CompoundImportMode { ForceManual }

	public abstract class CompoundImporterType
	{
		public abstract string Name { get; }
		public abstract int Version { get; }
		public abstract string DisplayName { get; }
		public abstract bool IsLinked { get; }
		public abstract bool IsContentLocked { get; }
		public abstract bool AllowManualReimport { get; }
		public abstract bool AllowAutoReimport { get; }

		public abstract bool SupportsArrangementType(ArrangementType type);
		public virtual void CollectDependencies(CompoundModule compound, DependencyCollection dependencies) { }

		public static CompoundImporterType FindImporterTypeOf(ModuleBase module, bool inherited) { return (module as CompoundModule)?.ImporterType; }
		public static string GetImportSourcePath(CompoundModule compound, bool rooted) { return compound.ImportSourcePath; }
	}

	public abstract class CompoundIncrementalImporterType : CompoundImporterType
	{
		protected abstract bool UseSavedImportData { get; }
		protected abstract Type InstanceType { get; }

		protected virtual void HandleVersionChangeWhenNoAutoReimport(CompoundModule compound) { }

		public void Import(CompoundModule compound, string sourcePath)
		{
			CompoundIncrementalImporter importer = TypeUtils.CreateInstance<CompoundIncrementalImporter>(InstanceType);
			importer.Compound = compound;
			importer.SourcePath = sourcePath;
			importer.ImportModules();
			if (!importer.LeaveAllIntact) importer.Apply();
			compound.ImporterType = this;
			compound.ImportSourcePath = sourcePath;
			compound.ImportVersion = Version;
		}

		// The host calls this when a document holding the compound opens.
		public void CheckVersion(CompoundModule compound)
		{
			if (compound.ImportVersion == Version) return;
			if (AllowAutoReimport) Import(compound, compound.ImportSourcePath);
			else HandleVersionChangeWhenNoAutoReimport(compound);
		}
	}

	// Modules are named by their ids; what an import adds is applied to the compound when it ends.
	public abstract class CompoundIncrementalImporter
	{
		private readonly List<ModuleBase> modules = new List<ModuleBase>();
		private readonly List<Action> changes = new List<Action>();
		private readonly List<(bool Input, string Name, ModuleBase Module, string Pin)> exposions = new List<(bool, string, ModuleBase, string)>();
		private readonly List<(ModuleBase From, string OutPin, ModuleBase To, string InPin)> connections = new List<(ModuleBase, string, ModuleBase, string)>();

		public string SourcePath { get; internal set; }
		public CompoundModule Compound { get; internal set; }
		public bool LeaveAllIntact { get; protected set; }

		protected internal abstract void ImportModules();

		protected void AddModule(string id, string type)
		{
			modules.Add(Compound.Children.FirstOrDefault(m => m.Name == id) ?? new ModuleBase(Singleton<ModuleTypeInfoManager>.Instance.FindModuleTypeInfo(type)) { Name = id });
		}

		protected bool IsModuleAdded(string id) { return modules.Any(m => m.Name == id); }

		protected void SetModuleLocation(string id, PointF location)
		{
			ModuleBase module = Module(id);
			changes.Add(() => module.Location = location);
		}

		protected void SetPinValue(string id, string pin, PinValue value, bool saved = true)
		{
			InputPin input = Module(id).InputPin(pin);
			changes.Add(() => input.Value.InnerValue = value.InnerValue);
		}

		protected void AddExposion(bool input, string name, string moduleId, string pin) { exposions.Add((input, name ?? pin, Module(moduleId), pin)); }
		protected bool IsExposionNameUsed(bool input, string name) { return exposions.Any(e => e.Input == input && e.Name == name); }
		protected void AddConnection(string fromId, string outPin, string toId, string inPin) { connections.Add((Module(fromId), outPin, Module(toId), inPin)); }

		private ModuleBase Module(string id) { return modules.First(m => m.Name == id); }

		internal void Apply()
		{
			foreach (ModuleBase module in modules) {
				module.Parent = Compound;
				module.Arrangement = Compound.Arrangement;
			}
			changes.ForEach(change => change());
			Compound.Children = modules;
			Compound.Exposions = exposions;
			Compound.Connections = connections;
		}
	}
}

namespace Garlalor.Composer.ArrangementCommands
{
	public static class ReimportCompoundCommand
	{
		public static void Execute(CompoundModule[] compounds, string sourcePath, CompoundImportMode mode)
		{
			foreach (CompoundModule compound in compounds) {
				try {
					((CompoundIncrementalImporterType)compound.ImporterType).Import(compound, sourcePath ?? compound.ImportSourcePath);
				}
				catch (LogException e) {
					Logger.Log(LogLevel.Error, e.Message);
				}
			}
		}
	}
}
