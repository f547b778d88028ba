using UnityEngine;

/// <summary>
/// Holds the player profile through a static Instance, set on Awake.
/// </summary>
public class ProfileManager : MonoBehaviour {

	public static ProfileManager Instance;
	public PlayerProfile myProfile;

	void Awake () {
		Instance = this;
	}

	void Start () {
	}
	
	void Update () {
	
	}
}
