/*
 * Runs an options panel that slides in from above the screen, loads pen mode, rotation and the
 * hanteiLevel slider from Config into its controls, and writes them back when OK is pushed. Create
 * instantiates the prefab, attaches and layers it, and calls Initialize. Open and Close run iTween
 * moves and a fade, and m_Status lets Open start only from Closed and Close only from Opened. When
 * the closing move ends, onClosed fires onClosedDel, hides the object and destroys it. The panel
 * can also reset every bModeCleared entry after a Yes/No confirmation, and it restores Google Play
 * purchases in a coroutine that waits first for billing to initialize and then for an inventory
 * query.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class OptionPanel : MonoBehaviour
{
	public enum eStatus
	{
		Opening,
		Opened,
		Closing,
		Closed,
		OKDidPush,
		CancelDidPush,
		OtherDidPush,
	}

	/// <summary>
	/// Calls to Open or Close made while a move is still running find Opening or Closing here and
	/// are ignored.
	/// </summary>
	private eStatus m_Status = eStatus.Closed;

	public UISlider hanteiLevelSlider;

	public UICheckbox penModeCheckbox;
	public UICheckbox shitagakiCheckbox;
	public UICheckbox rotateCheckbox;

	private Vector3 m_OrgPos;
	private MaterialColorSet m_FadeColorSet;
	private bool m_bDestroyAtClose;
	private bool m_bInitialized = false;
	private UIPanel m_ParentPanel;

	private bool m_bRequestEnd;
	/// <summary>
	/// These handlers are kept in fields so the coroutine can remove the same delegate instances
	/// from the GoogleIABManager events after the query ends.
	/// </summary>
	private System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> m_QuerySuccessEvent;
	private System.Action<string> m_QueryFailedEvent;

	public delegate void OnClosed();
	private OptionPanel.OnClosed m_OnClosed = null;
	public OptionPanel.OnClosed onClosedDel
	{
		get { return this.m_OnClosed; }
		set { this.m_OnClosed = value; }
	}

	/// <summary>
	/// Loads the prefab by name from the GUI resource group and hands it to the GameObject
	/// overload.
	/// </summary>
	public static OptionPanel Create(UIPanel p_ParentPanel, string p_PrefabName)
	{
		GameObject win_prefab = ResourceManager.PrefabLoad(p_PrefabName, ResourceManager.eGroup.GUI);
		return Create(p_ParentPanel, win_prefab);
	}

	public static OptionPanel Create(UIPanel p_ParentPanel, GameObject p_Prefab)
	{
		GameObject win_obj = (GameObject)GameObject.Instantiate(p_Prefab);

		if (p_ParentPanel != null)
		{
            GameUtils.AttachChild(p_ParentPanel.gameObject, win_obj);
		}

		// The local offset is applied only after AttachChild, so it is relative to the parent
		// panel when one is given.
		win_obj.transform.localPosition = new Vector3(0.0f, 0.0f, -11.0f);
		OptionPanel dialog = win_obj.GetComponent<OptionPanel>();
		if (dialog == null)
		{
			dialog = win_obj.AddComponent<OptionPanel>();
		}

		dialog.m_ParentPanel = p_ParentPanel;

		if (p_ParentPanel != null)
		{
			GameUtils.LayerSet(win_obj, p_ParentPanel.gameObject.layer);
		}
		// Awake leaves the object inactive, so Start will not run until Open activates it; calling
		// Initialize here fills the controls at once, and m_bInitialized keeps the later Start
		// call from doing it again.
		dialog.Initialize();

		return dialog;
	}

    private static string eTAG = "OptionPanel";

	private void Initialize()
	{
		if (this.m_bInitialized)
		{
			return;
		}

		// Set on every initialization, so each panel made through Create is destroyed once its
		// close move ends.
		this.m_bDestroyAtClose = true;
		m_Status = eStatus.Closed;
		this.penModeCheckbox.isChecked = Config.BoolGet(Config.eProperty.bPenMode);
		this.rotateCheckbox.isChecked = !Config.BoolGet(Config.eProperty.bDisableRotate);
		// The float cast avoids integer division when the stored level is turned into a slider
		// fraction. For example, with numberOfSteps 5 and level 2, 2 / 4 gives 0.5.
		this.hanteiLevelSlider.sliderValue = (float)Config.IntGet(Config.eProperty.nHanteiLevel) / (this.hanteiLevelSlider.numberOfSteps - 1);
		this.m_bInitialized = true;
	}

	//-----------
	// 開く
	//-----------
	public void Open()
	{
		if (this.m_Status == eStatus.Closed)
		{
			this.gameObject.SetActive(true);
			this.m_FadeColorSet.FadeOut_Start(new Color(0.0f, 0.0f, 0.0f, 0.25f), 0.5f);
			Vector3 start_pos = this.m_OrgPos;
			// MoveFrom jumps to a point one screen height above m_OrgPos and eases back to the
			// current local position over 0.5 seconds.
			start_pos.y += Screen.height;

			this.m_Status = eStatus.Opening;
			// iTween calls onOpened by name on this object when the move finishes, so renaming
			// that method would leave the status stuck at Opening.
			iTween.MoveFrom(this.gameObject, iTween.Hash(
				"position", start_pos,
				"islocal", true,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutCubic,
				"looptype", iTween.LoopType.none,
				"oncomplete", "onOpened",
				"oncompletetarget", this.gameObject
				));
		}
	}

	//-----------
	// 開き終わった
	//-----------
	private void onOpened()
	{
		this.m_Status = eStatus.Opened;
	}

	//-----------
	// 閉じる
	//-----------
	public void Close()
	{
		if (this.m_Status == eStatus.Opened)
		{
			this.m_FadeColorSet.FadeIn_Start(new Color(0.0f, 0.0f, 0.0f, 0.25f), 0.5f);
			Vector3 cls_pos = this.m_OrgPos;
			cls_pos.y += Screen.height;

			this.m_Status = eStatus.Closing;
			// The panel moves back up one screen height; iTween then calls onClosed by name when
			// the move finishes.
			iTween.MoveTo(this.gameObject, iTween.Hash(
				"position", cls_pos,
				"islocal", true,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeInCubic,
				"looptype", iTween.LoopType.none,
				"oncomplete", "onClosed",
				"oncompletetarget", this.gameObject
				));
		}

	}

	//------------
	// 閉じ終わった
	//------------
	private void onClosed()
	{
		// The callback runs before the object is deactivated and destroyed, so a listener can
		// still reach it.
		this.m_Status = eStatus.Closed;

		if (m_OnClosed != null)
			m_OnClosed();

		this.gameObject.SetActive(false);

		if (this.m_bDestroyAtClose)
		{
			Destroy(gameObject);
		}
	}

	//======================================
	// Unity Framworks
	//======================================
	void Awake()
	{
		// The rest position is read before anything moves the panel, and both slide animations are
		// measured from it.
		this.m_OrgPos = this.gameObject.transform.localPosition;

		Transform fade_trans = GameUtils.FindTransform("Fade", this.gameObject.transform);
		if (fade_trans != null)
		{
			this.m_FadeColorSet = fade_trans.gameObject.GetComponent<MaterialColorSet>();
			this.m_FadeColorSet.color = Color.clear;
			this.m_FadeColorSet.Apply();
		}


		// The panel starts hidden and is shown only by Open.
		this.gameObject.SetActive(false);
		this.m_Status = eStatus.Closed;
	}

	// Use this for initialization
	void Start()
	{
		Initialize();
	}

	// Update is called once per frame
	void Update()
	{

	}

    //=============================
	void onSliderDidChange(float p_Value)
	{
        Debug.Log("onSliderDidChange " + p_Value);
	}

	void onOKButtonDidPush()
	{
        Debug.Log("onOKButtonDidPush");

        Config.Set(Config.eProperty.bPenMode, this.penModeCheckbox.isChecked);
        Config.Set(Config.eProperty.bDisableRotate, !this.rotateCheckbox.isChecked);
        // This reverses the Initialize mapping and truncates toward zero. For example, a slider
        // value of 0.5 with 5 steps gives (int)(0.5 * 4) = 2.
        Config.Set(Config.eProperty.nHanteiLevel, (((int)(this.hanteiLevelSlider.sliderValue * (this.hanteiLevelSlider.numberOfSteps - 1)))));
        // The settings are written out before the panel starts closing.
        Config.Flush();
        Close();
    }
    //=============================
    void onPenCheckDidChange(bool p_Checked)
    {
        Debug.Log("onPenCheckDidChange " + p_Checked);

        
    }
    //=============================
    void onShitagakiCheckDidChange(bool p_Checked)
    {
        Debug.Log("onShitagakiCheckDidChange " + p_Checked);
    }

    void onCrownClearButtonDidPush()
    {
        Debug.Log("onCrownClearButtonDidPush");

		// The confirmation dialog uses a fixed z of -20 under the parent panel.
		UIDialog dialog = UIDialog.Create(
			this.m_ParentPanel,
			-20.0f,
			def.c_PrefabPath + "DialogAlert",
			UIDialog.eType.YesNo,
			ResourceManager.StringGet("DLG_TITLE_KAKUNIN"),
			ResourceManager.StringGet("DLG_CROWN_CLEAR_CONFIRM"),
			delegate (UIDialog p_Sender, UIDialog.eStatus p_Status)
			{
				// Only OK clears anything. For any other status this handler does nothing and
				// leaves the dialog to its own handling.
				if (p_Status == UIDialog.eStatus.OKDidPush)
				{
					//クラウンフリーフルクリア
					for (int n = 0; n < ModeTable.ModeNumGet(); n++)
					{
						JsonData mode = null;
						mode = ModeTable.TableGet(n);
						if (mode != null)
						{
							// Easy = 0, Normal, Difficult, NUM
							for (int difNo = 0; difNo < (int)def.eDifficulty.NUM; difNo++)
							{
								{
									for (int lvNo = 0; lvNo < mode["MENU"].Count; lvNo++)
									{
										def.eDifficulty difficulty = (def.eDifficulty)difNo;
										// The key joins the mode NAME, the menu entry's PROP_KEY
										// and the difficulty name. For example, NAME "A", PROP_KEY
										// "L1" and Easy give "A_L1_Easy".
										string strClearKey = (string)mode["NAME"] + "_" + (string)mode["MENU"][lvNo]["PROP_KEY"] + "_" + difficulty.ToString();
										Config.Set(Config.eProperty.bModeCleared, strClearKey, 0);
									}
								}
							}
						}
					}

					// The drill list is redrawn only when a title scene instance exists.
					if (SceneTitle.instance != null)
					{
						SceneTitle.instance.drillRedraw();
					}
					
					p_Sender.Close();
				}
			});
		dialog.Open();
        
    }

    void onRestorePurchaseButtonDidPush()
    {
        Debug.Log("onRestorePurchaseButtonDidPush");

		Purchase_Restore();
	}

	// 購入の復元
	private void Purchase_Restore()
	{
		TADebug.Log(eTAG, "Purchase_Restore");

		// The coroutine is started by its method name, so renaming Purchase_Restore_Exec would
		// stop it from running.
		StartCoroutine("Purchase_Restore_Exec");

	}
	private IEnumerator Purchase_Restore_Exec()
	{
		string a_PublicKey = ResourceManager.StringGet("IAB_PUBLIC_KEY");

		GoogleIAB.init(a_PublicKey);

		// Billingの初期化を待つ
		while (And_IABEventListener.isInitialized == false)
		{
			yield return 0;
		}

		bool canMakePayments = And_IABEventListener.isBillingSupport;
		TADebug.Log(eTAG, "IABEventListener canMakePayments: " + canMakePayments);

		// Every result dialog is placed two units below this panel's z.
		float a_Z = this.gameObject.transform.localPosition.z - 2.0f;

		// 支払いができない環境
		if (!canMakePayments)
		{
			UIDialog dialog = UIDialog.Create(
				this.m_ParentPanel,
				a_Z,
				def.c_PrefabPath + "DialogAlert",
				UIDialog.eType.Alert,
				ResourceManager.StringGet("DLG_TITLE_KAKUNIN"),
				ResourceManager.StringGet("DLG_PAYMENT_CANNOT_USE_GOOGLEPLAY"),
				delegate (UIDialog p_Sender, UIDialog.eStatus p_Status)
				{
					if (p_Status == UIDialog.eStatus.OKDidPush)
					{
						p_Sender.Close();
					}
				});
			dialog.Open();
			yield break;
		}

		Loading.ActiveHalf();

		// The flag is cleared before the handlers are subscribed, because either handler sets it
		// to end the wait below.
		m_bRequestEnd = false;

		// 未消費アイテムのクエリ
		List<GooglePurchase> a_Purchases = null;
		m_QuerySuccessEvent = new System.Action<List<GooglePurchase>, List<GoogleSkuInfo>>((purchases, skus) => {

			TADebug.Log(eTAG, "queryInvent purchases Count=" + purchases.Count);
			// Only the success handler assigns a list. If the failure handler fires instead,
			// a_Purchases stays null, and the branch below uses that to detect failure.
			a_Purchases = purchases;
			m_bRequestEnd = true;
		});
		GoogleIABManager.queryInventorySucceededEvent += m_QuerySuccessEvent;

		m_QueryFailedEvent = new System.Action<string>((string error) => {
			TADebug.LogError(eTAG, "queryInventoryFailed " + error);
			m_bRequestEnd = true;
		});
		GoogleIABManager.queryInventoryFailedEvent += m_QueryFailedEvent;

		// 確認するアイテムのリスト作成
		string[] a_ProductIdentifiers = new string[def.c_ProductId.Length];
		int index = 0;
		foreach (string pid in def.c_ProductId)
		{

			a_ProductIdentifiers[index] = pid;
			index++;
		}

		// 表示
		for (int i = 0; i < a_ProductIdentifiers.Length; i++)
		{
			TADebug.Log(eTAG, "Query Identifier[" + i + "] = " + a_ProductIdentifiers[i]);
		}

		GoogleIAB.queryInventory(a_ProductIdentifiers);

		// This waits frame by frame until either handler has fired.
		while (m_bRequestEnd == false)
		{
			yield return 0;
		}

		// The loading display is hidden before any result dialog appears, including the failure
		// one.
		Loading.Deactive();

		// The handlers are removed so that a later restore run does not stack a second
		// subscription.
		GoogleIABManager.queryInventorySucceededEvent -= m_QuerySuccessEvent;
		GoogleIABManager.queryInventoryFailedEvent -= m_QueryFailedEvent;

		// クエリに失敗した時
		if(a_Purchases == null)
		{
			UIDialog dialog = UIDialog.Create(
				this.m_ParentPanel,
				a_Z,
				def.c_PrefabPath + "DialogAlert",
				UIDialog.eType.Alert,
				ResourceManager.StringGet("DLG_TITLE_KAKUNIN"),
				ResourceManager.StringGet("DLG_PAYMENT_FAILED"),
				delegate (UIDialog p_Sender, UIDialog.eStatus p_Status)
				{
					if (p_Status == UIDialog.eStatus.OKDidPush)
					{
						p_Sender.Close();
					}
				});
			dialog.Open();
			yield break;
		}

		// A successful query with no purchases gets its own message and skips the restore.
		if (a_Purchases.Count == 0)
		{
			UIDialog dialog = UIDialog.Create(
				this.m_ParentPanel,
				a_Z,
				def.c_PrefabPath + "DialogAlert",
				UIDialog.eType.Alert,
				ResourceManager.StringGet("DLG_TITLE_KAKUNIN"),
				ResourceManager.StringGet("DLG_PAYMENT_NO_RESTORE"),
				delegate (UIDialog p_Sender, UIDialog.eStatus p_Status)
				{
					if (p_Status == UIDialog.eStatus.OKDidPush)
					{
						p_Sender.Close();
					}
				});
			dialog.Open();
			yield break;
		}

		// Each returned purchase is checked against the known product ids. A match in Purchased
		// state sets bPurchased at the index from productIndexGet and asks the title scene to
		// redraw mode selection, once for each match.
		foreach (GooglePurchase pr in a_Purchases)
		{
			TADebug.Log(eTAG, "purchases = " + pr.productId + ", PurcahseState=" + pr.purchaseState );
			foreach (string pid in def.c_ProductId)
			{
				// 購入していて、まだ未消費の場合
				if (pid.Equals(pr.productId) &&
					pr.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					// 購入成功
					int a_nMode = def.productIndexGet(pid);
					Config.Set(Config.eProperty.bPurchased, a_nMode, true);
					
					SceneTitle.instance.Event(SceneTitle.eEvent.SelectModeRedraw);
				}
			}
		}

		// Config is written once after the loop. The restored dialog below appears whenever the
		// list is non-empty, even if no entry matched.
		Config.Flush();

		{
			UIDialog dialog = UIDialog.Create(
				this.m_ParentPanel,
				a_Z,
				def.c_PrefabPath + "DialogAlert",
				UIDialog.eType.Alert,
				ResourceManager.StringGet("DLG_TITLE_KAKUNIN"),
				ResourceManager.StringGet("DLG_PAYMENT_RESTORED"),
				delegate (UIDialog p_Sender, UIDialog.eStatus p_Status)
				{
					if (p_Status == UIDialog.eStatus.OKDidPush)
					{
						p_Sender.Close();
					}
				});
			dialog.Open();
		}

		yield break;

	}

}
