using VELTEVEX.Business;

namespace VELTEVEX.Views
{
    /// <summary>
    /// One entry of a wave's enemy sequence: a pause of Delay seconds, or EnemyCount enemies of
    /// EnemyWave.
    /// </summary>
    public class WaveNode
    {
        public float Delay { get; set; }

        public int EnemyCount { get; set; }

        public EnemyWave EnemyWave { get; set; }
    }
}
