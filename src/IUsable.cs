/// <summary>
/// Single parameterless Use method for any object that can be used.
/// </summary>
public interface IUsable
{
	void Use();
}
