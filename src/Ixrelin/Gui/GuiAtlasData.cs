/*
 * Cache entry for one UI atlas of a given kind. The kind chooses the bundle path and atlas name
 * built from the id string. It also decides the loader: CardThum and Stamp go through the
 * thumbnail slot loader, and the other kinds use the general GUI loader. After instantiation, the
 * UIAtlas component is taken from the instance, and the resident icon atlas fills in a missing
 * material or texture.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class GuiAtlasData : BaseResource
    {
        public enum Kind
        {
            RegionMap,
            CardImage,
            CardThum,
            AutoClip,
            BillBoard,
            ManagementIcon,
            Stamp,
            /// <summary>
            /// Max has no case in either path switch, so it yields null paths.
            /// </summary>
            Max,    //Maxも含まる
        }

        private Kind m_Kind;
        private UIAtlas m_Atlas;

        private bool m_bIsThum = false;
        private uint m_LoadSlot = 0;

        public GuiAtlasData(string strName, Kind kind)
            : base(strName)
        {
            m_Kind = kind;
            // Only CardThum and Stamp set the thumbnail flag that switches the loader.
            switch (kind)
            {
                case Kind.CardThum:
                case Kind.Stamp:
                    {
                        m_bIsThum = true;
                        break;
                    }
            }
        }

        public override object GetResource()
        {
            return GetAtlas();
        }

        protected override string _GetResourcePath()
        {
            // For example, CardThum with id 42 gives "Card/Id_00042/Id_00042_Thum_gui__pack".
            switch (m_Kind)
            {
                case Kind.RegionMap: return "RegionMap/" + m_IdStr + "/" + m_IdStr + "_RegionMap_gui__pack";
                case Kind.CardImage: return "Card/" + m_IdStr + "/" + m_IdStr + "_Card_gui__pack";
                case Kind.CardThum: return "Card/" + m_IdStr + "/" + m_IdStr + "_Thum_gui__pack";

                // AutoClip and BillBoard put the language code into both the folder and the
                // suffix, while ManagementIcon always uses "jp".
                case Kind.AutoClip: return "AutoClip/" + Ixrelin.App.Api.GetLang() + "/" + m_IdStr + "/" + m_IdStr + "_AutoClip_gui__pack__" + Ixrelin.App.Api.GetLang();
                case Kind.BillBoard: return "BillBoard/" + Ixrelin.App.Api.GetLang() + "/" + m_IdStr + "/" + m_IdStr + "_BillBoard_gui__pack__" + Ixrelin.App.Api.GetLang();
                case Kind.ManagementIcon: return "ManagementIcon/jp/" + m_IdStr + "/" + m_IdStr + "_ManagementIcon_gui__pack__jp";

                // Stamp shares BillBoard's path and atlas name and differs only in using the
                // thumbnail slot loader.
                case Kind.Stamp: return "BillBoard/" + Ixrelin.App.Api.GetLang() + "/" + m_IdStr + "/" + m_IdStr + "_BillBoard_gui__pack__" + Ixrelin.App.Api.GetLang();
            }
            return null;
        }

        protected override string _GetSubResourceName()
        {
            switch (m_Kind)
            {
                case Kind.RegionMap: return m_IdStr + "_RegionMap_Atlas";
                case Kind.CardImage: return m_IdStr + "_Card_Atlas";
                case Kind.CardThum: return m_IdStr + "_Thum_Atlas";

                case Kind.AutoClip: return m_IdStr + "_AutoClip_Atlas";
                case Kind.BillBoard: return m_IdStr + "_BillBoard_Atlas";
                case Kind.ManagementIcon: return m_IdStr + "_ManagementIcon_Atlas";

                case Kind.Stamp: return m_IdStr + "_BillBoard_Atlas";
            }

            return null;
        }

        override protected uint _LoadResource(string resourcePath)
        {
            if (m_bIsThum)
            {
                // The slot is obtained from the id and kept, so that unloading releases the same
                // slot. The load path gets a "Gui/" prefix.
                m_LoadSlot = Ixrelin.Loader.Api.GetLoadGuiResourceThumEmptySlot(m_Id);
                return Ixrelin.Loader.Api.LoadGuiResourceThum((int)m_LoadSlot, resourcePath, "Gui/" + resourcePath, false, false, false);
            }
            else
            {
                return base._LoadResource(resourcePath);
            }
        }

        override protected uint _UnLoadResource(string resourceName)
        {
            if (m_bIsThum)
            {
                // Uses the slot saved at load time, so a load must come before this unload.
                return Ixrelin.Loader.Api.UnloadGuiResourceThum((int)m_LoadSlot, resourceName);
            }
            else
            {
                return base._UnLoadResource(resourceName);
            }
        }

        protected override void _OnCreateInstance()
        {
            m_Atlas = m_Instance.GetComponent<UIAtlas>();

            // If the material is missing, the resident icon atlas's whole material is shared. If
            // the material exists but has no texture, only that texture is copied into it.
            if (m_Atlas.spriteMaterial == null)
            {
                m_Atlas.spriteMaterial = GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentIcon).spriteMaterial;
            }
            else if (m_Atlas.spriteMaterial.mainTexture == null)
            {
                m_Atlas.spriteMaterial.mainTexture = GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentIcon).spriteMaterial.mainTexture;
            }
        }

        override protected void _OnDestroyInstance()
        {
            // Clearing the reference makes GetResource return null, which the manager reads as not
            // instantiated.
            m_Atlas = null;
        }

        /// <summary>
        /// アトラスを取得
        /// </summary>
        public UIAtlas GetAtlas()
        {
            return m_Atlas;
        }
    }
}
