namespace Ixrelin
{
	namespace Battle
	{
#region enum & structure

		/// <summary>
		/// 敵のタイプ
		/// </summary>
		public enum EnemyType
		{
			None = 0,
			Demon,
			God,
			Cryptid,
			Machine,
			Human,
			PadGod,
			
			/// <summary>
			/// Attendant kinds start at 50, apart from the main kinds 0 to 6.
			/// </summary>
			AttendantAttack = 50,							///< お供タイプ
			AttendantSupport,								///< お供タイプ
			AttendantAlmighty,								///< お供タイプ

			/// <summary>
			/// An empty type slot of an enemy record.
			/// </summary>
			Undefined = None,
		}
		
#endregion
	}
}
