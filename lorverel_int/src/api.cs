using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace RallaTra.Sdk.Core
{
  /// <summary>
  /// The SDK core behind lorverel.NativeApi. Settings are plain static members read by the consent
  /// dialog and the service start; the choice, the uuid and the bw figure live in the data folder.
  /// </summary>
  public static class api
  {
    public enum dlg_pos_type_t { center_screen, custom }
    public enum dlg_flavour_t { classic, compact }
    public enum peer_txt_t { Agree, Accept, Yes, Continue }
    public enum not_peer_txt_t { Disagree, Decline, No, Skip }

    public static string appid, txt_culture, bg_color, btn_color, txt_color, app_name_color, app_name;
    public static string tos_link, logo_link, OptOutText, benefit_txt, benefit, AgreeBtn, DisagreeBtn, Campaign;
    public static bool beta_enabled;
    public static dlg_pos_type_t dlg_pos_type;
    public static dlg_flavour_t dlg_flavour;
    internal static double pos_top, pos_left;

    const string service = "lorverel";

    internal static string data_path(string name)
    {
      string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lorverel");
      Directory.CreateDirectory(dir);
      return Path.Combine(dir, name);
    }

    public static void dlg_pos(double top, double left)
    {
      pos_top = top;
      pos_left = left;
    }

    static string choice_path(string id)
    {
      return data_path("choice_" + id);
    }

    static int read_choice(string id)
    {
      string path = choice_path(id);
      return File.Exists(path) ? int.Parse(File.ReadAllText(path)) : 0;
    }

    /// <summary>0 when nothing is recorded for appid, 1 for peer, 2 for not peer.</summary>
    public static int choice
    {
      get { return read_choice(appid); }
      set { File.WriteAllText(choice_path(appid), value.ToString()); }
    }

    public static string uuid
    {
      get
      {
        string path = data_path("uuid");
        if (!File.Exists(path))
          File.WriteAllText(path, "sdk-win-" + Guid.NewGuid().ToString("N"));
        return File.ReadAllText(path);
      }
    }

    public static void init(string appid, bool skip_consent = false)
    {
      if (appid != null) api.appid = appid;
      FixServiceStatus();
    }

    public static void init_ui(string appid, bool skip_consent = false)
    {
      if (appid != null) api.appid = appid;
      if (choice == 0 && !skip_consent)
        using (ConsentDialog dialog = new ConsentDialog())
          dialog.ShowDialog();
      FixServiceStatus();
    }

    public static void init_monitor(string appid)
    {
      init(appid);
    }

    public static void uninit()
    {
      StopService();
    }

    /// <summary>The service runs while the choice recorded for id is peer.</summary>
    public static void check_peer(string id)
    {
      if (read_choice(id) == 1)
        StartService();
      else
        StopService();
    }

    public static void FixServiceStatus()
    {
      check_peer(appid);
    }

    static void sc(string args)
    {
      ProcessStartInfo psi = new ProcessStartInfo("sc", args) { UseShellExecute = false, CreateNoWindow = true };
      using (Process p = Process.Start(psi))
        p.WaitForExit();
    }

    public static void StartService()
    {
      sc(string.Format("start {0} \"appid={1}\" \"campaign={2}\" \"beta={3}\"", service, appid, Campaign, beta_enabled ? 1 : 0));
    }

    public static void StopService() { sc("stop " + service); }
    public static void Pause() { sc("pause " + service); }
    public static void Resume() { sc("continue " + service); }

    public static void SetServiceAutoStart(bool enable)
    {
      sc("config " + service + " start= " + (enable ? "auto" : "demand"));
    }

    /// <summary>
    /// The byte count the service wrote to "bw" (0 when absent): the number when raw, else a figure
    /// with a unit in 1024 steps.
    /// </summary>
    public static string get_bw(bool raw)
    {
      string path = data_path("bw");
      long bytes = File.Exists(path) ? long.Parse(File.ReadAllText(path).Trim()) : 0;
      if (raw) return bytes.ToString();
      string[] units = { "B", "KB", "MB", "GB" };
      double v = bytes;
      int i = 0;
      for (; v >= 1024 && i < units.Length - 1; i++)
        v /= 1024;
      return v.ToString("0.##", CultureInfo.InvariantCulture) + " " + units[i];
    }
  }

  public static class ApiLogger
  {
    /// <summary>Appends one line: time, source, endpoint and args, to lorverel.log.</summary>
    public static void Write(string source, string endpoint, params object[] args)
    {
      File.AppendAllText(api.data_path("lorverel.log"),
        DateTime.Now.ToString("o") + "\t" + source + "\t" + endpoint + "\t" + string.Join(" ", args) + Environment.NewLine);
    }
  }
}
