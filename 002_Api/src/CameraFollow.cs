using UnityEngine;

/// <summary>
/// The match camera. It keeps the player and targetEnemy in view: x at their midpoint held
/// inside the map, size growing from minCamSize to maxCamSize as they part up to
/// charDistanceThreshold (divided by zoomLevel), height rising with the higher fighter. It
/// shakes, briefly zooms in on true-form melee hits, and dims the stage.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public static CameraFollow instance;

	public Camera cam;
	public Transform targetEnemy;
	public TweenOrthoSize twnOSize;
	public TweenAlpha twnAlpha_dim;
	public float followSpeed = 5f;
	public float zoomSpeed = 3f;
	public float zoomLevel = 1f;
	public Vector3 targetPos;
	public Vector3 oriPos;

	private float currentShakeDur = -1f;
	private float shakeDur;
	private float shakeMag;
	private float currentDimHold = -1f;

	void Awake()
	{
		instance = this;
		oriPos = transform.position;
		targetPos = oriPos;
	}

	void LateUpdate()
	{
		GameManager gm = GameManager.instance;
		Transform player = gm.charCtrl.targetBC != null ? gm.charCtrl.targetBC.transform : (gm.char0 != null ? gm.char0.transform : null);
		Transform enemy = targetEnemy != null ? targetEnemy : (gm.char1 != null ? gm.char1.transform : null);
		if (player != null && enemy != null) {
			float distance = Mathf.Abs(player.position.x - enemy.position.x);
			float t = Mathf.Clamp01(distance / GameManager.charDistanceThreshold);
			float size = Mathf.Lerp(GameManager.minCamSize, GameManager.maxCamSize, t) / zoomLevel;
			if (!twnOSize.enabled) {
				cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, size, Time.deltaTime * zoomSpeed);
			}
			float halfWidth = cam.orthographicSize * cam.aspect;
			float limit = Mathf.Max(0f, GameManager.mapWidth / 2f - halfWidth);
			float x = Mathf.Clamp((player.position.x + enemy.position.x) / 2f, -limit, limit);
			float highest = Mathf.Max(player.position.y, enemy.position.y);
			float h = Mathf.InverseLerp(GameManager.height0, GameManager.height2, highest);
			targetPos = new Vector3(x, oriPos.y + Mathf.Lerp(GameManager.minCamHeight, GameManager.maxCamHeight, h), oriPos.z);
		}
		Vector3 pos = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * followSpeed);
		if (currentShakeDur > 0f) {
			currentShakeDur -= Time.unscaledDeltaTime;
			pos += (Vector3)(Random.insideUnitCircle * shakeMag * Mathf.Max(currentShakeDur, 0f) / shakeDur);
		}
		transform.position = pos;

		if (currentDimHold > 0f) {
			currentDimHold -= RealTime.deltaTime;
		} else if (currentDimHold > -1f) {
			currentDimHold = -1f;
			twnAlpha_dim.PlayReverse();
		}
	}

	public void ShakeCamera(float duration, float magnitude)
	{
		// A weaker shake never cuts a stronger one that is still running.
		if (currentShakeDur > 0f && magnitude < shakeMag) {
			return;
		}
		shakeDur = duration;
		currentShakeDur = duration;
		shakeMag = magnitude;
	}

	/// <summary>
	/// A melee hit at pos. A true-form slow-motion hit slows time; a true-form melee hit punches the
	/// zoom in.
	/// </summary>
	public void OnHit(Vector3 pos, bool isSloMo, bool isTransMelee)
	{
		if (isSloMo) {
			GameManager.instance.PlaySlowMotionEffect(0.1f, 0.3f);
		}
		if (isTransMelee) {
			twnOSize.from = cam.orthographicSize * 0.85f;
			twnOSize.to = cam.orthographicSize;
			twnOSize.duration = 0.3f;
			twnOSize.PlayFromStart();
			targetPos = new Vector3(Mathf.Lerp(targetPos.x, pos.x, 0.3f), targetPos.y, targetPos.z);
		}
	}

	/// <summary>
	/// Dims the stage, fading over fadeDuration and holding holdDuration (real time) before it
	/// fades back.
	/// </summary>
	public void Dim(bool isDimmed, float fadeDuration, float holdDuration)
	{
		twnAlpha_dim.duration = fadeDuration;
		if (isDimmed) {
			twnAlpha_dim.PlayForward();
			currentDimHold = fadeDuration + holdDuration;
		} else {
			currentDimHold = -1f;
			twnAlpha_dim.PlayReverse();
		}
	}

	/// <summary>
	/// True when pos lies outside the camera's view grown by offset on each side.
	/// </summary>
	public static bool IsOutsideCam(Vector3 pos, Vector2 offset)
	{
		Camera c = instance.cam;
		Vector3 center = c.transform.position;
		float halfHeight = c.orthographicSize;
		float halfWidth = halfHeight * c.aspect;
		return Mathf.Abs(pos.x - center.x) > halfWidth + offset.x || Mathf.Abs(pos.y - center.y) > halfHeight + offset.y;
	}
}
