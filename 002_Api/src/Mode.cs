/// <summary>
/// Screen modes; it declares only Upgrade.
/// </summary>
public enum Mode
{
	Upgrade
}
