using System.IO;

namespace lorverel
{
  static class Module1
  {
    /// <summary>Resource type of lorverel_int.dll, embedded in lorverel.dll as "EXTRA.100".</summary>
    public const string EXTRA = "EXTRA";
  }

  static class util
  {
    /// <summary>
    /// Returns the bytes of this assembly's resource named "type.id", as stored.
    /// </summary>
    public static byte[] extract_resource(string type, int id)
    {
      using (Stream s = typeof(util).Assembly.GetManifestResourceStream(type + "." + id))
      using (MemoryStream m = new MemoryStream())
      {
        s.CopyTo(m);
        return m.ToArray();
      }
    }
  }
}
