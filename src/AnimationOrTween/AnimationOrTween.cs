using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Signed values, so Reverse and Forward are negatives of each other and Toggle is 0.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// Play the animation in reverse.
		/// </summary>

		Reverse = -1,

		/// <summary>
		/// Toggle the animation's state.
		/// </summary>

		Toggle = 0,

		/// <summary>
		/// Play the animation in a forward direction.
		/// </summary>

		Forward = 1,
	}

	public enum EnableCondition
	{
		/// <summary>
		/// Do nothing. The object must remain enabled.
		/// </summary>

		DoNothing = 0,

		/// <summary>
		/// Enable the object and play the animation.
		/// </summary>

		EnableThenPlay = 1,
	}

	/// <summary>
	/// DisableAfterReverse and DisableAfterForward carry the same sign as the Direction they
	/// follow.
	/// </summary>
	public enum DisableCondition
	{
		/// <summary>
		/// After the animation finishes playing backwards, DisableAfterReverse().
		/// </summary>

		DisableAfterReverse = -1,

		/// <summary>
		/// Do nothing. The object must remain active.
		/// </summary>

		DoNotDisable = 0,

		/// <summary>
		/// Disable the object after the animation finishes playing.
		/// </summary>

		DisableAfterForward = 1,
	}
}
