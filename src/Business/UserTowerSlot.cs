using System.Collections.Generic;

namespace VELTEVEX.Business
{
	/// <summary>
	/// A tower slot and the tower placed on it; TowerId and Unlocked are observed.
	/// </summary>
	public class UserTowerSlot : PropertyNotifier
	{
		public int UserTowerSlotId { get; set; }
		public int Slot { get; set; }

		private int _towerId;
		public int TowerId { get { return _towerId; } set { SetProperty(ref _towerId, value); } }

		private bool _unlocked;
		public bool Unlocked { get { return _unlocked; } set { SetProperty(ref _unlocked, value); } }

		public UserTower UserTower { get; set; }
		public TowerSlot TowerSlot { get; set; }
		public List<UserTower> BuffTowerList { get; set; }
	}
}
