// Stand-in for the native ad/pay SDK bridge (not the real one): there is no ad network, so no ad shows and no video completes
// unless a test calls AdVedioCallBack.FinishVideo().
using System;
using UnityEngine;

public class Adunion4Unity
{
	static Adunion4Unity s_Instance;

	public static Adunion4Unity Instance { get { return s_Instance ?? (s_Instance = new Adunion4Unity()); } }

	public void CloseBanner()
	{
		Debug.Log("Ad bridge: no ad network, no banner to close");
	}

	// A video's end reaches AdVedioCallBack's callback; with no network none plays, so only a test's FinishVideo calls it.
	public void ShowVideoAd(string adPosition)
	{
		Debug.Log("Ad bridge: no ad network, video ad at position " + adPosition + " not shown");
	}

	public void DoScreenAd(string adPosition)
	{
		Debug.Log("Ad bridge: no ad network, screen ad at position " + adPosition + " not shown");
	}
}

public class AdVedioCallBack
{
	static AdVedioCallBack s_Instance;

	Action m_Callback;

	public static AdVedioCallBack Instance { get { return s_Instance ?? (s_Instance = new AdVedioCallBack()); } }

	// Kept for the end of the next video, which without an ad network comes only from FinishVideo.
	public void SetCallback(Action callback)
	{
		m_Callback = callback;
	}

	// Test hook (not the SDK's API): the video the game asked for ends, and the callback the game handed on is called.
	public static void FinishVideo()
	{
		if (Instance.m_Callback != null) {
			Instance.m_Callback();
		}
	}

	public void DoDelay(string adPosition)
	{
		Debug.Log("Ad bridge: no ad network, delayed ad at position " + adPosition + " not shown");
	}
}
