namespace VELTEVEX.Business
{
	/// <summary>
	/// An obstacle still standing and its health.
	/// </summary>
	public class UserObstacle
	{
		public int UserObstacleId { get; set; }
		public int Slot { get; set; }
		public int Health { get; set; }
		public Obstacle Obstacle { get; set; }
	}
}
