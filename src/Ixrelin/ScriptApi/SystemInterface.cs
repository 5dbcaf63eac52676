using UnityEngine;

namespace Ixrelin.ScriptApi
{
	//	システム設定
	public class SystemInterface
	{
		public SystemInterface ()
		{
		}

		//	フレーム経過時間の取得
		public static float  GetDeltaTime(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                  // fromIxrelin.Script.CCommandCall
		                                  )
		{

			// The value is Ixrelin.App's frame time, which scripts receive through this call.
			return	( Ixrelin.App.Api.GetDeltaTime());
		}

	}
}
