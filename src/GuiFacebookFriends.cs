/*
 * Drives a Facebook friends panel as a per-frame state machine on top of GuiFollowBase. Logging in
 * starts a chain of network steps: login, bind the user, fetch friends and send their IDs. Each
 * step goes through execAsyncCommand and waits in ExecCommandWait until its task id disappears.
 * The players found then fill m_friendList, exposed through _Players, and Reload redraws the
 * panel. Logout runs at once. The invite button, shown only while logged in, runs a shorter chain
 * that collects invitable friend IDs.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Db;
using Ixrelin.Network;
using Ixrelin.App;

public class GuiFacebookFriends : GuiFollowBase
{
	private enum Status
	{
		None,
		FacebookLogin,
		BindFacebookUser,
		GetFacebookFriends,
		UpdateFacebookFriends,
		FindPlayers,
		FriendListBuild,
		FriendListWaitSelect,
		GetInvitableFriends,
		UpdateInvitableFriends,
		ExecCommandWait,
	}
	
	private const string BUTTON_LOGIN_NAME = "Button_login";
	private const string BUTTON_INVITE_NAME = "Button_Invite";
	private const string LOGIN_STATUS_NAME = "Label_Login";
	private const string INVITE_INFO_NAME = "Label_Text";
	
	private const string BUTTON_LOGIN_TEXT = "$fb_fl_010";
	private const string BUTTON_LOGOUT_TEXT = "$fb_fl_011";
	private const string BUTTON_INVITE_TEXT = "$fb_fl_020";
	
	private UIButton m_loginButton;
	private UIButton m_inviteButton;
	private UILabel m_loginStatus;
	private UILabel m_inviteInfo;
	
	private Status m_status;
	/// <summary>
	/// Step that ExecCommandWait switches to once the pending task stored in m_taskId is gone;
	/// every network step shares this pair of fields.
	/// </summary>
	private Status m_nextStatus;
	private uint m_taskId;
	
	/// <summary>
	/// Facebook IDs of the user's friends, rebuilt in UpdateFacebookFriends and also sent by
	/// _UpdateFollowList; empty until that step first runs.
	/// </summary>
	private System.Collections.Generic.List<string> m_friendIdList = new System.Collections.Generic.List<string>();
	private System.Collections.Generic.List<string> m_invitableFriendIdList = new System.Collections.Generic.List<string>();
	
	private DbManager.OuterPlayer[] m_friendList = new DbManager.OuterPlayer[0];
	
	protected override void OnStartProduct ()
	{
		m_loginButton = Util.GetComponent<UIButton>( gameObject, BUTTON_LOGIN_NAME, false );
		m_inviteButton = Util.GetComponent<UIButton>( gameObject, BUTTON_INVITE_NAME, false );
		m_loginStatus = Util.GetComponent<UILabel>( gameObject, LOGIN_STATUS_NAME, false );
		m_inviteInfo = Util.GetComponent<UILabel>( gameObject, INVITE_INFO_NAME, false );
		
		// The login button gets no text here because updateLoginStatus, called next, writes the
		// login or logout caption into its label.
		Util.SetUpButton( m_loginButton.gameObject, gameObject, "__OnClickLoginButton", string.Empty, BUTTON_LOGIN_NAME );
		Util.SetUpButton( m_inviteButton.gameObject, gameObject, "__OnClickInviteButton", BUTTON_INVITE_TEXT, BUTTON_INVITE_NAME );
		
		updateLoginStatus();
		
		base.OnStartProduct();
	}
	
	protected override DbManager.OuterPlayer[] _Players
	{
		get
		{
			return this.m_friendList;
		}
	}
	
	protected override uint _UpdateFollowList() 
	{
		// Queues the same server update used in UpdateFacebookFriends with whatever IDs
		// m_friendIdList holds now, and returns the new task id.
		return Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Network.NetworkManager.execUpdateFacebookFriends, this.m_friendIdList);
	}
	
	protected override string _GetTitleTextId()
	{
		return "$main_info_057";
	}
	
	protected override bool _IsShowFollowCount()
	{
		return true;
	}
	
	protected override GuiManager.MenuMode _GetMenuMode()
	{
		return GuiManager.MenuMode.FaceBook;
	}	
	
	protected override void OnUpdateProduct ()
	{
		base.OnUpdateProduct();
		
		switch ( m_status )
		{
		case Status.None:
			{
				break;
			}
		case Status.ExecCommandWait:
			{
				// A task id that no longer exists means the command finished, so the id is cleared
				// and the stored next step runs from the following frame.
				if ( !Ixrelin.App.Api.IsExistTaskId(m_taskId) )
				{
					m_taskId = 0;
					m_status = m_nextStatus;
				}
			}
			break;
		case Status.FacebookLogin:
			{
				execAsyncCommand(Status.BindFacebookUser, NetworkManager.FacebookLogin);
				break;
			}
		case Status.BindFacebookUser:
			{
				// Refreshes the buttons first, so a failed login still leaves the UI in the
				// logged-out state before the flow returns to None.
				updateLoginStatus();
				
				if ( !NetworkManager.IsFacebookLoggedIn )
				{
					m_status = Status.None;
					break;
				}
				
				execAsyncCommand(Status.GetFacebookFriends, NetworkManager.execBindFacebookUser, NetworkManager.FacebookUserId);
			}
			break;
		case Status.GetFacebookFriends:
			{
				execAsyncCommand(Status.UpdateFacebookFriends, NetworkManager.GetFacebookFriends);
			}
			break;
		case Status.UpdateFacebookFriends:
			{
				// Cleared first so IDs from an earlier fetch are not kept; for example three
				// friends give a list of exactly three IDs.
				m_friendIdList.Clear();
				for ( int i = 0; i < NetworkManager.FacebookFriends.Count; ++i )
				{
					m_friendIdList.Add( NetworkManager.FacebookFriends[i].Id );
				}
				
				execAsyncCommand(Status.FindPlayers, NetworkManager.execUpdateFacebookFriends, m_friendIdList);
			}
			break;
		case Status.FindPlayers:
			{
				// Moves FindPlayers on to FriendListBuild once the friend update has ended.
				m_status = Status.FriendListBuild;
				break;
			}
		case Status.FriendListBuild:
			{
				// Whatever the database layer found for the sent IDs replaces the previous list,
				// then Reload redraws the panel from it.
				m_friendList = Ixrelin.Db.Api.GetFoundOuterPlayer();
				Reload();
				m_status = Status.FriendListWaitSelect;
				break;
			}
		case Status.FriendListWaitSelect:
			{
				break;
			}
		case Status.GetInvitableFriends:
			{
				execAsyncCommand(Status.UpdateInvitableFriends, NetworkManager.GetFacebookInvitableFriends);
				break;
			}
		case Status.UpdateInvitableFriends:
			{
				m_invitableFriendIdList.Clear();
				for ( int i = 0; i < NetworkManager.FacebookInvitableFriends.Count; ++i )
				{
					m_invitableFriendIdList.Add( NetworkManager.FacebookInvitableFriends[i].Id );
				}
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Stores the task id and target step, then parks the machine in ExecCommandWait; tag defaults
	/// to null for commands that take no argument.
	/// </summary>
	private void execAsyncCommand(Status nextStatus, AsyncCommandManager.AsyncCommandCallBack callback, object tag = null)
	{
		m_taskId = Ixrelin.App.Api.AddAsyncCommand(callback, tag);
		m_nextStatus = nextStatus;
		m_status = Status.ExecCommandWait;
	}
	
	private void __OnClickLoginButton()
	{
		GameObject self = UICamera.currentTouch.pressed;
		GameObject parent = self.transform.parent.gameObject;
		string[] name_chopped = parent.name.Split(':');
		
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickLoginButton() name: " + parent.name);
		
		if ( NetworkManager.IsFacebookLoggedIn )
		{
			NetworkManager.FacebookLogout();
			
			updateLoginStatus();
		}
		else
		{
			m_status = Status.FacebookLogin;
		}
	}
	
	private void __OnClickInviteButton()
	{
		GameObject self = UICamera.currentTouch.pressed;
		GameObject parent = self.transform.parent.gameObject;
		string[] name_chopped = parent.name.Split(':');
		
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickInviteButton() name: " + parent.name);
		
		if ( NetworkManager.IsFacebookLoggedIn )
		{
			m_status = Status.GetInvitableFriends;
		}
	}
	
	/// <summary>
	/// Deactivates the whole panel until Facebook is initialized; after that the invite button and
	/// login status label are always in opposite states, and the caption flips between login and
	/// logout text.
	/// </summary>
	private void updateLoginStatus()
	{
		if ( NetworkManager.IsFacebookInitialized )
		{
			gameObject.SetActive(true);
			
			UILabel label = Util.GetComponent<UILabel>(m_loginButton.gameObject, "Label", true);
			if ( NetworkManager.IsFacebookLoggedIn )
			{
				m_inviteButton.gameObject.SetActive(true);
				Util.SetText( label, Util.GetGuiText(BUTTON_LOGOUT_TEXT), true );
				m_loginStatus.gameObject.SetActive(false);
			}
			else
			{
				m_inviteButton.gameObject.SetActive(false);
				Util.SetText( label, Util.GetGuiText(BUTTON_LOGIN_TEXT), true );
				m_loginStatus.gameObject.SetActive(true);	
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
