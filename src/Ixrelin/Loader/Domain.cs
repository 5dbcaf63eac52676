namespace Ixrelin.Loader {
	/// <summary>
	/// データドメイン (ロードのスロット番号).
	/// </summary>
	public static class Domain {
		public const int Domain_COMMON = 0;
	}
}
