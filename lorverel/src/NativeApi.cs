/*
 * Exposes the SDK's static api to a native host as flat static methods, after loading an embedded
 * lorverel_int assembly. The static constructor extracts resource bytes, loads them with
 * Assembly.Load, and hooks AppDomain.AssemblyResolve so that later requests for lorverel_int bind
 * to that loaded copy. Each public method logs its endpoint through log_api_call, converts any
 * native pointer argument to a string, then sets a property or calls a method on api. test_mode
 * picks the init path in init_v2 and show_consent, and init_v2 passes skip_consent, so both flags
 * must be set before those calls.
 */
using System;
using RallaTra.Sdk.Core;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;

namespace lorverel
{
  /// <summary>
  /// Static bridge over RallaTra.Sdk.Core.api for a native host; every entry point logs its name
  /// through ApiLogger before forwarding. Most setters come in two overloads: one taking a
  /// NUL-terminated sbyte* from native callers and one taking a managed string.
  /// </summary>
  public class NativeApi
  {
    /// <summary>
    /// Set once by the static constructor and returned by resolve_handler for every lorverel_int
    /// request.
    /// </summary>
    static Assembly lorverel_int_a;
    /// <summary>
    /// Backing field for test_mode; when true, init_v2 and show_consent call api.init instead of
    /// api.init_ui.
    /// </summary>
    static bool test_mode_b;
    static bool skip_consent_b;
    /// <summary>
    /// Matches on the simple assembly name only (the part before the first comma), so any version
    /// or culture of lorverel_int resolves to the embedded copy. Returning null lets other resolvers
    /// or the default probing handle all other names.
    /// </summary>
    static Assembly resolve_handler(Object Sender, ResolveEventArgs args)
    {
      // A name with no comma comes back whole as element 0, so a bare "lorverel_int" matches too.
      if (args.Name.Split(',')[0].CompareTo("lorverel_int") == 0) return lorverel_int_a;
      else return null;
    }

    /// <summary>
    /// Decodes explicitly as UTF-8, whereas the setters that use new string(sbyte*) take that
    /// constructor's default encoding. Used for the app name, opt-out, benefit and button texts.
    /// </summary>
    static unsafe string to_string_utf8(sbyte* str)
    {
      sbyte* p = str;
      // Precondition: str is non-null and ends with a zero byte, because the scan stops only at
      // that byte.
      while (*p != 0)
        ++p;
      // Byte count without the terminator; for bytes 41 42 00, p stops at offset 2, so len is 2
      // and two bytes are decoded.
      int len = (int)(p - str);
      return new string(str, 0, len, Encoding.UTF8);
    }

    /// <summary>
    /// An explicit static constructor runs before the first access to any NativeApi member, so the
    /// assembly is loaded and the resolver registered before any entry point forwards to api.
    /// </summary>
    static NativeApi()
    {
      lorverel_int_a = Assembly.Load(util.extract_resource(Module1.EXTRA, 100));
      // Registering after Assembly.Load means lorverel_int_a is already set whenever the handler
      // first runs.
      AppDomain.CurrentDomain.AssemblyResolve += resolve_handler;
    }
    /// <summary>
    /// Every entry gets the fixed source label "CLR int". Only get_choice passes extra args.
    /// </summary>
    static void log_api_call(string endpoint, params object[] args)
    {
      ApiLogger.Write("CLR int", endpoint, args);
    }

    public static bool test_mode
    {
      // U1 marshals the bool as a single byte for native callers, not as a four-byte Win32 BOOL.
      [param: MarshalAs(UnmanagedType.U1)]
      set { test_mode_b = value; }
      [return: MarshalAs(UnmanagedType.U1)]
      get { return test_mode_b; }
    }

    public static bool skip_consent
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return skip_consent_b; }
      [param: MarshalAs(UnmanagedType.U1)]
      set { skip_consent_b = value; }
    }

    static public unsafe void init_test(sbyte* appid)
    {      log_api_call("init_test"        );

      // The same api.init call that test mode selects in init_v2, but with an explicit appid.
      api.init(new string(appid));
    }
    static public void init_test(string appid)
    {      log_api_call("init_test"        );

      api.init(appid);
    }

    static public unsafe void init_ui(sbyte* appid)
    {
      log_api_call("init_ui"        );

      api.init_ui(new string(appid));
    }
    static public void init_ui(string appid)
    {
      log_api_call("init_ui"        );

      api.init_ui(appid);
    }

    static public unsafe void init_monitor(sbyte* appid)
    {
      log_api_call("init_monitor"        );

      api.init_monitor(new string(appid));
    }
    static public void init_monitor(string appid)
    {
      log_api_call("init_monitor"        );

      api.init_monitor(appid);
    }

    static public void init_v2()
    {
      log_api_call("init_v2"        );

      // Both branches pass a null appid together with skip_consent_b. test_mode_b chooses api.init
      // over api.init_ui.
      if(test_mode_b)
        api.init(null, skip_consent_b);
      else
        api.init_ui(null, skip_consent_b);
    }

    static public void uninit()
    {      log_api_call("uninit"        );

      api.uninit();
    }

    static public void show_consent()
    {
      log_api_call("show_consent"        );

      // Resets api.choice to 0 before calling init again, so init starts with no recorded choice.
      // clear_choice also writes its own log entry. Unlike init_v2, skip_consent_b is not passed.
      clear_choice();
      if (test_mode_b)
        api.init(null);
      else
        api.init_ui(null);
    }

    static public void enable_beta()
    {
      log_api_call("enable_beta"        );

      api.beta_enabled = true;
    }

    static public unsafe void set_appid(sbyte* appid)
    {
      log_api_call("set_appid"        );

      // The sbyte* is decoded with new string(sbyte*), not to_string_utf8.
      api.appid = new string(appid);
    }
    static public void set_appid(string appid)
    {
      log_api_call("set_appid"        );

      api.appid = appid;
    }

    static public void set_dlg_pos_type_int(api.dlg_pos_type_t dlg_pos_type)
    {
      log_api_call("set_dlg_pos_type_int"        );

      // The enum value is stored as is; how the dialog is placed depends on api.
      api.dlg_pos_type = dlg_pos_type;
    }

    static public void set_dlg_pos_int(Double top, Double left)
    {
      log_api_call("set_dlg_pos_int"        );

      api.dlg_pos(top, left);
    }

    static public void set_dlg_flavour_int(api.dlg_flavour_t dlg_flavour)
    {
      log_api_call("set_dlg_flavour_int"        );

      api.dlg_flavour = dlg_flavour;
    }

    static public unsafe void set_txt_culture_int(sbyte* txt_culture)
    {
      log_api_call("set_txt_culture_int"        );

      api.txt_culture = new string(txt_culture);
    }
    static public void set_txt_culture_int(string txt_culture)
    {
      log_api_call("set_txt_culture_int"        );

      api.txt_culture = txt_culture;
    }

    static public unsafe void set_bg_color_int(sbyte* bg_color)
    {
      log_api_call("set_bg_color_int"        );

      api.bg_color = new string(bg_color);
    }
    static public void set_bg_color_int(string bg_color)
    {
      log_api_call("set_bg_color_int"        );

      api.bg_color = bg_color;
    }

    static public unsafe void set_btn_color_int(sbyte* btn_color)
    {
      log_api_call("set_btn_color_int"        );

      api.btn_color = new string(btn_color);
    }
    static public void set_btn_color_int(string btn_color)
    {
      log_api_call("set_btn_color_int"        );

      api.btn_color = btn_color;
    }

    static public unsafe void set_txt_color_int(sbyte* txt_color)
    {
      log_api_call("set_txt_color_int"        );

      api.txt_color = new string(txt_color);
    }
    static public void set_txt_color_int(string txt_color)
    {
      log_api_call("set_txt_color_int"        );

      api.txt_color = txt_color;
    }

    static public unsafe void set_app_name_color_int(sbyte* app_name_color)
    {
      log_api_call("set_app_name_color_int"        );

      api.app_name_color = new string(app_name_color);
    }
    static public void set_app_name_color_int(string app_name_color)
    {
      log_api_call("set_app_name_color_int"        );

      api.app_name_color = app_name_color;
    }

    static public unsafe void set_app_name_int(sbyte* app_name)
    {
      log_api_call("set_app_name_int"        );

      // Decoded as UTF-8 through to_string_utf8, unlike the colour and link setters.
      api.app_name = to_string_utf8(app_name);
    }
    static public void set_app_name_int(string app_name)
    {
      log_api_call("set_app_name_int"        );

      api.app_name = app_name;
    }

    static public unsafe void set_tos_link_int(sbyte* tos_link)
    {
      log_api_call("set_tos_link_int"        );

      api.tos_link = new string(tos_link);
    }
    static public void set_tos_link_int(string tos_link)
    {
      log_api_call("set_tos_link_int"        );

      api.tos_link = tos_link;
    }

    static public unsafe void set_logo_link_int(sbyte* logo_link)
    {
      log_api_call("set_logo_link_int"        );

      api.logo_link = new string(logo_link);
    }
    static public void set_logo_link_int(string logo_link)
    {
      log_api_call("set_logo_link_int"        );

      api.logo_link = logo_link;
    }

    static public unsafe void set_opt_out_txt_int(sbyte* opt_out_txt)
    {
      log_api_call("set_opt_out_txt_int"        );

      // Native text is read as UTF-8 before it is stored in api.OptOutText.
      api.OptOutText = to_string_utf8(opt_out_txt);
    }
    static public void set_opt_out_txt_int(string opt_out_txt)
    {
      log_api_call("set_opt_out_txt_int"        );

      api.OptOutText = opt_out_txt;
    }

    static public unsafe void set_benefit_txt_int(sbyte* benefit_txt)
    {
      log_api_call("set_benefit_txt_int"        );

      api.benefit_txt = to_string_utf8(benefit_txt);
    }
    static public void set_benefit_txt_int(string benefit_txt)
    {
      log_api_call("set_benefit_txt_int"        );

      api.benefit_txt = benefit_txt;
    }

    static public unsafe void set_benefit_int(sbyte* benefit)
    {
      log_api_call("set_benefit_int"        );

      api.benefit = to_string_utf8(benefit);
    }
    static public void set_benefit_int(string benefit)
    {
      log_api_call("set_benefit_int"        );

      api.benefit = benefit;
    }

    static public void set_peer_txt_int(api.peer_txt_t peer_txt)
    {
      log_api_call("set_peer_txt_int"        );

      // Stores the enum member's ToString name in AgreeBtn. This overwrites any text from
      // set_agree_btn_int, and whichever call comes last wins.
      api.AgreeBtn = peer_txt.ToString();
    }

    static public void set_not_peer_txt_int(api.not_peer_txt_t not_peer_txt)
    {
      log_api_call("set_not_peer_txt_int"        );

      // Writes DisagreeBtn, the same property that set_disagree_btn_int sets, so the last call
      // wins.
      api.DisagreeBtn = not_peer_txt.ToString();
    }

    static public unsafe void set_agree_btn_int(sbyte* text)
    {
      // Logged as "set_agree_btn" without the _int suffix, so log entries do not match the method
      // name exactly.
      log_api_call("set_agree_btn");

      api.AgreeBtn = to_string_utf8(text);
    }

    static public void set_agree_btn_int(string text)
    {
      log_api_call("set_agree_btn");

      api.AgreeBtn = text;
    }

    static public unsafe void set_disagree_btn_int(sbyte* text)
    {
      log_api_call("set_disagree_btn");

      api.DisagreeBtn = to_string_utf8(text);
    }

    static public void set_disagree_btn_int(string text)
    {
      log_api_call("set_disagree_btn");

      api.DisagreeBtn = text;
    }

    static public unsafe void set_campaign_int(sbyte* campaign)
    {
      log_api_call("set_campaign");

      // Campaign goes through new string(sbyte*), not the UTF-8 helper.
      api.Campaign = new string(campaign);
    }

    static public void set_campaign_int(string campaign)
    {
      log_api_call("set_campaign");

      api.Campaign = campaign;
    }

    static public int get_choice()
    {
      // The pre and post entries bracket the read, and the post entry records the returned value.
      log_api_call("get_choice__pre");

      // 0 is written by clear_choice, 1 by set_choice_peer and 2 by set_choice_not_peer.
      int rv = api.choice;

      log_api_call("get_choice__post", rv.ToString());

      return rv;
    }

    static public void set_choice_peer()
    {
      log_api_call("set_choice_peer"        );

      api.choice = 1;
    }

    static public void set_choice_not_peer()
    {
      log_api_call("set_choice_not_peer"        );

      api.choice = 2;
    }

    static public void clear_choice()
    {
      log_api_call("clear_choice"        );

      api.choice = 0;
    }

    static public void fix_service_status()
    {
      log_api_call("fix_service_status"        );

      api.FixServiceStatus();
    }

    static public void set_service_auto_start( /* BOOL */ Int32 enable)
    {
      log_api_call("set_service_auto_start"        );

      // Follows Win32 BOOL: any nonzero value enables, so 1 and -1 both give true and only 0 gives
      // false.
      api.SetServiceAutoStart(enable != 0);
    }

    static public void stop_service()
    {
      log_api_call("stop_service"        );

      api.StopService();
    }

    static public void pause()
    {
      log_api_call("pause"        );

      api.Pause();
    }

    static public void resume()
    {
      log_api_call("resume"        );

      api.Resume();
    }

    static public void start_service()
    {
      log_api_call("start_service"        );

      api.StartService();
    }

    static public unsafe void check_peer(sbyte* appid)
    {
      log_api_call("check_peer"        );

      // The appid is decoded with new string(sbyte*), as the init overloads do.
      api.check_peer(new string(appid));
    }

    static public void check_peer(string appid)
    {
      log_api_call("check_peer"        );

      api.check_peer(appid);
    }

    static public unsafe sbyte* get_bw_int( /* BOOL */ Int32 raw_bw)
    {
      log_api_call("get_bw_int"        );

      // StringToHGlobalAnsi copies the string as ANSI into unmanaged memory. The garbage collector
      // never frees that block, so the native caller owns it and must free it with the matching
      // HGlobal free.
      return (sbyte*)Marshal.StringToHGlobalAnsi(api.get_bw(raw_bw != 0));
    }

    static public unsafe sbyte* get_uuid()
    {
      log_api_call("get_uuid"        );

      // Same ownership rule as get_bw_int: the caller frees the returned unmanaged ANSI buffer.
      return (sbyte*)Marshal.StringToHGlobalAnsi(api.uuid);
    }
  }
}
