/*
 * Base for one cache entry that loads an asset by id through a task, then instantiates it under
 * the atlas instance root. LoadResource stores the id, builds the padded id string and asks the
 * subclass for the path. IsLoaded and IsUnLoaded poll the task ids. CreateInstance fetches the
 * loaded object and instantiates it, and UnLoadResource destroys the instance and starts the
 * unload task. ResourceCacheManager drives these calls each frame and calls CreateInstanceFail
 * whenever instantiation yields nothing.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public abstract class BaseResource
    {
        //-------------------------------------------
        // 継承で目的に応じて作成する場合は
        // 以下の関数を実装する
        //-------------------------------------------
        protected string m_strName;

        protected GameObject m_Instance;
        protected string m_IdStr;

        /// <summary>
        /// -1 means no id is loaded. LoadResource rejects -1, UnLoadResource resets the id to -1,
        /// and the manager treats an entry with -1 as waiting to be unloaded.
        /// </summary>
        protected int m_Id = -1;
        protected int m_FailCount = 0;                  //リトライ回数(150回（≒ 2.5秒）で強制リクエスト回してしまう)

        protected uint _loadTaskId = 0;
        protected uint _unloadTaskId = 0;
        protected bool m_UseMainThread = true;

        abstract protected string _GetResourcePath();
        abstract protected string _GetSubResourceName();
        abstract protected void _OnCreateInstance();
        abstract protected void _OnDestroyInstance();

        public abstract object GetResource();

        public BaseResource(string strName)
        {
            m_strName = strName;
        }

        public int LoadId { get { return m_Id; } }
        public bool UseMainThread { get { return m_UseMainThread; } set { m_UseMainThread = value; } }

        public bool IsCreated() { return (m_Instance != null); }
        public void CreateInstanceFail()
        {
            m_FailCount++;
            // The count rises once per failed call. On the 151st failure the counter resets and
            // the same id is requested again, which starts a fresh load task.
            if (ResourceCacheManager.MAX_FAIL_FRAME < m_FailCount)
            {
                Util.ConsoleLogWarning((MainLoop.IsTTY() ? "load error!: " + m_strName : string.Empty));
                m_FailCount = 0;

                //↓再ロードをリクエスト
                LoadResource(m_Id);
            }
        }

        protected void _CheckExistTaskId()
        {
            // Only logs a pending task; the caller goes on regardless.
            if (Ixrelin.App.Api.IsExistTaskId(_loadTaskId) || Ixrelin.App.Api.IsExistTaskId(_unloadTaskId))
            {
                Util.ConsoleLogError((MainLoop.IsTTY() ? "Error Load or Unload Exist TaskId" : string.Empty));
            }
        }

        public void LoadResource(int id)
        {
            _CheckExistTaskId();

            // An id of -1 returns early and leaves the previous id, id string and task untouched.
            if (id == -1)
            {
                Util.ConsoleLogWarning((MainLoop.IsTTY() ? "wrong id!" : string.Empty));
                return;
            }

            m_FailCount = 0;
            m_Id = id;
            // For example, id 42 gives "Id_00042". Subclass paths are built from this string, so
            // it must be set before _GetResourcePath runs.
            m_IdStr = "Id_" + m_Id.ToString("D5");

            string resourcePath = _GetResourcePath();
            _loadTaskId = _LoadResource(resourcePath);
        }

        public void UnLoadResource()
        {
            _CheckExistTaskId();

            // This uses Unity's object check, so an instance already destroyed elsewhere is
            // skipped. _OnDestroyInstance runs before UnInstantiate, while the object still
            // exists.
            if (m_Instance)
            {
                _OnDestroyInstance();
                Api.UnInstantiate(m_Instance, true);
                m_Instance = null;
            }

            // The path is built before m_IdStr is cleared, because subclass paths depend on it.
            _unloadTaskId = _UnLoadResource(_GetResourcePath());
            m_Id = -1;
            m_IdStr = null;
        }

        virtual protected uint _LoadResource(string resourcePath)
        {
            return Ixrelin.Gui.Api.LoadResource(resourcePath, resourcePath, false, false, false, m_UseMainThread);
        }

        virtual protected uint _UnLoadResource(string resourceName)
        {
            return Ixrelin.Gui.Api.UnLoadResource(resourceName, m_UseMainThread);
        }

        public bool IsLoaded()
        {
            // Returns true when no load task is pending, including when none was ever started, and
            // resets the stored task id to zero.
            if (Ixrelin.App.Api.IsExistTaskId(_loadTaskId))
            {
                return false;
            }

            _loadTaskId = 0;
            return true;
        }

        public bool IsUnLoaded()
        {
            if (Ixrelin.App.Api.IsExistTaskId(_unloadTaskId))
            {
                return false;
            }

            _unloadTaskId = 0;
            return true;
        }

        public bool CreateInstance()
        {
            _CheckExistTaskId();

            if (m_Instance == null)
            {
                // An existing instance is kept, and the method returns true without fetching
                // again.
                GameObject go = _GetResource();

                if (go)
                {
                    m_Instance = Api.Instantiate(go);
                    // The entry name is appended to the cloned object's name.
                    m_Instance.name += m_strName;
                    Ixrelin.Effect.Util.SetParent(m_Instance, Ixrelin.Gui.GuiManager.Instance.AtlasInstanceRoot, true);

                    _OnCreateInstance();
                }
            }

            return (m_Instance != null);
        }

        virtual protected GameObject _GetResource()
        {
            GameObject go = Ixrelin.Gui.Api.GetResource(_GetResourcePath(), _GetSubResourceName());
            return go;
        }
    }
}
