/*
 * Chooses the first form. When AutoLoad is "1" and a Default exists, it reads that profile's IP
 * and password and runs GRemote straight away on port 5656. In every other case it shows Welcome.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace GRemote
{
  internal static class Program
  {
    [MTAThread]
    private static void Main()
    {
      RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
      bool autoConnected = false;
      if (registryKey.GetValue("AutoLoad", "0").ToString() == "1")
      {
        // "-1" is the fallback when Default is absent; otherwise Default is used as the suffix of
        // the IP and Password value names.
        string defaultProfile = registryKey.GetValue("Default", "-1").ToString();
        if (defaultProfile != "-1")
        {
          string ip = registryKey.GetValue("IP" + defaultProfile, "").ToString();
          string password = registryKey.GetValue("Password" + defaultProfile, "").ToString();
          autoConnected = true;
          Application.Run(new GRemote(ip, 5656, password, true));
        }
      }
      if (autoConnected)
        return;
      Application.Run(new Welcome());
    }
  }
}
