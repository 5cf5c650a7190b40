/*
 * Looks up localized strings from the assembly's embedded PeopleCounterMailDownloader.Resources
 * table, creating one shared ResourceManager on first use and using the calling thread's current
 * culture.
 */
using System.Resources;
using System.Threading;
using System.Reflection;

namespace PeopleCounterMailDownloader
{
	public class MyResources
	{
		private static ResourceManager resourceManager = null;

		public static string GetString( string name )
		{
			// Cretae manager
			if( resourceManager == null )
				resourceManager = new ResourceManager( "PeopleCounterMailDownloader.Resources", Assembly.GetExecutingAssembly() );

			return resourceManager.GetString( name, Thread.CurrentThread.CurrentCulture );
		}
	}
}
