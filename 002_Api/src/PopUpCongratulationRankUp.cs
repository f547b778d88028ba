/*
 * Rank-up celebration popup. Show opens it and widens the star image by 40 units per level, so
 * level 3 gives 120 × 48. It then copies each passed card's name and info text into its own cards
 * and plays the Show animation.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUpCongratulationRankUp : PopUpBase2 {
    public Animator animShow;
    public Image imgStar;
    public CardCube[] listIndex;
    private static PopUpCongratulationRankUp _instance;
    public static PopUpCongratulationRankUp instance
    {
        get
        {
            if (_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpCongratulationRankUp>()[0];
            return _instance;
        }
    }

    public void Show(int level, CardCube[] index )
    {
        Open();
        imgStar.rectTransform.sizeDelta = new Vector2(40 * level, 48);

        // The loop runs over listIndex's length, so index must have at least that many cards.
        for(var i = 0; i < listIndex.Length; i++) {
            listIndex[i].nameCube.text = index[i].nameCube.text;
            listIndex[i].info.text = index[i].info.text;
        }

         animShow.Play("Show");
    }

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
    }
}
