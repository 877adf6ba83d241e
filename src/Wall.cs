using UnityEngine;
using System.Collections.Generic;

public class Wall : MonoBehaviour
{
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

    /// <summary>
    /// Ranks 2 to 5 get their own values. Any other rank, including 0 and 1, gets the rank-1
    /// defaults below.
    /// </summary>
    public static Dictionary<string, float> GetWallParameters(int rank)
    {
        // Every call builds a new dictionary with the same six keys, so any of them can be
        // indexed.
        Dictionary<string, float> wallParameters = new Dictionary<string, float>();
        float maxHp = 350;
        float extraDamageReduction = 0;
        float liftCost = 4000;
        float repairCost = 100;
        float repairCurCost = 40;
        float armor = 250;
        switch (rank)
        {
            case 2:
                maxHp = 700;
                extraDamageReduction = 0;
                liftCost = 15200;
                repairCost = 200;
                repairCurCost = 80;
                armor = 500;
                break;

            case 3:
                maxHp = 1000;
                extraDamageReduction = 0;
                liftCost = 28800;
                repairCost = 300;
                repairCurCost = 133;
                armor = 800;
                break;

            case 4:
                maxHp = 1500;
                extraDamageReduction = 50;
                liftCost = 46400;
                repairCost = 400;
                repairCurCost = 182;
                armor = 1200;
                break;

            case 5:
                maxHp = 3000;
                extraDamageReduction = 150;
                liftCost = 240;
                repairCost = 500;
                repairCurCost = 221;
                armor = 2000;
                break;
        }

        wallParameters.Add("maxHp", maxHp);
        wallParameters.Add("extraDamageReduction", extraDamageReduction);
        wallParameters.Add("liftCost", liftCost);
        wallParameters.Add("repairCost", repairCost);
        wallParameters.Add("repairCurCost", repairCurCost);
        wallParameters.Add("armor", armor);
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
        // Nothing happens until startInit is set. After that, the block below runs once.
        if (!startInit)
        {
            return;
        }

        if (!isInit)
        {
            
            // A missing saved level reads as 0, which gets rank-1 parameters but matches no sprite
            // case below.
            int wallLevel = EncryptedPlayerPrefs.GetInt("mylevel", 0);
			
            Dictionary <string, float> wallParameters = GetWallParameters(wallLevel);
            // The wall starts at full health for its rank.
            _hp = wallParameters["maxHp"];
            _maxHp = wallParameters["maxHp"];
            // _hitPoint holds the rank's extra damage reduction, for example 50 at rank 4.
            _hitPoint = wallParameters["extraDamageReduction"];
            hpLabel.text = _hp.ToString("F0");

            // Only the sprite for the saved rank is enabled. A rank outside 1 to 5 leaves
            // currentSprite unchanged.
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


            // This is set last so the one-time setup is not repeated on later frames.
            isInit = true;
        }
    }
}
