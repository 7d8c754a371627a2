/*
 * Joins an owned tower's progress with its static rows. Level and IsNew notify observers when they
 * change. GachaLevel, PieceCount, and the current and next upgrade and gacha-level rows are plain
 * properties, so nothing here refreshes them when Level changes.
 */
namespace VELTEVEX.Business
{
	/// <summary>
	/// A tower the player owns; Level and IsNew are observed.
	/// </summary>
	public class UserTower : PropertyNotifier
	{
		public int TowerId { get; set; }

		private int _level;
		public int Level { get { return _level; } set { SetProperty(ref _level, value); } }

		public int GachaLevel { get; set; }
		public int PieceCount { get; set; }

		private bool _isNew;
		public bool IsNew { get { return _isNew; } set { SetProperty(ref _isNew, value); } }

		public Tower Tower { get; set; }
		public TowerSkill TowerSkill { get; set; }
		public TowerUpgrade CurrentTowerUpgrade { get; set; }
		public TowerUpgrade NextTowerUpgrade { get; set; }
		public TowerGachaLevel CurrentTowerGachaLevel { get; set; }
		public TowerGachaLevel NextTowerGachaLevel { get; set; }
		public bool TowerBuffActive { get; set; }
	}
}
