// What a post on the social network holds.
[System.Serializable]
public class SocialPublishData
{
}
