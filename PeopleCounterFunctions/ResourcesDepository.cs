using System.Resources;
using System.Threading;
using System.Reflection;

namespace PeopleCounterFunctions
{
    /// <summary>
    /// Texts and settings of the library (file paths relative to the program folder, registry
    /// paths, service names, XPaths), looked up in the current thread's culture.
    /// </summary>
    public static class ResourcesDepository
    {
        private static ResourceManager resourceManager = new ResourceManager("PeopleCounterFunctions.Resources", Assembly.GetExecutingAssembly());

        public static string GetString(string name)
        {
            return resourceManager.GetString(name, Thread.CurrentThread.CurrentCulture);
        }
    }
}
