/*
 * Fills a status popup from an Alliance: the job upper-cased, status.hp, attack shown as its
 * magnitude, a splash or sword icon, and the unit's current sprite as portrait. For each job it
 * also sets two strong and two weak icons, taken by index from PortraitController.portraitSprite,
 * with emptySprite for blank slots. Scale then stretches any slot whose sprite is named exactly as
 * the name field and resets all the others.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusPopup : MonoBehaviour
{
    public Text job;
    public Text hp;
    public Text damage;
    public Image heart;
    public Image sword;
    public Image portrait;
    public Image weak1;
    public Image weak2;
    public Image strong1;
    public Image strong2;
    public Sprite swordSprite;
    public Sprite splashSprite;
    public Sprite emptySprite;

    /// <summary>
    /// Compared in Scale against each slot's sprite name; the match is exact and case-sensitive.
    /// </summary>
    string name = "img_bbboy";

    public void Setting(Alliance a)
    {
        // Upper-casing is only for display; the switch below matches the original casing.
        job.text = a.status.job.ToUpper();
        // Shows status.hp, not currentHp.
        hp.text = a.status.hp.ToString();
        
        // Negative attack is shown without its sign, so -30 displays as 30.
        if (a.status.attack < 0)
        {
            damage.text = (-a.status.attack).ToString();
        }
        else
        {
            damage.text = (a.status.attack).ToString();
        }
        
        // Only a splash range above 0.1 switches to the splash icon; exactly 0.1 keeps the sword.
        if (a.status.splashArrange > 0.1)
        {
            sword.sprite = splashSprite;
        }
        else
        {
            sword.sprite = swordSprite;
        }

        // 캐릭터 이미지 세팅
        portrait.sprite = a.spriteRenderer.sprite;

        // Job names match case-sensitively. A job with no case leaves the four slots showing the
        // previous unit's icons, though Scale still runs on them.
        switch (a.status.job)
        {
            // Indices here reach 15, so portraitSprite needs at least 16 entries.
            case "Warrior":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[2];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[8];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[1];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[4];
                break;
            // emptySprite fills a slot that has no icon. It must be assigned, because Scale reads
            // every slot's sprite name.
            case "Archer":
                strong1.sprite = emptySprite;
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[0];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[3];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[12];
                break;
            case "Wizard":
                strong1.sprite = emptySprite;
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[3];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[5];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[0];
                break;
            case "Giant":
                strong1.sprite = emptySprite;
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[1];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[2];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[7];
                break;
            // Healer fills only strong2; the other three slots are blank.
            case "Healer":
                strong1.sprite = emptySprite;
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[0];
                weak1.sprite = emptySprite;
                weak2.sprite = emptySprite;
                break;
            case "Horse":
                strong1.sprite = emptySprite;
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[2];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[6];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[12];
                break;
            // Shield, like Bard, has two strong icons and no weak ones.
            case "Shield":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[5];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[14];
                weak1.sprite = emptySprite;
                weak2.sprite = emptySprite;
                break;
            case "Catapult":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[3];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[10];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[8];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[14];
                break;
            case "Spearman":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[7];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[9];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[9];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[11];
                break;
            case "Wise":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[9];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[13];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[7];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[11];
                break;
            case "Bard":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[1];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[5];
                weak1.sprite = emptySprite;
                weak2.sprite = emptySprite;
                break;
            // Witch has only weak icons.
            case "Witch":
                strong1.sprite = emptySprite;
                strong2.sprite = emptySprite;
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[6];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[13];
                break;
            case "Ninja":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[11];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[14];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[10];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[15];
                break;
            case "Musketeer":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[8];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[15];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[8];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[10];
                break;
            case "Golem":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[8];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[10];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[6];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[13];
                break;
            // BBBoy uses index 15 in both strong2 and weak2.
            case "BBBoy":
                strong1.sprite = (Sprite) PortraitController.instance.portraitSprite[13];
                strong2.sprite = (Sprite) PortraitController.instance.portraitSprite[15];
                weak1.sprite = (Sprite) PortraitController.instance.portraitSprite[9];
                weak2.sprite = (Sprite) PortraitController.instance.portraitSprite[15];
                break;
        }

        // Every slot is rescaled on each call, so a stretch from an earlier unit does not carry
        // over.
        Scale(strong1);
        Scale(strong2);
        Scale(weak1);
        Scale(weak2);
    }

    private void Scale(Image image)
    {
        // A matching sprite is stretched to 1.5 height; any other sprite is reset to 1 by 1.
        if (image.sprite.name == name)
        {
            image.gameObject.transform.localScale = new Vector2(1f, 1.5f);
        }
        else
        {
            image.gameObject.transform.localScale = new Vector2(1f, 1f);
        }
    }
}
