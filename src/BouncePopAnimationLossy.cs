// The same pop, on models that are started later (through Invoke).
public class BouncePopAnimationLossy : BouncePopAnimation
{
}
