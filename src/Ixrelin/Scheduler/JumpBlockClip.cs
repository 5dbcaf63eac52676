/*
 * Jumps the scheduler to _blockName on enter, but only while clipParameter reports a download in
 * progress. The jump happens if no mapset is named, or if the mapset's background prefab has not
 * been downloaded yet.
 */
using Ixrelin.DataSheet;
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class JumpBlockClip : ClipBase
	{
		[SerializeField]
		private string _blockName;

		[SerializeField]
		private string _mapsetName;

		public string BlockName
		{
			get
			{
				return this._blockName;
			}
			set
			{
				this._blockName = value;
			}
		}

		public string MapsetName
		{
			get
			{
				return this._mapsetName;
			}
			set
			{
				this._mapsetName = value;
			}
		}

		private bool IsJump(ClipParameter clipParameter)
		{
			if (!clipParameter.IsDownloading)
			{
				return false;
			}
			if (string.IsNullOrEmpty(this._mapsetName))
			{
				return true;
			}
			// Chains mapset record, its second text, the grade sheet and the bg common number. For
			// example, number 7 checks "Bg/prefab/b007".
			KeyedRecordSheet.KeyedRecord mapset = KeyedRecordSheet.Find(this._mapsetName);
			string text = mapset.GetTextTwo();
			int nBgCommon = GradeSheet.Find(text).GetBgCommonNumber();
			return !Ixrelin.Zone.Api.IsDownloadData(string.Format("Bg/prefab/b{0:D3}", nBgCommon));
		}

		protected override void OnEnter(ClipParameter clipParameter)
		{
			if (this.IsJump(clipParameter))
			{
				clipParameter.Scheduler.JumpBlock(this._blockName);
			}
		}
	}
}
