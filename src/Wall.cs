/*
 * Sets up a wall's stats and look once after startInit becomes true. GetWallParameters turns a
 * rank into a new table of stats stored under several key spellings. Update reads the saved wall
 * level and uses that table to fill _hp, _maxHp and _hitPoint. It then shows the HP on hpLabel and
 * enables the sprite for that level.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wall : MonoBehaviour
{
    /// <summary>
    /// Guards the one-time setup in Update; it is set only after setup finishes, so the setup runs
    /// once per instance.
    /// </summary>
    private bool isInit = false;
    public bool startInit;

    public UISprite wall1; 
    public UISprite wall2;
    public UISprite wall3;
    public UISprite wall4;
    public UISprite wall5;
    public ParticleSystem smoke;

    public float _hp = 0;
    public float _maxHp = 0;
    public float _hitPoint = 0;
    public UILabel hpLabel;

    public Transform _hitPointPos;
    public Transform _shootPointPos;

    public UISprite currentSprite;

    public static Dictionary<string, float> GetWallParameters(int rank)
    {
        // Every call builds a new dictionary with the same keys, so any of them can be
        // indexed.
        Dictionary<string, float> wallParameters = new Dictionary<string, float>();
        // These defaults are the rank 1 stats; any rank without a case, such as 0 or 6, gets them
        // as well.
        float maxHp = 350;
        float extraDamageReduction = 0;
        float liftCost = 4000;
        float repairCost = 100;
        float repairCurCost = 40;
        float armor = 250;
        // The mission at which the wall opens to buy for gold; the map announces it on reaching
        // that mission.
        float missionRequirement = 5;
        switch (rank)
        {
            case 2:
                maxHp = 700;
                extraDamageReduction = 0;
                liftCost = 15200;
                repairCost = 200;
                repairCurCost = 80;
                armor = 500;
                missionRequirement = 18;
                break;

            case 3:
                maxHp = 1000;
                extraDamageReduction = 0;
                liftCost = 28800;
                repairCost = 300;
                repairCurCost = 133;
                armor = 800;
                missionRequirement = 38;
                break;

            case 4:
                maxHp = 1500;
                extraDamageReduction = 50;
                liftCost = 46400;
                repairCost = 400;
                repairCurCost = 182;
                armor = 1200;
                missionRequirement = 68;
                break;

            case 5:
                maxHp = 3000;
                extraDamageReduction = 150;
                liftCost = 240;
                repairCost = 500;
                repairCurCost = 221;
                armor = 2000;
                missionRequirement = 98;
                break;
        }

        // Add would throw on a duplicate key, but each key is added once to a new dictionary.
        wallParameters.Add("maxHp", maxHp);
        wallParameters.Add("extraDamageReduction", extraDamageReduction);
        wallParameters.Add("liftCost", liftCost);
        wallParameters.Add("repairCost", repairCost);
        wallParameters.Add("repairCurCost", repairCurCost);
        wallParameters.Add("armor", armor);
        // The same values under the names the wall screens read: hp and damage as the game's wall
        // uses them, the upgrade price (gold, cash for wall 5), the early access price in cash,
        // the gold price of a wall copy for one mission, and the opening mission.
        wallParameters.Add("hp", maxHp);
        wallParameters.Add("HITPOINT", maxHp);
        wallParameters.Add("damage", extraDamageReduction);
        wallParameters.Add("DAMAGE", extraDamageReduction);
        wallParameters.Add("goldPerUpgrade", liftCost);
        // goldPerEarlyAccess reads repairCurCost and PRICE reads repairCost, so for rank 3 they
        // are 133 and 300.
        wallParameters.Add("goldPerEarlyAccess", repairCurCost);
        wallParameters.Add("PRICE", repairCost);
        wallParameters.Add("missionRequirement", missionRequirement);
        wallParameters.Add("MISSION_NO", missionRequirement);
        return wallParameters;
    }

    void Awake()
    {

    }

    void Start()
    {

    }

    void Update()
    {
        // Until startInit is true the wall keeps its serialized field values and nothing is set
        // up.
        if (!startInit)
        {
            return;
        }

        if (!isInit)
        {
            
            // With no saved level this is 0, so the stats fall back to rank 1 (350 hp), but no
            // sprite case matches and currentSprite stays as it was.
            int wallLevel = EncryptedPlayerPrefs.GetInt("current_wall", 0);
			
            Dictionary <string, float> wallParameters = GetWallParameters(wallLevel);
            _hp = wallParameters["maxHp"];
            _maxHp = wallParameters["maxHp"];
            // _hitPoint takes the rank's extra damage reduction, for example 50 at rank 4 and 0 at
            // ranks 1 to 3.
            _hitPoint = wallParameters["extraDamageReduction"];
            // F0 prints no decimals, so 350f shows as "350".
            hpLabel.text = _hp.ToString("F0");

            // Only the matching sprite is enabled; the others are not disabled here, so their
            // state comes from the scene.
            switch(wallLevel)
            {
                case 1:
                    currentSprite = wall1;
                    wall1.enabled = true;
                    break;

                case 2:
                    currentSprite = wall2;
                    wall2.enabled = true;
                    break;

                case 3:
                    currentSprite = wall3;
                    wall3.enabled = true;
                    break;

                case 4:
                    currentSprite = wall4;
                    wall4.enabled = true;
                    break;

                case 5:
                    currentSprite = wall5;
                    wall5.enabled = true;
                    break;
            }


            isInit = true;
        }
    }
}
