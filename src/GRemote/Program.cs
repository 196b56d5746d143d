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
      // CreateSubKey opens the key or creates it, so the key is usable on first run even before
      // any value exists.
      RegistryKey subKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GRemote");
      bool flag = false;
      // Auto-connect needs both AutoLoad set to "1" and a Default index. Otherwise start-up falls
      // through to the Welcome screen. The port is always 5656.
      if (subKey.GetValue("AutoLoad", "0").ToString() == "1")
      {
        string str1 = subKey.GetValue("Default", "-1").ToString();
        if (str1 != "-1")
        {
          string str2 = subKey.GetValue("IP" + str1, "").ToString();
          string str3 = subKey.GetValue("Password" + str1, "").ToString();
          flag = true;
          Application.Run(new GRemote(str2, 5656, str3, true));
        }
      }
      // This stops Welcome from opening after an auto-connected session closes.
      if (flag)
        return;
      Application.Run(new Welcome());
    }
  }
}
