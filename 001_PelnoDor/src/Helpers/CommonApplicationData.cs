/*
 * Creates a folder under the machine-wide application data folder and, when allUsers is set on
 * Windows NT, gives the built-in Users group full control of it, inherited by its subfolders and
 * files.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PelnoDor.Helpers
{
    /// <summary>
    /// Crea la cartella %ProgramData%\company\application; con allUsers concede a tutti gli utenti la scrittura (dove il sistema ha le ACL).
    /// </summary>
    public class CommonApplicationData
    {
        public CommonApplicationData(string companyFolder, string applicationFolder, bool allUsers)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyFolder, applicationFolder);
            // CreateDirectory returns the existing folder when it is already there, so running
            // this on every start leaves earlier contents alone.
            DirectoryInfo directory = Directory.CreateDirectory(path);
            if (allUsers && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                DirectorySecurity security = directory.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
                // AddAccessRule changes only the in-memory copy of the ACL; nothing reaches the
                // folder until this call.
                directory.SetAccessControl(security);
            }
        }
    }
}
