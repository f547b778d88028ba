using System;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

// The match's scene data: the "Main Ingame" scene beyond the wiring pass (two AI controllers,
// tuning values, tween callbacks, fixed HUD slots) and the prefabs the match loads by path
// (maps, fighters' animator states, skill projectiles and bombs, effects, floating texts).
public static partial class Scenes
{
	// The states the fighters' code plays; the first is the entry (idle) state. Non-looping
	// clips return to idle once played through.
	static readonly string[] FighterStates = { "IdleStand", "IdleFly", "Attack", "AttackT", "Block",
		"DashUp", "DashDown", "DashForward", "DashBackward", "Knockdown", "KnockdownFly", "GetHitHeavy0", "PowerUp_channel" };

	static partial void MatchRegister()
	{
		foreach (var kv in new (string, int)[] {
			("CharController.skillLocks", 5), ("AnalogControl.imgHighlights", 5),
			("AnalogControlV2Right.twnAlpha_Highlights_g", 7), ("AnalogControlV2Right.imgCooldowns", 5), ("AnalogControlV2Right.txtCooldowns", 5),
			("CharHud.scoreMarksBG", 2), ("CharHud.scoreMarks", 2),
			("GameManager.skillSlotIcons", 3), ("GameManager.skillSlotProgs", 3), ("GameManager.twnAlpha_skillSlot_Highlights", 3),
			("GameManager.hudElements", 7), ("BaseCharacter.attackBoxes", 5) }) {
			SceneBuilder.ArraySizes[kv.Item1] = kv.Item2;
		}
		// Every sound list holds at least one clip: the code picks one at random.
		foreach (System.Reflection.FieldInfo f in typeof(GameManager).GetFields()) {
			if (f.FieldType == typeof(AudioClip[])) {
				SceneBuilder.ArraySizes["GameManager." + f.Name] = 1;
			}
		}
		foreach (string f in new[] { "twnL1", "twnL2", "twnL3", "twnT1", "twnT2", "twnT3", "twnAll" }) {
			SceneBuilder.FieldTypes["PowerMult." + f] = typeof(TweenAlpha);
		}
		EngineLoop.RegisterAsset("Prefabs/Environment/Maps/", MatchMap);
		EngineLoop.RegisterAsset(MatchRows + "Stat", path => MatchRow("StatRow", typeof(ListItem)));
		EngineLoop.RegisterAsset(MatchRows + "Reward", path => HideMarks(MatchRow("RewardRow", typeof(ListItemIcon))));
		EngineLoop.RegisterAsset("Prefabs/Effects/", MatchEffect);
		EngineLoop.RegisterAsset("Prefabs/Effects/Charges/", path => Prefabs.Build(EffectName(path), typeof(MediumCharge)));
		EngineLoop.RegisterAsset("Prefabs/Effects/Emblem", path => Prefabs.Build("Emblem", typeof(Emblem)));
		EngineLoop.RegisterAsset("Prefabs/Effects/VampireEffect", path => Prefabs.Build("VampireEffect", typeof(HolmingProjectile)));
		EngineLoop.RegisterAsset("Prefabs/Effects/HellPortal", path => MatchFighter(Prefabs.Build("HellPortal", typeof(HellPortal), typeof(Animator), typeof(BoxCollider2D))));
		Prefabs.CharacterParts = go => MatchFighter(go);
	}

	static partial void MatchScene(GameObject root)
	{
		GameManager gm = root.GetComponentsInChildren<GameManager>(true)[0];
		Camera cam = Camera.main;
		cam.orthographic = true;
		cam.orthographicSize = GameManager.medCamSize;
		// The follow camera zooms the main camera itself; the 3D effects camera (on in HD) is
		// its own camera under it.
		CameraFollow follow = cam.GetComponent<CameraFollow>();
		follow.cam = cam;
		UnityEngine.Object.DestroyImmediate(follow.twnOSize.gameObject);
		follow.twnOSize = cam.gameObject.AddComponent<TweenOrthoSize>();
		follow.twnOSize.enabled = false;
		gm.cam3D = SceneBuilder.Make("Camera 3D", cam.transform, typeof(Camera)).GetComponent<Camera>();

		// The scene holds no map: each match loads its map prefab (LoadMap loads one only while
		// no map is up).
		UnityEngine.Object.DestroyImmediate(root.GetComponentsInChildren<EnvironmentManager>(true)[0].gameObject);

		// The round-end countdown idles (-1) until a round ends; the first round starts from Start.
		gm.currentGameEndDelay = -1;
		// The reward exp is given in full.
		gm.expMult = 1;

		// One AI controller per side: the enemy's, and the player's own for auto-play.
		GameObject ai2 = SceneBuilder.Make("AIController2", root.transform, typeof(AIController));
		SceneBuilder.Wire(ai2);
		gm.aiCtrl2 = ai2.GetComponent<AIController>();

		// The resume countdown has its own panel in the HUD, hidden until a resume.
		GameObject resume = SceneBuilder.Make("ResumeGame", root.transform, typeof(RectTransform));
		gm.twnProgResumeGame.transform.SetParent(resume.transform, false);
		resume.SetActive(false);

		// The double-reward video button is a button that asks for the video.
		ScoreBoard sb = root.GetComponentsInChildren<ScoreBoard>(true)[0];
		foreach (ButtonVideoReward b in root.GetComponentsInChildren<ButtonVideoReward>(true)) {
			MatchPart<Image>(b);
			MatchPart<Button>(b);
		}
		sb.btnVideoReward.GetComponent<Button>().onClick.AddListener(sb.OnClickVideoReward);

		// The parts the code finds beside a reference: the texts' and images' own tweens and
		// outlines, the dim image, the resume fade's canvas group.
		foreach (Component c in new Component[] { gm.imgClickTarget, gm.txtCombo, gm.imgFight, gm.txtWarmUpTime }) {
			MatchPart<TweenAlpha>(c);
			MatchPart<TweenScale>(c);
		}
		foreach (UITweener t in new[] { gm.uiPowerMult.twnL1, gm.uiPowerMult.twnL2, gm.uiPowerMult.twnL3, gm.uiPowerMult.twnT1, gm.uiPowerMult.twnT2, gm.uiPowerMult.twnT3 }) {
			MatchPart<Image>(t);
		}
		MatchPart<CanvasGroup>(gm.uiPowerMult.twnAll);
		MatchPart<Outline>(gm.txtWin);
		MatchPart<Text>(gm.twnTight0);
		MatchPart<Text>(gm.twnTight2);
		MatchPart<Image>(gm.twnAlpha_Dim);
		MatchPart<CanvasGroup>(gm.twnAlpha_resume);
		MatchPart<RectTransform>(sb.twnWU_container);
		MatchPart<RectTransform>(gm.twnWU_resume);
		MatchPart<TweenAlpha>(sb.bg);
		MatchPart<Outline>(sb.txtWin);
		MatchPart<TweenScale>(sb.txtWin);
		// The result screen's CONTINUE button.
		MatchPart<Button>(sb.txtBtnMainMenu).onClick.AddListener(sb.OnClickContinue);
		// The result screen's rows: the stats and the rewards.
		MatchSetRow(sb.listStats, "Stat");
		MatchSetRow(sb.listRewards, "Reward");
		sb.twnAlpha_subContainer = MatchFade(sb.cg_subContainer, sb.twnAlpha_subContainer, 0, 1);

		// The tween callbacks the inspector wires: the HUD fade-in, the win banner, FIGHT, the
		// click marker, the result screen's opening, and the resume sequence (the bar, then the
		// panel's fade-out, then the countdown).
		gm.twnAlpha_cgAllHud = MatchFade(gm.cgAllHud, gm.twnAlpha_cgAllHud, 0, 1);
		gm.twnAlpha_cgAllHud.SetOnFinished(gm.OnTwnAlpha_cgAllHud_finish);
		gm.twnAlpha_txtWin.SetOnFinished(gm.OnShowTxtWinFinish);
		gm.imgFight.GetComponent<TweenAlpha>().SetOnFinished(gm.OnWarmUpComplete);
		gm.imgClickTarget.GetComponent<TweenAlpha>().SetOnFinished(gm.OnFinish_twnAlpha_imgClickTarget);
		sb.twnWU_container.SetOnFinished(sb.OnTwnWUFinished);
		gm.twnWU_resume.SetOnFinished(gm.OnFinishResume);
		gm.twnAlpha_resume.from = 1;
		gm.twnAlpha_resume.to = 0;
		gm.twnAlpha_resume.SetOnFinished(gm.OnFinishHideResume);
		MatchPart<Image>(gm.twnProgResumeGame);

		// The pause menu (hidden until a pause): its graphics toggles stand alone (no toggle group)
		// and call the game manager's settings handlers.
		PauseMenu pause = root.GetComponentsInChildren<PauseMenu>(true)[0];
		pause.gameObject.SetActive(false);
		foreach (Toggle toggle in new[] { pause.tGrass, pause.tLeaf, pause.tDistortion, pause.tLightshaft, pause.tLockfps }) {
			UnityEngine.Object.DestroyImmediate(toggle.group.gameObject);
			toggle.group = null;
		}
		pause.tGrass.onValueChanged.AddListener(gm.OnChange_SettingGrass);
		pause.tLeaf.onValueChanged.AddListener(gm.OnChange_SettingLeaf);
		pause.tDistortion.onValueChanged.AddListener(gm.OnChange_SettingDistortion);
		pause.tLightshaft.onValueChanged.AddListener(gm.OnChange_SettingLightshaft);
		pause.tLockfps.onValueChanged.AddListener(gm.OnChange_SettingLockfps);

		// The dialog box fades as a whole (hidden once faded out) and its text container.
		DialogBox dialog = gm.dialogBox;
		dialog.twnAlpha_all = MatchFade(dialog.cgAll, dialog.twnAlpha_all, 0, 1);
		dialog.twnAlpha_all.SetOnFinished(dialog.OnFinishTwnAlphaAll);
		dialog.twnAlpha_container = MatchFade(dialog.cgDialog, dialog.twnAlpha_container, 0, 1);
		dialog.cgAll.alpha = 0;
		dialog.gameObject.SetActive(false);
	}

	// A fade of a canvas group: the tween on the group's own object, in place of a blank one.
	static TweenAlpha MatchFade(CanvasGroup group, TweenAlpha blank, float from, float to)
	{
		if (blank != null && blank.gameObject != group.gameObject) {
			UnityEngine.Object.DestroyImmediate(blank.gameObject);
		}
		TweenAlpha fade = MatchPart<TweenAlpha>(group);
		fade.from = from;
		fade.to = to;
		return fade;
	}

	const string MatchRows = "Host/Match/ScoreBoardRow";

	// A result row: its value drawn with an outline, and the "Plus" mark a doubled reward shows.
	static GameObject MatchRow(string name, Type type)
	{
		GameObject row = Prefabs.Build(name, typeof(RectTransform), type);
		ListItem item = row.GetComponent<ListItem>();
		item.txtValue.gameObject.AddComponent<Outline>();
		GameObject text = new GameObject("Text", typeof(RectTransform));
		text.transform.SetParent(row.transform, false);
		new GameObject("Plus", typeof(RectTransform), typeof(Image)).transform.SetParent(text.transform, false);
		text.transform.GetChild(0).gameObject.SetActive(false);
		return row;
	}

	static void MatchSetRow(ListBase list, string row)
	{
		if (list.itemPrefab != null) {
			UnityEngine.Object.DestroyImmediate(list.itemPrefab.gameObject);
		}
		list.itemPrefab = Resources.Load<GameObject>(MatchRows + row).GetComponent<ListItem>();
	}

	// The component on the object of a reference, added where missing (a tween waits to be played).
	static T MatchPart<T>(Component c) where T : Component
	{
		T part = c.GetComponent<T>() ?? c.gameObject.AddComponent<T>();
		if (part is Behaviour && part is UITweener) {
			((Behaviour)(Component)part).enabled = false;
		}
		return part;
	}

	// A map: the environment root with its layers and the two walls at its edges.
	static UnityEngine.Object MatchMap(string path)
	{
		GameObject map = Prefabs.Build(path.Substring(path.LastIndexOf('/') + 1), typeof(EnvironmentManager));
		EnvironmentManager env = map.GetComponent<EnvironmentManager>();
		foreach (Wall wall in new[] { env.wallLeft, env.wallRight }) {
			wall.gameObject.layer = LayerMask.NameToLayer("Wall");
			BoxCollider2D box = wall.gameObject.AddComponent<BoxCollider2D>();
			box.size = new Vector2(2, 20);
		}
		env.effectLeaf.loop = true;
		return map;
	}

	static string EffectName(string path)
	{
		return path.Substring(path.LastIndexOf('/') + 1);
	}

	// The ultimates that are shots of their own kind.
	static readonly System.Collections.Generic.Dictionary<string, Type> UltiShots = new System.Collections.Generic.Dictionary<string, Type> {
		{ "Dark Ultimate", typeof(Ulti_Dark1) }, { "Blood Ultimate", typeof(Ulti_Blood1) } };

	// An effect by path: a skill's projectile (a bomb for bomb skills, its own kind for the
	// ultimates above), named after the skill id, whose trigger box reports to it; a floating
	// text; else a particle effect.
	static UnityEngine.Object MatchEffect(string path)
	{
		string id = EffectName(path);
		JsonData skill = ConfigManager.CONFIG_SKILLS["small"].ContainsKey(id) ? ConfigManager.CONFIG_SKILLS["small"][id] : null;
		if (skill != null) {
			bool bomb = skill["type"].ToString() == "bomb";
			GameObject go = Prefabs.Build(id, UltiShots.ContainsKey(id) ? UltiShots[id] : bomb ? typeof(SkillBomb) : typeof(SkillProjectile), typeof(Rigidbody2D));
			SkillProjectile sp = go.GetComponent<SkillProjectile>();
			sp.box.isTrigger = true;
			((BoxCollider2D)sp.box).size = new Vector2(0.6f, 0.6f);
			sp.isMelee = false;
			// A shot stays armed while it crosses the stage.
			sp.attackLifeTime = 2;
			sp.beamBlockLayers = 1 << LayerMask.NameToLayer("Wall");
			// A beam hits what its ray crosses.
			sp.useRayCast = skill["type"].ToString() == "kame";
			sp.prefabHit = sp.prefabMuzzle = null;
			// A teleport skill's shot appears at its target.
			sp.isTeleport = skill.ContainsKey("isTeleport") && skill["isTeleport"].ToBool();
			// A shot's mesh is drawn with a material of its own.
			foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true)) {
				r.sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
			}
			// Saved inactive: the pool switches a copy on once its owner is known.
			go.SetActive(false);
			return go;
		}
		if (id.EndsWith("Float") || id.EndsWith("EffectUI") || id == "CritEffect" || id == "MissEffect") {
			GameObject text = Prefabs.Build(id, typeof(RectTransform), typeof(Text), typeof(Outline), typeof(TweenAlpha), typeof(TweenScale), typeof(TweenPosition));
			foreach (UITweener t in text.GetComponents<UITweener>()) {
				t.enabled = false;
				t.duration = 0.6f;
			}
			text.GetComponent<TweenAlpha>().to = 0;
			return text;
		}
		GameObject ps = Prefabs.Build(id, typeof(ParticleSystem));
		ps.GetComponent<ParticleSystem>().loop = false;
		return ps;
	}

	// A fighter's animator states, its melee boxes, its own collider as its hit box, and the effects it waits on.
	static GameObject MatchFighter(GameObject fighter)
	{
		BaseCharacter bc = fighter.GetComponent<BaseCharacter>();
		var controller = new RuntimeAnimatorController();
		controller.animationClips = FighterStates.Select(s => new AnimationClip { name = s, length = 0.4f, isLooping = s.StartsWith("Idle") || s == "PowerUp_channel" }).ToArray();
		foreach (Animator a in fighter.GetComponentsInChildren<Animator>(true)) {
			a.runtimeAnimatorController = controller;
		}
		// The melee boxes sit in front of the fighter (a positive x scale faces left) under its
		// animator, inactive until a swing: the attack clips switch a box on for the blow, which
		// arms itself as it comes on. The plain swing uses the first box, the transformed swing the
		// last (rage, a transformation effect, readies attackBoxes[4] for a crit). The heavy
		// attack's box, under the name the code knows, is switched on by the code for the charge.
		foreach (AttackBox ab in bc.attackBoxes.Concat(new[] { bc.abHeavyAttack })) {
			bool heavy = ab == bc.abHeavyAttack;
			if (heavy) {
				ab.name = "ABHeavyAttack";
				ab.attackLifeTime = 2;
			} else {
				ab.transform.SetParent(bc.animator.transform, false);
			}
			ab.owner = bc;
			ab.alwaysAttack = true;
			ab.transform.localPosition = new Vector3(-0.8f, 0, 0);
			// The box's trigger is on its own object, which gets the trigger messages.
			UnityEngine.Object.DestroyImmediate(ab.box.gameObject);
			ab.box = ab.gameObject.AddComponent<BoxCollider2D>();
			ab.box.isTrigger = true;
			((BoxCollider2D)ab.box).size = heavy ? new Vector2(1.5f, 2) : Vector2.one;
			ab.gameObject.SetActive(false);
		}
		MatchSwing(controller, "Attack", bc.attackBoxes[0]);
		MatchSwing(controller, "AttackT", bc.attackBoxes[4]);
		bc.effectDash.loop = false;
		// The scatter shot's volley: straight, up and down.
		bc.spreads = new short[] { 0, 1, -1 };
		// In the true form the bomb slot fires the hero's ultimate, where its config has one.
		bc.transSkillSlots[2] = ConfigManager.CONFIG_CHARACTERS.ContainsKey(fighter.name) && ConfigManager.CONFIG_CHARACTERS[fighter.name].ContainsKey("ulti");
		if (bc.hitBox != null && bc.hitBox.gameObject != fighter) {
			UnityEngine.Object.DestroyImmediate(bc.hitBox.gameObject);
		}
		bc.hitBox = fighter.GetComponent<BoxCollider2D>();
		bc.hitBox.size = bc.hitBoxStand.size = new Vector2(1, 2);
		bc.hitBoxKnockdown.size = new Vector2(2, 1);
		bc.hitBoxStand.enabled = bc.hitBoxKnockdown.enabled = false;
		return fighter;
	}

	// The blow of a swing: the box is on from 0.1 s to 0.3 s of the clip (stepped keys).
	static void MatchSwing(RuntimeAnimatorController controller, string clip, AttackBox box)
	{
		float step = float.PositiveInfinity;
		controller.animationClips.First(c => c.name == clip).SetCurve(box.name, typeof(GameObject), "m_IsActive",
			new AnimationCurve(new Keyframe(0, 0, step, step), new Keyframe(0.1f, 1, step, step), new Keyframe(0.3f, 0, step, step)));
	}
}
