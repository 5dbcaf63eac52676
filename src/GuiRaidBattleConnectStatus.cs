/*
 * Shows a connection-status badge. It indexes an inspector-set table with the numeric status value
 * and applies that row's sprite, text and colors. A status with no row, or whose row has neither
 * icon nor text, hides the badge. currentStatus records the status shown and goes back to NONE on
 * Hide.
 */
using Ixrelin;
using UnityEngine;
using System.Collections.Generic;

public class GuiRaidBattleConnectStatus : MonoBehaviour
{
	public UISprite iconSprite = null;
	public UILabel textLabel = null;
	public UISprite bgSprite = null;

	// コネクトステータス
	private Ixrelin.Party.Api.ConnectStatus currentStatus = Ixrelin.Party.Api.ConnectStatus.ConnectStatus_NONE;

	[System.Serializable]
	public struct ConnectStatusData
	{
		public UIAtlas atlas;
		public string icon;
		public string text;
		public Color iconColor;
		public Color bgColor;
	}
	/// <summary>
	/// Row i describes the status whose enum value is i.
	/// </summary>
	public List<ConnectStatusData> connectStatusData = new List<ConnectStatusData>();

	// 現在のコネクトステータスを取得する
	public Ixrelin.Party.Api.ConnectStatus CurrentStatus
	{
		get{ return currentStatus; }
	}

	// コネクトステータスを表示する
	public void Show(Ixrelin.Party.Api.ConnectStatus status)
	{
		// A status past the end of the table is treated as having nothing to show.
		if( (int)status >= connectStatusData.Count )
		{
			this.Hide();
			return;
		}

		var data = connectStatusData[(int)status];
		if( string.IsNullOrEmpty(data.icon) && string.IsNullOrEmpty(data.text) )
		{
			this.Hide();
			return;
		}

		this.gameObject.SetActive( true );
		currentStatus = status;

		if( iconSprite != null )
		{
			// テクスチャを表示
			if( data.atlas != null )
			{
				iconSprite.atlas = data.atlas;
				iconSprite.spriteName = data.icon;
				iconSprite.color = data.iconColor;
			}
			// データなし
			else
			{
				// With no atlas the icon is made invisible, but the text and background are still
				// applied.
				iconSprite.alpha = 0.0f;
			}
		}

		if( textLabel != null )
		{
			// The text field is a key passed to GetGuiText, not shown as written.
			Ixrelin.Gui.Util.SetText( textLabel, Ixrelin.Gui.Util.GetGuiText(data.text) );
		}

		if( bgSprite != null )
		{
			bgSprite.color = data.bgColor;
		}
	}

	// コネクトステータスを隠す
	public void Hide()
	{
		currentStatus = Ixrelin.Party.Api.ConnectStatus.ConnectStatus_NONE;
		this.gameObject.SetActive( false );
	}
}
