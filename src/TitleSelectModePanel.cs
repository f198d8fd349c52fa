/*
 * Mode select panel with paid content. PurchaseCheck writes each button's mode table number into
 * its GeneralData, then shows, hides or marks the button with a yen sign according to the stored
 * purchase flags. Pressing an owned or free mode, or any mode in the editor or demo mode, opens
 * the difficulty panel. Pressing an unowned mode starts the Purchase_Exec coroutine, which queries
 * the store for that one product, asks the player to confirm, and waits on m_bRequestEnd while
 * Purchase_Start's callbacks record the purchase or show an error. The store callbacks are kept in
 * fields so Purchase_EventClear can detach them before the next attempt.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class TitleSelectModePanel : MonoBehaviour
{
	public SceneTitle sceneTitle;
	public UIGrid grid;
	private UIPanel m_Panel;
	private Vector3 m_OrgPos;
	private bool m_bOpened;
	private bool m_bCancel;
	private SceneTitle.eEvent m_NextEvent;
	private int m_NextMode;

	private static string eTAG = "TitleSelectModePanel";
	
	/// <summary>
	/// Store and dialog callbacks set this to release the coroutine's wait loops; it is reset
	/// before each wait.
	/// </summary>
	private bool m_bRequestEnd;
	
	private System.Action<System.Collections.Generic.List<GooglePurchase>, System.Collections.Generic.List<GoogleSkuInfo>> m_QuerySuccessEvent;
	private System.Action<string> m_QueryFailedEvent;
	private System.Action<GooglePurchase> m_PurchaseCompleteEvent;
	private System.Action<string> m_PurchaseFailedEvent;
	/// <summary>
	/// Shared OK handler for the generic purchase failure dialog; it releases the final wait in
	/// Purchase_Exec.
	/// </summary>
	private UIDialog.OnStatusChanged m_PurchaseFailedDialogEvent;

	/**
	 *	@brief	起動処理
	**/
	void Start()
	{
		m_bOpened = false;
		
		m_Panel = GetComponent<UIPanel>();
		
		//	購入チェックする
		PurchaseCheck();
	}
	
	/**
	 *	@brief	実行文
	**/
	void Update()
	{
	}

	public void Open()
	{
		m_OrgPos = transform.localPosition;
		gameObject.SetActive(true);
		m_bCancel = false;
		iTween.MoveFrom(gameObject, iTween.Hash("islocal", true, "y", m_OrgPos.y - 768f, "time", 1f, "easetype", iTween.EaseType.easeOutQuart, "looptype", iTween.LoopType.none, "oncomplete", "onOpened", "oncompletetarget", gameObject));
	}
	public void Close()
	{
		m_bOpened = false;
		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "y", m_OrgPos.y - 768f - 100f, "time", 0.75f, "easetype", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "oncomplete", "onClosed", "oncompletetarget", gameObject));
	}

	void onOpened()
	{
		m_bOpened = true;
	}
	
	void onClosed()
	{
		// As in the other panels, the follow-up event goes out after SelectModeClosed, with
		// m_NextMode as its argument; after Return, m_NextMode still holds the last pressed table
		// number.
		sceneTitle.Event(SceneTitle.eEvent.SelectModeClosed);
		sceneTitle.Event(m_NextEvent, m_NextMode);
		gameObject.SetActive(false);
		gameObject.transform.localPosition = m_OrgPos;
	}

	void onReturnButtonDidPush()
	{
		m_bCancel = true;
		m_NextEvent = SceneTitle.eEvent.MenuOpen;
		sceneTitle.Event(SceneTitle.eEvent.SelectModeClose);
	}

	void onModeButtonDidPush( GameObject sender )
	{
		Debug.Log ("onModeButtonDidPush");
		GeneralData gd = sender.GetComponent<GeneralData>();

		// Buttons without GeneralData carry no table number and are ignored.
		if( gd == null ) {
			return;	// 防衛処理
		}
		if (m_bOpened) {
			//	ボタンに埋め込んだModeTableNoを取出す
			int tbl_no = gd.intValue;
			m_NextMode = tbl_no;
			JsonData tbl_data = ModeTable.TableGet(tbl_no);
			
			bool isEnable = true;
			
			{
				// An empty PURCHASE_CODE_ANDROID marks a free mode and leaves isEnable true.
				string prod_code = ProductID_FromModeTable(tbl_no);
				if (!string.IsNullOrEmpty(prod_code)) {
					int prod_index = GameDefinitions.productIndexGet(prod_code);
					isEnable = Config.BoolGet(Config.eProperty.bPurchased, prod_index);
				}
			}
			
			//	ドリル選択へ、
			GameDefinitions.eMode mode = GameUtils.EnumGet<GameDefinitions.eMode>((string)tbl_data["RECON_MODE"]);	// 該当なしの場合はエラーになる
			// The mode and table number are stored before the purchase gate, so they are set even
			// when a purchase flow starts instead.
			ScenePlay.mode = mode;
			ScenePlay.modeTableNo = tbl_no;
			
			if( isEnable || Application.isEditor || GameDefinitions.c_bDemoMode == true ) {
				m_NextEvent = SceneTitle.eEvent.SelectDifOpen;
				sceneTitle.Event(SceneTitle.eEvent.SelectModeClose);
			} else {
				//	GooglePlayを起動し、ストア情報を取得する
				Purchase_Init( tbl_no );
			}
		}
	}

	public void PurchaseCheck()
	{
		// The third argument hides a button entirely while its product is unowned; otherwise the
		// button stays visible with a yen marker. Here only table numbers 3 and 5 are hidden that
		// way.
		YenVisible("ScrollPanel/Grid/00AlphabetLButton", 0, false);
		YenVisible("ScrollPanel/Grid/01AlphabetSButton", 1, false);
		YenVisible("ScrollPanel/Grid/02AlphabetLA1Button", 2, false);
		YenVisible("ScrollPanel/Grid/03AlphabetSA1Button", 3, true);
		YenVisible("ScrollPanel/Grid/04AlphabetLA2Button", 4, false);
		YenVisible("ScrollPanel/Grid/05AlphabetSA2Button", 5, true);
		RefreshList();
	}

	private void YenVisible( string buttonObjectName, int modeTableNo, bool invisibleWhenNotPurchase)
	{
		// A path that finds no object is skipped without error.
		Transform buttonObject = transform.Find(buttonObjectName);
		if(buttonObject != null) {
			GeneralData gd = buttonObject.gameObject.GetComponent<GeneralData>();
			if (gd != null) {
				gd.intValue = modeTableNo;
			}
			string productId = ProductID_FromModeTable(modeTableNo);
			bool isEnable = true;
			// Free modes (no product id) and ids absent from c_ProductId both count as owned.
			if (string.IsNullOrEmpty(productId)) {
			} else {
				int prod_index = GameDefinitions.productIndexGet(productId);
				if(prod_index != -1) {
					isEnable = Config.BoolGet(Config.eProperty.bPurchased, prod_index);
					if( !isEnable && invisibleWhenNotPurchase ) {
						buttonObject.gameObject.SetActive(false);
						return;
					}
				}
			}
			
			//	常に表示する
			buttonObject.gameObject.SetActive(true);
			
			// For an owned mode the yen marker is hidden and the sibling Label moves to x 0; for
			// an unowned mode the marker shows and the Label moves to x 30.
			Transform yenTransform = buttonObject.FindChild("yen");
			if (yenTransform != null) {
				if (isEnable) {
					yenTransform.gameObject.SetActive(false);
					yenTransform = GameUtils.FindTransform( "Label", yenTransform.parent );
					GameUtils.SetTransformX( ref yenTransform, 0.0f );
				} else {
					yenTransform.gameObject.SetActive(true);
					yenTransform = GameUtils.FindTransform( "Label", yenTransform.parent );
					GameUtils.SetTransformX( ref yenTransform, 30.0f );
				}
			}
			UIButtonLongpress longpressButton = buttonObject.gameObject.GetComponent<UIButtonLongpress>();
			if (longpressButton != null) {
				longpressButton.enableLongpress = !isEnable;
			}
		}
	}
	
	private void RefreshList()
	{
		// Needed after buttons are shown or hidden so that the grid lays out only the active ones.
		grid.Reposition();
	}
	
	/**
	 *	@brief	モードテーブルからプロダクトIDを取得する
	**/
	private string ProductID_FromModeTable( int p_nModeTableNo )
	{
		JsonData tbl_data = ModeTable.TableGet( p_nModeTableNo );
		// Only the Android code is read, so this one key decides both the lock state and the
		// product that is queried.
		string pur = (string)tbl_data["PURCHASE_CODE_ANDROID"];	//	現在はGooglePlay固定
		return pur;
	}
	
	/**
	 *	@brief	購入処理の開始
	**/
	private void Purchase_Init( int p_nMode )
	{
		// Started by name with the table number as its single argument; it runs across frames
		// through yield.
		StartCoroutine("Purchase_Exec", p_nMode);
	}
	
	/**
	 *		event-連結解除，解消
	**/
	private void Purchase_EventClear()
	{
		// Each handler field is detached only if it is set and is then cleared, so a second call
		// does nothing.
		if (m_QuerySuccessEvent != null) {
			GoogleIABManager.queryInventorySucceededEvent -= m_QuerySuccessEvent;
			m_QuerySuccessEvent = null;
		}
		if (m_QueryFailedEvent != null) {
			GoogleIABManager.queryInventoryFailedEvent -= m_QueryFailedEvent;
			m_QueryFailedEvent = null;
		}
		if (m_PurchaseCompleteEvent != null) {
			GoogleIABManager.purchaseSucceededEvent -= m_PurchaseCompleteEvent;
			m_PurchaseCompleteEvent = null;
		}
		if (m_PurchaseFailedEvent != null) {
			GoogleIABManager.purchaseFailedEvent -= m_PurchaseFailedEvent;
			m_PurchaseFailedEvent = null;
		}
	}
	
	/**
	 *	@param	p_nMode	モードテーブル番号
	**/
	private System.Collections.IEnumerator Purchase_Exec( int p_nMode )
	{
		//	以前のイベントを破棄
		Purchase_EventClear();	///< 再読み込み時にゴミが残ったまま動き続けるのを対処します
		
		// The billing public key comes from the string table and is handed to GoogleIAB.init
		// before any query.
		string a_PublicKey = ResourceManager.StringGet( "IAB_PUBLIC_KEY" );

		//	初期化
		GoogleIAB.init( a_PublicKey );
		TADebug.LogError(eTAG, "a_PublicKey = "+ a_PublicKey);
		
		//	EventListenerが初期化されるまで待機
		while (And_IABEventListener.isInitialized == false)
		{
			// Yields one frame at a time until the listener reports that it is initialized; there
			// is no timeout.
			yield return 0; // next frame
		}
		
		// このデバイスが購入できるのか
		bool canMakePayments = And_IABEventListener.isBillingSupport;
		TADebug.Log( eTAG, "IABEventListener canMakePayments: "+ canMakePayments );
		// When billing is unsupported, the player sees only an alert and the coroutine ends before
		// any loading overlay is shown.
		if( canMakePayments == false ) {
			UIDialog dialog = UIDialog.Create(m_Panel, -1.0f, GameDefinitions.c_PrefabPath+"DialogAlert", UIDialog.eType.Alert,
				ResourceManager.StringGet("DLG_TITLE_KAKUNIN"), ResourceManager.StringGet("DLG_PAYMENT_CANNOT_USE_GOOGLEPLAY"),
				(p_Sender, p_Status)=>{
				if (p_Status == UIDialog.eStatus.OKDidPush) {
					p_Sender.Close();
				}
			});
			dialog.Open();
			yield break;
		}
		
		// The half loading overlay covers the inventory query and is removed once either query
		// callback has fired.
		Loading.ActiveHalf();
		
		string a_ProductID = ProductID_FromModeTable( p_nMode );
		TADebug.LogError(eTAG, "ProduceCode = "+ a_ProductID +", "+ p_nMode);
		
		// キューをリセットする
		m_bRequestEnd = false;
		
		//	情報結果が取得できたかどうか判断する
		GoogleSkuInfo a_Info = null;
		
		// 購入状況を調べる
		m_QuerySuccessEvent = (purchases, skus) => {
			TADebug.Log(eTAG, "queryInvent purchases Count="+ purchases.Count);
			foreach (var item in purchases) {
				TADebug.Log(eTAG, "purchases = "+ item.productId);
			}
			
			TADebug.Log(eTAG, "queryInvent skus Count="+ skus.Count);
			foreach (var item in skus) {
				//	ProductIDに当てはまるものを探す
				TADebug.Log(eTAG, "skus = "+ item.productId);
				if( item.productId.Equals( a_ProductID ) ) {
					//	見つかった
					TADebug.Log(eTAG, "Found Product "+ item.title);
					a_Info = item;
					break;
				}
			}
			
			m_bRequestEnd = true;
		};
		GoogleIABManager.queryInventorySucceededEvent += m_QuerySuccessEvent;
		
		// 購入状況が調べられなかった場合
		m_QueryFailedEvent = (error) => {
			TADebug.LogError(eTAG, "queryInventoryFailed "+ error);
			m_bRequestEnd = true;
		};
		GoogleIABManager.queryInventoryFailedEvent += m_QueryFailedEvent;
		string[] a_ProductIdentifiers = { a_ProductID, };
		GoogleIAB.queryInventory(a_ProductIdentifiers);
		
		//	結果が返るまで待機する
		while (m_bRequestEnd == false) {
			yield return 0;
		}
		Loading.Deactive();
		
		//	失敗したら終了する
		if( a_Info == null ) {
			TADebug.LogError( eTAG, "IAB Error" );

			UIDialog dialog = UIDialog.Create(m_Panel, -1.0f, GameDefinitions.c_PrefabPath+"DialogAlert", UIDialog.eType.Alert,
				ResourceManager.StringGet("DLG_TITLE_KAKUNIN"), ResourceManager.StringGet("DLG_PAYMENT_CANNOT_USE_GOOGLEPLAY"),
				(p_Sender, p_Status)=>{
				if (p_Status == UIDialog.eStatus.OKDidPush) {
					p_Sender.Close();
				}
			});
			dialog.Open();
			yield break;
		}
		
		//
		//	確認ダイアログ
		//
		// プラグインから受け取った金額を取り出す
		string a_Price = a_Info.price;
		string a_Title = ResourceManager.StringGet("DLG_TITLE_KAKUNIN");
		string a_MessageFormat = ResourceManager.StringGet("DLG_PAYMENT_CONFIRM");
		// The confirm text format takes the product title as {0} and the store's price string as
		// {1}.
		string a_Message = string.Format( a_MessageFormat, a_Info.title, a_Price );
		
		//	ダイアログを生成して，表示し，ボタンが押されるまで待機する
		m_bRequestEnd = false;
		
		UIDialog.Create(m_Panel, -1.0f, GameDefinitions.c_PrefabPath+"DialogYesNo", UIDialog.eType.YesNo, a_Title, a_Message,
			(p_Sender, p_Status)=>{
			
			// OK does not release the wait; Purchase_Start's success or failure handlers do that.
			// Cancel releases it directly.
			if (p_Status == UIDialog.eStatus.OKDidPush) {
				TADebug.Log(eTAG, "OK DidPush");
				p_Sender.Close();
				TADebug.Log(eTAG, "Purchase_Start");
				Purchase_Start( a_Info );
			}else
			if (p_Status == UIDialog.eStatus.CancelDidPush) {
				TADebug.Log(eTAG, "Cancel DidPush");
				p_Sender.Close();
				m_bRequestEnd = true;
			}
		}).Open();
		
		// YES時の購入の要求を送信し，購入可能或いは不可能を知らせるまで，待機する
		while (m_bRequestEnd == false) {
			yield return 0;
		}
		
		// Button Visible
		PurchaseCheck();	// ボタンの表示を更新する。
	}
	
	/**
	 *	@brief	購入処理実行
	**/
	private void Purchase_Start( GoogleSkuInfo p_Product )
	{
		// Either the success handler or the failure handler hides it again.
		Loading.ActiveHalf();
		
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += (purchaseData, signature) => {
			TADebug.Log(eTAG, "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
		};
		
		// 購入完了
		m_PurchaseCompleteEvent = (purchase) => {
			TADebug.Log(eTAG, "purchase success ");
			
			Loading.Deactive();
			
			//	json-write, set true
			int index = GameDefinitions.productIndexGet( purchase.productId );
			Config.Set( Config.eProperty.bPurchased, index, true );
			PurchaseCheck();
			
			//	この時点で購入は完了しているので、成功が帰られると考えていい、通信環境が悪くても、電源が切られても、通知が送れなくても
			m_bRequestEnd = true;
		};
		GoogleIABManager.purchaseSucceededEvent += m_PurchaseCompleteEvent;
		
		// 購入失敗
		m_PurchaseFailedEvent = (error) => {
			TADebug.Log(eTAG, "purchase failed "+ error);
			Loading.Deactive();

			// The error text is split on ':' and, when there are more than two parts, the second
			// is parsed as a code; for example, "x:7:y" gives 7. Parse failures fall back to -1.
			string[] items = error.Split(':');
			if( items.Length > 2 ) {
				int code = -1;
				//	数値化を再チェック
				try {
					code = int.Parse( items[1] );
				}
				catch(Exception) {
					code = -1;
				}
				//	購入済
				if( code == 7 ) {
					TADebug.Log(eTAG, "Already Purchased");

					//	プロパティに書き出し、デバイスを終了しても状態が復帰するようにする
					Config.Set( Config.eProperty.bPurchased, GameDefinitions.productIndexGet( p_Product.productId ), true );
					PurchaseCheck();
					
					UIDialog.Create(m_Panel, -1.0f, GameDefinitions.c_PrefabPath+"DialogAlert", UIDialog.eType.Alert,
						ResourceManager.StringGet("DLG_TITLE_KAKUNIN"), ResourceManager.StringGet("DLG_PAYMENT_ALREADY_BUY"),
						(p_Sender, p_Status)=>{
						if (p_Status == UIDialog.eStatus.OKDidPush) {
							m_bRequestEnd = true;
							p_Sender.Close();
						}
					}).Open();
					return;
				}
			}
			//	エラー処理
			string a_Title = ResourceManager.StringGet("DLG_TITLE_KAKUNIN");
			string a_Message = ResourceManager.StringGet("DLG_PAYMENT_FAILED")+"\n"+ error;
			
			// The dialog reads m_PurchaseFailedDialogEvent when the failure fires, which is after
			// the field is assigned below, so the handler is in place by then.
			UIDialog dialog = UIDialog.Create(m_Panel, -1.0f, GameDefinitions.c_PrefabPath+"DialogAlert", UIDialog.eType.Alert, a_Title, a_Message,
				m_PurchaseFailedDialogEvent
			);
			dialog.Open();
		};
		
		m_PurchaseFailedDialogEvent = (p_Sender, p_Status)=>{
			if(p_Status == UIDialog.eStatus.OKDidPush) {
				p_Sender.Close();
				m_bRequestEnd = true;
			}
		};
		
		GoogleIABManager.purchaseFailedEvent += m_PurchaseFailedEvent;
		
		// The result arrives only through the events attached above, and they end the wait in
		// Purchase_Exec.
		GoogleIAB.purchaseProduct(p_Product.productId);
	}
}
