/// <summary>
/// Exposes an active flag and a float speed through two query methods.
/// </summary>
public interface IFloatPlayer
{
	bool IsActive();
	float GetFloatSpeed();
}
