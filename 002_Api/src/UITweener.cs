/*
 * Turns elapsed time into a factor between 0 and 1 and passes it, shaped by animationCurve, to the
 * subclass's OnUpdate each frame while enabled. Update starts the clock on its first run, after
 * delay, and steps the factor by amountPerDelta. It wraps or reflects the factor for Loop and
 * PingPong, and stops a Once tween at either end. The Play methods set the direction and re-enable
 * the component, while ResetToBeginning and PlayFromStart rewind it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the tweens: moves a factor from 0 to 1 (or back) over duration after delay, samples the
/// subclass through animationCurve each frame while enabled, and calls onFinished when a Once tween
/// reaches its end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<Action> onFinished = new List<Action>();

	bool mStarted;
	bool mUseDelay = true;
	float mStartTime;
	float mDuration;
	float mAmountPerDelta = 1000f;
	float mFactor;

	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration) {
				mDuration = duration;
				// Recomputed only when duration changes and keeps the current sign, so direction
				// survives. For example, duration 0.5 gives 2 per second, and duration 0 gives
				// 1000, so the tween ends at once.
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	protected virtual void Start()
	{
		Update();
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;

		if (!mStarted) {
			mStarted = true;
			// The delay applies once per start; PlayFromStart(false) skips it only for that start,
			// because mUseDelay is set back at once.
			mStartTime = time + (mUseDelay ? delay : 0f);
			mUseDelay = true;
		}
		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop) {
			if (mFactor > 1f) {
				mFactor -= Mathf.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				// Reflects the factor past the end and reverses it: 1.2 becomes 0.8, and the
				// factor then falls.
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f) {
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f)) {
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			// Callbacks run on a copy, so one of them can call SetOnFinished or add handlers
			// without upsetting this loop.
			List<Action> callbacks = new List<Action>(onFinished);
			for (int i = 0; i < callbacks.Count; i++) {
				callbacks[i]();
			}
		}
		else {
			Sample(mFactor, false);
		}
	}

	public void SetOnFinished(Action callback)
	{
		onFinished.Clear();
		onFinished.Add(callback);
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null) {
			val = animationCurve.Evaluate(val);
		}
		OnUpdate(val, isFinished);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		// Playing a tween that is already enabled only changes its direction; its clock is not
		// restarted.
		if (!enabled) {
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	/// <summary>
	/// Rewinds to the start and plays forward; with useDelay false the delay is skipped this time.
	/// </summary>
	public void PlayFromStart(bool useDelay = true)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		mStarted = false;
		mUseDelay = useDelay;
		mFactor = 0f;
		Sample(mFactor, false);
		enabled = true;
		Update();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
