namespace Ixrelin.Battle
{
	/// <summary>
	/// Field values of a damage source record (RecordSheet11.Record).
	/// </summary>
	public class BattleDamageSourceDef
	{
		/// <summary>
		/// GetDirectHitType: where the hit or the spawned source is placed.
		/// </summary>
		public enum DirectHitType
		{
			DamageTargetDefaultAndOwnerRotation = 0,
			OwnerElementId,
			TargetElementId,
			Blast,
			WeponElementId,
		}

		/// <summary>
		/// GetColliderType: a trigger shape for a spawned source, or a hit made at once on the
		/// target (Direct) or on everyone the target rule picks (Field).
		/// </summary>
		public enum ColliderType
		{
			None = 0,
			Sphere,
			Capsule,
			Box,
			Direct,
			Field,
		}

		/// <summary>
		/// GetTarget: who a Field hit may take besides the request target.
		/// </summary>
		public enum Target
		{
			Owner = 1,
			AllExceptTargetOwner,
			AllExceptTargetOwnerTarget,
		}

		/// <summary>
		/// GetTargetRange, numbered as Db.Api.CARD_ABILITY_TARGET_TYPE (single, range, all).
		/// </summary>
		public enum TargetRange
		{
			Single = 0,
			All = 2,
		}
	}
}
