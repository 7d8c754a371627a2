namespace VELTEVEX.Views
{
    /// <summary>
    /// The area shapes of a tower skill (TowerSkill.AOEType holds one of these strings).
    /// </summary>
    public class AOEType
    {
        public const string None = "None";
        public const string Circle = "Circle";
        public const string SurroundCircle = "SurroundCircle";
        public const string ForwardLine = "ForwardLine";
        public const string ForwardSquare = "ForwardSquare";
    }
}
