// Stand-in for the ASCOM Platform's profile store (ASCOM.Utilities.Profile), which no package
// registry serves here. Values are kept in the current user's registry (in files under Mono), one
// key per device type and driver, so they last from one run to the next. A registered driver holds
// its description as the key's default value.
using System;
using Microsoft.Win32;

namespace ASCOM.Utilities
{
    public class Profile : IDisposable
    {
        public string DeviceType { get; set; }

        private string KeyName(string driverId)
        {
            return @"Software\ASCOM\" + DeviceType + @" Drivers\" + driverId;
        }

        public string GetValue(string driverId, string name, string defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName(driverId)))
            {
                object value = (key == null) ? null : key.GetValue(name);
                return (value == null) ? defaultValue : value.ToString();
            }
        }

        public void WriteValue(string driverId, string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName(driverId)))
            {
                key.SetValue(name, value);
                key.Flush();
            }
        }

        public void Register(string driverId, string description)
        {
            WriteValue(driverId, "", description);
        }

        public void Unregister(string driverId)
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyName(driverId), false);
        }

        public void Dispose()
        {
        }
    }
}
