/*
 * Holds one file's name, SHA-512 digest, length, creation date and mode.
 */
using System;

namespace ellania.mellaro {
  public struct ShortHashData {
    public string fileName;
    public byte[] fileHash_SHA_512;
    public ulong fileLen;
    public DateTime fileCreatedDate;
    public ulong fileMode;
  }
}
