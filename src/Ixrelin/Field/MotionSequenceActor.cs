/*
 * Wraps a spawned character as an app actor that plays data-driven motion sequences through a
 * MotionSequenceFsm. The situation number for the sequence is read from the actor name. Each
 * Update advances the state machine and then casts a ray downward from one unit above the object,
 * keeping the result for Hit.
 */
using UnityEngine;

namespace Ixrelin.Field {
public class MotionSequenceActor : System.IDisposable, Ixrelin.App.IBaseActor {

	private string name;
	private GameObject instance;
	private Character chara;
	private CharacterController charaController;
	private MotionSequenceFsm fsm;
    private RaycastHit _hit;
	
	public MotionSequenceActor(string name_, GameObject instance_) {
		this.name = name_;
		this.instance = instance_;
		this.chara = instance_.GetComponent<Character>();
		this.charaController = instance_.GetComponent<CharacterController>();

		// For a name such as "npc@3", spl[1] is "3" and the situation is 3. A name without '@' or
		// with a non-numeric part after it throws here.
		string[] spl = name_.Split(new char[]{'@'});
		int motionSituation = int.Parse(spl[1]);
		this.fsm = new MotionSequenceFsm(this.Chara, motionSituation );
	}
	
	public Character Chara { get { return this.chara; } }
	public RaycastHit Hit { get { return _hit; } }
	
	public MotionSequenceFsm.State GetFsmState() {
		return fsm.state;
	}
	
	public void Dispose() {
	}

	public void SetPosition( Vector3 pos ) {
		chara.SetPosition( pos );
	}
	
	public void Update(int threadIndex) {
		fsm.Update();

        // The factor 50 only sets the direction. With no distance argument, the ray length is
        // unbounded.
        Physics.Raycast(instance.transform.position + Vector3.up, -Vector3.up * 50, out _hit);
	}

    public void UpdateEnd(int threadIndex)
    {
    }

    public void LateUpdate(int threadIndex)
    {
    }

    public void LateUpdateEnd(int threadIndex)
    {
    }

	public void Suspend() {
	}
	
	public void Resume() {
		if (chara.bindObject) {
			instance.GetComponent<Animator>().enabled = false;
			instance.GetComponent<CharacterController>().enabled = false;
			chara.enabled = false;
		} else {
			instance.GetComponent<Animator>().enabled = true;
			instance.GetComponent<CharacterController>().enabled = true;
			chara.EnableMoveControl( true );
		}
	}

	public bool IsValidActor()
	{
		return true;
	}
}
}
