/*
 * Drives a chest's animation through idle, one of three opening variants and an open-idle step,
 * playing a named motion on the given character at each change. Callers fire OnTrigger to start an
 * opening and call Update each frame. Update moves on to the follow-up motion once the current one
 * ends, and saves the loop count that IsPlayEnd compares against.
 */
using UnityEngine;

namespace Ixrelin.Field
{
	public class TresureFsm
	{
		public enum State
		{
			None,
			Idle,
			Open0,
			Open1,
			Open2,
			OpenIdle,
		}
		public enum Trigger
		{
			Idle,
			Open0,
			Open1,
			Open2,
		}
		
		public State state
		{
			get { return m_state; }
			set { m_state = value; }
		}
		
		/*
		 *	コンストラクタ
		 */
		public TresureFsm( Character character )
		{
			m_character = character;

			SetIdle();
		}
		
		public bool IsMotionContains( string motion )
		{
			return m_character.IsMotionContains( motion );
		}
		public bool IsPlayEnd()
		{
			bool result = false;
			if( m_character != null )
			{
				// True when the motion finished, or when the loop count differs from the one
				// Update last saved, meaning a looping motion wrapped since that Update.
				if( m_character.IsMotionPlayEnd() )
				{
					//----モーション終了
					result = true;
				}
				else if( m_character.GetLoopCount() != _loopCount )
				{
					//----ループモーション
					result = true;
				}
			}
			return result;
		}

		/*
		 *	ステートマシン更新
		 */
		public void Update()
		{
			switch ( m_state )
			{
			// Idle never advances by itself; only a trigger moves it out.
			case State.Idle:
				{
					break;
				}
			default :
				{	//---- 共通ステート処理
					UpdateSingle();
					break;
				}
			}
			//---- ループ判定の為のループカウント保存
			if(m_character != null)
			{
				_loopCount = m_character.GetLoopCount();
			}
		}
		
		/*
		 *	トリガーチェック（引数無し）
		 */
		public bool OnTrigger( Trigger trigger )
		{
			return OnTrigger( trigger, null, null );
		}
		
		/*
		 *	トリガーチェック（引数：文字列１つ）
		 */
		public bool OnTrigger( Trigger trigger, string args )
		{
			return OnTrigger( trigger, null, new string[] { args } );
		}
		
		/*
		 *	トリガーチェック（引数：数値）
		 */
		public bool OnTrigger( Trigger trigger, int[] argi )
		{
			return OnTrigger( trigger, argi, null );
		}

		/*
		 *	トリガーチェック（引数：文字列）
		 */
		public bool OnTrigger( Trigger trigger, string[] args )
		{
			return OnTrigger( trigger, null, args );
		}

		/*
		 *	トリガーチェック（引数：数値＋文字列）
		 */
		public bool OnTrigger( Trigger trigger, int[] argi, string[] args )
		{
			// Every overload ends here, and the result reports whether the state changed, so
			// re-firing the current opening returns false while PlayMotion skips the identical
			// motion.
			State oldState = m_state;
			
			switch ( trigger )
			{
			case Trigger.Idle:
				// 待機
				{
					if ( m_state != State.Idle )
					{
						SetIdle();
					}
				}
				break;
			case Trigger.Open0:
				// 開く
				{
					PlayMotion("z_open1_1");
					m_state = State.Open0;
				}
				break;
			case Trigger.Open1:
				// 開く
				{
					PlayMotion("z_open1_1a");
					m_state = State.Open1;
				}
				break;
			case Trigger.Open2:
				// 開く
				{
					PlayMotion("z_open1_1b");
					m_state = State.Open2;
				}
				break;
			}
			return oldState != m_state;;
		}
		
		/*
		 *	ステートマシン共通ステート：単体
		 */
		private void UpdateSingle()
		{
			if ( ( m_character != null ) && ( m_character.IsMotionPlayEnd() ) )
			{
				// Each opening state plays its second-stage motion and moves to OpenIdle; when
				// that ends, OpenIdle or None falls to default and returns to Idle, so Open1 runs
				// z_open1_2a and then z_open1_0.
				switch ( m_state )
				{
				case State.Open0:
					{
						PlayMotion("z_open1_2");
						m_state = State.OpenIdle;
						break;
					}
				case State.Open1:
					{
						PlayMotion("z_open1_2a");
						m_state = State.OpenIdle;
						break;
					}
				case State.Open2:
					{
						PlayMotion("z_open1_2b");
						m_state = State.OpenIdle;
						break;
					}
				default:
					{
						SetIdle();
						break;
					}
				}
			}
		}

		/*
		 *	  待機
		 */
		private void SetIdle()
		{
			string anime_name = "z_open1_0";
			PlayMotion(anime_name);
			m_state = State.Idle;
		}
		
		private void PlayMotion(string name)
		{
			// A repeated name is ignored so the running motion is not restarted; the name is
			// recorded only when a character exists, so calls made without one never block later
			// plays.
			if(_oldPlayMotion == name)
			{
				return;
			}

			if(m_character)
			{
				_loopCount = 0;
				m_character.PlayMotion(name);
				_oldPlayMotion = name;
			}
		}
		
		/*
			メンバー設定/取得
		*/
		private Character	m_character = null;

		private State m_state = State.None;
		
		/*
			状態
		*/
		int	_loopCount = 0;
		string _oldPlayMotion = string.Empty;
	}
}
