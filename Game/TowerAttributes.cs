/*
 * Holds one tower type's price and shot stats plus a table of upgrade rows, and draws its info and
 * upgrade panels with Unity's immediate-mode GUI. Rows are appended through setUpgradeValues as
 * ten-entry object arrays, and both upgradeInfo and upgradeToLevelId read them by index and add
 * the row's values onto the current stats. upgradeInfo is meant to run inside a GUI pass each
 * frame: it offers the rows that follow the current levelId, charges the player through a
 * PlayerInfo component looked up at construction, and returns true when an upgrade is bought.
 * upgradeToLevelId applies a chosen row without charging.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class TowerAttributes
{
    public string towerName;

    public float towerPrice;

    public float shotSpeed;
    public float shotPower;
    public float shotRange;

    public float splashDamage;
    public float armorPiercing;

    /// <summary>
    /// Two entries, drawn as a percentage and a duration in seconds; upgrades add to each entry
    /// separately.
    /// </summary>
    public float[] slow = new float[] { 0, 0 };

    /// <summary>
    /// Same two-entry layout as slow.
    /// </summary>
    public float[] poison = new float[] { 0, 0 };

    public Transform towerPrefab;

    public Texture towerTexture;

    /// <summary>
    /// Upgrade rows in setUpgradeValues order: entry 0 is the row's own id, entry 1 is matched
    /// against levelId to find which rows follow, entries 2 to 4 add to speed, power and range, 5
    /// is the price, 6 and 7 add splash and armor piercing, and 8 and 9 are two-entry slow and
    /// poison arrays.
    /// </summary>
    public UnityScript.Lang.Array upgradeLevels = new UnityScript.Lang.Array();

    /// <summary>
    /// Display counter only, starting at 1 and bumped once per applied upgrade.
    /// </summary>
    private int levelNo = 1;
    /// <summary>
    /// -1 means no upgrade has been applied yet, so the first rows offered are those whose entry 1
    /// is -1.
    /// </summary>
    public int levelId = -1;

    /// <summary>
    /// Price of the most recently applied row, not the running total, which accumulates in
    /// towerPrice.
    /// </summary>
    public int currLevelPrice;

    /// <summary>
    /// Held as a plain object and used late-bound: its playerPoints property is read and its
    /// addPoints method is invoked by name.
    /// </summary>
    private System.Object playerInfo;

    public TowerAttributes(
        string tn,
        float tp,
        float ss,
        float sp,
        float sr
    )
    {
        towerName = tn;
        towerPrice = tp;
        shotSpeed = ss;
        shotPower = sp;
        shotRange = sr;
        // Requires a scene object named Player that carries a PlayerInfo component at construction
        // time.
        playerInfo = GameObject.Find("Player").GetComponent("PlayerInfo");
    }

    public TowerAttributes(
        string tn,
        float tp,
        float ss,
        float sp,
        float sr,
        UnityScript.Lang.Array ul
    )
    {
        towerName = tn;
        towerPrice = tp;
        shotSpeed = ss;
        shotPower = sp;
        shotRange = sr;
        // Stores the passed reference, so callers that pass the same array share one upgrade
        // table.
        upgradeLevels = ul;
        playerInfo = GameObject.Find("Player").GetComponent("PlayerInfo");
    }

    public virtual TowerAttributes getCopy()
    {
        // Copies only the base values. The upgrade table is shared by reference, while levelId,
        // levelNo, splash, armor, slow and poison start fresh, so the copy is an unupgraded tower.
        return new TowerAttributes(towerName, towerPrice, shotSpeed, shotPower, shotRange, upgradeLevels);
    }

    public virtual void info()
    {
        // Fixed layout with one 20-pixel row per stat starting at y=20, each value shown with one
        // decimal.
        GUI.Label(new Rect(10, 20, 150, 25), "Price: " + towerPrice.ToString("0.0"));
        GUI.Label(new Rect(10, 40, 150, 25), "Shot Speed: " + shotSpeed.ToString("0.0") + "/s");
        GUI.Label(new Rect(10, 60, 150, 25), "Shot Power: " + shotPower.ToString("0.0"));
        GUI.Label(new Rect(10, 80, 150, 25), "Shot Range: " + shotRange.ToString("0.0"));
    }

    /// <summary>
    /// Draws the upgrade panel. Returns true only on the frame an affordable upgrade button is
    /// clicked, after that row's values have been added; otherwise it returns false after drawing
    /// the stats.
    /// </summary>
    public virtual bool upgradeInfo(Rect windowRect)
    {
        GUI.Label(new Rect(10, 20, 100, 25), "Level: " + levelNo);
        // Hover values stay zero and bonus strings stay empty unless the mouse is over an upgrade
        // button, so by default the stat labels show no suffix.
        float hoverSplash = 0f;
        float hoverArmor = 0f;
        float[] hoverSlow = new float[2] { 0, 0 };
        float[] hoverPoison = new float[2] { 0, 0 };
        string speedBonus = string.Empty;
        string powerBonus = string.Empty;
        string rangeBonus = string.Empty;
        string splashBonus = string.Empty;
        string armorBonus = string.Empty;
        string slowBonus = string.Empty;
        string poisonBonus = string.Empty;
        UnityScript.Lang.Array nextLevels = new UnityScript.Lang.Array();
        System.Object level;
        // First pass collects the rows whose entry 1 equals the current levelId, i.e. the upgrades
        // available from this level.
        System.Collections.IEnumerator levelEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(upgradeLevels);
        while (levelEnumerator.MoveNext())
        {
            level = levelEnumerator.Current;
            if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 1 }), levelId))
            {
                nextLevels.Push(level);
            }
        }
        // Buttons are 110 wide and spaced 115 apart starting at x=8, so two choices sit at x=8 and
        // x=123.
        int buttonX = 8;
        int buttonY = 130;
        System.Object nextLevel;
        System.Collections.IEnumerator nextEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(nextLevels);
        while (nextEnumerator.MoveNext())
        {
            nextLevel = nextEnumerator.Current;
            object price = RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 5 });
            // A lone choice is moved to x=65 instead.
            if (nextLevels.length == 1)
            {
                buttonX = 65;
            }
            // Greys the button out when the player's points are below the price; the click check
            // repeats the comparison.
            if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityScript.Lang.UnityRuntimeServices.GetProperty(playerInfo, "playerPoints"), price)))
            {
                GUI.enabled = false;
            }
            if (GUI.Button(new Rect(buttonX, buttonY, 110, 25), "Upgrade (" + price + ")") && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", UnityScript.Lang.UnityRuntimeServices.GetProperty(playerInfo, "playerPoints"), price)))
            {
                // Charges the player by passing the negated price to addPoints before applying the
                // stats.
                UnityScript.Lang.UnityRuntimeServices.Invoke(playerInfo, "addPoints", new object[1] { RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", price) }, typeof(MonoBehaviour));
                // towerPrice grows by each upgrade price, so it tracks the total spent on this
                // tower.
                towerPrice += RuntimeServices.UnboxSingle(price);
                shotSpeed += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 2 }));
                shotPower += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 3 }));
                shotRange += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 4 }));
                currLevelPrice = RuntimeServices.UnboxInt32(price);
                splashDamage += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 6 }));
                armorPiercing += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 7 }));
                slow[0] += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 8 }), string.Empty, new object[1] { 0 }));
                slow[1] += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 8 }), string.Empty, new object[1] { 1 }));
                poison[0] += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 9 }), string.Empty, new object[1] { 0 }));
                poison[1] += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 9 }), string.Empty, new object[1] { 1 }));
                levelId = RuntimeServices.UnboxInt32(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 0 }));
                levelNo++;
                // Returns right away, so the remaining buttons and the stat labels are not drawn
                // in this pass.
                return true;
            }
            // Restored after each button so the disabled state of one choice does not carry over
            // to the next choice or to later controls.
            GUI.enabled = true;
            // Mouse position has its origin at the bottom-left, so y is flipped with Screen.height
            // before it is compared with the window-relative button rect. If the cursor is outside
            // this button, move on to the next slot.
            if (!(Input.mousePosition.x > windowRect.x + buttonX) || !(Input.mousePosition.x < windowRect.x + buttonX + 110) || !(Screen.height - Input.mousePosition.y > windowRect.y + buttonY) || !(Screen.height - Input.mousePosition.y < windowRect.y + buttonY + 25))
            {
                buttonX += 115;
                continue;
            }
            // The hovered row's values become "+" suffixes on the labels below, previewing that
            // upgrade.
            hoverSplash = RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 6 }));
            hoverArmor = RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 7 }));
            hoverSlow = (float[])RuntimeServices.Coerce(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 8 }), typeof(float[]));
            hoverPoison = (float[])RuntimeServices.Coerce(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 9 }), typeof(float[]));
            speedBonus = "  +" + RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 2 })).ToString("0.0") + "/s";
            powerBonus = "  +" + RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 3 })).ToString("0.0");
            rangeBonus = "  +" + RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(nextLevel, string.Empty, new object[1] { 4 })).ToString("0.0");
            splashBonus = "  +" + hoverSplash.ToString("0.0") + "%";
            armorBonus = "  +" + hoverArmor.ToString("0.0");
            slowBonus = "  +(" + hoverSlow[0].ToString("0") + "% ," + hoverSlow[1].ToString("0") + "s)";
            poisonBonus = "  +(" + hoverPoison[0].ToString("0") + "% ," + hoverPoison[1].ToString("0") + "s)";
            buttonX += 115;
        }
        GUI.Label(new Rect(10, 40, 170, 25), "Shot Speed: " + shotSpeed.ToString("0.0") + "/s" + speedBonus);
        GUI.Label(new Rect(10, 60, 170, 25), "Shot Power: " + shotPower.ToString("0.0") + powerBonus);
        GUI.Label(new Rect(10, 80, 170, 25), "Shot Range: " + shotRange.ToString("0.0") + rangeBonus);
        // Only one special-effect line fits at y=100. The first effect that is nonzero now or in
        // the hovered row wins, in the order splash, armor piercing, slow, poison.
        GUI.contentColor = Color.yellow;
        if (splashDamage > 0 || !(hoverSplash <= 0f))
        {
            GUI.Label(new Rect(10, 100, 200, 25), "Splash Damage: " + splashDamage.ToString("0.0") + "%" + splashBonus);
        }
        else if (armorPiercing > 0 || !(hoverArmor <= 0f))
        {
            GUI.Label(new Rect(10, 100, 200, 25), "Armor Piercing: " + armorPiercing.ToString("0.0") + armorBonus);
        }
        else if (slow[0] > 0 || slow[1] > 0 || hoverSlow[0] > 0 || hoverSlow[1] > 0)
        {
            GUI.Label(new Rect(10, 100, 200, 25), "Slow: (" + slow[0].ToString("0") + "%," + slow[1].ToString("0") + "s)" + slowBonus);
        }
        else if (poison[0] > 0 || poison[1] > 0 || hoverPoison[0] > 0 || hoverPoison[1] > 0)
        {
            GUI.Label(new Rect(10, 100, 200, 25), "Poison: (" + poison[0].ToString("0") + "% ," + poison[1].ToString("0") + "s)" + poisonBonus);
        }
        // Resets the colour so later GUI calls draw in white.
        GUI.contentColor = Color.white;
        return false;
    }

    /// <summary>
    /// Applies the first row whose own id (entry 0) equals id, making the same additions as a
    /// bought upgrade but without charging points. If no row matches, nothing changes.
    /// </summary>
    public virtual void upgradeToLevelId(int id)
    {
        System.Object level;
        System.Collections.IEnumerator levelEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(upgradeLevels);
        while (levelEnumerator.MoveNext())
        {
            level = levelEnumerator.Current;
            if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 0 }), id))
            {
                towerPrice += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 5 }));
                shotSpeed += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 2 }));
                shotPower += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 3 }));
                shotRange += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 4 }));
                currLevelPrice = RuntimeServices.UnboxInt32(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 5 }));
                splashDamage += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 6 }));
                armorPiercing += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 7 }));
                slow[0] += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 8 }), string.Empty, new object[1] { 0 }));
                slow[1] += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 8 }), string.Empty, new object[1] { 1 }));
                poison[0] += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 9 }), string.Empty, new object[1] { 0 }));
                poison[1] += RuntimeServices.UnboxSingle(RuntimeServices.GetSlice(RuntimeServices.GetSlice(level, string.Empty, new object[1] { 9 }), string.Empty, new object[1] { 1 }));
                // Sets levelId from the argument, so the next upgradeInfo call offers the rows
                // that follow this one.
                levelId = id;
                levelNo++;
                break;
            }
        }
    }

    public virtual void setUpgradeValues(
        int id,
        int p,
        float ss,
        float sp,
        float sr,
        float pr,
        float sd,
        float ap,
        float[] sl,
        float[] po
    )
    {
        // Appends a row in the fixed order the readers index into; sl and po are stored as the
        // given arrays.
        upgradeLevels.Push(new object[10] { id, p, ss, sp, sr, pr, sd, ap, sl, po });
    }

    public virtual void getTowerSellPrice()
    {
    }

    public virtual void setPrefab(Transform p)
    {
        towerPrefab = p;
    }

    public virtual void setTexture(Texture t)
    {
        towerTexture = t;
    }
}
