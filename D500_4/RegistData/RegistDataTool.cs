/*
 * Reads and writes string values under HKLM\SOFTWARE\DA241T\language in the registry.
 * GetRegistData returns null when the DA241T or language key is absent or the named value is
 * missing, while WTRegedit creates both keys as needed before setting the value. Both open
 * SOFTWARE with write access, so they need write rights under the local machine hive.
 */
using System.Windows;
using Microsoft.Win32;



namespace D500._4.RegistData
{
    public class RegistDataTool
    {
        public string GetRegistData(string name)
        {
            RegistryKey RK = Registry.LocalMachine;
            RegistryKey RKSoftware = RK.OpenSubKey("SOFTWARE", true);
            RegistryKey RKa = RKSoftware.OpenSubKey("DA241T", true);
            if (RKa == null)
            {
                RKSoftware.Close();
                return null;
            }
            else
            {
                RegistryKey RKc = RKa.OpenSubKey("language", true);
                if (RKc == null)
                {
                    RKa.Close();
                    RKSoftware.Close();
                    return null;
                }
                else
                {
                    object value = RKc.GetValue(name);
                    RKc.Close();
                    RKa.Close();
                    RKSoftware.Close();
                    // Values of other kinds, such as a DWORD, come back in their ToString form.
                    return value == null ? null : value.ToString();
                }
            }
        }
        public void WTRegedit(string name, string tovalue)
        {
            RegistryKey RK = Registry.LocalMachine;
            RegistryKey RKSoftware = RK.OpenSubKey("SOFTWARE", true);
            // CreateSubKey opens the key if it already exists, so repeated writes reuse it and
            // overwrite a value of the same name.
            RegistryKey RKa = RKSoftware.CreateSubKey("DA241T");
            RegistryKey RKc = RKa.CreateSubKey("language");
            RKc.SetValue(name, tovalue);
            RKc.Close();
            RKa.Close();
            RKSoftware.Close();
        }
    }
}
