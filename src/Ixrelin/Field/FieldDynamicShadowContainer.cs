/*
 * Owns a separate field dynamic shadow object and configures it from the existing field-section
 * shadow. Init creates the object inactive under a root, and Final destroys it. SetParam finds the
 * first DynamicShadow in the shared container whose section is Field, copies its near, light,
 * depth exponent and bias settings, applies the given far distance and enables the object.
 * GetFieldDefaultDynamicShadowFarLength derives a far distance from the distance between the
 * MoveStart marker and the farthest NPC marker.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Renderer;
using System.Linq;


namespace Ixrelin.Field
{
    public class FieldDynamicShadowContainer
    {
        private GameObject _fieldDynamicShadowObject;
        private DynamicShadow _fieldDynamicShadow;

        public FieldDynamicShadowContainer()
    	{
    	}

        /// <summary>
        /// Created inactive, so the shadow has no effect until SetParam finds a field shadow to
        /// copy. Must run before SetParam, which uses both fields.
        /// </summary>
        public void Init(GameObject root)
        {
            _fieldDynamicShadowObject = new GameObject("FieldDynamicShadow");
            _fieldDynamicShadowObject.SetActive(false);
            _fieldDynamicShadow = _fieldDynamicShadowObject.AddComponent<DynamicShadow>();
            _fieldDynamicShadowObject.transform.parent = root.transform;
        }

        /// <summary>
        /// Clearing the reference makes a second call do nothing.
        /// </summary>
        public void Final(GameObject root)
        {
            if (_fieldDynamicShadowObject != null)
            {
                _fieldDynamicShadowObject.SetActive(false);
                GameObject.Destroy(_fieldDynamicShadowObject);
                _fieldDynamicShadowObject = null;
            }
        }

        //フィールドのデフォルトのダイナミックシャドウの遠くの値を取得する。
        public static float GetFieldDefaultDynamicShadowFarLength()
        {
            // Returned as-is when there is no MoveStart marker or no NPC pop marker; the resident
            // extra length is not added in that case.
            float DynamicShadowFarLength = 30.0f;

            //MoveStartマーカからNPCの各マーカまでの最大距離を計算する。
            PositionMarkerManager.SRT markerMoveStart = Api.FindPositionMarker("MoveStart");
            List<NpcManager.NpcPopMarker> npcPopMarkers = Api.GetNpcPopMarker(Api.FindPositionMarker);
            if (markerMoveStart != null && npcPopMarkers.Count > 0)
            {
                // Starts from zero, so the result is the largest marker distance plus the extra.
                // For example, if the farthest marker is 12 units from MoveStart and the resident
                // value falls back to 5, the result is 17.
                DynamicShadowFarLength = 0.0f;
                for (int index = 0; index < npcPopMarkers.Count; index++)
                {
                    // Route start and end markers count only for NPCs with a non-negative route
                    // index; talk and idle markers are checked for every NPC.
                    if (npcPopMarkers[index].routeIndex >= 0)
                    {
                        PositionMarkerManager.SRT markerNpcStart = Api.FindPositionMarker("MoveStartNpc" + NpcManager.NpcPopMarker.GetNpcRouteName(npcPopMarkers[index].PropertyRouteIndex));
                        float DistanceNpcStart = (markerMoveStart.position - markerNpcStart.position).magnitude;
                        if (DistanceNpcStart > DynamicShadowFarLength)
                        {
                            DynamicShadowFarLength = DistanceNpcStart;
                        }
                        PositionMarkerManager.SRT markerNpcEnd = Api.FindPositionMarker("MoveEndNpc" + NpcManager.NpcPopMarker.GetNpcRouteName(npcPopMarkers[index].PropertyRouteIndex));
                        float DistanceNpcEnd = (markerMoveStart.position - markerNpcEnd.position).magnitude;
                        if (DistanceNpcEnd > DynamicShadowFarLength)
                        {
                            DynamicShadowFarLength = DistanceNpcEnd;
                        }
                    }
                    for (int j = 0; j < npcPopMarkers[index].talkIndexs.Count; j++)
                    {
                        PositionMarkerManager.SRT markerNpcTalk = Api.FindPositionMarker("TalkNpc" + npcPopMarkers[index].talkIndexs[j]);
                        float DistanceNpcTalk = (markerMoveStart.position - markerNpcTalk.position).magnitude;
                        if (DistanceNpcTalk > DynamicShadowFarLength)
                        {
                            DynamicShadowFarLength = DistanceNpcTalk;
                        }
                    }
                    for (int j = 0; j < npcPopMarkers[index].idleIndexs.Count; j++)
                    {
                        PositionMarkerManager.SRT markerNpcIdle = Api.FindPositionMarker("IdleNpc" + npcPopMarkers[index].idleIndexs[j]);
                        float DistanceNpcIdle = (markerMoveStart.position - markerNpcIdle.position).magnitude;
                        if (DistanceNpcIdle > DynamicShadowFarLength)
                        {
                            DynamicShadowFarLength = DistanceNpcIdle;
                        }
                    }
                }
                DynamicShadowFarLength = DynamicShadowFarLength + Api.GetResidentFloat("DynamicShadow_DefaultFieldFixLength", 5.0f);
            }
            return DynamicShadowFarLength;
        }
        /// <summary>
        /// フィールドのダイナミックシャドウのパラメータをセットする
        /// </summary>
        public void SetParam(float farDistance)
        {
            // A far distance of exactly 0 turns the field shadow off.
            if (farDistance != 0)
            {
                // Uses the first shadow in the shared container that controls the Field section.
                // Its settings are copied, so only the far distance differs.
                List<DynamicShadow> sections = DynamicShadow.GetContainer();
                int index = 0;
                for (; index < sections.Count; index++)
                {
                    if (sections[index].GetControlSectionType() == RenderContext.ControlSectionType.Field)
                    {
                        break;
                    }
                }
                if (index != sections.Count)
                {
                    DynamicShadow ds = sections[index];
                    // Once tagged Application, this object no longer matches the Field search in
                    // later calls.
                    _fieldDynamicShadow.SetControlSectionType(RenderContext.ControlSectionType.Application);
                    _fieldDynamicShadow.SetNearDistance(ds.GetNearDistance());
                    _fieldDynamicShadow.SetFarDistance(farDistance);
                    _fieldDynamicShadow.SetLightDistance(ds.GetLightDistance());
                    _fieldDynamicShadow.SetDepthExponent(ds.GetDepthExponent());
                    _fieldDynamicShadow.SetDepthBias(ds.GetDepthBias());
                    _fieldDynamicShadowObject.SetActive(true);
                }
                else
                {
                    // No field shadow to copy from, so this shadow stays off.
                    _fieldDynamicShadowObject.SetActive(false);
                }
            }
            else
            {
                _fieldDynamicShadowObject.SetActive(false);
            }
        }

        /// <summary>
    	/// 更新 
    	/// </summary>
    	public void Update(PreciseTime deltaTime)
    	{
        }
    }
}
