/// <summary>
/// Lifecycle of a manager: a name, init, final, and per-frame update phases.
/// </summary>
public interface IManager
{
	string Name();
	void Init();
	void Final();
	void Update();
	void UpdateEnd();
	void LateUpdate();
	void LateUpdateEnd();
}
