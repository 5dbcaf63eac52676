/*
 * Static entry points that forward asset loading, unloading and lookup requests to the
 * AssetBundleManager singleton, fixing the asset bundle type and often the slot for each family of
 * resources. Most methods are one-line forwards. The character spec methods read data sheet
 * records and request every dependent motion, texture, effect and sound resource before the spec
 * itself, and the unload path rebuilds the same names to release them. LoadCharaSet stores the
 * active set name in AssetBundleManager.Instance.charaSet and compares the old and new sets, so
 * only specs that differ are unloaded or loaded; ClearCharaSet unloads every spec of the active
 * set. The remaining members forward to the reference creator, the battle cache manager and the
 * asset unpacker.
 */
using System;
using System.Collections.Generic;

namespace Ixrelin.Loader
{
	/// <summary>
	/// Holds no state of its own; each call reaches AssetBundleManager.Instance,
	/// AssetBundleCreater, AssetUnpacker or another subsystem API, so results depend on their state
	/// at the time of the call.
	/// </summary>
	public class Api
	{
		/// <summary>
		/// Argument bundle for ThreadUnpackAssets, which receives it as a plain object and passes
		/// its three fields to UnpackAssets in the same order.
		/// </summary>
		public class UnpackAssetsInfo
		{
			public string packRoot;
			public string packPath;
			public List<string> unpackAssets;
		};

		/// <summary>
		/// The type-to-name mapping lives in the manager; nothing is cached here.
		/// </summary>
		public static string GetAssetBundleTypeName( AssetBundleManager.AssetBundleType type )
		{
			return AssetBundleManager.Instance.getAssetBundleTypeName( type );
		}

		/// <summary>
		/// Calls the static Setup on AssetBundleCreater, which is separate from the
		/// AssetBundleCreater.Instance used by the reference methods further down.
		/// </summary>
		public static void SetupAssetBundleCreater()
		{
			AssetBundleCreater.Setup();
		}

		public static int getCommandCount()
		{
			return AssetBundleManager.Instance.getCommandCount();
		}
		/// <summary>
		/// Slot, path and type are passed through unchanged, and the uint result is returned
		/// exactly as the manager produces it.
		/// </summary>
		public static uint waitLoadResource( int slot, string path, AssetBundleManager.AssetBundleType type )
		{
			return AssetBundleManager.Instance.WaitLoadResource( slot, path, type );
		}

		/// <summary>
		/// The management flag and the file list entry go to the manager untouched; this layer
		/// applies no checks of its own.
		/// </summary>
		public static uint downLoadResource( int slot, string path, bool management, Ixrelin.App.FileListInfo fileInfo )
		{
			return AssetBundleManager.Instance.downLoadResource( slot, path, management, fileInfo );
		}

		/// <summary>
		/// Loads from an in-memory byte array instead of a path, always with the System type; the
		/// optional callback is forwarded as given.
		/// </summary>
		public static uint LoadResourceBinary( int slot, string name, string path, bool resident, byte[] binary, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			return AssetBundleManager.Instance.loadResourceBinary( slot, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_System, resident, binary, callback );
		}

		/// <summary>
		/// キャラファイル読み込み
		/// </summary>
		/// <param name="name"></param>
		/// <param name="path"></param>
		/// <param name="resident"></param>
		/// <param name="stream"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static uint LoadChrResource( string name, string path, bool resident, bool stream, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// Character resources always use slot 0, and blockload is fixed to false, so callers
			// cannot request a blocking character load.
			return AssetBundleManager.Instance.loadResource( 0, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_Chr, resident, stream, false, callback );
		}

		/// <summary>
		/// キャラファイル破棄
		/// </summary>
		/// <param name="name"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static uint UnloadChrResource( string name, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// Unloads from slot 0 with the Chr type to match LoadChrResource, so the name must be
			// the same one that was used when loading.
			return AssetBundleManager.Instance.unloadResource( 0, name, AssetBundleManager.AssetBundleType.AssetBundleType_Chr, callback );
		}

		public static AssetBundleManager.assetBundleInfo GetChrResource( string name )
		{
			// Reads the manager's chrLoader directly rather than queuing a command, so it reflects
			// only what that loader holds at this moment.
			return AssetBundleManager.Instance.chrLoader.getResource( name );
		}

		public static int GetChrResourceCount()
		{
			return AssetBundleManager.Instance.chrLoader.getResourceCount();
		}

		/// <summary>
		/// Maps any id to 0..4 by remainder, for example id 7 gives 2 and id 12 gives 2 as well; a
		/// negative id is first reinterpreted as uint, so -1 becomes 4294967295, which leaves
		/// remainder 0.
		/// </summary>
		public static uint GetLoadGuiResourceThumEmptySlot( int id = 0 )
		{
			uint uId = (uint)id % 5u;
			return uId;
		}

		/// <summary>
		/// GuiRSC
		/// </summary>
		/// <param name="name"></param>
		/// <param name="path"></param>
		/// <param name="resident"></param>
		/// <param name="stream"></param>
		/// <param name="blockload"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static uint LoadGuiResourceThum( int slot, string name, string path, bool resident, bool stream, bool blockload, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// Thumbnail slots are offset by 2, so slot 0 here becomes manager slot 2; this keeps
			// them apart from slots 0 and 1 used by LoadGuiResource and LoadGuiResource1, and with
			// slots from GetLoadGuiResourceThumEmptySlot the range is 2 to 6.
			return AssetBundleManager.Instance.loadResource( 2 + slot, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_Gui, resident, stream, blockload, callback );
		}

		public static uint UnloadGuiResourceThum( int slot, string name, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// Applies the same +2 offset, so pass the slot value that was given to
			// LoadGuiResourceThum, not the manager slot.
			return AssetBundleManager.Instance.unloadResource( 2 + slot, name, AssetBundleManager.AssetBundleType.AssetBundleType_Gui, callback );
		}

		public static uint LoadGuiResource( string name, string path, bool resident, bool stream, bool blockload, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// Uses manager slot 0; release it with UnloadGuiResource so the slot matches.
			return AssetBundleManager.Instance.loadResource( 0, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_Gui, resident, stream, blockload, callback );
		}

		public static uint LoadGuiResource1( string name, string path, bool resident, bool stream, bool blockload, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// Same as LoadGuiResource but on slot 1; release it with UnloadGuiResource1 so the
			// slot matches.
			return AssetBundleManager.Instance.loadResource( 1, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_Gui, resident, stream, blockload, callback );
		}

		public static uint UnloadGuiResource( string name, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			return AssetBundleManager.Instance.unloadResource( 0, name, AssetBundleManager.AssetBundleType.AssetBundleType_Gui, callback );
		}

		public static uint UnloadGuiResource1( string name, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			return AssetBundleManager.Instance.unloadResource( 1, name, AssetBundleManager.AssetBundleType.AssetBundleType_Gui, callback );
		}

		public static AssetBundleManager.assetBundleInfo GetGuiResource( string name )
		{
			return AssetBundleManager.Instance.guiLoader.getResource( name );
		}

		public static int GetGuiResourceCount()
		{
			return AssetBundleManager.Instance.guiLoader.getResourceCount();
		}

		/// <summary>
		/// エフェクトファイル読み込み
		/// </summary>
		/// <param name="name"></param>
		/// <param name="path"></param>
		/// <param name="resident"></param>
		/// <param name="stream"></param>
		/// <param name="blockload"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static uint LoadEffectResource( int slot, string name, string path, bool resident, bool stream, bool blockload, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// The slot here is chosen by the caller, while UnloadEffectResource always unloads
			// from slot 0.
			return AssetBundleManager.Instance.loadResource( slot, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_Effect, resident, stream, blockload, callback );
		}

		/// <summary>
		/// エフェクトファイル破棄
		/// </summary>
		/// <param name="name"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static uint UnloadEffectResource( string name, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			return AssetBundleManager.Instance.unloadResource( 0, name, AssetBundleManager.AssetBundleType.AssetBundleType_Effect, callback );
		}

		public static AssetBundleManager.assetBundleInfo GetEffectResource( string name )
		{
			return AssetBundleManager.Instance.effectLoader.getResource( name );
		}

		public static int GetEffectResourceCount()
		{
			return AssetBundleManager.Instance.effectLoader.getResourceCount();
		}

		/// <summary>
		/// 背景ファイル読み込み
		/// </summary>
		/// <param name="name"></param>
		/// <param name="path"></param>
		/// <param name="resident"></param>
		/// <param name="stream"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static uint LoadBgResource( string name, string path, bool resident, bool stream, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// Background loads use slot 0 with blockload fixed to false, the same as character
			// loads.
			return AssetBundleManager.Instance.loadResource( 0, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_Bg, resident, stream, false, callback );
		}

		/// <summary>
		/// 背景ファイル破棄
		/// </summary>
		/// <param name="name"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static uint UnloadBgResource( string name, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			return AssetBundleManager.Instance.unloadResource( 0, name, AssetBundleManager.AssetBundleType.AssetBundleType_Bg, callback );
		}

		public static AssetBundleManager.assetBundleInfo GetBgResource( string name )
		{
			return AssetBundleManager.Instance.bgLoader.getResource( name );
		}

		public static int GetBgResourceCount()
		{
			return AssetBundleManager.Instance.bgLoader.getResourceCount();
		}

		public static uint LoadSystemResource( int slot, string name, string path, bool resident = false, bool stream = false, bool blockload = false, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// When omitted, resident, stream and blockload all default to false.
			return AssetBundleManager.Instance.loadResource( slot, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_System, resident, stream, blockload, callback );
		}

		public static uint UnloadSystemResource( int slot, string name, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			return AssetBundleManager.Instance.unloadResource( slot, name, AssetBundleManager.AssetBundleType.AssetBundleType_System, callback );
		}

		public static uint RenameSystemResource( int slot, string name, string toName, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			// Forwards a rename of a System resource in the given slot from name to toName; the
			// manager carries it out.
			return AssetBundleManager.Instance.renameResource( slot, name, toName, AssetBundleManager.AssetBundleType.AssetBundleType_System, callback );
		}

		public static AssetBundleManager.assetBundleInfo GetSystemResource( string name )
		{
			return AssetBundleManager.Instance.systemLoader.getResource( name );
		}

		public static int GetSystemResourceCount()
		{
			return AssetBundleManager.Instance.systemLoader.getResourceCount();
		}

		public static uint LoadSystemTextResource( int slot, string name, string path, bool resident = false, bool stream = false )
		{
			// Composes the path from path, name and the current language, for example path "Menu",
			// name "title" and language "en" give "Text/Menu/title__en", and registers
			// GuiManager.LoadTextResource as the load callback.
			return AssetBundleManager.Instance.loadResource( slot, name, "Text/" + path + "/" + name + "__" + Ixrelin.App.Api.GetLang(), AssetBundleManager.AssetBundleType.AssetBundleType_System, resident, stream, false, Ixrelin.Gui.GuiManager.LoadTextResource );
		}

		public static uint LoadSystemTextResourceBinary( int slot, string name, string path, bool resident, byte[] binary )
		{
			// Uses path as given, without the Text/ prefix or language suffix, yet registers the
			// same GuiManager.LoadTextResource callback as LoadSystemTextResource.
			return AssetBundleManager.Instance.loadResourceBinary( slot, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_System, resident, binary, Ixrelin.Gui.GuiManager.LoadTextResource );
		}

		public static uint UnloadSystemTextResource( int slot, string name )
		{
			// Serves both text load methods by passing GuiManager.UnLoadTextResource as the
			// callback, with the type fixed to System.
			return AssetBundleManager.Instance.unloadResource( slot, name, AssetBundleManager.AssetBundleType.AssetBundleType_System, Ixrelin.Gui.GuiManager.UnLoadTextResource );
		}

		public static string GetSystemTextResourcePath( string name, string path )
		{
			// Builds the same string that LoadSystemTextResource passes to the manager; changing
			// the format in one place and not the other would make the two disagree.
			return "Text/" + path + "/" + name + "__" + Ixrelin.App.Api.GetLang();
		}

		public static uint LoadSoundResource( string name, string path, bool resident, bool stream, bool blockload, AssetBundleManager.LoadCommandCallBack callback )
		{
			// Unlike the other load methods, callback has no default value, so callers must pass
			// one, even if it is null.
			return AssetBundleManager.Instance.loadResource( 0, name, path, AssetBundleManager.AssetBundleType.AssetBundleType_Sound, resident, stream, blockload, callback );
		}

		public static uint UnloadSoundResource( string name, AssetBundleManager.LoadCommandCallBack callback = null )
		{
			return AssetBundleManager.Instance.unloadResource( 0, name, AssetBundleManager.AssetBundleType.AssetBundleType_Sound, callback );
		}

		public static AssetBundleManager.assetBundleInfo GetSoundResource( string name )
		{
			return AssetBundleManager.Instance.soundLoader.getResource( name );
		}

		public static int GetSoundResourceCount()
		{
			return AssetBundleManager.Instance.soundLoader.getResourceCount();
		}

		/// <summary>
		/// Reference loads go through AssetBundleCreater.Instance by resource name only, with no
		/// slot or type.
		/// </summary>
		public static void LoadReference( string resourceName )
		{
			AssetBundleCreater.Instance.Load( resourceName );
		}

		public static void UnloadReference( string resourceName )
		{
			AssetBundleCreater.Instance.Unload( resourceName );
		}

		/// <summary>
		/// Reports the creator's load-finished state for the same resource name that was given to
		/// LoadReference.
		/// </summary>
		public static bool IsLoadEndReference( string resourceName )
		{
			return AssetBundleCreater.Instance.IsLoadEnd( resourceName );
		}

		/// <summary>
		/// Requests every resource a UnitSheet2 record depends on, then the spec itself; it is
		/// called recursively for the side entries in GetText07 and GetText09.
		/// </summary>
		public static uint LoadCharaSpec( string name )
		{
			// When UnitSheet2 has no record for name, the method returns 0 and loads nothing.
			var param = Ixrelin.DataSheet.UnitSheet2.Find( name );
			if( param != null ){
				// The motion block runs only when GetText02 is non-empty; the body, effect, sound
				// and side loads below run either way.
				if( param.GetText02().Length > 0 ){
					var tmpLoad = new List<string>();
					{
						//必須情報
						var category = Loader.Api.GetCategoryChar2Path( param.GetText02()[ 3 ] );
						// With GetText02 "abcX1" and category C, motFolder is "Mot/C/abcX1/abcX1";
						// each part below then appends "_" plus its own name to it.
						var motFolder = "Mot/" + category + "/" + param.GetText02() + "/" + param.GetText02();
						var faicalFolder = "Facial/" + category + "/" + param.GetText02() + "/" + param.GetText02();

						// Each non-empty part from GetText03 to GetText06 loads a resident motion
						// bundle plus a non-resident _mcc bundle that carries the
						// MccCollection.deleteAddMccPack callback, and the part is recorded in
						// tmpLoad for the ctrl name.
						if( param.GetText03() != string.Empty ){
							tmpLoad.Add( param.GetText03() );
							LoadChrResource( param.GetText02() + "_" + param.GetText03(), motFolder + "_" + param.GetText03(), true, false );
							LoadChrResource( param.GetText02() + "_" + param.GetText03() + "_mcc", motFolder + "_" + param.GetText03() + "_mcc", false, false, Ixrelin.Motion.MccCollection.deleteAddMccPack );
						}
						if( param.GetText04() != string.Empty ){
							tmpLoad.Add( param.GetText04() );
							LoadChrResource( param.GetText02() + "_" + param.GetText04(), motFolder + "_" + param.GetText04(), true, false );
							LoadChrResource( param.GetText02() + "_" + param.GetText04() + "_mcc", motFolder + "_" + param.GetText04() + "_mcc", false, false, Ixrelin.Motion.MccCollection.deleteAddMccPack );
						}
						if( param.GetText05() != string.Empty ){
							tmpLoad.Add( param.GetText05() );
							LoadChrResource( param.GetText02() + "_" + param.GetText05(), motFolder + "_" + param.GetText05(), true, false );
							LoadChrResource( param.GetText02() + "_" + param.GetText05() + "_mcc", motFolder + "_" + param.GetText05() + "_mcc", false, false, Ixrelin.Motion.MccCollection.deleteAddMccPack );
						}
						if( param.GetText06() != string.Empty ){
							tmpLoad.Add( param.GetText06() );
							LoadChrResource( param.GetText02() + "_" + param.GetText06(), motFolder + "_" + param.GetText06(), true, false );
							LoadChrResource( param.GetText02() + "_" + param.GetText06() + "_mcc", motFolder + "_" + param.GetText06() + "_mcc", false, false, Ixrelin.Motion.MccCollection.deleteAddMccPack );
						}

						{
							// The parts are sorted and joined with "_", so parts "b" and "a" give
							// "a_b_ctrl" whatever their field order; with no parts the result is
							// just "_ctrl", and the resource name becomes GetText02 + "__ctrl".
							tmpLoad.Sort();
							string ctrl = "";
							for( int i = 0; i < tmpLoad.Count; i++ ){
								if( i != 0 )
									ctrl += "_";
								ctrl += tmpLoad[ i ];
							}
							ctrl += "_ctrl";
							LoadChrResource( param.GetText02() + "_" + ctrl, motFolder + "_" + ctrl, true, false );
						}
						// The _info and _faical bundles are loaded resident, and only when
						// GetText02 is non-empty.
						LoadChrResource( param.GetText02() + "_info", motFolder + "_info", true, false );
						LoadChrResource( param.GetText02() + "_faical", faicalFolder + "_faical", true, false );
					}
				}

				//その他情報
				var parmcategory = Loader.Api.GetCategoryChar2Path( param.GetText01()[ 0 ] );
				var mtFolder = "Chr/" + parmcategory + "/" + param.GetText01() + "/" + param.GetText01() + "_textures";
				// The _textures bundle is loaded resident under the name GetText01 + "_t", before
				// the non-resident main bundle that is named GetText01 alone.
				LoadChrResource( param.GetText01() + "_t", mtFolder, true, false );
				var parmFolder = "Chr/" + parmcategory + "/" + param.GetText01() + "/" + param.GetText01();
				LoadChrResource( param.GetText01(), parmFolder, false, false );

				//キャラ演出
				Ixrelin.Effect.Api.LoadChrResource( param.GetText11() );

				//アクション用エフェクト/SE
				//エフェクト抽出
				List<string> effList = new List<string>();
				List<string> seList = new List<string>();
				// There are twelve action names; empty ones are skipped, and names that
				// RecordSheet18 does not find are ignored.
				string[] actionList = {
				param.GetText12(),param.GetText13(),param.GetText14(),param.GetText15(),param.GetText16(),
				param.GetText17(),param.GetText18(),param.GetText19(),param.GetText20(),param.GetText21(),
				param.GetText22(),param.GetText23() ,
				};
				foreach( var aLine in actionList ){
					if( aLine != string.Empty ){
						var act = Ixrelin.DataSheet.RecordSheet18.Find( aLine );
						if( act != null ){
							// TextValue02 to 04 feed the effect list and TextValue05 to 07 feed
							// the sound list; the Contains check keeps each name once across all
							// actions, so an effect shared by several actions is requested only
							// once.
							if( act.GetTextValue02() != string.Empty && effList.Contains( act.GetTextValue02() ) == false ){
								effList.Add( act.GetTextValue02() );
							}
							if( act.GetTextValue03() != string.Empty && effList.Contains( act.GetTextValue03() ) == false ){
								effList.Add( act.GetTextValue03() );
							}
							if( act.GetTextValue04() != string.Empty && effList.Contains( act.GetTextValue04() ) == false ){
								effList.Add( act.GetTextValue04() );
							}
							if( act.GetTextValue05() != string.Empty && seList.Contains( act.GetTextValue05() ) == false ){
								seList.Add( act.GetTextValue05() );
							}
							if( act.GetTextValue06() != string.Empty && seList.Contains( act.GetTextValue06() ) == false ){
								seList.Add( act.GetTextValue06() );
							}
							if( act.GetTextValue07() != string.Empty && seList.Contains( act.GetTextValue07() ) == false ){
								seList.Add( act.GetTextValue07() );
							}
						}
					}
				}

				//ロード
				for( int aLine = 0; aLine < effList.Count; aLine++ ){
					// Effects are requested in first-seen order, followed by the action sounds.
					Ixrelin.Effect.Api.LoadAbilityResource( effList[ aLine ] );
				}
				for( int aLine = 0; aLine < seList.Count; aLine++ ){
					Ixrelin.Sound.Api.LoadAbilityResource( seList[ aLine ] );
				}

				//SEロード
				Ixrelin.Sound.Api.LoadChrResource( param.GetText24() );
				// Three voice sets from GetText26 to GetText28 are loaded, and then the footstep
				// set from GetText25.
				Ixrelin.Sound.Api.LoadChrVoiceResource( param.GetText26() );
				Ixrelin.Sound.Api.LoadChrVoiceResource( param.GetText27() );
				Ixrelin.Sound.Api.LoadChrVoiceResource( param.GetText28() );
				Ixrelin.Sound.Api.LoadFootStepResource( param.GetText25() );

				//機体
				string[] sideLoad = {
					param.GetText07(), param.GetText09()
				};
				// GetText07 and GetText09 name further specs that are loaded through this same
				// method, so their own dependencies and side entries are followed too and their
				// results are discarded; the spec for name is requested last, on slot 0 with an
				// empty path.
				foreach( var aSideID in sideLoad ){
					if( aSideID.Length > 0 ){
						LoadCharaSpec( aSideID );
					}
				}

				//スペックファイルロード
				return AssetBundleManager.Instance.loadResource( 0, name, string.Empty, AssetBundleManager.AssetBundleType.AssetBundleType_Spec, false, false, false );
			}
			// Reached only when the record is missing; a found record returns the manager's result
			// for the spec load instead.
			return 0;
		}

		/// <summary>
		/// Releases what LoadCharaSpec requested for the same record, working entirely by name and
		/// following the same order of groups.
		/// </summary>
		public static uint UnLoadCharaSpec( string name )
		{
			var param = Ixrelin.DataSheet.UnitSheet2.Find( name );
			if( param != null ){
				if( param.GetText02().Length > 0 ){
					// Rebuilds the same part list so the sorted _ctrl name matches the one that
					// was loaded; no folder paths are needed because unloading goes by name.
					var tmpLoad = new List<string>();
					{
						//必須情報
						if( param.GetText03() != string.Empty ){
							tmpLoad.Add( param.GetText03() );
							UnloadChrResource( param.GetText02() + "_" + param.GetText03() );
							// The _mcc unload passes MccCollection.deleteRemoveMccPack, the
							// counterpart of the add callback that was used when loading.
							UnloadChrResource( param.GetText02() + "_" + param.GetText03() + "_mcc", Ixrelin.Motion.MccCollection.deleteRemoveMccPack );
						}
						if( param.GetText04() != string.Empty ){
							tmpLoad.Add( param.GetText04() );
							UnloadChrResource( param.GetText02() + "_" + param.GetText04() );
							UnloadChrResource( param.GetText02() + "_" + param.GetText04() + "_mcc", Ixrelin.Motion.MccCollection.deleteRemoveMccPack );
						}
						if( param.GetText05() != string.Empty ){
							tmpLoad.Add( param.GetText05() );
							UnloadChrResource( param.GetText02() + "_" + param.GetText05() );
							UnloadChrResource( param.GetText02() + "_" + param.GetText05() + "_mcc", Ixrelin.Motion.MccCollection.deleteRemoveMccPack );
						}
						if( param.GetText06() != string.Empty ){
							tmpLoad.Add( param.GetText06() );
							UnloadChrResource( param.GetText02() + "_" + param.GetText06() );
							UnloadChrResource( param.GetText02() + "_" + param.GetText06() + "_mcc", Ixrelin.Motion.MccCollection.deleteRemoveMccPack );
						}

						{
							tmpLoad.Sort();
							string ctrl = "";
							for( int i = 0; i < tmpLoad.Count; i++ ){
								if( i != 0 )
									ctrl += "_";
								ctrl += tmpLoad[ i ];
							}
							ctrl += "_ctrl";
							UnloadChrResource( param.GetText02() + "_" + ctrl );
						}
						UnloadChrResource( param.GetText02() + "_info" );
						UnloadChrResource( param.GetText02() + "_faical" );
					}
				}

				//その他情報
				UnloadChrResource( param.GetText01() );
				// The main bundle is released before its _t texture bundle, the reverse of the
				// order in which they were loaded.
				UnloadChrResource( param.GetText01() + "_t" );

				//キャラ演出
				Ixrelin.Effect.Api.UnLoadChrResource( param.GetText11() );

				//アクション用エフェクト/SE
				//エフェクト抽出
				List<string> effList = new List<string>();
				List<string> seList = new List<string>();
				// The effect and sound names are collected again from the same twelve actions and
				// RecordSheet18, so they match what was loaded as long as the sheets are
				// unchanged.
				string[] actionList = {
				param.GetText12(),param.GetText13(),param.GetText14(),param.GetText15(),param.GetText16(),
				param.GetText17(),param.GetText18(),param.GetText19(),param.GetText20(),param.GetText21(),
				param.GetText22(),param.GetText23() ,
				};
				foreach( var aLine in actionList ){
					if( aLine != string.Empty ){
						var act = Ixrelin.DataSheet.RecordSheet18.Find( aLine );
						if( act != null ){
							if( act.GetTextValue02() != string.Empty && effList.Contains( act.GetTextValue02() ) == false ){
								effList.Add( act.GetTextValue02() );
							}
							if( act.GetTextValue03() != string.Empty && effList.Contains( act.GetTextValue03() ) == false ){
								effList.Add( act.GetTextValue03() );
							}
							if( act.GetTextValue04() != string.Empty && effList.Contains( act.GetTextValue04() ) == false ){
								effList.Add( act.GetTextValue04() );
							}
							if( act.GetTextValue05() != string.Empty && seList.Contains( act.GetTextValue05() ) == false ){
								seList.Add( act.GetTextValue05() );
							}
							if( act.GetTextValue06() != string.Empty && seList.Contains( act.GetTextValue06() ) == false ){
								seList.Add( act.GetTextValue06() );
							}
							if( act.GetTextValue07() != string.Empty && seList.Contains( act.GetTextValue07() ) == false ){
								seList.Add( act.GetTextValue07() );
							}
						}
					}
				}

				//破棄
				for( int aLine = 0; aLine < effList.Count; aLine++ ){
					Ixrelin.Effect.Api.UnLoadAbilityResource( effList[ aLine ] );
				}
				for( int aLine = 0; aLine < seList.Count; aLine++ ){
					Ixrelin.Sound.Api.UnLoadAbilityResource( seList[ aLine ] );
				}

				//SE破棄
				Ixrelin.Sound.Api.UnLoadChrResource( param.GetText24() );
				Ixrelin.Sound.Api.UnLoadChrVoiceResource( param.GetText26() );
				Ixrelin.Sound.Api.UnLoadChrVoiceResource( param.GetText27() );
				Ixrelin.Sound.Api.UnLoadChrVoiceResource( param.GetText28() );
				Ixrelin.Sound.Api.UnLoadFootStepResource( param.GetText25() );

				//機体
				string[] sideLoad = {
					param.GetText07(), param.GetText09()
				};
				// Side specs are released recursively before the spec itself, which is unloaded
				// last with the Spec type on slot 0.
				foreach( var aSideID in sideLoad ){
					if( aSideID.Length > 0 ){
						//機体情報破棄
						UnLoadCharaSpec( aSideID );
					}
				}

				//スペックファイル破棄
				return AssetBundleManager.Instance.unloadResource( 0, name, AssetBundleManager.AssetBundleType.AssetBundleType_Spec );
			}
			// Returns 0 when UnitSheet2 has no record, in which case nothing is unloaded.
			return 0;
		}

		//************************************************
		//格納スペック数取得
		//************************************************
		public static bool IsExistSpecResource( string name )
		{
			// True when specLoader holds an entry for name; unlike LoadCharaSpec, UnitSheet2 is
			// not consulted.
			return AssetBundleManager.Instance.specLoader.getResource( name ) != null ? true : false;
		}

		public static int GetSpecResourceCount()
		{
			return AssetBundleManager.Instance.specLoader.getResourceCount();
		}

		/// <summary>
		/// Switches the active character set to name, releasing specs that only the old set used
		/// and loading specs that only the new set uses.
		/// </summary>
		public static uint LoadCharaSet( string name )
		{
			var newCharaSet = Ixrelin.DataSheet.DetailSheet.Find( name );
			// An unknown set name returns 0 and leaves charaSet and every loaded spec untouched.
			if( newCharaSet == null ){
				return 0;
			}

			// nextLoad collects the spec names of the new set, while unload collects names from
			// the current set that must be dropped.
			List<string> nextLoad = new List<string>();
			List<string> unload = new List<string>();

			//リストアップ
			if( newCharaSet.GetSubtitle() != string.Empty ) nextLoad.Add( newCharaSet.GetSubtitle() );
			// Twenty fields are read in a fixed order; empty ones are skipped, and duplicate names
			// are kept.
			if( newCharaSet.GetSummary() != string.Empty ) nextLoad.Add( newCharaSet.GetSummary() );
			if( newCharaSet.GetBody() != string.Empty ) nextLoad.Add( newCharaSet.GetBody() );
			if( newCharaSet.GetFooter() != string.Empty ) nextLoad.Add( newCharaSet.GetFooter() );
			if( newCharaSet.GetHeader() != string.Empty ) nextLoad.Add( newCharaSet.GetHeader() );
			if( newCharaSet.GetPrompt() != string.Empty ) nextLoad.Add( newCharaSet.GetPrompt() );
			if( newCharaSet.GetReward() != string.Empty ) nextLoad.Add( newCharaSet.GetReward() );
			if( newCharaSet.GetCondition() != string.Empty ) nextLoad.Add( newCharaSet.GetCondition() );
			if( newCharaSet.GetTrigger() != string.Empty ) nextLoad.Add( newCharaSet.GetTrigger() );
			if( newCharaSet.GetTarget() != string.Empty ) nextLoad.Add( newCharaSet.GetTarget() );
			if( newCharaSet.GetSource() != string.Empty ) nextLoad.Add( newCharaSet.GetSource() );
			if( newCharaSet.GetResult() != string.Empty ) nextLoad.Add( newCharaSet.GetResult() );
			if( newCharaSet.GetMessage() != string.Empty ) nextLoad.Add( newCharaSet.GetMessage() );
			if( newCharaSet.GetAlert() != string.Empty ) nextLoad.Add( newCharaSet.GetAlert() );
			if( newCharaSet.GetNotice() != string.Empty ) nextLoad.Add( newCharaSet.GetNotice() );
			if( newCharaSet.GetTip() != string.Empty ) nextLoad.Add( newCharaSet.GetTip() );
			if( newCharaSet.GetCaption() != string.Empty ) nextLoad.Add( newCharaSet.GetCaption() );
			if( newCharaSet.GetAlias() != string.Empty ) nextLoad.Add( newCharaSet.GetAlias() );
			if( newCharaSet.GetExtra() != string.Empty ) nextLoad.Add( newCharaSet.GetExtra() );
			if( newCharaSet.GetRemark() != string.Empty ) nextLoad.Add( newCharaSet.GetRemark() );

			//消すものリストアップ
			if( AssetBundleManager.Instance.charaSet != string.Empty ){
				//既にロードしているものと比較
				var currentSet = Ixrelin.DataSheet.DetailSheet.Find( AssetBundleManager.Instance.charaSet );

				// The current set is listed from the same twenty fields, so both lists are
				// compared by field value.
				List<string> currentLoad = new List<string>();
				if( currentSet.GetSubtitle() != string.Empty ) currentLoad.Add( currentSet.GetSubtitle() );
				if( currentSet.GetSummary() != string.Empty ) currentLoad.Add( currentSet.GetSummary() );
				if( currentSet.GetBody() != string.Empty ) currentLoad.Add( currentSet.GetBody() );
				if( currentSet.GetFooter() != string.Empty ) currentLoad.Add( currentSet.GetFooter() );
				if( currentSet.GetHeader() != string.Empty ) currentLoad.Add( currentSet.GetHeader() );
				if( currentSet.GetPrompt() != string.Empty ) currentLoad.Add( currentSet.GetPrompt() );
				if( currentSet.GetReward() != string.Empty ) currentLoad.Add( currentSet.GetReward() );
				if( currentSet.GetCondition() != string.Empty ) currentLoad.Add( currentSet.GetCondition() );
				if( currentSet.GetTrigger() != string.Empty ) currentLoad.Add( currentSet.GetTrigger() );
				if( currentSet.GetTarget() != string.Empty ) currentLoad.Add( currentSet.GetTarget() );
				if( currentSet.GetSource() != string.Empty ) currentLoad.Add( currentSet.GetSource() );
				if( currentSet.GetResult() != string.Empty ) currentLoad.Add( currentSet.GetResult() );
				if( currentSet.GetMessage() != string.Empty ) currentLoad.Add( currentSet.GetMessage() );
				if( currentSet.GetAlert() != string.Empty ) currentLoad.Add( currentSet.GetAlert() );
				if( currentSet.GetNotice() != string.Empty ) currentLoad.Add( currentSet.GetNotice() );
				if( currentSet.GetTip() != string.Empty ) currentLoad.Add( currentSet.GetTip() );
				if( currentSet.GetCaption() != string.Empty ) currentLoad.Add( currentSet.GetCaption() );
				if( currentSet.GetAlias() != string.Empty ) currentLoad.Add( currentSet.GetAlias() );
				if( currentSet.GetExtra() != string.Empty ) currentLoad.Add( currentSet.GetExtra() );
				if( currentSet.GetRemark() != string.Empty ) currentLoad.Add( currentSet.GetRemark() );

				//削除対象を確定
				foreach( var aCurrent in currentLoad ){
					// Names that appear in both sets are taken out of nextLoad and stay loaded;
					// with current A, B and new B, C, only A is unloaded and only C is loaded.
					// Remove deletes one copy, so a name listed twice in the new set is still
					// loaded once more.
					if( nextLoad.Contains( aCurrent ) ){
						nextLoad.Remove( aCurrent );
					}
					else{
						unload.Add( aCurrent );
					}
				}
			}

			//***********
			//実行
			//***********
			AssetBundleManager.Instance.charaSet = name;

			// ret keeps only the result of the last call and stays 0 when nothing is unloaded or
			// loaded; charaSet already holds the new name before any of these calls run.
			uint ret = 0;

			//不要分削除
			foreach( var aName in unload ){
				// Unloads run before loads, so specs dropped from the old set are released before
				// the new specs are requested.
				ret = UnLoadCharaSpec( aName );
			}

			//未ロード分ロード
			foreach( var aName in nextLoad ){
				ret = LoadCharaSpec( aName );
			}

			//終了
			return ret;
		}

		public static uint ClearCharaSet()
		{
			// When Find returns null for the stored name, the method returns 0 and leaves charaSet
			// as it is.
			var currentSet = Ixrelin.DataSheet.DetailSheet.Find( AssetBundleManager.Instance.charaSet );
			if( currentSet == null ){
				return 0;
			}

			//クリア
			AssetBundleManager.Instance.charaSet = string.Empty;

			// Lists the same twenty fields that LoadCharaSet reads, so the names it loaded for
			// this set are the ones unloaded here.
			List<string> currentLoad = new List<string>();
			if( currentSet.GetSubtitle() != string.Empty ) currentLoad.Add( currentSet.GetSubtitle() );
			if( currentSet.GetSummary() != string.Empty ) currentLoad.Add( currentSet.GetSummary() );
			if( currentSet.GetBody() != string.Empty ) currentLoad.Add( currentSet.GetBody() );
			if( currentSet.GetFooter() != string.Empty ) currentLoad.Add( currentSet.GetFooter() );
			if( currentSet.GetHeader() != string.Empty ) currentLoad.Add( currentSet.GetHeader() );
			if( currentSet.GetPrompt() != string.Empty ) currentLoad.Add( currentSet.GetPrompt() );
			if( currentSet.GetReward() != string.Empty ) currentLoad.Add( currentSet.GetReward() );
			if( currentSet.GetCondition() != string.Empty ) currentLoad.Add( currentSet.GetCondition() );
			if( currentSet.GetTrigger() != string.Empty ) currentLoad.Add( currentSet.GetTrigger() );
			if( currentSet.GetTarget() != string.Empty ) currentLoad.Add( currentSet.GetTarget() );
			if( currentSet.GetSource() != string.Empty ) currentLoad.Add( currentSet.GetSource() );
			if( currentSet.GetResult() != string.Empty ) currentLoad.Add( currentSet.GetResult() );
			if( currentSet.GetMessage() != string.Empty ) currentLoad.Add( currentSet.GetMessage() );
			if( currentSet.GetAlert() != string.Empty ) currentLoad.Add( currentSet.GetAlert() );
			if( currentSet.GetNotice() != string.Empty ) currentLoad.Add( currentSet.GetNotice() );
			if( currentSet.GetTip() != string.Empty ) currentLoad.Add( currentSet.GetTip() );
			if( currentSet.GetCaption() != string.Empty ) currentLoad.Add( currentSet.GetCaption() );
			if( currentSet.GetAlias() != string.Empty ) currentLoad.Add( currentSet.GetAlias() );
			if( currentSet.GetExtra() != string.Empty ) currentLoad.Add( currentSet.GetExtra() );
			if( currentSet.GetRemark() != string.Empty ) currentLoad.Add( currentSet.GetRemark() );

			uint ret = 0;

			//全破棄
			foreach( var aName in currentLoad ){
				// As in LoadCharaSet, only the result of the last unload is returned.
				ret = UnLoadCharaSpec( aName );
			}

			return ret;
		}

		public static string GetCategoryChar2Path( char c )
		{
			// Forwards the category lookup to the static AssetBundleCreater method, which the spec
			// loaders use to turn one character into a folder name.
			return AssetBundleCreater.GetCategoryChar2Path( c );
		}

		//***********************************************************
		//戦闘用ロード
		//***********************************************************
		public static void LoadCache( string id, LoadStack.Category category, string resourceName )
		{
			// Battle cache requests are keyed by id, category and resource name, and all are
			// handled by the manager's cacheManager.
			AssetBundleManager.Instance.cacheManager.Load( id, category, resourceName );
		}

		public static void UnloadCache( string id, LoadStack.Category category, string resourceName )
		{
			AssetBundleManager.Instance.cacheManager.Unload( id, category, resourceName );
		}

		public static void SetActionSequence( Ixrelin.Field.ActionInfo[] actionSequence )
		{
			// The action array is handed to the cache manager as given.
			AssetBundleManager.Instance.cacheManager.SetActionSequence( actionSequence );
		}

		public static void SetRebuild()
		{
			AssetBundleManager.Instance.cacheManager.SetRebuild();
		}

		public static void SetPreEndAction()
		{
			AssetBundleManager.Instance.cacheManager.SetPreEndAction();
		}

		//***********************************************************
		//アセット展開
		//***********************************************************
		public static void ThreadUnpackAssets( object tag )
		{
			// The signature matches ParameterizedThreadStart; if tag is not an UnpackAssetsInfo
			// the as cast yields null, and reading packRoot then throws a NullReferenceException.
			UnpackAssetsInfo data = tag as UnpackAssetsInfo;
			UnpackAssets( data.packRoot, data.packPath, data.unpackAssets );
		}
		public static void UnpackAssets( string packRoot, string packPath, List<string> unpackAssets )
		{
			// Runs the unpack on the calling thread; ThreadUnpackAssets is the variant that takes
			// a single object argument.
			AssetUnpacker.UnpackAssets( packRoot, packPath, unpackAssets );
		}
	}
}
