/*
 * Drives in-content chat through the app's UI while a second chat client joins the same channel,
 * named after the content id 1001. Each test logs in and opens that content through
 * ContentTests.Open, then alternates player commands with App.Until waits, because messages only
 * arrive while frames run. The second client is pumped by hooking its Service call to
 * Headless.OnFrame before it connects. Without that hook it would never handle its connection,
 * subscription or incoming messages. It is unhooked and disconnected in finally even when an
 * assertion fails.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Chat;
using UnityEngine;
using Xunit;

// In-content chat: the app's ChatManager and a second chat client on the same relay and channel (the content id).
public class ChatTests
{
    /// <summary>
    /// Second chat participant that records what it receives as "sender: message" strings in Got,
    /// so tests can wait for one exact line; Subscribed takes only the first channel's result,
    /// which is enough because it joins a single channel.
    /// </summary>
    sealed class Peer : IChatClientListener
    {
        public readonly ChatClient Client;
        public readonly List<string> Got = new List<string>();
        public bool Subscribed;
        public Peer() { Client = new ChatClient(this); }
        public void OnGetMessages(string channelName, string[] senders, object[] messages) { for (int i = 0; i < senders.Length; i++) Got.Add(senders[i] + ": " + messages[i]); }
        public void OnSubscribed(string[] channels, bool[] results) => Subscribed = results[0];
        /// <summary>
        /// Subscribing from OnConnected makes the join happen only once the connection is up; the
        /// channel name must equal the content id the app opened, or the two clients never see each
        /// other's messages.
        /// </summary>
        public void OnConnected() => Client.Subscribe("1001", 0, -1, new ChannelCreationOptions { MaxSubscribers = 25, PublishSubscribers = true });
        public void DebugReturn(DebugLevel level, string message) { }
        public void OnDisconnected() { }
        public void OnChatStateChange(ChatState state) { }
        public void OnPrivateMessage(string sender, object message, string channelName) { }
        public void OnUnsubscribed(string[] channels) { }
        public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
        public void OnUserSubscribed(string channel, string user) { }
        public void OnUserUnsubscribed(string channel, string user) { }
    }

    /// <summary>
    /// Keeps only the lines of the chat area's dump that carry a quoted text value, so checks look
    /// at names and message texts and not at layout lines.
    /// </summary>
    static string Chat(App app) => string.Join("\n", app.Show("ChatArea").Split('\n').Where(l => l.Contains("\"")));

    // Dragging the chat window or its scroll bar holds the camera still until let go, also outside them; the window stays
    // where it is dropped, the bar (dragged by itself, not the window) stays put.
    [Fact]
    public void ChatWindowDrag()
    {
        using var app = ContentTests.Open(new App().Login(), "1001");
        var eye = App.Go("MainCamera");
        bool CameraFree() => eye.GetComponent<SceneViewCamera>().enabled && eye.GetComponent<ObjCtrl>().enabled;
        // "hold" keeps the drag pressed, so the camera can be checked while the window is still
        // held; 400,300 is where the window must stay afterwards.
        app.Do("drag ChatScreen 400 300 hold");
        Assert.False(CameraFree());
        app.Do("release");
        Assert.True(CameraFree());
        Assert.Contains("ChatScreen [image] pos (400, 300)", app.Show("ChatScreen"));
        // Letting go far outside the window must still free the camera, and the later check shows
        // that this release point does not move the window.
        app.Do("drag ChatScreen 400 300 hold", "release 1500 900");
        Assert.True(CameraFree());
        app.Do("drag ChatScrollBar 500 500 hold");
        Assert.False(CameraFree());
        app.Do("release");
        Assert.True(CameraFree());
        var s = app.Show("ChatScreen");
        Assert.Contains("ChatScreen [image] pos (400, 300)", s);
        // No pos line for the bar means dragging it left it in place instead of moving the window.
        Assert.DoesNotContain("ChatScrollBar [image] pos", s);
    }

    [Fact]
    public void ChatBetweenTwoClients_ThenBlockTheSender()
    {
        using var app = ContentTests.Open(new App().Login(), "1001");
        var ben = new Peer();
        Headless.OnFrame += ben.Client.Service;
        try
        {
            // The user id given here is the sender name the app's chat shows for this client.
            ben.Client.Connect("test-app", "1", new AuthenticationValues("Ben"));
            app.Until(() => ben.Subscribed, "second client in the channel");
            Assert.True(App.Active("ChatScreen"));

            // The message must reach the other client under the logged-in user's display name, and
            // sending leaves the input field focused and empty.
            app.Do("type ChatInputField_PC こんにちは", "key Return");
            app.Until(() => ben.Got.Contains("あき: こんにちは"), "Ben gets aki's message");
            Assert.Contains("ChatInputField_PC [input focused] \"\"", app.Show("ChatScreen"));
            ben.Client.PublishMessage("1001", "hello from Ben");
            app.Until(() => Chat(app).Contains("hello from Ben"), "aki sees Ben's message");
            var s = Chat(app);
            Assert.Contains("ChatNode(Clone)/UserName \"Ben\"", s);
            Assert.Contains("ChatNode(Clone)/Content/ChatBoard/Text \"こんにちは\"", s);
            // The app shows no user-name line for the user's own messages, only for the other
            // client's.
            Assert.DoesNotContain("UserName \"あき\"", s);

            // Ben's icon → menu → block
            app.Do("click ChatIcon");
            Assert.True(App.Active("CP_FMenu"));
            app.Do("click OpenChatBlockPanel");
            Assert.True(App.Active("ChatBlockPanel"));
            app.Do("click SetBlockUser");
            // Confirming the block closes the panel at once.
            Assert.False(App.Active("ChatBlockPanel"));

            // Waiting for the relay to echo the message back to its sender proves it was
            // published; the later own message then marks a point after which the blocked message
            // would already be shown.
            ben.Client.PublishMessage("1001", "still there?");
            app.Until(() => ben.Got.Contains("Ben: still there?"), "Ben's second message relayed");
            app.Do("type ChatInputField_PC またね", "key Return");
            app.Until(() => Chat(app).Contains("またね"), "aki's later message");
            // Blocking hides the sender's new messages but keeps the ones already shown.
            Assert.DoesNotContain("still there?", Chat(app));
            Assert.Contains("hello from Ben", Chat(app));
        }
        finally
        {
            ben.Client.Disconnect();
            Headless.OnFrame -= ben.Client.Service;
        }
    }
}
