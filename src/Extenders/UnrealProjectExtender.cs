/*
 * Adds a "Resynchronize Pins" action and a flow-node button to compounds imported by the Unreal
 * project importer. GetDesyncPin both decides whether a module is handled (a non-null pin) and
 * supplies the boolean that enables the action and the button. Each button gets a binder that
 * follows the DesyncIndicator and RequestResync pins of the compound's first child and detaches
 * from them when the button is removed. Every resync path ends in ReimportCompoundCommand with
 * CompoundImportMode.ForceManual.
 */
using System;
using System.Linq;
using Garlalor.Common.Base;
using Garlalor.Model.Modules.Base;
using System.Drawing;
using Garlalor.Common.Sys;
using Garlalor.Model.Modules.Importers;
using Garlalor.Controls.FlowControl.Model;
using Garlalor.Controls.App;
using Garlalor.Controls.Doc;
using Garlalor.Common.Imaging;
using Garlalor.Composer.ArrangementDocuments;
using Garlalor.Plugins.Unreal.Importers;

namespace Garlalor.Plugins.Unreal.Extenders
{
	class UnrealProjectExtender: ModuleTypeExtenderBase
	{
		private readonly Image imgDesync;

		public UnrealProjectExtender()
		{
			imgDesync = ImageUtils.GetMetafile(Properties.Resources.Desync, 1f);
			// The enable predicate dereferences GetDesyncPin's result without a null check, so it
			// depends on the module having passed CanHandleModule.
			this.Actions = new IModuleExtenderAction[] {
				new ModuleExtenderAction("Resynchronize Pins", ResynchronizePins, module => (bool)GetDesyncPin(module).Value.InnerValue),
			};
		}

		public override bool CanHandleModule(ModuleBase module)
		{
			return GetDesyncPin(module) != null;
		}

		private class DesyncButtonBinder : IFlowNodeButtonBinder
		{
			private FlowNodeButton button;
			private CompoundModule compound;
			private InputPin pin;
			private InputPin requestPin;

			public DesyncButtonBinder(FlowNodeButton button, CompoundModule compound)
			{
				this.button = button;
				this.compound = compound;
				this.pin = GetDesyncPin(compound);
				this.pin.Value.Changed += PinValueChanged;
				this.requestPin = compound.Children.First().InputPin("RequestResync");
				// Any change of RequestResync reimports this compound, whatever the new value is.
				this.requestPin.Value.Changed += ResyncRequested;
				// This call sets the button's initial enabled state before any change event has
				// fired.
				PinValueChanged();
			}

			/// <summary>
			/// Detaching the handlers stops pin changes from calling into a removed button.
			/// </summary>
			void IFlowNodeButtonBinder.OnRemoving()
			{
				this.pin.Value.Changed -= PinValueChanged;
				this.requestPin.Value.Changed -= ResyncRequested;
			}

			void IFlowNodeButtonBinder.OnClicked()
			{
				// The cast chain assumes the active document is an arrangement document shown in
				// an ArrangementView, and it keeps only selected modules whose desync pin is true.
				var compounds = ((ArrangementView)((ArrangementDocumentBase)Singleton<DocumentManager>.Instance.ActiveDocument).View).SelectedModules
					.Where(m => GetDesyncPin(m) != null && (bool)GetDesyncPin(m).Value.InnerValue).Cast<CompoundModule>().ToArray();
				// The selection is reimported only when it includes the clicked compound; for
				// example, with desynced A and B selected, clicking A reimports both, while
				// clicking an unselected C reimports only C.
				if (!compounds.Contains(compound)) compounds = new CompoundModule[] { compound };

				Composer.ArrangementCommands.ReimportCompoundCommand.Execute(compounds, null, CompoundImportMode.ForceManual);
			}

			private void PinValueChanged()
			{
				this.button.Enabled = (bool)this.pin.Value.InnerValue;
			}

			private void ResyncRequested()
			{
				Composer.ArrangementCommands.ReimportCompoundCommand.Execute(new CompoundModule[] { compound }, null, CompoundImportMode.ForceManual);
			}
		}

		public override void AddFlowNodeButtons(FlowNode flowNode)
		{
			// While the desync pin is false the button is disabled and shows the empty resource
			// image.
			FlowNodeButton button = new FlowNodeButton(imgDesync, "Resynchronize Pins", null, false, false, false) { DisabledIcon = Properties.Resources.empty, IsClickOnUp = true };
			button.Binder = new DesyncButtonBinder(button, (CompoundModule)flowNode.Tag);
			flowNode.Buttons.Add(button);
		}

		private Command[] ResynchronizePins(ModuleBase module)
		{
			Composer.ArrangementCommands.ReimportCompoundCommand.Execute(new CompoundModule[] { (CompoundModule)module }, null, CompoundImportMode.ForceManual);
			// The reimport runs immediately, so no commands are returned.
			return null;
		}

		/// <summary>
		/// Returns null when the module was not imported by UnrealProjectImporterType or the
		/// compound has no children; the CompoundModule cast relies on that importer check.
		/// </summary>
		private static InputPin GetDesyncPin(ModuleBase module)
		{
			if (!(CompoundImporterType.FindImporterTypeOf(module, true) is UnrealProjectImporterType)) return null;
			
			return ((CompoundModule)module).Children.FirstOrDefault()?.InputPin("DesyncIndicator");
		}

	}
}
