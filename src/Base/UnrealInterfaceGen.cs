/*
 * Forwards plugin-directory setup and resync-data retrieval from instance methods to the static
 * methods of UnrealInterfaceGen_Direct, adding no logic of its own.
 */
using Garlalor.Common.Sys;

namespace Garlalor.Plugins.Unreal.Base
{
	public class UnrealInterfaceGen
	{
		public void SetUnrealPluginDir(string pPath, int pVersion) { UnrealInterfaceGen_Direct.SetUnrealPluginDir(pPath, pVersion);}
		/// <summary>
		/// The caller supplies and sizes pData; the importer reads only the first pLength entries
		/// of it.
		/// </summary>
		public void GetUnrealResyncData(uint pModule, float[] pData, out int pLength) { UnrealInterfaceGen_Direct.GetUnrealResyncData(pModule, pData, out pLength);}
	}
}
