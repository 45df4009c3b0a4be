namespace Cordless {

	using UnityEngine;

	/// <summary>
	/// An HTTP request to host + path; the finished response is read through Bytes and Error.
	/// </summary>
	public abstract class AsyncHttp : AsyncOperation {

		protected string url;
		protected WWW www;

		protected AsyncHttp(string host, string path) {
			url = host + path;
		}

		public byte[] Bytes {
			get { return (www != null && www.isDone) ? www.bytes : null; }
		}

		public string Error {
			get { return (www != null && www.isDone) ? www.error : null; }
		}
	}
}
