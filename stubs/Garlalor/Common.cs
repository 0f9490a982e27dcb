// Stand-in for the host program Garlalor: its common services, only as far as the Unreal plug-in uses them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Garlalor.Common
{
	public abstract class Disposable : IDisposable
	{
		private bool disposed;

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			DisposeInternal();
		}

		protected abstract void DisposeInternal();
	}
}

namespace Garlalor.Common.Base
{
	public static class Singleton<T> where T : new()
	{
		public static readonly T Instance = new T();
	}

	public class LogException : Exception
	{
		public LogException(string message) : base(message) { }
	}

	public static class StringUtils
	{
		public static bool IsEmpty(string text) { return string.IsNullOrEmpty(text); }
	}

	public static class NameUtils
	{
		public static string Slice(string name) { return Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " "); }
	}

	public static class TypeUtils
	{
		public static T CreateInstance<T>(Type type) { return (T)Activator.CreateInstance(type); }
	}
}

namespace Garlalor.Common.Sys
{
	public abstract class ComponentInfo
	{
	}

	// The host starts a plug-in only where its licence has this feature; this stand-in has no licence system.
	public sealed class PluginFeatureFilterAttribute : Attribute
	{
		public PluginFeatureFilterAttribute(string feature) { }
	}

	public static class AppInfo
	{
		public static string BinDirectory { get { return AppDomain.CurrentDomain.BaseDirectory; } }
		public static RegistryKey MachineRegistry { get { return Registry.LocalMachine.OpenSubKey("SOFTWARE\\Garlalor"); } }
	}

	public enum LogLevel { Debug, Info, Init, Warning, Error }

	public sealed class LogItem
	{
		public LogLevel Level;
		public string Text;
		public int Target;
	}

	public static class Logger
	{
		public static event Action<LogItem> Logged;

		public static void Log(LogLevel level, string text, int target = 0)
		{
			Logged?.Invoke(new LogItem() { Level = level, Text = text, Target = target });
		}
	}

	public static class Options
	{
		public static readonly List<object> Objects = new List<object>();

		public static void AddObjectAuto(string section, object obj) { Objects.Add(obj); }
	}

	public sealed class OptionsAttribute : Attribute
	{
		public OptionsAttribute(string category) { }
	}
}

namespace Garlalor.Common.IO
{
	public sealed class FileManager
	{
		public readonly List<string> WatchedExtensions = new List<string>();

		public string ToRootedPath(string path) { return Path.GetFullPath(path); }
		public void RegisterWatchedExtensions(string[] extensions) { WatchedExtensions.AddRange(extensions); }
	}

	public class FileInformation
	{
	}

	public interface IFileType
	{
		int OrderIndex { get; }
		string DisplayName { get; }
		string[] FileExtensions { get; }
		int FileInformationVersion { get; }
		bool CanSaveFileInformation { get; }
		FileInformation GetFileInformation(string path, bool thumbnail);
		void SaveFileInformation(string path, FileInformation info);
		string[] GetAssociatedFiles(string path);
	}

	// The engine value encoding: a bool or an int is one float, a string its length, then one float per character.
	public sealed class EngineValueReader
	{
		private readonly float[] data;
		private readonly int length;
		private int position;

		public EngineValueReader(float[] data, int length)
		{
			this.data = data;
			this.length = length;
		}

		public bool EOD { get { return position >= length; } }
		public bool ReadBool() { return data[position++] != 0; }
		public int ReadInt() { return (int)data[position++]; }

		public string ReadString()
		{
			int count = ReadInt();
			position += count;
			return new string(data.Skip(position - count).Take(count).Select(c => (char)c).ToArray());
		}
	}

	public sealed class EngineValueBuilder
	{
		private readonly List<float> data = new List<float>();

		public void Add(bool value) { data.Add(value ? 1 : 0); }
		public void Add(int value) { data.Add(value); }

		public void Add(string value)
		{
			data.Add(value.Length);
			data.AddRange(value.Select(c => (float)c));
		}

		public float[] ToArray() { return data.ToArray(); }
	}
}

namespace Garlalor.Common.Imaging
{
	public static class ImageUtils
	{
		public static Image GetMetafile(byte[] data, float scale)
		{
			using (Metafile metafile = new Metafile(new MemoryStream(data))) {
				return new Bitmap(metafile, Math.Max(1, (int)(metafile.Width * scale)), Math.Max(1, (int)(metafile.Height * scale)));
			}
		}
	}
}

namespace Garlalor.Common.Deploying
{
	public enum DependencyStatus { ReceivingOnly }

	public sealed class DependencyCollection
	{
		public bool ForWatchers { get; set; }
		public readonly List<(string Path, object Referrer, DependencyStatus Status)> Entries = new List<(string, object, DependencyStatus)>();

		public void Add(string path, object referrer, DependencyStatus status, bool optional, bool watched) { Entries.Add((path, referrer, status)); }
	}
}
