/*
 * Reads fileName.json from a folder into one string; when the file is absent it logs an error and
 * returns null, which callers treat as missing data.
 */
using System.IO;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
	public class JsonFileReader
	{
		public string ReadJson(string savePath, string fileName)
		{
			string json = null;
			var filePath = Path.Combine(savePath, fileName + ".json");

			if (File.Exists(filePath))
			{
				using (StreamReader reader = new StreamReader(filePath))
				{
					json = reader.ReadToEnd();
					reader.Close();
				}
			}
			else
			{
				Debug.LogError("The JSON file doesn't exist.");
			}

			return json;
		}
	}
}
