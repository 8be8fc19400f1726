/*
 * Single callback, OnBeforeSave, for implementers to act on before a save.
 */
namespace Assets.Scripts.Service.Persistence
{
	public interface ISaveListener
	{
		void OnBeforeSave();
	}
}
