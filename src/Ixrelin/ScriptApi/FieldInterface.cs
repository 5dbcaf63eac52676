/*
 * Coroutine script commands that tear down and rebuild the field player, its party data and the
 * field region. After each step that changes party resources, a loop yields one frame at a time
 * until Ixrelin.Db reports party status none, so the next step starts only after the previous
 * change settles. asyncReleasePlayer suspends the field camera and asyncBuildPlayer resumes it,
 * and both region commands wait until IsBuildRegion turns false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.App;

namespace Ixrelin.ScriptApi
{
	//	フィールド設定
	public class FieldInterface
	{
		public FieldInterface ()
		{
		}

		//	フィールドプレーヤーの再作成
		public static IEnumerator  asyncBuildPlayer(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                              // fromIxrelin.Script.CCommandCall
		                              )
		{

			//	統計がパーティにかかっているならば、待つ
			while (!Ixrelin.Db.Api.IsPartyStatusNone ()) {
				// Waits out any party work already in progress, so ClearPlayer and
				// RemovePartyResource do not start on top of it.
				yield return null;
			}

			//	フィールドプレーヤーのクリア
			Ixrelin.Field.Api.ClearPlayer ();


			//	フィールドパーティの削除
			Ixrelin.Db.Api.RemovePartyResource (Ixrelin.Db.DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD);

			//	統計結果が、パーティ再構成に反映されるのを待つ。
			while (!Ixrelin.Db.Api.IsPartyStatusNone ()) {
				yield return null;
			}

			//	フィールドパーティの再設定
			Ixrelin.Db.Api.ReloadPartyResource ();
			
			//	統計結果が、パーティ再構成に反映されるのを待つ。
			while (!Ixrelin.Db.Api.IsPartyStatusNone ()) {
				yield return null;
			}
			
			//	フィールドパーティの作成
			Ixrelin.Db.Api.CreatePartyResource (Ixrelin.Db.DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD);

			//	統計結果が、パーティ再構成に反映されるのを待つ。
			while (!Ixrelin.Db.Api.IsPartyStatusNone ()) {
				// The ability refresh that follows runs only after the recreated field party has
				// settled.
				yield return null;
			}

			//	能力値を現在のパーティの値に置き換える
			Ixrelin.Db.Api.RefreshAbilityResource ();
			
			//	統計結果が、パーティ再構成に反映されるのを待つ。
			while (!Ixrelin.Db.Api.IsPartyStatusNone ()) {
				yield return null;
			}

			//	フィールドカメラを通常に戻す
			Ixrelin.Field.FieldManager.Instance.fieldCameraController.Resume ();
			
		}

		//	フィールドリージョンの再構築
		public static IEnumerator  asyncBuildRegion(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                            // fromIxrelin.Script.CCommandCall
		                                            )
		{
			//	フィールドリージョンの再設定
			Ixrelin.Field.Api.CreateRegion( Ixrelin.Db.Api.GetRegionName( ) );
			//	リージョン再構築待ち
			while ( Ixrelin.Field.Api.IsBuildRegion( )) {
				yield return null;
			}

		}

		//	フィールドプレーヤーの破棄
		public static IEnumerator  asyncReleasePlayer(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                              // fromIxrelin.Script.CCommandCall
		                                              )
		{


			//	フィールドカメラを一時停止
			Ixrelin.Field.FieldManager.Instance.fieldCameraController.Suspend ();

			//	フィールドプレーヤーのクリア
			Ixrelin.Field.Api.ClearPlayer ();

			//	統計がパーティにかかっているならば、待つ
			while (!Ixrelin.Db.Api.IsPartyStatusNone ()) {
				yield return null;
			}

			//	フィールドパーティの削除
			Ixrelin.Db.Api.RemovePartyResource (Ixrelin.Db.DbPartyManager.DbPartyTypes.DbPartyTypes_FIELD);

			//	統計結果が、パーティ再構成に反映されるのを待つ。
			while (!Ixrelin.Db.Api.IsPartyStatusNone ()) {
				yield return null;
			}

			//	フィールドプレーヤーがクリアされるのを待つ
			while ( Ixrelin.App.Api.FindChrGameObject( Ixrelin.Db.Api.GetPlayerName()) != null) {
				// Keeps yielding while a character object with the player's name still exists, so
				// the caller resumes only once it is gone.
				yield return null;
			}
		}

		//	リージョンの破棄
		public static IEnumerator  asyncRelaseRegion(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                             // fromIxrelin.Script.CCommandCall
		                                             )
		{
			// Waits on the same IsBuildRegion flag as asyncBuildRegion.
			Ixrelin.Field.Api.ReleseRegion ();
			//	リージョン再構築待ち
			while ( Ixrelin.Field.Api.IsBuildRegion()) {
				yield return null;
			}
		}

		//	シーケンスアクション起動
		public static IEnumerator  asyncSequenceAction(				//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                               // fromIxrelin.Script.CCommandCall
		                               string	arg1, //	シーケンスアクションの決定方法
		                               string	arg2	//	シーケンスアクションのキー
		                               )
		{
			// Steps the SequenceAction enumerator by hand and yields null after each step, so any
			// value it yields is discarded and each of its steps takes one frame here.
			var	method = Ixrelin.Field.SequenceAction.execSequenceAction (arg1, arg2);

			while (method.MoveNext ()) {
				yield return null;
			}

		}

	}
}
