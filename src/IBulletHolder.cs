/// <summary>
/// Lets callers ask an implementer to release its bullet through one parameterless method.
/// </summary>
public interface IBulletHolder
{
	void ReleaseBullet();
}
