/*
 * Describes a timed debuff by type name, amount and duration; DebuffType lists the type names as
 * string constants.
 */
namespace VELTEVEX.Services
{
	public class Debuff
	{
		public string DebuffType;
		public float Amount;
		public float Duration;
	}

	public class DebuffType
	{
		public const string Stun = "Stun";
		public const string Freeze = "Freeze";
		public const string Speed = "Speed";
	    public const string Defence = "Defence";
	}
}
