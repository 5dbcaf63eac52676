/*
 * Plain argument holders for creating background and gadget actors; with empty constructors,
 * active starts false and vectors start zero.
 */
using UnityEngine;

namespace Ixrelin.App {
public class delegateCreateActorBgArg {
	public Vector3 pos;
	public bool active;
	public delegateCreateActorBgArg(){}
}

public class delegateCreateActorGadgetArg {
	public Vector3 pos;
	public Quaternion rot;
	public Vector3 scale;
	public bool active;
	public delegateCreateActorGadgetArg(){}
}
}
