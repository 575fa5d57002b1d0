/*
 * Bundles a version number with an array of per-file ShortHashData entries.
 */
namespace ellania.mellaro {
  public struct TreeHashData {
    public uint version;
    public ShortHashData[] data;
  }
}
