using UnityEngine;

/// <summary>
/// Holds the player profile through a static Instance that this code never assigns.
/// </summary>
public class ProfileManager : MonoBehaviour {

	public static ProfileManager Instance;
	public PlayerProfile myProfile;

	void Start () {
	}
	
	void Update () {
	
	}
}
