/*
 * Plain argument holders for creating and removing an actor; the create argument carries spec,
 * mode, a controller type per mode, placement, alpha, parent and bind settings.
 */
using UnityEngine;

namespace Ixrelin.App {
public class delegateCreateActorArg {
    public string spec;
    public ActorMode mode;
   
    public FieldControllerType fieldType;
    public CinemaControllerType cinemaType;
    public BattleControllerType battleType;
    public TalkControllerType talkType;

	public string battleCharaSpec = string.Empty;

    public AlphaContainer.AlphaLayer alphaLayer;
    public float alpha;
	public int partyNumber;

    public Vector3 pos;
    public Vector3 rot;

    public bool menuActor;

    public string parentObject;

    public string bindElement;
    public Vector3 bindOffsetPosition;
    public Vector3 bindOffsetRotation;
    public string playMotionName;
    public bool active;

	/// <summary>
	/// Parent, bind element and motion name start as empty strings rather than null, alpha at full
	/// 1.0, party 0 and active true. Unset vectors stay zero and controller types keep their zero
	/// enum value.
	/// </summary>
	public delegateCreateActorArg(){
        menuActor = false;
        parentObject = string.Empty;
        bindElement = string.Empty;
        playMotionName = string.Empty;
        alphaLayer  = AlphaContainer.AlphaLayer.None;
        alpha = 1.0f;
		partyNumber = 0;
        active = true;
	}
}

public class delegateRemoveActorArg {
	public delegateRemoveActorArg(){
	}
}
}
