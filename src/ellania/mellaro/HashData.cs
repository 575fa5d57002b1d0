/*
 * Plain data structs describing a file's length, whole-file SHA-1 and SHA-512 digests, and block
 * hashes.
 */
namespace ellania.mellaro {
  public struct HashData {
    public uint blockSize;
    public byte[] fileHash_SHA1;
    public byte[] fileHash_SHA_512;
    public ulong fileLen;
    public HashRecordInfo[] blockHashes;
  }

  public struct HashRecordInfo {
    public byte[] SHA1_data;
    public ulong startOffset;
    public ulong endOffset;
  }
}
