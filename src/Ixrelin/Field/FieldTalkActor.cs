/*
 * Moves a non-player talk character along a straight segment from start to end, walking or running
 * at a fixed direction length, and each Update sends its FieldTalkActorFsm a Walk, Run or Idle
 * trigger. With loop set, reaching the end snaps it back to the start and it keeps going;
 * otherwise it snaps to the end and stops.
 */
using Ixrelin.App;
using System;
using UnityEngine;

namespace Ixrelin.Field
{
	public class FieldTalkActor : IDisposable, IBaseActor
	{
		private string name;

		private GameObject instance;

		private Character character;

		private FieldTalkActorFsm fsm;

		private Vector3 m_start;

		private Vector3 m_end;

		private bool m_run;

		private bool moving;

		private bool keepMoving;

		public FieldTalkActor(string name_, GameObject instance_)
		{
			this.name = name_;
			this.instance = instance_;
			this.character = this.instance.GetComponent<Character>();
			this.fsm = new FieldTalkActorFsm(this.character);
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Starts movement at once; Update picks it up on the next call.
		/// </summary>
		public void SetStartEnd(Vector3 start, Vector3 end, bool run, bool loop)
		{
			this.m_start = start;
			this.m_end = end;
			this.m_run = run;
			this.moving = true;
			this.keepMoving = loop;
		}

		public void SetStop()
		{
			this.moving = false;
		}

		public void ClearGravity()
		{
			this.character.gravity = 0f;
		}

		public void RecoverGravity()
		{
			// Always sets 9.8, whatever the gravity was before ClearGravity.
			this.character.gravity = 9.8f;
		}

		public void Update(int threadIndex)
		{
			this.fsm.Update();
			if (this.moving)
			{
				Vector3 moveDir = this.m_end - this.m_start;
				float routeLength = moveDir.magnitude;
				Vector3 offset = this.character.transform.position - this.m_start;
				// The character has arrived once its distance from the start reaches the route
				// length; for example, start (0,0,0), end (4,0,0) and the character at (4.1,0,0)
				// gives 4.1 >= 4. On a non-looping stop this frame still sends a direction and
				// Walk or Run, and Idle follows on the next Update.
				if (routeLength <= offset.magnitude)
				{
					if (this.keepMoving)
					{
						this.character.SetPosition(this.m_start);
					}
					else
					{
						this.character.SetPosition(this.m_end);
						this.moving = false;
					}
				}
				moveDir.Normalize();
				FieldTalkActorFsm.Trigger trigger = FieldTalkActorFsm.Trigger.Walk;
				if (this.m_run)
				{
					// A run gives a direction of length 0.25 and a walk one of length 0.1, in
					// place of the unit sheet speeds the player uses.
					float runScale = 0.25f;
					trigger = FieldTalkActorFsm.Trigger.Run;
					moveDir.Scale(new Vector3(runScale, runScale, runScale));
				}
				else
				{
					float walkScale = 0.1f;
					moveDir.Scale(new Vector3(walkScale, walkScale, walkScale));
				}
				this.character.OnSetMoveDirection(moveDir);
				this.fsm.OnTrigger(trigger);
			}
			else
			{
				this.character.OnSetMoveDirection(Vector3.zero);
				this.fsm.OnTrigger(FieldTalkActorFsm.Trigger.Idle);
			}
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

		public void Suspend()
		{
		}

		/// <summary>
		/// A bound character has its Animator, CharacterController and Character disabled.
		/// Otherwise the components are enabled again, move control is restored and the FSM is sent
		/// Idle.
		/// </summary>
		public void Resume()
		{
			if (this.character.bindObject)
			{
				Animator animator = this.instance.GetComponent<Animator>();
				if (animator)
				{
					animator.enabled = false;
				}
				CharacterController controller = this.instance.GetComponent<CharacterController>();
				if (controller)
				{
					controller.enabled = false;
				}
				this.character.enabled = false;
			}
			else
			{
				Animator animator = this.instance.GetComponent<Animator>();
				if (animator)
				{
					animator.enabled = true;
				}
				CharacterController controller = this.instance.GetComponent<CharacterController>();
				if (controller)
				{
					controller.enabled = true;
				}
				this.character.EnableMoveControl(true);
				this.fsm.OnTrigger(FieldTalkActorFsm.Trigger.Idle);
			}
		}

		public bool IsValidActor()
		{
			// Always true; this actor never reports itself invalid.
			return true;
		}
	}
}
