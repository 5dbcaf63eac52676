/*
 * Wraps a GameObject as an actor driven by a TresureFsm built over its Character: the three Open
 * calls and Resume send triggers to that state machine, and Update steps it only while the object
 * is active in the hierarchy. Resume either switches the Animator, CharacterController and
 * Character off when the Character reports bindObject, or switches them back on, enables move
 * control and sends Idle.
 */
using Ixrelin.App;
using UnityEngine;
using System;

namespace Ixrelin.Field
{

	public class TresureActor : IDisposable, IBaseActor
	{
		private string name;
		private GameObject instance;
		private Character chara;
		private CharacterController charaController;
		private TresureFsm fsm;

		/// <summary>
		/// instance_ must carry a Character, since the state machine is built from it here.
		/// </summary>
		public TresureActor( string name_, GameObject instance_ )
		{
			name = name_;
			instance = instance_;
			chara = instance_.GetComponent<Character>();
			charaController = instance_.GetComponent<CharacterController>();

			fsm = new TresureFsm( chara );
		}

		public void Dispose()
		{
		}

		public Character Chara
		{
			get { return chara; }
		}

		public TresureFsm.State GetFsmState()
		{
			return fsm.state;
		}

		public void OnOpen0()
		{
			fsm.OnTrigger( TresureFsm.Trigger.Open0 );
		}

		public void OnOpen1()
		{
			fsm.OnTrigger( TresureFsm.Trigger.Open1 );
		}

		public void OnOpen2()
		{
			fsm.OnTrigger( TresureFsm.Trigger.Open2 );
		}

		public void Update( int threadIndex )
		{
			if( !instance.activeInHierarchy ) {
				return;
			}

			fsm.Update();
		}

		public void UpdateEnd( int threadIndex )
		{
		}

		public void LateUpdate( int threadIndex )
		{
			if( !instance.activeInHierarchy ) {
				return;
			}
		}

		public void LateUpdateEnd( int threadIndex )
		{
		}

		public void Suspend()
		{
		}

		public void Resume()
		{
			// Components are looked up again here rather than taken from the cached fields.
			if( chara.bindObject ) {
				Animator anim = instance.GetComponent<Animator>();
				anim.enabled = false;
				CharacterController cc = instance.GetComponent<CharacterController>();
				cc.enabled = false;
				chara.enabled = false;
			}
			else {
				Animator anim = instance.GetComponent<Animator>();
				anim.enabled = true;
				CharacterController cc = instance.GetComponent<CharacterController>();
				cc.enabled = true;
				chara.EnableMoveControl( true );
				fsm.OnTrigger( TresureFsm.Trigger.Idle );
			}
		}

		public bool IsValidActor()
		{
			return true;
		}
	}
}
