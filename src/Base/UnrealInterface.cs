/*
 * Provides one shared, ready-made instance of the interface wrapper for the whole plugin to call
 * through.
 */
using Garlalor.Common.Base;

namespace Garlalor.Plugins.Unreal.Base
{
	public sealed class UnrealInterface : UnrealInterfaceGen
	{
		public static readonly UnrealInterface Instance = new UnrealInterface();


		public UnrealInterface() { }
	}
}
