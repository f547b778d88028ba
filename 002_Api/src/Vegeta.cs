/*
 * Character whose Start and Update only run the base behaviour.
 */
using UnityEngine;

public class Vegeta : BaseCharacter {
	protected override void Start () {
        base.Start();
	}
	
	protected override void Update () {
        base.Update();
	}
}
