/*
 * Empty actor whose lifecycle calls do nothing and whose IsValidActor returns false, so it can
 * fill an AppActor mode slot.
 */
using UnityEngine;

namespace Ixrelin.App {
public class NoneActor : System.IDisposable, IBaseActor {
	public NoneActor()
	{}
    public void Update(int threadIndex) 	{}
    public void UpdateEnd(int threadIndex) {}
	public void LateUpdate(int threadIndex) {}
	public void LateUpdateEnd(int threadIndex) {}
	public void Suspend() {}
	public void Resume() {}
	public bool IsValidActor(){ return false; }
	public void Dispose(){}
}
}
