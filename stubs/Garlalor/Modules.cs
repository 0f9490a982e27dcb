// Stand-in for the host program Garlalor: its modules, pins and the engine's module types that the Unreal plug-in uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Garlalor.Common.Base;
using Garlalor.Model.Modules.Importers;
using Garlalor.Model.Modules.PinTypes;

namespace Garlalor.Model.Modules.Base
{
	public sealed class ArrangementType
	{
		public string Name { get; set; }
	}

	public sealed class Arrangement
	{
		public ArrangementType Type { get; set; }
		public bool IsRunning { get; set; }
	}

	public static class ArrObject
	{
		public static bool IsNameValid(string name) { return !StringUtils.IsEmpty(name) && name.All(c => c != ':' && c != '/' && c != '\\' && !char.IsControl(c)); }
	}

	public sealed class PAConstant : Attribute
	{
	}

	public sealed class PinInfo
	{
		public string Name;
		public Type ValueType;
		public Attribute[] Attributes = new Attribute[0];

		public bool HasAttribute<T>() { return Attributes.OfType<T>().Any(); }
	}

	public sealed class ModuleTypeInfo
	{
		public string Name;
		public PinInfo[] InputPins;
		public PinInfo[] OutputPins;
	}

	public sealed class ModuleTypeInfoManager
	{
		private static readonly Type[] SlotTypes = { typeof(PinVideoValue), typeof(PinBoolValue), typeof(PinTriggerValue), typeof(PinIntValue), typeof(PinScalarValue), typeof(PinVectorValue), typeof(PinColorValue), typeof(PinTransformationValue), typeof(PinStringValue) };
		private readonly List<ModuleTypeInfo> types = new List<ModuleTypeInfo>();

		public ModuleTypeInfoManager()
		{
			Add("UnrealProject", new[] { Pin("ProjectPath", typeof(PinStringValue)), Pin("ForceDesyncInd", typeof(PinBoolValue)), Pin("AutoResync", typeof(PinBoolValue)), Pin("DesyncIndicator", typeof(PinBoolValue)), Pin("RequestResync", typeof(PinBoolValue)), Pin("ProjectData", typeof(PinBinBufferValue)), Pin("Connection", typeof(PinStringValue)), Pin("OutSize", typeof(PinVectorValue)) }.Concat(Slots()), Slots());
			Add("CopyCollection", new[] { Pin("In", typeof(PinBinBufferValue)) }, new[] { Pin("Out", typeof(PinBinBufferValue)) });
			string[] collections = { "CollectionLogical", "CollectionInteger", "CollectionScalar", "CollectionVector", "CollectionColor", "CollectionTransformation", "CollectionText" };
			Type[] elements = { typeof(PinBoolValue), typeof(PinIntValue), typeof(PinScalarValue), typeof(PinVectorValue), typeof(PinColorValue), typeof(PinTransformationValue), typeof(PinStringValue) };
			for (int i = 0; i < collections.Length; i++)
				Add(collections[i], new[] { Pin("Collection", typeof(PinBinBufferValue)), Pin("Key", typeof(PinStringValue)) }, new[] { Pin("Out", elements[i]) });
		}

		public ModuleTypeInfo FindModuleTypeInfo(string name) { return types.FirstOrDefault(t => t.Name == name); }

		private void Add(string name, IEnumerable<PinInfo> inputs, IEnumerable<PinInfo> outputs) { types.Add(new ModuleTypeInfo() { Name = name, InputPins = inputs.ToArray(), OutputPins = outputs.ToArray() }); }
		private static PinInfo Pin(string name, Type type) { return new PinInfo() { Name = name, ValueType = type }; }

		// Four slots of each value type in UnrealPinType order: Video1..Video4, Bool1..Bool4, and so on.
		private static IEnumerable<PinInfo> Slots() { return SlotTypes.SelectMany(t => Enumerable.Range(1, 4).Select(i => Pin(t.Name.Substring(3, t.Name.Length - 8) + i, t))); }
	}

	public sealed class InputPin
	{
		public PinInfo Info;
		public PinValue Value;
	}

	public class ModuleBase
	{
		private static uint lastId;
		private readonly List<InputPin> inputs;

		public ModuleBase(ModuleTypeInfo typeInfo)
		{
			this.ID = ++lastId;
			this.TypeInfo = typeInfo;
			inputs = (typeInfo?.InputPins ?? new PinInfo[0]).Select(p => new InputPin() { Info = p, Value = TypeUtils.CreateInstance<PinValue>(p.ValueType) }).ToList();
		}

		public uint ID { get; private set; }
		public string Name { get; set; }
		public ModuleTypeInfo TypeInfo { get; private set; }
		public Arrangement Arrangement { get; set; }
		public PointF Location { get; set; }
		public CompoundModule Parent { get; set; }

		public InputPin InputPin(string name) { return inputs.FirstOrDefault(p => p.Info.Name == name); }
	}

	public class CompoundModule : ModuleBase
	{
		public CompoundModule() : base(null) { }

		public List<ModuleBase> Children { get; set; } = new List<ModuleBase>();
		public List<(bool Input, string Name, ModuleBase Module, string Pin)> Exposions { get; set; } = new List<(bool, string, ModuleBase, string)>();
		public List<(ModuleBase From, string OutPin, ModuleBase To, string InPin)> Connections { get; set; } = new List<(ModuleBase, string, ModuleBase, string)>();
		public CompoundImporterType ImporterType { get; set; }
		public string ImportSourcePath { get; set; }
		public int ImportVersion { get; set; }

		public CompoundModule OutmostNonLocked
		{
			get {
				CompoundModule outmost = this;
				for (CompoundModule compound = this; compound != null; compound = compound.Parent)
					if (compound.ImporterType?.IsContentLocked != true) outmost = compound;
				return outmost;
			}
		}
	}

	public abstract class Command
	{
	}

	public sealed class ModuleDependencyReferrer
	{
		public ModuleBase Module { get; set; }
	}

	public interface IModuleExtenderAction
	{
		string Name { get; }
		Command[] Execute(ModuleBase module);
		bool IsEnabled(ModuleBase module);
	}

	public sealed class ModuleExtenderAction : IModuleExtenderAction
	{
		private readonly Func<ModuleBase, Command[]> execute;
		private readonly Func<ModuleBase, bool> isEnabled;

		public ModuleExtenderAction(string name, Func<ModuleBase, Command[]> execute, Func<ModuleBase, bool> isEnabled)
		{
			this.Name = name;
			this.execute = execute;
			this.isEnabled = isEnabled;
		}

		public string Name { get; private set; }
		public Command[] Execute(ModuleBase module) { return execute(module); }
		public bool IsEnabled(ModuleBase module) { return isEnabled(module); }
	}

	public abstract class ModuleTypeExtenderBase
	{
		public IModuleExtenderAction[] Actions { get; protected set; }

		public virtual bool CanHandleModule(ModuleBase module) { return false; }
		public virtual void AddFlowNodeButtons(Garlalor.Controls.FlowControl.Model.FlowNode flowNode) { }
	}
}

namespace Garlalor.Model.Modules.PinTypes
{
	public class PinValue
	{
		private object innerValue;

		public event Action Changed;

		public object InnerValue
		{
			get { return innerValue; }
			set {
				innerValue = value;
				Changed?.Invoke();
			}
		}

		public virtual void FromString(string text) { InnerValue = text; }
	}

	public class PinVideoValue : PinValue { }

	public class PinTriggerValue : PinValue { }

	public class PinBoolValue : PinValue
	{
		public PinBoolValue() : this(false) { }
		public PinBoolValue(bool value) { InnerValue = value; }
		public override void FromString(string text) { InnerValue = bool.Parse(text); }
	}

	public class PinIntValue : PinValue
	{
		public PinIntValue() { InnerValue = 0; }
		public override void FromString(string text) { InnerValue = int.Parse(text, CultureInfo.InvariantCulture); }
	}

	public class PinScalarValue : PinValue
	{
		public PinScalarValue() { InnerValue = 0f; }
		public override void FromString(string text) { InnerValue = float.Parse(text, CultureInfo.InvariantCulture); }
	}

	public class PinVectorValue : PinValue
	{
		public override void FromString(string text) { InnerValue = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray(); }
	}

	public class PinColorValue : PinVectorValue { }

	public class PinTransformationValue : PinVectorValue { }

	public class PinStringValue : PinValue
	{
		public PinStringValue() : this("") { }
		public PinStringValue(string value) { InnerValue = value; }
	}

	public class PinBinBufferValue : PinValue
	{
		public PinBinBufferValue() { }
		public PinBinBufferValue(float[] value) { InnerValue = value; }
	}
}
