using System;
using System.IO;

namespace InstallerUI
{
  static class Util
  {
    /// <summary>
    /// The folder named after the install folder's own name, under the machine's common
    /// application data folder.
    /// </summary>
    public static string DataFolderFor(string installDir)
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        Path.GetFileName(installDir.TrimEnd('\\', '/')));
    }

    /// <summary>Two lowercase hex digits a byte.</summary>
    public static string bin_to_hex(byte[] bytes)
    {
      return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
    }
  }
}
