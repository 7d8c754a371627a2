namespace VELTEVEX
{
    /// <summary>
    /// Helpers shared by the UI and UserService.
    /// </summary>
    public static class CommonUIFunction
    {
        /// <summary>
        /// Sort key for a rarity: Common, Rare, Epic, Legendary, then anything else.
        /// </summary>
        public static int SortByRarity(string rarity)
        {
            switch (rarity)
            {
                case "Common":
                    return 0;
                case "Rare":
                    return 1;
                case "Epic":
                    return 2;
                case "Legendary":
                    return 3;
            }
            return 4;
        }
    }
}
