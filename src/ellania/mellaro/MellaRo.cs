/*
 * Builds and applies block-level binary patches over HTTP. On the build side, CreateFilesTreeHash
 * walks a build directory, and for each file GetHashMapFS hashes it whole (SHA-1 and SHA-512) and
 * per block, gzips each block into a .dqpgzc file, and CreateHashMapFS writes the block table into
 * a .dqphdb file; a tree file then lists each file's SHA-512, length and creation time. On the
 * client side, FileContentMatch checks a local file against a tree entry. PatchFileFS rebuilds a
 * file in a ".new" copy: it reuses local blocks whose SHA-1 matches a remote block, fetches the
 * rest with HTTP range requests on the .dqpgzc file, then swaps the copy in. Two small fetchers
 * parse key=value text replies, the volatile s_ counters report progress, and the static blockSize
 * is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Collections;

namespace ellania.mellaro
{
	public class MellaRo
	{
		/// <summary>
		/// Initial value of networkTimeout, which every request here uses as its ReadWriteTimeout.
		/// </summary>
		private const int DEFAULT_NETWORK_TIMEOUT = 60000;	//ms
		/// <summary>
		/// Caps how long a run of consecutive missing blocks PatchFileFS fetches with one range
		/// request; the run stops once its last index is this many past its first.
		/// </summary>
		private const ushort MAX_COMPRESSED_BLOCKS = 8;		//make partial request for 8 blocks if we need.
		/// <summary>
		/// 64 KiB, the default for hashing and for the constructor.
		/// </summary>
		private const uint DEFAULT_BLOCK_SIZE = 0x10000;	//64k is default
		
		/// <summary>
		/// Static, so the constructor's assignment changes it for every instance;
		/// CreateFilesTreeHash hashes with this value, while patching uses the block size stored in
		/// each hash data file.
		/// </summary>
		public static uint blockSize = DEFAULT_BLOCK_SIZE;	// * File related stuff

		/// <summary>
		/// Prefixed to relative names by plain string concatenation when hash data, compressed data
		/// and the tree file are written, so it needs its trailing separator.
		/// </summary>
		public string patchDataDirectory { get; set; }		// PatchData
		/// <summary>
		/// Relative names of built files are taken against this root through Uri, so it must be an
		/// absolute path.
		/// </summary>
		public string buildDataDirectory { get; set; }
		
		public bool verboseOutput { get; set; }			// should we be loud?
		/// <summary>
		/// Milliseconds; copied into the ReadWriteTimeout of each HttpWebRequest, which limits
		/// reads and writes on the response stream.
		/// </summary>
		public int networkTimeout { get; set; }			// obviously

		// data file extensions
		private const string hdbExt = ".dqphdb";
		private const string mainTreeHashData = "main.thd";
		/// <summary>
		/// Suffix of the file holding gzip-compressed blocks back to back; the offsets in the hash
		/// data point into it.
		/// </summary>
		private const string gzcExt = ".dqpgzc";

		/// <summary>
		/// Written first into every hash data and tree file; both readers reject a file whose first
		/// uint differs.
		/// </summary>
		public const uint pVersion = 1009;

		// State vars for tracking the job's progress
		public volatile uint s_bytesRead;	// From Internet
		/// <summary>
		/// Length of the remote file being patched, set once PatchFileFS has its hash data; these
		/// counters are only written here, and volatile lets another thread poll them during a
		/// patch.
		/// </summary>
		public volatile uint s_bytesTotal;	// Overall bytes to process
		/// <summary>
		/// Bytes written into the work copy so far, counting reused local blocks and decompressed
		/// remote blocks alike.
		/// </summary>
		public volatile uint s_bytesProcessed;
		/// <summary>
		/// Missing block count times block size; for example 3 missing 65536-byte blocks give
		/// 196608 even when the last of them is shorter.
		/// </summary>
		public volatile uint s_bytesNeeded;

		/// <summary>
		/// Writes the static blockSize, so the most recently constructed instance decides the value
		/// all instances use.
		/// </summary>
		public MellaRo(uint bSize=DEFAULT_BLOCK_SIZE) {
			blockSize=bSize;	// We assume that block size is set to default; you may have errors with custom size.
			patchDataDirectory=null;
			buildDataDirectory=null;
			verboseOutput=false;
			networkTimeout=DEFAULT_NETWORK_TIMEOUT;
		}

		/// <summary>
		/// Fetches a small text reply and parses it into name/value pairs. Blank lines and lines
		/// starting with '#' are skipped, each other line containing '=' is split at its first '='
		/// with both sides trimmed, and a repeated name keeps its last value. Only the first 1024
		/// characters are read.
		/// </summary>
		public Hashtable GetMultiverseData(string vMVDataPath) {
			Hashtable ht = new Hashtable();
			string buf="";
			
			// One-Step Solution to bypass proxy servers. Use date stamp in URL
			DateTime curTime = DateTime.Now;
			
			if(verboseOutput)
				Console.Error.WriteLine("\nTrying to get multiverse info from |"+vMVDataPath+"|");
			// 'GO
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(vMVDataPath + "?dt="+curTime.Ticks);
			req.Method="GET";
			req.KeepAlive=true;
			req.ReadWriteTimeout=networkTimeout;
			
			try {
				HttpWebResponse response=(HttpWebResponse)req.GetResponse();
				if(response.StatusCode==HttpStatusCode.NotFound) {
					throw new RemoteDataDownloadingException("404: Not found.\nAddidtional information:\n"+response.StatusDescription);
				}
				Stream inStr = response.GetResponseStream();
				Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
				StreamReader reader = new System.IO.StreamReader(inStr,enc);
				int bufSize=1024;	// that should be enough
				char[] buffer=new char[bufSize];
				// ReadBlock fills up to 1024 chars or stops at end of stream, and the response is
				// closed right after, so a longer reply is cut at that point.
				int count=reader.ReadBlock(buffer,0,bufSize);
				response.Close();
				
				if (count == 0) {
					throw new RemoteDataDownloadingException("Zero-sized reply, can not get Multiverse data.");
				}
				bool gotAtLeastOneValidString=false;
				buf=new string(buffer,0,count);
				char[] cs = new char[] {'\n','\r'};
				// Splitting on both '\n' and '\r' turns a CRLF line end into an extra empty entry,
				// which the length check below drops.
				string[] strArray = buf.Split(cs);
		    	for (int i = 0; i < strArray.Length; i++) {
					string t=strArray[i].Trim();
					if(t.Length < 1) {
						continue;
					}
					// Get rid of comments
					if('#'==t[0]) {
						continue;
					}
					int p=t.IndexOf('=');
					if(p > -1) {
						// The limit of 2 keeps any further '=' in the value; for example "key =
						// a=b" gives name "key" and value "a=b".
						string[] nvpair = t.Split(new char[] {'='},2);
						if(nvpair[0]!=null && nvpair[1] != null) {
							string name= nvpair[0].Trim();
							string val = nvpair[1].Trim();
							if(ht.ContainsKey(name)) {
								ht[name]=val;
								gotAtLeastOneValidString=true;
							} else {
								ht.Add(name,val);
								gotAtLeastOneValidString=true;
							}
						}
					}
		    	}
				// A reply that has text but no name=value line, such as one holding only comments,
				// is treated as a failure.
				if(!gotAtLeastOneValidString) {
					RemoteDataDownloadingException e=new RemoteDataDownloadingException("Strange server reply, can not get Multiverse data!");
					if(verboseOutput) {
						Console.Error.WriteLine("\n===========================================\n");
						Console.Error.WriteLine("\nBuffer data received [");
		        		for (int i = 0; i < buffer.Length; i++) {
							Console.Write(buffer[i]);
		        		}
		        		Console.Error.Write("]\n");
						Console.Error.WriteLine("\n===========================================\n");
					}
					throw e;
				}
				return ht;
			}
			catch(WebException e) {
				// A WebException becomes a plain Exception carrying its text; the catch below does
				// not see it, because an exception thrown in one catch clause is not caught by a
				// sibling clause.
				throw new Exception("\nThe following error occured: "+e.ToString());
			} catch (Exception e) {
				// Every other failure, including the RemoteDataDownloadingException thrown above,
				// is wrapped once more with the inner exception kept.
				throw new RemoteDataDownloadingException("Can not get Multiverse data.\nPlease, check your license key and try again.\nIf the problem persist - please, contact support team.",e);
			}
		}

		/// <summary>
		/// Same fetch and parse as GetMultiverseData, but the table starts with three keys
		/// (version, url, game) holding default text. Only lines naming one of those keys are
		/// taken; any other name is ignored and does not count as valid, so a reply with no known
		/// key fails even though the defaults exist.
		/// </summary>
		public Hashtable GetVersionData(string vDataPath) {
			Hashtable ht = new Hashtable();
			ht.Add("version","default remote version");
			ht.Add("url","");
			ht.Add("game","game executable");
			string buf="";

			// One-Step Solution to bypass proxy servers. Use date stamp in URL
			DateTime curTime = DateTime.Now;

			if(verboseOutput)
				Console.Error.WriteLine("\nTrying to get version info from |"+vDataPath+"|");
			// 'GO
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(vDataPath + "?dt="+curTime.Ticks);
			req.Method="GET";
			req.KeepAlive=true;
			req.ReadWriteTimeout=networkTimeout;
			
			try {
				HttpWebResponse response=(HttpWebResponse)req.GetResponse();
				if(response.StatusCode==HttpStatusCode.NotFound) {
					throw new RemoteDataDownloadingException("404: Not found.\nAddidtional information:\n"+response.StatusDescription);
				}
				Stream inStr = response.GetResponseStream();
				Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
				StreamReader reader = new System.IO.StreamReader(inStr,enc);
				int bufSize=1024;	// that should be enough
				char[] buffer=new char[bufSize];
				int count=reader.ReadBlock(buffer,0,bufSize);
				response.Close();
				
				if (count == 0) {
					throw new RemoteDataDownloadingException("Zero-sized reply, can not get version data.");
				}
				bool gotAtLeastOneValidString=false;
				buf=new string(buffer,0,count);
				char[] cs = new char[] {'\n','\r'};
				string[] strArray = buf.Split(cs);
		    	for (int i = 0; i < strArray.Length; i++) {
					string t=strArray[i].Trim();
					if(t.Length < 1) {
						continue;
					}
					// Get rid of comments
					if('#'==t[0]) {
						continue;
					}
					int p=t.IndexOf('=');
					if(p > -1) {
						string[] nvpair = t.Split(new char[] {'='},2);
						if(nvpair[0]!=null && nvpair[1] != null) {
							string name= nvpair[0].Trim();
							string val = nvpair[1].Trim();
							// Unknown names fall through silently; only the three preset keys can
							// be replaced.
							if(ht.ContainsKey(name)) {
								ht[name]=val;
								gotAtLeastOneValidString=true;
							}
						}
					}
		    	}
				if(!gotAtLeastOneValidString) {
					RemoteDataDownloadingException e=new RemoteDataDownloadingException("Strange server reply, can not get version data!");
					if(verboseOutput) {
						Console.Error.WriteLine("\n===========================================\n");
						Console.Error.WriteLine("\nBuffer data received [");
		        		for (int i = 0; i < buffer.Length; i++) {
							Console.Write(buffer[i]);
		        		}
		        		Console.Error.Write("]\n");
						Console.Error.WriteLine("\n===========================================\n");
					}
					throw e;
				}
				return ht;
			}
			catch(WebException e) {
				throw new Exception("\nThe following error occured: "+e.ToString());
			} catch (Exception e) {
				throw new RemoteDataDownloadingException("Can not get version data.\nPlease, check your license key and try again.\nIf the problem persist - please, contact support team.",e);
			}
		}
		#region common code
		/// <summary>
		/// Gets the remote HashData file and returns it.
		/// </summary>
		/// <param name="remotePath">Remote path to the HashDataBase File</param>
		/// <returns>The HashDataBase file as a HashData structure</returns>
		public HashData GetRemoteHashData(string remotePath) {
			if(verboseOutput)
				Console.Error.WriteLine("Getting remote HashDataBase file ["+remotePath+"]");
			HashData hd=new HashData();
			hd.blockSize=0;
			
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(remotePath);
			req.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
			// Decompression here applies only to the transfer encoding; the body itself is the raw
			// binary hash data.
			req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			req.KeepAlive=true;
			req.Method = "GET";
			req.ReadWriteTimeout=networkTimeout;
			
			try {
				HttpWebResponse response=(HttpWebResponse)req.GetResponse();
				Stream inStr = response.GetResponseStream();
				
				if(response.StatusCode==HttpStatusCode.NotFound) {
					throw new RemoteDataDownloadingException("404: Not found.\nAddidtional information:\n"+response.StatusDescription);
				}
				int bufSize=1024;
				byte[] buffer = new byte[bufSize];
				int count=0;
				// The body is first saved to a temp file in 1024-byte chunks until Read returns 0,
				// then parsed from disk.
				string tempFileName=Path.GetTempFileName();
				if(verboseOutput) Console.Error.WriteLine("GetRemoteHashData() - Working with: ["+tempFileName+"]");
				FileStream f=File.OpenWrite(tempFileName);
				while ((count = inStr.Read(buffer, 0, bufSize)) != 0) {
					f.Write(buffer,0,count);
		    	}
		    	response.Close();
				f.Flush();
				f.Close();

				using(BinaryReader br=new BinaryReader(File.Open(tempFileName, FileMode.Open))) {
					// Layout in order: uint version, uint block size, 20-byte SHA-1 and 64-byte
					// SHA-512 of the whole file, ulong file length, int block count, then per
					// block a ulong start offset, a ulong end offset in the compressed file and a
					// 20-byte SHA-1; CreateHashMapFS writes the same order.
					uint sVersion=br.ReadUInt32();
					if(sVersion!=pVersion) {
						throw new Exception("Hash data version mismatch!");
					}
				    hd = new HashData();
					hd.blockSize=br.ReadUInt32();
					hd.fileHash_SHA1=br.ReadBytes(20);
					hd.fileHash_SHA_512=br.ReadBytes(64);
					hd.fileLen=br.ReadUInt64();
	
				    int l = br.ReadInt32();
				    hd.blockHashes=new HashRecordInfo[l];
				    for(int i=0;i<l;i++) {
				      hd.blockHashes[i].startOffset=br.ReadUInt64();
				      hd.blockHashes[i].endOffset=br.ReadUInt64();
				      hd.blockHashes[i].SHA1_data=br.ReadBytes(20);
				    }
				}
				File.Delete(tempFileName);
				if(verboseOutput) Console.Error.WriteLine("Got data for the: ["+remotePath+"]");
				if(verboseOutput) Console.Error.WriteLine("Total SHA-1 blocks: "+hd.blockHashes.Length);
				return hd;
			}
			catch(WebException e) {
				// Timeouts and other web errors get distinct messages, and both keep the original
				// exception as inner.
				if(e.Status==WebExceptionStatus.Timeout) {
					if(verboseOutput) Console.Error.WriteLine(e.ToString());
					throw new RemoteDataDownloadingException("Timeout for: "+remotePath,e);
				}
				if(verboseOutput) Console.Error.WriteLine(e.ToString());
				throw new RemoteDataDownloadingException("Other webException for: "+remotePath,e);
			}
			catch(Exception e) {
				if(verboseOutput) Console.Error.WriteLine(e.ToString());
				throw new RemoteDataDownloadingException("Can not get HDB for "+remotePath,e);
			}
		}
		
		/// <summary>
		/// Downloads and parses the tree file that lists the built files. Unlike GetRemoteHashData
		/// it does not throw: any failure, including a version mismatch or a truncated file,
		/// returns an object whose version is 0, so callers must check version before using data.
		/// </summary>
		public TreeHashData GetTreeHashData(string remotePath) {
			TreeHashData thd=new TreeHashData();
			thd.version=0;
			
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(remotePath);
			req.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip,deflate");
			req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			req.Method = "GET";
			req.KeepAlive=true;
			req.ReadWriteTimeout=networkTimeout;
			
			try {
				HttpWebResponse response=(HttpWebResponse)req.GetResponse();
				Stream inStr = response.GetResponseStream();
				
				if(response.StatusCode==HttpStatusCode.NotFound) {
					throw new RemoteDataDownloadingException("404: Not found.\nAddidtional information:\n"+response.StatusDescription);
				}
				
				int bufSize=1024;
				byte[] buffer = new byte[bufSize];
				int count=0;
				string tempFileName=Path.GetTempFileName();
				if(verboseOutput) Console.Error.WriteLine("Working with: ["+tempFileName+"]");
				FileStream f=File.OpenWrite(tempFileName);
				while ((count = inStr.Read(buffer, 0, bufSize)) != 0) {
					f.Write(buffer,0,count);
		    	}
		    	response.Close();
				f.Flush();
				f.Close();

				thd=new TreeHashData();
				using(BinaryReader br=new BinaryReader(File.Open(tempFileName, FileMode.Open))) {
					// Layout: uint version, int entry count, then per entry a length-prefixed
					// BinaryWriter string for the relative name, a 64-byte SHA-512, a ulong
					// length, 8 bytes of creation ticks and a ulong mode; the ticks are written as
					// ulong and read back as long from the same 8 bytes.
					thd.version=br.ReadUInt32();
					if(thd.version!=pVersion) {
						throw new Exception("Tee Hash data version mismatch!");
					}
				    int numfiles  = br.ReadInt32();
				    thd.data = new ShortHashData[numfiles];
				    for(int i=0; i<thd.data.Length; i++) {
				      thd.data[i].fileName = br.ReadString();
				      thd.data[i].fileHash_SHA_512 = br.ReadBytes(64);
				      thd.data[i].fileLen = br.ReadUInt64();
				      long ticks = br.ReadInt64();
				      thd.data[i].fileCreatedDate = new DateTime(ticks);
				      thd.data[i].fileMode = br.ReadUInt64();
				    }
				}
				File.Delete(tempFileName);
				if(verboseOutput) Console.Error.WriteLine("Unserialized HashTreeData.Version: "+thd.version);
				if(verboseOutput) Console.Error.WriteLine("Total Tree entries: "+thd.data.Length);
				return thd;
			}
			catch(Exception e) {
				if(verboseOutput) Console.Error.WriteLine(e.ToString());
				thd.version=0;	// Partial data is not valid data.
				return thd;
			}
		}

		/// <summary>
		/// True only when the file exists, its length equals the entry's and its SHA-512 equals the
		/// recorded one; the length check avoids hashing a file that cannot match. An empty local
		/// file matches an empty entry, because ComputeSHA512FS gives 64 zero bytes for both.
		/// </summary>
		public bool FileContentMatch(string localFile, ShortHashData shd) {
			try {
				if(!File.Exists(localFile)) {
					return false;
				} 
				FileInfo fi=new FileInfo(localFile);
				// Check file size first.
				if(fi.Length!=(long)shd.fileLen) {
					return false;
				}
				// Okay, file size is first. Let's check now the hashes. Compare SHA-512 hash values
				byte[] tmp=ComputeSHA512FS(localFile);
				if(verboseOutput) {
					Console.WriteLine("Local File SHA-512 hash is: " +BitConverter.ToString(tmp));
					Console.WriteLine("Remote File SHA-512 hash is: " +BitConverter.ToString(shd.fileHash_SHA_512));
				}	
				if(HashMatch(shd.fileHash_SHA_512,tmp)) {
					return true;
				}
				return false;
			} catch (Exception e) {
				if(verboseOutput) Console.Error.WriteLine(e.ToString());
				// I/O errors become a PatchException rather than a false result, so a caller can
				// tell a file that differs from one that could not be checked.
				throw new PatchException("Unable to verify content for "+localFile,e);
			}
		}

		/// <summary>
		/// Rebuilds localName so it equals the remote file. It writes a work copy at localName +
		/// ".new", fills each remote block either from a local block with the same SHA-1 or from
		/// the remote compressed file, then deletes the original and renames the copy into its
		/// place. A missing original is first created empty, so every block is then fetched. Any
		/// failure is wrapped in a PatchException.
		/// </summary>
		public void PatchFileFS(string remoteName, DateTime remoteFileTimeUtc,ulong fileMode, string localName) {
			string fileName=localName;	// Save initial name for future rotations
			if(!File.Exists(localName)) {
				if(verboseOutput) Console.Error.WriteLine("File does not exists. Creating stub file...");
				Directory.CreateDirectory(Path.GetDirectoryName(localName));
				FileStream f=File.Create(localName);
				f.Flush();
				f.Close();
			}
			localName+=".new";	// We do binary patch :)
			if(verboseOutput) Console.Error.WriteLine("FS Patching ["+localName+"]");
			try {
				if(!File.Exists(localName)) {
					if(verboseOutput) Console.Error.WriteLine("File |"+localName+"| does not exists. Creating empty one...");
					Directory.CreateDirectory(Path.GetDirectoryName(localName));
					FileStream f=File.Create(localName);
					f.Close();
				}
				// Remote names get the .dqphdb suffix here and the .dqpgzc suffix for block
				// fetches below.
				HashData hd=GetRemoteHashData(remoteName+hdbExt);
				if(verboseOutput) {
					Console.Error.WriteLine("Getting hash data...");
					Console.Error.WriteLine("----------------------------------------");
					Console.Error.WriteLine("remoteName = "+remoteName);
					Console.Error.WriteLine("hd.blockSize = "+hd.blockSize);
					Console.Error.WriteLine("hd.blockHashes.Length = "+hd.blockHashes.Length);
					Console.Error.WriteLine("hd.fileLen = "+hd.fileLen);
					Console.Error.WriteLine("Remote file SHA1: "+BitConverter.ToString(hd.fileHash_SHA1));
					Console.Error.WriteLine("Remote file SHA512: "+BitConverter.ToString(hd.fileHash_SHA_512));
					Console.Error.WriteLine("----------------------------------------");
				}
				// Both a block size and a non-empty table are needed; a zero-length remote file
				// has neither and takes the else branch.
				if(hd.blockSize>0 && hd.blockHashes.Length>0) {
					bool[] needRemoteBlock=new bool[hd.blockHashes.Length];
					if(verboseOutput) Console.Error.WriteLine("Starting file magic...");
					FileInfo locFile=new FileInfo(localName);	// Adjust local file here for the remFile len first.
					if(verboseOutput) Console.Error.WriteLine("Local file length ["+locFile.Length+"], remote file length ["+hd.fileLen+"]");
					// The work copy is sized to the remote length first, so blocks can be written
					// at their final offsets in any order.
					if(locFile.Length!=(long)hd.fileLen) {
						if(verboseOutput) Console.Error.WriteLine("Adjusting file length...");
						ChangeFileLen(localName,hd.fileLen);
					}
					// Hashes the original file, not the work copy, with the remote block size, so
					// local and remote blocks cover equal byte spans and their SHA-1 values are
					// comparable.
					HashData localHashes=GetHashMapFS(fileName,hd.blockSize);		// this IS important!
					if(verboseOutput) {
						Console.Error.WriteLine("----------------------------------------");
						Console.Error.WriteLine("localName = "+fileName);
						Console.Error.WriteLine("localHashes.blockSize = "+localHashes.blockSize);
						Console.Error.WriteLine("localHashes.blockHashes.Length = "+localHashes.blockHashes.Length);
						Console.Error.WriteLine("localHashes.fInfo.Length = "+localHashes.fileLen);
						Console.Error.WriteLine("----------------------------------------");
						Console.Error.WriteLine("Comparing hash maps...");
					}
					int realPatchLen=0;
					// mapArray[i] holds the index of the first local block whose SHA-1 equals
					// remote block i; the search compares every pair, so cost grows with local
					// blocks times remote blocks.
					int[] mapArray=new int[hd.blockHashes.Length];
					int matches=0;
					for(int i=0; i<hd.blockHashes.Length;i++) {
						// Zero is a valid local block index, so -1 is the marker for no local
						// match.
						mapArray[i]=-1;	// Node: YOU MUST SET ARRAY TO -1 AND NOT TO 1! 
						for(int j=0;j<localHashes.blockHashes.Length;j++) {
							if(HashMatch(hd.blockHashes[i].SHA1_data,localHashes.blockHashes[j].SHA1_data)) {
								mapArray[i]=j;
								matches++;
								break;
							}
						}
					}
					if(verboseOutput) Console.Error.WriteLine("+>Total matches: "+matches+" of "+hd.blockHashes.Length);
					// For example, 10 remote blocks with 7 matches leave 3 to download.
					realPatchLen=hd.blockHashes.Length-matches;
					s_bytesTotal=(uint)hd.fileLen;
					s_bytesNeeded=(uint)realPatchLen*hd.blockSize;	// May lead to fake(positive) overlap in progress callback
					s_bytesProcessed=0;	// For progress1 indicator
					s_bytesRead=0;		// Also for progress1
					if(verboseOutput) Console.Error.WriteLine("Need to get ["+realPatchLen+"] blocks from ["+hd.blockHashes.Length+"] total blocks.");
					using(FileStream localFS=File.OpenWrite(localName)) {
						using(FileStream ourFileFS=File.OpenRead(fileName)) {
							byte[] buf=new byte[hd.blockSize];
							for(int i=0;i<hd.blockHashes.Length;i++) {
								// CASE 1: Our local file has chunk, copy it to our new tmp file.
								if(mapArray[i] != -1) {
									// A matched block can sit at a different position locally; it
									// is read from local offset j * blockSize and written at
									// remote offset i * blockSize, so moved content is reused.
									ulong fileOffset=(ulong)mapArray[i]*localHashes.blockSize;
									ourFileFS.Seek((long)fileOffset,SeekOrigin.Begin);
									int numBytes= (int) localHashes.blockSize;		// prepare for partial read.
									// Only the last local block can be short. Example: a
									// 150000-byte file with 65536-byte blocks has 3 blocks; 3 *
									// 65536 - 150000 = 46608, and 65536 - 46608 = 18928 bytes are
									// read.
									if((localHashes.blockHashes.Length-1)==mapArray[i]) {
										// Last chunk may be abnormal...
										numBytes=(int) (localHashes.blockSize - ((ulong)(localHashes.blockHashes.Length * localHashes.blockSize) - localHashes.fileLen));
									}
									ourFileFS.Read(buf,0,numBytes);	// For the partial read. NOTE: Do not ever forget buffer flush
									if(verboseOutput) Console.Error.WriteLine("++>Got local block ["+mapArray[i]+"]->["+i+"], numBytes ="+numBytes+", gipped offset delta ="+(int)(hd.blockHashes[i].endOffset-hd.blockHashes[i].startOffset));
									fileOffset=(ulong)i*hd.blockSize; // new File OFFSET
									localFS.Seek((long)fileOffset,SeekOrigin.Begin);
									localFS.Write(buf,0,numBytes);
									needRemoteBlock[i]=false;	//false means we do NOT need to get remoteBlock. True means we do need it.
									s_bytesProcessed+=(uint)numBytes; 
								} else {
									needRemoteBlock[i]=true;	// Mark that we need to get remote block
								}
							}
							ourFileFS.Close();
						}
						bool isNeedRemoteBlocks=false;
						
						// The loop advances i itself: inside a run of missing blocks it moves past
						// every block taken, otherwise it steps by one.
						for(int i=0;i<hd.blockHashes.Length;) {
							// Chunk partial optimisation - if we need 2..8 blocks we get partial content from 2-8 blocks
							// and not one by one. 
							if(needRemoteBlock[i]) {		// It is Faster than: if(true==needRemoteBlock[i])
								// Ok, we need to fetch something from the server
								// Try to find upper bound - next not matching block.
								int sIndex=i;
								int eIndex=i;
								// Groups consecutive missing blocks into one request. Tracing from
								// sIndex = 4 with all later blocks missing: each pass sets eIndex
								// = i and then increments i, and the check fails once eIndex
								// reaches 12, so blocks 4 through 12 are requested together and i
								// resumes at 13.
								while((i<hd.blockHashes.Length) && needRemoteBlock[i] && (eIndex-sIndex<MAX_COMPRESSED_BLOCKS)) {	// While chunk needed do...
									eIndex=i;
									i++;
									isNeedRemoteBlocks=true;
								}
								if(verboseOutput) Console.Error.WriteLine("Need to get from ["+sIndex+"] to ["+eIndex+"]");
								ulong startOffset=hd.blockHashes[sIndex].startOffset;
								// HTTP byte ranges are inclusive. Example: block 4 spans [1000,
								// 5000) and block 5 spans [5000, 9200) in the compressed file, so
								// the request asks for bytes 1000-9199, which is 8200 bytes.
								ulong endOffset=hd.blockHashes[eIndex].endOffset-1;	// To be related with ByteRange offsets; 
	
								byte[] blocks=GetRemoteBlocks(remoteName+gzcExt,startOffset,endOffset);
								// The blocks of a run lie back to back in the reply, so each one
								// is cut out at the running sum of the compressed sizes before it.
								ulong remBufOffset=0;
								for(int tI=sIndex;tI<=eIndex;tI++) {
									if(verboseOutput) {
										Console.Error.WriteLine("(for) Decompressing block ["+tI+"]");
										Console.Error.WriteLine("Start ["+hd.blockHashes[tI].startOffset+"] end ["+hd.blockHashes[tI].endOffset+"]");
									}
									ulong compressedBlockSize=hd.blockHashes[tI].endOffset-hd.blockHashes[tI].startOffset;
									byte[] tmpCompressedBlock=new byte[compressedBlockSize];
									Array.Copy(blocks,(int)remBufOffset,tmpCompressedBlock,0,(int) compressedBlockSize);
									remBufOffset+=compressedBlockSize;	// For next iteration
									// Each block was gzipped on its own by GetHashMapFS, so it
									// decompresses without its neighbours.
									byte[] tmpBlock=Decompress(tmpCompressedBlock);
									if(verboseOutput) Console.Error.WriteLine("Got block ["+tI+"], compressed size ["+compressedBlockSize+"], decompressed size ["+tmpBlock.Length+"]");
									byte[] blockHash=ComputeBlockSHA1(tmpBlock);
									// A block whose decompressed SHA-1 differs from the table
									// aborts the patch before the original file is deleted.
									if(!HashMatch(hd.blockHashes[tI].SHA1_data,blockHash)) {
										if(verboseOutput) Console.Error.WriteLine("Block ["+tI+"] SHA1 mismatch, expected "+BitConverter.ToString(hd.blockHashes[tI].SHA1_data)+", got "+BitConverter.ToString(blockHash));
										throw new PatchException("Block "+tI+" content does not match hash data for "+remoteName);
									}
									// Written at its remote offset i * blockSize; a short last
									// block ends exactly at the remote length set earlier.
									ulong lFileOffset=(ulong)tI*hd.blockSize;
									localFS.Seek((long)lFileOffset,SeekOrigin.Begin);
									localFS.Write(tmpBlock,0,tmpBlock.Length);
									s_bytesProcessed+=(uint)tmpBlock.Length; // For progress1 indicator
								}
							} else {
								i++;
								isNeedRemoteBlocks=true;
							}
							if(isNeedRemoteBlocks) {
								isNeedRemoteBlocks=false;
							}
						}
						localFS.Flush();
						localFS.Close();
						// Delete the original file; the patched one replaces it.
						try {
							// Opening with FileOptions.DeleteOnClose and closing at once removes
							// the original, so the File.Move below can take its name, since
							// File.Move does not overwrite an existing target.
							FileStream tmp=new FileStream(fileName,FileMode.OpenOrCreate,FileAccess.ReadWrite,FileShare.ReadWrite,4096,FileOptions.DeleteOnClose);
							tmp.Close();
						} catch (Exception e) {
							throw new PatchException("Can not delete file"+fileName,e);
						}
					}
					File.Move(localName,fileName);
				} else {
					// No hash blocks: only a remote file of 0 size is fine.
					if(hd.fileLen!=0)  {
						if(verboseOutput) Console.Error.WriteLine("Can not get HashData blocks. Can not patch file.");
						throw new PatchException("Can not get HashData blocks."+remoteName);
					}
					// The remote file is empty: the original is truncated to 0 in place and the
					// work copy is removed.
					ChangeFileLen(fileName,0);
					File.Delete(localName);
				}
			} catch (Exception e) {
				if(verboseOutput) Console.Error.WriteLine(e.ToString());
				throw new PatchException("Unable to process URI "+remoteName,e);
			}
		}

		/// <summary>
		/// Get unknown blocks from remote server
		/// </summary>
		/// <param name="remoteName">Remote source</param>
		/// <param name="startByteRange">Start offset to read</param>
		/// <param name="endByteRange">End offset to read</param>
		public byte[] GetRemoteBlocks(string remoteName,ulong startByteRange, ulong endByteRange) {
			if(verboseOutput) Console.Error.WriteLine("Getting partial content for ["+remoteName+"]");
			if(verboseOutput) Console.Error.WriteLine("Range is ["+startByteRange+"-"+endByteRange+"]");
			int BufSize=1024;
			byte[] ret;
			byte[] buffer=new byte[BufSize];
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(remoteName);
			req.KeepAlive=true;
			// AddRange takes an inclusive end, which matches the -1 applied by PatchFileFS.
			req.AddRange((long)startByteRange,(long)endByteRange);
			req.Method = "GET";
			req.ReadWriteTimeout=networkTimeout;
			try {
				HttpWebResponse response=(HttpWebResponse)req.GetResponse();
				if(verboseOutput) Console.Error.WriteLine("Got partial content length: "+response.ContentLength);
				// Sized from ContentLength; the copy loop below assumes the body is no longer than
				// that.
				ret=new byte[response.ContentLength];
				Stream inStr = response.GetResponseStream();
				// A full reply (200) is accepted as well as a partial one (206); any other status
				// throws.
				if(response.StatusCode!=HttpStatusCode.OK && response.StatusCode!=HttpStatusCode.PartialContent) {
					throw new RemoteDataDownloadingException("While getting remote blocks:\n"+response.StatusDescription);
				}
				int count=0;
				int os=0;
				while((count=inStr.Read(buffer,0,BufSize))>0) {
						Buffer.BlockCopy(buffer,0,ret,os,count);
						os+=count;
						// Counts network bytes, still compressed, for the download progress.
						s_bytesRead+=(uint)count;
				}
				if(verboseOutput) Console.Error.WriteLine("Total got: ["+os+"] bytes");
				response.Close();
			} catch(Exception e) {
				if(verboseOutput) Console.Error.WriteLine(e.ToString());
				throw new PatchException("Unable to fetch URI "+remoteName,e);
			}
			return ret;
		}

		/// <summary>
		/// OpenOrCreate means a missing file is created before SetLength; a smaller length
		/// truncates the file and a larger one extends it.
		/// </summary>
		public void ChangeFileLen(string fName, ulong len) {
			try {
				FileStream fs = new FileStream (fName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
				fs.SetLength((long)len);
				fs.Close();
			}
			catch (Exception e) {
				throw new PatchException("Unable to set file "+fName+" length to "+len.ToString()+" bytes.",e);
			}
		}
		
		/// <summary>
		/// Builds all patch data for the build tree. For each file found recursively it records the
		/// relative name, SHA-512, length and UTC creation time, and calls CreateHashMapFS to write
		/// that file's .dqphdb and .dqpgzc under patchDataDirectory; finally it writes the tree
		/// file. Arguments given replace the stored directories, and an empty directory throws a
		/// plain Exception before any work starts. Other failures are wrapped in a PatchException.
		/// </summary>
		public void CreateFilesTreeHash(string buildPath=null,string patchPath=null) {
			if(buildPath!=null) {
				buildDataDirectory=buildPath;
			}
			if(patchPath!=null) {
				patchDataDirectory=patchPath;
			}
			if((null==buildDataDirectory) || (""==buildDataDirectory)) {
				throw new Exception("Fatal: Build data directory can not be empty. Aborting.");
			}
			if((null==patchDataDirectory) || (""==patchDataDirectory)) {
				throw new Exception("Fatal: Patch data directory can not be empty. Aborting.");
			}
			string searchPattern="*";  //can be changed
			
			try {
				DirectoryInfo dir = new DirectoryInfo(buildDataDirectory);
				FileInfo[] files = dir.GetFiles(searchPattern,SearchOption.AllDirectories);
				TreeHashData thd=new TreeHashData();
				thd.version=pVersion;
				thd.data=new ShortHashData[files.Length];

				Uri bp=new Uri(buildDataDirectory);
		
				int k=0;
				foreach (FileInfo fi in files) {
					if(verboseOutput) Console.Error.WriteLine("{0,-25} {1,25}", fi.FullName, fi.Length);
					Uri f1=new Uri(fi.FullName);
					// thd.data is filled in the same order as files, with k as the shared index.
					Uri rp=bp.MakeRelativeUri(f1);
					if(verboseOutput) Console.Error.WriteLine("Relative Uri: ["+rp+"]");
					thd.data[k].fileName=rp.ToString();
					thd.data[k].fileHash_SHA_512=ComputeSHA512FS(fi.FullName);
					thd.data[k].fileLen=(ulong)fi.Length;
					thd.data[k].fileCreatedDate=fi.CreationTimeUtc;
					if(!IsUnix) {
						thd.data[k].fileMode=0;
					}
					// WARNING: Hashing one file couples with creating one more file on a disk 
					// As well as writing hash blocks to the data file.
					CreateHashMapFS(fi.FullName,blockSize,true);
					k++;
				}
				//Write tree hash file
				using(BinaryWriter bw=new BinaryWriter(File.Open((patchDataDirectory+"main.dqpthd"),FileMode.OpenOrCreate))) {
					bw.Write(pVersion);
					bw.Write(thd.data.Length);
					for(int i=0;i<thd.data.Length;i++) {
						bw.Write(thd.data[i].fileName);
						bw.Write(thd.data[i].fileHash_SHA_512);
						bw.Write(thd.data[i].fileLen);
						bw.Write((ulong)(thd.data[i].fileCreatedDate.Ticks));	// convert DateTime.Ticks to ulong
						bw.Write(thd.data[i].fileMode);
					}
				}
			}
			catch (Exception e) {
				throw new PatchException("Exception while creating patch data!",e);
			}
		}

		#region SHA512
		/// <summary>
		/// Returns 64 zero bytes for a missing or empty file instead of hashing it, so those two
		/// cases compare equal to each other and to an empty tree entry.
		/// </summary>
		public byte[] ComputeSHA512FS(string fName) {
			// Check if file is nonexistent or empty:
			byte[] ret=new byte[64];	// 64 bytes for SHA512
			if(!File.Exists(fName)) { 
				return ret;		// return zeroed SHA-512 block
			}
			FileInfo fi=new FileInfo(fName);
			if(fi.Length==0) {
				return ret;		// return zeroed SHA-512 block
			}
			
			try
			{
				using (FileStream fs = File.OpenRead(fName))
			    {
					SHA512 sha=new SHA512Managed();
					ret=sha.ComputeHash(fs);
					if(verboseOutput) Console.Error.WriteLine("SHA512 function: File ["+fName+"] SHA-512 hash is: " +BitConverter.ToString(ret));
					fs.Close();
			    }
				return ret;
			}
			catch (Exception e)
			{
				if(verboseOutput) Console.Error.WriteLine("The process failed: {0}", e.ToString());
				throw new PatchException("Unable to compute SHA-512 for file "+fName,e);
			}
		}
		#endregion
		
		#region hashmap and data file functions
		/// <summary>
		/// Reads the file in three passes: SHA-1 over the whole file, SHA-512 over the whole file,
		/// then one pass per block that hashes each bSize slice with SHA-1. With
		/// createCompressedData it also gzips each slice, appends it to the compressed file and
		/// records where it starts and ends there. A zero-length file gets an empty block table and
		/// all-zero whole-file hashes.
		/// </summary>
		public HashData GetHashMapFS(string fName, uint bSize=DEFAULT_BLOCK_SIZE, bool createCompressedData=false) {
			byte[] ret;
			SHA1 sha = new SHA1CryptoServiceProvider();
			FileStream compressedFS=null;

			ulong currentCompressedBlockOffset=0;			
			// First, we compute sha1 for whole file for easy checks, then we compute sha1 per block.
			string compressedDataFile;
			HashData hd=new HashData();
			byte[] bytebuff=new byte[bSize];
			hd.blockSize=bSize;
			if(verboseOutput) Console.Error.WriteLine("\nGetting file info for |"+fName+"|");
			FileInfo fInfo = new FileInfo(fName);
			hd.fileLen=(ulong)fInfo.Length;
			if(verboseOutput) Console.Error.WriteLine("\nFile len is |"+fInfo.Length+"|");
			if(hd.fileLen!=0) {	// Files of zero length are not hashed too; no need, we have hash for whole file.
				// First, open file for reading
				// Create compressed block buffer file (local only, we do not distribute files on a fly)
				/////////////////////////////////////////////////////////////////////////////////////////
				if(createCompressedData) {
					// The compressed file path mirrors the source path under patchDataDirectory,
					// with .dqpgzc appended to the full file name.
					compressedDataFile=patchDataDirectory+GetRelativeName(fName+gzcExt,buildDataDirectory,true);
					if(verboseOutput) Console.Error.WriteLine("\nCompressed data file should be: |"+compressedDataFile+"|");
					string gzDirPath=(new FileInfo(compressedDataFile)).DirectoryName;
					if(!Directory.Exists(gzDirPath)) {
						if(verboseOutput) Console.Error.WriteLine("\nDirectory |"+gzDirPath+"| does not exists, creating...");
						Directory.CreateDirectory(gzDirPath);
					}
					compressedFS=new FileStream(compressedDataFile,FileMode.Create);
				}
				////////////////////////////////////////////////////////////////////////////////////////
				FileStream fs = File.OpenRead(fName);
				try {
					ret = sha.ComputeHash(fs);
					hd.fileHash_SHA1=ret;
					if(verboseOutput) Console.Error.WriteLine("File SHA1 hash is: " +BitConverter.ToString(ret));
	
					// Compute SHA512 hash too
					fs.Seek(0, SeekOrigin.Begin);
					SHA512 sha512=new SHA512Managed();
					ret=sha512.ComputeHash(fs);
					hd.fileHash_SHA_512=ret;
					if(verboseOutput) Console.Error.WriteLine("File SHA-512 hash is: " +BitConverter.ToString(ret));
	
		// BEGIN Code blocks
		///////////////////////////////////////////////
					// Calc SHA1 hash for the file.
					long readBlocks=fInfo.Length/bSize;	//initial cut
					if(((ulong)readBlocks*bSize)<(ulong)fInfo.Length) {	// some rest
						readBlocks++;
					}
					if(verboseOutput) Console.Error.WriteLine("Total blocks to be hashed: "+readBlocks);
					hd.blockHashes=new HashRecordInfo[readBlocks];
					fs.Seek(0,SeekOrigin.Begin);
					for(uint i=0; i<readBlocks; i++) {
						int rSize=(int)bSize;
						// For the last block, restBytes is how far a full block would run past the
						// end; with 150000 bytes and i = 2 it is 196608 - 150000 = 46608, leaving
						// rSize = 18928.
						long restBytes=(long)(bSize)*(i+1)-fInfo.Length;
						if(restBytes>0) {
							rSize=(int)bSize-(int)restBytes;
						}
						fs.Seek(((long)i*bSize),SeekOrigin.Begin);
						fs.Read(bytebuff,0,rSize);
						// bytebuff is reused across blocks, so only its first rSize bytes are
						// hashed and compressed; leftover bytes from the previous block beyond
						// that are never used.
						ret=sha.ComputeHash(bytebuff,0,rSize);
						hd.blockHashes[i].SHA1_data=ret;
						if(createCompressedData) {
							byte[] gzBuff=Compress(bytebuff,0,(ulong)rSize);
							compressedFS.Write(gzBuff,0,gzBuff.Length);
							// Offsets add up through the compressed file: blocks that compress to
							// 30000 and 28000 bytes get [0, 30000) and [30000, 58000).
							hd.blockHashes[i].startOffset=currentCompressedBlockOffset;
							hd.blockHashes[i].endOffset=currentCompressedBlockOffset+(ulong)gzBuff.Length;
							currentCompressedBlockOffset+=(ulong)gzBuff.Length;
							if(verboseOutput) Console.Error.WriteLine("(FS)Compression Block ["+i+"], size: "+rSize+",Compressed size is: " +gzBuff.Length);
						}
						if(verboseOutput) Console.Error.WriteLine("(FS)Block ["+i+"], len: "+rSize+", SHA1 hash is: " +BitConverter.ToString(ret));
					}
	////////////////////////////////////////////////
	// END Code blocks
					
					// File:: close compressed datafile
					if(createCompressedData) {
						compressedFS.Flush();
						compressedFS.Close();
					}
				} finally {
					if(fs != null)
						fs.Close();
					if(compressedFS != null)
						compressedFS.Close();
				}
			} else {
				// File had zero len, set all fields to zeroes. We do not need
				// block calculation since we have SHA-1 hash of the whole (0) file.
				hd.blockHashes=new HashRecordInfo[0];
				hd.fileHash_SHA1=new byte[20];
				hd.fileHash_SHA_512=new byte[64];
			}
			return hd;
		}
		
		/// <summary>
		/// Creates a new SHA-1 instance per call; PatchFileFS compares its result with the table
		/// entry for a decompressed block.
		/// </summary>
		public byte[] ComputeBlockSHA1(byte[] dataBlock) {
			byte[] ret;
			SHA1 sha = new SHA1CryptoServiceProvider();
			ret=sha.ComputeHash(dataBlock,0,dataBlock.Length);
			if(verboseOutput) Console.Error.WriteLine("Data block SHA1, len: "+dataBlock.Length+", SHA1 hash is: " +BitConverter.ToString(ret));
			return ret;
		}

		/// <summary>
		/// Create mapFileData in file specified by fName
		/// </summary>
		public void CreateHashMapFS(string fName, uint bSize=DEFAULT_BLOCK_SIZE, bool createCompressedData=false) {
			// Hashes the file, and compresses it if asked, before writing the .dqphdb under the
			// mirrored path in the layout GetRemoteHashData reads back.
			HashData hd=GetHashMapFS(fName,bSize,createCompressedData);
			string patchDataFile=patchDataDirectory+GetRelativeName(fName+hdbExt,buildDataDirectory,true);
			if(verboseOutput) Console.Error.WriteLine("\nHDB File: |"+patchDataFile+"|");
			string hdDirPath=(new FileInfo(patchDataFile)).DirectoryName;
			if(!Directory.Exists(hdDirPath)) {
				Directory.CreateDirectory(hdDirPath);
			}
			using(BinaryWriter bw=new BinaryWriter(File.Open(patchDataFile,FileMode.OpenOrCreate))) {
				bw.Write(pVersion);	// Write here currently supported HashData File version
				bw.Write(hd.blockSize);
				bw.Write(hd.fileHash_SHA1);
				bw.Write(hd.fileHash_SHA_512);
				bw.Write(hd.fileLen);
				bw.Write(hd.blockHashes.Length);	
				for(int i=0;i<hd.blockHashes.Length;i++) {
					bw.Write(hd.blockHashes[i].startOffset);
					bw.Write(hd.blockHashes[i].endOffset);
					bw.Write(hd.blockHashes[i].SHA1_data);
				}
			}
		}
		
		// Hash block comparison
		// Expects: byte[] hash=new byte[20];
		/// <summary>
		/// Compare SHA-1 hashes of blocks, return true if blocks match.
		/// </summary>
		public static bool HashMatch(byte[] a1, byte[] a2) {
			// Arrays of different length never match, so a 20-byte SHA-1 cannot equal a 64-byte
			// SHA-512; both arguments must be non-null.
			if(a1.Length != a2.Length) {
				return false;
			}
			for(int i=0; i<a1.Length; i++) {
				if(a1[i] != a2[i]) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Set creation, access and write times of the file.
		/// </summary>
		public void SetFileAttributes(string fname, DateTime fCTimeUtc, ulong fMode) {
			// All three timestamps receive the same UTC value.
			File.SetCreationTimeUtc(fname,fCTimeUtc);
			File.SetLastAccessTimeUtc(fname,fCTimeUtc);
			File.SetLastWriteTimeUtc(fname,fCTimeUtc);
		}
		#endregion
		#endregion

// Block compression-related funcs
		#region free programming when i grow up
		public byte[] Compress(byte[] blockRawData, ulong dataOffset, ulong dataSize) {
			// Gzips dataSize - dataOffset bytes of blockRawData, starting at dataOffset, into a
			// standalone gzip stream; callers here pass offset 0, so dataSize is the byte count.
			// The array is taken after the GZipStream is disposed, which is when its last bytes
			// and trailer reach ms.
			byte[] retBlock=null; 
			using (MemoryStream ms=new MemoryStream()) {
				using (GZipStream gz=new GZipStream(ms,CompressionMode.Compress)) {
			    	gz.Write(blockRawData, (int)dataOffset, (int)(dataSize - dataOffset));
					}
			retBlock=ms.ToArray();
			}
			return retBlock;
		}
		
		/// <summary>
		/// Inflates one standalone gzip block in memory; for blocks made by GetHashMapFS the result
		/// is at most one block size long.
		/// </summary>
		public byte[] Decompress(byte[] blockGZData) {
			byte[] retBlock=null;
			using (MemoryStream msO=new MemoryStream()) {
				using (MemoryStream msC=new MemoryStream(blockGZData)) {
					using(GZipStream gz=new GZipStream(msC,CompressionMode.Decompress)) {
						gz.CopyTo(msO);
					}
				}
				retBlock=msO.ToArray();
			}
			
			return retBlock;
		}
		#endregion
		
		/// <summary>
		/// Both arguments become absolute Uri values, so both must be absolute paths.
		/// MakeRelativeUri gives the path of fullName from basePrefix, and unescape decodes percent
		/// escapes so the result can be used as a file path.
		/// </summary>
		public string GetRelativeName(string fullName, string basePrefix, bool unescape=true) {
			Uri bp=new Uri(basePrefix);
			Uri fN=new Uri(fullName);
			Uri rp=bp.MakeRelativeUri(fN);
			if(unescape) {
				return Uri.UnescapeDataString(rp.ToString());
			} else {
				return rp.ToString();
			}
		}
		#region miscellaneous
		public static bool IsUnix {
		    get {
		        int p = (int) Environment.OSVersion.Platform;
		        // Besides PlatformID.Unix and PlatformID.MacOSX, a raw platform value of 128 also
		        // counts.
		        return ((p == (int)PlatformID.Unix) || (p == (int)PlatformID.MacOSX) || (p == 128));
		    }
		}
		
		#endregion
	}
}
