namespace VELTEVEX.Business
{
	/// <summary>
	/// An active bonus and the waves it has left; RemainWave is observed.
	/// </summary>
	public class UserBonus : PropertyNotifier
	{
		public int UserBonusId { get; set; }
		public float Amount { get; set; }
		public string BonusType { get; set; }

		private int _remainWave;
		public int RemainWave { get { return _remainWave; } set { SetProperty(ref _remainWave, value); } }
	}
}
