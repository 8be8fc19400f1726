/*
 * Parameterless delegate type returning nothing, used as an alarm callback signature.
 */
namespace Assets.Scripts.Service.DateTime
{
	public delegate void AlarmCallback();
}
