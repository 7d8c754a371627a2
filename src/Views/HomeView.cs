namespace VELTEVEX.Views
{
    /// <summary>
    /// Flag the gacha reveal sets once its result is on screen; nothing reads it.
    /// </summary>
    public static class HomeView
    {
        public static bool IsPanelShown { get; set; }
    }
}
