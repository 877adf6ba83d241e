/*
 * Empty component; the tutorial popup scrolls to each page's transform position.
 */
using UnityEngine;

public class TutorialPage : MonoBehaviour
{	
	void Start ()
	{
	
	}
		
	void Update ()
	{
	}
}
