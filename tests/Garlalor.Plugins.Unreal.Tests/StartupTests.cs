/*
 * Checks where the plug-in finds its pin list at startup. Host.Start points it to a folder through
 * __UnrealPluginDir.txt, and without that file the UnrealPluginPath registry value is used.
 * ReadPins reads back what the engine then holds.
 */
using System.IO;
using Garlalor.Common.IO;
using Garlalor.Common.Sys;
using Garlalor.Plugins.Unreal.Base;
using Microsoft.Win32;
using Xunit;

namespace Garlalor.Plugins.Unreal.Tests
{
	public class StartupTests
	{
		private static string[] ReadPins()
		{
			float[] data = new float[10000];
			int length;
			// Target 1 fills the buffer with encoded pins and sets length, which bounds what the
			// reader decodes.
			UnrealInterface.Instance.GetUnrealResyncData(1, data, out length);
			EngineValueReader reader = new EngineValueReader(data, length);
			string pins = "";
			while (!reader.EOD) pins += reader.ReadBool() + " " + reader.ReadString() + " " + reader.ReadInt() + " " + reader.ReadInt() + " " + reader.ReadString() + ";";
			return pins.Split(';');
		}

		[Fact]
		public void StartHandsTheFolderOfUnrealPluginDirTxtToTheEngine()
		{
			Host.Start("0\tSpeed\t4\t2\t1.5", "1\tDone\t1\t0");
			// Done has no default, so its entry ends in an empty string.
			Assert.Equal(new[] { "False Speed 4 2 1.5", "True Done 1 0 ", "" }, ReadPins());
		}

		[Fact]
		public void StartFallsBackOnTheRegistryWhereItsWin64FolderExists()
		{
			string root = Host.NewFolder(), folder = Directory.CreateDirectory(Path.Combine(root, "UnrealPlugin/Engine/Binaries/Win64")).FullName;
			Host.WritePins(folder, "0\tTitle\t8\t0\tHi");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Garlalor")) {
				key.SetValue("UnrealPluginPath", root);
				try {
					Host.StartPlugin();
					Assert.Equal(new[] { "False Title 8 0 Hi", "" }, ReadPins());
					Directory.Delete(folder, true);
					Host.StartPlugin();
					// Once the Win64 folder is gone, a new start finds no pins.
					Assert.Equal(new[] { "" }, ReadPins());
				}
				finally {
					// The finally block removes the value even if an assertion fails.
					key.DeleteValue("UnrealPluginPath");
				}
			}
		}
	}
}
