/*
 * Refreshes a weapon cell once each time startInit is set: it maps the hero and weaponNumber to a
 * lowercase weapon key, shows it as the sprite, and marks it selected or ticked against the
 * popup's last-viewed weapon and the two equipped names. It then shows the stored kill count and
 * plays a one-time bounce on a "New" badge.
 */
using UnityEngine;

public class WeaponButton : MonoBehaviour  {

	public HeroPopup heroPopup;
	public Hero.Name heroName;
	
	public string weapon1Name;
	public string weapon2Name;
	public int weaponNumber;
	
	public GameObject selected;
	public GameObject tick;
	
	public UILabel rankLabel;
	public UISprite weaponSprite;

	private string weaponName;
	public GameObject newItem;
	
	public bool startInit;

	void Start()
	{

	}

	/// <summary>
	/// Hides the badge and stops its looping tween, so the badge is not left visible when the cell
	/// is shown again.
	/// </summary>
	void OnDisable(){
		if(newItem!=null){
			newItem.SetActive(false);
			if(LeanTween.isTweening(newItem)){
				LeanTween.cancel(newItem);
			}
		}
	}

	void Update ()
	{
		// Clears startInit at the end, so the refresh runs on one frame only until the flag is set
		// again.
		if(!startInit){
			return;
		}

		int slot;
		switch(heroName){
		case Hero.Name.CRASHGIRL:
			// A slot with no case keeps the previous weaponName, which is null on the first run.
			slot=weaponNumber;
			switch(slot){
			case 1:
				weaponName=Weapon.Name.KNIFE_MELEE.ToString().ToLower();
				break;
			case 2:
				weaponName=Weapon.Name.CHAINSAW.ToString().ToLower();
				break;
			case 3:
				weaponName=Weapon.Name.KATANA.ToString().ToLower();
				break;
			case 6:
				weaponName=Weapon.Name.KNIFE_RANGE.ToString().ToLower();
				break;
			case 7:
				weaponName=Weapon.Name.SHURIKEN.ToString().ToLower();
				break;
			case 8:
				weaponName=Weapon.Name.AXE.ToString().ToLower();
				break;
			}
			break;
	
		case Hero.Name.BOB:
			slot=weaponNumber;
			switch(slot){
			case 1:
				weaponName=Weapon.Name.RIFLE.ToString().ToLower();
				break;
			case 2:
				weaponName=Weapon.Name.MOSSBERG.ToString().ToLower();
				break;
			case 3:
				weaponName=Weapon.Name.SHOTGUN.ToString().ToLower();
				break;
			case 4:
				weaponName=Weapon.Name.M16.ToString().ToLower();
				break;
			case 5:
				weaponName=Weapon.Name.AK74.ToString().ToLower();
				break;
			}
			break;

		case Hero.Name.HUNTER:
			slot=weaponNumber;
			switch(slot){
			case 1:
				weaponName=Weapon.Name.BOW.ToString().ToLower();
				break;
			case 2:
				weaponName=Weapon.Name.ADVANCED_BOW.ToString().ToLower();
				break;
			case 3:
				weaponName=Weapon.Name.CROSSBOW.ToString().ToLower();
				break;
			case 4:
				weaponName=Weapon.Name.ADVANCED_CROSSBOW.ToString().ToLower();
				break;
			case 5:
				weaponName=Weapon.Name.AUTOCROSSBOW.ToString().ToLower();
				break;
			}
			break;
		}
		
		int kills = EncryptedPlayerPrefs.GetInt(weaponName+ generalManager.kills, 0);
		weaponSprite.spriteName=weaponName;
		
		if(heroPopup.lastViewedWeapon == weaponSprite.spriteName)
		{
			// Only ever turned on here; nothing in this class turns it off.
			selected.SetActive(true);
		}
		
		if(weapon1Name == weaponSprite.spriteName)
		{
			if(heroPopup.doSpring)
			{
				selected.SetActive(true);
			}
			tick.SetActive(true);
		}
		if(weapon2Name == weaponSprite.spriteName)
		{
			tick.SetActive(true);
		}

		// For example, 0 stored kills shows "NEW!!" and 12 shows "12".
		rankLabel.text = (kills <= 0) ? "NEW!!" : kills.ToString ();

		if(EncryptedPlayerPrefs.GetInt(weaponName+"New",0)==1){
			newItem.SetActive(true);
			LeanTween.moveLocalY( newItem, 35, 0.5f ).setLoopPingPong();
			// Resets the flag so the badge animation does not replay on later refreshes.
			EncryptedPlayerPrefs.SetInt(weaponName+"New",0);
		}

		startInit=false;
	}
}
