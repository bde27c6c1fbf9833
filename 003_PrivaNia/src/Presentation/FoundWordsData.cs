/*
 * Tracks found words in a private, unserialized list. AddWord also appends duplicates, so
 * TotalWords counts repeats unless CheckWordExists is checked first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.Presentation
{
	[CreateAssetMenu(fileName = "Found Words Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Found Words Data")]
	public class FoundWordsData : ScriptableObject
	{
		private List<string> words = new List<string>();

		public int TotalWords { get { return words.Count; } }

		public bool CheckWordExists(string word)
		{
			return words.Contains(word);
		}
		public void AddWord(string word)
		{
			words.Add(word);
		}

		public void Clear()
		{
			words.Clear();
		}
	}
}
