// Stand-in for the receipt keys Unity IAP generates (not the real ones): they hold no key.
public class GooglePlayTangle
{
	public static byte[] Data()
	{
		return new byte[0];
	}
}

public class AppleTangle
{
	public static byte[] Data()
	{
		return new byte[0];
	}
}
