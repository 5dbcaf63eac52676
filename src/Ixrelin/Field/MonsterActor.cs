/*
 * Wraps a spawned monster object as an app actor that caches its Character and drives a MonsterFsm
 * with it. The constructor can start a named motion right away. Each Update advances the state
 * machine, but only while the object is active in the hierarchy. Resume either freezes a bound
 * character or turns its animation and movement back on and returns it to idle.
 */
using UnityEngine;
using Ixrelin;
using Ixrelin.Field;

namespace Ixrelin.Field {
public class MonsterActor : System.IDisposable, Ixrelin.App.IBaseActor {

	private string name;
	private GameObject instance;
	private Character chara;
	private CharacterController charaController;
	private MonsterFsm fsm;
	string _parentActorName = string.Empty;
	string _battleCharaSpecId = string.Empty;

	public MonsterActor(string name_, GameObject instance_, string playMotionName, string battleCharaSpecId) {
		this.name = name_;
		this.instance = instance_;
		_battleCharaSpecId = battleCharaSpecId;
		this.chara = instance_.GetComponent<Character>();
		this.charaController = instance_.GetComponent<CharacterController>();

		this.fsm = new MonsterFsm(this.chara);
		
		// An empty motion name leaves the machine in the idle motion that the MonsterFsm
		// constructor has already started.
		if( !string.IsNullOrEmpty( playMotionName ) ) {
			fsm.OnTrigger(MonsterFsm.Trigger.Action, playMotionName);
		}
	}
	
	public Character Chara { get { return this.chara; } }
	
	public MonsterFsm.State GetFsmState() {
		return fsm.state;
	}
	
	public string  BattleCharaSpecId { 
		get{ 
			return _battleCharaSpecId; 
		} 
	}
	
	public void Update(int threadIndex) {
		if( instance.activeInHierarchy == false ) {
			return;
		}
		
		fsm.Update();
	}

    public void UpdateEnd(int threadIndex)
    {
    }

    public void LateUpdate(int threadIndex)
    {
        if( instance.activeInHierarchy == false ) {
            return;
        }
    }

    public void LateUpdateEnd(int threadIndex)
    {
    }

	public void Dispose() {
	}

	public void Suspend()
	{}
	
	public void Resume() {
		// A character bound to another object is frozen completely. Otherwise animation and
		// movement come back and the state machine is forced back to idle; Resume requires an
		// Animator and a CharacterController on the object.
		if (chara.bindObject) {
			instance.GetComponent<Animator>().enabled = false;
			instance.GetComponent<CharacterController>().enabled = false;
			chara.enabled = false;
		} else {
			instance.GetComponent<Animator>().enabled = true;
			instance.GetComponent<CharacterController>().enabled = true;
			chara.EnableMoveControl( true );
			fsm.OnTrigger(MonsterFsm.Trigger.Idle);
		}
	}

	public bool IsValidActor()
	{
		return true;
	}
}
}
