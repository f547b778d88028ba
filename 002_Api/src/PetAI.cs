/*
 * Steers a pet toward its owner each frame, mirroring the horizontal follow offset to match the
 * way the owner faces. When random moves are on, it also sends the pet to a randomly rolled height
 * level from time to time. In strict mode the pet tracks the owner on both axes; otherwise it
 * tracks x only and keeps y unless pet and owner share a height level.
 */
using UnityEngine;

public class PetAI : MonoBehaviour {
    public bool strictlyFollow = false;
    public Vector3 followOffset = Vector3.zero;
    public BasePet owner;

    private float currentTimeTillRandomMove = 0;
    public static Vector3 defaultFollowOffset = new Vector3(0.35f, 1.6f, 0);
    private Vector3 moveTarget;
    public bool randomMove = true;
    float[] timeTillRandomMove = new float[] {2f, 2.5f};

    void Awake() {

    }

	void Start () {

    }
	
	void Update () {
        if (owner.isDead)
            return;

        if (randomMove) {
            // The timer counts down; once it is at or below 0 but still above -1, a random move
            // fires and resets it to 2 to 2.5 seconds, so a value of -1 or less stops random
            // moves.
            if (currentTimeTillRandomMove > 0) {
                currentTimeTillRandomMove -= Time.deltaTime;
            } else if (currentTimeTillRandomMove > -1) {
                MoveRandomly();
            }
        }

        Vector3 followOffsetTmp = followOffset == Vector3.zero ? defaultFollowOffset : followOffset;
        Vector3 offsetTmpX = followOffsetTmp;

        if (!strictlyFollow && owner.heightLevel == owner.petOwner.heightLevel)
            moveTarget.y = owner.petOwner.transform.position.y + followOffsetTmp.y;

        if (followOffsetTmp.x != 0) {
            // With the default 0.35 offset, an owner with positive x scale puts the pet's target
            // at owner x minus 0.35, and a negative scale puts it at owner x plus 0.35.
            if (owner.petOwner.transform.localScale.x > 0) { // left in widescreen
                offsetTmpX.x = -followOffsetTmp.x;
            }
            if (owner.petOwner.transform.localScale.x < 0) { // right in widescreen
                offsetTmpX.x = followOffsetTmp.x;
            }
        }

        if (strictlyFollow) {
            if (!owner.isKnockdown && !owner.isDead) {
                moveTarget.x = owner.petOwner.transform.position.x + offsetTmpX.x;
                moveTarget.y = owner.petOwner.transform.position.y + offsetTmpX.y;
                // check if target reached destination, adjust pet position immediately
                
                // if keep directions stuff
                if (followOffsetTmp.x < 0) {
                    // When the pet lags behind the target on the owner's facing side, its x is
                    // snapped to the target at once instead of waiting for MoveTo.
                    if (
                        (moveTarget.x > owner.transform.position.x && owner.petOwner.transform.localScale.x > 0) || // left in widescreen
                        (moveTarget.x < owner.transform.position.x && owner.petOwner.transform.localScale.x < 0) // right in widescreen
                     ) { 
                        owner.transform.position = new Vector3(moveTarget.x, owner.transform.position.y, owner.transform.position.z);
                    }
                }    
                owner.MoveTo(moveTarget);
            }
        } else {
            // MoveTo is reissued only when the target x differs from the current dash target, so
            // an owner standing still does not restart the move every frame.
            if (owner.petOwner.transform.position.x + offsetTmpX.x != owner.targetDashPos.x) {
                moveTarget.x = owner.petOwner.transform.position.x + offsetTmpX.x;
                owner.MoveTo(moveTarget);
            }
        }
    }

    public void MoveRandomly() {
        Vector3 followOffsetTmp = followOffset == Vector3.zero ? defaultFollowOffset : followOffset;
        currentTimeTillRandomMove = Random.Range(timeTillRandomMove[0], timeTillRandomMove[1]);
        int rand = EvneLin.Utils.RollEqualChance(3);
        if (rand == owner.petOwner.heightLevel) {
            moveTarget.y = GameManager.heights[rand] + followOffsetTmp.y;
        } else {
            moveTarget.y = GameManager.heights[rand];
        }
        owner.MoveTo(moveTarget, rand);
    }
}
