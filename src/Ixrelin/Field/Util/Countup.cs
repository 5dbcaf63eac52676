/*
 * Blends a float from a start value toward a target along a timed curve. SetTargetValue starts a
 * new blend from whatever value is current, Update advances the timer by each frame's delta, and
 * CurrentValue computes the blended value on demand.
 */
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.Common;
using UnityEngine;

namespace Ixrelin.Field.Util
{
	public class Countup
	{
		public Countup( float startValue )
		{
			_startValue = startValue;
			_targetValue = startValue;
			_timer = new PreciseTime( 0L );
			_blendTime = new PreciseTime( 0L );
			_curveType = Api.CurveType.Linear;
		}
		
		public void	SetTargetValue( float value, PreciseTime blendTime, Api.CurveType curveType )
		{
			_startValue = CurrentValue;
			_targetValue = value;
			// A zero or negative blend time jumps straight to the target, because CurrentValue
			// then uses ratio 0 with the start equal to the target.
			if( blendTime.Get() <= 0L )
			{
				_startValue = _targetValue;
			}
			_timer = new PreciseTime( 0L );
			_blendTime = blendTime;
			_curveType = curveType;
		}
		
		public float CurrentValue
		{
			get
			{
				float	ratio = 0.0f;
				if( _blendTime.Get() > 0L )
				{
					// Elapsed time divided by blend time, clamped to 0..1 before the curve
					// reshapes it. For example, 0.5 s into a 2 s blend gives 0.25.
					ratio	= (float)( _timer.GetSecond() / _blendTime.GetSecond() );
					if( ratio < 0.0 )
					{
						ratio = 0.0f;
					}
					if( ratio > 1.0f )
					{
						ratio = 1.0f;
					}
					ratio = Api.GetCurveValue( _curveType, ratio, 0.0f, 0.0f );
				}
				return	Mathf.Lerp( _startValue, _targetValue, ratio );
			}
		}
		
		public float TargetValue
		{
			get{ return	_targetValue; }
		}
		
		public void	Update( PreciseTime delta )
		{
			_timer += delta;
		}
		
		public string[] GetDebugString()
		{
			List<string>	result = new List<string>();
			result.Add( "_startValue:" + _startValue );
			result.Add( "_targetValue:" + _targetValue );
			result.Add( "_timer:" + _timer );
			result.Add( "_blendTime:" + _blendTime );
			result.Add( "_curveType:" + _curveType );
			return	result.ToArray();
		}

		
		private float			_startValue = 0.0f;
		private float			_targetValue = 0.0f;
		private PreciseTime		_timer;
		private PreciseTime		_blendTime;
		private Api.CurveType	_curveType;
	}
}
