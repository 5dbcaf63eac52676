using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Ixrelin.Debug
{
	/// <summary>
	/// Keeps selection history as a linked list of strings, with a 256-entry cap constant, a
	/// string-and-number pair for sorting, and a file to read and write it.
	/// </summary>
	public class SelectHistory
	{
		private SelectHistory _i;
		
		private const int sc_HistoryMax = 256;
		
		private System.IO.FileInfo outputFile;
		
		private struct SortTemp
		{
			public string str;
			public int value;
		}
		
		private LinkedList<string> items = new LinkedList<string>();
		
		public SelectHistory()
		{
			_i = this;
		}
		
		public void AddHistory(string str)
		{
		}
		
		public string[] SortString(string[] list)
		{
			return null;
		}
		
		public void readHistoryFile()
		{
		}
		
		private void writeHistoryFile()
		{
		}
	}
}
