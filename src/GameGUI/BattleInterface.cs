namespace GameGUI
{
	/// <summary>
	/// The battle screen's interface modes.
	/// </summary>
	public enum BattleInterface
	{
		Battle,
		BattleComplete,
		LetterboxMode,
		PrepareEnemy,
		PreparePlayerPreviewEnemy,
		PreparePlayerNoPreviewEnemy
	}
}
