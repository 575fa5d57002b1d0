/*
 * An exception with a message and optional inner cause; GetVersionData throws it for replies
 * without key-value lines.
 */
using System;

namespace ellania.mellaro {
	public class RemoteDataDownloadingException : Exception {
		public RemoteDataDownloadingException(string message) : base(message) {
		}

		public RemoteDataDownloadingException(string message, Exception inner) : base(message, inner) {
		}
	}
}
