// Stand-in for the Unity player and scene files: the scene 03_Content (camera rig, content builder, actions, avatars, chat) and the prefabs it loads from Resources, built in code.
using Photon.Pun;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SpatialTracking;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandardAssets.ImageEffects;
using VRCube;
using static Player.Kit;

namespace Player
{
    static partial class Scenes
    {
        static GameObject Res(string path, GameObject g) { Headless.RegisterResource(path, Asset(g)); return g; }

        static GameObject Mesh(string name, GameObject parent, params System.Type[] more)
        {
            var g = Go(name, parent, more);
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
            return g;
        }

        // Prefabs that Generate and Photon load by path: content object shells and the avatars.
        static void ContentResources()
        {
            Res("Prefabs/TimeKeeper", Off(Go("TimeKeeper", null, typeof(CounterClickHandler_Obj))));
            Res("Prefabs/Spotlight", Go("Spotlight", null, typeof(Light)));
            foreach (var (n, video) in new[] { ("Plane_picture", false), ("Plane_video", true) })
            {
                var p = Go(n, null, typeof(BoxCollider));
                if (video) Mesh("Plane", p, typeof(VideoPlayer)); else Mesh("Plane", p);
                Mesh("Plane_back", p);
                Res("Prefabs/" + n, p);
            }
            foreach (var (n, video) in new[] { ("Sphere_picture", false), ("Sphere_video", true) })
            {
                var s = Go(n);
                if (video) Mesh("360", s, typeof(VideoPlayer)); else Mesh("360", s);
                Res("Prefabs/" + n, s);
            }
            Res("Prefabs/SoundObject", Go("SoundObject", null, typeof(AudioSource)));
            Res("Prefabs/AnimatorController", Go("AnimatorController", null, typeof(Animator)));
            foreach (var n in new[] { "GamePlayer", "Rhea", "M07" })
            {
                var a = Go(n, null, typeof(PhotonView), typeof(Animator), typeof(AvatarGamePlayer));
                Go("UserName", Go("UserNameRoot", a, typeof(AvatarNameSetting)), typeof(TextMesh));
                Res(n, a);
            }
        }

        // One chat message: sender name, then the board (with its text) and the sender's icon button.
        static GameObject ChatNode()
        {
            var n = Ui("ChatNode", null, typeof(VerticalLayoutGroup));
            Txt("UserName", n);
            var c = Ui("Content", n, typeof(HorizontalLayoutGroup));
            Txt("Text", Ui("ChatBoard", c, typeof(Image)));
            Ui("ChatIcon", c, typeof(Image), typeof(Button));
            return Asset(n);
        }

        static void Content()
        {
            ContentResources();
            var chatNode = ChatNode();
            Begin();
            Reg("chatNodePrefab", chatNode);

            // the rig and the light live under "Instantiate" with the built content
            var inst = Go("Instantiate");
            var vrc = Go("VRCamera", inst, typeof(CharacterController));
            var cam = Go("MainCamera", vrc, typeof(Camera), typeof(ObjCtrl), typeof(SceneViewCamera), typeof(Move), typeof(Gyro), typeof(TrackedPoseDriver),
                typeof(UnityStandardAssets.ImageEffects.Bloom), typeof(SunShafts), typeof(Blur), typeof(NoiseAndGrain), typeof(VignetteAndChromaticAberration), typeof(SepiaTone));
            cam.tag = "MainCamera";
            Go("UICamera", vrc);
            Go("VRCamGroup", vrc, typeof(Move));
            Go("NoVRCamGroup", vrc);
            Go("Dlight", inst, typeof(Light));
            var tap = Go("TapEffect").AddComponent<TapEffect>();
            Go("TapParticle", tap.gameObject, typeof(ParticleSystem));

            var ac = Off(Go("ActionController")).AddComponent<ActionController>();
            var c3 = Go("ContentController_03", null, typeof(Transforming), typeof(ObjMotion)).AddComponent<ContentController_03>();
            var gen = Go("ViewerController").AddComponent<Generate>();
            Off(Go("RayController_03", null, typeof(RayController_03)));
            var av = Off(Go("AvatarController")).AddComponent<AvatarController>();
            Go("Participants_Root");
            var chat = Go("ChatController").AddComponent<ChatManager>();
            var ppv = Go("PostProcessVolume").AddComponent<PostProcessVolume>();
            ppv.profile = new PostProcessProfile();
            ppv.profile.AddSettings<AmbientOcclusion>();
            ppv.profile.AddSettings<AutoExposure>();
            ppv.profile.AddSettings<UnityEngine.Rendering.PostProcessing.Bloom>();
            ppv.profile.AddSettings<ChromaticAberration>();
            ppv.profile.AddSettings<ColorGrading>();
            ppv.profile.AddSettings<Grain>();
            ppv.profile.AddSettings<Vignette>();

            var nm = Ui("NormalMode", null, typeof(Canvas), typeof(CanvasScaler));
            Txt("contentTitle", nm);
            Ui("Info", nm);
            var kg = Ui("KeyGuide", nm);
            foreach (var n in new[] { "Look", "Zoom", "Home", "Walk", "Rise" }) Ui(n, kg);
            Ui("KeyGuide_Dummy", nm);
            Ui("zoomGuide", nm);

            // loading cover: thumbnail, counts and bars
            var lu = Ui("loadUI", nm, typeof(RawImage));
            Txt("LoadingObjNumber", lu);
            Ui("Loading", lu, typeof(Image));
            Ui("DLLoading", lu, typeof(Image));
            Txt("DLStatus", lu);
            Panel("Download", lu);
            Panel("Kurukuru", lu);
            var ce = Panel("ConnectionErrorPanel", nm, false);
            Btn(ce, gen, "CloseConnectionErrorPanel");
            Btn(ce, gen, "OnClick_toTop");

            // menu
            var mp = Panel("MenuPanel", nm, false);
            var open = Btn(nm, mp, "SetActive", "OpenMenu", true);
            open.onClick.AddPersistentListener(cam.GetComponent<SceneViewCamera>(), "set_enabled", false);
            Btn(mp, c3, "Onclick_toHome");
            Btn(mp, c3, "Reload", "ReloadButton");
            Btn(mp, gen, "OnClick_FocusReset", "ResetButton");
            Ui("VRButton", mp);
            Tgl(mp, null, null, "GyroSwitch");
            var sub = Ui("SubMenu", mp);
            Tgl(sub, av, "ThirdPersonView");
            Tgl(sub, av, "OtherPersonSwitch", on: true);
            Btn(sub, av, "RestPosition");
            Btn(mp, mp, "SetActive", "CloseMenu", false).onClick.AddPersistentListener(cam.GetComponent<SceneViewCamera>(), "set_enabled", true);
            Panel("ExitDialog", nm, false);

            // up and down: the UpDown component rides on UpDownController, which is on for contents with controller support
            var udc = Ui("UpDownController", nm);
            var ud = udc.AddComponent<UpDown>();
            foreach (var n in new[] { "Onclick_Up", "Onclick_Down", "Leaveclick" }) Btn(udc, ud, n);
            Ui("UpDown", nm);
            Ui("JoyController", nm);
            // two touch pads and the texts that tell where each is pushed
            var pads = Ui("InfoTouches", nm).AddComponent<InfoTouches>();
            Txt("LeftTouchText", pads.gameObject);
            Txt("RightTouchText", pads.gameObject);
            Panel("LeftTouchPad", pads.gameObject, true, typeof(SimpleTouchController)).GetComponent<RectTransform>().anchoredPosition = new Vector2(200, 200);
            Panel("RightTouchPad", pads.gameObject, true, typeof(SimpleTouchController)).GetComponent<RectTransform>().anchoredPosition = new Vector2(1720, 200);

            // chat
            Btn(nm, chat, "OpenChatPanel", "ChatButton_PC");
            Ui("ChatButton_Mobile", nm);
            Ui("ChatInputField", nm);
            var cs = Panel("ChatScreen", nm, false);
            cs.tag = "ChatScreen";
            var csp = cs.AddComponent<ChatScreenPos>();
            var area = Ui("ChatArea", Ui("ScrollRect", cs, typeof(ScrollRect)), typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
            area.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            Panel("DefaultNode", area);
            var bar = Ui("ChatScrollBar", cs, typeof(Image));
            bar.tag = "ChatScrollBar";
            var sbp = bar.AddComponent<ChatScrollBarPos>();
            Inp("ChatInputField_PC", cs, chat, "sendMessage");
            Btn(cs, cs, "SetActive", "CloseChat", false);
            Btn(Panel("ChatErrorPanel", nm, false), chat, "CloseChatErrorPanel");
            var fm = Ui("CP_FMenu", Panel("ChatMenuPanel", nm, false, typeof(PanelSlider_2)));
            Btn(fm, chat, "OpenChatBlockPanel");
            Btn(fm, chat, "CloseCP_FMenu");
            var cbp = Panel("ChatBlockPanel", nm, false);
            Btn(cbp, chat, "SetBlockUser");
            Btn(cbp, chat, "CloseChatBlockPanel");
            Btn(Panel("ChatAttentionPanel_pc", nm, false), chat, "CloseChatAttentionPanel");
            Btn(Panel("DisconnectionPanel_pc", nm, false), chat, "CloseDisconnectionPanel");
            Panel("FadeInPanel", nm);

            // VR loading cover (VR only; Generate still reads its parts)
            var luv = Ui("loadUIVR", Off(Ui("VRMode", null, typeof(Canvas))));
            Ui("Image", luv, typeof(RawImage));
            Txt("LoadingObjNumberVR", luv);
            Ui("LoadingVR", luv, typeof(Image));
            Ui("DLLoadingVR", luv, typeof(Image));
            Panel("DownloadVR", luv);
            Panel("KurukuruVR", luv);

            Set(c3, "fadeInTime", 1f);
            Set(gen, "skyboxs", new[] { new Material(Shader.Find("Skybox/Procedural")) { name = "Sky" } });
            Wire(c3, "Ccamera=VRCamera", "InstantiateParent=Instantiate", "NRResetButton=ResetButton", "ChatPanel=ChatScreen");
            Wire(gen, "RayController=RayController_03", "InstantiateParent=Instantiate", "mainCamera=MainCamera", "Ccamera=VRCamera", "PPV=PostProcessVolume");
            Wire(ac);
            Wire(av, "Ccamera=VRCamera");
            Wire(chat);
            Wire(ud, "CCamera=VRCamera", "Chtat_Inputfiled=ChatInputField_PC");
            Wire(csp);
            Wire(sbp);
            Wire(pads, "leftText=LeftTouchText", "rightText=RightTouchText", "leftController=LeftTouchPad", "rightController=RightTouchPad");
            Wire(tap, "tapEffect=TapParticle", "_camera=MainCamera");
        }
    }
}
