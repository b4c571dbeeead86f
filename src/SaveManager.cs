/*
 * Keeps one save record cached in memory and persists it as a JSON file. ReadSaveFile returns the
 * cached record if one exists. Otherwise it parses the file, or creates and writes a blank record
 * when no file exists, or falls back to a blank record on any exception. WriteSaveFile overwrites
 * the file with a record and makes that record the cached one. SaveFile holds three growable
 * bitsets, and each of its setter methods persists whatever ReadSaveFile returns.
 */
using UnityEngine;
using System.IO;
using System;

public class SaveManager 
{
	#region Savefile Class (Includes Serializable Class)
	[Serializable]
	public class SaveFile 
	{
		public int Progression;
		public int Current;
		public int Deaths;
		/// <summary>
		/// SerializeField puts these private bitsets into the JSON that JsonUtility writes and
		/// reads.
		/// </summary>
		[SerializeField]
		private int[] unlocks = new int[10];
		[SerializeField]
		private int[] doorOpenedunlocks = new int[10];
		[SerializeField]
		private int[] doorfoundunlocks = new int[10];

		/// <summary>
		/// Only the item bitset is replaced; both door bitsets keep their ten-element defaults.
		/// </summary>
		public SaveFile(int[] unlocksBytes) {
			unlocks = unlocksBytes;
		}

		public SaveFile() {
			
		}

		public bool UnlockItem(int id) {
			// Each element stores eight ids in its low bits. For example, id 19 gives element 19 /
			// 8 = 2 and bit 19 & 7 = 3, so mask 8.
			int i = id / 8;
			if (i > unlocks.Length - 1) {
				// The array grows just enough to reach index i. For example, id 85 needs element
				// 10, so a ten-element array becomes eleven.
				Array.Resize(ref unlocks, i + 1);
				for (int j = i; j < unlocks.Length; j++) {
					unlocks[j] = 0;
				}
			}
			int bit = id & 7;
			unlocks[i] |= (1 << bit);
			// This saves the cached record, which is this instance only when it is the one
			// ReadSaveFile holds.
			WriteSaveFile(ReadSaveFile());
			return true;
		}
		public bool IsItemUnlocked(int id) {
			int i = id / 8;
			if (i > unlocks.Length - 1) {
				// Ids past the end read as not set, and the array is not grown.
				return false;
			}
			int bit = id & 7;
			return ((unlocks[i] & (1 << bit)) != 0);
		}

		//
		// Door found methods
		//
		public bool UnlockDoorFound(int id) {
			int i = id / 8;
			if (i > doorfoundunlocks.Length - 1) {
				Array.Resize(ref doorfoundunlocks, i + 1);
				for (int j = i; j < doorfoundunlocks.Length; j++) {
					doorfoundunlocks[j] = 0;
				}
			}
			int bit = id & 7;
			doorfoundunlocks[i] |= (1 << bit);
			WriteSaveFile(ReadSaveFile());
			return true;
		}
		public bool IsDoorFound(int id) {
			int i = id / 8;
			if (i > doorfoundunlocks.Length - 1) {
				return false;
			}
			int bit = id & 7;
			return ((doorfoundunlocks[i] & (1 << bit)) != 0);
		}


		//
		// Door Opened Methods
		//
		public bool UnlockDoorOpened(int id) {
			int i = id / 8;
			if (i > doorOpenedunlocks.Length - 1) {
				Array.Resize(ref doorOpenedunlocks, i + 1);
				for (int j = i; j < doorOpenedunlocks.Length; j++) {
					doorOpenedunlocks[j] = 0;
				}
			}
			int bit = id & 7;
			doorOpenedunlocks[i] |= (1 << bit);
			WriteSaveFile(ReadSaveFile());
			return true;
		}
		public bool IsDoorOpened(int id) {
			int i = id / 8;
			if (i > doorOpenedunlocks.Length - 1) {
				return false;
			}
			int bit = id & 7;
			return ((doorOpenedunlocks[i] & (1 << bit)) != 0);
		}

	}

	#endregion



	private static string DataPath
	{
		get
		{
			// The file sits under Application.persistentDataPath, the folder the platform keeps writable for
			// the game.
			return Path.Combine(Application.persistentDataPath, _datapath);
		}
	}

	private static string _datapath = "Savefile.json";

	private static SaveFile _saveFileInMemory;

    /// <summary>
    /// This function will be used to read the save file, that is, if we havent got
    /// it in memory already.
    /// </summary>
    /// <returns></returns>
	public static SaveFile ReadSaveFile() 
	{
		if (_saveFileInMemory != null)
		{
			return _saveFileInMemory;
		}

		try  
		{
			if (File.Exists(DataPath))
			{
				string datastring ="";
				using (StreamReader instream = File.OpenText(DataPath))
				{
					datastring = instream.ReadToEnd();
				}

				_saveFileInMemory = JsonUtility.FromJson<SaveFile>(datastring);
			}
			else
			{
				_saveFileInMemory = new SaveFile();
				// The blank record is already cached, so this write keeps the same instance.
				WriteSaveFile(_saveFileInMemory);
			}

			Debug.Log("Read savefile from: " + DataPath);
		}
		catch 
		{
			// The blank record is cached but not written, so the next write replaces whatever file
			// is on disk.
			_saveFileInMemory = new SaveFile();
			Debug.LogError("Error reading or creating savefile. Starting game with blank save.");
		}

		return _saveFileInMemory;
	}

    /// <summary>
    /// This function is used to write a savefile, if its not given one, it gets one itself, 
    /// and then overwrites.
    /// </summary>
    /// <param name="file"></param>
	public static void WriteSaveFile(SaveFile file = null)
	{
		if (file == null)
			file = ReadSaveFile ();
		try  
		{
			string datastring = UnityEngine.JsonUtility.ToJson(file);

			using (StreamWriter outstream = File.CreateText(DataPath))
			{
				outstream.Write(datastring);
			}

			Debug.Log("Wrote savefile to: " + DataPath);
		}
		catch 
		{
			Debug.LogError("Error writing savefile. Game not saved.");
		}

		// The cache takes this record even when the write above failed.
		_saveFileInMemory = file;
	}
}
