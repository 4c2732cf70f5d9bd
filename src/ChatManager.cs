/*
 * Runs a Photon Chat channel for each content item. Start turns the object off when
 * LoginController has no token or chat is flagged "false". ChatConnect builds a ChatClient and
 * names its channel after the content id, and Update services that client so the
 * IChatClientListener callbacks fire. OnConnected subscribes to the channel, OnSubscribed drops
 * the connection when the channel is nearly full, and OnGetMessages turns each received message
 * into a node under ChatArea. Tapping another user's icon opens a menu that can add that sender to
 * a block list saved per display name, which ChatConnect reloads and OnGetMessages filters by.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Chat;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
 
public class ChatManager : MonoBehaviour, IChatClientListener
{

    [Header("ChatScreenComponent")]
    public GameObject ChatScreen;
    public GameObject ChatInputField;
    public GameObject ChatInputField_PC;

    public GameObject ChatButton_PC;

    public GameObject ChatButton_Mobile;

    public ChatClient chatClient;

    private InputField inputField;

    private string userName;

    private string token_val;
    private string displayName;

  
    /// <summary>
    /// Channel name for the current content; OnConnected subscribes to it and OnGetMessages ignores
    /// messages from any other channel.
    /// </summary>
    private string contentId;
    /// <summary>
    /// Holds the id from the previous ChatConnect call so the method can tell whether the content
    /// changed.
    /// </summary>
    private string preContentId;

    private string isChatFlag;

    private bool isChatFlagByContent;

    private int id;



    [SerializeField] GameObject chatNodePrefab;
    [SerializeField] GameObject ChatArea;
    [SerializeField] ScrollRect ScrollRect;
    private RectTransform rect_ChatScreen; // Rect 矩形の情報
    private RectTransform rect_ScrollArea;
    private RectTransform rect_ChatArea;

    public GameObject DefaultNode;

    public GameObject ChatErrorPanel;

    public GameObject CP_FMenu;
    
    public GameObject ChatMenuPanel;
    
    public GameObject ChatBlockPanel;

    /// <summary>
    /// Passed to the channel as MaxSubscribers; OnSubscribed also treats more than JoinMaxNum - 5
    /// subscribers as full, so with 25 the 21st subscriber triggers the error.
    /// </summary>
    public int JoinMaxNum = 25;

    /// <summary>
    /// Read from the tapped message node in OpenCP_FMenu, then added to the block list by
    /// SetBlockUser.
    /// </summary>
    private string SenderUserName;

    /// <summary>
    /// Sender names whose messages OnGetMessages skips, matched by exact string equality.
    /// </summary>
    private List<string> BlockUserList = new List<string>();

    private bool m_isSuspended;
    /// <summary>
    /// Set when the channel was found full; while true, ChatConnect with an unchanged id no longer
    /// clicks the PC chat button.
    /// </summary>
    private bool isMaxNumberStatus;

    public GameObject ChatAttentionPanel_pc;

    /// <summary>
    /// Set by OnDisconnected; makes ChatConnect rebuild the client even for the same id and makes
    /// OpenChatPanel show the disconnection panel.
    /// </summary>
    private bool isDisconnected;

    public GameObject DisconnectionPanel_pc;



    private bool isFirstChatview;


    void Start()
    {
        //　認証できない場合にはChat機能Off
        token_val = LoginController.token_val;
        isChatFlag = LoginController.isChatFlag;
        isChatFlagByContent = Generate.isChatFlagByContent;
        preContentId = null;
        isMaxNumberStatus = false;
        isDisconnected = false;
        

        ChatScreen.SetActive(false);
        ChatButton_PC.SetActive(false);
        ChatButton_Mobile.SetActive(false);
        
        


        // Without a token, or with chat flagged off, the whole object is disabled, so Update never
        // services a client and the chat buttons stay hidden.
        if (token_val == null || isChatFlag == "false")
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reconnects only when the id differs from the last call or a disconnect was recorded;
    /// otherwise it just clicks the PC chat button, unless the channel was full. Example:
    /// ChatConnect("a") twice connects once, and the second call only invokes the button.
    /// </summary>
    public void ChatConnect(string Id)
    {
        preContentId = contentId;
        contentId = Id;

        if ( preContentId != contentId || isDisconnected )
        {
            // Keeps the player running while the window is unfocused, so Update keeps servicing
            // the chat client.
            Application.runInBackground = true;

            displayName = LoginController.displayName;

            userName = displayName;


            // チャット禁止ユーザーリストの読み込み
            BlockUserList = PlayerPrefsUtility.LoadList<string>(displayName+"BlockContentUsers");


            if (string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat))
            {
                Debug.LogError("App IDが間違っている");
                return;
            }

            // The old client is disconnected before being replaced, so Update services only one
            // client.
            if (chatClient != null) chatClient.Disconnect();
            chatClient = new ChatClient(this);

            // Connect only starts the connection; OnConnected is dispatched later from Service,
            // and only then is the channel subscribed.
            chatClient.Connect(
                PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat,
                PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion,
                new AuthenticationValues(userName));




            ChatInputField.SetActive(false);
            ChatInputField_PC.SetActive(true);
            ChatButton_PC.SetActive(true);

            // inputField is assigned only here, so sendMessage and OpenChatPanel rely on
            // ChatConnect having run at least once.
            inputField = ChatInputField_PC.GetComponent<InputField>();

            // Invoking onClick runs the button's listeners as if the user had clicked it.
            this.ChatButton_PC.GetComponent<Button>().onClick.Invoke();
            
            DisconnectionPanel_pc.SetActive(false);
            ChatAttentionPanel_pc.SetActive(true);

            // ChatAreaの子オブジェクト削除
            foreach (Transform child in ChatArea.transform)
            {
                // Removes messages left from the previous connection but keeps the placeholder
                // node, which is shown again until a new message arrives.
                if (child.name != "DefaultNode")
                {
                    Destroy(child.gameObject);
                }
            }

            DefaultNode.SetActive(true);

            isDisconnected = false;
        }
        else
        {
            if(!isMaxNumberStatus)
            {
             this.ChatButton_PC.GetComponent<Button>().onClick.Invoke();
            }
        }
    }

    void Update()
    {
        if (this.chatClient != null)
        {
            // Service must run regularly: it sends queued operations and dispatches the listener
            // callbacks on the main thread.
            this.chatClient.Service();
        }
    }

    /// <summary>
    /// チャットサーバーに接続できたときに呼ばれるコールバック。Subscribe() で他プレイヤーのメッセージを受信できるようにする。
    /// </summary>
    public void OnConnected()
    {
        // チャットルームに入室
        // MaxSubscribers = ルームの最大接続数
        // PublishSubscribers = 入室中のプレイヤーのチャットを見られるかどうか

        ChannelCreationOptions options = new ChannelCreationOptions();
        options.MaxSubscribers = JoinMaxNum;
        // Lets clients read the channel's Subscribers list, which OnSubscribed counts to detect a
        // full room.
        options.PublishSubscribers = true;
        chatClient.Subscribe(contentId, 0, -1, options);


        chatClient.SetOnlineStatus(ChatUserStatus.Online);
        
    }

    public void sendMessage()
    {


        // inputfieldに入力されており、空ではない場合に送信
        if (inputField.text != null && inputField.text != "")
        {
            // Newlines are removed before publishing so each message stays on a single line.
            if (inputField.text.IndexOf("\n") != -1) inputField.text = inputField.text.Replace("\n", "");

            //　Enterキー押した場合にメッセージ送信
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Debug.Log("Return!!!!!");
                chatClient.PublishMessage(contentId, inputField.text);
                InitInputField();




            }
        }
    }

    // inputfieldの中を空にし、連続入力できるようにする
    void InitInputField()
    {
        inputField.text = "";

        //空にすると編集にフォーカスがずれるので連続入力できるようフォーカスする
        inputField.ActivateInputField();
    }

    public void EditingMessage()
    {
    }

    public void OnDisconnected()
    {
        Debug.Log("Disconect Chat");

        // Recorded so that the next ChatConnect rebuilds the client even when the content id is
        // unchanged.
        isDisconnected = true;

        DisconnectionPanel_pc.SetActive(true);
    }

    /// <summary>
    /// 他プレイヤーのメッセージを受信したときに呼ばれるコールバック。
    /// </summary>
    /// <param name="channelName">チャンネル名</param>
    /// <param name="senders">送信者のリスト</param>
    /// <param name="messages">メッセージ内容のリスト</param>
    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        // senders and messages are parallel arrays: messages[i] was sent by senders[i].
        if (contentId == channelName)
        {
           for (int i = 0; i < senders.Length; i++)
            {
                if (!BlockUserList.Contains(senders[i]))
                {

                    
                // 飛んできたメッセージをInstantiateで格納し、格納したデータを必要に応じ設定する
                DefaultNode.SetActive(false);
                // The prefab must contain the child paths Content/ChatIcon, Content/ChatBoard
                // (with a Text child) and UserName; Find returns null for a missing path, and
                // reading .gameObject then throws.
                GameObject chatNode = Instantiate(chatNodePrefab, ChatArea.transform, false);;
                GameObject AccessoryBtn = chatNode.transform.Find("Content/ChatIcon").gameObject;
                
                GameObject Messagetxt = chatNode.transform.Find("Content/ChatBoard").gameObject;
                GameObject Nametxt = chatNode.transform.Find("UserName").gameObject;



                    // Other users' messages are left-aligned with a white bubble, the icon moved
                    // before the bubble, the name shown and the icon wired to OpenCP_FMenu; the
                    // user's own messages hide the icon and name.
                    if (senders[i] != displayName)
                    {

                        chatNode.GetComponent<LayoutGroup>().childAlignment = TextAnchor.MiddleLeft;
                        Messagetxt.GetComponent<Image>().color = new Color(1f, 1, 1f);
                        
                        AccessoryBtn.transform.SetSiblingIndex(0);

                        Nametxt.GetComponent<Text>().text = senders[i];

                        AccessoryBtn.GetComponent<Button>().onClick.AddListener(OpenCP_FMenu);

                    }else{
                       AccessoryBtn.SetActive(false);
                        Nametxt.SetActive(false);
                    }

                     Messagetxt.transform.Find("Text").GetComponent<Text>().text = messages[i].ToString();
                    
                    // 最大数以上になったらchatの古いものは削除していく
                    if (ChatArea.transform.childCount > 101)
                    {
                        Destroy(ChatArea.transform.GetChild(0).gameObject);
                    }

                    // チャットが追加されたら最新のやつに自動的にスクロールバーの位置を移動する
                    StartCoroutine(ForceScrollDown());
                }
            }
        }
    }

    IEnumerator ForceScrollDown()
    {

        // 1 frameの処理終了を待ってから処理を再開する
        yield return new WaitForEndOfFrame();

        // Scrollを一番下まで移動させる
        ScrollRect.normalizedPosition = new Vector2(0, 0);
        // Re-runs the vertical fit so the content height matches the nodes after the scroll jump.
        ChatArea.GetComponent<ContentSizeFitter>().SetLayoutVertical();
    }

    /// <summary>
    /// 他プレイヤーからプライベートメッセージを受信したときに呼ばれるコールバック。
    /// </summary>
    /// <param name="sender">送信者ID</param>
    /// <param name="message">メッセージ内容</param>
    /// <param name="channelName">チャンネル名</param>
    public void OnPrivateMessage(string sender, object message, string channelName)
    { }

    /// <summary>
    /// チャットチャンネルに入れたときに呼ばれるコールバック
    /// </summary>
    public void OnSubscribed(string[] channels, bool[] results)
    {
        // Only the first channel in the result is checked, since this client subscribes to one
        // channel.
        if (contentId.Equals(channels[0]))
        {
            // ルーム入室者数の把握
            ChatChannel channel;
            if (chatClient.TryGetChannel(contentId, false, out channel))
            {
                Debug.LogFormat(
              "MaxSubscribers={0} PublishSubscribers={1} Subscribers.Length={2}",
              channel.MaxSubscribers,
              channel.PublishSubscribers,
              channel.Subscribers.Count
          );
            }

            // channel stays null when TryGetChannel fails, so the check is skipped. Example with
            // JoinMaxNum 25: 20 subscribers pass, while 21 show the error panel and disconnect.
            if (channel != null && channel.Subscribers.Count > JoinMaxNum - 5)
            {
                //満室のエラー表示
                ChatErrorPanel.SetActive(true);
                ChatButton_Mobile.SetActive(false);

                isMaxNumberStatus = true;

                //接続を切る
                ChatDisconnect();


            }
        }
    }


    public void OnUnsubscribed(string[] channels)
    { }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    { }

    public void DebugReturn(DebugLevel level, string message)
    { }

    public void OnChatStateChange(ChatState state)
    { }

    public void OnUserSubscribed(string channel, string user)
    { }

    public void OnUserUnsubscribed(string channel, string user)
    { }

    /// <summary>
    /// Hides every chat panel and the input after disconnecting; the disconnect later raises
    /// OnDisconnected, which sets isDisconnected.
    /// </summary>
    public void ChatDisconnect()
    {
        if (this.chatClient != null)
        {
      
              this.chatClient.Disconnect();
              Debug.Log("Disconeeect");
              
              CP_FMenu.SetActive(false);
              ChatMenuPanel.SetActive(false);
              ChatBlockPanel.SetActive(false);
              ChatScreen.SetActive(false);

              ChatScreen.SetActive(false);
               ChatInputField.SetActive(false);
               ChatButton_PC.SetActive(false);
              
        }
    }

    /// <summary>
    /// When disconnected, the screen opens with the disconnection panel over it; otherwise the
    /// input gets focus, which needs inputField from ChatConnect.
    /// </summary>
    public void OpenChatPanel(){
        
        if(isDisconnected)
        {
            DisconnectionPanel_pc.SetActive(true);
            ChatScreen.SetActive(true);
        }else{
            ChatScreen.SetActive(true);
            inputField.ActivateInputField();
        }

    }

    public void CloseChatErrorPanel(){
        ChatErrorPanel.SetActive(false);
    }

    public void CloseChatAttentionPanel()
    {
        ChatAttentionPanel_pc.SetActive(false);
    }

    public void CloseDisconnectionPanel()
    {
        DisconnectionPanel_pc.SetActive(false);
    }

    public void OpenCP_FMenu(){
        GameObject selectedObj = EventSystem.current.currentSelectedGameObject;

        // The tapped icon sits at Content/ChatIcon, so its parent's parent is the message node
        // whose UserName text names the sender; own messages hide the icon, so only other users
        // can be picked.
        GameObject ChatObj = selectedObj.gameObject.transform.parent.gameObject.transform.parent.gameObject;
        SenderUserName = ChatObj.transform.Find("UserName").gameObject.GetComponent<Text>().text;

       Debug.Log("Selected:" + selectedObj.name);
        ChatMenuPanel.SetActive(true);
        CP_FMenu.SetActive(true);
        ChatMenuPanel.GetComponent<PanelSlider_2>().SlideIn();

           ChatInputField.SetActive(false);
    }

    public void CloseCP_FMenu(){

    // The slide-out is skipped while the block panel is open.
    if(!ChatBlockPanel.activeSelf){
        ChatMenuPanel.GetComponent<PanelSlider_2>().SlideOut();
    }

    }

    public void OpenChatBlockPanel(){
        
        ChatMenuPanel.SetActive(false);
        ChatBlockPanel.SetActive(true);
    }

    public void CloseChatBlockPanel()
    {
        ChatBlockPanel.SetActive(false);
        CP_FMenu.SetActive(false);      
    }

    /// <summary>
    /// Adds the sender at most once, then saves the whole list under the key ChatConnect loads;
    /// messages already shown stay, and only later ones are filtered.
    /// </summary>
    public void SetBlockUser(){
        if (!BlockUserList.Contains(SenderUserName))
        {
            BlockUserList.Add(SenderUserName);
        }
        PlayerPrefsUtility.SaveList<string>(displayName+"BlockContentUsers", BlockUserList);

        Debug.Log("Blocked:" + SenderUserName);
        
        CloseChatBlockPanel();
    }
    
}
