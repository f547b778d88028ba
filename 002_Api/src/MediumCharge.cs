using UnityEngine;

/// <summary>
/// The glow gathered at a hard point while a skill charges; it grows with the charge level.
/// </summary>
public class MediumCharge : MonoBehaviour
{
    public ParticleSystem effectMain;
    public BaseCharacter owner;
    public SkillData sd;
    // Scale at full charge, relative to the prefab's own scale.
    public float maxScaleMult = 2f;

    Vector3 oriScale;

    void Awake ()
    {
        oriScale = transform.localScale;
    }

    public void StartCharging ()
    {
        gameObject.SetActive (true);
        transform.localScale = oriScale;
        effectMain.Clear (true);
        effectMain.Play (true);
    }

    public void SetChargeMult (float mult, float maxMult)
    {
        if (mult <= 0)
        {
            effectMain.Stop (true);
            transform.localScale = oriScale;
            return;
        }
        float t = maxMult > 1 ? (mult - 1) / (maxMult - 1) : 1;
        transform.localScale = oriScale * Mathf.Lerp (1, maxScaleMult, t);
    }
}
