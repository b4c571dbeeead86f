// Stand-in for UnityEngine (Unity is not rebuilt here): Resources, read from the game's Resources folder
// (text files as TextAsset, .wav files as AudioClip) and from the assets that the host registers (prefabs …).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Func<Object>> registered = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };

		/// <summary>The folder that holds the game's Resources (copied beside the program by the build).</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Registers an asset under a Resources path; it is built once, outside the scenes, when first loaded.</summary>
		public static void Register(string path, Func<Object> build) { registered[path] = build; loaded.Remove(path); }
		internal static void Reset() { loaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (!loaded.TryGetValue(path, out Object asset))
			{
				if (registered.TryGetValue(path, out Func<Object> build)) asset = Host.Asset(build);
				else
				{
					string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
					string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => FromFile(f) != null) : null;
					asset = file == null ? null : FromFile(file);
				}
				if (asset == null) return null;
				loaded[path] = asset;
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(root, path);
			var found = new List<T>();
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir).OrderBy(f => f))
					if (Load(Path.Combine(path, Path.GetFileNameWithoutExtension(file)).Replace('\\', '/'), typeof(T)) is T t) found.Add(t);
			foreach (string key in registered.Keys.Where(k => Path.GetDirectoryName(k) == path.TrimEnd('/')))
				if (Load(key, typeof(T)) is T t && !found.Contains(t)) found.Add(t);
			return found.ToArray();
		}

		static Object FromFile(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object asset = null;
			if (textExtensions.Contains(ext)) asset = new TextAsset(File.ReadAllText(file));
			else if (ext == ".wav") asset = ReadWave(file);
			if (asset != null) asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		/// <summary>A clip of the wave file's length (its channels, rate and the size of its data chunk).</summary>
		static AudioClip ReadWave(string file)
		{
			using (var reader = new BinaryReader(File.OpenRead(file)))
			{
				reader.ReadBytes(12);
				int channels = 1, frequency = 44100, bits = 16;
				while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
				{
					string id = new string(reader.ReadChars(4));
					int size = reader.ReadInt32();
					if (id == "fmt ")
					{
						reader.ReadInt16();
						channels = reader.ReadInt16();
						frequency = reader.ReadInt32();
						reader.ReadBytes(6);
						bits = reader.ReadInt16();
						reader.ReadBytes(size - 16);
					}
					else if (id == "data")
						return AudioClip.Create(Path.GetFileNameWithoutExtension(file), size / (channels * bits / 8), channels, frequency, false);
					else reader.ReadBytes(size);
				}
			}
			return null;
		}
	}
}
