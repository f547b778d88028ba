/*
 * Sets a star's UI to match its isOpen and isCompleted flags. There are three outcomes: locked,
 * open and completed, or open and not completed. Each one chooses which objects show, the status
 * tint, whether the name is shown, and the layout offset given to the name text's
 * ContentSizeFitterHelper.
 */
using UnityEngine;
using EvneLin;
using UnityEngine.UI;

public class Star : MonoBehaviour
{
    public int id;
    public int planetAmount;
    public int planetCompletedAmount;
    public string nameStar;
    public string info;
    public bool isOpen;
    public bool isBossKilled;
    public bool isCompleted;
    public GameObject lockObj;
    public GameObject openObj;
    public Image imgBase;
    public Image imgStatus;
    public Image imgLock;
    public Image imgCompleted;
    public Text txtNameStar;

    public void ShowStar()
    {
        // isCompleted is read only when the star is open, so a locked star always shows the locked
        // state.
        if (isOpen)
        {
            lockObj.SetActive(false);
            openObj.SetActive(true);
            if (isCompleted)
            {
                imgStatus.color = new Color(95 / 255f, 231 / 255f, 63 / 255f, 1);
                imgCompleted.gameObject.SetActive(true);
                // The name is hidden for a completed star, and the larger offset of 70 is used
                // instead of 35.
                txtNameStar.text = string.Empty;
                txtNameStar.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(70, 0);
            }
            else
            {
                imgStatus.color = new Color(109 / 255f, 209 / 255f, 1, 1);
                imgCompleted.gameObject.SetActive(false);
                txtNameStar.text = nameStar;
                txtNameStar.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(35, 0);
            }
            imgLock.gameObject.SetActive(false);
        }
        else
        {

            lockObj.SetActive(true);
            openObj.SetActive(false);
            imgStatus.color = new Color(1, 111 / 255f, 111 / 255f, 1);
            imgLock.gameObject.SetActive(true);
            imgCompleted.gameObject.SetActive(false);
            txtNameStar.text = string.Empty;
            txtNameStar.GetComponent<ContentSizeFitterHelper>().parentSizeOffset = new Vector2(70, 0);
        }
        // Runs after every branch, so that the helper recalculates with the offset just set.
        txtNameStar.GetComponent<ContentSizeFitterHelper>().ResetCaculator();
    }
}
