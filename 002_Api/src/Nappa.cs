/// <summary>
/// Character with no behaviour of its own beyond BaseCharacter.
/// </summary>
public class Nappa : BaseCharacter {
	
}
