/*
 * Looks up localized strings by name for the current thread's culture, creating the resource
 * manager for this assembly's resources on first use and reusing it afterwards.
 */
using System;

namespace StatisticsGraphics
{
    //Acess to translated string resourses
    public class MyResources
    {
        private static System.Resources.ResourceManager resourceManager = null;
        public static String GetString(String name)
        {
            if (resourceManager == null)
                resourceManager = new System.Resources.ResourceManager("StatisticsGraphics.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            return resourceManager.GetString(name, System.Threading.Thread.CurrentThread.CurrentCulture);
        }
    
    }


}
