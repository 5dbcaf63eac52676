/*
 * Wraps a spawned GameObject and its Character component as an app actor on the field. The
 * constructor switches the Character script off. Resume also turns off any Animator, the
 * CharacterController and the character's move control. The per-frame hooks are empty.
 */
using System;

using UnityEngine;

using Ixrelin;
using Ixrelin.Common;

using Ixrelin.Motion;
using Ixrelin.DataSheet;

namespace Ixrelin.Field
{
	// フィールドで表示されて動くオブジェクトに必要なもののすべてをカプセル化したクラス
	public class FieldActor : IDisposable
		, App.IBaseActor
	{
		private string name;
		private GameObject instance;
		private Character chara;		// キャラクターのモーション再生などに関わるスクリプト
		
		public FieldActor( string name_, GameObject instance_ )
		{
			this.name = name_;
			this.instance = instance_;
			this.chara = instance_.GetComponent<Character>();

			this.chara.enabled = false;
		}
		
		public void Dispose()
		{
		}

		public Character Chara
		{
			get
			{
				return	chara;
			}
		}
		
		public void Update			(int threadIndex)
		{
		}
		public void UpdateEnd		(int threadIndex)
		{
		}
		
		public void LateUpdate	(int threadIndex)
		{
		}
		public void LateUpdateEnd	(int threadIndex)
		{
		}
		
		public void Suspend()
		{
		}
		public void Resume()
		{		
			var animator = this.instance.GetComponent<Animator>();
			// The Animator is optional and is disabled only when present.
			if (animator)
				animator.enabled = false;
			
			var collider = this.instance.GetComponent<CharacterController>();
			collider.enabled = false;

			var character = this.instance.GetComponent<Character>();
			character.EnableMoveControl(false);
		}

		public bool IsValidActor()
		{
			return	true;
		}
	}
}
