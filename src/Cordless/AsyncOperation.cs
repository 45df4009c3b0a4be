namespace Cordless {

	using UnityEngine;
	using System.Collections;

	/// <summary>
	/// A background operation run as a coroutine on a MonoBehaviour. It ends Done when Run
	/// finishes, Aborted after Abort, or Timeout when it runs longer than timeout seconds.
	/// </summary>
	public abstract class AsyncOperation {

		public enum AsyncOperationState {
			Running,
			Done,
			Aborted,
			Timeout
		}

		public float timeout = 30f;

		public AsyncOperationState State { get; private set; }

		public abstract float Progress { get; }

		protected abstract IEnumerator Run();

		public Coroutine Start(MonoBehaviour runner) {
			State = AsyncOperationState.Running;
			return runner.StartCoroutine(Execute());
		}

		public void Abort() {
			if(State == AsyncOperationState.Running) State = AsyncOperationState.Aborted;
		}

		IEnumerator Execute() {
			float startTime = Time.realtimeSinceStartup;
			IEnumerator run = Run();
			while(State == AsyncOperationState.Running) {
				if(timeout > 0 && Time.realtimeSinceStartup - startTime > timeout) {
					State = AsyncOperationState.Timeout;
				} else if(!run.MoveNext()) {
					State = AsyncOperationState.Done;
				} else {
					yield return run.Current;
				}
			}
		}
	}
}
