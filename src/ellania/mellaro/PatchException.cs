/*
 * An exception with a message and, optionally, the inner exception behind it.
 */
using System;

namespace ellania.mellaro {
	public class PatchException : Exception {
		public PatchException(string message) : base(message) {
		}

		public PatchException(string message, Exception inner) : base(message, inner) {
		}
	}
}
