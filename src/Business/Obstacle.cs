namespace VELTEVEX.Business
{
	/// <summary>
	/// An obstacle on a map slot and its starting health.
	/// </summary>
	public class Obstacle
	{
		public int ObstacleId { get; set; }
		public int Slot { get; set; }
		public int Health { get; set; }
	}
}
