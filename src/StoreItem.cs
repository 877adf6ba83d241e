/*
 * Keeps the autorecover store item's look in step with the saved RemoveAds flag. While
 * initStoreItem is false, each frame shows the check mark and disables the collider once the flag
 * is 1, or shows the price and enables clicking otherwise.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour
{
    public enum StoreItemType
    {
        AUTORECOVER,    //0
        GOLD_10000,     //1
        GOLD_35000,     //2
        GOLD_50000,     //3
        GOLD_120000,    //4
        GOLD_250000,    //5
        CASH_100,       //6
        CASH_300,       //7
        CASH_500,       //8
        CASH_1200,      //9
        CASH_2600,      //10
    };

    public GameObject priceGo;
    public GameObject checkGo;
    public bool initStoreItem;
    public StoreItemType storeItemType;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (initStoreItem)
        {
            return;
        }
        // Every other item type keeps the look set on it in the scene.
        if (storeItemType != StoreItemType.AUTORECOVER)
        {
            return;
        }
        // The store's one lasting purchase, RemoveAds, is what this item sells.
        if (EncryptedPlayerPrefs.GetInt("RemoveAds", 0) == 1)
        {
            priceGo.SetActive(false);
            checkGo.SetActive(true);
            // Turning off the collider stops the bought item from being clicked again.
            GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            priceGo.SetActive(true);
            checkGo.SetActive(false);
            GetComponent<BoxCollider>().enabled = true;
        }
    }
}
