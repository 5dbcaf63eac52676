/*
 * Holds one behaviour object per ActorMode for a single named actor. It forwards the per-frame
 * Update, LateUpdate and their End calls, plus Suspend and Resume, only to the slot selected by
 * the current mode. ChangeMode moves control from one slot to another, while Dispose works on the
 * whole array.
 */
using UnityEngine;

namespace Ixrelin.App {
public class AppActor : System.IDisposable {

	private string name;
	private string spec;
	private ActorMode mode;
	private GameObject gameObject;
	/// <summary>
	/// Dispose calls every slot up to ActorMode_MAX, so each slot must hold an actor (a NoneActor
	/// works) and not null.
	/// </summary>
	public IBaseActor[] actors = new IBaseActor[(int)ActorMode.ActorMode_MAX];
	/// <summary>
	/// actors の添字. ACTOR は会話アクター (TalkActor) のスロット.
	/// </summary>
	public enum ActorKind { ACTOR = (int)ActorMode.ActorMode_TALK }
	// actors のバトルアクターの添字.
	public const int KIND_BATTLE_ACTOR = (int)ActorMode.ActorMode_BATTLE;

	/// <summary>
	/// The starting mode is stored without calling Resume on its slot; only later ChangeMode calls
	/// resume anything.
	/// </summary>
	public AppActor( string actorname, string actorspec, ActorMode actormode,
	                 IBaseActor field, IBaseActor battle,
	                 IBaseActor cinema, IBaseActor talk, GameObject game ) {
		name = actorname;
		spec = actorspec;
		mode = actormode;
		
		actors[(int)ActorMode.ActorMode_FIELD]  = field;		
		actors[(int)ActorMode.ActorMode_BATTLE] = battle;
		actors[(int)ActorMode.ActorMode_CINEMA] = cinema;
		actors[(int)ActorMode.ActorMode_TALK]   = talk;		
		gameObject = game;
	}
	public string getName() { return name; }
	public string getSpec() { return spec; }
	public ActorMode getMode() { return mode; }
	public GameObject getGameObject() { return gameObject; }	
	
    /// <summary>
    /// Each forwarder indexes actors by the current mode, so the slot for that mode must hold an
    /// actor when these run.
    /// </summary>
    public void Update(int threadIndex) { actors[(int)mode].Update(threadIndex); }
	public void UpdateEnd(int threadIndex) { actors[(int)mode].UpdateEnd(threadIndex); }
	public void LateUpdate(int threadIndex) { actors[(int)mode].LateUpdate(threadIndex); }
	public void LateUpdateEnd(int threadIndex) { actors[(int)mode].LateUpdateEnd(threadIndex); }
	public void Suspend() { actors[(int)mode].Suspend(); }
	public void Resume() { actors[(int)mode].Resume(); }

	/// <summary>
	/// Suspend runs while mode still names the old slot and Resume after the switch, so FIELD to
	/// BATTLE suspends the field actor and resumes the battle actor. Passing the current mode does
	/// nothing, so no actor gets a suspend and resume pair.
	/// </summary>
	public void ChangeMode( ActorMode mode_ ){
		if( mode_ != mode ){
			Suspend();
			mode = mode_;
			Resume();
		}
	}
	public void Dispose(){
		for( int i = 0; i < (int)ActorMode.ActorMode_MAX; ++i ){
			actors[i].Dispose();
		}
	}

	

}
}
