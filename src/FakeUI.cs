/*
 * Debug panel drawn with immediate-mode GUI that exercises the game, social and in-app purchase
 * managers once all three are ready. OnGUI stacks a column of full-width buttons, and each one
 * makes a single manager call: re-registering purchasable items, consuming a test item, scheduling
 * notifications or showing a toast. The other methods are result callbacks that only write to the
 * matching manager's log. The exception is the item-instantiation callback, which also deactivates
 * what it receives. Activity-indicator helpers wrap the handheld spinner in a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FakeUI : MonoBehaviour {

	public GUIStyle 			m_guiSkin;
	public GameObject[]			m_instanciatePrefabs;
	
	public bool					m_smooth;
	public bool					m_coroutine;
	public bool					m_loadFromXML;
	public SocialPublishData 	m_publishData;
	public IAPAndroid			m_iapAndroid;	
	
	/// <summary>
	/// Row height and gap in GUI pixels; every button row advances by their sum.
	/// </summary>
	public float				m_lineHeight	= 20.0f;
	public float				m_margin		= 5.0f;
	public int					m_numberOfItems	= 100;

	private Vector2 friendsScrollPos = Vector2.zero;
	private Vector2 logScrollPos = Vector2.zero;
	
#region SocialManager
	public void ConnectSuccess() {
		SocialManager.Instance.Log("FakeUI ConnectSuccessCB");
	}
	
	public void ConnectFail(string text) {
		SocialManager.Instance.Log("FakeUI ConnectFailCB " + text);
	}		
	
	/// <summary>
	/// The cancelled flag only appends a note to the log, so both outcomes are treated as success
	/// here.
	/// </summary>
	public void PublishSuccess(bool cancelled) {
		SocialManager.Instance.Log("FakeUI PublishSuccessCB" + (cancelled ? " User cancelled" : string.Empty));
	}
	
	public void PublishFail(string text) {
		SocialManager.Instance.Log("FakeUI PublishFailCB " + text);
	}
	
	public void RequestSuccess(bool cancelled) {
		SocialManager.Instance.Log("FakeUI PublishSuccessCB" + (cancelled ? " User cancelled" : string.Empty));
	}
	
	public void RequestFail(string text) {
		SocialManager.Instance.Log("FakeUI PublishFailCB " + text);
	}
	
	public void GetFriendsSuccess(bool cancelled)
	{
		SocialManager.Instance.Log("FakeUI GetFriendsSuccessCB" + (cancelled ? " User cancelled" : string.Empty));
	}

	public void GetFriendsFail(string text)
	{
		SocialManager.Instance.Log("FakeUI GetFriendsFailCB " + text);
	}
		
#endregion

#region IAPManager
	private void PurchaseConsumableSuccess()
	{
		IAPManager.Instance.Log("FakeUI PurchaseConsumableSuccess");
	}
	
	private void PurchaseConsumableFail(string error)
	{
		IAPManager.Instance.Log("FakeUI PurchaseConsumableError " + error);
	}
	
	private void PurchaseNonConsumableSuccess()
	{
		IAPManager.Instance.Log("FakeUI PurchaseNonConsumableSuccess");
	}
	
	private void PurchaseNonConsumableFail(string error)
	{
		IAPManager.Instance.Log("FakeUI PurchaseNonConsumableError " + error);
	}
	
	private void PurchaseBundleCB(int currency){
		Debug.Log("Purchased " + currency + " BB");
	}
#endregion

#region GameManager
	/// <summary>
	/// Deactivates each instantiated object so the test spawns stay hidden; a null list is logged
	/// and otherwise ignored.
	/// </summary>
	private void InstanciateItemSuccess(List<GameObject> objects)
	{
		GameManager.Instance.Log("FakeUI InstanciateItemSuccess " + (objects!=null ? objects.Count.ToString() : "objects null"));
		
		if (objects == null)
			return;
		
		foreach (GameObject iter in objects)
		{
			iter.SetActive(false);	
		}
	}
	
	private void InstanciateItemFail(string error)
	{
		GameManager.Instance.Log("FakeUI InstanciateItemFail " + error);
	}
#endregion
	
	// Use this for initialization
	private void Start () {
	}
	
	private void ShowActivityIndicator ()
	{
		StartCoroutine(iShowActivityIndicator());
	}
	
	private void HideActivityIndicator ()
	{
		StopCoroutine("iShowActivityIndicator");
		Handheld.StopActivityIndicator ();
	}			
	
	/// <summary>
	/// Sets the large Android spinner style before starting it; the zero-second wait only makes the
	/// coroutine yield once, and the spinner itself runs until HideActivityIndicator stops it.
	/// </summary>
	private  IEnumerator iShowActivityIndicator ()
	{
		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator ();	
		
		yield return new WaitForSeconds( 0f );		
	}
	
	/// <summary>
	/// Each manager must exist and report itself initialised before anything is drawn; the first
	/// one that fails is logged and the call ends, so the panel stays empty and logs on every GUI
	/// event until all three are ready.
	/// </summary>
	private void OnGUI ()
	{
		if (GameManager.Instance == null)
		{
			Debug.Log("GameManager.Instance == null");
			return;
		}
		
		if (!GameManager.Instance.IsInit())
		{
			Debug.Log("GameManager.Instance.m_isInit == false");
			return;
		}
		
		if (SocialManager.Instance == null)
		{
			Debug.Log("SocialManager.Instance == null");
			return;
		}
		
		if (!SocialManager.Instance.IsInit())
		{
			Debug.Log("SocialManager.Instance.m_isInit == false");
			return;
		}
		
		if (IAPManager.Instance == null)
		{
			Debug.Log("IAPManager.Instance == null");
			return;
		}
		
		if (!IAPManager.Instance.IsInit())
		{
			Debug.Log("IAPManager.Instance.m_isInit == false");
			return;
		}
		
		// The rect starts one margin below the top and then skips three rows before the first
		// button; with the defaults 20 and 5 the first button sits at y = 5 + 3 × 25 = 80.
		Rect rect = new Rect(m_margin, m_margin, Screen.width - 2.0f * m_margin, m_lineHeight);
		  rect.y += m_lineHeight + m_margin;
		   rect.y += m_lineHeight + m_margin;
		    rect.y += m_lineHeight + m_margin;
		
		// Passes true to force re-registration; the next button passes false.
		if (GUI.Button(rect, "Register IAP Items FORCE"))		
		{
			GameManager.Instance.CheckRegisteredItems(true);
		}
		 rect.y += m_lineHeight + m_margin;
		
		if (GUI.Button(rect, "Register IAP Items NOT FORCE"))		
		{
			GameManager.Instance.CheckRegisteredItems(false);
		}
			 rect.y += m_lineHeight + m_margin;
		
		// GUI.Button is evaluated first, so the button is still drawn when m_iapAndroid is unset,
		// and a click on it is then ignored.
		if (GUI.Button(rect, "consume test.other") && m_iapAndroid != null)		
		{
			Debug.Log("Consume test.other?" + m_iapAndroid.ConsumeItem("test.other"));
		}
			 rect.y += m_lineHeight + m_margin;

		if (GUI.Button(rect, "Send notifications"))		
		{
			// Schedules three notifications, for i = 1 to 3, due 5, 10 and 15 seconds from now.
			for (int i=1; i<4; ++i)
			{
				GameManager.SendNotification("TITLE " + i, "MESSAGE " + i, System.DateTime.Now.AddSeconds(5*i), true);
			}
		}
		
		rect.y += m_lineHeight + m_margin;

		if (GUI.Button(rect, "Show Toast"))		
		{
			PopupManager.ShowToast ("TOAST CONTENT");
		}
		
		rect.y += m_lineHeight + m_margin;
	}
	
	/// <summary>
	/// Parameterless handlers that only log which popup result arrived.
	/// </summary>
	public void AlertViewOKCallback()
	{
		Debug.Log("FakeUI::AlertViewOKCallback");
	}

	public void YesNoPopupOKCallback()
	{
		Debug.Log("FakeUI::YesNoPopupOKCallback");
	}
	
	public void YesNoPopupCancelCallback()
	{
		Debug.Log("FakeUI::YesNoPopupCancelCallback");
	}

	public void TestMessageCallback(string msg) {
		Debug.Log("FakeUI::TestMessageCallback msg:" + msg);
	}
}
