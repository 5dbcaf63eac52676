/*
 * Plays a footstep sound chosen by the floor material under the actor. OnEnter gets the ground
 * triangle and object from the field raycast or from the battle actor. It reads that triangle's
 * material index from the ground's ExtensionBgModel attributes, maps it through a resident string
 * to a cue sheet prefix, and creates the sound on the actor under "footstep". OnIdle and OnExit do
 * nothing, so the handle kept in sound_handle is not used again here.
 */
using Ixrelin.Scheduler;
using Object = UnityEngine.Object;
using Ixrelin.Field;
using Ixrelin.DataSheet;
using Ixrelin.Battle;
using Ixrelin.Cinema;

namespace Ixrelin.Scheduler
{
    //================================================================
    /// <summary>
    /// 床材質ごとの足音を割り振るクリップ
    /// </summary>
    public class FootStepClip : ClipBase
    {
        public string SoundName;

        private int sound_handle;
		/// <summary>
		/// Element the sound is bound to; empty by default.
		/// </summary>
		public string bindElement = string.Empty;

        //----------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FootStepClip()
        {
        }

        //----------------------------------------------------------------
        /// <summary>
        /// クリップ開始時の処理
        /// </summary>
        /// <param name="clipParameter">クリップパラメータ</param>
        protected override void OnEnter(ClipParameter clipParameter)
        {
            ProxyActor actor = clipParameter.GetActor(actorIndex) as ProxyActor;
            if (null != actor)
            {
                string stepCueSheet = string.Empty;
				// Actors in neither field nor battle mode keep -1 and null and end up with the
				// default cue sheet.
				int triangleIndex = -1;
				UnityEngine.GameObject ground = null;
                
				if(App.ActorMode.ActorMode_FIELD == actor.GetActorMode())
				{
					Ixrelin.Field.Api.GetActorRaycastInfo(
						actor.GetActorName(),  
						out triangleIndex,
						out ground);
				}
				else if(App.ActorMode.ActorMode_BATTLE == actor.GetActorMode())
				{
					BattleActor battleActor;
					battleActor = actor.GetBattleActor();
					if(null != battleActor)
					{
						triangleIndex = battleActor.GroundTriangleIndex;
						ground = battleActor.GroundGameObject;
					}
				}
				
                if(0 <= triangleIndex && null != ground)
                {
	                // Stays 0 when the ground has no ExtensionBgModel or no matching attribute, so
	                // such ground still looks up "attr_material_0".
	                int groundMaterialIndex = 0; // 床材質インデックス
					ExtensionBgModel extensionBgModel;
					extensionBgModel = ground.GetComponent<ExtensionBgModel>();			
					if(null != extensionBgModel)
					{
						if(null != extensionBgModel.attribute)
						{
		                    for(var i = 0; i < extensionBgModel.attribute.polygonAttributes.Count; i++)
		                    {
		                        ExtensionAttributePolygon extensionAttributePolygon = extensionBgModel.attribute.polygonAttributes[i];
		                        if(extensionAttributePolygon.name == "Material")
		                        {
		                            // Triangles past the end of this attribute's values are
		                            // skipped; if several entries are named "Material", the last
		                            // one in range wins.
		                            if(triangleIndex >= extensionAttributePolygon.values.Length)
		                            {
		                                continue;
		                            }
		
		                            groundMaterialIndex = extensionAttributePolygon.values[triangleIndex];
		                        }
		
		                    }
						}
					}
					const string FOOTSTEP_PREFIX = "attr_material_";
					string footStepType;
					// For example, material index 3 gives "attr_material_3"; a non-empty resident
					// string P for that key then gives the cue sheet "P_" plus SoundName.
					footStepType = FOOTSTEP_PREFIX + groundMaterialIndex;
					string cueSheetPrefix;
					cueSheetPrefix = DataSheet.Api.GetResidentString(
						footStepType, 
						string.Empty);
					
					if(false == string.IsNullOrEmpty(cueSheetPrefix))
					{
						stepCueSheet = cueSheetPrefix + "_" + SoundName;
					}
                }

				if(string.IsNullOrEmpty(stepCueSheet))
				{
					// Any miss along the way, such as no ground, no triangle or an empty resident
					// string, falls back to "default_" plus SoundName, e.g. "default_walk".
					stepCueSheet = "default_" + SoundName;
				}

                sound_handle = actor.CreateSound("footstep", stepCueSheet, bindElement, false, 0, false);
            }
        }

        //----------------------------------------------------------------
        /// <summary>
        /// クリップ実行中の処理
        /// </summary>
        /// <param name="clipParameter">クリップパラメータ</param>
        protected override void OnIdle(ClipParameter clipParameter)
        {
        }

        //----------------------------------------------------------------
        /// <summary>
        /// クリップ終了時の処理
        /// </summary>
        /// <param name="clipParameter">クリップパラメータ</param>
        protected override void OnExit(ClipParameter clipParameter)
        {
        }
    }
}
