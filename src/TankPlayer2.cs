using Lean;
using Lidgren.Network;
using TGDataCommon;
using TGServerCommon;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tank on screen, on the pooled "player" prefab: reads the server's tank record (Tank.NetWrite),
/// moves toward it, shows its model, overhead widget and effects, and for my tank reads the input,
/// keeps the ammo and fills the HUD. Angles are in the client's convention: server degrees + 180.
/// </summary>
public class TankPlayer2 : MonoBehaviour
{
	const float STICK_DEAD_ZONE = 0.1f;
	const float BOOSTER_CLICK_TIME = 0.5f;
	const float EFFECT_TIME = 2f;
	const float VIEW_UI_HEIGHT = 2f;
	const int NO_POINTER = -2;
	const int MOUSE_POINTER = -1;
	// TankClient3.itemEffectPrefab slots.
	const int EFFECT_REPAIR = 0;
	const int EFFECT_LEVELUP = 1;
	const int EFFECT_EXP = 2;
	const int EFFECT_RANDOM_ITEM = 3;

	// One model per tank data row.
	public TankUpgradeSet2[] models;
	// The overhead widget, moved under TankClient3.PlayerGaugeUIRoot.
	public RectTransform viewUI;
	public Image hpGauge;
	public Text nameText;
	public Image flagImage;
	public Image rankImage;
	public Sprite[] rankSprites;
	public GameObject shieldEffect;
	public GameObject dashEffect;
	public GameObject itemEffect;
	// The wreck's pool in PrefabPreloader.
	public string wreckPool;

	public uint uid;
	public Transform thisTransform;
	public Vector2 targetPosition;
	public Vector3 targetPosition3D;
	public int curLEVEL;
	public int curUpgradLevel_DMG;
	public int curUpgradLevel_HP;
	public int curUpgradLevel_RELOAD;
	public int tankDataIdx;
	public int curSkin;
	public int curFlag;
	public uint killcount;
	public float hp;
	public int curAmmo;
	public bool isBoss;
	public bool isDash;
	public bool isDead;
	public bool isInvincibility;
	public int itemEffectIdx = -1;
	public float curAccel;
	public string nickname;
	public float curTargetAngle;
	public float clientTargetAngle;
	public float clientTurretTargetAngle;

	TankPosBuffer serverState = new TankPosBuffer();
	TankUpgradeSet2 upgradeSet;
	Camera viewCamera;
	bool isMyTank;
	float bodyAngle;
	float lastReloadTime;
	bool fireClicked;
	float boosterUntil;
	int stickPointer = NO_POINTER;

	public string NickName {
		get {
			return nickname;
		}
		set {
			nickname = value;
			nameText.text = value;
		}
	}

	TankData Data {
		get {
			return TankClient3.instance.GameDataContainer.tankData[tankDataIdx];
		}
	}

	void Awake()
	{
		thisTransform = transform;
	}

	void OnDespawn()
	{
		if (isMyTank) {
			SetMyTank(false);
		}
		viewUI.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called on every spawn: puts the overhead widget under root and clears what the pooled object's last tank left.
	/// </summary>
	public void initViewUI(RectTransform root)
	{
		viewUI.SetParent(root, false);
		viewUI.gameObject.SetActive(true);
		NickName = string.Empty;
		ResetRankIcon();
		killcount = 0;
		curUpgradLevel_DMG = curUpgradLevel_HP = curUpgradLevel_RELOAD = 0;
		isDead = false;
	}

	public void SetMyTank(bool isMine)
	{
		TankClient3 tc = TankClient3.instance;
		Button boosterBtn = tc.BoosterGuage.GetComponentInParent<Button>();
		tc.reloadBtn.onClick.RemoveListener(OnFireClick);
		boosterBtn.onClick.RemoveListener(OnBoosterClick);
		if (isMine) {
			tc.reloadBtn.onClick.AddListener(OnFireClick);
			boosterBtn.onClick.AddListener(OnBoosterClick);
		}
		isMyTank = isMine;
		nameText.color = isMine ? Color.yellow : Color.white;
		curAmmo = 0;
		lastReloadTime = float.NegativeInfinity;
		fireClicked = false;
		boosterUntil = 0;
		stickPointer = NO_POINTER;
	}

	void OnFireClick()
	{
		fireClicked = true;
	}

	void OnBoosterClick()
	{
		boosterUntil = Time.time + BOOSTER_CLICK_TIME;
	}

	/// <summary>
	/// Reads one 176-bit tank record as Tank.NetWrite writes it.
	/// </summary>
	public void NetRead(ref NetBuffer inc, float remoteTimeOffset, bool isMyTank)
	{
		uid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
		int dataIdx = inc.ReadInt32(8);
		curSkin = inc.ReadInt32(8);
		serverState.Angle = inc.ReadSignedSingle(MathUtils.ANGLE_BIT) * 180f + 180f;
		serverState.TurretAngle = inc.ReadSignedSingle(MathUtils.ANGLE_BIT) * 180f + 180f;
		serverState.TargetAngle = curTargetAngle = inc.ReadSignedSingle(MathUtils.ANGLE_BIT) * 180f + 180f;
		targetPosition = new Vector2(inc.ReadSingle(), inc.ReadSingle());
		targetPosition3D = new Vector3(targetPosition.x, 0, targetPosition.y);
		serverState.TargetPosition = targetPosition3D;
		float hpRatio = inc.ReadUnitSingle(8);
		float expRatio = inc.ReadUnitSingle(8);
		bool dead = inc.ReadBoolean();
		bool gotExp = inc.ReadBoolean();
		bool gotRepair = inc.ReadBoolean();
		bool gotRandomItem = inc.ReadBoolean();
		inc.ReadBoolean();
		itemEffectIdx = inc.ReadInt32(8);
		isInvincibility = inc.ReadBoolean();
		isDash = inc.ReadBoolean();
		float boosterRatio = inc.ReadUnitSingle(8);
		int level = inc.ReadInt32(8);
		curFlag = (int)inc.ReadUInt32(8);
		curAccel = inc.ReadUnitSingle(8);

		TankClient3 tc = TankClient3.instance;
		bool died = dead && !isDead;
		isDead = dead;
		if (dataIdx != tankDataIdx || upgradeSet == null) {
			tankDataIdx = dataIdx;
			SetModel();
		}
		SetLevel(level);
		hp = hpRatio * (Data.hp + tc.GameDataContainer.levelNewData[curLEVEL - 1].upgrade_hp);
		hpGauge.fillAmount = hpRatio;
		flagImage.sprite = tc.flagIcons[curFlag < tc.flagIcons.Length ? curFlag : 0];
		if (died) {
			GameObject wreck = PrefabPreloader.preload_pooler[wreckPool].FastSpawn(thisTransform.position, thisTransform.rotation);
			wreck.transform.localScale = upgradeSet.bodyTransform.localScale;
			wreck.GetComponent<SpawnDestroyTank>().Action();
		}
		if (gotRepair) {
			ShowEffect(EFFECT_REPAIR);
		}
		if (gotExp) {
			ShowEffect(EFFECT_EXP);
		}
		if (gotRandomItem) {
			ShowEffect(EFFECT_RANDOM_ITEM);
		}
		ShowState();

		if (isMyTank) {
			tc.guageEXP.fillAmount = expRatio;
			tc.BoosterGuage.fillAmount = boosterRatio;
			tc.myTankPendingInput.RemoveAll(input => input.inputSequence <= tc.myTankLastInputSequence);
		}
	}

	/// <summary>
	/// After the first record of a spawn: faces the read angle at once and shows the model and effects.
	/// </summary>
	public void SetEffect()
	{
		bodyAngle = clientTargetAngle = serverState.Angle;
		SetModel();
	}

	void SetModel()
	{
		isBoss = Data.t_type == "boss";
		upgradeSet = models[tankDataIdx < models.Length ? tankDataIdx : 0];
		ShowState();
		upgradeSet.isBoss = isBoss;
		upgradeSet.SetSkin(curSkin);
		upgradeSet.changeSet(curLEVEL - 1);
	}

	void ShowState()
	{
		foreach (TankUpgradeSet2 model in models) {
			model.gameObject.SetActive(model == upgradeSet && !isDead);
		}
		viewUI.gameObject.SetActive(!isDead);
		shieldEffect.SetActive(isInvincibility && !isDead);
		dashEffect.SetActive(isDash && !isDead);
		itemEffect.SetActive(itemEffectIdx >= 0 && !isDead);
	}

	void ShowEffect(int slot)
	{
		GameObject effect = LeanPool.Spawn(TankClient3.instance.itemEffectPrefab[slot], thisTransform.position, Quaternion.identity, thisTransform);
		LeanPool.Despawn(effect, EFFECT_TIME);
	}

	/// <summary>
	/// isForce applies the level even if unchanged; playEffect shows the level-up effect.
	/// </summary>
	public void SetLevel(int level, bool isForce = false, bool playEffect = false)
	{
		if (level == curLEVEL && !isForce) {
			return;
		}
		curLEVEL = level;
		upgradeSet.changeSet(level - 1);
		if (isMyTank) {
			TankClient3.instance.PlayerTankLevelText.text = level.ToString();
		}
		if (playEffect) {
			ShowEffect(EFFECT_LEVELUP);
		}
	}

	public int GetUpgradePoint()
	{
		return curLEVEL - 1 - (curUpgradLevel_DMG + curUpgradLevel_HP + curUpgradLevel_RELOAD);
	}

	/// <summary>
	/// rank is 0-based; a rank without a sprite shows none.
	/// </summary>
	public void SetRankIcon(int rank)
	{
		rankImage.enabled = rank >= 0 && rank < rankSprites.Length;
		if (rankImage.enabled) {
			rankImage.sprite = rankSprites[rank];
		}
	}

	public void ResetRankIcon()
	{
		rankImage.enabled = false;
	}

	/// <summary>
	/// The server fires; for my tank the clip refills as the server's does (Tank.Update).
	/// </summary>
	public void Fire()
	{
		TankClient3 tc = TankClient3.instance;
		Transform muzzle = upgradeSet.currentFirePoint[0].trans;
		LeanPool.Despawn(LeanPool.Spawn(tc.explosionPrefab, muzzle.position, muzzle.rotation), EFFECT_TIME);
		if (isMyTank) {
			curAmmo = Mathf.Max(curAmmo - 1, 0);
			if (curAmmo == Data.ammoclip - 1) {
				lastReloadTime = Time.time;
			}
			tc.SetAmmo();
			if (curAmmo == 0) {
				tc.isReloading = true;
			}
		}
	}

	public void MoveUpdate()
	{
		TankClient3 tc = TankClient3.instance;
		float t = Time.deltaTime / tc.serverUpdate;
		thisTransform.position = Vector3.Lerp(thisTransform.position, serverState.TargetPosition, t);
		// My tank turns to the stick at once while the server has not answered that input yet.
		float angle = isMyTank && tc.myTankPendingInput.Count > 0 ? clientTargetAngle : serverState.Angle;
		bodyAngle = Mathf.LerpAngle(bodyAngle, angle, t);
		thisTransform.rotation = Quaternion.Euler(0, 270f - bodyAngle, 0);
		if (isMyTank) {
			Reload(tc);
		}
	}

	void Reload(TankClient3 tc)
	{
		float reloadTime = Data.reloadSpeed;
		if (itemEffectIdx >= 0 && tc.GameDataContainer.itemData[itemEffectIdx].type == "reload") {
			reloadTime = tc.GameDataContainer.itemData[itemEffectIdx].value;
		}
		if (curAmmo < Data.ammoclip && lastReloadTime + reloadTime <= Time.time) {
			curAmmo++;
			lastReloadTime = Time.time;
			tc.SetAmmo();
			// A last round that the server refused sends no S_FIRE: the button comes back with the next round.
			tc.reloadBtn.interactable = true;
		}
		tc.reloadSlider.fillAmount = curAmmo < Data.ammoclip ? (Time.time - lastReloadTime) / reloadTime : 0;
	}

	/// <summary>
	/// After the camera moved: the turret turns on the tilted hull, the overhead widget follows the tank.
	/// </summary>
	public void MoveLateUpdate()
	{
		upgradeSet.turretTransform.localRotation = Quaternion.Euler(0, -Mathf.DeltaAngle(serverState.Angle, serverState.TurretAngle), 0);
		if (!viewCamera) {
			viewCamera = TankClient3.instance.gameCam.GetComponentInChildren<Camera>(true);
		}
		RectTransform root = (RectTransform)viewUI.parent;
		Vector3 v = viewCamera.WorldToViewportPoint(thisTransform.position + Vector3.up * VIEW_UI_HEIGHT);
		viewUI.anchoredPosition = new Vector2((v.x - root.pivot.x) * root.sizeDelta.x, (v.y - root.pivot.y) * root.sizeDelta.y);
	}

	/// <summary>
	/// This frame's input. The move stick is held by a touch or the mouse button that is on it or began on it
	/// (its centre is JoystickTransform.position in screen pixels), or by WASD/arrow keys; the fire button or
	/// Space fires while there is ammo; the booster button or Left Shift boosts. Returns true while moving.
	/// </summary>
	public bool InputProc(out float moveDeg, out float accel, out bool rotateCannon, out float cannonDeg, out bool fire, out bool booster, bool rightHanded)
	{
		Vector2 dir = new Vector2(Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow), Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow));
		accel = Mathf.Min(dir.magnitude, 1f);
		RectTransform stick = TankClient3.instance.JoystickTransform;
		float radius = stick.sizeDelta.x * 0.5f;
		Vector2 pointer;
		if (StickPointer((Vector2)stick.position, radius, out pointer)) {
			dir = pointer - (Vector2)stick.position;
			accel = Mathf.Min(dir.magnitude / radius, 1f);
		}
		bool moving = accel > STICK_DEAD_ZONE;
		moveDeg = moving ? Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 180f : 0;
		rotateCannon = false;
		cannonDeg = 0;
		fire = (fireClicked || Input.GetKeyDown(KeyCode.Space)) && curAmmo > 0;
		booster = boosterUntil > Time.time || Input.GetKey(KeyCode.LeftShift);
		fireClicked = false;
		return moving;
	}

	static float Axis(KeyCode key, KeyCode key2)
	{
		return Input.GetKey(key) || Input.GetKey(key2) ? 1f : 0f;
	}

	bool StickPointer(Vector2 centre, float radius, out Vector2 position)
	{
		foreach (Touch touch in Input.touches) {
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled
				&& (touch.fingerId == stickPointer || (touch.position - centre).magnitude <= radius)) {
				stickPointer = touch.fingerId;
				position = touch.position;
				return true;
			}
		}
		position = Input.mousePosition;
		if (Input.GetMouseButton(0) && (stickPointer == MOUSE_POINTER || (position - centre).magnitude <= radius)) {
			stickPointer = MOUSE_POINTER;
			return true;
		}
		stickPointer = NO_POINTER;
		return false;
	}
}
