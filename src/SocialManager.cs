// The social network's manager.
public class SocialManager : SingletonManager<SocialManager>
{
}
