namespace Ixrelin.App
{
	/// <summary>
	/// エフェクトコマンド (GameCommandType_EffectCommand で EffectManager.ExecCommand に渡す).
	/// </summary>
	public class EffectCommand
	{
		// エフェクトコマンド種類.
		public enum Kind
		{
		}
	}
}
