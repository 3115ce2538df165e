/// <summary>
/// Which character a set of detective animations belongs to.
/// </summary>
public enum DetectiveCharacter
{
	SNOOPY,
	SPIKE,
}
