/*
 * OnFinish invokes Finish, which throws when nothing is subscribed.
 */
using UnityEngine;

public class CharactersArea : MonoBehaviour {

    public delegate void OnFinished();

    public OnFinished Finish;



    public void OnFinish() {
        Finish();
    }
}
