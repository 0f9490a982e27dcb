/*
 * Drives the Unreal project importer the way the host does and checks what it builds. Host starts
 * the plug-in on a folder whose ResyncData.txt lists pins, and Host.Import creates the Project
 * module. ReimportCompoundCommand, or the importer type's Import, then rebuilds pins, groups and
 * connections from that list. Each test sets IsRunning before reimporting, because a stopped
 * arrangement is left unchanged. Each pin line holds an output flag, a name, a type number, an
 * ordering number and an optional default, separated by tabs.
 */
using System.Collections.Generic;
using System.Linq;
using Garlalor.Common.IO;
using Garlalor.Common.Sys;
using Garlalor.Composer.ArrangementCommands;
using Garlalor.Model.Modules.Base;
using Garlalor.Model.Modules.Importers;
using Xunit;

namespace Garlalor.Plugins.Unreal.Tests
{
	public class ImportTests
	{
		[Fact]
		public void FirstImportAddsTheProjectModuleAndItsConnectionPins()
		{
			Host.Start("0\tSpeed\t4\t1\t1.5");
			CompoundModule compound = Host.Import();
			ModuleBase project = compound.Children.Single();
			Assert.Equal(new object[] { "Project", "UnrealProject", 200f, 0f, false, true, compound.ImportSourcePath }, new object[] { project.Name, project.TypeInfo.Name, project.Location.X, project.Location.Y, project.Pin("ForceDesyncInd"), project.Pin("AutoResync"), project.Pin("ProjectPath") });
			// The first import exposes only Connection and OutSize, so the listed Speed pin is not
			// exposed until a reimport while running.
			Assert.Equal(new[] { "Connection=Project.Connection", "OutSize=Project.OutSize" }, compound.Exposed(true));
			Assert.Empty(compound.Exposed(false));
			Assert.Empty(compound.Connections);
		}

		[Fact]
		public void ResyncWhileRunningRebuildsThePinsFromTheEngine()
		{
			Host.Start("0\tTitle\t8\t0\tHi", "0\tLights:Door\t1\t4", "0\tSpeed\t4\t2\t1.5", "1\tDone\t1\t1", "0\tLights:Hall\t1\t3");
			CompoundModule compound = Host.Import();
			ModuleBase project = compound.Project();
			compound.Arrangement.IsRunning = true;
			// A ForceManual reimport while running keeps the same Project module and rebuilds
			// around it, and on success AutoResync turns false.
			ReimportCompoundCommand.Execute(new[] { compound }, null, CompoundImportMode.ForceManual);

			Assert.Same(project, compound.Project());
			// Inputs follow their fourth field with 0 last: Speed 2, Lights 3 and 4, then Title 0.
			// Outputs number their types apart, so Done takes Bool1 as well.
			Assert.Equal(new[] { "Connection=Project.Connection", "OutSize=Project.OutSize", "Speed=Project.Scalar1", "Lights=group_Lights.In", "Title=Project.String1" }, compound.Exposed(true));
			Assert.Equal(new[] { "Done=Project.Bool1" }, compound.Exposed(false));
			Assert.Equal(new object[] { false, 1.5f, "Hi", "Hall", "Door" }, new[] { project.Pin("AutoResync"), project.Pin("Scalar1"), project.Pin("String1"), compound.Children[2].Pin("Key"), compound.Children[3].Pin("Key") });
			// "Lights:Hall" and "Lights:Door" form one group: a CopyCollection named after the
			// group feeds one CollectionLogical per key, and their outputs take Bool1 and Bool2 in
			// ordering-number order.
			Assert.Equal(new[] { "Project:UnrealProject", "group_Lights:CopyCollection", "group_Lights_Hall:CollectionLogical", "group_Lights_Door:CollectionLogical" }, compound.Children.Select(m => m.Name + ":" + m.TypeInfo.Name));
			Assert.Equal(new[] { "group_Lights.Out>group_Lights_Hall.Collection", "group_Lights_Hall.Out>Project.Bool1", "group_Lights.Out>group_Lights_Door.Collection", "group_Lights_Door.Out>Project.Bool2" }, compound.Connections.Select(c => c.From.Name + "." + c.OutPin + ">" + c.To.Name + "." + c.InPin));
			EngineValueBuilder data = new EngineValueBuilder();
			// ProjectData is the encoded pin list, outputs first and then inputs in the order
			// above, with five fields each and an empty default where the line had none; dynamic
			// picks the Add overload by each field's runtime type.
			foreach (object field in new object[] { true, "Done", 1, 1, "", false, "Speed", 4, 2, "1.5", false, "Lights:Hall", 1, 3, "", false, "Lights:Door", 1, 4, "", false, "Title", 8, 0, "Hi" })
				data.Add((dynamic)field);
			Assert.Equal(data.ToArray(), project.Pin("ProjectData"));
		}

		[Fact]
		public void ReimportWithAnotherPathOrNotRunningLeavesThePinsIntact()
		{
			// Other.uproject is a path that differs from the imported Game.uproject.
			string folder = Host.Start("0\tSpeed\t4\t1\t1.5"), other = System.IO.Path.Combine(folder, "Other.uproject");
			CompoundModule compound = Host.Import();
			CompoundIncrementalImporterType type = (CompoundIncrementalImporterType)compound.ImporterType;
			compound.Arrangement.IsRunning = true;
			// With a new path the import only stores it in ProjectPath, and the two exposures
			// stay.
			type.Import(compound, other);
			Assert.Equal(new object[] { other, 2 }, new object[] { compound.Project().Pin("ProjectPath"), compound.Exposions.Count });
			// Importing the same path again while running adds the Speed pin as a third exposure.
			type.Import(compound, other);
			Assert.Equal(3, compound.Exposions.Count);

			compound.Arrangement.IsRunning = false;
			// The emptied pin list would drop Speed, yet with the arrangement stopped the import
			// keeps all three exposures.
			Host.WritePins(folder);
			type.Import(compound, other);
			Assert.Equal(3, compound.Exposions.Count);
		}

		[Fact]
		public void EachImporterErrorIsLoggedAndLeavesTheCompoundAsItWas()
		{
			string folder = Host.Start();
			CompoundModule compound = Host.Import();
			compound.Arrangement.IsRunning = true;
			List<string> errors = new List<string>();
			Logger.Logged += item => errors.Add(item.Level + " " + item.Text);
			// The cases are five Bool inputs, a repeated output name, a name with a slash, a
			// grouped pin of type 0 and a grouped output, and each should fail with the matching
			// error below.
			string[][] cases = { Enumerable.Range(0, 5).Select(i => "0\tB" + i + "\t1\t0").ToArray(), new[] { "1\tA\t3\t0", "1\tA\t3\t0" }, new[] { "0\tA/B\t3\t0" }, new[] { "0\tG:V\t0\t0" }, new[] { "1\tG:K\t3\t0" } };
			foreach (string[] pins in cases) {
				Host.WritePins(folder, pins);
				ReimportCompoundCommand.Execute(new[] { compound }, null, CompoundImportMode.ForceManual);
				// After each failure the compound still holds only Project and its two exposures,
				// and AutoResync stays true.
				Assert.Equal(new object[] { 1, 2, true }, new object[] { compound.Children.Count, compound.Exposions.Count, compound.Project().Pin("AutoResync") });
			}
			Assert.Equal(new[] { "Error Too many Bool input pins", "Error Duplicate output pin name: A", "Error Invalid pin name: A/B", "Error This type of pin cannot be grouped: G:V", "Error Output pins cannot be grouped: G:K" }, errors);
		}
	}
}
