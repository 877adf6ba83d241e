/*
 * Checks connectivity once at startup. Start gives up at once unless reachability is carrier or
 * LAN; otherwise it starts a Ping that Update polls every frame until it completes or ten seconds
 * pass. Either outcome writes isConnected and LevelManager.Instance.hasInternet.
 */
using UnityEngine;

public class InternetChecker : MonoBehaviour {

	Ping ping;
	float pingStartTime;

	public bool isConnected;

	public void Start () {
		var reachability = Application.internetReachability;
		
		var isValidNetwork = false;
		if (reachability == NetworkReachability.ReachableViaCarrierDataNetwork || reachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			isValidNetwork = true;
		}
		
		if (isValidNetwork == false)
		{
			InternetIsNotAvailable();
			return;
		}
		
		ping = new Ping(ConnectionConfig.PING);
		pingStartTime = Time.time;
	}
	
	public void Update () {
		if (ping != null) {
			var isFinished = true;
			if(ping.isDone)
			{
				print("Ping time: " + ping.time);
				InternetAvailable();
			}
			else
			{
				// Time.time is scaled game time, so changing Time.timeScale changes the real
				// length of this timeout.
				if(Time.time - pingStartTime >= 10f)
				{
					Debug.Log("Time out.");
					InternetIsNotAvailable();
				}
				else
				{
					isFinished = false;
				}
			}

			if (isFinished)
			{
				// Clearing ping ends the polling, so each check reports its result once.
				ping = null;
			}
		}
	}

	void InternetIsNotAvailable()
	{
		isConnected = false;
		LevelManager.Instance.hasInternet = false;
	}

	void InternetAvailable()
	{
		isConnected = true;
		LevelManager.Instance.hasInternet = true;
	}
}
