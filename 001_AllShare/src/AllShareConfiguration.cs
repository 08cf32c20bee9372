/*
 * Holds two static paths under the user's roaming application-data folder: the update temp folder
 * and the updater executable placed inside it.
 */
using System;
using System.Windows;

namespace AllShare
{
    public class AllShareConfiguration
    {
        public static String UpdateTempFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Samsung\AllShare\UpdateTemp";
        public static String UpdateAgentPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Samsung\AllShare\UpdateTemp\AllShareUpdate.exe";
    }


}
