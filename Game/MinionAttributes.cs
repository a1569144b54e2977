/*
 * Holds one minion type's stats and two seven-slot tables of upgrade amounts, and applies those
 * tables to the stats. upgrade grows a type-dependent subset of stats from upgradeValues by a gain
 * that shrinks as the stat rises. manualUpgrade adds manualUpgradeValues as flat amounts and
 * raises upgradePrice. Both paths clamp speed and create time, then set maxLifePoints to the new
 * lifePoints, and info draws the stats as IMGUI labels.
 */
using System;

[Serializable]
public class MinionAttributes
{
    public string minionName;
    public float minionSpeed;
    public float armorPoints;
    public float shotPower;
    public float shotSpeed;
    public float lifePoints;
    public float killPoints;
    public float createTime;
    public float earnedGold;
    public bool isShooter;
    public float shotRange;
    public float maxLifePoints;
    public UnityEngine.Transform minionPrefab;
    public UnityEngine.Texture minionTexture;
    /// <summary>
    /// Both tables use slot order speed, armor, shot power, shot speed, life, kill points, create
    /// time (indices 0 to 6), the same order as the setter parameters.
    /// </summary>
    public UnityScript.Lang.Array upgradeValues = new UnityScript.Lang.Array();
    public UnityScript.Lang.Array manualUpgradeValues = new UnityScript.Lang.Array();
    public float upgradePrice = 80;
    public int upgradesCounter = 1;

    public MinionAttributes(string mn, float ms, float ap, float sp, float ss, float lp, float kp, float ct, bool @is, float sr, float eg)
    {
        minionName = mn;
        minionSpeed = ms;
        armorPoints = ap;
        shotPower = sp;
        shotSpeed = ss;
        lifePoints = lp;
        killPoints = kp;
        createTime = ct;
        isShooter = @is;
        shotRange = sr;
        earnedGold = eg;
        // A new instance starts at full life, with the cap equal to the given life points.
        maxLifePoints = lifePoints;
    }

    public MinionAttributes(string mn, float ms, float ap, float sp, float ss, float lp, float kp, float ct, bool @is, float sr, float eg, UnityScript.Lang.Array uv, UnityScript.Lang.Array muv)
    {
        minionName = mn;
        minionSpeed = ms;
        armorPoints = ap;
        shotPower = sp;
        shotSpeed = ss;
        lifePoints = lp;
        killPoints = kp;
        createTime = ct;
        upgradeValues = uv;
        manualUpgradeValues = muv;
        isShooter = @is;
        shotRange = sr;
        earnedGold = eg;
        maxLifePoints = lifePoints;
    }
    
    public virtual MinionAttributes getCopy()
    {
        // The copy is handed the same two array objects, so changing an element through one
        // instance shows in the other. Prefab, texture, upgradePrice and upgradesCounter are not
        // passed, so the copy has no prefab or texture and starts at price 80 and counter 1.
        return new MinionAttributes(minionName, minionSpeed, armorPoints, shotPower, shotSpeed, lifePoints, killPoints, createTime, isShooter, shotRange, earnedGold, upgradeValues, manualUpgradeValues);
    }

    /// <summary>
    /// Uses GUI.Label, so it has to run during OnGUI; outside upgrade mode the suffixes stay empty
    /// and the labels show bare values.
    /// </summary>
    public virtual void info(bool upgradeMode)
    {
        UnityScript.Lang.Array plusOrSpaceList = new UnityScript.Lang.Array();
        plusOrSpaceList.length = manualUpgradeValues.length;
        for (int j = 0; j < plusOrSpaceList.length; j++)
        {
            plusOrSpaceList[j] = string.Empty;
        }
        if (upgradeMode)
        {
            UnityScript.Lang.Array upgradeValuesArray = new UnityScript.Lang.Array();
            upgradeValuesArray.length = manualUpgradeValues.length;
            int i = 0;
            while (i < upgradeValuesArray.length)
            {
                upgradeValuesArray[i] = manualUpgradeValues[i];
                i++;
            }
            i = 0;
            while (i < plusOrSpaceList.length)
            {
                // Positive amounts get a leading plus; zero and negatives are appended as
                // formatted, so 2 gives "  +2" and -1 gives "  -1".
                if (Convert.ToSingle(upgradeValuesArray[i]) > 0)
                {
                    plusOrSpaceList[i] = "  +" + upgradeValuesArray[i].ToString();
                }
                else
                {
                    plusOrSpaceList[i] = "  " + upgradeValuesArray[i].ToString();
                }
                i++;
            }
            UnityEngine.GUI.Label(new UnityEngine.Rect(10, 150, 180, 25), "Upgrade Price: " + upgradePrice.ToString("0.00"));
        }
        // Suffix slot 5 (kill points) is never shown, and slot 6 belongs to create time, so
        // manualUpgradeValues needs all seven entries.
        UnityEngine.GUI.Label(new UnityEngine.Rect(10, 20, 180, 25), "Speed: " + minionSpeed.ToString("0.0") + plusOrSpaceList[0]);
        UnityEngine.GUI.Label(new UnityEngine.Rect(10, 40, 180, 25), "Armor: " + armorPoints.ToString("0.0") + plusOrSpaceList[1]);
        UnityEngine.GUI.Label(new UnityEngine.Rect(10, 60, 180, 25), "Shot Power: " + shotPower.ToString("0.0") + plusOrSpaceList[2]);
        UnityEngine.GUI.Label(new UnityEngine.Rect(10, 80, 180, 25), "Shot Speed: " + shotSpeed.ToString("0.0") + "/s" + plusOrSpaceList[3]);
        UnityEngine.GUI.Label(new UnityEngine.Rect(10, 100, 180, 25), "Life Points: " + lifePoints.ToString("0.0") + plusOrSpaceList[4]);
        UnityEngine.GUI.Label(new UnityEngine.Rect(10, 120, 180, 25), "Create Time: " + createTime.ToString("0.0") + "s" + plusOrSpaceList[6]);
    }

    public virtual void setUpgradeValues(float ms, float ap, float sp, float ss, float lp, float kp, float ct)
    {
        upgradeValues = ((UnityScript.Lang.Array)(new float[] { ms, ap, sp, ss, lp, kp, ct }));
    }

    public virtual void setManualUpgradeValues(float ms, float ap, float sp, float ss, float lp, float kp, float ct)
    {
        manualUpgradeValues = ((UnityScript.Lang.Array)(new float[] { ms, ap, sp, ss, lp, kp, ct }));
    }

    public virtual void setPrefab(UnityEngine.Transform p)
    {
        minionPrefab = p;
    }
    public virtual void setTexture(UnityEngine.Texture t)
    {
        minionTexture = t;
    }

    /// <summary>
    /// upType 0 to 3 picks which stats grow; any other value changes only killPoints and the
    /// clamps. Each stat follows stat += k * value * (stat + c) / stat, a gain of k * value * (1 +
    /// c / stat) that falls toward k * value as the stat rises. For upType 0 with minionSpeed 10
    /// and slot 0 at 1: 10 + 3 * 1 * 20 / 10 = 16.
    /// </summary>
    public virtual void upgrade(int upType)
    {
        if (upType == 0)
        {
            minionSpeed = minionSpeed + (3f * Convert.ToSingle(upgradeValues[0]) * (minionSpeed + 10)) / minionSpeed;
            // Create time grows in proportion instead: createTime 10 with slot 6 at 0.1 gives 10 +
            // 1.5 * 0.1 * 10 = 11.5.
            createTime = createTime + 1.5f * Convert.ToSingle(upgradeValues[6]) * createTime;
            armorPoints = armorPoints + (0.5f * Convert.ToSingle(upgradeValues[1]) * (armorPoints + 30)) / armorPoints;
        }
        if (upType == 1)
        {
            lifePoints = lifePoints + (5f * Convert.ToSingle(upgradeValues[4]) * (lifePoints + 60)) / lifePoints;
            shotSpeed = shotSpeed + (2.5f * Convert.ToSingle(upgradeValues[3]) * (shotSpeed + 1)) / shotSpeed;
            createTime = createTime + 1f * Convert.ToSingle(upgradeValues[6]) * createTime;
        }
        if (upType == 2)
        {
            lifePoints = lifePoints + (3.5f * Convert.ToSingle(upgradeValues[4]) * (lifePoints + 60)) / lifePoints;
            armorPoints = armorPoints + (6.5f * Convert.ToSingle(upgradeValues[1]) * (armorPoints + 30)) / armorPoints;
            shotPower = shotPower + (2f * Convert.ToSingle(upgradeValues[2]) * (shotPower + 15)) / shotPower;
        }
        if (upType == 3)
        {
            minionSpeed = minionSpeed + (1.5f * Convert.ToSingle(upgradeValues[0]) * (minionSpeed + 10)) / minionSpeed;
            shotPower = shotPower + (5.5f * Convert.ToSingle(upgradeValues[2]) * (shotPower + 15)) / shotPower;
            shotSpeed = shotSpeed + (2.5f * Convert.ToSingle(upgradeValues[3]) * (shotSpeed + 1)) / shotSpeed;
        }
        // Kill points grow by slot 5 on every call, whatever the upType.
        killPoints = killPoints + Convert.ToSingle(upgradeValues[5]);
        if (minionSpeed > 60) minionSpeed = 60;
        if (createTime < 8) createTime = 8;
        maxLifePoints = lifePoints;
    }

    /// <summary>
    /// Adds each manual amount as-is; create time here has a floor of 5 rather than the 8 used by
    /// upgrade.
    /// </summary>
    public virtual void manualUpgrade()
    {
        minionSpeed = minionSpeed + Convert.ToSingle(manualUpgradeValues[0]);

        armorPoints = armorPoints + Convert.ToSingle(manualUpgradeValues[1]);

        shotPower = shotPower + Convert.ToSingle(manualUpgradeValues[2]);

        shotSpeed = shotSpeed + Convert.ToSingle(manualUpgradeValues[3]);

        lifePoints = lifePoints + Convert.ToSingle(manualUpgradeValues[4]);

        killPoints = killPoints + Convert.ToSingle(manualUpgradeValues[5]);

        createTime = createTime + Convert.ToSingle(manualUpgradeValues[6]);

        if (minionSpeed > 60) minionSpeed = 60;
        if (createTime < 5) createTime = 5;

        maxLifePoints = lifePoints;

        // Price grows by 5 * 2^counter before the counter increments: from 80 with counter 1,
        // successive calls give 90, 110, 150.
        upgradePrice = UnityEngine.Mathf.Pow(2, upgradesCounter) * 5 + upgradePrice;
        upgradesCounter++;
    }
}
