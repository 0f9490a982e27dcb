/*
 * Tests the Unreal project extender on compounds imported by the test host: its Resynchronize Pins
 * action, and the one flow-node button that AddFlowNodeButtons puts on a node whose Tag is the
 * compound. Running imports a compound, marks its arrangement running and sets DesyncIndicator on
 * the project module, which is the pin the action and button follow. A resynchronization shows up
 * as a third exposure on a compound that keeps two while it is not resynchronized.
 */
using System.Linq;
using Garlalor.Common.Base;
using Garlalor.Composer.ArrangementDocuments;
using Garlalor.Controls.Doc;
using Garlalor.Controls.FlowControl.Model;
using Garlalor.Model.Modules.Base;
using Xunit;

namespace Garlalor.Plugins.Unreal.Tests
{
	public class ExtenderTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts with freshly started pin
		/// data; the returned folder is passed to WritePins later.
		/// </summary>
		private readonly string folder = Host.Start("0\tSpeed\t4\t1\t1.5");
		private readonly ModuleTypeExtenderBase extender = Host.Create<ModuleTypeExtenderBase>("Extenders.UnrealProjectExtender");

		private static CompoundModule Running(bool desynced)
		{
			CompoundModule compound = Host.Import();
			compound.Arrangement.IsRunning = true;
			compound.Project().InputPin("DesyncIndicator").Value.InnerValue = desynced;
			return compound;
		}

		private FlowNodeButton Button(CompoundModule compound)
		{
			FlowNode node = new FlowNode() { Tag = compound };
			extender.AddFlowNodeButtons(node);
			// Single also checks that the extender adds exactly one button to the node.
			return node.Buttons.Single();
		}

		[Fact]
		public void TheActionIsEnabledWhileDesyncedAndResynchronizes()
		{
			CompoundModule compound = Running(false);
			IModuleExtenderAction action = extender.Actions.Single(a => a.Name == "Resynchronize Pins");
			// The action stays disabled while DesyncIndicator is false, even though the
			// arrangement is running, and a blank compound is not handled at all.
			Assert.Equal(new[] { true, false, false }, new[] { extender.CanHandleModule(compound), extender.CanHandleModule(new CompoundModule()), action.IsEnabled(compound) });
			compound.Project().InputPin("DesyncIndicator").Value.InnerValue = true;
			Assert.True(action.IsEnabled(compound));
			action.Execute(compound);
			// After Execute, the compound exposes Speed, tied to pin Scalar1 of the project
			// module.
			Assert.Contains("Speed=Project.Scalar1", compound.Exposed(true));
		}

		[Fact]
		public void TheButtonFollowsDesyncIndicatorAndAClickResynchronizesTheSelection()
		{
			CompoundModule compound = Running(false), other = Running(true);
			FlowNodeButton button = Button(compound);
			// While not desynced the button starts disabled; it acts on mouse release and has its
			// own disabled icon.
			Assert.Equal(new[] { false, true, true }, new[] { button.Enabled, button.IsClickOnUp, button.DisabledIcon != null });
			compound.Project().InputPin("DesyncIndicator").Value.InnerValue = true;
			// The button's state follows a change of the pin value without being rebuilt.
			Assert.True(button.Enabled);

			ArrangementDocumentBase document = new ArrangementDocumentBase();
			document.View.SelectedModules.Add(other);
			Singleton<DocumentManager>.Instance.ActiveDocument = document;
			// The selection holds only the other compound, so the click resynchronizes just the
			// button's own compound, giving 3 exposures against 2.
			button.Binder.OnClicked();
			Assert.Equal(new[] { 3, 2 }, new[] { compound.Exposions.Count, other.Exposions.Count });
			document.View.SelectedModules.Add(compound);
			// Once the selection includes the button's compound, a click resynchronizes every
			// selected compound, bringing the other one to 3.
			button.Binder.OnClicked();
			Assert.Equal(3, other.Exposions.Count);
		}

		[Fact]
		public void RequestResyncResynchronizesUntilTheButtonIsRemoved()
		{
			CompoundModule compound = Running(false);
			FlowNodeButton button = Button(compound);
			// Setting RequestResync resynchronizes the compound with no click.
			compound.Project().InputPin("RequestResync").Value.InnerValue = true;
			Assert.Equal(3, compound.Exposions.Count);

			button.Binder.OnRemoving();
			Host.WritePins(folder);
			compound.Project().InputPin("RequestResync").Value.InnerValue = false;
			compound.Project().InputPin("DesyncIndicator").Value.InnerValue = true;
			// After OnRemoving, new pin data and changes to RequestResync and DesyncIndicator have
			// no effect: the count stays 3 and the button stays disabled.
			Assert.Equal(new object[] { 3, false }, new object[] { compound.Exposions.Count, button.Enabled });
		}
	}
}
