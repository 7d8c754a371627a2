namespace VELTEVEX.Views
{
    /// <summary>
    /// GameObject tags compared in code.
    /// </summary>
    public class Tags
    {
        public const string Enemy = "Enemy";
    }
}
