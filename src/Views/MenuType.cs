/*
 * Holds string constants naming four menu modes, each value matching its constant name.
 */
namespace VELTEVEX.Views
{
    public class MenuType
    {
        public const string HUD = "HUD";
        public const string Menu = "Menu";
        public const string Edit = "Edit";
        public const string TowerSetup = "TowerSetup";
    }
}
