/*
 * Loads a character set or switches field or menu mapsets on enter and sets Auto. OnIdle returns
 * the clip to Normal when the chara task has ended or the background manager reports it is stable.
 */
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class ResourceClip : ClipBase
	{
		public ResourceClip.ResourceType resourceType;

		public string resourceName;

		public string resourceName2;

		private uint taskId;

		private string _GetMapsetName(string name)
		{
			// Maps the name "empty" to BgManager.s_EmptyMapsetNumber and returns any other name
			// unchanged.
			string result = name;
			if (name == "empty")
			{
				result = Ixrelin.Field.BgManager.s_EmptyMapsetNumber;
			}
			return result;
		}

		protected override void OnEnter(ClipParameter clipParameter)
		{
			switch (this.resourceType)
			{
			case ResourceClip.ResourceType.ResourceType_Chr:
				this.taskId = Ixrelin.Loader.Api.LoadCharaSet(this.resourceName);
				this.SubStatus = ClipSubStatus.Auto;
				break;
			case ResourceClip.ResourceType.ResourceType_Bg:
				// The second mapset comes from resourceName2 when it is set. Otherwise the
				// currently active mapset is kept.
				if (!string.IsNullOrEmpty(this.resourceName2))
				{
					Ixrelin.Field.Api.ChangeMapsetField(this._GetMapsetName(this.resourceName), this._GetMapsetName(this.resourceName2));
				}
				else
				{
					Ixrelin.Field.Api.ChangeMapsetField(this._GetMapsetName(this.resourceName), Ixrelin.Field.Api.GetActiveMapsetField());
				}
				Ixrelin.Field.Api.SetActiveField(this._GetMapsetName(this.resourceName));
				this.SubStatus = ClipSubStatus.Auto;
				break;
			case ResourceClip.ResourceType.ResourceType_MenuMapset:
				// The menu mapset name is used as given and is not passed through _GetMapsetName.
				Ixrelin.Field.Api.ChangeMapSet(Ixrelin.Field.BgManager.Slot.Menu, this.resourceName);
				Ixrelin.Field.Api.SetMapsetActive(Ixrelin.Field.BgManager.Slot.Menu, true);
				this.SubStatus = ClipSubStatus.Auto;
				break;
			}
		}

		protected override void OnIdle(ClipParameter clipParameter)
		{
			switch (this.resourceType)
			{
			case ResourceClip.ResourceType.ResourceType_Chr:
				if (!Ixrelin.App.Api.IsExistTaskId(this.taskId))
				{
					this.SubStatus = ClipSubStatus.Normal;
				}
				break;
			case ResourceClip.ResourceType.ResourceType_Bg:
				if (Ixrelin.Field.Api.IsStableBgManager())
				{
					this.SubStatus = ClipSubStatus.Normal;
				}
				break;
			case ResourceClip.ResourceType.ResourceType_MenuMapset:
				if (Ixrelin.Field.Api.IsStableBgManager())
				{
					this.SubStatus = ClipSubStatus.Normal;
				}
				break;
			}
		}

		public enum ResourceType
		{
			ResourceType_Chr,
			ResourceType_Bg,
			ResourceType_MenuMapset
		}
	}
}
