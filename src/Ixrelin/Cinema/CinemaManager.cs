/*
 * Holds the single shared cinema manager, which owns the CinemaController and plays cut scenes
 * each frame. Update runs the controller first, then advances the cut-scene player by the app's
 * frame delta; the other frame hooks are empty. It also stores a menu-event flag plus menu and
 * game event names that other code sets and reads, with no logic of its own.
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.App;
using Ixrelin.Zone;
using Ixrelin.Script;
using Ixrelin.ScriptApi;
using Ixrelin.Gui;
using Ixrelin.Sound;
using Ixrelin.Scheduler;
using Ixrelin.Effect;

namespace Ixrelin.Cinema
{
/// <summary>
/// 演出管理
/// </summary>
public class CinemaManager : IManager
{
	/// <summary>
	/// Created by the static initializer; all callers share this one instance.
	/// </summary>
	public static CinemaManager Instance = new CinemaManager();
	public string Name () {return "CinemaManager";}

	/// <summary>シネマ機構</summary>
	public CinemaController cinemaController = new CinemaController();

	public CinemaManager()
	{
	}

    /// <summary>初期化</summary>
    public void Init () {
    }
    
    /// <summary>終了</summary>
	public void Final () {}

    /// <summary>更新</summary>
    public void Update ()
	{
		cinemaController.Update();
		// Runs after the contexts update, so scheduler creation or release requests made by a
		// CutSceneContext this frame come before this Execute call.
		CutScenePlayer.Instance.Execute (App.Api.GetDeltaTime ());
	}

    /// <summary>更新</summary>
    public void UpdateEnd ()
	{}
    /// <summary>更新</summary>
    public void LateUpdate ()
	{}
    /// <summary>更新</summary>
    public void LateUpdateEnd ()
	{}

    public bool eventOnMenu = false;
    public string eventNameOnMenu = string.Empty;
    public string eventNameOnGame = string.Empty;

    public bool IsEventOnMenu()
    {
        return eventOnMenu;
    }
    
    public void SetEventOnMenu(bool enable)
    {
        eventOnMenu = enable;
    }
    
    public string GetEventNameOnMenu()
    {
        return eventNameOnMenu;
    }
    
    public void SetEventNameOnMenu(string name)
    {
        eventNameOnMenu = name;
    }
    
    public string GetEventNameOnGame()
    {
        return eventNameOnGame;
    }
    
    public void SetEventNameOnGame(string name)
    {
        eventNameOnGame = name;
    }
    
}
}
