/*
 * Animates the field menu's region map from its current position and scale toward a target over a
 * blend time. Position and scale are eased with different curves. Construct it, call Update with
 * each frame's delta, and poll IsEnd. The constructor sets Api._regionMapAutoMoving and IsEnd
 * clears it once the timer reaches the blend time.
 */
using UnityEngine;

namespace Ixrelin.Field {
	public class MoveRegionMap {
		Vector3 _target;
		Vector3 _current;
		float _blendTime;
		float _startScale;
		float _targetScale;

		Ixrelin.Common.PreciseTime _timer;

		public MoveRegionMap( Vector3 target , float time , float scale ) {
			_target = target;
			_current = Gui.Api.GetFielMenuPosition();
			_blendTime = time;
			_timer = new Common.PreciseTime( 0 );
			_startScale = Gui.Api.GetFieldMenu().MapScale;
			_targetScale = scale;

			//目的地が遠いか近いかで時間調整をする
			float distance = 0.3f;
			float now = ( _current - _target ).magnitude;
			if( now < distance ) {
				_blendTime *= ( now / distance );
			}

			Api._regionMapAutoMoving = true;
		}

		public bool IsEnd() {
			bool a = _timer.GetSecond() >= _blendTime ? true : false;
			if( a ) {
				Api._regionMapAutoMoving = false;
			}
			return a;
		}

		public void Update( Common.PreciseTime delta ) {
			_timer += delta;
			float seconds = _timer.GetSecond();
			float t = seconds / _blendTime;
			if( t > 1.0f ) {
				t = 1.0f;
			}

			float moveCurveStart = Api.GetCurveValue( Api.CurveType.FastInSlowOut , t , 0f , 0f );

			//スケール変更用
			float scaleCurveStart = Api.GetCurveValue( Api.CurveType.SlowInFastOut , t , 0f , 0f );
			float target = _targetScale - _startScale;
			float scale = target * scaleCurveStart + _startScale;
			// The scale is written only while the map's scale still differs from the target scale.
			if( Mathf.Abs(_targetScale - Ixrelin.Gui.Api.GetFieldMenu().MapScale) > 0.000001f ){
				Gui.Api.GetFieldMenu().MapScale = scale;
			}
			Vector3 dist = _target - _current;
			dist.Scale( new Vector3( moveCurveStart , moveCurveStart , moveCurveStart ) );

			Vector3 now = _current + dist;
			Gui.Api.SetFieldMenuPosition( now, Vector3.zero );
		}
	}
}
