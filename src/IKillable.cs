/// <summary>
/// Something the player's attack can kill while it is vulnerable.
/// </summary>
public interface IKillable {
	bool Vulnerable { get; }
	void Die();
}
