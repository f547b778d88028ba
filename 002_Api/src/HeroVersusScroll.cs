/*
 * Styles one card of a horizontal hero carousel every frame from its world x. It turns the card,
 * scales it, sets its draw order, fades the highlight, sets the shade and shows the cooldown text.
 * A card within 250 units of the centre becomes the active one in FormVersus2's static fields.
 * Clicking a card asks the snap scroller to move to that card's page.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroVersusScroll : CardHero
{
    /// <summary>
    /// The distance at which rotation reaches maxRotation and scale reaches 0.7.
    /// </summary>
    public float maxDistance = 1114;
    public float focusDistance = 300;
    public float maxRotation = 20;
    public Image imgShade;
    public Image activeImage;
    public Text timeCountdown;
    private Transform innerContainer;
    private void Awake()
    {
 
    }

    void OnEnable()
    {
    }

    private void modifierImage()
    {
        float posX = this.transform.position.x;
        float absX = posX / maxDistance;
        float abs = Mathf.Abs(posX / maxDistance);
        // hiệu ứng xoay card
        if (posX > 0)
        {
            // Rotation grows with distance and is capped at maxRotation, e.g. x = 557 gives 0.5 ×
            // 20 = 10 degrees. The sign follows the side of the screen.
            this.transform.rotation = Quaternion.Euler(0, maxRotation * Mathf.Clamp(abs, 0, 1), 0);
        }
        else
        {
            this.transform.rotation = Quaternion.Euler(0, -maxRotation * Mathf.Clamp(abs, 0, 1), 0);
        }

        // hiệu thứng thu nhỏ card
        float scale = (1 - abs) * 0.3f + 0.7f;
        // Scale is not clamped: x = 0 gives 1, x = 557 gives 0.85, x = 1114 gives 0.7, and farther
        // cards keep shrinking.
        this.transform.localScale = new Vector3(scale, scale, scale);

        // sắp xếp lại thứ tự render
        if (Mathf.Abs(posX) < 250)
        {
            // The centred card is recorded as active and drawn last, so it renders on top.
            FormVersus2.idCardActive = this.idCard;
            FormVersus2.idHeroActive = this.idHero;
            this.transform.SetAsLastSibling();
        }
        else if (Mathf.Abs(posX) < 520)
        {
            // Cards in the 250–520 band go just below the top and those in the 520–810 band one
            // lower. Farther cards keep their order.
            this.transform.SetSiblingIndex(FormVersus2.instance.listCardHero.listComponents.Count - 2);
        }
        else if (Mathf.Abs(posX) < 810)
        {
            this.transform.SetSiblingIndex(FormVersus2.instance.listCardHero.listComponents.Count - 3);
        }

        // làm mờ các card
        Color colorActiveImage = this.activeImage.color;
        float absColor = Mathf.Abs(posX / focusDistance);
        // The highlight is fully opaque at the centre and gone at focusDistance (300) or more.
        colorActiveImage.a = 1 - Mathf.Clamp(absColor, 0, 1);
        this.activeImage.color = colorActiveImage;

        // Shade alpha is half the focus ratio, capped at 0.75, which it reaches from x = 450 on.
        this.imgShade.SetAlpha(Mathf.Clamp(absColor * 0.5f, 0, 0.75f));

        //Giảm cooldown thời gian 
        if(ConfigManager.versusCooldown != null)
        {
            // Shows a countdown only when the cooldown table exists, holds this hero and has time
            // left. Otherwise the text is cleared.
            if (ConfigManager.versusCooldown.ContainsKey(idHero))
            {
                if (ConfigManager.GetVersusCooldown(idHero).TotalSeconds > 0)
                {
                    System.TimeSpan time = ConfigManager.GetVersusCooldown(idHero);
                    if ((int)time.TotalHours > 0)
                    {
                        // TotalHours keeps whole days, so a cooldown of a day or more shows them as
                        // hours.
                        timeCountdown.text = "Countdown: " + (int)time.TotalHours + "h-" + time.Minutes + "m-" + time.Seconds + "s";
                    }
                    else if (time.Minutes > 0)
                    {
                        // E.g. 90 seconds left shows "Countdown: 1m-30s".
                        timeCountdown.text = "Countdown: " + time.Minutes + "m-" + time.Seconds + "s";
                    }
                    else
                    {
                        timeCountdown.text = "Countdown: " + time.Seconds + "s";
                    }
                }
                else
                {
                    timeCountdown.text = string.Empty;
                }
            }
            else
            {
                timeCountdown.text = string.Empty;
            }
        }
        else
        {
            timeCountdown.text = string.Empty;
        }
    }

    void Update()
    {
        modifierImage();
    }
    public void CheckClick()
    {
        // Snaps the scroller to this card, using idCard as the page index.
        FormVersus2.instance.scrollSnapRect.LerpToPage(this.idCard);
    }
}
