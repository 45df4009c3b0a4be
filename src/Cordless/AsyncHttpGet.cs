/*
 * Performs a GET request with Unity's WWW inside a coroutine that yields each frame until the
 * download finishes, logging any error as a warning.
 */
namespace Cordless {

	using UnityEngine;
	using System;
	using System.Collections.Generic;

	public class AsyncHttpGet : AsyncHttp {
		
		#region Constructors
		
		public AsyncHttpGet(string host, string path) : base(host, path) {
		}		
		
		#endregion

		public override float Progress {
			get {
				// Reports zero until Run has created the request, and also after an abort or
				// timeout.
				if(www == null)	return 0f;
				if(State == AsyncOperation.AsyncOperationState.Aborted) return 0f;
				if(State == AsyncOperation.AsyncOperationState.Timeout) return 0f;
				return (www.progress);
			}
		}

		protected override System.Collections.IEnumerator Run() {
			
            if(string.IsNullOrEmpty(url)) {
                Debug.LogError("url is null or empty");
				// Ends the coroutine without creating a request, so Progress stays at zero.
				yield break;
			}
			www = new WWW(url);
			while(!www.isDone) {
				yield return (null);
			}
			if(!string.IsNullOrEmpty(www.error)) {
				Debug.LogWarning(www.error);
			}
		}
	}
}
