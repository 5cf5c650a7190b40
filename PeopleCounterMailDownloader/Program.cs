using System.ServiceProcess;
using PeopleCounterFunctions;

namespace PeopleCounterMailDownloader
{
	static class Program
	{
		static void Main()
		{
			// A service has no one to answer the question about a report that no decode password
			// opens, so such reports are skipped as the Ignore answer does.
			StatisticsThread.ignoreUnsuccessfulOpening = true;
			ServiceBase.Run( new MailDownloader() );
		}
	}
}
