/*
 * Shows a dialog panel whose text, layout, avatar, mirroring and tint come from an optional JSON
 * object. ShowDialog fades the panel in and merges any "transPreset" defaults into that JSON. It
 * then calls TransformTo to compute targetPos and targetSize, and applies the avatar, font size,
 * text margins and colours. Update then eases the container toward those targets over transDur
 * seconds. OnClickContinue finishes typing, runs the stored callback, or hides the dialog.
 * HideDialog fades everything out, and OnFinishTwnAlphaAll deactivates the object once the whole
 * group reaches zero alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class DialogBox : MonoBehaviour
{
    public CanvasGroup cgAll;
    public TweenAlpha twnAlpha_all;

    public bool isShown;
    public Color colorAlly;
    public Color colorEnemy;

    float typeDelay = 0.01F;
    float transDur = 1.5F;
    float moveSpeed = 5F;

    public Outline[] olDialog;
    public Graphic[] gsDialog;
    public RectTransform flipContinue;
    public RectTransform flipAll;
    public RectTransform flipText;
    public RectTransform containerText;
    public Graphic imgAvatar;

    Canvas _rootCanvas;
    /// <summary>
    /// Walks up the parents, skipping this object, and caches the Canvas of the first ancestor that
    /// has a CanvasScaler. If there is none, it stays null and the search runs again on every get.
    /// </summary>
    public Canvas rootCanvas
    {
        get
        {
            if (_rootCanvas == null)
            {
                Transform t = transform;
                while (t.parent != null)
                {
                    t = t.parent;
                    if (t.GetComponent<CanvasScaler>() != null)
                    {
                        _rootCanvas = t.GetComponent<Canvas>();
                        break;
                    }
                }
            }

            return _rootCanvas;
        }
    }

    private RectTransform rootCanvasRect;
    /// <summary>
    /// The root canvas RectTransform is looked up once, and its sizeDelta serves as the canvas size
    /// for the stretch calculations in TransformTo.
    /// </summary>
    public Vector2 rootCanvasSize
    {
        get
        {
            if (rootCanvasRect == null)
            {
                rootCanvasRect = rootCanvas.GetComponent<RectTransform>();
            }

            return rootCanvasRect.sizeDelta;
        }
    }

    /// <summary>
    /// Starts from the container's current position and size, so any key missing from the JSON
    /// keeps the current value. Only the target fields change here; Update moves the container,
    /// except on the first call.
    /// </summary>
    public void TransformTo(JsonData tData)
    {
        float posX = container.localPosition.x;
        float posY = container.localPosition.y;

        float sizeX = container.sizeDelta.x;
        float sizeY = container.sizeDelta.y;

        float anchor = 0F;

        if (tData.ContainsKey("anchorX"))
        {
            anchor = tData["anchorX"].ToFloat();
        }

        // Both anchors collapse to one point with the same x as the pivot, so sizeDelta is the
        // absolute size; the default anchorX of 0 puts the anchor on the left edge.
        container.anchorMin = new Vector2(anchor, container.anchorMin.y);
        container.anchorMax = container.anchorMin;
        container.pivot = new Vector2(anchor, container.pivot.y);

        if (tData.ContainsKey("pos"))
        {
            posX = tData["pos"][0].ToFloat();
            posY = tData["pos"][1].ToFloat();
        }
        if (tData.ContainsKey("size"))
        {
            sizeX = tData["size"][0].ToFloat();
            sizeY = tData["size"][1].ToFloat();
        }

        // stretchX overrides the x parts of pos and size: index 0 is the left offset and index 1
        // the right margin. For example, a canvas width of 1920 with [100, 200] gives posX 100 and
        // sizeX 1920 - 200 - 100 = 1620.
        if (tData.ContainsKey("stretchX"))
        {
            posX = tData["stretchX"][0].ToFloat();
            sizeX = rootCanvasSize.x - tData["stretchX"][1].ToFloat() - posX;
        }
        // For y the order is reversed: index 1 becomes posY and index 0 the opposite margin. For
        // example, a height of 1080 with [50, 100] gives posY 100 and sizeY 1080 - 50 - 100 = 930.
        if (tData.ContainsKey("stretchY"))
        {
            posY = tData["stretchY"][1].ToFloat();
            sizeY = rootCanvasSize.y - tData["stretchY"][0].ToFloat() - posY;
        }

        targetPos = new Vector2(posX, -posY);
        targetSize = new Vector2(sizeX, sizeY);

        // With no earlier layout to animate from, the position snaps on the first call, but the
        // size still eases in Update.
        if (isFirstTime)
        {
            container.anchoredPosition = targetPos;
        }
    }

    void Start()
    {
    }
    void Update()
    {
        // ShowDialog resets curTransDur to 0. Each frame lerps from the current value by a growing
        // fraction, so the motion eases out and lands exactly on the target when the fraction
        // reaches 1. With transDur 1.5, a frame at 0.75 s covers half the remaining distance.
        if (curTransDur < transDur)
        {
            curTransDur += RealTime.deltaTime;
            container.sizeDelta
                = Vector2.Lerp(container.sizeDelta, targetSize, curTransDur / transDur);
            container.anchoredPosition
                = Vector2.Lerp(container.anchoredPosition, targetPos, curTransDur / transDur);
        }
    }

    /// <summary>
    /// Runs when the twnAlpha_all tween finishes, so only the fade-out, which ends at alpha 0,
    /// deactivates the object.
    /// </summary>
    public void OnFinishTwnAlphaAll()
    {
        if (cgAll.alpha <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnFinishTwnWUDialog()
    {
    }

    Action _callback;

    bool isFirstTime = true;
    Dictionary<string, Graphic> cacheAvatars;
    /// <summary>
    /// The callback is stored for OnClickContinue and replaces the previous one. When transData is
    /// null, the layout, avatar, colours and transDur from the last call are kept.
    /// </summary>
    public void ShowDialog(string content
        , Action callback = null
        , JsonData transData = null
        , bool useBlocker = false
        , bool blockVisible = true
        , bool clickable = true)
    {
        if (cacheAvatars == null)
        {
            cacheAvatars = new Dictionary<string, Graphic>();
        }

        twnAlpha_all.PlayForward();
        isShown = true;
        curTransDur = 0;
        _callback = callback;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        twnAlpha_container.PlayForward();

        if (transData != null)
        {
            // Preset values are copied only for keys transData lacks, so explicit keys win; the
            // caller's JsonData is changed in place.
            if (transData.ContainsKey("transPreset"))
            {
                JsonData transPreset = transData["transPreset"];
                for (int i = 0; i < transPreset.Count; i++)
                {
                    string key = transPreset.GetKeyByIndex(i);
                    if (!transData.ContainsKey(key))
                    {
                        transData[key] = transPreset[key];
                    }
                }
            }

            TransformTo(transData);

            // Falls back to 1.5 because an earlier call may have changed transDur.
            if (transData.ContainsKey("transDur"))
            {
                transDur = transData["transDur"].ToFloat();
            }
            else
            {
                transDur = 1.5F;
            }

            if (transData.ContainsKey("avatar"))
            {
                // Each avatar prefab is instantiated once per name and copies the scale, anchors
                // and position of the current imgAvatar. imgAvatar is then reassigned to the
                // cached instance, so the previous one is hidden and later copies are based on it.
                string avatar = transData["avatar"].ToString();
                if (!cacheAvatars.ContainsKey(avatar))
                {
                    Graphic gAvatar = GameObject.Instantiate(Resources.Load<GameObject>(
                        "Prefabs/GUI2/Tutorial/" + avatar)).GetComponent<Graphic>();
                    cacheAvatars.Add(avatar, gAvatar);
                    gAvatar.transform.SetParent(imgAvatar.transform.parent);
                    gAvatar.rectTransform.localScale = imgAvatar.transform.localScale;
                    gAvatar.rectTransform.anchorMax = imgAvatar.rectTransform.anchorMax;
                    gAvatar.rectTransform.anchorMin = imgAvatar.rectTransform.anchorMin;
                    gAvatar.rectTransform.anchoredPosition = imgAvatar.rectTransform.anchoredPosition;
                }

                imgAvatar.gameObject.SetActive(false);
                imgAvatar = cacheAvatars[avatar];
                imgAvatar.gameObject.SetActive(true);

                if (transData.ContainsKey("avatarSize"))
                {
                    imgAvatar.rectTransform.sizeDelta
                        = new Vector2(transData["avatarSize"][0].ToFloat()
                            , transData["avatarSize"][1].ToFloat());
                }
                else
                {
                    // By default the avatar is a square whose side equals the container's current
                    // height, not targetSize, so during a transition it takes the height of that
                    // moment.
                    imgAvatar.rectTransform.sizeDelta
                        = new Vector2(container.sizeDelta.y, container.sizeDelta.y);
                }

                if (transData.ContainsKey("avatarPos"))
                {
                    imgAvatar.rectTransform.anchoredPosition
                        = new Vector2(transData["avatarPos"][0].ToFloat()
                            , transData["avatarPos"][1].ToFloat());
                }
                else
                {
                    imgAvatar.rectTransform.anchoredPosition
                        = new Vector2(imgAvatar.rectTransform.sizeDelta.x, imgAvatar.rectTransform.anchoredPosition.y);
                }

            }
            else
            {
                imgAvatar.gameObject.SetActive(false);
            }

            if (transData.ContainsKey("textSize"))
            {
                txtDialog.fontSize = transData["textSize"].ToInt();
            }
            else
            {
                // Font size and margins are reset to defaults on every call that has transData, so
                // values from an earlier dialog don't carry over.
                txtDialog.fontSize = 59;
            }
            if (transData.ContainsKey("textStretchX"))
            {
                containerText.SetLeftRightTopBottom(transData["textStretchX"][0].ToFloat()
                    , transData["textStretchX"][1].ToFloat(), 30, 0);
            }
            else
            {
                containerText.SetLeftRightTopBottom(40, 40, 30, 0);
            }

            // Mirroring uses x scale -1 and switches the tint from colorAlly to colorEnemy. Each
            // graphic and outline keeps its own alpha because it is written into the shared colour
            // field before assignment.
            if (transData.ContainsKey("flipped") && transData["flipped"].ToBool())
            {
                flipAll.localScale = new Vector3(-1, 1, 1);
                flipText.localScale = flipAll.localScale;
                flipContinue.localScale = flipAll.localScale;

                for (int i = 0; i < gsDialog.Length; i++)
                {
                    colorEnemy.a = gsDialog[i].color.a;
                    gsDialog[i].color = colorEnemy;
                }
                for (int i = 0; i < olDialog.Length; i++)
                {
                    colorEnemy.a = olDialog[i].effectColor.a;
                    olDialog[i].effectColor = colorEnemy;
                }
            }
            else
            {
                flipAll.localScale = Vector3.one;
                flipText.localScale = flipAll.localScale;
                flipContinue.localScale = flipAll.localScale;

                for (int i = 0; i < gsDialog.Length; i++)
                {
                    colorAlly.a = gsDialog[i].color.a;
                    gsDialog[i].color = colorAlly;
                }
                for (int i = 0; i < olDialog.Length; i++)
                {
                    colorAlly.a = olDialog[i].effectColor.a;
                    olDialog[i].effectColor = colorAlly;
                }
            }
        }

        // Empty or null content hides the dialog at once, even though the fade-in has just
        // started.
        if (!String.IsNullOrEmpty(content))
        {
            PlayTypeDialog(content);
        }
        else
        {
            HideDialog();
        }

        // With a blocker, the dialog always catches raycasts. The continue button shows only when
        // clickable, and the block image shows only when blockVisible; without a blocker, clicks
        // pass through.
        if (useBlocker)
        {
            if (clickable)
            {
                twnAlpha_btnContinue.PlayForward();
            }
            else
            {
                twnAlpha_btnContinue.PlayReverse();
            }

            if (blockVisible)
            {
                twnAlpha_block.PlayForward();
            }
            else
            {
                twnAlpha_block.PlayReverse();
            }

            cgDialog.interactable = clickable;
            cgDialog.blocksRaycasts = true;
        }
        else
        {
            twnAlpha_btnContinue.PlayReverse();
            twnAlpha_block.PlayReverse();
            cgDialog.interactable = false;
            cgDialog.blocksRaycasts = false;
        }

        // Cleared so later calls animate the position instead of snapping it.
        isFirstTime = false;
    }
    /// <summary>
    /// Fades out without clearing _callback, and releases the character's input block when a
    /// GameManager instance exists.
    /// </summary>
    public void HideDialog()
    {
        twnAlpha_all.PlayReverse();
        isShown = false;
        twnAlpha_container.PlayReverse();
        cgDialog.interactable = false;

        if (GameManager.instance != null)
        {
            GameManager.instance.charCtrl.isBlocked = false;
        }
    }

    public bool isTyping;
    public RectTransform container;
    public TweenAlpha twnAlpha_dialog;
    public CanvasGroup cgDialog;
    public AudioSource asTalk;
    public Text txtDialog;
    public TweenAlpha twnAlpha_container;
    public Text txtContinue;
    public TweenAlpha twnAlpha_btnContinue;
    public TweenAlpha twnAlpha_block;
    public Image imgBlock;
    float curTransDur;
    public Vector2 targetPos;
    public Vector2 targetSize;

    string targetContent;
    /// <summary>
    /// Shows the whole text at once and keeps it in targetContent for StopTyping; it does not set
    /// isTyping.
    /// </summary>
    public void PlayTypeDialog(string content)
    {
        targetContent = content;
        txtDialog.text = content;
    }

    Coroutine curCor;

    public void OnClickClose()
    {
        HideDialog();
    }

    /// <summary>
    /// A click first completes any typing, then runs the callback if one is set, and otherwise
    /// closes the dialog; the callback must hide or replace the dialog itself.
    /// </summary>
    public void OnClickContinue()
    {
        if (isTyping)
        {
            StopTyping();
        }
        else if (_callback != null)
        {
            _callback();
        }
        else
        {
            HideDialog();
        }
    }

    /// <summary>
    /// With clear false the full targetContent is restored; with clear true the text and
    /// targetContent are both emptied.
    /// </summary>
    public void StopTyping(bool clear = false)
    {
        isTyping = false;

        if (clear)
        {
            txtDialog.text = string.Empty;
            targetContent = null;
        }
        else
        {
            txtDialog.text = targetContent;
        }
    }

    /// <summary>
    /// Leaves the full text in place, not a partial one, when the object is deactivated.
    /// </summary>
    void OnDisable()
    {
        StopTyping();
    }
    
}
