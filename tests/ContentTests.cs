/*
 * Tests the content scene end to end: each test logs in, opens a content from the home list with
 * Open, and asserts on the text dump from App.Show or on engine objects found by path. Frames
 * advance only inside App.Until waits and the wait or hold commands, so timed actions, downloads
 * and animations progress only there. Several tests write an inline content document to the server
 * folder's docs/gallery.json before opening content 1005, and the objects they then check come
 * from that JSON. Server-side visit counts are read back from state.json in the same folder.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// 03_Content: a content opened from the home list as a user does, its objects, actions and controls.
public class ContentTests
{
    // Clicks the list entry, then the play button of the detail (Open: and waits until the content is built).
    internal static App Open(App app, string id) => Built(Play(app, id));

    /// <summary>
    /// Waits until the list entry has a non-empty title before clicking it; while the entry does
    /// not exist yet, the null-conditional gives null and null &gt; 0 is false, so the wait goes
    /// on. The next button is pressed without waiting for the build, which lets the error tests
    /// watch a failed load.
    /// </summary>
    static App Play(App app, string id)
    {
        app.Until(() => App.Go(id)?.transform.Find("title").GetComponent<Text>().text.Length > 0, "entry " + id);
        app.Do("click " + id);
        app.Until(() => App.Active("DetailedPanel"), "detail of " + id);
        app.Do("click Onclick_toNext");
        return app;
    }

    internal static App Built(App app)
    {
        // Both conditions are required: the title object must exist and the loading overlay must
        // be inactive.
        app.Until(() => App.Go("contentTitle") != null && !App.Active("loadUI"), "content built");
        return app;
    }

    // The views the server counted for a content (each built content registers a visit).
    static int Views(App app, string id) => (int?)System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(app.ServerDir, "state.json")))["views"][id] ?? 0;

    /// <summary>
    /// Matches the path followed by a space, so "Instantiate/10002_1" picks the object's own line
    /// and not a child line such as "Instantiate/10002_1/arm"; returns an empty string when no line
    /// matches, so callers can compare or search it without null checks.
    /// </summary>
    static string Line(string screen, string path) => screen.Split('\n').FirstOrDefault(l => l.Contains(path + " ")) ?? "";

    /// <summary>
    /// Checks one content's whole build: placement from its document, picture sizes, materials, a
    /// text, lights, skybox and an audio clip, then that the server counted exactly one visit.
    /// </summary>
    [Fact]
    public void OpenContent_BuildsItsObjects()
    {
        using var app = Open(new App().Login(), "1001");
        var s = app.Show();
        Assert.Contains("NormalMode/contentTitle \"はじめてのVR展示室\"", s);
        Assert.Contains("Instantiate/VRCamera at (0, 1.6, -4) rot (5, 0, 0)", s);
        // The x scale 1.33 equals the picture's width over its height, 1024/768.
        Assert.Contains("30001_poster.png/Plane [mesh Plane (Instance) 1024x768] at (-2, 1.5, 2) rot (0, 0, 0) scale (1.33, 1, 1)", s);
        Assert.Contains("30002_intro.mp4/Plane [mesh Plane] [video playing] at (0, 1.5, 3)", s);
        Assert.Contains("30003_hall.jpg/360 [mesh 360 (Instance) 4096x2048]", s);
        Assert.Contains("100012_1/New Text \"ようこそ\" [mesh Font Material (Instance)] at (0, 2.8, 2)", s);
        Assert.Contains("10001_1/color_body [mesh body (Instance),trim (Instance)] at (2, 1, 2)", s);
        Assert.Contains("10001_1/arm [mesh metal] at (2.5, 1.2, 2) rot (0, 0, 45)", s);
        Assert.DoesNotContain("loadUI", s);
        Assert.Equal(new Color(0.2f, 0.6f, 1, 1), App.Go("color_body").GetComponent<Renderer>().material.color);
        Assert.Equal("ambient", App.Go("30004_ambient.wav").GetComponent<AudioSource>().clip.name);
        var spot = App.Go("100050_1").GetComponent<Light>();
        Assert.Equal((new Color(1, 1, 0.8f, 1), 2f, 40f, new Vector3(2, 3, 2)), (spot.color, spot.intensity, spot.spotAngle, spot.transform.position));
        var sun = App.Go("Dlight").GetComponent<Light>();
        Assert.Equal((new Color(1, 0.96f, 0.9f, 1), 1.1f), (sun.color, sun.intensity));
        Assert.Equal("Sunset", RenderSettings.skybox.name);
        // The visit is counted on the server side, so the test waits for state.json instead of
        // reading it once.
        app.Until(() => Views(app, "1001") == 1, "visit registered");
    }

    [Fact]
    public void ClickedTrigger_RunsItsActionsInOrder()
    {
        using var app = Open(new App().Login(), "1002");
        // The second cube starts at y 0.5 with no turn and unit scale, the state the trigger's
        // groups then change.
        Assert.Contains("Instantiate/10002_2 [mesh cube] at (1.5, 0.5, 2) rot (0, 0, 0) scale (1, 1, 1)", app.Show());
        app.Do("click 10002_1");
        // group 1: move up, turn and the chime; group 2: scale; group 3: hide and move back; group 4: show again
        app.Until(() => app.Show().Contains("30005_chime.wav [audio playing]"), "chime");
        // Each wait looks for the next state in order: raised and turned, then gone from the dump,
        // then back down at scale 2 while keeping the turn.
        app.UntilShown("Instantiate/10002_2 [mesh cube] at (1.5, 1.5, 2) rot (0, 90, 0)");
        // A hidden object drops out of the dump entirely, so its absence is the hidden state.
        app.Until(() => !app.Show().Contains("Instantiate/10002_2 "), "cube hidden");
        app.UntilShown("Instantiate/10002_2 [mesh cube] at (1.5, 0.5, 2) rot (0, 90, 0) scale (2, 2, 2)");
        // The clicked cube itself stays where it was placed.
        Assert.Contains("Instantiate/10002_1 [mesh cube] at (-1.5, 0.5, 2) rot (0, 0, 0) scale (1, 1, 1)", app.Show());
    }

    [Fact]
    public void Timeline_RunsItsActions_AndALinkOpensTheBrowser()
    {
        using var app = Open(new App().Login(), "1003");
        var avatar = App.Go("10003_1");
        app.UntilShown("Instantiate/10002_1 [mesh cube] at (1.5, 1.5, 1)");
        // The motion counts as running only when the animator is enabled and holds the controller
        // named wave.
        app.Until(() => avatar.GetComponent<Animator>().enabled && avatar.GetComponent<Animator>().runtimeAnimatorController?.name == "wave", "wave motion");
        var face = avatar.GetComponent<VRM.VRMBlendShapeProxy>();
        app.Until(() => face.GetValue(VRM.BlendShapeKey.CreateFromPreset(VRM.BlendShapePreset.Joy)) >= 1, "joy face");
        app.Until(() => Line(app.Show(), "Instantiate/10002_1").Contains(", 180, 0) scale"), "cube turned");
        app.Until(() => !avatar.GetComponent<Animator>().enabled, "motion ends");
        // No link opens while the timeline runs, even though the cube is the link's trigger.
        Assert.Empty(Headless.OpenedUrls);
        // the cube is a trigger once the timeline is over
        app.Until(() => { app.Do("click 10002_1"); return Headless.OpenedUrls.Count > 0; }, "link opened");
        Assert.Contains("opened https://www.viewer-portal.example/", app.Show());
    }

    [Fact]
    public void DoorAction_MovesToAnotherContent()
    {
        using var app = Open(new App().Login(), "1002");
        app.Do("click 10004_1");
        // An object of content 1001 appearing shows that the door has started loading the other
        // content.
        app.UntilShown("30001_poster.png/Plane");
        var s = Built(app).Show();
        Assert.Contains("30001_poster.png/Plane [mesh Plane (Instance) 1024x768]", s);
        Assert.Contains("Instantiate/VRCamera at (0, 1.6, -4) rot (5, 0, 0)", s);
        // None of the first content's objects survive the move.
        Assert.DoesNotContain("10002_1", s);
        Assert.DoesNotContain("10004_1", s);
        // The visit is counted for the content moved to.
        app.Until(() => Views(app, "1001") == 1, "visit of 1001 registered");
        // a reload rebuilds the content moved to, not the first one
        app.Do("click OpenMenu", "click ReloadButton");
        // After a reload the picture is there and the door object is not, so the reload built the
        // content moved to.
        s = Built(app).Show();
        Assert.Contains("30001_poster.png/Plane [mesh Plane (Instance) 1024x768]", s);
        Assert.DoesNotContain("10004_1", s);
    }

    /// <summary>
    /// The two data rows reach home by the menu's home button or by the Escape key; the ';'
    /// separates commands that are run one after another.
    /// </summary>
    [Theory]
    [InlineData("click OpenMenu;click Onclick_toHome")]
    [InlineData("key Escape")]
    public void Reload_ThenBackHome(string home)
    {
        using var app = Open(new App().Login(), "1002");
        app.Do("click 10002_1");
        app.UntilShown("Instantiate/10002_2 [mesh cube] at (1.5, 1.5, 2)");
        app.Do("click OpenMenu", "click ReloadButton");
        // Pressing reload also closes the menu.
        Assert.False(App.Active("MenuPanel"));
        var s = Built(app).Show();
        // The cube is back at its start, so a reload drops all state the trigger's actions left
        // behind.
        Assert.Contains("Instantiate/10002_2 [mesh cube] at (1.5, 0.5, 2) rot (0, 0, 0) scale (1, 1, 1)", s);
        // Exactly one door object after the reload means the rebuild replaced the objects instead
        // of adding a second set.
        Assert.Single(s.Split('\n'), l => l.Contains("Instantiate/10004_1 "));
        app.Do(home.Split(';'));
        app.Until(() => App.Go("contentTitle") == null, "content closed");
        s = app.Show();
        Assert.Contains("ROOT/02_ROOT/NormalMode/Header/ModeName \"Home\"", s);
        Assert.Contains("HomeContent/Content(Clone)/1002/title \"クリックで動く部屋\"", s);
        Assert.DoesNotContain("Instantiate", s);
        // Going home after a successful load shows no error panel.
        Assert.DoesNotContain("ContentErrorPanel", s);
    }

    [Fact]
    public void UpDown_MovesTheCameraRig()
    {
        // 夕焼けの部屋: controller support, no chat
        using var app = Open(new App().Login(), "1006");
        float Y() => App.Go("VRCamera").transform.position.y;
        float y0 = Y();
        // The up button moves the rig only while pressed; clicking Leaveclick ends the press.
        app.Do("click Onclick_Up", "wait 0.3", "click Leaveclick");
        float y1 = Y();
        Assert.True(y1 > y0 + 0.1f, $"up: {y0} -> {y1}");
        app.Do("wait 0.2");
        // Once released, the height stays put to three decimals.
        Assert.Equal(y1, Y(), 3);
        app.Do("click Onclick_Down", "wait 0.3", "click Leaveclick");
        Assert.True(Y() < y1 - 0.1f, $"down: {y1} -> {Y()}");
        float y2 = Y();
        app.Do("hold 0.3 UpArrow");
        // Held for 0.3 s at the 1 m/s named in the message, the rise should be about 0.3 m, which
        // lies inside the 0.1 to 0.5 bounds.
        Assert.True(Y() > y2 + 0.1f && Y() < y2 + 0.5f, $"key up at 1 m/s: {y2} -> {Y()}");
        float yPad = Y();
        // A pad axis of -1 moves the rig down.
        app.Do("hold 0.3 ArrowKey7=-1"); // the gamepad's pad (Xbox layout)
        Assert.True(Y() < yPad - 0.1f, $"pad down: {yPad} -> {Y()}");
        // not while the menu is open
        app.Do("click OpenMenu");
        float y3 = Y();
        app.Do("click Onclick_Up", "wait 0.3", "click Leaveclick");
        // With the menu open, pressing up leaves the height unchanged.
        Assert.Equal(y3, Y(), 3);
    }

    [Fact]
    public void HeldInput_WalkTurnLookAndZoom()
    {
        using var app = Open(new App().Login(), "1006");
        app.Until(() => App.Go("Participants_Root/あき") != null, "own avatar");
        Transform rig = App.Go("VRCamera").transform, eye = App.Go("MainCamera").transform;
        var avatar = App.Go("Participants_Root/あき").GetComponent<Animator>();
        bool walking = false;
        // The Move flag is already false again once the hold ends, so this per-frame hook latches
        // whether it was set on any frame of the walk.
        Headless.OnFrame += () => walking |= avatar.GetBool("Move");
        var p = rig.position;
        app.Do("hold 0.5 W");
        // Walking forward for 0.5 s must raise z by more than 0.3, set Move while walking and
        // clear it afterwards.
        Assert.True(rig.position.z > p.z + 0.3f && walking && !avatar.GetBool("Move"), $"walked: {p} -> {rig.position}");
        app.Do("hold 0.3 TurnXbox=1");
        Assert.True(rig.eulerAngles.y > 5, "turned: " + rig.eulerAngles);
        float yaw = rig.eulerAngles.y;
        app.Do("hold 0.3 Mouse X=1, Mouse Y=-1");
        Assert.Equal(yaw, rig.eulerAngles.y, 3); // looking needs the button
        app.Do("hold 0.3 Mouse0, Mouse X=1, Mouse Y=-1");
        // With Mouse0 held, the same mouse axes turn the rig's yaw and pitch the eye camera.
        Assert.True(rig.eulerAngles.y > yaw + 5 && eye.localEulerAngles.x > 5, $"looked: {rig.eulerAngles} {eye.localEulerAngles}");
        app.Do("hold 0.3 Mouse ScrollWheel=1");
        // Scrolling narrows the field of view below 60 degrees.
        Assert.True(eye.GetComponent<Camera>().fieldOfView < 60, "zoomed in");
    }

    [Fact]
    public void ThirdPersonView_PutsTheCameraBehindTheAvatar()
    {
        using var app = Open(new App().Login(), "1006");
        app.Until(() => App.Go("Participants_Root/あき") != null, "own avatar");
        var cam = App.Go("MainCamera").GetComponent<Camera>();
        // 1 << 16 is the mask bit of layer 16, culled by the camera in first person and drawn in
        // third person.
        Assert.Equal(0, cam.cullingMask & 1 << 16);
        app.Do("click OpenMenu", "click ThirdPersonView");
        // The choice is stored in PlayerPrefs as ON or OFF under this key.
        Assert.Equal("ON", PlayerPrefs.GetString("ThirdParsonView"));
        Assert.NotEqual(0, cam.cullingMask & 1 << 16);
        var avatar = App.Go("Participants_Root/あき").transform;
        var rig = App.Go("VRCamera").transform;
        Assert.Equal(1.6f, rig.position.y, 3);
        // Stepping 3 m back from the avatar along the rig's forward, at the avatar's height, must
        // land on the rig's position; the rig itself stays at y 1.6.
        Assert.True(Vector3.Distance(avatar.position - rig.forward * 3, rig.position with { y = avatar.position.y }) < 0.01f, "3 m behind the avatar");
        app.Do("click ThirdPersonView");
        Assert.Equal("OFF", PlayerPrefs.GetString("ThirdParsonView"));
        Assert.Equal(0, cam.cullingMask & 1 << 16);
        // Back in first person, the rig sits at the avatar's position raised to 1.6.
        Assert.True(Vector3.Distance(avatar.position with { y = 1.6f }, rig.position) < 0.01f, "back at the avatar's eyes");
        var at = rig.position;
        app.Do("hold 0.5 W");
        // Walking must move the rig more than 0.5 m while it stays at the avatar's eye point, so
        // the avatar moves along with it.
        Assert.True(Vector3.Distance(at, rig.position) > 0.5f && Vector3.Distance(avatar.position with { y = 1.6f }, rig.position) < 0.01f, "the avatar walks along");
    }

    // A vector `show` prints after key ("at", "rot") on the line of path.
    static Vector3 Shown(string screen, string path, string key)
    {
        // Cuts the text between key and "(" and the next ")", then parses with the invariant
        // culture because the dump prints dots; "at (0, 1.5, 2)" gives (0, 1.5, 2). A missing line
        // or key throws, which fails the test.
        var v = Line(screen, path).Split(key + " (")[1].Split(')')[0].Split(", ").Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    // 夕焼けの部屋: a panel whose picture loads from a URL, a shape spinning, one swaying and a cube facing the camera.
    [Fact]
    public void BundleComponents_SpinSwayLookAtAndLoadTexture()
    {
        using var app = Open(new App().Login(), "1006");
        // The 64x36 size shows that the picture loaded from the URL has replaced the panel's
        // texture.
        app.UntilShown("Instantiate/10005_1 [mesh panel (Instance) 64x36] at (0, 1.5, 2)");
        var s = app.Show();
        var ys = new List<float>();
        // Ten samples 0.2 s apart cover two seconds of the sway.
        for (int i = 0; i < 10; i++) ys.Add(Shown(app.Do("wait 0.2").Show(), "10005_1/floater", "at").y);
        // The rotation differs from the first snapshot, so the spinner keeps turning.
        Assert.NotEqual(Shown(s, "10005_1/spinner", "rot"), Shown(app.Show(), "10005_1/spinner", "rot"));
        // The swing must exceed 0.1 and stay within 0.2 of the rest height 1.5; 0.21 leaves slack
        // for rounding in the dump.
        Assert.True(ys.Max() - ys.Min() > 0.1f && ys.All(y => Mathf.Abs(y - 1.5f) < 0.21f), "sways within 0.2: " + string.Join(" ", ys));
        var cube = Shown(s, "Instantiate/10002_1", "at");
        var facing = Quaternion.Euler(Shown(s, "Instantiate/10002_1", "rot")) * Vector3.forward;
        // All values come from the same snapshot s, so the cube's forward and the direction to the
        // camera belong to one frame and must lie within 1 degree.
        Assert.True(Vector3.Angle(facing, Shown(s, "Instantiate/VRCamera", "at") - cube) < 1, "cube faces the camera");
    }

    // The scenes' small behaviours: the login error shakes, the home lists keep to the safe area, a tap in a content
    // emits a particle where it lands, and the touch pads tell where they are pushed.
    [Fact]
    public void SceneBehaviours_ShakingTextSafeAreaTapAndTouchPads()
    {
        using var app = new App();
        app.UntilShown("LoginButton");
        // A wrong password produces the login error the test then watches.
        app.Do("type mail aki@example.com", "type pass wrong", "click LoginButton");
        app.UntilShown("PC_ErrorMessage \"");
        var glyph = Line(app.Show(), "PC_ErrorMessage");
        // The error line changing between frames shows that the text moves.
        app.Until(() => Line(app.Show(), "PC_ErrorMessage") != glyph, "the message shakes");
        app.Login();
        // Anchors from (0, 0) to (1, 1) with no offset mean the list fills the whole area it is
        // given.
        Assert.Contains("NormalMode/Lists pos (0, 0) anchors (0, 0)-(1, 1)", app.Show());
        Open(app, "1001").Do("click 30001_poster.png");
        Assert.Contains("[particles 1]", app.Show("TapEffect"));
        // The particle's z above 1 puts it in front of the camera.
        Assert.True(App.Go("TapParticle").transform.position.z > 1, "the particle lands in front of the camera");
        app.Do("drag LeftTouchPad 250 150 hold");
        Assert.Contains("LeftTouchText \"Left Touch:\\nx: 0.5\\ny: -0.5\"", app.Show("InfoTouches"));
        app.Do("release");
        // Letting go resets both axes to 0.
        Assert.Contains("LeftTouchText \"Left Touch:\\nx: 0\\ny: 0\"", app.Show("InfoTouches"));
    }

    // A content placing the small behaviours: a video that faces the camera, a text turning about y only, a model with a
    // child, and a trigger that hides and shows the video, lifts the camera and scales the child to a world size.
    const string Behaviours = @"{
  ""VRCamera"": {""position"": [0, 1.6, -4], ""rotation"": [0, 0, 0]},
  ""video_1"": {""sozai_id"": ""30002"", ""file"": ""30002_intro.mp4"", ""loop"": ""True"", ""position"": [-2, 1.5, 2], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1], ""lookatcamera"": ""True"", ""y_lock"": ""False""},
  ""100012_1"": {""sozai_id"": ""100012"", ""text"": ""Hi"", ""color"": [1, 1, 1, 1], ""alignment"": ""Center"", ""style"": ""Bold"", ""position"": [2, 2.8, 2], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1], ""lookatcamera"": ""True"", ""y_lock"": ""True""},
  ""10001_1"": {""sozai_id"": ""10001"", ""position"": [0, 0, 3], ""rotation"": [0, 0, 0], ""scale"": [2, 2, 2], ""children"": {""arm"": {""sozai_id"": ""null"", ""position"": [0.8, 2, 3], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1]}}},
  ""10002_1"": {""sozai_id"": ""10002"", ""position"": [0, 0.5, 1], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1]},
  ""Trigger"": {""10002_1"": {
    ""1_1"": {""type"": ""disappear"", ""obj"": ""30002_intro.mp4""},
    ""1_2"": {""type"": ""move"", ""obj"": ""VRCamera"", ""position"": [""0"", ""4"", ""-4""], ""time"": ""1""},
    ""2_1"": {""type"": ""appear"", ""obj"": ""30002_intro.mp4""},
    ""2_2"": {""type"": ""scale"", ""obj"": ""10001_1/arm"", ""scale"": [""2"", ""2"", ""2""], ""time"": ""0.5""}}}
}";

    [Fact]
    public void BehaviourComponents_LookAtBillboardVideoTransforming()
    {
        using var app = new App().Login();
        // The document is written before Open, so content 1005 is built from it.
        File.WriteAllText(Path.Combine(app.ServerDir, "docs", "gallery.json"), Behaviours);
        Open(app, "1005");
        Transform cam = App.Go("VRCamera").transform, video = App.Go("30002_intro.mp4").transform, text = App.Go("100012_1").transform, arm = App.Go("arm").transform;
        var player = video.Find("Plane").GetComponent<VideoPlayer>();
        float Facing(Transform t) => Vector3.Angle(t.forward, cam.position - t.position);
        void Check()
        {
            app.Do("wait 0.1"); // the behaviours turn in Update, before this frame's camera moves
            Assert.True(Facing(video) < 1, "video faces the camera");
            // The y component is zeroed because the text has y_lock set and only turns about the
            // vertical axis.
            Assert.True(Vector3.Angle(text.forward, (cam.position - text.position) with { y = 0 }) < 1, "text turns level to the camera");
        }
        Check();
        // The child's document scale 1 appears as world scale 1, although its parent is scaled 2.
        Assert.Equal(1, arm.lossyScale.x, 3);
        app.Do("click 10002_1");
        // Group 1 hides the video and stops it; group 2 shows it and starts it again.
        app.Until(() => !video.gameObject.activeSelf && !player.isPlaying, "video hidden and stopped");
        app.Until(() => video.gameObject.activeSelf && player.isPlaying, "video shown and playing again");
        // The camera's target height is 4; 3.99 allows for float error.
        app.Until(() => cam.position.y > 3.99f, "camera lifted");
        Check();
        // With the camera at (0, 4, -4) and the text at (2, 2.8, 2), the camera is 1.2 up over a
        // level distance of about 6.32, about 10.7 degrees above the level text, so a text that
        // does not pitch fails to face it by over 10 degrees.
        Assert.True(Facing(text) > 10, "the text keeps level");
        // The scale action sets world size 2; under a parent scaled 2 that is local scale 1,
        // checked next.
        app.Until(() => Mathf.Abs(arm.lossyScale.x - 2) < 0.01f, "arm at world size 2");
        Assert.Equal(1, arm.localScale.x, 2);
    }
    // Actions with decimal places and times (a trigger's two groups), read alike where the decimal mark is a comma; motions
    // started on hidden avatars each end on their own avatar.
    const string Decimals = @"{
  ""VRCamera"": {""position"": [0, 1.6, -4], ""rotation"": [0, 0, 0]},
  ""10002_1"": {""sozai_id"": ""10002"", ""position"": [0, 0.5, 1], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1]},
  ""10003_1"": {""sozai_id"": ""10003"", ""position"": [-1, 0, 2], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1]},
  ""10003_2"": {""sozai_id"": ""10003"", ""position"": [1, 0, 2], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1]},
  ""Trigger"": {""10002_1"": {
    ""1_1"": {""type"": ""disappear"", ""obj"": ""10003_1""},
    ""1_2"": {""type"": ""disappear"", ""obj"": ""10003_2""},
    ""1_3"": {""type"": ""move"", ""obj"": ""10002_1"", ""position"": [""0"", ""1.5"", ""1""], ""time"": ""0.5""},
    ""2_1"": {""type"": ""animate"", ""obj"": ""10003_1"", ""motion"": ""wave"", ""time"": ""0.2""},
    ""2_2"": {""type"": ""animate"", ""obj"": ""10003_2"", ""motion"": ""wave"", ""time"": ""0.4""},
    ""2_3"": {""type"": ""move"", ""obj"": ""10002_1"", ""position"": [""0"", ""0.5"", ""1.5""], ""time"": ""0.5""}}}
}";

    [Fact]
    public void Actions_DecimalsInACommaCulture_MotionsOnHiddenAvatars()
    {
        var culture = CultureInfo.CurrentCulture;
        // Under a culture that writes decimals with a comma, text such as "1.5" in the document
        // would parse wrongly if read with the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using var app = new App().Login();
            File.WriteAllText(Path.Combine(app.ServerDir, "docs", "gallery.json"), Decimals);
            // 1.5 s leaves room for both groups, whose longest action lasts 0.5 s each.
            Open(app, "1005").Do("click 10002_1", "wait 1.5");
            // The cube ends where group 2 puts it, so both groups ran with their decimals read
            // correctly.
            Assert.Contains("Instantiate/10002_1 [mesh cube] at (0, 0.5, 1.5)", app.Show("10002_1"));
            // Action false means the trigger can run again.
            Assert.False(App.Go("ActionController").GetComponent<ActionController>().Action, "the trigger is ready again");
            // Both animators last got the back trigger, so each motion ended on the avatar it
            // started on, although both avatars were hidden.
            Assert.Equal(("back", "back"), (App.Go("Instantiate/10003_1").GetComponent<Animator>().lastTrigger, App.Go("Instantiate/10003_2").GetComponent<Animator>().lastTrigger));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    // A timeline sets faces on two hidden avatars, one after the other; the second avatar's face fades again before the first fade ends.
    const string Faces = @"{
  ""Ver"": ""2.2.0"",
  ""VRCamera"": {""position"": [0, 1.6, -4], ""rotation"": [0, 0, 0]},
  ""10003_1"": {""sozai_id"": ""10003"", ""position"": [-1, 0, 2], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1]},
  ""10003_2"": {""sozai_id"": ""10003"", ""position"": [1, 0, 2], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1]},
  ""Trigger"": {""null"": {
    ""0"": {""1"": {""type"": ""disappear"", ""obj"": ""10003_1""}, ""2"": {""type"": ""disappear"", ""obj"": ""10003_2""}},
    ""0.5"": {""3"": {""type"": ""blendshape"", ""obj"": ""10003_1"", ""element"": ""Joy"", ""value"": ""100"", ""time"": ""1""}},
    ""1"": {""4"": {""type"": ""blendshape"", ""obj"": ""10003_2"", ""element"": ""Surprised"", ""value"": ""100"", ""time"": ""2""}},
    ""2"": {""5"": {""type"": ""blendshape"", ""obj"": ""10003_2"", ""element"": ""Surprised"", ""value"": ""50"", ""time"": ""2""}}}}
}";

    [Fact]
    public void TimelineFaces_OnHiddenAvatars_EachEndsOnItsOwn()
    {
        using var app = new App().Login();
        File.WriteAllText(Path.Combine(app.ServerDir, "docs", "gallery.json"), Faces);
        // Five seconds covers the whole timeline: its last fade starts at 2 and lasts 2, ending at
        // 4.
        Open(app, "1005").Do("wait 5");
        VRM.VRMBlendShapeProxy a = App.Go("Instantiate/10003_1").GetComponent<VRM.VRMBlendShapeProxy>(), b = App.Go("Instantiate/10003_2").GetComponent<VRM.VRMBlendShapeProxy>();
        var joy = VRM.BlendShapeKey.CreateFromPreset(VRM.BlendShapePreset.Joy);
        // A document value of 100 reaches a blend weight of 1; the second avatar never got Joy.
        Assert.Equal((1f, 0f), (a.GetValue(joy), b.GetValue(joy)));
        Assert.Equal(0.5f, b.GetValue(VRM.BlendShapeKey.CreateUnknown("Surprised")), 3); // the later fade replaces the earlier one
    }

    // A model's child light without its own sozai id, placed after another child, and a colour for the second material of a part.
    [Fact]
    public void ModelChildren_LightAfterAnotherChild_ColourOfTheSecondMaterial()
    {
        // The edit adds a child named Spotlight_1 with a Light component to the first asset of
        // bundle 10001, before the server starts serving the data.
        using var app = new App(data: d => RulesTests.Edit(Path.Combine(d, "bundles.json"), b =>
            b["10001"]["assets"][0]["children"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse(@"{""name"": ""Spotlight_1"", ""components"": [""UnityEngine.Light""]}")))).Login();
        // The color_body entry names the material trim, so only the part's second material is
        // coloured red; the light child has no sozai id of its own.
        File.WriteAllText(Path.Combine(app.ServerDir, "docs", "gallery.json"), @"{
  ""VRCamera"": {""position"": [0, 1.6, -4], ""rotation"": [0, 0, 0]},
  ""10001_1"": {""sozai_id"": ""10001"", ""position"": [0, 0, 3], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1], ""color_body"": [""trim"", 1, 0, 0, 1],
    ""children"": {""arm"": {""sozai_id"": ""null"", ""position"": [0.4, 1, 3], ""rotation"": [0, 0, 0], ""scale"": [1, 1, 1]},
      ""Spotlight_1"": {""sozai_id"": null, ""color"": [0, 1, 0, 1], ""intensity"": 3, ""spotangle"": 20, ""position"": [0, 3, 3], ""rotation"": [90, 0, 0], ""scale"": [1, 1, 1]}}}
}");
        Open(app, "1005");
        // The light is found on the child that the bundle edit added.
        var light = App.Go("10001_1").GetComponentInChildren<Light>();
        Assert.Equal((new Color(0, 1, 0, 1), 3f, new Vector3(0, 3, 3)), (light.color, light.intensity, light.transform.position));
        var mats = App.Go("color_body").GetComponent<Renderer>().materials;
        // The first material keeps white and the second, named trim in the document, turns red.
        Assert.Equal((Color.white, Color.red), (mats[0].color, mats[1].color));
    }

    // The bundles of a content are cached (encrypted) by sozai id; a later open, also after a restart, reads the cache and
    // downloads nothing: a cached picture replaced by another shows instead of the server's.
    [Fact]
    public void AssetCache_LaterOpensReadTheCache()
    {
        bool downloading = false;
        // The download overlay may show only for a few frames, so this per-frame check latches
        // whether it was active on any frame.
        System.Action watch = () => downloading |= App.Active("Download");
        // No using here: app is reassigned on restart, and the finally block disposes whichever
        // App is current.
        var app = new App().Login();
        Headless.OnFrame += watch; // (a new App clears OnFrame)
        try
        {
            Open(app, "1001");
            Assert.True(downloading, "download shown");
            var caches = Path.Combine(Headless.PersistentDataPath, "Caches");
            // Each downloaded bundle is cached in one file named by its sozai id.
            Assert.Equal(new[] { "10001", "100012", "100050", "11711", "30001", "30002", "30003", "30004" }, Directory.GetFiles(caches).Select(Path.GetFileName).OrderBy(n => n));
            // The key text splits at '/' into the AES key and the CBC initialisation vector that
            // the cache is written with here.
            var key = LoginController.secretKey.Split('/');
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = System.Text.Encoding.ASCII.GetBytes(key[0]);
                // The replacement entry declares a 77x55 picture, so seeing that size later proves
                // the cache was read instead of the server's file.
                File.WriteAllBytes(Path.Combine(caches, "30001"), aes.EncryptCbc(System.Text.Encoding.UTF8.GetBytes(@"{""assets"":[{""type"":""Texture2D"",""name"":""poster"",""width"":77,""height"":55}]}"),
                    System.Text.Encoding.ASCII.GetBytes(key[1])));
            }
            app.Do("key Escape");
            app.Until(() => App.Go("contentTitle") == null, "home");
            // The first pass reopens within the same run; the second restarts the app over the
            // same folder first.
            foreach (var run in new[] { "same run", "after a restart" })
            {
                if (run != "same run") { app = app.Restart().Login(); Headless.OnFrame += watch; }
                downloading = false;
                Assert.Contains("30001_poster.png/Plane [mesh Plane (Instance) 77x55]", Open(app, "1001").Show("Instantiate"));
                // No download overlay on any frame means nothing was fetched.
                Assert.False(downloading, run);
                app.Do("key Escape");
            }
        }
        finally { app.Dispose(); }
    }

    // The content document can't be fetched, or a picture's file (listed or not): back home with the error panel, nothing cached for it.
    [Theory]
    [InlineData("doc", "Network Error(2)", "ネットワーク接続ができません。")]
    [InlineData("file", "Network Error(1)", "ダウンロードに失敗しました。")]
    [InlineData("listing", "Network Error(1)", "ダウンロードに失敗しました。")]
    public void LoadError_DocumentOrAssetUnavailable_ShowsTheErrorAtHome(string missing, string code, string message)
    {
        // For "file" the bundle stays listed but its entry is emptied; for "listing" it is removed
        // from bundles.json altogether.
        using var app = new App(data: d => RulesTests.Edit(Path.Combine(d, "bundles.json"), b =>
        {
            if (missing == "file") b["30001"] = null; // listed for download, but the server has no file
            if (missing == "listing") b.AsObject().Remove("30001");
        })).Login();
        // Removing the document makes content 1001 itself unavailable.
        if (missing == "doc") File.Delete(Path.Combine(app.ServerDir, "docs", "showcase.json"));
        // Play is used instead of Open because the content never finishes building; a missing
        // document gives error code 2, a missing picture gives code 1.
        Play(app, "1001").UntilShown("ContentErrorPanel/CPanel/ErrorCode \"Error code: " + code + "\"");
        Assert.Contains("CPanel/Text \"" + message, app.Show("ContentErrorPanel"));
        // A failed download leaves no cache file for the picture.
        Assert.False(File.Exists(Path.Combine(Headless.PersistentDataPath, "Caches", "30001")));
        Assert.Null(App.Go("contentTitle"));
        Assert.Contains("ModeName \"Home\"", app.Show());
    }
}
