/// <summary>
/// Event categories: the tutorial GUI finishing, and Admob interstitial and video outcomes.
/// </summary>
public enum EventCategory
{
	TutorialFinishedGUI,
	AdmobInterRequestSuccess,
	AdmobInterRequestFailed,
	AdmobInterOpen,
	AdmobInterClosed,
	AdmobVideoLoaded,
	AdmobVideoOpen,
	AdmobVideoSuccess,
	AdmobVideoSkipped
}
