/*
 * Shows one shared loading message box that several callers can request at once.
 * CreateSystemMenuLoadingMsg counts requests in a static counter and restarts a static timer at
 * 0.5. It creates the box only for the first request while none exists. EndSystemMenuLoadingMsg
 * decrements the counter. Each frame the live instance counts the timer down; once the counter is
 * zero and the timer is below zero, it hides the object found by instance name and clears the
 * existence flag.
 */
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Gui;
using Api = Ixrelin.Gui.Api;

public class GuiLoadingMessage : GuiProduct
{
	#region 型/定数
	
	public enum Skin
	{
		SystemMenu,
		Default,
	}
	
	public class Param
	{
		public string			m_instanceName	= string.Empty;
		public string			m_strTextId		= string.Empty;
		public Skin				m_Skin			= Skin.Default;
		public Constants.SortId	m_SortId		= Constants.SortId.Default;
		
		public	Param()
		{
		}
		
		public 	Param( string instanceName, string strTextId, Skin skin = Skin.Default, Constants.SortId sortId = Constants.SortId.Default )
		{
			m_instanceName	= instanceName;
			m_strTextId		= strTextId;
			m_Skin			= skin;
			m_SortId		= sortId;
		}
	}
	
	// 生成要求
	private class CreateInstanceArg : Api.CreateInstanceArg
	{
		public Param	m_Param;
			
		public CreateInstanceArg( Param param ) : base( param.m_SortId, null, null)
		{
			m_Param	 = param;
		}
	}
	
	private const string LABEL_TITLE_NAME	= "Label - Title";
	private const string LABEL_DESC_NAME	= "Label_Description";
	
	#endregion
	
	#region 静的メソッド
	
	/// <summary>
	/// Shared across all instances and calls, so the box stays up while any requester holds a
	/// count, and until the timer runs out after the last request.
	/// </summary>
	static int			_referenceCounter	= 0;
	static PreciseTime	_timer;
	static bool	_exist = false;

	public static void CreateSystemMenuLoadingMsg( Param param )
	{
		_referenceCounter++;
		_timer = new PreciseTime(0.5f);
		
		// Example: two requests in a row create one box; the second only raises the counter to 2
		// and restarts the timer.
		if( _referenceCounter != 1 || _exist)
		{
			return;
		}
		
		CreateInstanceArg arg = new CreateInstanceArg( param );
		// The skin chooses both the resource pack and the transmitting box resource; the caller's
		// instance name becomes the asset name and is later used to find the object again.
		GuiManager.ResourcePack pack		= param.m_Skin == Skin.Default ? GuiManager.ResourcePack.ResidentPack : GuiManager.ResourcePack.SystemMenuPack;
		string			subRes				= param.m_Skin == Skin.Default ? GuiManager.ResidentResource.g_TransmittingBox.ToString() : GuiManager.SystemMenuResource.g_TransmittingBox.ToString();
		string			assetName			= param.m_instanceName;
		// ここから先処理するのは派生クラスのインスタンス生成

		arg.m_AddComponentType = typeof(GuiLoadingMessage);

		Api.CreateInstance( pack, subRes, assetName, arg );
		_exist = true;
	}
		
	public static void EndSystemMenuLoadingMsg()
	{
		_referenceCounter--;
		// On a session error the remaining time is raised to at least 0.2, so the box still stays
		// up briefly.
		if( Ixrelin.Network.Api.IsSessionError() )
		{
			PreciseTime _timerError = new PreciseTime(0.2f);
			if( _timer.GetSecond() < _timerError.GetSecond() )
			{
				_timer = _timerError;
			}
		}
		// Clamped at zero, so extra End calls do not leave a negative count for later requests to
		// make up.
		if(_referenceCounter <= 0)
		{
			_referenceCounter = 0;
		}
	}
	#endregion
	
	#region 変数
	
	UILabel				m_TitleLabel	= null;
	UILabel				m_DescLabel		= null;
	Param				m_Param			= new Param();
	
	#endregion
	
	#region GuiProduct::継承メンバ
	
	public override void Init( Api.CreateInstanceArg tag )
	{
		CreateInstanceArg arg	= (CreateInstanceArg)tag;
		base.Init( arg );
		
		m_Param					= arg.m_Param;
	}
	
	protected override void OnStartProduct()
	{
		SetupFallThroughClick( true );
		m_bHideDestroy		= true;
		m_TitleLabel		= Util.GetComponent<UILabel>(gameObject, LABEL_TITLE_NAME);
		m_DescLabel			= Util.GetComponent<UILabel>(gameObject, LABEL_DESC_NAME);
		
		Util.SetText( m_TitleLabel,  Util.GetGuiText("$msg_title_002") );
		Util.SetText( m_DescLabel,   Util.GetGuiText( m_Param.m_strTextId ) );
		
		base.OnStartProduct();
	}
	
	protected override void OnUpdateProduct()
	{
		PreciseTime preciceTime = Ixrelin.App.Api.GetPreciseTime();
		
		base.OnUpdateProduct();		
		
				
		_timer -= preciceTime;
		// The object is looked up by name, not taken as this. _exist is cleared even when none is
		// found, so the next request can create a new box.
		if( _referenceCounter <= 0 && _timer.Get() < 0 )
		{
			GameObject go = Api.FindGameObject( m_Param.m_instanceName );
			GuiLoadingMessage product = Util.GetProduct<GuiLoadingMessage>( go );
			if( product )
			{
				product.Hide();
			}
			else
			{
               Util.ConsoleLogWarning( MainLoop.IsTTY () ? "GuiLoadingMessage instance not found!" : string.Empty );
			}
			_exist = false;
		}
	}
	
	#endregion
	
	#region GuiLoadingMessage::Virtual関数
	#endregion
	
	#region GuiLoadingMessage::メンバ関数
	#endregion
	
	#region オーバーライド可能なイベントハンドラ
	protected override void OnHide()
	{
		base.OnHide();
	}
	#endregion
}
