/*
 * Draws a line between two nodes, idStart and idEnd, and styles it by state.
 */
using UnityEngine;
using UnityEngine.UI;
public class LineNode : MonoBehaviour
{
    public int idStart;
    public int idEnd;
    public int state;
    public Image image;
    public void SetState(int stateNew)
    {
        // States 0, 1 and 3 load their sprite and reset the tint to white. State 2 only tints gray
        // and keeps the current sprite. Any other value changes nothing, not even state.
        switch (stateNew)
        {
            case 0:
                state = stateNew;
                image.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Image_LineNodeAvailable");
                image.color = Color.white;
                break;
            case 1:
                state = stateNew;
                image.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Image_LineNodePast");
                image.color = Color.white;
                break;
            case 2:
                state = stateNew;
                image.color = Color.gray;
                break;
            case 3:
                state = stateNew;
                image.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Image_LineNodeFinished");
                image.color = Color.white;
                break;
            default:
                break;
        }
    }
}
