// Stand-in for the sign-in service (Facebook / Game Center): signed out, unless a test signs a player in.
public static class SignIn
{
	public static string playerId { get; private set; }
	public static string playerName { get; private set; }
	public static bool isSignedIn { get { return playerId != null; } }

	// Tests only.
	public static void SignInForTest(string id, string name)
	{
		playerId = id;
		playerName = name;
	}

	public static void SignOut()
	{
		playerId = null;
		playerName = null;
	}
}
