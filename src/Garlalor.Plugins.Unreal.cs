/*
 * At plugin startup, finds the Unreal plugin binaries folder and passes it to the native interface
 * together with a numeric plugin version. A path file in the bin directory takes precedence, the
 * machine registry is the fallback, and the path stays null when neither yields anything.
 */
using System;
using Garlalor.Common.Base;
using Garlalor.Common.Sys;

namespace Garlalor.Plugins.Unreal
{
	[PluginFeatureFilter("Unreal")]
	class ComponentInfo : Garlalor.Common.Sys.ComponentInfo
	{
		private static void PluginStartup()
		{
			string path = null;
			try {
				// A missing or unreadable file is ignored and leaves path null.
				path = System.IO.File.ReadAllText(System.IO.Path.Combine(AppInfo.BinDirectory, "__UnrealPluginDir.txt"));
			}
			catch {}
			if (path == null && AppInfo.MachineRegistry != null) {
				path = AppInfo.MachineRegistry.GetValue("UnrealPluginPath") as string;
				if (!StringUtils.IsEmpty(path)) {
					// The registry path is used only when this subfolder actually exists.
					path = System.IO.Path.Combine(path, "UnrealPlugin\\Engine\\Binaries\\Win64");
					if (!System.IO.Directory.Exists(path)) path = null;
				}
			}
			if (!StringUtils.IsEmpty(path)) path += "\\";

			Version ver = new Version(Properties.Resources.PluginVersion);
			// Minor and Build are padded to two digits, so version 1.2.3 becomes "10203" and then
			// 10203.
			int verNum = int.Parse(string.Format("{0}{1:00}{2:00}", ver.Major, ver.Minor, ver.Build));
			Base.UnrealInterface.Instance.SetUnrealPluginDir(path, verNum);
		}
	}
}
