/*
 * Writes a JSON string to fileName.json in a folder, creating the folder first; StreamWriter
 * truncates any existing file, so it is replaced.
 */
using System.IO;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
	public class JsonFileWriter
	{
		public void WriteJson(string json, string savePath, string fileName)
		{
			if (!Directory.Exists(savePath))
				Directory.CreateDirectory(savePath);

			using (StreamWriter streamWriter = new StreamWriter(Path.Combine(savePath, fileName + ".json")))
			{
				streamWriter.Write(json);
				streamWriter.Close();
			}
		}
	}
}
