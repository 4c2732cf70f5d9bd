// Stand-in for the Unity player and scene files: the scene 01_Login (login form, terms, notices) built in code.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
    static partial class Scenes
    {
        static void Login()
        {
            Begin();
            var es = Go("EventSystem", null, typeof(EventSystem)).GetComponent<EventSystem>();
            var lc = Go("LoginController").AddComponent<LoginController>();
            lc.gameObject.AddComponent<NavigationController>();
            var ui = Ui("scaler", null, typeof(Canvas), typeof(CanvasScaler));

            // the form, in Tab order
            es.firstSelectedGameObject = Inp("mail", ui, lc, "NextFocus").gameObject;
            Inp("pass", ui, lc, "LoginFocus").contentType = InputField.ContentType.Password;
            Tgl(ui, null, null, "recoedToggle");
            Btn(ui, lc, "exec_login", "LoginButton");
            Btn(ui, lc, "OnClick_ShowPassword");
            Btn(ui, lc, "OnClick_woLogin");
            Btn(ui, lc, "ForgetPass");
            Btn(ui, lc, "GetAccount");
            Btn(ui, lc, "OnClick_OpenCodePanel");
            Btn(ui, lc, "CachePanelOpen");
            Btn(ui, lc, "OnClick_TermAgreementRest");
            Txt("PC_ErrorMessage", ui).gameObject.AddComponent<TextController>(); // the message shakes
            Panel("loadUICircle", ui, false);
            Ui("slider", Panel("loadUI", ui, false), typeof(Slider));

            var term = Panel("TermPanel_PC", ui);
            Txt("Term_PC", term);
            Tgl(term, lc, "Bool_TermAgreement");
            Btn(term, lc, "OnClick_Close");

            Btn(Panel("CodePanel", ui), lc, "OnClick_CloseCodePanel");
            Btn(Panel("CachePanel", ui), lc, "CachePanelClose");
            Btn(Panel("WiFiConnectionPanel", ui), lc, "OnClick_WiFiConnectionClose");
            Btn(Panel("ConnectionErrorPanel", ui), lc, "OnClick_retry");
            Btn(Panel("UpdateNotificationPanel", ui), lc, "OnClick_OpenStore");
            var maint = Panel("MaintenanceNotificationPanel", ui);
            Txt("Message", Ui("Window", maint));
            Btn(maint, lc, "OnClick_toTop");
            Panel("ExitDialog", ui);
            Wire(lc);
        }
    }
}
