/*
 * Switches between the Home, favourites, history, search and search-by-name views of a content
 * list. It shows or hides header widgets, raises the matching content panel and tells
 * ContentController the new mode. The string field Mode, kept in step with the label in ModeName,
 * is the shared state the handlers branch on. OnValueChanged turns the sort dropdown captions into
 * sort_item, sort_type, creator_name and SearchMode, then asks ContentController for either a
 * sorted list or, in Search mode, a keyword search. Each tab keeps its own dropdown captions so
 * switching tabs restores them. Pull-to-refresh controls rerun the reload path through coroutines
 * one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CommentPanelController;
using PullToRefresh;
using UnityEngine.SceneManagement;

public class FooterController : MonoBehaviour
{
    /// <summary>
    /// Visible tab label; OnClick_ReturnDetailedPanel maps this text back to Mode, so the label
    /// strings here and there must match.
    /// </summary>
    public Text ModeName;
    public GameObject SortPanel;
    public GameObject OrderSortList;
    public GameObject ContentsSortList;
    public GameObject SearchContentsSortList;
    public GameObject SearchBox;
    public GameObject SearchPanel;
    public GameObject Home;
    public GameObject Favo;
    public GameObject History;
    public GameObject Search;
    /// <summary>
    /// Caption last read from the order dropdown by OnValueChanged; it is copied into the per-tab
    /// field of the current Mode.
    /// </summary>
    private string OrderSortMethod;
    /// <summary>
    /// Per-tab order captions, written back onto the dropdown caption when that tab is selected or
    /// a sort is cancelled.
    /// </summary>
    private string HomeOrderSortMethod;
    private string FavoOrderSortMethod;
    private string SearchOrderSortMethod;
    private string ContentsSortMethod;
    private string HomeContentsSortMethod;
    private string SearchContentsSortMethod;
    /// <summary>
    /// One of "Home", "Favo", "History", "Search" or "SearchByName"; passed to
    /// ContentController.modeSwitch and used by OnValueChanged and OnClick_Reload to pick the
    /// request.
    /// </summary>
    private string Mode;
    public GameObject ContentSortTitle;
    public GameObject SearchContentsTitle;
    public GameObject SortButton;
    public GameObject ReloadButton;
    public GameObject HomeContentPanel;
    public GameObject FavoContentPanel;
    public GameObject HistoryContentPanel;
    public GameObject SearchContentPanel;
    public GameObject ErrorPanel;
    public GameObject LoadingErrorPanel;
    public GameObject LoadingPanel2;
    public GameObject HomeContent;
    public GameObject FavoContent;
    public GameObject HistoryContent;
    public GameObject SearchContent;
    /// <summary>
    /// Keyword for the next search; handlers reset it to null after a request, and the
    /// search-by-name handlers proceed whenever it is not exactly "".
    /// </summary>
    private string searchword;
    /// <summary>
    /// Search field sent to SearchContents: "title", "tag" or "creator_name".
    /// </summary>
    private string SearchMode;
    public GameObject ContentController;
    /// <summary>
    /// Endpoint for the next request, set from one of the two readonly endpoints below depending on
    /// Mode.
    /// </summary>
    private string url;
    private readonly string postURL_contents = "https://api.contents-service.example/contents/contents";
    private readonly string postURL_favo = "https://api.contents-service.example/contents/favorite";
    /// <summary>
    /// Sort field and direction sent with every request; an unmatched caption leaves the previous
    /// values in place.
    /// </summary>
    private string sort_item;
    private string sort_type;
    /// <summary>
    /// Creator filter for Home listings; null means no filter.
    /// </summary>
    private string creator_name;
    /// <summary>
    /// Copied from LoginController in Start; when null, Start drops the own-posts filter option
    /// from the contents dropdown.
    /// </summary>
    public static string displayName;
    private bool isVR;
    public GameObject XRController;
    public GameObject CreatorName;
    public GameObject DetailedPanel;
    public GameObject SearchByNameHeader;
    public Text SearchName;
    public GameObject VRSWButton;
    public GameObject SearchByNameContentPanel;
    public GameObject SearchByNameContent;
    public UIRefreshControl m_control;
    public UIRefreshControl m_control2;
    public UIRefreshControl m_control3;
    public UIRefreshControl m_control4;
    public UIRefreshControl m_control5;
    /// <summary>
    /// Shared by all pull-to-refresh handlers, so while one refresh coroutine is pending, pulls on
    /// every tab are ignored.
    /// </summary>
    private bool CanRefresh;
    public GameObject DetailedPanelVR;
    public GameObject CCHome;



    /// <summary>
    /// Puts the UI into the Home view, wires the pull-to-refresh events and seeds the per-tab sort
    /// captions.
    /// </summary>
    void Start()
    {
        displayName = LoginController.displayName;
        

        AllClear();

        ModeName.text = "Home";
        Mode = "Home";

        SearchByNameHeader.SetActive(false);
        SortButton.SetActive(true);
        if (displayName == null) {
            VRSWButton.SetActive(true);
        } else {
            VRSWButton.SetActive(true);
        }
        VRSWButton.SetActive(false);
        ReloadButton.SetActive(true);

        SortPanel.SetActive(false);
        SearchBox.SetActive(false);
        SearchPanel.SetActive(false);
        ContentSortTitle.SetActive(true);
        SearchContentsTitle.SetActive(false);


        // 大フォルダの上げ下げ
        searchword         = null;
        // Moves the Home panel to sibling index 4 so it draws above siblings with lower indices;
        // the other tabs raise their panels the same way.
        HomeContentPanel.transform.SetSiblingIndex(4);

        // Only the first four refresh controls get listeners; each calls its own tab's handler.
        m_control.OnRefresh.AddListener(OnDaragRefresh);
        m_control2.OnRefresh.AddListener(OnDaragRefreshFavo);
        m_control3.OnRefresh.AddListener(OnDaragRefreshHistory);
        m_control4.OnRefresh.AddListener(OnDaragRefreshSearch);

        CanRefresh = true;

        CCHome.SetActive(true);

        
        // With no display name, the contents dropdown gets only two options, so the own-posts case
        // in OnValueChanged, which sets creator_name from displayName, cannot be chosen.
        if (displayName == null) {
            Dropdown Select = ContentsSortList.GetComponent<Dropdown>();
            Select.ClearOptions();
            List<string> Items = new List<string>();
            Items.Add("すべて");
            Items.Add("公式コンテンツ");
            Select.AddOptions(Items);
            Select.value = 0;
        }
        // Default captions; they must equal case labels in OnValueChanged, e.g. this one maps to
        // sort_item "postdate" and sort_type "desc".
        HomeOrderSortMethod = "投稿日時が新しい順";
        FavoOrderSortMethod = "投稿日時が新しい順";
        SearchOrderSortMethod = "投稿日時が新しい順";
        HomeContentsSortMethod = "すべて";
        SearchContentsSortMethod = "タイトル";
    }

    /// <summary>
    /// Switches to the Home view and refetches its list when the panel is empty or when fromURL
    /// asks for a reload.
    /// </summary>
    public void OnClick_Home() {
        // Restores Home's own order caption first, because OnValueChanged reads the caption text
        // rather than the dropdown value.
        OrderSortList.GetComponent<Dropdown>().captionText.text = HomeOrderSortMethod;
        VRCheck();

        if (!isVR) {
            HomeContent.SetActive(true);
            // The error panel is shown while the Home panel has no content child.
            bool HasChild = this.HomeContent.HasChild();
            
            if (HasChild == true){
                ErrorPanel.SetActive(false);
            } else {
                ErrorPanel.SetActive(true);
            }
            LoadingErrorPanel.SetActive(false);

            ContentSortTitle.SetActive(false);

            // && binds tighter than ||, so this runs when the toggle is on and the label differs,
            // or whenever the previous mode was SearchByName.
            if (Home.GetComponent<Toggle>().isOn && ModeName.text != "Home" || Mode == "SearchByName") {
                ModeName.text = "Home";
                Mode = "Home";

                SearchByNameHeader.SetActive(false);
                SortButton.SetActive(true);
                ReloadButton.SetActive(true);

                SortPanel.SetActive(false);
                SearchBox.SetActive(false);
                SearchPanel.SetActive(false);
                ContentSortTitle.SetActive(true);
                SearchContentsTitle.SetActive(false);


                // 大フォルダの上げ下げ
                HomeContentPanel.transform.SetSiblingIndex(4);

                // An empty panel triggers a fetch; one that already holds content is kept as is.
                if (HasChild == false) {
                    OnValueChanged();
                }

                // fromURL is consumed here so the reload happens once per fromURLReturn_woLogin
                // call.
                if (fromURL) {
                    OnClick_Reload();
                    fromURL = false;
                }
                
            } else if (Home.GetComponent<Toggle>().isOn && ModeName.text == "Home" && fromURL) {
                OnClick_Reload();
                fromURL = false;
            }
        } else if (isVR){
            CCHome.SetActive(true);
            OnValueChanged();
        }
        // Mode is set after the branches so modeSwitch always receives Home, whichever branch ran.
        Mode = "Home";
        ContentController.GetComponent<ContentController>().modeSwitch(Mode);
    }

    /// <summary>
    /// Favourites counterpart of OnClick_Home; it has no fromURL handling.
    /// </summary>
    public void OnClick_Favo() {
        OrderSortList.GetComponent<Dropdown>().captionText.text = FavoOrderSortMethod;

        VRCheck();

        if (!isVR) {
            bool HasChild = this.FavoContent.HasChild();
            
            // The empty-list error is suppressed while the loading-error panel is already visible,
            // so only one message shows.
            if ((HasChild == false) && (LoadingErrorPanel.activeSelf == false)){
                ErrorPanel.SetActive(true);
            } else {
                ErrorPanel.SetActive(false);
            }

            ContentSortTitle.SetActive(false);
            if ((Favo.GetComponent<Toggle>().isOn && ModeName.text != "お気に入り" || Mode == "SearchByName")) {
                ModeName.text = "お気に入り";

                Mode = "Favo";
                SearchByNameHeader.SetActive(false);
                SortButton.SetActive(true);
                ReloadButton.SetActive(true);

                SortPanel.SetActive(false);
                SearchBox.SetActive(false);
                SearchPanel.SetActive(false);
                SearchContentsTitle.SetActive(false);

                // 大きなフォルダの操作
                FavoContentPanel.transform.SetSiblingIndex(4);

                if (HasChild == false){
                    OnValueChanged();
                }
                
            } else if (Favo.GetComponent<Toggle>().isOn && ModeName.text == "お気に入り") {
            }
        }

        else if (isVR){
            CCHome.SetActive(true);
            Mode = "Favo";
            OnValueChanged();
        }
        Mode = "Favo";
        ContentController.GetComponent<ContentController>().modeSwitch(Mode);
    }

    /// <summary>
    /// Switches to the history view, which has no sort button, and loads history through
    /// ContentController.SwitchHistory instead of OnValueChanged.
    /// </summary>
    public void OnClick_History() {
        VRCheck();
        if (!isVR) {
            bool HasChild = this.HistoryContent.HasChild();
            
            if ((HasChild == false) && (LoadingErrorPanel.activeSelf == false)){
                ErrorPanel.SetActive(true);
            } else {
                ErrorPanel.SetActive(false);
            }
            if (History.GetComponent<Toggle>().isOn && ModeName.text != "閲覧履歴" || Mode == "SearchByName") {
                ModeName.text = "閲覧履歴";
                Mode = "History";
                SearchByNameHeader.SetActive(false);
                // History has no sort options, which is also why OnClick_SortCancel has no History
                // branch.
                SortButton.SetActive(false);
                ReloadButton.SetActive(true);

                SortPanel.SetActive(false);
                SearchBox.SetActive(false);
                SearchPanel.SetActive(false);
                ContentSortTitle.SetActive(true);
                SearchContentsTitle.SetActive(false);

                // 大きなフォルダの操作
                HistoryContentPanel.transform.SetSiblingIndex(4);

                if (HasChild == false){
                    // History is fetched only when its panel is empty; OnClick_Reload clears it
                    // first to force a refetch.
                    ContentController.GetComponent<ContentController>().SwitchHistory();
                }

                if (fromURL) {
                    OnClick_Reload();
                    fromURL = false;
                }

            } else if (History.GetComponent<Toggle>().isOn && ModeName.text == "閲覧履歴" && fromURL) {
                OnClick_Reload();
                fromURL = false;
            }
        }

        else if (isVR){
            CCHome.SetActive(true);
            Mode = "History";
            ContentController.GetComponent<ContentController>().SwitchHistory();
        }
        Mode = "History";
        ContentController.GetComponent<ContentController>().modeSwitch(Mode);
    }

    /// <summary>
    /// Switches to the search view; the search panel is shown while no results are present.
    /// </summary>
    public void OnClick_Search() {
        OrderSortList.GetComponent<Dropdown>().captionText.text = SearchOrderSortMethod;
        ErrorPanel.SetActive(false);
        LoadingErrorPanel.SetActive(false);

        if (this.SearchContent.HasChild() == false){
            SearchPanel.SetActive(true);
        }
        // Coming from another tab, OnValueChanged runs with Mode already Search, so it ends in
        // OnClick_exeSearch rather than a list request.
        if (Search.GetComponent<Toggle>().isOn && ModeName.text != "検索" || Mode == "SearchByName") {
            ModeName.text = "検索";
            SearchByNameHeader.SetActive(false);
            SortButton.SetActive(true);
            ReloadButton.SetActive(false);

            SortPanel.SetActive(false);
            SearchBox.SetActive(true);
            ContentSortTitle.SetActive(false);
            SearchContentsTitle.SetActive(true);
            

            // 大きなフォルダの操作
            SearchContentPanel.transform.SetSiblingIndex(4);

            Mode = "Search";
            ContentController.GetComponent<ContentController>().modeSwitch(Mode);
            OnValueChanged();
        } else if (Search.GetComponent<Toggle>().isOn && ModeName.text == "検索") {
            // Reselecting the search tab only discards any pending keyword.
            searchword = null;
        }
        Mode = "Search";
        ContentController.GetComponent<ContentController>().modeSwitch(Mode);
    }

    /// <summary>
    /// Applies the chosen captions through OnValueChanged, then hides the sort panel.
    /// </summary>
    public void OnClick_SortAccept() {
        OnValueChanged();

        // Invoke calls the method by its name string, so renaming Disappear_SortPanel breaks this
        // call.
        Invoke("Disappear_SortPanel",0f);
    }

    /// <summary>
    /// Hides the sort panel and writes the tab's stored captions back onto the dropdowns, undoing
    /// unapplied picks.
    /// </summary>
    public void OnClick_SortCancel() {
        Invoke("Disappear_SortPanel",0f);

        if (Mode == "Home")
        {
            OrderSortList.GetComponent<Dropdown>().captionText.text = HomeOrderSortMethod;
            ContentsSortList.GetComponent<Dropdown>().captionText.text = HomeContentsSortMethod;
        }
        else if (Mode == "Favo")
        {
            OrderSortList.GetComponent<Dropdown>().captionText.text = FavoOrderSortMethod;
        }
        else if (Mode == "Search"){
            OrderSortList.GetComponent<Dropdown>().captionText.text = SearchOrderSortMethod;
            SearchContentsSortList.GetComponent<Dropdown>().captionText.text = SearchContentsSortMethod;
        }

    }
    /// <summary>
    /// Reads all three dropdown captions, stores them for the current tab, maps them to request
    /// parameters and starts the fetch. For example, in Home a caption mapping to "view" with
    /// "desc" gives SortContents(contents endpoint, "view", "desc", creator_name).
    /// </summary>
    public void OnValueChanged() {
        VRCheck();
        if (isVR) {
            Mode = RayController.ModeVR;
        }
        // All three captions are read every time, even for tabs that use only one of them.
        OrderSortMethod = OrderSortList.GetComponent<Dropdown>().captionText.text;
        ContentsSortMethod = ContentsSortList.GetComponent<Dropdown>().captionText.text;
        SearchContentsSortMethod = SearchContentsSortList.GetComponent<Dropdown>().captionText.text;

        switch(Mode) {
            case "Home":
            {
                HomeOrderSortMethod = OrderSortMethod;
                HomeContentsSortMethod = ContentsSortMethod;
                url = postURL_contents;
                if (!isVR) {
                    if (HomeContent.HasChild()) {
                        // Transform.Find expects the content child to be named Content(Clone), the
                        // name Unity gives an instantiated copy of a prefab named Content. Destroy
                        // is deferred to the end of the frame, so the old child still exists when
                        // SortContents runs.
                        Destroy(HomeContent.transform.Find("Content(Clone)").gameObject);
                    }
                }
                else if (isVR) {
                    foreach(Transform child in CCHome.transform){
                        Destroy(child.gameObject);
                    }
                }
                // Closes any open detail view so it does not show an item from the list being
                // replaced.
                DetailedPanel.SetActive(false);
                DetailedPanelVR.SetActive(false);
            }
            break;
            case "Favo":
            {
                FavoOrderSortMethod = OrderSortMethod;
                // Favourites use their own endpoint and ignore the contents filter.
                url = postURL_favo;
                if (!isVR) {
                    if (FavoContent.HasChild()) {
                        Destroy(FavoContent.transform.Find("Content(Clone)").gameObject);
                    }
                }
                else if (isVR) {
                    foreach(Transform child in CCHome.transform){
                        Destroy(child.gameObject);
                    }
                }
                
            }
            break;
            case "Search":
            {
                SearchOrderSortMethod = OrderSortMethod;
                // Search only stores its order caption here; the request is made by
                // OnClick_exeSearch below.
                url = postURL_contents;
            }
            break;
        }
            
        // Maps the order caption to a sort field and direction. A caption matching no case leaves
        // both unchanged.
        switch(OrderSortMethod) {
            case "投稿日時が新しい順":
                sort_item = "postdate";
                sort_type = "desc";
            break;
            case "投稿日時が古い順":
                sort_item = "postdate";
                sort_type = "asc";
            break;
            case "再生数が多い順":
                sort_item = "view";
                sort_type = "desc";
            break;
            case "お気に入りが多い順":
                sort_item = "favorite";
                sort_type = "desc";
            break;
            case "タイトル昇順（A to Z）":
                sort_item = "title";
                sort_type = "asc";
            break;
            case "タイトル降順（Z to A）":
                sort_item = "title";
                sort_type = "desc";
            break;
        }
        switch(ContentsSortMethod) {
            case "すべて":
                creator_name = null;
            break;
            case "投稿したもの":
                // The own-posts filter uses the display name read at Start.
                creator_name = displayName;
            break;
            case "公式コンテンツ":
                creator_name = "VRer!公式";
            break;
        }
        // Maps the search field caption to the API field name.
        switch(SearchContentsSortMethod) {
            case "タイトル":
                SearchMode = "title";
            break;
            case "タグ":
                SearchMode = "tag";
            break;
            case "投稿者":
                SearchMode = "creator_name";
            break;
        }
        // History is not a case above, so if this runs in History mode, url and the filter are
        // left from the previous request.
        if(Mode != "Search") {
            Debug.Log(url);
            ContentController.GetComponent<ContentController>().SortContents(url, sort_item, sort_type, creator_name);
        } else {
            OnClick_exeSearch();
        }
    }

    public void OnClick_Sort()
    {
        SortPanel.SetActive(true);
    }

    public void Disappear_SortPanel()
    {
        SortPanel.SetActive(false);
    }

    /// <summary>
    /// Runs a keyword search only in the frame the Return key went down. Called from OnValueChanged
    /// by a button click, it does nothing unless Return was pressed in that same frame.
    /// </summary>
    public void OnClick_exeSearch()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            searchword = SearchBox.GetComponent<InputField>().text;
            url = postURL_contents;
            Debug.Log("Searchword"+searchword);

            if(SearchContent.HasChild()) {
                // Old results are cleared before the empty check, so pressing Return on an empty
                // box clears the list without a new request.
                Destroy(SearchContent.transform.Find("Content(Clone)").gameObject);
            }


            // An empty box sends no request and leaves the search panel visible.
            if (searchword != "") {
                ContentController.GetComponent<ContentController>().SearchContents(url, sort_item, sort_type, SearchMode, searchword);
                SearchPanel.SetActive(false);
                Debug.Log(searchword);
                
            }
            Debug.Log(SearchMode);
            // Resetting to null lets the search-by-name handlers pass their "not empty" test next
            // time.
            searchword = null;
        }
    }

    public void OnClick_Enteringsearchword()
    {
        SearchPanel.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the current tab's list; Search and SearchByName are skipped, and DragRefreshSearch
    /// uses OnClick_Search instead.
    /// </summary>
    public void OnClick_Reload() {
        if(Mode != "Search" && Mode != "SearchByName") {
            // LoadingPanel2 is only turned on here; OnClick_ReturnDetailedPanel is the one place
            // in this class that turns it off.
            LoadingPanel2.SetActive(true);
            VRCheck();
            if (isVR) {
                Mode = RayController.ModeVR;
            }
            switch(Mode) {
                case "Home":
                OnValueChanged();
                break;
                case "Favo":
                OnValueChanged();
                break;
                // History is reloaded by clearing the panel first, because SwitchHistory is what
                // fills it and OnClick_History only calls it on an empty panel.
                case "History":
                    if (!isVR) {
                        if (HistoryContent.HasChild()) {
                            Destroy(HistoryContent.transform.Find("Content(Clone)").gameObject);
                        }
                    }
                    
                    else if (isVR){
                        foreach(Transform child in CCHome.transform){
                            Destroy(child.gameObject);
                        }
                    }
                    ContentController.GetComponent<ContentController>().SwitchHistory();
                break;
            }
            DetailedPanel.SetActive(false);
            DetailedPanelVR.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the search-by-name view listing posts by the creator shown in CreatorName, newest
    /// first.
    /// </summary>
    public void OnClick_SearchByCreator() {
        Debug.Log(CreatorName.GetComponent<Text>().text);
        Debug.Log(searchword);
        Mode = "SearchByName";
        ContentController.GetComponent<ContentController>().modeSwitch(Mode);
        DetailedPanel.SetActive(false);
        SearchByNameHeader.SetActive(true);

        ErrorPanel.SetActive(false);
        LoadingErrorPanel.SetActive(false);

        SearchByNameContentPanel.transform.SetSiblingIndex(4);

        // Passes unless searchword is exactly "": a null left by an earlier search passes too.
        if (searchword != "") {
            url = postURL_contents;
            // The keyword comes from the creator label, so an empty label clears old results but
            // skips the request below.
            searchword = CreatorName.GetComponent<Text>().text;
            SearchMode = "creator_name";
            /*Title,Tag, creator_name*/
            sort_item = "postdate";
            sort_type = "desc";

            int ChildCount = SearchByNameContent.transform.childCount;

            // The old result child is removed before the new search, so only one Content(Clone)
            // stays under the panel.
            bool HasChild = SearchByNameContent.HasChild();
            Debug.Log(ChildCount +"dayo");
            if (HasChild) {
                Destroy(SearchByNameContent.transform.Find("Content(Clone)").gameObject);
            }
            if (searchword != "") {
                ContentController.GetComponent<ContentController>().SearchContents(url, sort_item, sort_type, SearchMode, searchword);
                Debug.Log(searchword);
            }
            searchword = null;
        }
        // The header shows the creator name whether or not a request was sent.
        SearchName.text = CreatorName.GetComponent<Text>().text;
    }

    /// <summary>
    /// Opens the search-by-name view for a tag whose first character is a prefix to strip, newest
    /// posts first.
    /// </summary>
    public void OnClick_SearchByTag(string TagName) {
        Mode = "SearchByName";
        ContentController.GetComponent<ContentController>().modeSwitch(Mode);
        DetailedPanel.SetActive(false);
        SearchByNameHeader.SetActive(true);

        ErrorPanel.SetActive(false);
        LoadingErrorPanel.SetActive(false);

        SearchByNameContentPanel.transform.SetSiblingIndex(4);

        if (searchword != "") {
            url = postURL_contents;
            // Drops the first character, e.g. "#music" becomes "music". A lone "#" becomes "", so
            // no request is sent; an empty TagName makes Substring throw.
            string TagNameWOHash = TagName.Substring(1, TagName.Length-1);
            Debug.Log(TagNameWOHash+"できてる？");
            searchword = TagNameWOHash;
            SearchMode = "tag";
            /*Title,Tag, creator_name*/
            sort_item = "postdate";
            sort_type = "desc";

            if (SearchByNameContent.HasChild()) {
                Destroy(SearchByNameContent.transform.Find("Content(Clone)").gameObject);
            }
            if (searchword != "") {
                ContentController.GetComponent<ContentController>().SearchContents(url, sort_item, sort_type, SearchMode, searchword);
                Debug.Log(searchword);
            }
            searchword = null;
        }
        // The header keeps the tag with its prefix, as passed in.
        SearchName.text = TagName;
    }
    /// <summary>
    /// Leaves the search-by-name view, shows the detail panel again and restores Mode from the tab
    /// label.
    /// </summary>
    public void OnClick_ReturnDetailedPanel() {
        LoadingPanel2.SetActive(false);
        DetailedPanel.SetActive(true);
        SearchByNameHeader.SetActive(false);

        // Index 0 sends the search-by-name panel behind its siblings, undoing the
        // SetSiblingIndex(4) done when it opened.
        SearchByNameContentPanel.transform.SetSiblingIndex(0);


        if (ModeName.text == "Home")
        {
            Mode = "Home";
        }
        else if (ModeName.text == "お気に入り")
        {
            Mode = "Favo";
        }
        else if (ModeName.text == "閲覧履歴")
        {
            Mode = "History";
        }

        else if (ModeName.text == "検索") {
            // Only Search re-sends its mode to ContentController and recomputes SearchMode. The
            // creator and tag searches overwrote SearchMode, and the search tab's dropdown caption
            // is the value to restore.
            Mode = "Search";
            ContentController.GetComponent<ContentController>().modeSwitch(Mode);
            SearchContentsSortMethod = SearchContentsSortList.GetComponent<Dropdown>().captionText.text;
            switch(SearchContentsSortMethod) {
                case "タイトル":
                    SearchMode = "title";
                break;
                case "タグ":
                    SearchMode = "tag";
                break;
                case "投稿者":
                    SearchMode = "creator_name";
                break;
            }
        }

        Debug.Log(Mode);
    }

    /// <summary>
    /// Set by the fromURLReturn methods and cleared by OnClick_Home or OnClick_History once they
    /// have reloaded.
    /// </summary>
    bool fromURL;
    /// <summary>
    /// fromURL is set before the handler runs so OnClick_History reloads even if the history view
    /// is already showing.
    /// </summary>
    public void fromURLReturn() {
        fromURL = true;
        History.GetComponent<Toggle>().isOn = true;
        OnClick_History();
    }
    /// <summary>
    /// Same as fromURLReturn but returns to the Home tab.
    /// </summary>
    public void fromURLReturn_woLogin() {
        fromURL = true;
        Home.GetComponent<Toggle>().isOn = true;
        OnClick_Home();
    }

    public void AllClear() {
    }
    
    /// <summary>
    /// Starts at most one refresh until its coroutine sets CanRefresh back to true.
    /// </summary>
    public void OnDaragRefresh()
    {
        if (CanRefresh){     
            Debug.Log("Beforeclick");
            StartCoroutine(DragRefresh());
            CanRefresh = false;
        }
    }

    /// <summary>
    /// Favourites version of the drag handler; it shares the CanRefresh gate with the other tabs.
    /// </summary>
    public void OnDaragRefreshFavo()
    {
        if (CanRefresh){     
            Debug.Log("Beforeclick");
            StartCoroutine(DragRefreshFavo());
            CanRefresh = false;
        }
    }
    public void OnDaragRefreshHistory()
    {
        if (CanRefresh){     
            Debug.Log("Beforeclick");
            StartCoroutine(DragRefreshHistory());
            CanRefresh = false;
        }
    }

    public void OnDaragRefreshSearch()
    {
        if (CanRefresh){     
            Debug.Log("Beforeclick");
        }
    }
    
 
    /// <summary>
    /// Coroutine behind the Home pull-to-refresh. It reloads the current mode, ends the control's
    /// spinner, reopens the CanRefresh gate and notifies ContentController.
    /// </summary>
    private IEnumerator DragRefresh()
    {
        Debug.Log("reload");
        Debug.Log("Loading!!!!!");
        // Waits one frame before reloading, so the handler that started this coroutine sets
        // CanRefresh to false before it is set back to true below.
        yield return null;
        OnClick_Reload();
        // Each coroutine ends its own control; m_control2 and m_control3 belong to the favourites
        // and history versions.
        m_control.EndRefreshing();
        CanRefresh = true;
        ContentController.GetComponent<ContentController>().HeaderWClick();
    }

    private IEnumerator DragRefreshFavo()
    {
        Debug.Log("reload");
        Debug.Log("Loading!!!!!");
        yield return null;
        OnClick_Reload();
        m_control2.EndRefreshing();
        CanRefresh = true;
        ContentController.GetComponent<ContentController>().HeaderWClick();
    }

    private IEnumerator DragRefreshHistory()
    {
        Debug.Log("reload");
        Debug.Log("Loading!!!!!");
        yield return null;
        OnClick_Reload();
        m_control3.EndRefreshing();
        CanRefresh = true;
        ContentController.GetComponent<ContentController>().HeaderWClick();
    }

    /// <summary>
    /// Search counterpart; it calls OnClick_Search because OnClick_Reload does nothing in Search
    /// mode.
    /// </summary>
    private IEnumerator DragRefreshSearch()
    {
        Debug.Log("reload");
        Debug.Log("Loading!!!!!");
        yield return null;
        OnClick_Search();
        m_control4.EndRefreshing();
        CanRefresh = true;
        ContentController.GetComponent<ContentController>().HeaderWClick();
    }

    /// <summary>
    /// Returns to the Home tab with Mode preset, so OnClick_Reload takes the Home branch and
    /// refetches.
    /// </summary>
    public void fromVRmode() {
        DetailedPanel.SetActive(false);

        Home.GetComponent<Toggle>().isOn = true;
        Mode = "Home";
        OnClick_Reload();
    }

    /// <summary>
    /// Selects the Home toggle and runs the Home handler.
    /// </summary>
    public void temp_afterBlock() {
        Home.GetComponent<Toggle>().isOn = true;
        OnClick_Home();
    }

    /// <summary>
    /// Callers read isVR immediately after this call to choose between the flat panels and the
    /// CCHome container.
    /// </summary>
    public void VRCheck() {
        isVR = false;
    }
}
