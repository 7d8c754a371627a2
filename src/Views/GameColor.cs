/*
 * Holds fixed UI colours built from Color32 components in the 0–255 range, all with alpha 255.
 * Each Color32 converts to a Color whose channels are divided by 255.
 */
using UnityEngine;

namespace VELTEVEX.Views
{
    /// <summary>
    /// The UI colours: rarity frames, level backgrounds, foregrounds and texts, the currencies, and
    /// the text outlines of the green, grey and blue buttons.
    /// </summary>
    public static class GameColor
    {
        /// <summary>
        /// Each rarity has four shades, listed in the order Common, Rare, Epic, Legendary, the
        /// order that CommonUIFunction.SortByRarity ranks 0 to 3.
        /// </summary>
        public static readonly Color Common = new Color32(176, 176, 176, 255);
        public static readonly Color Rare = new Color32(66, 153, 235, 255);
        public static readonly Color Epic = new Color32(170, 90, 230, 255);
        public static readonly Color Legendary = new Color32(245, 170, 40, 255);

        /// <summary>
        /// Every channel is lower than in the matching frame colour, e.g. Rare 35,95,165 against
        /// 66,153,235.
        /// </summary>
        public static readonly Color CommonLevelBackground = new Color32(110, 110, 110, 255);
        public static readonly Color RareLevelBackground = new Color32(35, 95, 165, 255);
        public static readonly Color EpicLevelBackground = new Color32(105, 45, 150, 255);
        public static readonly Color LegendaryLevelBackground = new Color32(170, 100, 15, 255);

        /// <summary>
        /// Every channel is higher than in the matching frame colour, e.g. Common 215 against 176.
        /// </summary>
        public static readonly Color CommonForeground = new Color32(215, 215, 215, 255);
        public static readonly Color RareForeground = new Color32(140, 200, 250, 255);
        public static readonly Color EpicForeground = new Color32(210, 160, 250, 255);
        public static readonly Color LegendaryForeground = new Color32(255, 215, 120, 255);

        /// <summary>
        /// These are darker again, e.g. Legendary 200,110,0 against its frame's 245,170,40.
        /// </summary>
        public static readonly Color CommonText = new Color32(90, 90, 90, 255);
        public static readonly Color RareText = new Color32(25, 100, 190, 255);
        public static readonly Color EpicText = new Color32(120, 50, 175, 255);
        public static readonly Color LegendaryText = new Color32(200, 110, 0, 255);

        public static readonly Color Coin = new Color32(255, 200, 40, 255);
        public static readonly Color Gem = new Color32(240, 70, 140, 255);
        public static readonly Color Orb = new Color32(60, 210, 220, 255);

        public static readonly Color GreenOutline = new Color32(52, 89, 2, 255);
        public static readonly Color GreyOutline = new Color32(80, 80, 80, 255);
        public static readonly Color BlueOutline = new Color32(20, 70, 130, 255);
    }
}
