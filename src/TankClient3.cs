using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using UnityEngine;
using UnityEngine.UI;
using TGDataCommon;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using TGServer.Libary;
using System.Threading;
using TGServerCommon;
using TGServer.Server;
using UnityEngine.Purchasing;
using UnityEngine.Audio;
using TGServer.Server.Managers;
using System.Collections.Concurrent;
using Firebase.Analytics;
using Ixranix.Core.Logging;
using System.Runtime;
using Lean;
using Lean.Localization;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class TankClient3 : MonoBehaviour {

	public const int SERVER_VERSION = 13;

	const int MAX_MINIMAP_ITEM_COUNT = 20;
	const int MAX_RANK_COUNT = 10;

	public static string DATAPATH;

	private BTNetClient Client;
	public GameObject prefabUniType;
	public List<NetInput> myTankPendingInput = new List<NetInput>();

	private ClientStat _clientStat;
	public ClientStat clientStat {
		get {
			return _clientStat;
		}
		set {
			_clientStat = value;
		}
	}

	public GameObject[] itemEffectPrefab;
	public GameObject damageTextPrefab;
	public RectTransform damageTextRoot;


	public Sprite[] rankIcons;
	public Sprite[] flagIcons;
	public Sprite[] itemIcons;

	public LeanPool CommonNotificationPool;
	public LeanPool CommonNotificationSmallPool;

	public TankItem prefabItem;

	public uint readyMyUID;
	public TankPlayer2 myTank;
	public ulong myTankInputSequence;
	public ulong myTankLastInputSequence;

	public CameraFollow cameraFollow;

	public TGDatacontainer GameDataContainer;
	float orgShapeRadius;
	public float shapeRadius = 200.0f;
	Vector2 orgUV0;
	Vector2 orgUV1;

	bool CanStart;

	public Dictionary<uint, NetTransform> BulletArray;
	public Dictionary<uint, TankPlayer2> GameStatePlayer;
	public Dictionary<uint, string> PlayerNickName;
	public Dictionary<uint, TankItem> ItemArray;

	private NetIncomingMessage inc;
	NetConnection myConn;
	public InputField inputNickname;

	public GameObject Loading;
	public GameObject Ingame;
	public Text textTankDataID;

	private string TankDataTankID;
	public int TankDataID;
	public int TankDataStartLevel;

	public Image guageEXP;
	public Button reloadBtn;
	public Image reloadSlider;
	public Text PlayerTankLevelText;
	public Text TotalPlayer;
	public Text TotalPlayerList;
	public RectTransform TotalPlayerRoot;
	public UITopRank TotalPlayerPrefab;
	public List<UITopRank> TotalPlayerRankList = new List<UITopRank>();

	public RectTransform PlayerGaugeUIRoot;

	public GameObject gameCam;
	public GameObject gameCanvas;

	public GameObject[] groundObjPrefab;
	public RectTransform MiniMapPlayerDot;
	public RectTransform MiniMapBossDot;
	public RectTransform[] MiniMapTopPlayerDot;
	public RectTransform[] MiniMapItemDot;

	public Animator NoticeAnim;
	public Text NoticeText;

	public AudioSource MainBGM;

	public RectTransform JoystickTransform;
	public Button btnClose;
	public Image BoosterGuage;
	public BTCommonPopup PopupExit;
	public BTCommonPopup PopupContinue;
	public BTCommonPopup PopupNetworkfail;
	public Button ingameCloseBtn;

	List<uint> destroyObject = new List<uint>();

	bool isBossTime = false;
	public bool isSingleGame = false;

	float gameStartTime = 0;

	bool isResurrectionConnect = false;
	TankResurrectionData lastResurrectionData;

	public static TankClient3 instance;

	bool isShowPromo = false;

	Dictionary<string, SaveDataBotPlayer> lastestPlayerData;
	float lastestPlayerDataSaveTime = 0;


	public int UPGRADE_DAMAGE;
	public int DASH_TOTAL;
	public int DASH_TOTAL_DOWN;
	public int DASH_TIME;
	public int DASH_RECOVER;
	public int DASH_SPEED;
	public float DASH_SPEED_DOWN;
	public int UPGRADE_RELOAD;
	public int LEVELUP_REPAIR;
	public int UPGRADE_HP;
	public int TANK_SIZE_MAX;

	bool needUnusedResource = false;
	public static int MyLastRank = -1;

	public bool _isNetworkSkip;
	float lastSendMoveTime;
	public Transform debugCube;
	public bool isReloading;
	GameServerInfo lastServer;
	bool curControllerSetting;
	float lastRequestPlayerNameTime;
	int lastGridID;
	bool bestScoreUpdated;
	SendOrPostCallback backgroundcallback;
	SendOrPostCallback messageCallback;
	public AmmoClip ammoClip;
	float lastItemTime;
	ItemData lastItem;
	public GameObject explosionPrefab;
	public GameObject[] bulletPrefab;
	string lastMapScene;
	int continueCount;
	int continueGoldCount;
	int continueAdCount;
	int continueKill;
	float appPauseTime;

	Dictionary<long, GameServerInfo> registeredHosts = new Dictionary<long, GameServerInfo>();
	Stack<BTCommonPopup> lastPopup = new Stack<BTCommonPopup>();
	public string[] pushMsg = new string[] { "ETC_04", "ETC_05", "ETC_06" };
	Queue<uint> RequestPlayerNameQueue = new Queue<uint>();
	public float serverUpdate = 0.14f;

	void Awake() {
		instance = this;
		SetGameVisual(false);

		DATAPATH = Application.persistentDataPath;
		float height = Screen.height;
		float width = Screen.width;
		float defaultwidth = 1024;
		float refinedWidth = width > defaultwidth ? defaultwidth : width;
		float refinedHeight = height / width * refinedWidth;

		btnClose.onClick.AddListener(OpenQuitPopup);
		UIPopupDlg.OnPopupClosed += UIPopupDlg_OnPopupClosed;

		isShowPromo = true;

		lastestPlayerData = LoadSnapData();
	}

	void UIPopupDlg_OnPopupClosed(UIPopupDlg popup) {
		if (0 < lastPopup.Count && popup == lastPopup.Peek()) {
			lastPopup.Pop();
		}
	}

	void OnDestroy() {
		if (Client != null) {
			Client.Disconnect(string.Empty);
		}
		UIPopupDlg.OnPopupClosed -= UIPopupDlg_OnPopupClosed;
		instance = null;
	}

	public void NotifyUnusedResource() {
		needUnusedResource = true;
	}

	public void ShowNotifyMessage(string locKey, Color contentsColor, float showPeriod = 3.0f, NotificationType pType = NotificationType.LOCTEXT, float scale = 1.0f, float holdOffsetY = 0)
	{
		if(UICommonNotification.AllNotify.Count >= instance.CommonNotificationPool.Total)
		{
			UICommonNotification oldest = UICommonNotification.AllNotify.Peek();
			oldest.Close();
		}

		GameObject AttachUI = GameObject.FindWithTag("AttachUI");
		GameObject spawnOBJ = CommonNotificationPool.FastSpawn(Vector3.zero, Quaternion.identity, AttachUI.transform);
		UICommonNotification ui = spawnOBJ.GetComponent<UICommonNotification>();
		ui.Open(locKey, contentsColor, showPeriod, pType, scale, holdOffsetY);
	}
	public void ShowNotifyMessageSmall(string locKey, Color contentsColor, float showPeriod = 3.0f, NotificationType pType = NotificationType.LOCTEXT, float scale = 1.0f, float holdOffsetY = 0)
	{
		if(UICommonNotification.AllNotifySmall.Count >= instance.CommonNotificationSmallPool.Total)
		{
			UICommonNotification oldest = UICommonNotification.AllNotifySmall.Peek();
			oldest.Close();
		}

		GameObject AttachUI = GameObject.FindWithTag("AttachUI");
		GameObject spawnOBJ = CommonNotificationSmallPool.FastSpawn(Vector3.zero, Quaternion.identity, AttachUI.transform);
		UICommonNotification ui = spawnOBJ.GetComponent<UICommonNotification>();
		ui.Open(locKey, contentsColor, showPeriod, pType, scale, holdOffsetY, true);
	}

	public void SelectTankID(bool isBack) {
		if (isBack) {
			TankDataID--;
			if (TankDataID < 0) {
				TankDataID = 2;
			}
		} else {
			TankDataID++;
			if (TankDataID > 2) {
				TankDataID = 0;
			}
		}
		textTankDataID.text = (TankDataID + 1).ToString();
	}



	public void OnConnect() {
		continueCount = 0;
		continueGoldCount = 0;
		continueAdCount = 0;
		Debug.Log("isConnecting : " + isConnecting);
		if (isConnecting) {
			return;
		}
		isConnecting = true;

		if (BTMainUI.Instance.currentPopup == BTMainUI.Instance.popups[3]) {
			BTMainUI.Instance.ClosePopup();
		}
		if (BTMainUI.Instance.currentPopup != BTMainUI.Instance.popups[9]) {
			BTMainUI.Instance.OpenPopup(BTPOPUP.LOADING);
		}

		StartCoroutine(Connecting(false));
	}


	public void OnConnectSingle() {
		continueCount = 0;
		continueGoldCount = 0;
		continueAdCount = 0;
		Debug.Log("isConnecting : " + isConnecting);
		if (isConnecting) {
			return;
		}
		isConnecting = true;

		if (BTMainUI.Instance.currentPopup == BTMainUI.Instance.popups[3]) {
			BTMainUI.Instance.ClosePopup();
		}
		if (BTMainUI.Instance.currentPopup != BTMainUI.Instance.popups[9]) {
			BTMainUI.Instance.OpenPopup(BTPOPUP.LOADING);
		}

		StartCoroutine(Connecting(true));
	}

	public bool isConnecting = false;
	
	public IEnumerator Connecting(bool isSingle) {
		myTankInputSequence = 0;
		myTankLastInputSequence = 0;
		myTankPendingInput.Clear();

		clientStat = ClientStat.WAITING;
		isSingleGame = isSingle || Application.internetReachability == NetworkReachability.NotReachable || BTMainUI.ABTYPE == 1;
		if (!isSingleGame) {
			if (MasterServerManager.Instance.lastBestServer != null) {
				StartCoroutine(doConnect(BTPlayerData.Intance.PlayerNickName, MasterServerManager.Instance.lastBestServer, false));
			} else {
				StartCoroutine(doConnect(BTPlayerData.Intance.PlayerNickName, null, true));
			}
		} else {
			StartCoroutine(doConnect(BTPlayerData.Intance.PlayerNickName, null, true));
		}
		yield return StartCoroutine(WaitConnecting());

		if (clientStat == ClientStat.LOGIN_SUCCESS) {
			if (isSingleGame) {
				ColorBlock cb = ingameCloseBtn.colors;
				cb.normalColor = Color.white;
				ingameCloseBtn.colors = cb;
			} else {
				ColorBlock cb = ingameCloseBtn.colors;
				cb.normalColor = new Color(1.0f, 1.0f, 0.345098f);
				ingameCloseBtn.colors = cb;
			}
			UICommonNotification.ResetAllNotify();
			Ingame.SetActive(true);
			SetGameVisual(true);
			if (BTMainUI.Instance.currentPopup == BTMainUI.Instance.popups[9]) {
				BTMainUI.Instance.ClosePopup();
			}
		}

		isConnecting = false;
	}

	internal void SetAmmo() {
		ammoClip.Show(!myTank.isBoss);
		ammoClip.SetAmmo(myTank.curAmmo);
	}

	void Start() {
		MasterServerManager.Instance.Init();
		lastMapScene = "map_Floor_01";

		UnityEngine.SceneManagement.Scene tscene = SceneManager.GetSceneByName(lastMapScene);
		if (!tscene.isLoaded) {
			SceneManager.LoadScene(lastMapScene, LoadSceneMode.Additive);
			tscene = SceneManager.GetSceneByName(lastMapScene);
			StartCoroutine(WaitForSceneLoad(tscene));
		} else {
			SceneManager.SetActiveScene(tscene);
		}
	}

	IEnumerator WaitConnecting() {
		float waitDelay = 3.0f;
		float waitTime = 0;
		while (clientStat != ClientStat.LOGIN_SUCCESS) {
			waitTime += Time.deltaTime;
			if (waitTime > waitDelay) {
				if (Client != null) {
					Client.Disconnect("Timeout");
					if (isSingleGame) {
						Loading.SetActive(false);
						SetGameVisual(false);
						BTMainUI.Instance.ClosePopup();
						yield break;
					}
				}
				MasterServerManager.ResetServerList();
				LateUpdaterLastOrder.AddAction(() => {
					StartCoroutine(Connecting(true));
				});
				yield break;
			}
			yield return 0;
		}

		Debug.Log("game connected");

	}

	LeanPool itemPreloader;

	IEnumerator doConnect(string nickname, GameServerInfo gsinfo, bool isSingle) {
		itemPreloader = PrefabPreloader.preload_pooler["item"];
		ammoClip.Show(false);
		if (Client != null) {
			Client.Shutdown("shutdown");
		}
		isSingleGame = isSingle;

		if (isSingle && ServerManager.currentServer == null) {
			ServerManager.ServerStart();
			yield return new WaitForSeconds(2.0f);
		}

		string hostip;
		if (isSingle) {
			hostip = "127.0.0.1";
		} else {
			hostip = gsinfo.hostInfo[0].Address.ToString();
		}


		ILogManager logManager = new LogManager();
		logManager.Initialize(TargetEnvironment.Test);

		int port = isSingle ? GameServer.singleServerPort : gsinfo.hostInfo[0].Port;

		NetPeerConfiguration Config = new NetPeerConfiguration("BattleTank");
		Config.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
		Config.EnableMessageType(NetIncomingMessageType.DebugMessage);
		Config.EnableMessageType(NetIncomingMessageType.ConnectionLatencyUpdated);
		Config.DisableMessageType(NetIncomingMessageType.DiscoveryRequest);
		Config.DisableMessageType(NetIncomingMessageType.DiscoveryResponse);
		Config.DisableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
		Config.DisableMessageType(NetIncomingMessageType.Receipt);

		Config.PingInterval = 3.0f;
		Config.ConnectionTimeout = 4.0f;

		messageCallback = new SendOrPostCallback(GotMessage);

		Client = new BTNetClient(Config, isSingle);
		Client.RegisterReceivedCallback(messageCallback);

		Client.Start();
		bestScoreUpdated = false;

		curControllerSetting = true;
		if (curControllerSetting)
		{
			JoystickTransform.localScale = new Vector3(1, 1, 1);
		}
		else
		{
			JoystickTransform.localScale = new Vector3(-1, 1, 1);
		}

		InitReload();

		BTInventoryData selectedTank = BTPlayerData.Intance.GetByTankUID(BTPlayerData.Intance.currentSelectedTank);
		for (int i = 0; i < BTMainUI.Instance.gamedata.getTankData.Length; i++) {
			if (BTMainUI.Instance.gamedata.getTankData[i].id == selectedTank.tankID) {
				TankDataTankID = selectedTank.tankID;
				TankDataID = i;
				TankDataStartLevel = selectedTank.tankLevel;
				break;
			}
		}


		yield return 0;
		yield return 0;
		yield return 0;

		MiniMapBossDot.gameObject.SetActive(false);
		MiniMapTopPlayerDot[0].gameObject.SetActive(false);
		MiniMapTopPlayerDot[1].gameObject.SetActive(false);
		MiniMapTopPlayerDot[2].gameObject.SetActive(false);
		for (int i = 0; i < MAX_MINIMAP_ITEM_COUNT; i++) {
			MiniMapItemDot[i].gameObject.SetActive(false);
		}
		isBossTime = false;
		GameStatePlayer = new Dictionary<uint, TankPlayer2>(512);
		BulletArray = new Dictionary<uint, NetTransform>(512);
		PlayerNickName = new Dictionary<uint, string>(512);
		ItemArray = new Dictionary<uint, TankItem>(512);


		Debug.Log("Enter IP To Connect");
		NetOutgoingMessage outmsg = Client.CreateMessage();

		outmsg.Write("YOUR_SERVER_ACCESS_KEY");
		outmsg.Write(SERVER_VERSION);

		if (!isSingle) {
			Debug.Log("Connect " + hostip + ":" + port);
			myConn = Client.Connect(hostip, port, outmsg);
		} else {
			Debug.Log("Connect Single Server");
			Debug.Log("Connect " + hostip + ":" + port);
			myConn = Client.Connect(hostip, port, outmsg);
		}
		clientStat = ClientStat.CONNECTING;

		Debug.Log("Client Started");

	}

	IEnumerator captureEditor() {
		yield return new WaitForEndOfFrame();
		zzTransparencyCapture.captureScreenshot("screenshot.png");
	}


	List<AddItemData> addItemBuffer = new List<AddItemData>();



	void Update() {
		CheckEscapeKey();

		if (clientStat == ClientStat.LOGIN_SUCCESS || clientStat == ClientStat.DISCONNECT_READY) {
			int addCount = Mathf.Min(addItemBuffer.Count, 10);
			if (addCount > 0) {
				for (int i = addCount - 1; i > -1; i--) {
					TankItem instItem = null;
					if (ItemArray.ContainsKey(addItemBuffer[i].GetUID())) {
						instItem = ItemArray[addItemBuffer[i].GetUID()];
					} else {
						instItem = itemPreloader.FastSpawn(Vector3.zero, Quaternion.identity).GetComponent<TankItem>();
					}
					instItem.DataSet(addItemBuffer[i]);
					ItemArray[instItem.GetUID()] = instItem;
					addItemBuffer.RemoveAt(i);
				}
			}

			if (lastRequestPlayerNameTime + 1f < Time.time) {
				NetOutgoingMessage outmsg = Client.CreateMessage();
				outmsg.Write((byte)ToServerPacketID.C_REQ_MINIMAP_DATA);
				if (myTank != null) {
					outmsg.Write(myTank.uid, MathUtils.MAX_UID_BIT);
				}
				Client.SendMessage(outmsg, NetDeliveryMethod.ReliableUnordered);
				lastRequestPlayerNameTime = Time.time;

				uint count = 0;
				List<uint> nameQueueSend = new List<uint>(5);
				while (0 < RequestPlayerNameQueue.Count && count < 5) {
					nameQueueSend.Add(RequestPlayerNameQueue.Dequeue());
					count++;
				}
				if (count > 0) {
					outmsg = Client.CreateMessage();
					outmsg.Write((byte)ToServerPacketID.C_REQ_PLAYERNICK);
					outmsg.Write(count);
					for (int i = 0; i < count; i++) {
						outmsg.Write(nameQueueSend[i], MathUtils.MAX_UID_BIT);
					}
					Client.SendMessage(outmsg, NetDeliveryMethod.ReliableUnordered);
				}
			}

			if (Ingame.activeInHierarchy &&
			    clientStat == ClientStat.LOGIN_SUCCESS)
			{
				GetInputAndSendItToServer();
			}

			foreach (TankPlayer2 tankPlayer in GameStatePlayer.Values) {
				if (tankPlayer != null) {
					if (GameStatePlayer.ContainsKey(tankPlayer.uid)) {
						tankPlayer.MoveUpdate();
					} else {
						destroyObject.Add(tankPlayer.uid);
					}
				}
			}
			foreach (uint key in destroyObject) {
				DeSpawnPlayer(key);
			}
			destroyObject.Clear();

			foreach (NetTransform bullet in BulletArray.Values) {
				if (!_isNetworkSkip) {
					bullet.UpdatePosition();
				}
				if (bullet.willBeDestroy) {
					destroyObject.Add(bullet.uid);
				}
			}
			foreach (uint key in destroyObject) {
				LeanPool.Despawn(BulletArray[key].gameObject, 2f);
				BulletArray.Remove(key);
			}
			destroyObject.Clear();
			if (myTank != null && isReloading && myTank.curAmmo > 0) {
				reloadBtn.interactable = true;
				isReloading = false;
			}
		}



	}

	void ReviveProcess(string stMsg) {
		if (stMsg != "DEAD") {
			OpenResultPopup(stMsg == "EXIT");
			return;
		}
		bool hasAD = GoogleMobileAdsDemoScript.AD_IsRewardBasedLoaded();
		int continueGold = BTMainUI.Instance.gamedata.data.gameSetting.GetData("CONTINUE_GOLD");
		bool isEnoughCoin = continueGold <= BTPlayerData.Intance.Coin;

		// 횟수 넘김으로 불가능한경우
		if (continueCount > 1) {
			OpenResultPopup(false);
			return;
		}

		// 돈 없고 동영상 없으면 불가능한경우
		if (isEnoughCoin == false && hasAD == false)
		{
			OpenResultPopup(false);
			return;
		}

		int btnType = -1;
		if (continueCount == 0) {
			if (hasAD) {
				btnType = 1;
			} else if (isEnoughCoin) {
				btnType = 2;
			}
		} else if (isEnoughCoin) {
			btnType = 2;
		}

		System.Action yesAction = null;
		if (btnType > 0) {
			if (btnType == 1) {
				yesAction = () => {
					GoogleMobileAdsDemoScript.OnRewardComplete = () => {
						GoogleMobileAdsDemoScript.OnRewardComplete = null;
						isResurrectionConnect = true;
						lastResurrectionData = new TankResurrectionData {
							curLEVEL = myTank.curLEVEL,
							curUpgradLevel_DMG = myTank.curUpgradLevel_DMG,
							curUpgradLevel_HP = myTank.curUpgradLevel_HP,
							curUpgradLevel_RELOAD = myTank.curUpgradLevel_RELOAD,
							tankDataIdx = myTank.tankDataIdx,
							skinIdx = myTank.curSkin
						};
						LateUpdaterLastOrder.AddAction(() => {
							SaveDataToServer();
							StartCoroutine(Connecting(isSingleGame));
						});

						continueKill += (int)myTank.killcount;
						continueCount++;
						PopupContinue.Close(true);
						lastPopup.Pop();
					};
					GoogleMobileAdsDemoScript.AD_ShowRewardBasedVideo();
				};
			} else {
				yesAction = () => {
					if (isResurrectionConnect) {
						return;
					}
					BTPlayerData.Intance.Coin -= continueGold;
					BTPlayerData.Save();
					SoundManager.Instance.PlaySFX(16, 1.0f);

					isResurrectionConnect = true;
					lastResurrectionData = new TankResurrectionData {
						curLEVEL = myTank.curLEVEL,
						curUpgradLevel_DMG = myTank.curUpgradLevel_DMG,
						curUpgradLevel_HP = myTank.curUpgradLevel_HP,
						curUpgradLevel_RELOAD = myTank.curUpgradLevel_RELOAD,
						tankDataIdx = myTank.tankDataIdx,
						skinIdx = myTank.curSkin
					};
					LateUpdaterLastOrder.AddAction(() => {
						SaveDataToServer();
						StartCoroutine(Connecting(isSingleGame));
					});

					continueKill += (int)myTank.killcount;
					continueCount++;
					PopupContinue.Close(true);
					lastPopup.Pop();
				};
			}
		} else {
			OpenResultPopup(false);
			return;
		}

		PopupContinue.transform.Find("root/center/continue_BG/yes_btn/ads_icon").gameObject.SetActive(btnType == 1);
		PopupContinue.transform.Find("root/center/continue_BG/yes_btn/gold_icon").gameObject.SetActive(btnType == 2);
		if (btnType == 1) {
			PopupContinue.mainText.text = LeanLocalization.GetTranslationText("CONTINUE_01");
		} else {
			PopupContinue.mainText.text = LeanLocalization.GetTranslationText("CONTINUE_02");
		}

		PopupContinue.gameObject.SetActive(true);
		PopupContinue.onYes = yesAction;
		PopupContinue.onClose = () => {
			GoogleMobileAdsDemoScript.OnRewardComplete = null;
			OpenResultPopup(false);
		};
		PopupContinue.onNo = () => {
			PopupContinue.Close(false);
			lastPopup.Pop();
		};
		lastPopup.Push(PopupContinue);
	}

	void DeadProcess(string stMsg) {
		MyLastRank = -1;
		string tankID = GameDataContainer.tankData[myTank.tankDataIdx].id;

        FirebaseAnalytics.LogEvent("gameEnd",
            new Parameter("tankId", TankDataTankID),
            new Parameter("tankLevel", (long)myTank.curLEVEL),
            new Parameter("playTime", (Time.time - gameStartTime)),
            new Parameter("countinueCount", (long)continueCount),
            new Parameter("killCount", (long)myTank.killcount),
			new Parameter("connection", isSingleGame?"offline":"online")
			);

		if (stMsg == "Connection timed out") {
			MasterServerManager.ResetServerList();
			OnNetworkFail();
		} else {
			ReviveProcess(stMsg);
		}

		isBossTime = false;
		clientStat = ClientStat.WAITING;

		List<uint> playerKeys = GameStatePlayer.Keys.ToList();
		foreach (uint key in playerKeys) {
			DeSpawnPlayer(key);
		}

		List<uint> itemKeys = ItemArray.Keys.ToList();
		foreach (uint key in itemKeys) {
			DeSpawnItem(key);
		}

		List<uint> bulletKeys = BulletArray.Keys.ToList();
		foreach (uint key in bulletKeys) {
			LeanPool.Despawn(BulletArray[key].gameObject, 0);
			BulletArray.Remove(key);
		}

		addItemBuffer.Clear();
		ItemArray.Clear();
		GameStatePlayer.Clear();
		PlayerNickName.Clear();

		reloadBtn.interactable = true;
		reloadSlider.fillAmount = 0;
		isReloading = false;

		UICommonNotification.ResetAllNotify();
	}

	void OpenResultPopup(bool isExit = false) {
		isResurrectionConnect = false;
		continueGoldCount = 0;
		continueAdCount = 0;
		if (isExit && continueCount == 0 && myTank.killcount == 0) {
			BTMainUI.Instance.ResultUpdate(continueKill + (int)myTank.killcount, 0);
		} else {
			BTMainUI.Instance.ResultUpdate(continueKill + (int)myTank.killcount, (int)myTank.curLEVEL);
		}
		continueCount = 0;

		continueKill = 0;

		myTank = null;
		GotoMainMenu();
		BTMainUI.Instance.OpenPopup(BTPOPUP.RESULT);
		BTMainUI.Instance.UserSet();
	}

	public void SaveDataToServer() {
	}

	void GotoMainMenu() {
		Loading.SetActive(false);
		Ingame.SetActive(false);
		SetGameVisual(false);
	}

	internal void InitReload() {
		reloadBtn.interactable = true;
		reloadSlider.fillAmount = 0;
		isReloading = true;
	}

	public void UpdateShape() {
	}


	void GetInputAndSendItToServer() {
		if (myTank == null) {
			return;
		}
		float andDegMove;
		bool fire;
		bool booster;

		float accel;
		float andDegRotate;
		bool isRotateCannon;


		if (myTank.InputProc(out andDegMove, out accel, out isRotateCannon, out andDegRotate, out fire, out booster, curControllerSetting)) {

			float tagAng = andDegMove + 180.0f;
			if (tagAng > 180.0f) {
				tagAng = tagAng - 360.0f;
			} else if (tagAng < -180.0f) {
				tagAng = tagAng + 360.0f;
			}

			if (lastSendMoveTime + 0.05f < Time.time) {
				NetOutgoingMessage outmsg = Client.CreateMessage();
				outmsg.Write((byte)ToServerPacketID.Polling);
				outmsg.Write(myTank.uid, MathUtils.MAX_UID_BIT);
				outmsg.WriteSignedSingle(tagAng / 180.0f, MathUtils.ANGLE_BIT);
				outmsg.WriteUnitSingle(accel, MathUtils.ANGLE_BIT);
				outmsg.Write(myTankInputSequence);
				Client.SendMessage(outmsg, NetDeliveryMethod.ReliableSequenced, MathUtils.POLLING_SEQUENCE);
				lastSendMoveTime = Time.time;
				myTankPendingInput.Add(new NetInput { serverTargetAngle = andDegMove, accel = accel, inputSequence = myTankInputSequence });
				myTankInputSequence += 1;
			}
			myTank.clientTargetAngle = andDegMove;
		}
		if (isRotateCannon) {
			float tagAng2 = andDegRotate + 180.0f;
			if (tagAng2 > 180.0f) {
				tagAng2 = tagAng2 - 360.0f;
			} else if (tagAng2 < -180.0f) {
				tagAng2 = tagAng2 + 360.0f;
			}

			NetOutgoingMessage outmsg = Client.CreateMessage();
			outmsg.Write((byte)ToServerPacketID.RotateCannon);
			outmsg.Write(myTank.uid, MathUtils.MAX_UID_BIT);
			outmsg.WriteSignedSingle(tagAng2 / 180.0f, MathUtils.ANGLE_BIT);
			Client.SendMessage(outmsg, NetDeliveryMethod.ReliableSequenced, MathUtils.POLLING_SEQUENCE);
			myTank.clientTurretTargetAngle = andDegRotate;
		}

		if (booster) {
			NetOutgoingMessage outmsg = Client.CreateMessage();
			outmsg.Write((byte)ToServerPacketID.BOOOSTER);
			outmsg.Write(myTank.uid, MathUtils.MAX_UID_BIT);
			Client.SendMessage(outmsg, NetDeliveryMethod.ReliableSequenced);
		}

		if (fire) {
			if (myTank.curAmmo == 1) {
				reloadBtn.interactable = false;
			}
			NetOutgoingMessage outmsg = Client.CreateMessage();
			outmsg.Write((byte)ToServerPacketID.FIRE);
			outmsg.Write(myTank.uid, MathUtils.MAX_UID_BIT);
			Client.SendMessage(outmsg, NetDeliveryMethod.ReliableSequenced);
		}
	}

	void CheckEscapeKey() {
		if (Input.GetKeyUp(KeyCode.Escape) && gameCam.activeInHierarchy) {
			if (isConnecting) {
				return;
			}
			if (clientStat == ClientStat.DISCONNECTED ||
			    clientStat == ClientStat.DISCONNECT_READY) {
				return;
			}
			bool isPop = true;
			if (0 < lastPopup.Count) {
				BTCommonPopup lp = lastPopup.Pop();
				if (null != lp && lp.Close(false) == false) {
					lastPopup.Push(lp);
				}
				isPop = (null == lp);
			}

			if (isPop) {
				OpenQuitPopup();
			}
		}
	}

	public void OnNetworkFail() {
		PopupNetworkfail.gameObject.SetActive(true);
		PopupNetworkfail.onYes = () => {
			PopupNetworkfail.Close(false);
			lastPopup.Pop();
			OpenResultPopup();
		};
		lastPopup.Push(PopupNetworkfail);
	}

	public void OpenQuitPopup() {
		if (clientStat == ClientStat.DISCONNECTED ||
			clientStat == ClientStat.DISCONNECT_READY)
		{
			return;
		}
		if (isConnecting) {
			return;
		}
		PopupExit.gameObject.SetActive(true);
		PopupExit.onYes = () => {
			bestScoreUpdated = (BTPlayerData.Intance.BestKill < myTank.killcount);
			if (bestScoreUpdated) {
				BTPlayerData.Intance.BestKill = (int)myTank.killcount;
				BTPlayerData.Save();
			}
			Client.Disconnect("EXIT");
			PopupExit.Close(false);
			lastPopup.Pop();
		};
		PopupExit.onNo = () => {
			PopupExit.Close(false);
			lastPopup.Pop();
		};
		lastPopup.Push(PopupExit);
	}

	void _FixedUpdate() {
		if (Client != null && isSingleGame && ServerManager.currentServer.currentGameRoom != null) {
			ServerManager.currentServer.currentGameRoom.UpdateUnityLoop();
		}
	}

	public void LateUpdate() {
		if (Client != null && isSingleGame) {
			Client.receiveCallback(null);
		}

		if (clientStat == ClientStat.LOGIN_SUCCESS ||
			clientStat == ClientStat.DISCONNECT_READY) {
			cameraFollow.CameraUpdate();

			foreach (TankPlayer2 tankPlayer in GameStatePlayer.Values) {
				if (tankPlayer != null) {
					if (GameStatePlayer.ContainsKey(tankPlayer.uid)) {
						tankPlayer.MoveLateUpdate();
					}
				}
			}

			if (lastItem != null && lastItemTime + lastItem.time <= Time.time) {
				lastItem = null;
			}
		}
	}

	public TankPlayer2 SpawnPlayer(int tankDataID) {
		GameObject tankObject = PrefabPreloader.preload_pooler["player"].FastSpawn(Vector3.zero, Quaternion.identity);

		TankPlayer2 t = tankObject.GetComponent<TankPlayer2>();
		t.initViewUI(PlayerGaugeUIRoot);
		return t;

	}

	public void DeSpawnItem(uint uid) {
		itemPreloader.FastDespawn(ItemArray[uid].gameObject);
		ItemArray.Remove(uid);
	}

	public void DeSpawnPlayer(uint uid) {
		PrefabPreloader.preload_pooler["player"].FastDespawn(GameStatePlayer[uid].gameObject);
		GameStatePlayer.Remove(uid);
	}
	bool appIsPause;

	public void OnApplicationPause(bool pause) {
		appIsPause = pause;
		if (isSingleGame) {
			ServerManager.ServerPause(pause);
		}
	}

	public void OnApplicationFocus(bool focus) {
		appIsPause = !focus;
	}

	public void OnApplicationQuit() {
		Debug.Log("OnApplicationQuit");

		ServerManager.ServerStop();

		ClientShutDown(string.Empty);
	}

	public void OnUpgrade(int idx) {
		if (myTank.GetUpgradePoint() > 0) {
			NetOutgoingMessage message = Client.CreateMessage();
			if (idx == 0) {
				message.Write((byte)ToServerPacketID.C_REQ_TANKUPGRADE_DMG);
				myTank.curUpgradLevel_DMG += 1;
			} else if (idx == 1) {
				message.Write((byte)ToServerPacketID.C_REQ_TANKUPGRADE_RELOAD);
				myTank.curUpgradLevel_RELOAD += 1;
			} else if (idx == 2) {
				message.Write((byte)ToServerPacketID.C_REQ_TANKUPGRADE_HP);
				myTank.curUpgradLevel_HP += 1;
			} else {
				return;
			}
			message.Write(myTank.uid);
			Client.SendMessage(message, NetDeliveryMethod.ReliableUnordered);

			UpdateUpgPoint();
		}
	}

	public void OnUpgradeInfo(uint uid, uint level, uint upg_dmg, uint upg_reload, uint upg_hp, bool isForce = false) {
		if (GameStatePlayer.ContainsKey(uid)) {
			TankPlayer2 player = GameStatePlayer[uid];

			player.SetLevel((int)level, isForce, isForce);
			player.curUpgradLevel_DMG = (int)upg_dmg;
			player.curUpgradLevel_RELOAD = (int)upg_reload;
			player.curUpgradLevel_HP = (int)upg_hp;

			if (player == myTank) {
				UpdateUpgPoint();
			}
		}
	}

	public void UpdateUpgPoint() {
	}

	public void SetGameVisual(bool isVisible) {
		if (BTMainUI.Instance) {
			if (!isVisible) {
				gameCam.SetActive(isVisible);
				gameCanvas.SetActive(isVisible);
				BTMainUI.Instance.CanvasObject.SetActive(true);
				BTMainUI.Instance.uiCamObject.SetActive(true);
			} else {
				BTMainUI.Instance.CanvasObject.SetActive(false);
				BTMainUI.Instance.uiCamObject.SetActive(false);
				gameCam.SetActive(isVisible);
				gameCanvas.SetActive(isVisible);
			}
		} else {
			Debug.LogError("MainUI.instance == null");
		}
	}


	public static void MainUIOpen() {
		BTMainUI.Instance.CanvasObject.SetActive(true);
		BTMainUI.Instance.uiCamObject.SetActive(true);
	}

	public GameObject GetItemEffectPrefab(ItemType iType) {
		if (iType == ItemType.health || iType == ItemType.health75) {
			return itemEffectPrefab[0];
		} else if (iType == ItemType.life) {
			return itemEffectPrefab[2];
		} else if (iType == ItemType.ammox2) {
			return itemEffectPrefab[3];
		} else if (iType == ItemType.speedxHalf) {
			return itemEffectPrefab[4];
		} else if (iType == ItemType.range) {
			return itemEffectPrefab[3];
		}
		return null;
	}

	public Sprite GetLevelIcon(int level) {
		if (level <= 0) {
			level = 1;
		}

		int bcount = rankIcons.Length;
		for (int i = 0; i < bcount; i++) {
			if (rankIcons[i].name == GameDataContainer.levelNewData[level - 1].iconName) {
				return rankIcons[i];
			}
		}
		return rankIcons[0];
	}
	void __OnGUI() {
		if (MasterServerManager.Instance != null) {
			int counter = 0;
			List<GameServerInfo> gsvrList = MasterServerManager.GetServerList();
			string str = string.Empty;
			foreach (GameServerInfo gs in gsvrList) {
				str = str + gs.ToString() + "\n";
			}
			GUI.TextArea(new Rect(25, 25, 300, 300), str);
		}
	}

	public static bool HasNoADItem() {
		return false;
	}

	[AOT.MonoPInvokeCallback(typeof(SendOrPostCallback))]
	void GotMessage(System.Object state) {
		if (Client == null) {
			return;
		}
		NetIncomingMessage msg;
		while ((msg = Client.ReadMessage()) != null) {
			switch (msg.MessageType) {
				case NetIncomingMessageType.ConnectionLatencyUpdated:
					break;
				case NetIncomingMessageType.StatusChanged:
					NetConnectionStatus status = (NetConnectionStatus)msg.ReadByte();
					string reason = msg.ReadString();
					ManagerLogger.getInstance().AddLogDebug("New status: " + status + " (" + reason + ")");
					if (status == NetConnectionStatus.Connected) {
						Loom.QueueOnMainThread(() => {
							PacketConnected();
						});
					} else {
						if (msg.SenderConnection.Status == NetConnectionStatus.Disconnected) {
							if (clientStat == ClientStat.LOGIN_SUCCESS || clientStat == ClientStat.DISCONNECT_READY) {
								clientStat = ClientStat.WAITING;
								ClientShutDown(reason);
								Loom.QueueOnMainThread(() => {
									DeadProcess(reason);
								});
							} else if (clientStat != ClientStat.WAITING) {
								ClientShutDown(reason);
							}
							return;
						}
					}
					break;
				case NetIncomingMessageType.Data:
					byte msgtype = msg.ReadByte();
					if (msgtype == (byte)ToClientPacketID.S_LOGIN) {
						PacketLogin(msg);
					} else {
						if ((int)clientStat >= (int)ClientStat.LOGIN_SUCCESS) {
							if (msgtype == (byte)ToClientPacketID.S_MyTankDIE && appIsPause) {
								Client.Disconnect("DEAD");
							} else {
								if (appIsPause == false && _isNetworkSkip == false) {
									NetBuffer data = new NetBuffer();
									data.Data = new byte[msg.Data.Length];
									Buffer.BlockCopy(msg.Data, 0, data.Data, 0, msg.Data.Length);
									data.Position = msg.Position;
									data.LengthBytes = msg.LengthBytes;
									float usingRemoteTimeOffset = msg.SenderConnection.RemoteTimeOffset;
									Loom.QueueOnMainThread(() => {
										PacketDataInGame(data, msgtype, usingRemoteTimeOffset);
									});
								}
							}
						}
					}
					break;
				case NetIncomingMessageType.WarningMessage:
					ManagerLogger.getInstance().AddLogDebug("warn (" + msg.ReadString() + ")");
					break;
				case NetIncomingMessageType.DebugMessage:
					ManagerLogger.getInstance().AddLogDebug("debug (" + msg.ReadString() + ")");
					break;
				default:
					ManagerLogger.getInstance().AddLogDebug(msg.ReadString() + " Strange message");
					break;
			}
			Client.Recycle(msg);
		}
	}

	void ClientShutDown(string stMsg) {
		Debug.LogError("ClientShutDown : " + stMsg);
		clientStat = ClientStat.WAITING;
		if (Client != null) {
			Debug.LogError("ClientShutDown");
			Client.UnregisterReceivedCallback(messageCallback);
			Client.Shutdown(stMsg);
			Client = null;
		}
	}

	void PacketConnected() {
		clientStat = ClientStat.CONNECTED;
		NetOutgoingMessage msg_sL = Client.CreateMessage();
		msg_sL.Write((byte)ToServerPacketID.C_LOGIN);

		msg_sL.Write(BTPlayerData.Intance.PlayerNickName);
		msg_sL.Write((byte)TankDataID);
		msg_sL.Write((byte)TankDataStartLevel);
		msg_sL.Write((byte)BTPlayerData.Intance.PlayerFlag);
		msg_sL.Write((byte)0);
		if (isResurrectionConnect && lastResurrectionData != null) {
			msg_sL.Write(isResurrectionConnect);
			msg_sL.WriteAllFields(lastResurrectionData);

			lastResurrectionData = null;
		} else {
			msg_sL.Write(false);
		}
		isResurrectionConnect = false;

		msg_sL.Write(SERVER_VERSION);

		Client.SendMessage(msg_sL, NetDeliveryMethod.ReliableOrdered);
	}

	void PacketLogin(NetIncomingMessage inc) {
		ManagerLogger.getInstance().AddLogServer(inc.ToString());
		ManagerLogger.getInstance().AddLogServer("Login!!");

		GameStatePlayer.Clear();

		readyMyUID = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
		PlayerNickName[readyMyUID] = BTPlayerData.Intance.PlayerNickName;
		ManagerLogger.getInstance().AddLogServer("readyMyUID " + readyMyUID);
		string mapJson = string.Empty;

		byte packetType = inc.ReadByte();
		if (packetType == (byte)ToClientPacketID.GameServerData) {
			TGDatacontainer dataContainer = new TGDatacontainer();
			List<LevelData2> getLevelData = new List<LevelData2>();
			List<ProjectileData> getProjectileData = new List<ProjectileData>();
			List<TankData> getTankData = new List<TankData>();
			List<ItemData> getItemData = new List<ItemData>();


			int gscount = inc.ReadInt32();
			for (int i = 0; i < gscount; i++) {
				dataContainer.gameSetting.SetData(inc.ReadString(), inc.ReadInt32());
			}

			gscount = inc.ReadInt32();
			for (int i = 0; i < gscount; i++) {
				LevelData2 ld = new LevelData2();
				inc.ReadAllFields(ld);
				getLevelData.Add(ld);
			}

			gscount = inc.ReadInt32();
			for (int i = 0; i < gscount; i++) {
				TankData td = new TankData();
				inc.ReadAllFields(td);
				getTankData.Add(td);
			}

			gscount = inc.ReadInt32();
			for (int i = 0; i < gscount; i++) {
				ItemData e = new ItemData();
				inc.ReadAllFields(e);
				getItemData.Add(e);
			}

			float shape = inc.ReadSingle();
			mapJson = inc.ReadString();
			shapeRadius = shape;
			dataContainer.levelNewData = getLevelData.ToArray();
			dataContainer.tankData = getTankData.ToArray();
			dataContainer.itemData = getItemData.ToArray();

			GameDataContainer = dataContainer;
			UpdateGameSetting();

			if (!isSingleGame) {
				Task.Factory.StartNew(() => {
					SaveGameDataC(dataContainer);
				});
			}
		}

		Loom.QueueOnMainThread(() => {
			MapDataBase mdb = JsonUtility.FromJson<MapDataBase>(mapJson);
			lastMapScene = mdb.sceneName;
			UnityEngine.SceneManagement.Scene tscene = SceneManager.GetSceneByName(lastMapScene);
			if (!tscene.isLoaded) {
				SceneManager.LoadScene(lastMapScene, LoadSceneMode.Additive);
				tscene = SceneManager.GetSceneByName(lastMapScene);
				StartCoroutine(WaitForSceneLoad(tscene));
			} else {
				SceneManager.SetActiveScene(tscene);
			}

			BTMainUI.Instance.FindSceneLight(tscene);
			if (BTMainUI.Instance.sceneLight) {
				BTMainUI.Instance.sceneLight.enabled = true;
			}
			gameStartTime = Time.time;
            FirebaseAnalytics.LogEvent("gameStart",
                new Parameter("tankId", TankDataTankID),
                new Parameter("tankLevel", (long)TankDataStartLevel),
                new Parameter("countinueCount", (long)continueCount),
				new Parameter("connection", isSingleGame?"offline":"online")
				);

			foreach (UITopRank playerRank in TotalPlayerRankList) {
				playerRank.Hide();
			}
		});

		clientStat = ClientStat.LOGIN_SUCCESS;
	}

	public IEnumerator WaitForSceneLoad(UnityEngine.SceneManagement.Scene scene) {
		while (scene.isLoaded != true) {
			yield return null;
		}
		Debug.Log("Setting active scene..");
		SceneManager.SetActiveScene(scene);
	}

	private void PacketDataInGame(NetBuffer inc, byte msgtype, float remoteTimeOffset) {
		if (msgtype == (byte)ToClientPacketID.S_POLLING) {
			myTankLastInputSequence = inc.ReadUInt64();

			int length = inc.ReadInt32();
			List<uint> updatedUIDList = new List<uint>();
			for (int i = 0; i < length; i++) {
				uint uid = inc.PeekUInt32(MathUtils.MAX_UID_BIT);
				byte[] headerPeek = inc.PeekBytes(3);
				int tankDataPeek = headerPeek[1] >> 1;
				updatedUIDList.Add(uid);
				bool isMyTank = readyMyUID == uid;
				if (GameStatePlayer.ContainsKey(uid)) {
					GameStatePlayer[uid].NetRead(ref inc, remoteTimeOffset, isMyTank);
					if (isMyTank) {
						Vector2 v = myTank.targetPosition / shapeRadius * 0.5f;
						v.x += 0.5f;
						v.y += 0.5f;
						MiniMapPlayerDot.anchorMin = v;
						MiniMapPlayerDot.anchorMax = v;
					} else if (PlayerNickName.ContainsKey(uid) && !string.IsNullOrEmpty(PlayerNickName[uid])) {
						GameStatePlayer[uid].NickName = PlayerNickName[uid];
						AddSnapData(GameStatePlayer[uid]);
					}

				} else {
					GameStatePlayer[uid] = SpawnPlayer(tankDataPeek);
					GameStatePlayer[uid].SetMyTank(isMyTank);

					GameStatePlayer[uid].NetRead(ref inc, remoteTimeOffset, isMyTank);
					GameStatePlayer[uid].SetEffect();
					GameStatePlayer[uid].thisTransform.position = GameStatePlayer[uid].targetPosition3D;
					GameStatePlayer[uid].SetLevel(GameStatePlayer[uid].curLEVEL, true);
					if (PlayerNickName.ContainsKey(uid)) {
						if (string.IsNullOrEmpty(PlayerNickName[uid])) {
							RequestPlayerNameQueue.Enqueue(uid);
						} else {
							GameStatePlayer[uid].NickName = PlayerNickName[uid];
							if (!isMyTank) {
								AddSnapData(GameStatePlayer[uid]);
							}
						}
					} else {
						GameStatePlayer[uid].NickName = "?";
						if (!RequestPlayerNameQueue.Contains(uid)) {
							RequestPlayerNameQueue.Enqueue(uid);
						}
					}

					if (isMyTank) {
						myTank = GameStatePlayer[uid];
						SetAmmo();

						GameStatePlayer[uid].NickName = BTPlayerData.Intance.PlayerNickName;
						Vector2 v = myTank.targetPosition / shapeRadius * 0.5f;
						v.x += 0.5f;
						v.y += 0.5f;
						MiniMapPlayerDot.anchorMin = v;
						MiniMapPlayerDot.anchorMax = v;
						UpdateUpgPoint();
						cameraFollow.target2 = myTank;
					}
				}
			}

			inc.ReadPadBits();
			List<uint> forDestroyList = new List<uint>();
			foreach (TankPlayer2 t in GameStatePlayer.Values) {
				if (updatedUIDList.Contains(t.uid) == false) {
					forDestroyList.Add(t.uid);
				}
			}
			foreach (uint k in forDestroyList) {
				DeSpawnPlayer(k);
			}

		} else if (msgtype == (byte)ToClientPacketID.S_DAMAGEINFO) {
			bool isMe = inc.ReadBoolean();
			uint value = inc.ReadUInt32();
			float x = inc.ReadSingle();
			float z = inc.ReadSingle();
			GameObject g = LeanPool.Spawn(damageTextPrefab);
			UIDamageText uidamagetext = g.GetComponent<UIDamageText>();
			uidamagetext.Init(isMe, value.ToString(), damageTextRoot, new Vector3(x, 0, z));
		} else if (msgtype == (byte)ToClientPacketID.S_BULLET) {
			uint commandType = inc.ReadUInt32(4);
			uint uid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
			float x = inc.ReadSingle();
			float y = inc.ReadSingle();
			float z = inc.ReadSingle();
			int bulletType = inc.ReadInt32(8);
			int ownerType = inc.ReadInt32(8);
			float angle = inc.ReadSignedSingle(MathUtils.ANGLE_BIT) * 180.0f;
			int level = inc.ReadInt32();

			Vector3 v = new Vector3(x, y, z);
			float distance = 0;
			if (myTank != null) {
				Vector3 myTankPos = new Vector3(myTank.thisTransform.position.x, 1, myTank.thisTransform.position.z);
				distance = Vector3.Distance(myTankPos, v);
			}

			if (BulletArray.ContainsKey(uid)) {
				if (commandType == NetTransform.REQ_CREATE) {

				} else if (commandType == NetTransform.REQ_DESTROY_BY_HIT_BULLET) {
					v.y = 0;
					RaycastHit hit;
					if (Physics.Raycast(v, Vector3.down, out hit, 2, (1 << LayerMask.NameToLayer("Floor")))) {
						v.y = hit.point.y + 0.01f;
					}
					if (distance < 30) {
						GameObject explosion = PrefabPreloader.preload_pooler["explosion"].FastSpawn(v, Quaternion.identity);
						explosion.transform.localScale = Vector3.one * GetExplosionScale(level);
					}
					BulletArray[uid].willBeDestroy = true;
				}
			} else {
				if (commandType == NetTransform.REQ_CREATE) {
					if (distance < 30 && ownerType >= 1 && ownerType <= bulletPrefab.Length) {
						GameObject bullet = LeanPool.Spawn(bulletPrefab[ownerType - 1], v, Quaternion.identity);
						BulletArray[uid] = bullet.GetComponent<NetTransform>();
						BulletArray[uid].uid = uid;
						BulletArray[uid].thisTransform.position = v;
						BulletArray[uid].NetRead(v, angle);
						bullet.GetComponent<TankBulletTail>().Setup(bulletType, level);
					}
				} else if (commandType == NetTransform.REQ_DESTROY_BY_HIT_BULLET) {
					if (distance < 30) {
						GameObject explosion = PrefabPreloader.preload_pooler["explosion"].FastSpawn(v, Quaternion.identity);
						explosion.transform.localScale = Vector3.one * GetExplosionScale(level);
					}
				} else if (commandType == NetTransform.REQ_DESTROY) {
					if (distance < 30) {
						GameObject explosion = PrefabPreloader.preload_pooler["explosion"].FastSpawn(v, Quaternion.identity);
						explosion.transform.localScale = Vector3.one * GetExplosionScale(level);
					}
				}
			}
		} else if (msgtype == (byte)ToClientPacketID.S_FIRE) {
			uint uid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
			if (GameStatePlayer.ContainsKey(uid)) {
				GameStatePlayer[uid].Fire();
			}
		} else if (msgtype == (byte)ToClientPacketID.S_ROTATE_CANNON) {
			myTank.curTargetAngle = inc.ReadSignedSingle(MathUtils.ANGLE_BIT) * 180.0f + 180;
		} else if (msgtype == (byte)ToClientPacketID.S_REMOVE_ITEM) {
			int removeCount = inc.ReadInt32();
			List<TankItem> itemList = ItemArray.Values.ToList();
			for (int i = 0; i < removeCount; i++) {
				int rid = inc.ReadInt32();
				foreach (TankItem ritem in itemList) {
					if (ritem.gridid == rid) {
						if (ItemArray.ContainsKey(ritem.GetUID())) {
							itemPreloader.FastDespawn(ritem.gameObject);
							ItemArray.Remove(ritem.GetUID());
						}
					}
				}
				addItemBuffer.RemoveAll(ritem => ritem.gridid == rid);
			}
		}
		else if (msgtype == (byte)ToClientPacketID.S_ADD_ITEM) {
			int addCount = inc.ReadInt32();

			for (int i = 0; i < addCount; i++) {
				addItemBuffer.Add(new AddItemData {
					uid = inc.ReadUInt32(),
					gridid = inc.ReadUInt32(),
					itemType = (ItemType)inc.ReadByte(),
					x = inc.ReadFloat(),
					y = inc.ReadFloat(),
					value = inc.ReadUInt32(11)
				});

			}

			addCount = inc.ReadInt32();
			for (int i = 0; i < addCount; i++) {
				uint itemUID = inc.ReadUInt32();
				if (ItemArray.ContainsKey(itemUID)) {
					itemPreloader.FastDespawn(ItemArray[itemUID].gameObject);
					ItemArray.Remove(itemUID);
				}
				addItemBuffer.RemoveAll(ritem => ritem.GetUID() == itemUID);
			}
		} else if (msgtype == (byte)ToClientPacketID.S_READY_INIT_ITEM) {
			int addCount = inc.ReadInt32();
			for (int i = 0; i < addCount; i++) {
				addItemBuffer.Add(new AddItemData {
					uid = inc.ReadUInt32(),
					gridid = inc.ReadUInt32(),
					itemType = (ItemType)inc.ReadByte(),
					x = inc.ReadFloat(),
					y = inc.ReadFloat(),
					value = inc.ReadUInt32(11)
				});

			}
		} else if (msgtype == (byte)ToClientPacketID.S_REQ_REMOVE_ITEM) {
			int removeCount = inc.ReadInt32();
			for (int i = 0; i < removeCount; i++) {
				uint itemUID = inc.ReadUInt32();
				if (ItemArray.ContainsKey(itemUID)) {
					itemPreloader.FastDespawn(ItemArray[itemUID].gameObject);
					ItemArray.Remove(itemUID);
				}
			}
		} else if (msgtype == (byte)ToClientPacketID.S_USE_ITEM) {
			int itemIdx = inc.ReadInt32(8);
			if (itemIdx < 0 || itemIdx >= GameDataContainer.itemData.Length) {
				return;
			}
			ItemData iData = GameDataContainer.itemData[itemIdx];
			lastItemTime = Time.time;
			ShowNotifyMessageSmall(iData.languageId, Color.white, 2f, NotificationType.LOCTEXT, 1f, 260);
			lastItem = iData;
		} else if (msgtype == (byte)ToClientPacketID.S_SYNCTIME) {
			float requestTime = inc.ReadFloat();
			float respondTime = inc.ReadFloat();
			debugCube.position = new Vector3(requestTime, respondTime, 0);
		} else if (msgtype == (byte)ToClientPacketID.S_REQ_PLAYERNICK) {
			uint psize = inc.ReadUInt32();
			for (uint i = uint.MinValue; i < psize; i++) {
				uint readuid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
				PlayerNickName[readuid] = inc.ReadString();
			}
		} else if (msgtype == (byte)ToClientPacketID.S_MINIMAP_DATA) {
			List<PlayerScoreData> totalUserbyScore = new List<PlayerScoreData>();
			int psize = inc.ReadInt32();
			int totalUser = 0;
			for (int i = 0; i < psize; i++) {
				uint uid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
				string nickName = inc.ReadString();
				uint kill = inc.ReadUInt32();
				int flagIdx = inc.ReadInt32(8);
				int level = 0;
				float posx = inc.ReadSignedSingle(8);
				float posy = inc.ReadSignedSingle(8);
				totalUser += 1;
				totalUserbyScore.Add(new PlayerScoreData { uid = uid, nickName = nickName, killCount = kill, flag_idx = flagIdx, level = level, position = new Vector2(posx, posy) });
			}

			int myRank = inc.ReadInt32();
			if (MyLastRank != myRank)
			{
				if (myTank && GameStatePlayer.ContainsKey(myTank.uid))
				{
					GameStatePlayer[myTank.uid].SetRankIcon(myRank);
				}
				MyLastRank = myRank;
			}

			psize = inc.ReadInt32();
			for (int i = 0; i < MAX_MINIMAP_ITEM_COUNT; i++) {
				if (i < psize) {
					float posx = inc.ReadSignedSingle(8);
					float posy = inc.ReadSignedSingle(8);
					MiniMapItemDot[i].gameObject.SetActive(true);
					MiniMapItemDot[i].anchorMin = new Vector2(posx + 0.5f, posy + 0.5f);
					MiniMapItemDot[i].anchorMax = MiniMapItemDot[i].anchorMin;
				} else {
					MiniMapItemDot[i].gameObject.SetActive(false);
				}
			}

			string rankList = string.Empty;
			int rankCount = 0;
			bool myTankListed = false;
			for (; rankCount < MAX_RANK_COUNT; rankCount++) {
				UITopRank rankUI = TotalPlayerRankList[rankCount];
				if (totalUser <= rankCount) {
					rankUI.Hide();
					continue;
				}

				bool isMe = false;
				if (myTank && totalUserbyScore[rankCount].uid == myTank.uid) {
					myTankListed = true;
					isMe = true;
				}

				Sprite flagSprite = null;

				if (totalUserbyScore[rankCount].flag_idx >= 0 && totalUserbyScore[rankCount].flag_idx < flagIcons.Length)
				{
					flagSprite = flagIcons[totalUserbyScore[rankCount].flag_idx];
				}
				else
				{
					flagSprite = flagIcons[0];
				}
				
				rankUI.SetRank(rankCount, (int)totalUserbyScore[rankCount].killCount, flagSprite, totalUserbyScore[rankCount].nickName, isMe);
				if (rankCount < 3) {
					if (GameStatePlayer.ContainsKey(totalUserbyScore[rankCount].uid)) {
						GameStatePlayer[totalUserbyScore[rankCount].uid].SetRankIcon(rankCount);
					}
					MiniMapTopPlayerDot[rankCount].gameObject.SetActive(true);
					totalUserbyScore[rankCount].position.x += 0.5f;
					totalUserbyScore[rankCount].position.y += 0.5f;
					MiniMapTopPlayerDot[rankCount].anchorMin = totalUserbyScore[rankCount].position;
					MiniMapTopPlayerDot[rankCount].anchorMax = totalUserbyScore[rankCount].position;
				} else if (GameStatePlayer.ContainsKey(totalUserbyScore[rankCount].uid)) {
					if (isMe)
					{
						GameStatePlayer[totalUserbyScore[rankCount].uid].SetRankIcon(rankCount);
					}
					else
					{
						GameStatePlayer[totalUserbyScore[rankCount].uid].ResetRankIcon();
					}
				}
			}
		} else if (msgtype == (byte)ToClientPacketID.S_TANKLEVEL) {
			uint uid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
			uint level = inc.ReadUInt32(8);
			uint upgdmg = inc.ReadUInt32(8);
			uint upgreload = inc.ReadUInt32(8);
			uint upghp = inc.ReadUInt32(8);
			uint upgsize = inc.ReadUInt32(8);
			uint upgspeed = inc.ReadUInt32(8);
			OnUpgradeInfo(uid, level, upgdmg, upgreload, upghp, true);
		} else if (msgtype == (byte)ToClientPacketID.S_REMOVE_UID) {
			int count = inc.ReadInt32();
			for (int i = 0; i < count; i++) {
				uint removeUID = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
				uint level = inc.ReadUInt32(8);
				uint upgdmg = inc.ReadUInt32(8);
				uint upgreload = inc.ReadUInt32(8);
				uint upghp = inc.ReadUInt32(8);
				uint upgsize = inc.ReadUInt32(8);
				uint upgspeed = inc.ReadUInt32(8);
				OnUpgradeInfo(removeUID, level, upgdmg, upgreload, upghp, false);
			}
		} else if (msgtype == (byte)ToClientPacketID.S_KILLINFO) {
			uint killcount = inc.ReadUInt32();
			uint addKillCount = inc.ReadUInt32();
			bool isBossKill = inc.ReadBoolean();
			if (myTank != null) {
				myTank.killcount = killcount;
				bestScoreUpdated = BTPlayerData.Intance.BestKill < killcount;
				if (bestScoreUpdated) {
					BTPlayerData.Intance.BestKill = (int)killcount;
					BTPlayerData.Save();
					SaveDataToServer();
				}
			}
		} else if (msgtype == (byte)ToClientPacketID.S_MyTankDIE) {
			uint killCount = inc.ReadUInt32();
			int level = inc.ReadInt32();
			string killerName = inc.ReadString();
			bestScoreUpdated = BTPlayerData.Intance.BestKill < killCount;
			if (bestScoreUpdated) {
				BTPlayerData.Intance.BestKill = (int)killCount;
				BTPlayerData.Save();
			}

			clientStat = ClientStat.DISCONNECT_READY;
			if (0 < lastPopup.Count)
			{
				BTCommonPopup lp = lastPopup.Pop();
				if (null != lp)
				{
					lp.Close(false);
				}
			}

			if (appIsPause)
			{
				Client.Disconnect("DEAD");
			}
			else {
				LeanTween.delayedCall(4f, () => {
					Client?.Disconnect("DEAD");
				});
			}
		} else if (msgtype == (byte)ToClientPacketID.S_BOSSTIME) {
			NoticeAnim.SetTrigger("action");
			isBossTime = true;
		} else if (msgtype == (byte)ToClientPacketID.S_BOSSTIMEEND) {
			isBossTime = false;
			MiniMapBossDot.gameObject.SetActive(false);
		} else if (msgtype == (byte)ToClientPacketID.S_BOSSLOCATE) {
			isBossTime = true;
			MiniMapBossDot.gameObject.SetActive(true);

			Vector2 bossSpot = Vector2.one;
			bossSpot.x = inc.ReadFloat();
			bossSpot.y = inc.ReadFloat();
			Vector2 bv = bossSpot / shapeRadius * 0.5f;
			bv.x += 0.5f;
			bv.y += 0.5f;
			MiniMapBossDot.anchorMin = bv;
			MiniMapBossDot.anchorMax = bv;
		} else if (msgtype == (byte)ToClientPacketID.S_CHAT) {
			string chatNickName = inc.ReadString();
			int chatmsgID = inc.ReadInt32();
			uint uid = inc.ReadUInt32();
		} else if (msgtype == (byte)ToClientPacketID.S_RemovePlayerInfo) {
			int removeSize = inc.ReadInt32();
			for (int i = 0; i < removeSize; i++) {
				uint uid = inc.ReadUInt32(MathUtils.MAX_UID_BIT);
				PlayerNickName.Remove(uid);
			}
		}
	}

	void AddSnapData(TankPlayer2 tankPlayer2) {
		if (isSingleGame) {
			return;
		}

		SaveDataBotPlayer bot = new SaveDataBotPlayer {
			nickname = tankPlayer2.nickname,
			flagidx = tankPlayer2.curFlag,
			skinid = tankPlayer2.curSkin,
			startHP = tankPlayer2.hp,
			startKillCount = (int)tankPlayer2.killcount,
			startLevel = tankPlayer2.curLEVEL,
			tankid = tankPlayer2.tankDataIdx,
			updatetime = DateTime.Now
		};
		lastestPlayerData[tankPlayer2.NickName] = bot;
		if (lastestPlayerDataSaveTime + 3.0f < Time.time) {
			List<SaveDataBotPlayer> getList = lastestPlayerData.Values.ToList();
			Task.Factory.StartNew(() => {
				try {
					SaveDataBotPlayerList saveList = new SaveDataBotPlayerList();
					if (getList.Count > 300) {
						getList.Sort((p1, p2) => p2.updatetime.CompareTo(p1.updatetime));
						getList.RemoveRange(300, getList.Count - 300);
					}
					saveList.total = getList.Count;
					saveList.botPlayerList = getList;

					BinaryFormatter fm = new BinaryFormatter();
					using (FileStream file = new FileStream(DATAPATH + "/ld", FileMode.Create)) {
						fm.Serialize(file, saveList);
					}
				} catch {
				}
			});
			lastestPlayerDataSaveTime = Time.time;
		}
	}

	public float GetExplosionScale(int level) {
		float maxLevel = 2f;
		float validScale = Mathf.Max(maxLevel - 1, 0);
		return (level - 1) / 49f * validScale + 1;
	}

	public static Dictionary<string, SaveDataBotPlayer> LoadSnapData() {
		Dictionary<string, SaveDataBotPlayer> saveInfo = new Dictionary<string, SaveDataBotPlayer>();

		try {
			SaveDataBotPlayerList loadData;
			BinaryFormatter fm = new BinaryFormatter();
			using (FileStream file = new FileStream(DATAPATH + "/ld", FileMode.Open)) {
				loadData = (SaveDataBotPlayerList)fm.Deserialize(file);
			}

			for (int i = 0; i < loadData.total; i++) {
				SaveDataBotPlayer bot = loadData.botPlayerList[i];
				saveInfo[bot.nickname] = bot;
			}
		} catch {
			saveInfo = new Dictionary<string, SaveDataBotPlayer>();
		}
		return saveInfo;
	}

	void SaveGameDataC(TGDatacontainer gd) {
		try {
			BinaryFormatter fm = new BinaryFormatter();
			using (FileStream file = new FileStream(DATAPATH + "/lgd", FileMode.Create)) {
				fm.Serialize(file, gd);
			}
		} catch {
		}
	}

	void UpdateGameSetting() {
		UPGRADE_DAMAGE = GameDataContainer.gameSetting.GetData("UPGRADE_DAMAGE");
		DASH_TOTAL = GameDataContainer.gameSetting.GetData("DASH_TOTAL");
		DASH_TOTAL_DOWN = GameDataContainer.gameSetting.GetData("DASH_TOTAL_DOWN");
		DASH_TIME = GameDataContainer.gameSetting.GetData("DASH_TIME");
		DASH_RECOVER = GameDataContainer.gameSetting.GetData("DASH_RECOVER");
		DASH_SPEED = GameDataContainer.gameSetting.GetData("DASH_SPEED");
		DASH_SPEED_DOWN = GameDataContainer.gameSetting.GetData("DASH_SPEED_DOWN");
		UPGRADE_RELOAD = GameDataContainer.gameSetting.GetData("UPGRADE_RELOAD");
		LEVELUP_REPAIR = GameDataContainer.gameSetting.GetData("LEVELUP_REPAIR");
		UPGRADE_HP = GameDataContainer.gameSetting.GetData("UPGRADE_HP");
		TANK_SIZE_MAX = GameDataContainer.gameSetting.GetData("TANK_SIZE_MAX");
	}
}
