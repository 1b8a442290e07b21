using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using InstallerUI;
using Xunit;

public class ConfTests
{
  [Fact]
  public void InstallIdComesFromItsFileOrIsGenerated()
  {
    string installDir = Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N"));
    // InstallDir is shared static state, so it is reset in finally.
    Conf.InstallDir.Set(installDir);
    string idFile = Conf.InstallIDPath;
    // The data folder sits under common application data, so the test needs write access there.
    Directory.CreateDirectory(Path.GetDirectoryName(idFile));
    try
    {
      // Conf.Uuid keeps its first non-null result, so the cases that leave it unset come first.
      File.WriteAllText(idFile, "no colon");
      Assert.Null(Conf.Uuid);
      File.WriteAllText(idFile, "abc:xyz");
      Assert.Equal("sdk-win-abc", Conf.Uuid);
      // Holds only if no earlier test in this process generated an ID, because the flag is never
      // cleared.
      Assert.False(Conf.GeneratedUUID.Value);

      // Clears the private cache by name to reach the generating branch. Renaming s_uuid breaks
      // this line.
      typeof(Conf).GetField("s_uuid", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      File.Delete(idFile);
      Assert.Matches("^sdk-win-[0-9a-f]{32}$", Conf.Uuid);
      Assert.True(Conf.GeneratedUUID.Value);
    }
    finally
    {
      // Removes the data folder; installDir itself is never created.
      Directory.Delete(Path.GetDirectoryName(idFile), true);
      Conf.InstallDir.Reset();
    }
  }

  [Fact]
  public void OptionRules()
  {
    Conf.Option<string> opt = new Conf.Option<string>("o", "def");
    List<string> told = new List<string>();
    opt.SetNotify(told.Add);
    Assert.False(opt.IsCustom);
    opt.Set("mine");
    Assert.True(opt.IsCustom);

    opt.Lock();
    Assert.Equal(new[] { "mine" }, told);
    // Locked, so both Set and the unforced Reset are ignored.
    opt.Set("other");
    opt.Reset();
    Assert.Equal("mine", opt.Value);
    opt.Reset(force: true);
    Assert.False(opt.IsLocked);
    Assert.Equal("def", opt.Value);
    opt.Set("again");
    Assert.Equal("again", opt.Value);
  }
}
