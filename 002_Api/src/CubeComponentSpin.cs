/*
 * Drives one card of a horizontal reward reel that scrolls left and wraps around. The card whose
 * idCard equals FormCubeSpin.INDEX_CARD_REWARD is the lead card and moves by the shared static
 * velocity. Every other card places itself at a fixed DISTANCE_CARD step behind the lead card each
 * frame. A card that passes the left edge jumps right and shows a new random reward, but when
 * isStop is set the lead card's wrap loads the real reward, saves it and starts the slow-down that
 * ends in SpinCompleted. The static flags are shared by all cards, so each card's OnEnable resets
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CubeComponentSpin : CardHero
{
    /// <summary>
    /// Starting speed of the lead card in units per second; the slow-down also scales from it.
    /// </summary>
    public const int MAX_VELOCITY = 1200;
    /// <summary>
    /// Cards wrap once x drops below -1480, and the jump is 2960 to the right.
    /// </summary>
    public const int SCREEN_WIDTH_HALF = 1480;
    public const int DISTANCE_CARD = 370;
    public int indexReward = 0;
    public bool isFirst = false;
    public static bool isStop = false;
    public static bool isDecreaseVelocity = false;
    private bool isResetReward = false;
    /// <summary>
    /// Shared by all cards, but only the lead card moves by it; the others follow the lead card's
    /// position.
    /// </summary>
    public static float velocity = 0;
    public FormCubeSpin formCubeSpin;

    public void OnEnable()
    {        
        isFirst = true;
        isStop = false;
        isResetReward = false;
        isDecreaseVelocity = false;
        velocity = MAX_VELOCITY;
        // Initial spread, e.g. idCard 2 starts at -1480 + 740 = -740. The first Update moves the
        // other cards again, relative to the lead card.
        this.transform.position = new Vector3(-CubeComponentSpin.SCREEN_WIDTH_HALF + CubeComponentSpin.DISTANCE_CARD * this.idCard, this.transform.position.y, 0);
    }
    System.Collections.IEnumerator DelayTime()
    {
        yield return new WaitForSeconds(1f);
        formCubeSpin.SpinCompleted();
    }
    void Update()
    {
        if (isFirst)
        {
            // Fills the card with a random reward on the first frame after it is enabled.
            CreateNewReward(false);
            isFirst = false;
        }
        // Tính velocity cho Card đầu tiên 
        if (isDecreaseVelocity && idCard == FormCubeSpin.INDEX_CARD_REWARD)
        {
            if (velocity > 0)
            {
                // Drops by 1200 / 2.4 = 500 per second, so a full-speed reel stops in about 2.4
                // seconds; with a delta of 0.02 it loses 10 per frame.
                velocity -= MAX_VELOCITY/2.4f * RealTime.deltaTime;
            }
            else
            {
                // Clamps the last step, which can take the speed below zero.
                velocity = 0;
                // The slow-down ends here, so DelayTime starts once and SpinCompleted runs once.
                isDecreaseVelocity = false;
                StartCoroutine(DelayTime());
            }
        }

        // Gán Velocity cho Card đầu
        if (idCard == FormCubeSpin.INDEX_CARD_REWARD)
        {
            // Only the lead card integrates velocity, so all motion starts and stops with it.
            this.transform.position = new Vector3(this.transform.position.x - velocity * Time.deltaTime, this.transform.position.y, 0);
        }
        else
        {
            // Other cards take their x from the lead card each frame, e.g. lead at 200 and idCard
            // 3 gives 200 - 1110 = -910.
            float posFirstCard = formCubeSpin.cubeComponentSpin[FormCubeSpin.INDEX_CARD_REWARD].transform.position.x;
            this.transform.position = new Vector3(posFirstCard - CubeComponentSpin.DISTANCE_CARD * this.idCard, this.transform.position.y, 0);
        }

        // Set vị trí cho các card còn lại
        float posX = this.transform.position.x;
        if (posX < -CubeComponentSpin.SCREEN_WIDTH_HALF)
        {
            // Wraps by twice the half-width, e.g. -1500 becomes 1460.
            this.transform.position = new Vector3(posX + CubeComponentSpin.SCREEN_WIDTH_HALF * 2, this.transform.position.y, 0);

            // The real reward is set on a wrap, while the card is off to the right. The slow-down
            // then starts from there.
            if(isStop && idCard == FormCubeSpin.INDEX_CARD_REWARD)
            {
                isDecreaseVelocity = true;
                CreateNewReward(true);
                FormCubeSpin.instance.SaveDataReward();
                Debug.Log("Đã nhận thưởng Cube");
            }
            else
            {
                // Following cards are placed again from the lead card every frame, so they can
                // stay past the edge for several frames. The guard gives them only one new random
                // reward per stay.
                if (!isResetReward)
                {
                    isResetReward = true;
                    CreateNewReward(false);
                }
            }

        }
        else
        {
            // Clears the guard once the card is back inside the edge, so its next wrap picks a new
            // reward.
            isResetReward = false;
        }

        // Hiệu ứng của card
        this.transform.rotation = Quaternion.Euler(0, 20f * this.transform.position.x / DISTANCE_CARD, 0);
        float absIndex = Mathf.Abs(this.transform.position.x / DISTANCE_CARD);
        // Shrinks width faster than height with distance, e.g. x = 740 gives absIndex 2, so width
        // 0.82² ≈ 0.67 and height 0.9² = 0.81.
        this.transform.localScale = new Vector3(Mathf.Pow(0.82f, absIndex), Mathf.Pow(0.9f, absIndex), 1);
    }
    /// <summary>
    /// Picks the reward index and draws its name, class icon and picture. The random branch needs
    /// cubeComponentInfoList to hold at least one entry, since the int Range excludes its upper
    /// bound.
    /// </summary>
    public void CreateNewReward(bool isReward)
    {
        if (isReward)
        {
            indexReward = formCubeSpin.GetIndexReward();
        }
        else
        {
            indexReward = UnityEngine.Random.Range(0, FormCubeSpin.cubeComponentInfoList.Count);
        }
        this.nameHero.text = FormCubeSpin.cubeComponentInfoList[indexReward].nameDisplay;

        // Hiển thị class hero
        if (FormCubeSpin.cubeComponentInfoList[indexReward].type == "character")
        {
            this.classHero.gameObject.SetActive(true);
            // The class icon file is named by the character config's "type" value converted to an
            // int.
            this.classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ExtensionMethods.ToInt(ConfigManager.CONFIG_CHARACTERS[FormCubeSpin.cubeComponentInfoList[indexReward].key]["type"]));
        }
        else
        {
            this.classHero.gameObject.SetActive(false);
        }

        // Potions and gacha packs load an icon by key; characters use the hero portrait. Any other
        // type only logs an error and leaves the previous sprite.
        switch (FormCubeSpin.cubeComponentInfoList[indexReward].type)
        {
            case "potion":                
                this.imageHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + FormCubeSpin.cubeComponentInfoList[indexReward].key);                
                break;
            case "gacha_pack":                
                this.imageHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + FormCubeSpin.cubeComponentInfoList[indexReward].key);
                break;
            case "character":
                this.imageHero.sprite = ConfigManager.GetHeroSprite(FormCubeSpin.cubeComponentInfoList[indexReward].key, HeroSprite.CubePortrait);
                break;
            default:
                Debug.LogError("Error: FormCubeSpin thành phần mới ?" + FormCubeSpin.cubeComponentInfoList[indexReward].type);
                break;
        }
    }
}
