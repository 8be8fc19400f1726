/*
 * Services implement two calls, ServiceInit and ServiceStart, with no arguments or results.
 */
namespace Assets.Scripts.Service
{
	public interface IService
	{
		void ServiceInit();

		void ServiceStart();
	}
}
