using System;
using System.Runtime.InteropServices;
using System.Text;
using lorverel;

namespace example
{
  /// <summary>
  /// Does a native host's part: NUL-terminated UTF-8 buffers into NativeApi's sbyte* overloads, the
  /// consent dialog, then the figures NativeApi hands back, freed as the host must free them.
  /// Usage: example APPID
  /// </summary>
  static unsafe class Program
  {
    delegate void Setter(sbyte* text);

    static void Put(Setter set, string text)
    {
      fixed (byte* p = Encoding.UTF8.GetBytes(text + "\0"))
        set((sbyte*)p);
    }

    static void Print(string name, sbyte* text)
    {
      Console.WriteLine(name + ": " + new string(text));
      Marshal.FreeHGlobal((IntPtr)text);
    }

    static void Main(string[] args)
    {
      // Reaches no lorverel_int type, so NativeApi's static constructor loads the embedded copy
      // before any call that does (Mono compiles a method before that constructor runs).
      NativeApi.skip_consent = false;
      Put(NativeApi.set_app_name_int, "Čajovna Player");
      Put(NativeApi.set_app_name_color_int, "#1565C0");
      Put(NativeApi.set_benefit_int, "Ad-free listening");
      Put(NativeApi.set_benefit_txt_int, "Let Čajovna Player use some of your idle network, and enjoy it with no ads.");
      Put(NativeApi.set_opt_out_txt_int, "You can opt out at any time in Settings.");
      Put(NativeApi.set_agree_btn_int, "Yes, I agree");
      Put(NativeApi.set_disagree_btn_int, "No, show ads");
      Put(NativeApi.set_tos_link_int, "https://localhost/tos");
      Put(NativeApi.set_bg_color_int, "#FFF8E1");
      Put(NativeApi.set_btn_color_int, "#FFD54F");
      Put(NativeApi.set_txt_color_int, "#37474F");
      Put(NativeApi.set_txt_culture_int, "en-US");
      Put(NativeApi.init_ui, args[0]);

      Console.WriteLine("choice: " + NativeApi.get_choice());
      Print("uuid", NativeApi.get_uuid());
      Print("bw", NativeApi.get_bw_int(0));
      NativeApi.uninit();
    }
  }
}
