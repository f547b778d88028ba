// Stand-in for Firebase Auth (not the real one): anonymous sign-in makes a user with a random id, kept for the process.
using System;

namespace Firebase.Auth
{
	public class FirebaseUser
	{
		internal FirebaseUser(string userId)
		{
			UserId = userId;
		}

		public string UserId { get; private set; }
		public string DisplayName { get { return string.Empty; } }
	}

	public class FirebaseAuth
	{
		static FirebaseAuth s_Default;

		public static FirebaseAuth DefaultInstance { get { return s_Default ?? (s_Default = new FirebaseAuth()); } }

		FirebaseUser m_User;

		public FirebaseTask<FirebaseUser> SignInAnonymouslyAsync()
		{
			if (m_User == null) {
				m_User = new FirebaseUser(Guid.NewGuid().ToString("N").Substring(0, 28));
			}
			return new FirebaseTask<FirebaseUser>(m_User);
		}

		public void SignOut()
		{
			m_User = null;
		}
	}
}
