// Builds the in-game part of the scene as Unity's scene holds it: TankClient3 with the HUD its fields name, the game
// camera with CameraFollow, PrefabPreloader with its named pools and their prefabs, the bullet, damage text, effect
// and notification prefabs, Loom, MasterServerManager, and the map scene. Placeholder art. Build it after MenuScene:
// TankClient3.Awake hides the game view through BTMainUI.
using System;
using Lean;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static SceneParts;

public static class InGameScene
{
	/// <summary>
	/// This name is used three ways: as the LeanPool object's name under PrefabPreloader, as
	/// TankPlayer2.wreckPool and as SpawnDestroyTank.poolerid. All three must match, and they stay
	/// in step only because each one reads this constant.
	/// </summary>
	const string WRECK_POOL = "tankwreck";
	// TankPlayer2.models, one per tank data row (prefabName).
	static readonly string[] tankModels = { "tank_01", "tank_02", "tank_03", "tank_04", "boss" };

	/// <summary>
	/// Creates the objects; TankClient3.Start (the map scene, the master server query) runs on the next frame.
	/// The move stick's centre is at screen pixel (200, 200), radius 150.
	/// </summary>
	public static TankClient3 Build()
	{
		// The tag has to exist before the FindWithTag check and the tag assignment further down
		// use it. MenuScene registers the same tag, so when both scenes are built the second call
		// finds it already there.
		EngineHost.AddTag("AttachUI");
		// Layer 8 is named "Floor" here, and the map scene's Floor object sets the bare number 8.
		// The name and the number must change together.
		EngineHost.AddLayer("Floor", 8);
		// The master server is looked for on this machine.
		CLIENTSETTING.MASTERSERVER_ADDR = "127.0.0.1";
		// The map scene is only registered at this point. The callback creates its light and floor
		// later, when the scene is loaded.
		EngineHost.RegisterScene("map_Floor_01", scene => {
			new GameObject("Directional Light").AddComponent<Light>();
			new GameObject("Floor").layer = 8;
		});
		new GameObject("Loom").AddComponent<Loom>();
		new GameObject("MasterServerManager").AddComponent<MasterServerManager>();
		// MenuScene already puts a LateUpdaterLastOrder on its active MainUI root. When the menu
		// is built first, this check finds that one and no second instance is created.
		if (!Object.FindObjectOfType<LateUpdaterLastOrder>()) {
			new GameObject("LateUpdaterLastOrder").AddComponent<LateUpdaterLastOrder>();
		}
		// MenuScene also creates an "AttachUI"-tagged node, so this fallback only creates one when
		// the menu was not built.
		if (GameObject.FindWithTag("AttachUI") == null) {
			new GameObject("AttachUI").tag = "AttachUI";
		}

		// The holder is tilted 60° down about X, and the Camera sits on a child node. CameraFollow
		// is added to this holder, not to the Camera child.
		GameObject cam = new GameObject("GameCam");
		cam.transform.rotation = Quaternion.Euler(60, 0, 0);
		Node(cam.transform, "Camera").AddComponent<Camera>();

		GameObject root = new GameObject("TankClient3");
		// The root stays inactive while its fields are filled, so TankClient3.Awake does not run
		// yet. It runs at root.SetActive(true), after every reference below has been assigned.
		root.SetActive(false);
		TankClient3 tc = root.AddComponent<TankClient3>();
		tc.gameCam = cam;
		tc.cameraFollow = cam.AddComponent<CameraFollow>();
		tc.debugCube = Node(root.transform, "DebugCube").transform;
		// Seven sprites are named "rank_0" plus i+1. For example, i=0 gives "rank_01" and i=6
		// gives "rank_07".
		tc.rankIcons = Sprites(7, i => "rank_0" + (i + 1));
		// There are 119 sprites with a three-digit index: i=0 gives "flag_000" and i=118 gives
		// "flag_118". This is the same count and naming as MenuScene's flagIcons.
		tc.flagIcons = Sprites(119, i => "flag_" + i.ToString("000"));
		tc.explosionPrefab = EngineHost.CreatePrefab("MuzzleFlash");
		// The five item effect prefabs are named ItemEffect0 through ItemEffect4, in index order.
		tc.itemEffectPrefab = new GameObject[5];
		for (int i = 0; i < tc.itemEffectPrefab.Length; i++) {
			tc.itemEffectPrefab[i] = EngineHost.CreatePrefab("ItemEffect" + i);
		}
		// Bullet types 1, 2 and 3 land at indices 0, 1 and 2.
		tc.bulletPrefab = new[] { Bullet(1), Bullet(2), Bullet(3) };
		tc.damageTextPrefab = DamageText();
		// Each notification pool gets the prefab from its own Notification() call and preloads 5
		// clones.
		tc.CommonNotificationPool = Pool(root.transform, "Notification", Notification(), 5);
		tc.CommonNotificationSmallPool = Pool(root.transform, "NotificationSmall", Notification(), 5);
		Hud(tc);

		// The preloader is kept inactive until all six pools are its children. It is activated
		// after the TankClient3 root.
		GameObject preloader = new GameObject("PrefabPreloader");
		preloader.SetActive(false);
		preloader.AddComponent<PrefabPreloader>();
		// Each pool's object name is the id its users refer to, and Preload is how many clones
		// LeanPool makes in advance.
		Pool(preloader.transform, "player", Player(), 20);
		Pool(preloader.transform, "item", Item(), 30);
		Pool(preloader.transform, "explosion", Explosion("Explosion"), 5);
		Pool(preloader.transform, "tankexplosion", Explosion("TankExplosion"), 2);
		Pool(preloader.transform, "audio", Audio(), 5);
		Pool(preloader.transform, WRECK_POOL, Wreck(), 2);

		root.SetActive(true);
		preloader.SetActive(true);
		return tc;
	}

	static void Hud(TankClient3 tc)
	{
		// The canvas is 1280×720 and placed at its centre, (640, 360). Children's local positions
		// are therefore measured from the middle of a 1280×720 screen.
		GameObject canvas = tc.gameCanvas = new GameObject("GameCanvas");
		Size(canvas, 1280, 720).position = new Vector3(640, 360, 0);
		tc.PlayerGaugeUIRoot = Size(Node(canvas.transform, "PlayerGaugeRoot"), 1280, 720);
		tc.damageTextRoot = Size(Node(canvas.transform, "DamageTextRoot"), 1280, 720);
		// Loading and Ingame start hidden. Every play control below hangs under Ingame, so none of
		// them is active until Ingame is.
		tc.Loading = Node(canvas.transform, "Loading", false);
		Transform hud = (tc.Ingame = Node(canvas.transform, "Ingame", false)).transform;
		// One button fills both btnClose and ingameCloseBtn.
		tc.btnClose = tc.ingameCloseBtn = Btn(hud, "CloseBtn");
		tc.PlayerTankLevelText = Add<Text>(hud, "Level");
		tc.guageEXP = Add<Image>(hud, "ExpGauge");
		tc.reloadBtn = Btn(hud, "FireBtn");
		// The slider is a child of FireBtn. Program's "fire" command presses the button by the
		// path "Ingame/FireBtn".
		tc.reloadSlider = Add<Image>(tc.reloadBtn.transform, "ReloadSlider");
		// BoosterBtn is kept only as the gauge's parent. Program's "boost" command still reaches
		// it through the path "Ingame/BoosterBtn".
		tc.BoosterGuage = Add<Image>(Btn(hud, "BoosterBtn").transform, "BoosterGauge");
		tc.JoystickTransform = Size(Node(hud, "Joystick"), 300, 300);
		// This gives a world centre of (640-440, 360-160) = (200, 200), and the 300-wide rect
		// gives a radius of 150. Program.Stick relies on these values.
		tc.JoystickTransform.localPosition = new Vector3(-440, -160, 0);

		// AmmoClip has three ammo nodes, Ammo0 to Ammo2, under its Clip child.
		tc.ammoClip = Add<AmmoClip>(hud, "AmmoClip");
		tc.ammoClip.root = Node(tc.ammoClip.transform, "Clip");
		tc.ammoClip.ammo = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			tc.ammoClip.ammo[i] = Node(tc.ammoClip.root.transform, "Ammo" + i);
		}

		Transform rank = Node(hud, "TopRank").transform;
		// Ten rows are appended to TotalPlayerRankList in order, Row0 through Row9. Each row's
		// text, flag and background components are children of that row.
		for (int i = 0; i < 10; i++) {
			UITopRank row = Add<UITopRank>(rank, "Row" + i);
			row.bg = Add<Image>(row.transform, "Bg");
			row.imgFlag = Add<Image>(row.transform, "Flag");
			row.KillCount = Add<TextMeshProUGUI>(row.transform, "Kill");
			row.PlayerName = Add<Text>(row.transform, "Name");
			row.RankText = Add<TextMeshProUGUI>(row.transform, "Rank");
			row.topPlayerColor = Color.white;
			tc.TotalPlayerRankList.Add(row);
		}

		// The player and boss dots are 8×8, there are three top-player dots of 8×8, and twenty
		// item dots of 4×4, all under MiniMap.
		Transform map = Node(hud, "MiniMap").transform;
		tc.MiniMapPlayerDot = Size(Node(map, "PlayerDot"), 8, 8);
		tc.MiniMapBossDot = Size(Node(map, "BossDot"), 8, 8);
		tc.MiniMapTopPlayerDot = new RectTransform[3];
		for (int i = 0; i < 3; i++) {
			tc.MiniMapTopPlayerDot[i] = Size(Node(map, "TopDot" + i), 8, 8);
		}
		tc.MiniMapItemDot = new RectTransform[20];
		for (int i = 0; i < 20; i++) {
			tc.MiniMapItemDot[i] = Size(Node(map, "ItemDot" + i), 4, 4);
		}
		tc.NoticeAnim = Add<Animator>(hud, "Notice");
		tc.NoticeText = Add<Text>(tc.NoticeAnim.transform, "NoticeText");

		// The popups hang directly under the canvas rather than under Ingame, so they can show
		// while Ingame is hidden.
		tc.PopupExit = Popup(canvas.transform, "PopupExit", "root/center");
		tc.PopupContinue = Popup(canvas.transform, "PopupContinue", "root/center/continue_BG");
		// The ads and gold icons sit under the continue popup's yes button, which is the end of
		// its longer path.
		Node(tc.PopupContinue.btnYes.transform, "ads_icon");
		Node(tc.PopupContinue.btnYes.transform, "gold_icon");
		tc.PopupNetworkfail = Popup(canvas.transform, "PopupNetworkfail", "root/center");
	}

	// A BTCommonPopup with yes_btn, no_btn and text at path.
	static BTCommonPopup Popup(Transform parent, string name, string path)
	{
		// The popup root starts inactive, and the BTCommonPopup component goes on this outer node.
		GameObject go = Node(parent, name, false);
		Transform t = go.transform;
		// Each path segment nests one level deeper. For example, "root/center/continue_BG" gives
		// name/root/center/continue_BG, and the buttons and text are created under the last node.
		foreach (string part in path.Split('/')) {
			t = Node(t, part).transform;
		}
		BTCommonPopup popup = go.AddComponent<BTCommonPopup>();
		popup.btnYes = Btn(t, "yes_btn");
		popup.btnNo = Btn(t, "no_btn");
		popup.mainText = Add<TextMeshProUGUI>(t, "text");
		return popup;
	}

	static GameObject Player()
	{
		GameObject go = EngineHost.CreatePrefab("Player");
		TankPlayer2 tank = go.AddComponent<TankPlayer2>();
		// Array.ConvertAll keeps order, so models[i] is built from tankModels[i] and lines up with
		// tank data row i.
		tank.models = Array.ConvertAll(tankModels, name => Model(go.transform, name));
		// The loop starts at 1, so only models[0] ("tank_01") is left active.
		for (int i = 1; i < tank.models.Length; i++) {
			tank.models[i].gameObject.SetActive(false);
		}
		tank.viewUI = Size(Node(go.transform, "ViewUI"), 120, 40);
		tank.hpGauge = Add<Image>(tank.viewUI, "HP");
		tank.nameText = Add<Text>(tank.viewUI, "Name");
		tank.flagImage = Add<Image>(tank.viewUI, "Flag");
		tank.rankImage = Add<Image>(tank.viewUI, "Rank");
		// Ten sprites are named "toprank_1" through "toprank_10".
		tank.rankSprites = Sprites(10, i => "toprank_" + (i + 1));
		tank.shieldEffect = Node(go.transform, "Shield", false);
		tank.dashEffect = Node(go.transform, "Dash", false);
		tank.itemEffect = Node(go.transform, "ItemAura", false);
		tank.wreckPool = WRECK_POOL;
		return go;
	}

	static TankUpgradeSet2 Model(Transform parent, string name)
	{
		GameObject go = Node(parent, name);
		Add<MeshRenderer>(go.transform, "Body");
		// FirePoint is nested under Turret at local (0, 0.8, 1).
		Node(Node(go.transform, "Turret").transform, "FirePoint").transform.localPosition = new Vector3(0, 0.8f, 1f);
		TankUpgradeSet2 set = go.AddComponent<TankUpgradeSet2>();
		// setup is called after Body and Turret/FirePoint already exist under the model.
		set.setup();
		return set;
	}

	static GameObject Item()
	{
		GameObject go = EngineHost.CreatePrefab("Item");
		TankItem item = go.AddComponent<TankItem>();
		item.thisTransform = go.transform;
		item.itemMesh = Node(go.transform, "GiftBox");
		// Pizza hangs directly under the item root, while Gift1 and Gift2 hang under the GiftBox
		// mesh node.
		item.items = new[] { Node(go.transform, "Pizza"), Node(item.itemMesh.transform, "Gift1"), Node(item.itemMesh.transform, "Gift2") };
		return go;
	}

	static GameObject Explosion(string name)
	{
		// Each name yields two prefabs. For example, "Explosion" makes "ExplosionEffect", which
		// carries a SoundEffect with audioID 1, and "Explosion", whose TankExplosion references
		// that effect.
		GameObject effect = EngineHost.CreatePrefab(name + "Effect");
		effect.AddComponent<SoundEffect>().audioID = 1;
		GameObject go = EngineHost.CreatePrefab(name);
		go.AddComponent<TankExplosion>().effectExplosion = effect;
		return go;
	}

	static GameObject Audio()
	{
		GameObject go = EngineHost.CreatePrefab("Audio");
		AudioPoolObject audio = go.AddComponent<AudioPoolObject>();
		audio.audioSource = go.AddComponent<AudioSource>();
		// The AudioPoolObject on the prefab is disabled, so clones start with it off.
		audio.enabled = false;
		return go;
	}

	static GameObject Wreck()
	{
		GameObject go = EngineHost.CreatePrefab("TankWreck");
		go.AddComponent<Rigidbody>();
		// The wreck carries the same pool id as the pool it is registered under.
		go.AddComponent<SpawnDestroyTank>().poolerid = WRECK_POOL;
		return go;
	}

	static GameObject Bullet(int type)
	{
		GameObject go = EngineHost.CreatePrefab("Bullet" + type);
		TankBulletTail tail = go.AddComponent<TankBulletTail>();
		// The three arrays run in parallel: index i in bulletGO, particleRenderer and
		// trailRenderer all refer to the same inactive Shell i.
		tail.bulletGO = new GameObject[5];
		tail.particleRenderer = new ParticleSystem[5];
		tail.trailRenderer = new TrailRenderer[5];
		for (int i = 0; i < 5; i++) {
			tail.bulletGO[i] = Node(go.transform, "Shell" + i, false);
			tail.particleRenderer[i] = tail.bulletGO[i].AddComponent<ParticleSystem>();
			tail.trailRenderer[i] = tail.bulletGO[i].AddComponent<TrailRenderer>();
		}
		go.AddComponent<NetTransform>();
		return go;
	}

	static GameObject DamageText()
	{
		GameObject go = EngineHost.CreatePrefab("DamageText");
		UIDamageText text = go.AddComponent<UIDamageText>();
		text.thisRectTransform = go.AddComponent<RectTransform>();
		text.anim = go.AddComponent<Animator>();
		text.damageText = Add<TextMeshProUGUI>(go.transform, "Text");
		return go;
	}

	static GameObject Notification()
	{
		GameObject go = EngineHost.CreatePrefab("Notification");
		RectTransform rt = go.AddComponent<RectTransform>();
		go.AddComponent<Animator>();
		UICommonNotification notification = go.AddComponent<UICommonNotification>();
		notification.RTTrans = rt;
		notification.RegionTrans = Size(Node(go.transform, "Region"), 400, 40);
		notification.LocImage = Add<LocalizeImage>(notification.RegionTrans, "Image");
		notification.LocText = Add<LocalizeTMPText>(notification.RegionTrans, "Text");
		return go;
	}

	/// <summary>
	/// The LeanPool is returned so that callers like the notification fields can keep it. The
	/// preloader's callers ignore it.
	/// </summary>
	static LeanPool Pool(Transform parent, string name, GameObject prefab, int preload)
	{
		LeanPool pool = Add<LeanPool>(parent, name);
		pool.Prefab = prefab;
		pool.Preload = preload;
		return pool;
	}

	/// <summary>
	/// Each call creates a new child named name, even if a sibling already has that name, and adds
	/// T to it.
	/// </summary>
	static T Add<T>(Transform parent, string name) where T : Component
	{
		return Node(parent, name).AddComponent<T>();
	}

	static Button Btn(Transform parent, string name)
	{
		return Add<Button>(parent, name);
	}

	/// <summary>
	/// A RectTransform is added rather than fetched, so this is used on nodes created without one.
	/// </summary>
	static RectTransform Size(GameObject go, float width, float height)
	{
		RectTransform rt = go.AddComponent<RectTransform>();
		rt.sizeDelta = new Vector2(width, height);
		return rt;
	}
}
