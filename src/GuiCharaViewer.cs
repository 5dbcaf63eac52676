/*
 * Drives a menu character viewer as a per-frame state machine. Create builds the GameObject with a
 * touch component, a full-screen collision mask and a menu-layer camera. Update then walks the
 * statuses from loading the background and character, through Idle, to unloading. Callers queue
 * work through SetLoadChara, IsWeaponOnly and Delete, which only set fields; Update acts on them
 * while Idle by running the replace or delete sequence. Drag and zoom events from the touch
 * component go to the GuiMayaCamera, which Idle also updates every frame, and IsUnLoaded reports
 * when teardown has reached End.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiCharaViewer : MonoBehaviour, GuiTouchEventComponent.IDragEvent
{
    /// <summary>
    /// Name under which Create registers the camera and DeleteInstance removes it, so both must use
    /// this same string.
    /// </summary>
    private const string camera_name = "menu_camera";   //!<カメラ名称

    /// <summary>
    /// 状態
    /// </summary>
    public enum Status : int
    {
        /// <summary>
        /// Default value of m_Status, so a new component starts here and its first Update begins
        /// loading.
        /// </summary>
        Init = 0,           //初期化
        WaitShow,           //表示待ち

        Idle,               //待機
        WaitLoadResource,   //リソースのロード待機
        Delete,             //削除
        DeleteInstance,     //インスタンス削除
        WaitUnLoadResource, //リソースのアンロード待機
        
        /// <summary>
        /// These states run in order from Idle and return to Idle, each waiting for the menu player
        /// status to become none before moving on.
        /// </summary>
        ReplaceChara_Start,         //キャラの置き換え開始
        ReplaceChara_WaitDelete,    //キャラの置き換え待ち(削除完了)
        ReplaceChara_WaitLoad,      //キャラの置き換え待ち(リソースロード完了)
        ReplaceChara_WaitCreate,    //キャラの置き換え待ち(リソースクリエイト完了)

        /// <summary>
        /// Terminal state: no case handles it, so Update does nothing further and IsUnLoaded
        /// returns true.
        /// </summary>
        End,                //終了
    }
    /// <summary>
    /// Resource name loaded in Init, instantiated as the background actor and later removed and
    /// unloaded during teardown; SetUpFairy overwrites it.
    /// </summary>
    public string m_BgName = string.Empty;              //!<BGオブジェクト名称
    /// <summary>
    /// Map set applied in Init; SetUpFairy replaces it with m_BgEcoIndex or m_BgProfileIndex.
    /// </summary>
    public string m_BgIndex = "mapset0002_00";              //!<BGオブジェクト名称
    public string m_BgEcoIndex = "mapset0004_00";           //!<BGオブジェクト名称
    public string m_BgProfileIndex = "mapset0005_00";       //!<BGオブジェクト名称    

    private Status m_Status;            //!<現在の状態    
    /// <summary>
    /// Holds the loader task from Init's load or DeleteInstance's unload; the wait states poll
    /// IsExistTaskId with it.
    /// </summary>
    private uint m_TaskId = 0;          //!<タスクID

    /// <summary>
    /// Set by _LoadChara once a non-empty spec was passed; gates creating and removing the menu
    /// player resource.
    /// </summary>
    private bool m_IsCharaLoad = false; //!<キャラのロードフラグ
    /// <summary>
    /// Set by Delete and acted on only from Idle, and only when no replacement is pending.
    /// </summary>
    private bool m_IsDestroy = false;   //!<破棄フラグ

    /// <summary>
    /// The plain pair is what is loaded and the Next pair is what callers requested; Idle starts a
    /// replacement whenever the two pairs differ.
    /// </summary>
    private string m_CharaSpec = string.Empty;          //キャラ指定
    private string m_CharaWeapon = string.Empty;        //武器指定
    private string m_CharaSpecNext = string.Empty;      //キャラ指定
    private string m_CharaWeaponNext = string.Empty;    //武器指定

    /// <summary>
    /// True while a requested chara or weapon differs from the loaded one, which keeps
    /// IsCharaLoaded false until _LoadChara catches up.
    /// </summary>
    private bool m_IsCharaChange = false;       //キャラクターを変更するか
    private bool m_IsWeaponOnly = false;        //武器だけ
    /// <summary>
    /// Forces one replacement even when the requested pair matches the loaded one; set by
    /// IsWeaponOnly and cleared in Idle.
    /// </summary>
    private bool m_IsReLoad = false;            //リロード判定

    public Ixrelin.Gui.GuiMayaCamera m_GuiCamera = null;        //!<マヤカメラ
    private GuiCollisionMask m_MouseCollisionMask;  //!<マウス用の当たり判定
    /// <summary>
    /// Keeps SetBgActive from calling SetActiveBgObjects more than once; the call made in Init does
    /// not set it.
    /// </summary>
    private bool m_BgObjectActive = false;          //!<BGオブジェクトの有効フラグ
    private int m_LoadingSlot = 0;                  //ローディングスロット
    //----------------------------------------------------------------------------------------------------------------------
    // 状態取得

    /// <summary>
    /// 状態の取得
    /// </summary>
    /// <returns></returns>
    public Status GetStatus()
    {
        return m_Status;
    }

    /// <summary>
    /// 作成が出来ているか
    /// </summary>
    /// <returns></returns>
    public bool IsCreated()
    {
        // True only while idle, so false during loading, replacing and teardown.
        return (m_Status == Status.Idle);
    }

    /// <summary>
    /// キャラクターがロードできているか
    /// </summary>
    /// <returns></returns>
    public bool IsCharaLoaded()
    {
        // Also false while a requested chara or weapon has not yet been loaded.
        return (m_Status == Status.Idle) && (m_IsCharaChange == false);
    }

    /// <summary>
    /// 武器だけ表示するかをセットする
    /// </summary>
    public bool IsWeaponOnly
    {
        get
        {
            return m_IsWeaponOnly;
        }
        set
        {
            // Assigning the current value is ignored, so no camera preset change or reload is
            // triggered.
            if (m_IsWeaponOnly == value) return;

            m_IsWeaponOnly = value;
            // Idle sees this flag and runs a replacement, recreating the menu player resource in
            // the new weapon-only or full mode.
            m_IsReLoad = true;

            // m_GuiCamera must already exist here, which Create provides.
            if (value)
            {
                //カメラも変更する
                m_GuiCamera.SetUpWeapon();
            }
            else
            {
                m_GuiCamera.SetUpChara();
            }
        }
    }

    //----------------------------------------------------------------------------------------------------------------------
    //**********************************************************************
    //!@brief	削除
    //**********************************************************************
    public void Delete()
    {
        // Only records the request; Update performs teardown once Idle is reached, so a call
        // during loading is deferred and repeated calls add nothing.
        if (m_IsDestroy == true) return;
        m_IsDestroy = true;
    }
    //**********************************************************************
    //!@brief	アンロード完了か
    //**********************************************************************
    public bool IsUnLoaded()
    {
        return (m_Status == Status.End);
    }

    //----------------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// カメラコントロールのセット
    /// </summary>
    /// <param name="bEnable"></param>
    public void SetCameraControl(bool bEnable)
    {
        // Turns the mask's widget and collider on or off together.
        m_MouseCollisionMask.SetEnable(bEnable);
    }
    /// <summary>
    /// Depthのセット
    /// </summary>
    /// <param name="iDepth"></param>
    public void SetDepth(int iDepth)
    {
        m_MouseCollisionMask.SetDepth(iDepth);
    }

    //----------------------------------------------------------------------------------------------------------------------
    public string GetCurrentCharaSpec()
    {
        return m_CharaSpec;
    }
    //----------------------------------------------------------------------------------------------------------------------
    // 作成

    public static GuiCharaViewer Create(GameObject parentObj)
    {
        // One below the lowest widget depth under the parent, e.g. smallest depth 10 gives 9.
        int iDepth = Ixrelin.Gui.Util.GetSmallestWidgetDepth(parentObj) - 1;
        GameObject __go = Ixrelin.Gui.GuiManager.Instance.CreateGameObject("__GuiCharaViewer");
        GuiCharaViewer __new = __go.AddComponent<GuiCharaViewer>();

        GuiTouchEventComponent __touch = __go.AddComponent<GuiTouchEventComponent>();
        // The viewer itself receives drag and zoom callbacks through its IDragEvent
        // implementation.
        __touch.DragListener = __new;
        __new.m_MouseCollisionMask = __go.AddComponent<GuiCollisionMask>();
        // Bind computes its own depth from the new object; SetDepth then replaces it with the
        // depth computed against the parent.
        __new.m_MouseCollisionMask.Bind(__go, false);
        __new.m_MouseCollisionMask.SetDepth(iDepth);

        Ixrelin.Effect.Util.SetParent(__go, parentObj, true);

        // Each viewer creates its own menu-layer camera; DeleteInstance removes it by the same
        // name and then detaches it from GuiMayaCamera.
        Ixrelin.App.CameraObject __camera = Ixrelin.App.Api.CreateCamera(camera_name, Ixrelin.App.CameraLayer.CameraLayer_MENU);
        __new.m_GuiCamera = new Ixrelin.Gui.GuiMayaCamera(__camera);

        return __new;
    }

    /// <summary>
    /// ref lets the caller's variable be set to null; a null reference is ignored.
    /// </summary>
    public static void Destroy(ref GuiCharaViewer cmp)
    {
        if (cmp == null) return;
        // Unparents first, then destroys the object immediately rather than at the end of the
        // frame.
        Ixrelin.Effect.Util.SetParent(cmp.gameObject, null, true);
        DestroyImmediate(cmp.gameObject);
        cmp = null;
    }

    /// <summary>
    /// ドラッグ開始
    /// </summary>
    public void GuiOnDragStart()
    {
    }

    /// <summary>
    /// ドラッグ
    /// </summary>
    /// <param name="delta"></param>
    public void GuiOnDrag(Vector2 delta)
    {
        if (m_GuiCamera != null)
        {
            // true makes the camera read UICamera.currentTouch.delta; the delta argument here is
            // not passed on.
            m_GuiCamera.OnUpdate(true);
        }
    }

    /// <summary>
    /// ドラッグ終了
    /// </summary>
    public void GuiOnDragEnd()
    {
    }

    /// <summary>
    /// ズームイン・ズームアウト
    /// </summary>
    /// <param name="fDelta"></param>
    public void GuiZoomInOut(float fDelta)
    {
        if (m_GuiCamera != null )
        {
            // Scaled by 0.01, e.g. fDelta 50 moves the camera 0.5 units; the camera clamps the
            // distance on its next update.
            m_GuiCamera.AddDeltaDistance(fDelta * 0.01f);
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        Status prevStatus;
        // The loop repeats while a case changed the status, so several transitions can happen in
        // one frame; a waiting case returns from Update and resumes next frame.
        do
        {
            prevStatus = m_Status;
            switch (m_Status)
            {
                case Status.Init:
                    //ステージ側を表示しない
                    Ixrelin.App.Api.SetActiveFieldActors(Ixrelin.App.Api.ActiveFieldActorsLayer.Application, false);
                    Ixrelin.Effect.Api.SetEffectActive(Ixrelin.Effect.Constants.EffectLayer.Field, false);

                    //ライト
                    Ixrelin.App.Api.SetActiveBgObjects(true);

                    //キャラリソースのロード(要求)
                    m_TaskId = Ixrelin.Loader.Api.LoadCharaSpec(m_BgName);

                    //BGをセット(これが終わらないとリソースがロードされない)
                    Ixrelin.Field.Api.ChangeMapSet(Ixrelin.Field.BgManager.Slot.Menu, m_BgIndex);
                    // The Menu slot is both changed and activated before the load is waited on.
                    Ixrelin.Field.Api.SetMapsetActive(Ixrelin.Field.BgManager.Slot.Menu, true);
                    Ixrelin.Field.Api.SetEndAreaFreeTalk(true);

                    // Loads the pair set by SetLoadChara; with an empty spec it returns without
                    // loading and m_IsCharaLoad stays false.
                    _LoadChara(m_CharaSpec, m_CharaWeapon);

                    m_Status = Status.WaitLoadResource;
                    break;
                case Status.WaitLoadResource:
                    //リソースのロード待ち
                    if (Ixrelin.App.Api.IsExistTaskId(m_TaskId) == true) return;
                    // Along with the task check, the background manager must be stable, the outer
                    // player ended and the menu player status none; any failing check returns and
                    // retries next frame.
                    if(Ixrelin.Field.Api.IsStableBgManager() == false) return;
                    if(Ixrelin.Field.Api.IsEndOuterPlayer() == false) return;
                    if(Ixrelin.Db.Api.IsMenuPlayerStatusNone() == false) return;

                    Ixrelin.App.Api.SetActiveCinemaActors(true);
                    Ixrelin.Renderer.CameraManager.GetInstance().SetViewRenderEnabled(true);

                    //BGの生成命令
                    Ixrelin.App.GameInstanceManager.CreateInstanceArg __inst_arg = new Ixrelin.App.GameInstanceManager.CreateInstanceArg();
                    // Instantiates m_BgName as a cinema actor with the menu cinema controller at
                    // the origin, created through appActorManager's create callback.
                    __inst_arg.resource = m_BgName;
                    __inst_arg.callback = new Ixrelin.App.GameInstanceManager.CreateInstanceCallBack(Ixrelin.App.AppManager._i.appActorManager.delegateCreateActor);
                    Ixrelin.App.delegateCreateActorArg __callBackTag = new Ixrelin.App.delegateCreateActorArg();
                    __callBackTag.spec = m_BgName;
                    __callBackTag.mode = Ixrelin.App.ActorMode.ActorMode_CINEMA;
                    __callBackTag.fieldType = Ixrelin.App.FieldControllerType.FieldControllerType_NONE;
                    __callBackTag.cinemaType = Ixrelin.App.CinemaControllerType.CinemaControllerType_MENU;
                    __callBackTag.battleType = Ixrelin.App.BattleControllerType.BattleControllerType_NONE;
                    __callBackTag.talkType = Ixrelin.App.TalkControllerType.TalkControllerType_NONE;
                    __callBackTag.pos = Vector3.zero;
                    __callBackTag.rot = Vector3.zero;
                    __inst_arg.callbacktag = __callBackTag;
                    Ixrelin.App.Api.CreateCharaInstanceCommand(m_BgName, __inst_arg);

                    //メニューモードのキャラ生成
                    if (m_IsCharaLoad == true) Ixrelin.Db.Api.CreateMenuPlayerResource();
                    m_Status = Status.WaitShow;
                    break;
                case Status.WaitShow:
                    //BGアクターの表示
                    if (Ixrelin.App.Api.FindChrGameObject(m_BgName) == null) return;
                    // Besides the actor's GameObject existing, the menu player resource must be
                    // settled before Idle.
                    if (Ixrelin.Db.Api.IsMenuPlayerStatusNone() == false) return;

                    m_Status = Status.Idle;
                    break;
                case Status.Idle:
                    //カメラのアップデート
                    if (m_GuiCamera != null)
                    {
                        // Idle updates the camera every frame without drag input, which applies
                        // zoom and preset changes.
                        m_GuiCamera.OnUpdate(false);
                    }

                    //リロード判定
                    if (m_CharaSpec != m_CharaSpecNext || m_CharaWeaponNext != m_CharaWeapon || m_IsReLoad == true)
                    {
                        // Clearing the flag here means each IsWeaponOnly change forces exactly one
                        // reload.
                        m_IsReLoad = false;
                        m_Status = Status.ReplaceChara_Start;
                    }
                    else if (m_IsDestroy == true)
                    {
                        // Deletion waits while a replacement is due; the replacement finishes
                        // first and Idle then re-checks.
                        m_Status = Status.Delete;
                    }
                    break;
                case Status.Delete:
                    //アクターの削除命令
                    Ixrelin.App.GameInstanceManager.RemoveInstanceArg __rm_arg = new Ixrelin.App.GameInstanceManager.RemoveInstanceArg();
                    // Removal is queued through appActorManager's remove callback with no tag.
                    __rm_arg.callback = new Ixrelin.App.GameInstanceManager.CreateInstanceCallBack(Ixrelin.App.AppManager._i.appActorManager.delegateRemoveActor);
                    __rm_arg.callbacktag = null;
                    Ixrelin.App.Api.RemoveCharaInstanceCommand(m_BgName, __rm_arg);

                    //マップセットの破棄
                    Ixrelin.Field.Api.ClearMapsetSlot(Ixrelin.Field.BgManager.Slot.Menu);

                    // The menu player resource is removed only if one was loaded.
                    if (m_IsCharaLoad) Ixrelin.Db.Api.RemoveMenuPlayerResource();
                    m_Status = Status.DeleteInstance;
                    break;
                case Status.DeleteInstance:
                    // Waits for the map set clear and player removal to finish before unloading
                    // resources.
                    if (Ixrelin.Field.Api.IsStableBgManager() == false || Ixrelin.Db.Api.IsMenuPlayerStatusNone() == false)
                    {
                        return;
                    }

                    //シネマの表示off
                    Ixrelin.App.Api.SetActiveCinemaActors(false);

                    //アクター、リソースの削除命令
                    m_TaskId = Ixrelin.Loader.Api.UnLoadCharaSpec(m_BgName);

                    // Passes an empty spec and weapon to RefreshMenuResource and reloads the menu
                    // player resource only when it returns true, as _LoadChara does for a real
                    // chara.
                    if(Ixrelin.Db.Api.RefreshMenuResource(string.Empty, string.Empty) == true)
                    {
                        Ixrelin.Db.Api.ReloadMenuPlayerResource();
                    }

                    Ixrelin.App.Api.RemoveCamera(camera_name);
                    // After the camera is removed, GuiMayaCamera drops its reference so OnUpdate
                    // stops applying positions to it.
                    m_GuiCamera.ClearCamera();

                    m_Status = Status.WaitUnLoadResource;
                    break;
                case Status.WaitUnLoadResource:
                    // Polls the unload task and the player status; while either is pending,
                    // SetEndAreaFreeTalk(false) is called again each frame.
                    if (Ixrelin.App.Api.IsExistTaskId(m_TaskId) == true || Ixrelin.Db.Api.IsMenuPlayerStatusNone() == false)
                    {
                        Ixrelin.Field.Api.SetEndAreaFreeTalk(false);
                        return;
                    }

                    m_Status = Status.End;
                    break;
                case Status.ReplaceChara_Start:
                    // Loading icon keyed by this layer and name; ReplaceChara_WaitCreate removes
                    // it with the same pair.
                    Ixrelin.Gui.Api.AddLoadingIcon(NowLoadingManager.Layer.CharaViewer, "GuiCharaViewer");
                    // The current player resource is removed first, and loading the next one waits
                    // for status none.
                    Ixrelin.Db.Api.RemoveMenuPlayerResource();
                    m_Status = Status.ReplaceChara_WaitDelete;
                    break;
                case Status.ReplaceChara_WaitDelete:
                    if (Ixrelin.Db.Api.IsMenuPlayerStatusNone() == false)
                    {
                        return;
                    }

                    //キャラクターリソース変更
                    _LoadChara(m_CharaSpecNext, m_CharaWeaponNext);
                    // _LoadChara has copied the Next pair into the loaded pair, so Idle's
                    // comparison matches again once the replacement ends.
                    m_Status = Status.ReplaceChara_WaitLoad;
                    break;
                case Status.ReplaceChara_WaitLoad:
                    if (Ixrelin.Db.Api.IsMenuPlayerStatusNone() == false)
                    {
                        return;
                    }
                    // The mode is read at this point, so an IsWeaponOnly change made during the
                    // replacement applies here and also queues another reload.
                    if (m_IsWeaponOnly)
                    {
                        //メニューモードのキャラ生成
                        Ixrelin.Db.Api.CreateMenuPlayerResourceOnlyWeapon();
                    }
                    else
                    {
                        //メニューモードのキャラ生成
                        Ixrelin.Db.Api.CreateMenuPlayerResource();
                    }
                    m_Status = Status.ReplaceChara_WaitCreate;
                    break;
                case Status.ReplaceChara_WaitCreate:
                    if (Ixrelin.Db.Api.IsMenuPlayerStatusNone() == false)
                    {
                        return;
                    }
                    // Removed with the same layer and name used in ReplaceChara_Start.
                    Ixrelin.Gui.Api.RemoveLoadingIcon(NowLoadingManager.Layer.CharaViewer, "GuiCharaViewer");
                    m_Status = Status.Idle;
                    break;
            }

        } while (prevStatus != m_Status);
    }

    /// <summary>
    /// BGをアクティブにする
    /// </summary>
    public void SetBgActive()
    {
        // Only the first call reaches SetActiveBgObjects.
        if (m_BgObjectActive == false)
        {
            Ixrelin.App.Api.SetActiveBgObjects(true);
            m_BgObjectActive = true;
        }
    }

    /// <summary>
    /// キャラを差し替える
    /// </summary>
    /// <param name="strChara"></param>
    public bool SetLoadChara(string strChara, string strWeapon)
    {
        // A null or empty chara returns false and changes nothing; an empty weapon is accepted.
        if (string.IsNullOrEmpty(strChara) == true) return false;

        // Before the first Update both pairs are set, so Init loads this chara directly and Idle
        // finds nothing to replace.
        if (m_Status == Status.Init)
        {
            m_CharaSpecNext = m_CharaSpec = strChara;
            m_CharaWeaponNext = m_CharaWeapon = strWeapon;
            return true;
        }

        m_CharaSpecNext = strChara;
        m_CharaWeaponNext = strWeapon;

        // E.g. loaded (A, W1) and requested (A, W2) gives true; requesting the loaded pair again
        // gives false and no replacement.
        m_IsCharaChange = (m_CharaSpec != m_CharaSpecNext || m_CharaWeapon != m_CharaWeaponNext);
        return true;
    }


    public void SetUpFairy(bool shop = false)
    {
        // Init reads m_BgName and m_BgIndex, so this call belongs before the first Update to
        // affect the initial load.
        if (shop)
        {
            m_BgName = "fa9011_fairy";  //フェアリー表示
            m_BgIndex = m_BgEcoIndex;
        }
        else
        {
            m_BgName = "fa9011";  //フェアリー表示
            m_BgIndex = m_BgProfileIndex;
        }

        // The fairy preset allows no downward tilt.
        m_GuiCamera.SetUpFairy();
        // A fixed mask depth that replaces the one Create computed from the parent.
        SetDepth(5);
    }

    //----------------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// キャラクターロード
    /// </summary>
    /// <param name="strChara"></param>
    private void _LoadChara(string strChara, string strWeapon)
    {
        // An empty spec leaves every field untouched, including m_IsCharaLoad.
        if (string.IsNullOrEmpty(strChara) == true) return;

        m_CharaSpec = strChara;
        m_CharaWeapon = strWeapon;

        m_IsCharaLoad = true;
        // Compared against the Next pair: false when the requested pair was loaded, true if a
        // newer request already arrived.
        m_IsCharaChange = m_CharaSpec != m_CharaSpecNext || m_CharaWeapon != m_CharaWeaponNext;
        // The menu player resource is reloaded only when RefreshMenuResource reports true.
        if (Ixrelin.Db.Api.RefreshMenuResource(strChara, strWeapon) == true)
        {
            Ixrelin.Db.Api.ReloadMenuPlayerResource();
        }

        return ;
    }
}
