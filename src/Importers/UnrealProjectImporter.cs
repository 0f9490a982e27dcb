/*
 * Builds a compound's contents from an Unreal project. Creating a compound for the first time adds
 * only the UnrealProject module with AutoResync on. Later imports read pin descriptions from the
 * running project through GetUnrealResyncData and sort them. Each description is mapped to a free
 * generic plugin pin of the same value type and is then either exposed directly or, for grouped
 * inputs, routed through collection modules. The accepted descriptions are written back into the
 * ProjectData pin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Garlalor.Common.Base;
using Garlalor.Common.Sys;
using Garlalor.Model.Modules.Base;
using Garlalor.Model.Modules.Importers;
using Garlalor.Model.Modules.PinTypes;
using System.Drawing;
using System.ComponentModel;
using Garlalor.Common.IO;

namespace Garlalor.Plugins.Unreal.Importers
{
	public sealed class UnrealProjectImporter : CompoundIncrementalImporter
	{
		/// <summary>
		/// Both arrays are indexed by the numeric UnrealPinType value; index 0 has no collection
		/// module, and indexes 1 and 2 share CollectionLogical.
		/// </summary>
		private static Type[] UnrealValueTypes = new Type[] { typeof(PinVideoValue), typeof(PinBoolValue), typeof(PinTriggerValue), typeof(PinIntValue), typeof(PinScalarValue), typeof(PinVectorValue), typeof(PinColorValue), typeof(PinTransformationValue), typeof(PinStringValue) };
		private static string[] UnrealCollectionModuleTypes = new string[] { null, "CollectionLogical", "CollectionLogical", "CollectionInteger", "CollectionScalar", "CollectionVector", "CollectionColor", "CollectionTransformation", "CollectionText" };

		private sealed class UnrealPinDesc
		{
			public bool Output;
			public string Name;
			public UnrealPinType Type;
			public int OrderIndex;
			public string DefaultValue;
		}

		protected override void ImportModules()
		{
			string projectPath = Singleton<FileManager>.Instance.ToRootedPath(SourcePath);
			ModuleBase unreal = Compound.Children.FirstOrDefault();
			// An existing first child counts only if its type is UnrealProject.
			if (unreal?.TypeInfo?.Name != "UnrealProject") unreal = null;
			else {
				InputPin pinPath = unreal.InputPin("ProjectPath");
				// When the stored path differs, only ProjectPath is updated and the existing
				// contents are kept.
				if (!((string)pinPath.Value.InnerValue).Equals(projectPath, StringComparison.CurrentCultureIgnoreCase)) {
					pinPath.Value.InnerValue = projectPath;
					LeaveAllIntact = true;
					return;
				}

				// Resync data can only be read from a running arrangement, so a stopped
				// arrangement leaves everything as it is.
				if (!unreal.Arrangement.IsRunning) {
					LeaveAllIntact = true;
					return;
				}
			}

			ModuleTypeInfo plugin = Singleton<ModuleTypeInfoManager>.Instance.FindModuleTypeInfo("UnrealProject");
			AddModule("Project", plugin.Name);
			SetModuleLocation("Project", new PointF(200, 0));
			SetPinValue("Project", "ForceDesyncInd", new PinBoolValue(false));
			SetPinValue("Project", "AutoResync", new PinBoolValue(unreal == null));
			SetPinValue("Project", "ProjectPath", new PinStringValue(projectPath));

			AddExposion(true, null, "Project", "Connection");
			AddExposion(true, null, "Project", "OutSize");

			// A freshly created compound has no pin data yet, so the import stops after the base
			// module.
			if (unreal == null) return;

			List<UnrealPinDesc> pins = new List<UnrealPinDesc>();
			float[] data = new float[10000];
			int dataLength;
			Base.UnrealInterface.Instance.GetUnrealResyncData(unreal.ID, data, out dataLength);
			EngineValueReader reader = new EngineValueReader(data, dataLength);
			// Each record holds bool, string, int, int and string in that order, read repeatedly
			// until the data ends.
			while (!reader.EOD) {
				UnrealPinDesc pin = new UnrealPinDesc();
				pin.Output = reader.ReadBool();
				pin.Name = reader.ReadString();
				pin.Type = (UnrealPinType)reader.ReadInt();
				pin.OrderIndex = reader.ReadInt();
				pin.DefaultValue = reader.ReadString();
				pins.Add(pin);
			}

			// OrderIndex 0 is treated as int.MaxValue, so orders 3, 0, 1 sort as 1, 3, 0;
			// List.Sort does not keep the relative order of equal keys.
			pins.Sort((a, b) => (a.OrderIndex == 0 ? int.MaxValue : a.OrderIndex).CompareTo(b.OrderIndex == 0 ? int.MaxValue : b.OrderIndex));

			EngineValueBuilder pinsBuilder = new EngineValueBuilder();
			List<PinInfo> consumedPins = new List<PinInfo>();
			foreach (UnrealPinDesc pin in pins) {
				Type type = UnrealValueTypes[(int)pin.Type];
				PinInfo accepted = null;
				// Candidates are taken in declaration order starting at "Video1"; constant pins
				// and pins already consumed are skipped, and the first match of the same value
				// type wins.
				foreach (PinInfo pi in (pin.Output ? plugin.OutputPins : plugin.InputPins).SkipWhile(p => p.Name != "Video1")) {
					if (!pi.HasAttribute<PAConstant>() && pi.ValueType == type && !consumedPins.Contains(pi)) {
						accepted = pi;
						break;
					}
				}
				if (accepted == null) throw new LogException("Too many " + pin.Type + ' ' + (pin.Output ? "output" : "input") + " pins");

				// The name is checked against exposures already made on the same side, input or
				// output.
				if (IsExposionNameUsed(!pin.Output, pin.Name)) throw new LogException("Duplicate " + (pin.Output ? "output" : "input") + " pin name: " + pin.Name);

				if (!StringUtils.IsEmpty(pin.DefaultValue)) {
					// The default string is parsed into a new value of the matched pin type and
					// set on the plugin pin.
					PinValue defVal = TypeUtils.CreateInstance<PinValue>(type);
					defVal.FromString(pin.DefaultValue);
					SetPinValue("Project", accepted.Name, defVal);
				}

				// Names split at the first colon only, so "Lights:Main" gives group "Lights" and
				// key "Main", while "A:B:C" gives "A" and "B:C".
				string[] nameParts = pin.Name.Split(new char[] { ':' }, 2);
				if (!ArrObject.IsNameValid(nameParts.Last())) throw new LogException("Invalid pin name: " + pin.Name);

				if (nameParts.Length == 1) AddExposion(!pin.Output, pin.Name, "Project", accepted.Name);
				else if (!pin.Output) {
					string moduleType = UnrealCollectionModuleTypes[(int)pin.Type];
					if (moduleType == null) throw new LogException("This type of pin cannot be grouped: " + pin.Name);

					// For "Lights:Main" this creates group_Lights, a CopyCollection added once per
					// group and exposed as input "Lights", plus group_Lights_Main, which feeds the
					// plugin pin.
					string groupId = "group_" + nameParts[0];
					if (!IsModuleAdded(groupId)) {
						AddModule(groupId, "CopyCollection");
						AddExposion(true, nameParts[0], groupId, "In");
					}

					string moduleId = groupId + '_' + nameParts[1];
					AddModule(moduleId, moduleType);
					AddConnection(groupId, "Out", moduleId, "Collection");
					SetPinValue(moduleId, "Key", new PinStringValue(nameParts[1]));
					AddConnection(moduleId, "Out", "Project", accepted.Name);
				} else throw new LogException("Output pins cannot be grouped: " + pin.Name);

				consumedPins.Add(accepted);
				// The fields are written in the order they were read, so ProjectData mirrors the
				// accepted descriptions in sorted order.
				pinsBuilder.Add(pin.Output);
				pinsBuilder.Add(pin.Name);
				pinsBuilder.Add((int)pin.Type);
				pinsBuilder.Add(pin.OrderIndex);
				pinsBuilder.Add(pin.DefaultValue);
			}
			SetPinValue("Project", "ProjectData", new PinBinBufferValue(pinsBuilder.ToArray()), false);
		}
	}
}
