/*
 * A debug event player kept as the static _i. Waking turns on DebugOutput's event info and clears
 * the filters of its selection lists, and destroying it turns the event info back off. Its fields
 * hold the current and remembered status, the chosen event and talk ids, and a stop point for
 * playback.
 */
using UnityEngine;
using Ixrelin.Field;
namespace Ixrelin.Debug
{
	public class EventTest : MonoBehaviour{
		private enum Status{
			Select,
			TalkSelect,
			Ready,
			Play,
			End,
			Deck,
			Profile,
			PlayTalk_Wait,
			PlayTalk,
			PlayTalk_After,
			MapsetList,
		}

		private Status _state;
		private Status _stateMemo;

		private ListGuiLayout _selectCharaSpecLayout = new ListGuiLayout();
		private ListGuiLayout _selectTalkLayout = new ListGuiLayout();
		private ListGuiLayout _selectMapsetLayout = new ListGuiLayout();
		
		public bool decision;
		
		private string eventName;
		
		private string  _talkevent_id = string.Empty;
		
		private bool _enableOuterPlayer;
		
		private long _stopFrame;
		private int _stopBlockIndex = -1;//戦闘等イベントを止めるポイントを作る
		
		private float _talkTimer;
		
		public bool EnablePlayByCutEditor
		{
			get
			{
				return false;
			}
		}
		public void Play(string eventName, int stopBlockIndex, long stopFrame)
		{
		}
		public static EventTest _i = null;

		void Awake()
		{
			// instanceの保持
			_i = this;
			// DebugOutput.Instance must already be set by DebugOutput's Awake, or this line
			// throws.
			DebugOutput.Instance.EnableEventInfo = true;
			// Assigning through the filterString setter also marks filtering as enabled, even with
			// an empty string.
			_selectCharaSpecLayout.filterString = string.Empty;
			_selectTalkLayout.filterString = string.Empty;
		}
		
		void OnDestroy()
		{
			DebugOutput.Instance.EnableEventInfo = false;
		}
	}
}
