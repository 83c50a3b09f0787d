/// <summary>
/// Notified of a laser hit and given the Weapon instance as its argument.
/// </summary>
public interface IWeaponLaserReceiver
{
	void LaserHit(Weapon laser);
}
