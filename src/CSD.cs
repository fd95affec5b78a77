using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TakeOwnershipEx
{
    static class CSD
    {
        public static string IniFileDir;
        public static string IniFileName;
        public static IniFile oIniFile;

        // The group is named by its well-known SID, since its name is translated on localized Windows.
        public static SecurityIdentifier AdmAccount = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
        public static FileSystemAccessRule fsRule = new FileSystemAccessRule(AdmAccount, FileSystemRights.FullControl, AccessControlType.Allow);

        public static void InitializeIniFile()
        {
            IniFileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TakeOwnershipEx");
            Directory.CreateDirectory(IniFileDir);
            IniFileName = Path.Combine(IniFileDir, "TakeOwnershipEx.ini");
            oIniFile = new IniFile(IniFileName);
        }
    }
}
