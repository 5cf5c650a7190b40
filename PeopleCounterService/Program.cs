/*
 * Entry point that hands a CounterService to the service control manager and returns once the
 * service has stopped.
 */
using System.ServiceProcess;

namespace PeopleCounterService
{
	static class Program
	{
		static void Main()
		{
			ServiceBase.Run( new CounterService() );
		}
	}
}
