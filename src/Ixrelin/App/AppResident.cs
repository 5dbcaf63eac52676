using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Loader;
using Ixrelin.Battle;
using Ixrelin.Effect;
using Ixrelin.Field;
using Ixrelin.Gui;
using Ixrelin.Motion;
using Ixrelin.Network;
using Ixrelin.Sound;
using Ixrelin.Zone;

namespace Ixrelin.App
{
    /// <summary>
    /// 常駐用リソースまとめ
    /// </summary>
    public class ResidentResource {

        /// <summary>
        /// Each *Resource flag is set as soon as its load is requested, not when the load finishes,
        /// so a later LoadResidentResource call never requests the same pack again.
        /// </summary>
        bool	shaderResource;
		bool	bootMenuResource;
		bool	debugOutputResource;
        bool costBarResource;
        bool commandWindowResource;
		bool	debugMenuResource;
		bool	elementIdResource;
		bool	textResource;
		bool	fontResource;
		bool	guiResource;
		bool	vfxResource;
		bool	sndResource;
		bool	motResource;
		bool	dataSheetResource;
		bool	battleAiResource;
		bool	initStore;

		/// <summary>
		/// Each *Instance flag marks work in CreateResidentInstance as done, so repeated calls run
		/// each branch once.
		/// </summary>
		bool	debugOutputInstance;
        bool costBarInstance;
        bool commandWindowInstance;
		bool	debugMenuInstance;
		bool	dataSheetInstance;
		bool	guiInstance;
		
		bool	fontInstance;

        /// <summary>
        /// Load callback for the resident shader pack; it does nothing with the loaded object.
        /// </summary>
        static void SetupResidentShaderResource(string name, UnityEngine.Object instance, object tag) {
        }
        static void SetupElementIdDefinitionResource(string name, UnityEngine.Object instance, object tag) {
            // A wrong or missing object makes the cast null, Unity's bool conversion is then
            // false, and the existing singleton is kept.
            ExtensionElementIdDefinition temp = instance as ExtensionElementIdDefinition;
            if(temp) {
                ExtensionElementIdDefinition.Instance = temp;
            }
        }
		
        static void SetupBattleAiResource(string name, UnityEngine.Object instance, object tag) {
            BattleAiDataManager temp = instance as BattleAiDataManager;
            if(temp) {
                BattleAiDataManager.Instance = temp;
            }
        }
        /// <summary>
        /// Passes the pack's blend and group definitions to the motion system; an object of another
        /// type is ignored.
        /// </summary>
        static void SetupMotResidentResource(string name, UnityEngine.Object instance, object tag) {
            MotionResidentPack temp = instance as MotionResidentPack;
            if(temp) {
                Motion.Api.SetBlendDefinition(temp.motionBlendDefinition);
                Motion.Api.SetGroupDefinition(temp.motionGroupDefinition);
            }
        }
        public static void SetupDataSheetInstance() {
            Loader.Api.SetupAssetBundleCreater();
        }

        /// <summary>
        /// Outside asset-bundle mode every pack counts as available. In hash mode the lookup key is
        /// "Hash/" plus the MD5 of the path with a "/" after its first two characters; for example
        /// a hash starting "ab12" becomes "Hash/ab/12…". A pack is skipped only while that key
        /// appears in fileList.update_name.
        /// </summary>
        bool IsEnableResident(FileListInfo fileList,string path) {
            if(!Api.IsAssetBundleMode()) {
                return true;
             }
 			if(Api.IsAssetbundleHash()) {
                path="Hash/"+Api.GetMd5FromString(path).Insert(2, "/");
            }
            if(!fileList.update_name.ContainsKey(path)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// download=true is the reduced pass: it skips the battle AI, font, GUI, sound, store and
        /// Facebook steps. The other packs are still requested.
        /// </summary>
        public void LoadResidentResource(FileListInfo fileList,bool  download=false) {
             if(!fileList.success) {
                return;
            }
            // In asset-bundle mode nothing is loaded until IsMatchHttpUrl reports true.
            if(Api.IsAssetBundleMode() && !Api.IsMatchHttpUrl()) {
                return;
            }

			if(!shaderResource && IsEnableResident(fileList,"Shader/ResidentShader" + Api.GetShader())) {
                Loader.Api.LoadSystemResource(0, "ResidentShader", "Shader/ResidentShader" + Api.GetShader(), true, false, true, SetupResidentShaderResource);
				shaderResource=true;
				}
			// Every later pack depends on the shader pack. If its key is still listed in
			// update_name, the call stops here and a later call must retry.
			if(!shaderResource) {
				return;
				}

			if(!download && !battleAiResource && IsEnableResident(fileList,"Battle/AiPack")) {
                Loader.Api.LoadSystemResource(1, "BattleAiPack", "Battle/AiPack", true, false, true, SetupBattleAiResource);
				battleAiResource=true;
				}

			if(!motResource && IsEnableResident(fileList,"Mot/ResidentPack")) {
                Loader.Api.LoadSystemResource(1, "MotionResidentPack","Mot/ResidentPack", true, false, true, SetupMotResidentResource);
				motResource=true;
				}

			if(!download && !fontResource && IsEnableResident(fileList,Gui.Api.GetLoadResourcePath(GuiManager.ResourcePack.CinemaFontPack))) {
                Gui.Api.LoadResourceResident(GuiManager.ResourcePack.CinemaFontPack, false, false, true);
				fontResource=true;
				}

			// The GUI resident pack is requested only after the font pack, possibly on an earlier
			// call. It first waits on the "ResidentShader" system bundle.
			if(fontResource && !download && !guiResource && IsEnableResident(fileList,Gui.Api.GetLoadResourcePath(Gui.GuiManager.ResourcePack.ResidentPack))) {
                Ixrelin.Loader.Api.waitLoadResource(1, "ResidentShader", Ixrelin.Loader.AssetBundleManager.AssetBundleType.AssetBundleType_System);
                Gui.Api.LoadResourceResident(GuiManager.ResourcePack.ResidentPack, false, false, true);
				guiResource=true;
				}

			if(!vfxResource && IsEnableResident(fileList,EffectManager.Instance.GetResidentResourceName())) {
                EffectManager.Instance.LoadResidentResource();
				vfxResource=true;
				}

			if(!elementIdResource && IsEnableResident(fileList,"Chr/ElementIdDefinition")) {
                Ixrelin.Loader.Api.LoadSystemResource(0, "ElementIdDefinition", "Chr/ElementIdDefinition", true, false, true, SetupElementIdDefinitionResource);
				elementIdResource=true;
				}

			// Sound also needs ConsoleInfo to be set up; until then the flag stays false and a
			// later call retries.
			if(!download && !sndResource && ConsoleInfo.IsSetuped() && IsEnableResident(fileList,Sound.Api.GetResidentPackPath())) {
                Sound.Api.LoadResidentResource();
				sndResource=true;
				}

			// The data sheet step ignores the file list and runs on the first call that gets past
			// the shader check.
			if(!dataSheetResource) {
				SetupDataSheetInstance();
				dataSheetResource=true;
				}

			// The store starts only once resident data has been read. initStore is set before
			// StoreService.Start, so the store is not started twice even if the call below throws.
			// Each item id has "ixrelin" replaced by "mobius".
			if(!download && !initStore && DsFileListInfo.ds_resident != string.Empty) {
				initStore=true;
				StoreService.Start(new string[]
					{
						DataSheet.Api.GetResidentString("InGameItem01", string.Empty).Replace("ixrelin","mobius"),
						DataSheet.Api.GetResidentString("InGameItem02", string.Empty).Replace("ixrelin","mobius"),
						DataSheet.Api.GetResidentString("InGameItem03", string.Empty).Replace("ixrelin","mobius"),
						DataSheet.Api.GetResidentString("InGameItem04", string.Empty).Replace("ixrelin","mobius"),
						DataSheet.Api.GetResidentString("InGameItem05", string.Empty).Replace("ixrelin","mobius"),
						DataSheet.Api.GetResidentString("InGameItem06", string.Empty).Replace("ixrelin","mobius"),
					}
					, Api.IsDummyStore()
				);
				Network.Api.SetInitStoreService();
				}
			// Facebook init is retried on each non-download call until NetworkManager reports it
			// initialized.
			if (!download && !NetworkManager.IsFacebookInitialized)
			{
				NetworkManager.FacebookInit();
			}
        }
		public bool IsInitStore() {
			return initStore;
			}
        /// <summary>
        /// Run after LoadResidentResource. Each branch needs the matching resource flag, so a
        /// branch whose pack was never requested waits for a later call.
        /// </summary>
        public void CreateResidentInstance() {
			
			if(!fontInstance && fontResource) {
				
				// In safe mode it takes the GUI pack at index 5 of ResourcePackString and follows
				// g_RefLabel to its child Label3. It then destroys that UILabel's TrueType font
				// with allowDestroyingAssets set to true, which removes the font asset itself and
				// not just a reference to it.
				if(Api.IsSafeMode())
				{
					AssetBundleManager.assetBundleInfo prefab;
					prefab= Ixrelin.Loader.Api.GetGuiResource(GuiManager.ResourcePackString[5]);
					var resource_comp = (prefab.mainAsset as GameObject).GetComponent<PrefabResourceComponent>();
			        GameObject temp  = resource_comp.GetResource("g_RefLabel");
			        
			        GameObject label3 = temp.transform.FindChild("Label3").gameObject;
			        UILabel child_label3 = label3.GetComponent<UILabel>();
			
			        Font font = child_label3.trueTypeFont;
				 
					UnityEngine.Object.DestroyImmediate(font, true);
				}
				// Set in both modes, so the font step runs once whether or not anything was
				// destroyed.
				fontInstance=true;
				}

			// Turns card caching on. IsCreatedGuiInstance or IsReadyResidentInstance turn it off
			// once the card windows are built.
			if(!guiInstance && guiResource) {
				GuiManager.Instance._RegisterResidentResource();
                GuiManager.Instance.IsCreateCardCache = true;
				string path;
				// Each language-specific billboard path doubles as the load name. With GetLang()
				// returning "en" the first is
				// "BillBoard/en/Id_01102/Id_01102_BillBoard_gui__pack__en".
				path="BillBoard/"+Api.GetLang()+"/Id_01102/Id_01102_BillBoard_gui__pack__"+Api.GetLang();
                Gui.Api.LoadResource(path, path, false, false, false, true);
				path="BillBoard/"+Api.GetLang()+"/Id_01103/Id_01103_BillBoard_gui__pack__"+Api.GetLang();
                Gui.Api.LoadResource(path, path, false, false, false, true);
				guiInstance=true;
				}
			}
		/// <summary>
		/// Does the resident registration and cache flag without the font, billboard or once-only
		/// guards of CreateResidentInstance, so every call registers again.
		/// </summary>
		public static void CreateGuiInstance0() {
			GuiManager.Instance._RegisterResidentResource();
            GuiManager.Instance.IsCreateCardCache = true;
			}
		/// <summary>
		/// Each window is created only when GuiManager has no product of that type, so calling this
		/// again does not make duplicates. Creation finishes later, and IsCreatedGuiInstance polls
		/// for it.
		/// </summary>
		public static void CreateGuiInstance() {
			GuiSelectCardWindow selectCardWindow = GuiManager.Instance.GetProduct<GuiSelectCardWindow>();
            if (selectCardWindow == null) {
                Gui.Api.CreateSelectCard();
				}
			GuiCardDetailInfoMenu detailMenu = GuiManager.Instance.GetProduct<GuiCardDetailInfoMenu>();
            if (detailMenu == null) {
                Gui.Api.CreateCardDetail();
				}
			GuiSkillSheetMenu skillSheetMenu = GuiManager.Instance.GetProduct<GuiSkillSheetMenu>();
            if (skillSheetMenu == null) {
                Gui.Api.CreateSkillSheet();
				}
			GuiCutInMessage cutInMessage = GuiManager.Instance.GetProduct<GuiCutInMessage>();
            if (cutInMessage == null) {
                Gui.Api.CreateCutInMessage();
				}
            if (!Gui.Api.IsBattleMenuCreated()) {
                Gui.Api.CreateBattleMenu();
				}
			}
		/// <summary>
		/// Starts the raid battle menu only if it does not exist yet; poll IsCreatedRaidGuiInstance
		/// for completion.
		/// </summary>
		public static void CreateRaidGuiInstance() {
            if (!Gui.Api.IsRaidBattleMenuCreated()) {
                Gui.Api.CreateRaidBattleMenu();
                }
            }
		/// <summary>
		/// Builds the card deck window, passing true to CreateCardDeck, when none exists;
		/// IsCreatedGuiInstance2 polls it.
		/// </summary>
		public static void CreateGuiInstance2() {
			GuiCardDeck guiCardDeck = GuiManager.Instance.GetProduct<GuiCardDeck>();
            if (guiCardDeck == null) {
                Gui.Api.CreateCardDeck(true);
				}
			}
		/// <summary>
		/// Returns false until the select card, card detail and skill sheet windows exist with
		/// IsEnd set and the battle menu is created. Only on the first fully ready poll does it
		/// clear IsCreateCardCache.
		/// </summary>
		public static bool IsCreatedGuiInstance() {
			// NGUIの生成待ち
			GuiSelectCardWindow selectCardWindow = GuiManager.Instance.GetProduct<GuiSelectCardWindow>();
            if (selectCardWindow == null || !selectCardWindow.IsEnd) {
                return false;
				}
			// NGUIの生成待ち
			GuiCardDetailInfoMenu detailMenu = GuiManager.Instance.GetProduct<GuiCardDetailInfoMenu>();
            if (detailMenu == null || !detailMenu.IsEnd) {
                return false;
				}
			// NGUIの生成待ち
			GuiSkillSheetMenu skillSheetMenu = GuiManager.Instance.GetProduct<GuiSkillSheetMenu>();
            if (skillSheetMenu == null || !skillSheetMenu.IsEnd) {
                return false;
				}
			// NGUIの生成待ち
            if (!Gui.Api.IsBattleMenuCreated()) {
                return false;
				}
            GuiManager.Instance.IsCreateCardCache = false;
			return true;
			}
		/// <summary>
		/// True only once the card deck window exists and reports IsEnd.
		/// </summary>
		public static bool IsCreatedGuiInstance2() {
			// NGUIの生成待ち
			GuiCardDeck guiCardDeck = GuiManager.Instance.GetProduct<GuiCardDeck>();
            if (guiCardDeck == null || !guiCardDeck.IsEnd) {
                return false;
				}
			return true;
            }
        /// <summary>
        /// Mirrors IsRaidBattleMenuCreated so callers can poll the raid menu like the other
        /// windows.
        /// </summary>
        public static bool IsCreatedRaidGuiInstance() {
            if (!Gui.Api.IsRaidBattleMenuCreated()) {
                return false;
                }
            return true;
            }
        /// <summary>
        /// Returns true at once when the GUI pack was never requested or during a master boot.
        /// Otherwise it waits on the same three windows as IsCreatedGuiInstance, but not on the
        /// battle menu, and clears card caching when they are ready.
        /// </summary>
        public bool IsReadyResidentInstance() {
            if (guiResource && !Api.IsMasterBoot()) {
					// NGUIの生成待ち
					GuiSelectCardWindow selectCardWindow = GuiManager.Instance.GetProduct<GuiSelectCardWindow>();
		            if (selectCardWindow == null || !selectCardWindow.IsEnd) {
		                return false;
						}
                    // NGUIの生成待ち
                    GuiCardDetailInfoMenu detailMenu = GuiManager.Instance.GetProduct<GuiCardDetailInfoMenu>();
                    if (detailMenu == null || !detailMenu.IsEnd) {
                        return false;
                        }
                    // NGUIの生成待ち
                    GuiSkillSheetMenu skillSheetMenu = GuiManager.Instance.GetProduct<GuiSkillSheetMenu>();
                    if (skillSheetMenu == null || !skillSheetMenu.IsEnd) {
                        return false;
                        }
 
                    GuiManager.Instance.IsCreateCardCache = false;
                }
			return true;
			}
		}
    /// <summary>
    /// ゲームコマンドの管理部
    /// </summary>
    public class GameCommandManager {
        /// <summary>
        /// ゲームコマンド
        /// </summary>
        public class GameCommand:IDisposable{
            /// <summary>
            /// How the three tags are read depends on type; execCommnad casts them per case, and a
            /// wrong tag type throws when that command runs.
            /// </summary>
            public GameCommandType	type;
            public object	tag1,tag2,tag3;
            public GameCommand() {
                }
            public void Dispose() {
                }
            }
        /// <summary>
        /// ゲームコマンドのタイプ
        /// </summary>
        public enum GameCommandType {
            /// <summary>
            /// instance作成
            /// </summary>
            GameCommandType_CreateInstance,
            /// <summary>
            /// instance消去
            /// </summary>
            GameCommandType_RemoveInstance,
            /// <summary>
            /// zone
            /// </summary>
            GameCommandType_ZoneTrigger,
			/// <summary>
			/// フィールドコマンド
			/// </summary>
            GameCommandType_FieldCommand,
			/// <summary>
			/// アクタモード
			/// </summary>
            GameCommandType_ActorModeChange,
			/// <summary>
			/// エフェクトコマンド
			/// </summary>
            GameCommandType_EffectCommand,
			/// <summary>
			/// GUIコマンド
			/// </summary>
            GameCommandType_GuiCommand,
			}
		/// <summary>
		/// Selects which list in gameCommandQue a command joins. GameCommandQueType_MAX is the
		/// count, 4, and is not a queue itself.
		/// </summary>
		public enum GameCommandQueType {
            GameCommandQueType_Update,
            GameCommandQueType_UpdateEnd,
            GameCommandQueType_LateUpdate,
            GameCommandQueType_LateUpdateEnd,
            GameCommandQueType_MAX,
		}
        /// <summary>
        /// ゲームコマンドキュー
        /// </summary>
        List<GameCommand>[]	gameCommandQue	 = new List<GameCommand>[(int)GameCommandQueType.GameCommandQueType_MAX];

        /// <summary>
        /// Held by addGameCommandThreadSafe and execCommnad. addGameCommand does not take it.
        /// </summary>
        System.Threading.Mutex mutex=new System.Threading.Mutex();

        /// <summary>
        /// Fills every slot so no queue is null when a command is added or run.
        /// </summary>
        public GameCommandManager() {
            for(int i=0;i < (int)GameCommandQueType.GameCommandQueType_MAX;i++) {
                gameCommandQue[i]=new List<GameCommand>();
                }
            }
        /// <summary>
        /// Created when the class is first used; commands are normally queued through this shared
        /// instance.
        /// </summary>
        public static GameCommandManager Instance=new GameCommandManager();

        /// <summary>
        /// Appends without the mutex, so it is for the thread that also runs execCommnad. Adding to
        /// a queue while that queue runs lets the new command run in the same pass.
        /// </summary>
        public void addGameCommand(GameCommandQueType que,GameCommandType	type,object tag1,object tag2,object tag3) {
            GameCommand	temp=new GameCommand();

		    temp.type=type;
            temp.tag1=tag1;
            temp.tag2=tag2;
            temp.tag3=tag3;
            gameCommandQue[(int)que].Add(temp);
            }
        /// <summary>
        /// Same as addGameCommand but waits for the mutex, so a command from another thread never
        /// joins a list while execCommnad is walking it.
        /// </summary>
        public void addGameCommandThreadSafe(GameCommandQueType que,GameCommandType	type,object tag1,object tag2,object tag3) {
            GameCommand	temp=new GameCommand();

		    temp.type=type;
            temp.tag1=tag1;
            temp.tag2=tag2;
            temp.tag3=tag3;

			mutex.WaitOne();
            gameCommandQue[(int)que].Add(temp);
			mutex.ReleaseMutex();
            }

        /// <summary>
        /// Runs one queue in insertion order and then empties it. Count is read on each pass of the
        /// loop, so commands added to this queue during execution, from this thread, also run
        /// before Clear. If a command throws, the finally still releases the mutex but Clear is
        /// skipped, so the whole list stays queued, including commands that already ran.
        /// </summary>
        public void execCommnad(GameCommandQueType que) {
            mutex.WaitOne();
            try {
            for(int i=0;i < gameCommandQue[(int)que].Count;i++) {
                GameCommand	temp=gameCommandQue[(int)que][i];
                switch(temp.type) {
                    case GameCommandType.GameCommandType_CreateInstance:
                        GameInstanceManager.Instance.CreateInstance((GameInstanceManager.InstacneType)temp.tag1,temp.tag2 as string,temp.tag3);
                        break;
                    case GameCommandType.GameCommandType_RemoveInstance:
                        GameInstanceManager.Instance.RemoveInstance((GameInstanceManager.InstacneType)temp.tag1,temp.tag2 as string,temp.tag3);
                        break;
                    case GameCommandType.GameCommandType_ZoneTrigger:
                        // tag1 is the trigger, tag2 a string argument and tag3 a boxed uint task
                        // id. That id is removed only when SendTrigger reports that the trigger
                        // was accepted.
                        if(ZoneStateMachine.Instance.SendTrigger((ZoneStateMachine.ZoneTrigger)temp.tag1,(string)temp.tag2)) {
							Api.RemoveTaskId((uint)temp.tag3);
							}
                        break;
                    case GameCommandType.GameCommandType_FieldCommand:
						// tag1 must be a FieldCommandHeader carrying the character and command;
						// tag2 and tag3 are passed on unchanged.
						FieldCommandHeader temp2=temp.tag1 as FieldCommandHeader;
                        FieldCommand.ExecCommand(temp2.character,temp2.command,temp.tag2,temp.tag3);
                        break;
                    case GameCommandType.GameCommandType_ActorModeChange: {
							// tag1 names the actor. If no actor has that name, the command is
							// dropped; tag2 must be a boxed int holding the ActorMode value.
							AppActor appActor = Api.FindAppActor((string)temp.tag1);
							if (appActor != null) {
								appActor.ChangeMode((ActorMode)((int)(temp.tag2)));
							}
						}
                        break;
                    case GameCommandType.GameCommandType_EffectCommand:
                        // The effect and GUI cases unbox tag1 as int before casting to Kind, so
                        // tag1 must be a boxed int and not a boxed enum, or the unbox throws.
                        EffectManager.Instance.ExecCommand((EffectCommand.Kind)((int)temp.tag1),temp.tag2,temp.tag3);
                        break;
                    case GameCommandType.GameCommandType_GuiCommand:
                        GuiManager.Instance.ExecCommand((GuiCommand.Kind)((int)temp.tag1),temp.tag2,temp.tag3);
                        break;
                    }
                temp.Dispose();
                }
            gameCommandQue[(int)que].Clear();
            } finally {
                mutex.ReleaseMutex();
            }
            }
        /// <summary>
        /// Builds one line per queued command across all queues, each field followed by "/" and
        /// null tags left out. For example, a GUI command with tag1 3 and no other tags in the
        /// Update queue gives "GameCommandQueType_Update/GameCommandType_GuiCommand/3/".
        /// </summary>
        public string[]	GetDebugString() {
			List<string>	retrun_temp=new List<string>();
            for(int i=0;i < gameCommandQue.Length;i++) {
				GameCommandQueType	temp2=(GameCommandQueType)i;
                for(int j=0;j < gameCommandQue[i].Count;j++) {
                    string	temp="";
					temp+=temp2.ToString()+"/";
                    temp+=gameCommandQue[i][j].type.ToString()+"/";
                    if(gameCommandQue[i][j].tag1!=null) {
                        temp+=gameCommandQue[i][j].tag1.ToString()+"/";
                        }
                    if(gameCommandQue[i][j].tag2!=null) {
                        temp+=gameCommandQue[i][j].tag2.ToString()+"/";
                        }
                    if(gameCommandQue[i][j].tag3!=null) {
                        temp+=gameCommandQue[i][j].tag3.ToString()+"/";
                        }
                    retrun_temp.Add(temp);
                    }
                }
			return	retrun_temp.ToArray();
            }
        }


}
