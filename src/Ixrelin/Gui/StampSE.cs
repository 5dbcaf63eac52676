/*
 * Cache entry for a stamp's sound effect. The stamp is looked up by id at construction, and its
 * sound path and sound id give the resource path, which is loaded through the sound API under the
 * entry name. The sound has no GameObject, so a resident dummy object is instantiated once loading
 * ends. That instance is what marks the entry ready for PlaySE.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class StampSE : BaseResource
    {
        private int m_StampId;
        private readonly Ixrelin.DataSheet.RecordSheetTwo2.SheetRecordTwo m_Stamp;

        public StampSE(string strName, int stampId)
            : base(strName)
        {
            m_strName = strName;
            m_StampId = stampId;

            m_Stamp = Ixrelin.Party.PartyManager.StampInfo.getStamp(stampId);
        }

        public override object GetResource()
        {
            return m_Instance;
        }

        override protected uint _LoadResource(string resourcePath)
        {
            return Ixrelin.Sound.Api.LoadResource(m_strName, resourcePath, false);
        }

        override protected uint _UnLoadResource(string resourceName)
        {
            // Unloading is keyed by the entry name, not by the path.
            return Ixrelin.Sound.Api.UnLoadResource(m_strName);
        }

        protected override string _GetResourcePath()
        {
            // An unknown stamp gives a null path, which is still passed to the loader.
            if (m_Stamp == null) { return null; }
            string resourcePath = Ixrelin.Sound.Api.GetStampSEResourcePath(m_Stamp.GetSoundEffectPath(), m_Stamp.GetSoundEffectId());
            return resourcePath;
        }

        protected override string _GetSubResourceName()
        {
            return string.Empty;
        }

        protected override void _OnCreateInstance() {}

        protected override void _OnDestroyInstance() {}

        protected override GameObject _GetResource()
        {
            //リソースを生成後にリソース番号のID（SE_001_***）で名前検索が失敗するため
            //専用のダミーGameobject取得する

            if (!IsLoaded())
            {
                // Returns nothing until the sound task has finished; this check also resets the
                // stored task id.
                return null;
            }

            GameObject go = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_DummyControl.ToString());
            return go;
        }

        public void PlaySE()
        {
            // The entry name is passed as both arguments, matching the key used when loading.
            Ixrelin.Sound.Api.CreateSound(m_strName, m_strName);
        }
    }
}
