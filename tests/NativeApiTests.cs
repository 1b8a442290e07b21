using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using lorverel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class NativeApiTests
{
  internal static readonly string Data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lorverel");

  // A NUL-terminated UTF-8 buffer, as a native host passes text.
  internal static byte[] C(string s) { return Encoding.UTF8.GetBytes(s + "\0"); }

  static string Query()
  {
    ProcessStartInfo psi = new ProcessStartInfo("sc", "query lorverel") { UseShellExecute = false, RedirectStandardOutput = true };
    using (Process p = Process.Start(psi))
      return p.StandardOutput.ReadToEnd();
  }

  static string Take(sbyte* s)
  {
    string r = new string(s);
    Marshal.FreeHGlobal((IntPtr)s);
    return r;
  }

  // Mono compiles a method before running its class's static constructor, so the first NativeApi
  // call must reach no lorverel_int type: this one runs the constructor that loads the embedded copy.
  public NativeApiTests() { NativeApi.test_mode = true; }

  [Fact]
  public void PlainInitStartsThePeerServiceWithItsArgumentsAndControlsIt()
  {
    NativeApi.set_appid("other");
    NativeApi.set_choice_peer();
    NativeApi.set_appid("svc");
    NativeApi.clear_choice();
    NativeApi.fix_service_status();
    Assert.Contains("STATE: STOPPED", Query());

    NativeApi.set_choice_peer();
    fixed (byte* campaign = C("spring"), id = C("svc"))
    {
      NativeApi.set_campaign_int((sbyte*)campaign);
      NativeApi.enable_beta();
      NativeApi.init_test((sbyte*)id);
    }
    Assert.Contains("STATE: RUNNING", Query());
    Assert.Contains("ARGS: appid=svc campaign=spring beta=1", Query());

    NativeApi.pause();
    Assert.Contains("STATE: PAUSED", Query());
    NativeApi.resume();
    Assert.Contains("STATE: RUNNING", Query());
    NativeApi.set_service_auto_start(1);
    Assert.Contains("START_TYPE: auto", Query());
    NativeApi.set_service_auto_start(0);
    Assert.Contains("START_TYPE: demand", Query());
    NativeApi.stop_service();
    Assert.Contains("STATE: STOPPED", Query());

    NativeApi.clear_choice();
    NativeApi.check_peer("other");
    Assert.Contains("STATE: RUNNING", Query());
    NativeApi.init_monitor("svc");
    Assert.Contains("STATE: STOPPED", Query());
  }

  [Fact]
  public void ChoiceIsRecordedPerAppId()
  {
    NativeApi.set_appid("first");
    NativeApi.set_choice_peer();
    Assert.Equal(1, NativeApi.get_choice());
    NativeApi.set_choice_not_peer();
    Assert.Equal(2, NativeApi.get_choice());
    Assert.Equal("2", File.ReadAllText(Path.Combine(Data, "choice_first")));

    NativeApi.set_appid("never-chosen");
    Assert.Equal(0, NativeApi.get_choice());
    NativeApi.set_appid("first");
    NativeApi.clear_choice();
    Assert.Equal(0, NativeApi.get_choice());
  }

  [Fact]
  public void FiguresAreFreshStringsForTheHost()
  {
    string bw = Path.Combine(Data, "bw");
    File.Delete(bw);
    Assert.Equal("0", Take(NativeApi.get_bw_int(1)));
    Assert.Equal("0 B", Take(NativeApi.get_bw_int(0)));
    File.WriteAllText(bw, "1572864");
    Assert.Equal("1572864", Take(NativeApi.get_bw_int(1)));
    Assert.Equal("1.5 MB", Take(NativeApi.get_bw_int(0)));
    File.Delete(bw);

    string uuid = Take(NativeApi.get_uuid());
    Assert.Matches("^sdk-win-[0-9a-f]{32}$", uuid);
    Assert.Equal(uuid, Take(NativeApi.get_uuid()));
  }

  [Fact]
  public void EveryCallLeavesALogLine()
  {
    string log = Path.Combine(Data, "lorverel.log");
    NativeApi.set_appid("logged");
    int before = File.ReadAllLines(log).Length;
    NativeApi.set_txt_color_int("#102030");
    NativeApi.get_choice();
    string[] lines = File.ReadAllLines(log).Skip(before).ToArray();
    Assert.Equal(3, lines.Length);
    Assert.Contains("\tCLR int\tset_txt_color_int\t", lines[0]);
    Assert.EndsWith("\tget_choice__post\t0", lines[2]);
  }
}
