/*
 * Holds the bus base texture and its three weapon textures.
 */
using UnityEngine;

public class BusSprite : MonoBehaviour {
    public UITexture busBase;
    public UITexture flamethrower;
    public UITexture icethrower;
    public UITexture launcher;

    void Start() {
    }

    void Update() {
    }
}
