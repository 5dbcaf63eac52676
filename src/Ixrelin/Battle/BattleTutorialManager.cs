/*
 * Owns one GuiBattleTutorial, created on Init, and forwards update, trigger and battle-result
 * calls to it; before Init or after Destroy the forwards do nothing and return false.
 */
using Ixrelin.Db;
using UnityEngine;

namespace Ixrelin.Battle
{
	public class BattleTutorialManager
	{
		GuiBattleTutorial battleTutorial;
		
		public enum TriggerType
		{
			PlayerActionEnd,
			PlayerActionHit,
			EnemyBroken,
			PlayerStartAbility
		}

		public BattleTutorialManager()
		{
		}
		
		public void Init()
		{
			if ( battleTutorial == null )
			{
				// Created once; a repeated Init reuses it and only reruns OnInit.
				battleTutorial = GuiBattleTutorial.Create("__BattleTutorial");
			}
			battleTutorial.OnInit(GuiBattleTutorial.GetDesiredStep(Db.Api.GetTutorialStep(), Db.Api.GetBattleActionSequenceCurrentStep()));
		}

		public bool Update()
		{
			if ( battleTutorial != null ) return battleTutorial.OnUpdate();
			return false;
		}

		public void OnTrigger( TriggerType trigger )
		{
			if ( battleTutorial != null ) battleTutorial.OnTrigger( trigger );
		}

		/**
		 * @ret 
		 *	true  : 次の状態へ 
		 *	false : 指示終了状態
		 */
		public bool OnBattleResult()
		{
			if ( battleTutorial != null ) return battleTutorial.OnBattleResult();
			return false;
		}
		
		public void Destroy()
		{
			if ( battleTutorial != null )
			{
				// The field is cleared last so a later Init recreates the GUI.
				battleTutorial.Destroy();
				GameObject.Destroy( battleTutorial.gameObject );
				battleTutorial = null;
			}
		}
	}
}
