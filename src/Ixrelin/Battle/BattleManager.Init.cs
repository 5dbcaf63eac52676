/*
 * Handles part of the battle manager: leaving the target-change camera, checking whether that
 * camera mode is active or the camera is being dragged, reading debug parameters from the system
 * config, and switching the scene back to field mode. The current target is stored in a single
 * field by SetCurrentTarget and ClearCurrentTarget. EndTargetChangeMode passes that target,
 * together with the boss and player actor, to the target-select camera.
 */
using UnityEngine;
using System;
namespace Ixrelin.Battle {
	public partial class BattleManager : Ixrelin.Zone.BackgroundLoader, System.IDisposable, IManager {
		/** ターゲット変更のカメラを終了
		  */
		public void EndTargetChangeMode( bool toTargetSelectCamera )
		{
			// Nothing happens unless the caller asks for the target-select camera and a camera
			// manager exists. The interpolation and target-select setup come before ChangeCamera,
			// and the current target may be null if ClearCurrentTarget ran last.
			if( toTargetSelectCamera && m_cameraManager != null ){
				m_cameraManager.SetInterpolation( 0.8f,Ixrelin.Field.CameraSequence.BlendType.Curve,false );
				// ターゲットセレクトに変更
				m_cameraManager.InitTargetSelect( m_boss,m_playerActor,m_targetActor );
				m_cameraManager.ChangeCamera( BattleCameraManager.CameraType.TargetSelect );
			}
		}

		/** ターゲット変更中
		  */
		public bool IsTargetChangeMode()
		{
			// Reads the camera manager through Instance rather than this object, and returns false
			// when no camera manager exists.
			return( Instance.CameraManager != null && Instance.CameraManager.CurrentCameraType == BattleCameraManager.CameraType.TargetChange );
		}

		/** カメラがドラッグされているか
		  */
		public bool IsBattleCameraDragging()
		{
			// PCのアイドル状態以外なら無効
			if( m_inputCheck && m_playerActor.State == BattleActor.StateType.Idle && m_guiTouchComponent.IsDown() ){
				// Dragging counts only while input checking is on, the player actor is idle and
				// the GUI touch component reports a press.
				return( true );
			}
			return( false );
		}

		/** BattleManager初期化
		  */
		public void Init(){
			// Each yes/no debug flag below is false when its config key does not say yes.
			bool	defaultValue	=	false;
			m_debugParameter.skip				=	SystemConfig.isConfigStringYes( "battleSkip",defaultValue );
			m_debugParameter.invinciblePc		=	SystemConfig.isConfigStringYes( "invinciblePc",defaultValue );
			m_debugParameter.invincibleEnemy	=	SystemConfig.isConfigStringYes( "invincibleEnemy",defaultValue );
			m_debugParameter.alwaysPlayerTurn	=	SystemConfig.isConfigStringYes( "alwaysPlayerTurn",defaultValue );
			m_debugParameter.alwaysEnemyTurn	=	SystemConfig.isConfigStringYes( "alwaysEnemyTurn",defaultValue );
			m_debugParameter.deathAttackPc		=	SystemConfig.isConfigStringYes( "deathAttackPc",defaultValue );
			m_debugParameter.deathAttackEnemy	=	SystemConfig.isConfigStringYes( "deathAttackEnemy",defaultValue );
			m_debugParameter.noBreakDamage		=	SystemConfig.isConfigStringYes( "noBreakDamage",defaultValue );
			m_debugParameter.maxBreakDamage		=	SystemConfig.isConfigStringYes( "maxBreakDamage",defaultValue );
			m_debugParameter.manaNoCreate		=	SystemConfig.isConfigStringYes( "manaNoCreate",defaultValue );
			int	criticalProb;
			// A missing key yields "-1", and a non-numeric value also falls back to -1; for
			// example "abc" gives -1 and "30" gives 30.
			if( !int.TryParse( SystemConfig.getConfigString( "criticalProb","-1" ),out criticalProb ) ){
				criticalProb	=	-1;
			}
			m_debugParameter.criticalProb		=	criticalProb;
			int	manaPhysicsType;
			// Same fallback pattern, with 0 as the default when the key is missing or not an
			// integer.
			if( !int.TryParse( SystemConfig.getConfigString( "manaPhysicsType","0" ),out manaPhysicsType ) ){
				manaPhysicsType	=	0;
			}
			m_debugParameter.manaPhysicsType	=	manaPhysicsType;
			m_debugParameter.freeAbility		=	SystemConfig.isConfigStringYes( "freeAbility",defaultValue );
			m_debugParameter.freeJobChange		=	SystemConfig.isConfigStringYes( "freeJobChange",defaultValue );
			m_debugParameter.displayAiLog		=	SystemConfig.isConfigStringYes( "displayAiLog",defaultValue );
			m_debugParameter.padGimmick			=	SystemConfig.isConfigStringYes( "padGimmick",defaultValue );
			// The fairy effect probabilities are not read from config and are always reset to -1.
			m_debugParameter.fairyEffect0Prob	=	-1;
			m_debugParameter.fairyEffect1Prob	=	-1;
			m_debugParameter.fairyEffect2Prob	=	-1;
			m_debugParameter.fairyEffect3Prob	=	-1;
		}

		/** BattleManager解放
		  */
		public void Final(){
		}

		public void PartyTest(){

		}

		#region privates
		/** フィールドのアクターを静的に配置する
		  */
		private void _ChangeActorBattle2Field()
		{
			// Re-enables the application layer of field actors and the field effect layer, hides
			// battle actors, then sets the field menu to full view.
			Ixrelin.App.Api.SetActiveFieldActors( Ixrelin.App.Api.ActiveFieldActorsLayer.Application,true );
			Ixrelin.Effect.Api.SetEffectActive( Ixrelin.Effect.Constants.EffectLayer.Field,true );
			Ixrelin.App.Api.SetActiveBattleActors( false );
			Ixrelin.Gui.Api.SetFieldMenuModeDirect( GuiFieldMenu.Mode.ViewFull,false );
		}
		#endregion
		/** ターゲットを解除
		  */
		public void ClearCurrentTarget()
		{
			// EndTargetChangeMode later passes this null target to the target-select camera.
			m_targetActor	=	null;
		}

		/** 現在のターゲットを設定
		  */
		public void SetCurrentTarget( BattleActor target )
		{
			m_targetActor	=	target;
		}

	}
} // namespace Ixrelin.Battle
