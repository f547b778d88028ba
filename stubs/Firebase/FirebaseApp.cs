// Stand-in for the Firebase app core (not the real one): no network; calls complete at once and run their continuation on the caller's thread.
using System;

namespace Firebase
{
	public enum LogLevel { Verbose, Debug, Info, Warning, Error, Assert }

	public class FirebaseApp
	{
		static FirebaseApp s_Default;

		public static FirebaseApp DefaultInstance { get { return s_Default ?? (s_Default = new FirebaseApp()); } }

		public static LogLevel LogLevel { get; set; }

		internal string databaseUrl = string.Empty;
	}

	// Stands in for the System.Threading.Tasks.Task the real SDK returns. Its work is done when it is made,
	// so ContinueWith runs the continuation at once, on the caller's thread (the real one runs it later, on a worker thread).
	public class FirebaseTask
	{
		internal FirebaseTask(Exception error = null)
		{
			if (error != null) {
				Exception = new AggregateException(error);
			}
		}

		public bool IsCompleted { get { return true; } }
		public bool IsFaulted { get { return Exception != null; } }
		public bool IsCanceled { get { return false; } }
		public AggregateException Exception { get; private set; }

		public void ContinueWith(Action<FirebaseTask> continuation)
		{
			continuation(this);
		}
	}

	public class FirebaseTask<T> : FirebaseTask
	{
		readonly T m_Result;

		internal FirebaseTask(T result)
		{
			m_Result = result;
		}

		public T Result { get { return m_Result; } }

		public void ContinueWith(Action<FirebaseTask<T>> continuation)
		{
			continuation(this);
		}
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
		{
			app.databaseUrl = url ?? string.Empty;
		}
	}
}
