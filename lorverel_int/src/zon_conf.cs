namespace lorverel
{
	internal static class zon_conf
	{
		public const string CONFIG_MAKEFLAGS = "DIST=APP RELEASE=y TOKEN_SIGN=y CONFIG_PKG_APP=y CONFIG_PKG_APP_VPN=y CONFIG_WIN_SDK=y OBFUSCATE_SDK=y COMPLIENCE_UPDATE=y BUNDLER=y CONFIG_BATREQ=y CONFIG_BAT_CYCLE=y CONFIG_BAT_PLATFORM=app_win64_vpn";
		public const string CONFIG_BUILD_DATE = "06-Apr-26 12:35:32";
		public const string ZON_VERSION = "1.621.441";
		/// <summary>
		/// These three integers repeat the parts of the dotted version string, and nothing ties
		/// them together, so they must be kept in step by hand.
		/// </summary>
		public const int ZON_VERSION_1 = 1;
		public const int ZON_VERSION_2 = 621;
		public const int ZON_VERSION_3 = 441;
		public const string ZON_COPYRIGHT_YEAR = "2026";
	}
}
