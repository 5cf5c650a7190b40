/*
 * Widens access to two settings files by adding a full-control allow rule for the built-in Users
 * group; their paths come from ResourcesDepository. Each Fix method looks up its path and hands it
 * to GrantAllUsersFullControl. Every failure is logged and reported as false rather than thrown.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PeopleCounterFunctions
{
    public class FilePermissions
    {
        /// <summary>
        /// Returns true only when the file exists and its access rule was written; a missing
        /// resource key or a path error is logged and gives false.
        /// </summary>
        public static bool FixGraphicsSettingsPermissions()
        {
            bool modified = false;
            string graphicsSettingsFilename = null;
            try
            {
                graphicsSettingsFilename = ResourcesDepository.GetString("GraphicsSettingsFullPath");
                modified = GrantAllUsersFullControl(graphicsSettingsFilename);
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Exception in Utilities.FixGraphicsSettingsPermissions(): " + e.Message);
                return false;
            }
            return modified;
        }

        public static bool FixDataAccessSettingsPermissions()
        {
            bool modified = false;
            string dataAccessSettingsFilename = null;
            try
            {
                dataAccessSettingsFilename = ResourcesDepository.GetString("DataAccessSettingsFullPath");
                modified = GrantAllUsersFullControl(dataAccessSettingsFilename);
            }
            catch (Exception e)
            {
                Log.UpdateDevLog("Exception in Utilities.FixDataAccessSettingsPermissions(): " + e.Message);
                return false;
            }
            return modified;
        }

        /// <summary>
        /// Returns false without any change when the file is absent. Returns false after logging
        /// when reading or writing the access list throws, for example when the process lacks the
        /// right to change permissions.
        /// </summary>
        public static bool GrantAllUsersFullControl(string filename)
        {
            System.IO.FileInfo fileInfo = null;
            try
            {
                fileInfo = new System.IO.FileInfo(filename);
                if (fileInfo.Exists)
                {
                    FileSecurity fileSecurity = fileInfo.GetAccessControl();
                    IdentityReference identity = new SecurityIdentifier("S-1-5-32-545"); //This is SID of BUILTIN\\Users. Don't use "BUILTIN\Users", because it won't work in Russian Windows.
                    FileSystemAccessRule ar = new FileSystemAccessRule(identity, FileSystemRights.FullControl, AccessControlType.Allow);
                    // The rule is added to the existing access list, keeping the current entries,
                    // and takes effect only once SetAccessControl writes the list back.
                    fileSecurity.AddAccessRule(ar);
                    fileInfo.SetAccessControl(fileSecurity);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.UpdateDevLog(string.Format("Exception in Utilities.GrantAllUsersFullControl({0}): {1}", filename, ex.Message));
                return false;
            }
        }
    };
}
