/*
 * A Unity component that creates an effect from a pack name and sub-resource at Start, bound to
 * its own GameObject and transform. It then mirrors enable and disable into the effect's active
 * state, and on destroy turns looping off for an effect that has not finished.
 */
using UnityEngine;

namespace Ixrelin.Field
{
    public class FieldEffectMarker : MonoBehaviour
    {
		/// <summary>エフェクトパック名</summary>
		public string	packName;
		/// <summary>VFXのパス</summary>
		public string	vfxName;

		private Ixrelin.Effect.Api.EffectHandle		effect_handle;

        // Use this for initialization
        void	Start()
		{
			// Bind先の設定
			Ixrelin.Effect.Api.CreateInstanceArg	arg = new Ixrelin.Effect.Api.CreateInstanceArg();
			// packName and vfxName must be set before Start runs, because they are read only here.
			arg.m_strResourceName	= packName;
			arg.m_strSubResource	= vfxName;
			arg.m_BindActor			= gameObject;
			arg.m_BindTransform		= transform;
			arg.m_EffectLayer		= Effect.Constants.EffectLayer.Default;
			effect_handle = Ixrelin.Effect.Api.CreateInstance( arg );
		}

        // Update is called once per frame
        void	Update()
		{
        }

		/// <summary>Enable時に呼ばれるコールバック</summary>
		void OnEnable()
		{
			Ixrelin.Effect.Api.SetEffectActive( effect_handle, true );
		}

		/// <summary>Disable時に呼ばれるコールバック</summary>
		void OnDisable()
		{
			Ixrelin.Effect.Api.SetEffectActive( effect_handle, false );
		}

		/// <summary>Destroy時に呼ばれるコールバック</summary>
		void OnDestroy()
		{
			// Looping is switched off only for an effect still running; a finished handle is left
			// alone.
			if( !Ixrelin.Effect.Api.IsFinishEffect( effect_handle ) )
				Ixrelin.Effect.Api.SetEffectLoopOff( effect_handle );
		}
    }
}
