// Stand-in for the Unity player and scene files: the scene 02_Home2_PC (content lists, detail, sort and search, menu, block and report) and its prefabs, built in code.
using PullToRefresh;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
    static partial class Scenes
    {
        static readonly string[] Sorts = { "投稿日時が新しい順", "投稿日時が古い順", "再生数が多い順", "お気に入りが多い順", "タイトル昇順（A to Z）", "タイトル降順（Z to A）" };
        static readonly string[] Reports = { "Sexual", "性的な内容を含むコンテンツ", "Violent", "暴力的な内容を含むコンテンツ", "Offensive", "攻撃的または差別的な内容を含むコンテンツ",
            "Harmful", "有害または危険な行為", "ChildAbuse", "児童虐待", "Copyright", "著作権の侵害", "Terrorism", "テロリズムの助長", "Spam", "スパムまたは誤解を招くコンテンツ" };

        // A list entry: Item and its Button, and the children Item reads by index (3, 5, 7 and 9 are labels it doesn't read).
        static GameObject Card(string name, GameObject parent, bool item)
        {
            var c = Ui(name, parent, typeof(Button));
            if (item) c.AddComponent<Item>();
            Ui("thumbnail", c, typeof(RawImage));
            foreach (var n in new[] { "title", "creator", "viewsLabel", "views", "dateLabel", "date", "favosLabel", "favos", "descriptionLabel", "description", "date_detailed", "controller" })
                Txt(n, c);
            Txt("title", Ui("titleBand", c));
            Txt("contentsize", c);
            return c;
        }

        static GameObject Asset(GameObject g) => Headless.MakeAsset(g);

        static void Home()
        {
            // prefabs held by fields: the list body with its (inactive) item template, tag chip, block list entry, VR cards
            var list = Ui("Content", null, typeof(ItemControllerLimited));
            Off(Card("Item", list, true));
            var tag = Ui("Tag", null, typeof(Button));
            Txt("Text", tag);
            var blockNode = Ui("BlockUserListNode", null, typeof(Button));
            Txt("Text", blockNode);
            var nodeVR = Card("NodeVR", null, false);
            var vrParent = Ui("ContentVRParent");
            Ui("Slot", vrParent);
            var more = Ui("LoadMoreVR", null, typeof(Button), typeof(BoxCollider));
            more.tag = "LoadMoreCollider";
            var nullObj = Ui("NullObject");
            foreach (var p in new[] { list, tag, blockNode, nodeVR, vrParent, more, nullObj }) Asset(p);

            Begin();
            foreach (var (n, p) in new[] { ("Node2", list), ("Tag", tag), ("BlockUserListNode", blockNode), ("NodeVR", nodeVR), ("ContentVRParent", vrParent), ("LoadMoreVR", more), ("NullObject", nullObj) })
                Reg(n, p);
            Go("EventSystem", null, typeof(EventSystem));
            Go("target");
            var cc = Go("ContentController").AddComponent<ContentController>();
            var menu = Go("MenuController").AddComponent<MenuController>();
            var r2 = Go("02_ROOT", Go("ROOT"));
            Go("MainCamera", r2, typeof(Camera)).tag = "MainCamera";
            var nm = Ui("NormalMode", r2, typeof(Canvas), typeof(CanvasScaler));
            var vr = Off(Ui("VRModeRoot", r2, typeof(Canvas)));
            var ray = Off(Go("RayController", r2)).AddComponent<RayController>();
            var foot = Go("FooterController", r2).AddComponent<FooterController>();

            // header
            var head = Ui("Header", nm);
            Txt("ModeName", head);
            Btn(head, cc, "HeaderWClick");
            Btn(head, foot, "OnClick_Sort", "SortButton");
            Btn(head, foot, "OnClick_Reload", "ReloadButton");
            Ui("VRSWButton", head);
            Btn(head, menu, "OnClick_Menu");
            Inp("SearchBox", head, foot, "OnClick_exeSearch");
            Btn(head, foot, "OnClick_Enteringsearchword");
            var sbh = Panel("SearchByNameHeader", head);
            Txt("SearchName", sbh);
            Btn(sbh, foot, "OnClick_ReturnDetailedPanel");

            // the five lists: a panel each, brought to the front with SetSiblingIndex(4); the list body goes in its content
            var lists = Ui("Lists", nm, typeof(SafeAreaPadding));
            foreach (var n in new[] { "Home", "Favo", "History", "Search", "SearchByName" })
                Ui(n + "Content", Ui(n + "ContentPanel", lists), typeof(ScrollRect), typeof(UIRefreshControl));
            Panel("SearchPanel", nm, false);
            var sort = Panel("SortPanel", nm, false);
            Drop("OrderSortList", sort, Sorts);
            Ui("ContentSortTitle", sort);
            Drop("ContentsSortList", sort, "すべて", "投稿したもの", "公式コンテンツ");
            Ui("SearchContentsTitle", sort);
            Drop("SearchContentsSortList", sort, "タイトル", "タグ", "投稿者");
            Btn(sort, foot, "OnClick_SortAccept");
            Btn(sort, foot, "OnClick_SortCancel");

            // footer tabs
            var tabs = Ui("Footer", nm, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            foreach (var n in new[] { "Home", "Favo", "History", "Search" })
                Tgl(tabs.gameObject, foot, "OnClick_" + n, n, n == "Home", tabs);

            // detail
            var det = Panel("DetailedPanel", nm, false);
            var dp = Ui("DP_scrollRect", det, typeof(ScrollRect));
            Ui("detailedThumbnail", dp, typeof(RawImage));
            Txt("detailedTitle", dp);
            Txt("detailedCreator", dp).gameObject.AddComponent<Button>().onClick.AddPersistentListener(foot, "OnClick_SearchByCreator");
            foreach (var n in new[] { "detailedDate", "detailedViews", "detailedFavos", "detailedDescription", "detailedController", "detailedContentSize" })
                Txt(n, dp);
            Ui("TagArea", dp);
            Tgl(det, cc, "OnClick_regF", "FavoButton");
            Btn(det, menu, "OnClick_ContentPanelOpen", "ContentMenuButton");
            Btn(det, cc, "Onclick_toNext");
            Btn(det, cc, "Onclick_DetailedPanelClose");
            var ps = Ui("PictureSettings", det, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            foreach (var (n, q) in new[] { ("PS_L", "L"), ("PS_M", "M"), ("PS_H", "H") })
                Tgl(ps.gameObject, cc, "PictureSettings_" + q, n, q == "M", ps);

            // notices and errors
            Panel("ErrorPanel", nm, false);
            Btn(Panel("LoginErrorPanel", nm, false), menu, "OnClick_toLogin");
            Panel("LoadingPanel2", nm, false);
            Ui("slider", Panel("LoadingPanel", nm, false), typeof(Slider));
            Panel("WiFiConnectionPanel", nm, false);
            Btn(Panel("ConnectionErrorPanel", nm, false), cc, "OnClick_toTop");
            Btn(Panel("TimeoutPanel", nm, false), cc, "OnClick_retry");
            var cep = Panel("ContentErrorPanel", nm, false);
            var cp = Ui("CPanel", cep);
            Txt("ErrorCode", cp);
            Txt("Text", cp);
            Btn(cep, cc, "CloseContentErrorPanel");
            var cep2 = Panel("ContentErrorPanel2", nm, false);
            Txt("ShowErrorCode2", cep2);
            Btn(cep2, cc, "CloseContentErrorPanel2");
            Btn(Panel("NoticeConnection_2", Ui("bgPanel", nm), false), cc, "OnClick_WiFiConnectionClose");
            Btn(Panel("ControllerNotificationPanel", nm, false), cc, "CNPClose");
            Panel("ExitDialog", nm, false);

            // menu
            var mp = Panel("MenuPanel", nm, false);
            Txt("DisplayNameField", mp);
            Ui("Usericon", mp, typeof(RawImage));
            foreach (var n in new[] { "OnClick_toTerm", "OnClick_toAbout", "OnClick_toSetting", "Onclick_Contact" }) Btn(mp, menu, n);
            Txt("LogoutField", Btn(mp, menu, "exec_logout").gameObject, "ログアウト");
            Btn(mp, mp, "SetActive", "CloseMenu", false).onClick.AddPersistentListener(menu, "OnClick_PanelClose");
            var tp = Panel("TermPanel", mp, false);
            Txt("Term", Ui("TP_scrollRect", tp, typeof(ScrollRect)));
            Btn(tp, menu, "OnClick_PanelClose");
            var ap = Panel("AboutPanel", mp, false);
            Txt("About", Ui("AP_scrollRect", ap, typeof(ScrollRect)));
            Btn(ap, menu, "OnClick_PanelClose");
            var sp = Panel("SettingPanel", mp, false);
            Txt("SettingTitle", sp);
            Btn(sp, null, null, "SettingReturnButton");
            var sib = Ui("SettingItem_Block", sp);
            foreach (var n in new[] { "Select_BlockContentList", "Select_BlockUserList", "Select_AllBlockContentClear" }) Btn(sib, cc, n);
            Btn(sp, cc, "Select_ControllerSetting");
            Btn(sp, menu, "OnClick_PanelClose");
            Ui("BlockListArea", Panel("BlockListPanel", sp, false));
            var bcp = Panel("BlockContents_ConfirmPanel", sp, false);
            Btn(bcp, cc, "Close_BlockContents_ConfirmPanel", "yes_button");
            Btn(bcp, cc, "Close_BlockContents_ConfirmPanel");
            var cl = Panel("ControllerList", sp, false).AddComponent<ToggleGroup>();
            foreach (var n in new[] { "Controller_Xbox", "Controller_Sony4", "Controller_Sony5" }) Tgl(cl.gameObject, null, null, n, group: cl);

            // content menu: block and report (the default choices are found by path)
            var cpn = Panel("ContentPanel", nm, false);
            var cm = Panel("ContentMenu", cpn);
            foreach (var n in new[] { "OnClick_BlockMenuOpen", "OnClick_ReportMenuOpen", "OnClick_ContentPanelClose" }) Btn(cm, menu, n);
            var bm = Panel("BlockMenu", cpn, false);
            var bt = Ui("Toggle", Ui("ScrollArea", bm), typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            Tgl(bt.gameObject, null, null, "Content", group: bt, label: "このコンテンツをブロック");
            Tgl(bt.gameObject, null, null, "User", group: bt, label: "この投稿者をブロック");
            Btn(bm, cc, "OnClick_Block");
            Btn(bm, menu, "OnClick_BlockMenuClose");
            var rm = Panel("ReportMenu", cpn, false);
            var rt = Ui("Toggle", Ui("ScrollArea", rm, typeof(ScrollRect)), typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            for (int i = 0; i < Reports.Length; i += 2) Tgl(rt.gameObject, null, null, Reports[i], group: rt, label: Reports[i + 1]);
            Btn(rm, cc, "OnClick_Report");
            Btn(rm, menu, "OnClick_ReportMenuClose");
            Btn(Panel("ReportConfirmationPanel", cpn, false), menu, "OnClick_ContentPanelClose");

            // VR home (inactive on PC; only its panels and quality toggles are set)
            var vc = Ui("VRCanavas", vr);
            var cevr = Panel("ContentErrorPanelVR", Ui("Menu", vc), false);
            Txt("ErrorCode", cevr);
            Txt("Message", cevr);
            foreach (var n in new[] { "ContentErrorPanel2VR", "ErrorPanelVR", "ConnectionErrorPanelVR" }) Panel(n, vc, false);
            var detVR = Panel("DetailedPanelVR", vc, false);
            var ccHome = Ui("CCHome", vc);
            var psv = Ui("PictureSettingsVR", vc, typeof(ToggleGroup)).GetComponent<ToggleGroup>();
            foreach (var (n, q) in new[] { ("PS_L_VR", "L"), ("PS_M_VR", "M"), ("PS_H_VR", "H") })
                Tgl(psv.gameObject, cc, "PictureSettings_" + q, n, q == "M", psv);
            Panel("FadeInPanel", nm);

            const string block = "BlockMenu/ScrollArea/Toggle", report = "ReportMenu/ScrollArea/Toggle";
            Set(cc, "fadeInTime", 1f);
            Wire(cc, "Root=02_ROOT", "VRMode=VRModeRoot", "RayControllerObject=RayController", "scaler=NormalMode", "ShowErrorCode=ContentErrorPanel/CPanel/ErrorCode",
                "ContentMenuPanel=ContentPanel", "BlockToggle=" + block, "ReportToggle=" + report, "FooterController_Pub=FooterController");
            Wire(foot, "LoadingErrorPanel=LoginErrorPanel", "CreatorName=detailedCreator", "m_control=HomeContent", "m_control2=FavoContent",
                "m_control3=HistoryContent", "m_control4=SearchContent", "m_control5=SearchByNameContent");
            Wire(menu, "BCtoggle=" + block, "REtoggle=" + report, "BlockContentsList=BlockListPanel");
            Set(ray, "ThreeColumns", ccHome, "DetailedPanelVR", detVR);
        }
    }
}
