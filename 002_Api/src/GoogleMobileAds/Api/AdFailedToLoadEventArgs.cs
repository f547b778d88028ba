/*
 * Event data for a failed ad load; it carries only a message string.
 */
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : System.EventArgs
	{
		public string Message { get; set; }
	}
}
