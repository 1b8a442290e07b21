using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using lorverel;
using Xunit;

public unsafe class ConsentDialogTests
{
  static Form Dialog()
  {
    // Polls up to 200 times at 50 ms, about 10 seconds.
    for (int i = 0; i < 200; i++, Thread.Sleep(50))
      if (Application.OpenForms.Count > 0) return Application.OpenForms[0];
    throw new TimeoutException("no consent dialog");
  }

  static Control Find(Control parent, string text)
  {
    foreach (Control c in parent.Controls)
    {
      // Exact text match, taking the first hit in depth-first order.
      if (c.Text == text) return c;
      Control inner = Find(c, text);
      if (inner != null) return inner;
    }
    return null;
  }

  // Runs the call that shows the dialog; meanwhile finds the window, checks it and acts on it.
  static void OnDialog(Action show, Action<Form> act)
  {
    // Runs on another thread because show() blocks this one in ShowDialog. Invoke moves the checks
    // onto the dialog's own thread.
    Task answer = Task.Run(() => { Form f = Dialog(); f.Invoke((Action)(() => act(f))); });
    show();
    answer.Wait();
  }

  static void Click(Form f, string label) { ((Button)Find(f, label)).PerformClick(); }

  // The UI path; as in NativeApiTests, a first call that runs NativeApi's static constructor.
  public ConsentDialogTests() { NativeApi.test_mode = false; }

  [Fact]
  public void AgreeRecordsPeerAndShowConsentAsksAgain()
  {
    NativeApi.skip_consent = false;
    NativeApi.set_appid("dialog");
    NativeApi.clear_choice();
    // These go through the UTF-8 path, so the non-ASCII name can be found by its exact text.
    fixed (byte* name = NativeApiTests.C("Žluťoučký kůň"), agree = NativeApiTests.C("Ano"))
    {
      NativeApi.set_app_name_int((sbyte*)name);
      NativeApi.set_agree_btn_int((sbyte*)agree);
    }
    // The enum name becomes the disagree label, which is why the click below looks for "Decline".
    NativeApi.set_not_peer_txt_int(RallaTra.Sdk.Core.api.not_peer_txt_t.Decline);
    OnDialog(() => NativeApi.init_ui("dialog"), f =>
    {
      Assert.NotNull(Find(f, "Žluťoučký kůň"));
      Click(f, "Ano");
    });
    Assert.Equal(1, NativeApi.get_choice());

    // show_consent clears the choice first, so the dialog appears even though 1 is recorded.
    OnDialog(NativeApi.show_consent, f => Click(f, "Decline"));
    Assert.Equal(2, NativeApi.get_choice());
  }

  [Fact]
  public void SkippedOrClosedDialogRecordsNothing()
  {
    NativeApi.set_appid("closed");
    NativeApi.clear_choice();
    // With skip_consent no dialog is shown, so the choice stays 0.
    NativeApi.skip_consent = true;
    NativeApi.init_v2();
    Assert.Equal(0, NativeApi.get_choice());

    NativeApi.skip_consent = false;
    OnDialog(NativeApi.init_v2, f => f.Close());
    Assert.Equal(0, NativeApi.get_choice());
  }
}
