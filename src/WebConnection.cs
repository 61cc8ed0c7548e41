/*
 * Reports whether Unity sees any network route, not whether a server answers.
 */
using UnityEngine;

public static class WebConnection
{
	public static bool HasInternetConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
