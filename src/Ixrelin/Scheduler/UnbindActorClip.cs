/*
 * Detaches a bound proxy actor from the cut scene when the clip is entered. A created actor is
 * removed with a character-removal command. An existing actor is returned to use and has blinking,
 * facial expression and lip sync switched off. Unbind runs last in both cases.
 */
using UnityEngine;


namespace Ixrelin.Scheduler
{
	//　アクターのアンバインドクリップ
	public class UnbindActorClip : ClipBase
	{
		public bool		BackToFieldMode = true;	// カットシーン終了時にフィールドに戻るモードに

		public UnbindActorClip()
		{
		}

		protected override void OnEnter( ClipParameter clipParameter )
		{
			// Anything other than a bound ProxyActor leaves the clip doing nothing.
			var proxyActor = clipParameter.GetActor( actorIndex ) as ProxyActor;
			if ( proxyActor != null ) {
				// バインド状態でなければクリップを終了
				if ( !proxyActor.IsBinding() ) {
					return;
				}

				if ( proxyActor.IsCreateActor() ) {
					// 生成型であればキャラ削除コマンドを発行
					Ixrelin.App.GameInstanceManager.RemoveInstanceArg arg = new Ixrelin.App.GameInstanceManager.RemoveInstanceArg();

					// コールバックを登録
					arg.callback = new Ixrelin.App.GameInstanceManager.CreateInstanceCallBack( Ixrelin.App.AppManager._i.appActorManager.delegateRemoveActor );
					// Removal finishes through the app actor manager's delegateRemoveActor
					// callback.
					arg.callbacktag = null;

					Ixrelin.App.Api.RemoveCharaInstanceCommand( proxyActor.RealActorName, arg );
				}
				else {
					// 既存のアクターをカットシーン終了後にフィールドモードに戻す
					var appActor = Ixrelin.App.Api.FindAppActor( proxyActor.RealActorName );
					// The element at index 2 of actors decides the path: a MenuActor has its cut
					// animation stopped and is made visible, and anything else is switched to
					// field mode.
					var baseActor = appActor.actors[2];
					if ( baseActor is Ixrelin.Cinema.MenuActor ) {
						// メニュー用アクターはカットアニメを止めて表示状態に戻す
						( baseActor as Ixrelin.Cinema.MenuActor ).SetCutAnimationActive( false );
						proxyActor.SetVisible( true );
					}
					else {
						Ixrelin.App.Api.ChangeActorMode( proxyActor.RealActorName, Ixrelin.App.ActorMode.ActorMode_FIELD );
					}

					// Face系のコンポーネントを停止
					var gob = appActor.getGameObject();
					if ( gob != null ) {
						var animFace = gob.GetComponent<Ixrelin.Motion.FacialController>();
						if ( animFace != null ) {
							animFace.EnableBlinking			= false;
							animFace.EnableFacialExpression	= false;
							animFace.EnableLipsync			= false;
						}
					}
				}

				// アンバインド処理を行って演出から切り離す
				proxyActor.Unbind();
			}
		}
	}
}
