/*
 * Shows a pooled Spine hero graphic and, optionally, a class intro object picked by the hero's
 * class name. It then plays a flash-in: the material's _EmissionPower jumps to 30 and Update eases
 * it toward 0.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Hero2DAnim : MonoBehaviour {
    const string HERO_PATH = "Prefabs/GUI2/HeroAnim/";
    const string CLASS_INTRO_PATH = "Prefabs/GUI2/ClassIntroAnim/";

    public Transform heroT;
    public Transform classIntroT;
    SimplePool heroPool;
    SimplePool classIntroPool;

    Material heroMat;

    float targetHeroEmi;
    const float maxHeroEmi = 30;
    float lerpSpeed = 10;

    public void Show(string heroId, bool useClassIntro = true) {
        if (heroPool == null) heroPool = new SimplePool();
        EvneLin.Utils.ReplaceTransformRef(ref heroT, heroPool.GetObject(HERO_PATH + heroId).transform);
        // Update does nothing until this material is set, so Show must run before the fade works.
        heroMat = heroT.GetComponentInChildren<SkeletonGraphic>().material;

        if (useClassIntro) {
            if (classIntroPool == null) classIntroPool = new SimplePool();
			EvneLin.Utils.ReplaceTransformRef(ref classIntroT, classIntroPool.GetObject(CLASS_INTRO_PATH + ConfigManager.GetHeroClassName(heroId)).transform);
        }

		PlayAnimIntro();
    }

    void Update() {
        if (heroMat == null) return;
        float emission = GetHeroEmi();
        if (emission != targetHeroEmi) {
            // Each frame moves by deltaTime*lerpSpeed of the remaining gap. At speed 10 and 0.016
            // s the factor is 0.16, so 30 drops to 25.2, then about 21.2.
            SetHeroEmi(Mathf.Lerp(emission, targetHeroEmi, Time.deltaTime * lerpSpeed));
        }
    }

    public void PlayAnimIntro(float speed = 10) {
        lerpSpeed = speed;
        SetHeroEmi(maxHeroEmi);
        targetHeroEmi = 0;
    }

	void SetHeroEmi(float value) {
		heroMat.SetFloat("_EmissionPower", value);
	}

	float GetHeroEmi() {
		return heroMat.GetFloat("_EmissionPower");
	}
}
