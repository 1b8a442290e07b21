using System;
using System.IO;

namespace InstallerUI
{
  class Conf
  {
    private static string s_uuid = null;
    public static string InstallIDPath
    {
      get { return Path.Combine(Util.DataFolderFor(InstallDir.Value), "lorverel_install_id"); }
    }
    public static string Uuid
    {
      get
      {
        // The first successful result is cached for the process, so later changes to InstallDir or
        // the ID file are not seen; a null result is not cached and the file is read again next
        // time.
        if (s_uuid != null) return s_uuid;
        String installIDPath = InstallIDPath;
        if (!File.Exists(installIDPath))
        {
          // Only this branch sets RawUUID and the GeneratedUUID flag; when the ID comes from the
          // file both keep their prior values.
          GeneratedUUID.Set(true);
          RawUUID = Util.bin_to_hex(Guid.NewGuid().ToByteArray());
          s_uuid = "sdk-win-" + RawUUID;
          return s_uuid;
        }
        string raw = File.ReadAllText(installIDPath);
        int idx = raw.IndexOf(":");
        // A file without a colon yields null rather than an ID.
        if (idx == -1) return null;
        // Only the text before the first colon is kept, so "abc:xyz" gives "sdk-win-abc".
        s_uuid = "sdk-win-" + raw.Substring(0, idx);
        return s_uuid;
      } // get
    } // Uuid
    public static string RawUUID;

    public static Option<string> InstallDir =
      new Option<string>("installDir", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Bright VPN"));
    public static Option<string> RefId = new Option<string>("refId", "0");
    public static Option<string> Affiliate = new Option<string>("affiliate", "0");
    public static Option<string> Campaign = new Option<string>("campaign", "");
    public static Option<bool> UserConsent = new Option<bool>("userConsent", true);
    public static Option<bool> RunAfterInstall = new Option<bool>("runAfterInstall", true);
    public static Option<bool> RunOnStartup = new Option<bool>("runOnStartup", true);
    public static Option<bool> CreateDesktopShortcut = new Option<bool>("createDesktopShortcut", true);
    public static Option<bool> Installing = new Option<bool>("installing", false);
    public static Option<bool> Cancelled = new Option<bool>("cancelled", false);
    public static Option<bool> GeneratedUUID = new Option<bool>("generatedUUID", false);
    public static Option<bool> ConfirmResult = new Option<bool>("confirmResult", false);
    public static Option<bool> ShowConfirm = new Option<bool>("showConfirm", true);
    public static Option<bool> ShowOops = new Option<bool>("showOops", false);

    public class Option<T>
    {
      private String _name;
      private readonly T _default;
      private T _current;
      private Action<T> _notify = null;

      public Option(String name, T defaultValue)
      {
        _name = name;
        _default = defaultValue;
        _current = defaultValue;
      }

      public Option(Option<T> opt)
        : this(opt._name, opt._default)
      {
        _current = opt._current;
      }

      /// <summary>
      /// True when the current value differs from the default; a null default throws here.
      /// </summary>
      public bool IsCustom { get { return !_default.Equals(_current); } }
      public bool IsLocked { get; private set; }
      public T Value { get { return _current; } }

      public Option<T> Set(T value)
      {
        // A locked option silently ignores new values but still returns itself for chaining.
        if (IsLocked) return this;

        _current = value;
        return this;
      }

      public void Reset(bool force = false, bool unsetNotify = false)
      {
        // Only a forced reset clears a lock; an unforced one leaves a locked value untouched.
        if (IsLocked && ! force) return;
        _current = _default;
        if (force) IsLocked = false;
        if (unsetNotify) _notify = null;
      }

      public void UnLock()
      {
        IsLocked = false;
      }

      public void Lock()
      {
        IsLocked = true;
        // Listeners are told only when the option is locked, not on Set, and receive the value at
        // that moment.
        _notify?.Invoke(_current);
      }

      public void SetNotify(Action<T> notify)
      {
        _notify = notify;
      }
    }
  }
}
