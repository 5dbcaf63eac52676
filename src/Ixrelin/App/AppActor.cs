using UnityEngine;

namespace Ixrelin.App {
/// <summary>
/// Holds one actor per mode, but only the current mode's actor receives calls.
/// </summary>
public class AppActor : System.IDisposable {

	private string name;
	private string spec;
	private ActorMode mode;
	private GameObject gameObject;
	/// <summary>
	/// Dispose calls every slot up to ActorMode.Max, so each slot must hold an actor (a NoneActor
	/// works) and not null.
	/// </summary>
	public IBaseActor[] actors = new IBaseActor[(int)ActorMode.Max];

	public AppActor( string actorname, string actorspec, ActorMode actormode,
	                 IBaseActor field, IBaseActor battle,
	                 IBaseActor cinema, IBaseActor talk, GameObject game ) {
		name = actorname;
		spec = actorspec;
		mode = actormode;
		
		actors[(int)ActorMode.Field]  = field;		
		actors[(int)ActorMode.Battle] = battle;
		actors[(int)ActorMode.Cinema] = cinema;
		actors[(int)ActorMode.Talk]   = talk;		
		gameObject = game;
	}
	public string getName() { return name; }
	public string getSpec() { return spec; }
	public ActorMode getMode() { return mode; }
	public GameObject getGameObject() { return gameObject; }	
	
    public void Update(int threadIndex) { actors[(int)mode].Update(threadIndex); }
	public void UpdateEnd(int threadIndex) { actors[(int)mode].UpdateEnd(threadIndex); }
	public void LateUpdate(int threadIndex) { actors[(int)mode].LateUpdate(threadIndex); }
	public void LateUpdateEnd(int threadIndex) { actors[(int)mode].LateUpdateEnd(threadIndex); }
	public void Suspend() { actors[(int)mode].Suspend(); }
	public void Resume() { actors[(int)mode].Resume(); }

	/// <summary>
	/// Suspend runs before mode changes so it reaches the outgoing actor, and Resume reaches the
	/// incoming one. Asking for the current mode does nothing.
	/// </summary>
	public void ChangeMode( ActorMode mode_ ){
		if( mode_ != mode ){
			Suspend();
			mode = mode_;
			Resume();
		}
	}
	public void Dispose(){
		for( int i = 0; i < (int)ActorMode.Max; ++i ){
			actors[i].Dispose();
		}
	}

	

}
}
