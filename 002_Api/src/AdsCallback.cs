/*
 * Result record for ad callbacks; result defaults to NOT_DONE.
 */
using UnityEngine;

public class AdsCallback {
    public enum RESULT
    {
        SUCCESS = 0,
        NOT_DONE=1,
        SKIP=2,
        ERROR=3,
    }
    public string text;
    public RESULT result = RESULT.NOT_DONE;
}
