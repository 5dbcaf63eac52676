/*
 * Wraps a named GameObject and its Character component as an actor used by cinemas. The update,
 * suspend and dispose hooks do nothing. Only Resume acts: for a bound character it turns off the
 * legacy Animation, the Animator and the Character, and otherwise it enables Animation, disables
 * the Animator and turns off move control.
 */
using System;
using UnityEngine;

namespace Ixrelin.Cinema
{
	public class CinemaActor : IDisposable, Ixrelin.App.IBaseActor
	{
		private string name = null;
		private GameObject instance = null;
		private Character character = null;

		public CinemaActor(string name_, GameObject instance_)
		{
			this.name = name_;
			this.instance = instance_;
			// Read once at construction, so instance must be non-null; Resume dereferences this
			// value and also needs an Animation component.
			this.character = this.instance.GetComponent<Character>();
		}
		public void Dispose()
		{
		}
		public Character Chara
		{
			get { return character; }
		}

		public void Update(int threadIndex)
		{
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

		public void Resume()
		{
			if (character.bindObject)
			{
				Animation anim = this.instance.GetComponent<Animation>();
				anim.enabled = false;
				Animator animator = this.instance.GetComponent<Animator>();
				if (animator)
				{
					animator.enabled = false;
				}
				character.enabled = false;
			}
			else
			{
				Animation anim = this.instance.GetComponent<Animation>();
				anim.enabled = true;
				Animator animator = this.instance.GetComponent<Animator>();
				if (animator)
				{
					animator.enabled = false;
				}
				character.EnableMoveControl(false);
			}
		}

		/// <summary>
		/// Always reports the actor as valid, whatever state the wrapped object is in.
		/// </summary>
		public bool IsValidActor()
		{
			return true;
		}
	}
}
