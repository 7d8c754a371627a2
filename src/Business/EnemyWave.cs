/*
 * Plain data with no logic: each row holds one enemy's combat, drop and summon settings for one
 * wave of a map, found by MapId, Wave and EnemyId, and nothing here checks ranges or fills in
 * defaults.
 */
namespace VELTEVEX.Business
{
	/// <summary>
	/// The stats of an enemy in a given wave of a map.
	/// </summary>
	public class EnemyWave
	{
		public int EnemyWaveId { get; set; }
		public int MapId { get; set; }
		public int Wave { get; set; }
		public string EnemyType { get; set; }
		public int EnemyId { get; set; }
		public int SummonerId { get; set; }
		public int SummonWeight { get; set; }
		public int Health { get; set; }
		public float Defence { get; set; }
		public int MovementSpeed { get; set; }
		public int Attack { get; set; }
		public float Speed { get; set; }
		public float Range { get; set; }
		public string HeroActionType { get; set; }
		public int CoinDropAmount { get; set; }
		public float OrbDropChance { get; set; }
		public int OrbDropAmount { get; set; }
		public float GemDropChance { get; set; }
	}
}
