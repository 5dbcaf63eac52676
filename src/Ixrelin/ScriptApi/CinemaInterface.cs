/*
 * Static script commands that forward camera and cinema requests to Ixrelin.App, Ixrelin.Cinema
 * and Ixrelin.Loader. Camera commands address cameras by object name, and CreateCamera places them
 * on the cinema camera layer that RemoveCinemaCamera also targets. CreateCinema turns
 * "Class.Method" strings into ScriptInfo records before handing them to the cinema API, and
 * asyncLoadCutSceneData is a coroutine that yields each frame until its loader task finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Cinema;

namespace Ixrelin.ScriptApi
{
	public class CinemaInterface
	{
		public CinemaInterface ()
		{
		}

		//	カメラの作成
		public static void CreateCamera( //	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                // fromIxrelin.Script.CCommandCall
		                                string 	name	// カメラオブジェクト名
		                             ) {
			//	ゲームスペースにカメラの作成
			Ixrelin.App.Api.CreateCamera ( name, 	// カメラオブジェクト名
			                             Ixrelin.App.CameraLayer.CameraLayer_CINEMA // カメラのレイヤー
			                             ); 
		                               
				
		}	//	　カメラ作成コマンド

		//	カメラオブジェクトを削除
		public static void  RemoveCamera(              //	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                               // fromIxrelin.Script.CCommandCall 
		                                 string  name  // カメラオブジェクト名
		                                ) {
			//	カメラオブジェクトの削除
			Ixrelin.App.Api.RemoveCamera (name);

		}	//	　カメラ削除コマンド

		//	シネマ専用カメラを削除する
		public static void  RemoveCinemaCamera(              //	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                // fromIxrelin.Script.CCommandCall 
		                                )
		{
			// Passes the same CameraLayer_CINEMA value that CreateCamera uses, so this command
			// addresses the whole layer rather than one camera by name.
			Ixrelin.App.Api.RemoveLayerCamera (Ixrelin.App.CameraLayer.CameraLayer_CINEMA);
		}
		//	カメラの位置・注目点の設定
		public static void  SetCamera(              //	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                // fromIxrelin.Script.CCommandCall 
		                                string	name,	// カメラオブジェクト名
		                              Vector3	eye,	// カメラオブジェクトの座標設定
		                              Vector3	aim, 	// カメラオブジェクトの注目点位置
			                          float     roll    // カメラオブジェクトのロール値 
		                                ) {
			var	cameraObject = Ixrelin.App.Api.GetCamera( name);
			// When GetCamera yields null for the name, the command does nothing instead of
			// throwing.
			if (cameraObject != null) {
				//	カメラの位置再設定
				cameraObject.SetCamera (eye, aim, roll);
			}

		}	//	　カメラ位置の設定コマンド
		//	カメラアニメーションの作成
		public static  void  CreateCinema(	//	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                // fromIxrelin.Script.CCommandCall 
		                                string	name,			//	アニメーションスクリプトの名称
		                                string	stanbyCinema,	//	演出準備シーン
		                                  string	cinema,		//	演出シーン
		                                  string  endCinema,    //  演出終了処理
		                                  string 	succession,	//	継承コード
		                                  string	arg1 = null,			//	修飾パラメータ１
		                                  string	arg2 = null			//	修飾パラメータ２
		                                  ) {
			ScriptInfo	cStanbyInfo = null;
			ScriptInfo	cCinemaInfo = null;
			ScriptInfo	cEndCinemaInfo = null;
			if (stanbyCinema != null ) {
				// Each scene argument may be null, leaving its ScriptInfo null for CreateCienma;
				// otherwise it must contain a dot. For example "CameraScript.Run" gives className
				// CameraScript and methodName Run, "A.B.C" keeps only A and B, and a string with
				// no dot makes sp[1] throw IndexOutOfRangeException.
				var	 sp = stanbyCinema.Split('.');
				cStanbyInfo = new ScriptInfo();
				cStanbyInfo.className = sp [0];
				cStanbyInfo.methodName = sp [1];
			}

			if (cinema != null) {
				var	 sp = cinema.Split('.');
				cCinemaInfo = new ScriptInfo();
				cCinemaInfo.className = sp [0];
				cCinemaInfo.methodName = sp [1];
			}

			if (endCinema != null) {
				var	 sp = endCinema.Split('.');
				cEndCinemaInfo = new ScriptInfo();
				cEndCinemaInfo.className = sp [0];
				cEndCinemaInfo.methodName = sp [1];
			}

			//	シネマプログラムのロード
			Ixrelin.Cinema.Api.CreateCienma(	name,	//	シネマプログラム名称						
			                              cStanbyInfo,	//	演出準備シーンスクリプト情報
			                              cCinemaInfo,	//	演出シーンスクリプト情報
			                        	  cEndCinemaInfo,   //	演出終了スクリプト情報
			                              succession,	//	継承コード
			                              arg1,			//	修飾パラメータ1			                              
			                              arg2			//	修飾パラメータ2
			                              );

		}	// 	カメラ動作シーンの作成


		// 	カットシーンのデータをロードする。
		public static IEnumerator  asyncLoadCutSceneData( //	リファレンス呼び出しに用いるスクリプトコマンドの一つ
		                                // fromIxrelin.Script.CCommandCall
		                                string 	name	//	ロードするデータ名称	
		                                  ) {

			//	カットシーンデータのロード
			uint	uiTask = Ixrelin.Loader.Api.LoadSystemResource( 
			                                              Ixrelin.Loader.Domain.Domain_COMMON,//	データドメイン名
			                                              name,		//	ロードするアセットバンドル名
			                                              "CutScene/"+name+"/"+name,
			                                              false, false, false,
			                                              null 
			                                              );
			// For name "Opening" the asset path requested above is "CutScene/Opening/Opening". The
			// uint id from LoadSystemResource is polled once per frame, and the coroutine ends as
			// soon as IsExistTaskId no longer finds that task.
			while (Ixrelin.App.Api.IsExistTaskId (uiTask)) {
				//　ロード待ち
				yield return null;
			}

		}	//　カットシーンロードコマンド
	}
}
