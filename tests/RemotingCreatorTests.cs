/*
 * Checks RemotingCreator from a gadget's side against the SNSAgentHandler agent. A gadget must get
 * a working proxy even when no agent answered beforehand, and the agent must be gone again once
 * its last gadget leaves. While a foreign IPC channel holds the port name UserName + " SNS",
 * ConnectToService must yield null and CreateServerRemoting false. One request's notification must
 * reach a gadget's wrapper on each of seven channels. Every wait is bounded, so a broken agent
 * fails a test instead of hanging the run.
 */
namespace Remoting.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Threading;
    using System.Threading.Tasks;
    using Xunit;

    /// <summary>
    /// A gadget's part through RemotingCreator, with the SNSAgent.exe stand-in as its agent.
    /// Every gadget here leaves again, so the agent ends by itself.
    /// </summary>
    public class RemotingCreatorTests
    {
        /// <summary>
        /// The agent's CheckUserStatus only raises notifications and leaves its connection count
        /// alone, so polling through this proxy doesn't keep the agent running.
        /// </summary>
        private static readonly RemotingInterface probe = new RemotingCreator().CreateClientRemoting("probe");

        private static bool AgentAnswers()
        {
            // Any exception from the call counts as no answer.
            try
            {
                return probe.CheckUserStatus();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Polls every 500 ms for at most 15 s. The agent's Main rechecks its count every 3 s, so
        /// after the last DeleteConnection it should stop answering within a few polls. An agent
        /// still answering after 15 s gives false and fails the calling assert.
        /// </summary>
        private static bool AgentGone()
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (AgentAnswers())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(15))
                {
                    return false;
                }
                Thread.Sleep(500);
            }
            return true;
        }

        /// <summary>
        /// ConnectToService retries until an agent answers: a bounded wait keeps a broken start from hanging the run.
        /// </summary>
        private static RemotingInterface Connect(string channelName, Wrapper_Function wrapper)
        {
            // If the wait times out, the task keeps running in the background, but the assert
            // fails the test either way.
            Task<RemotingInterface> connecting = Task.Run(() => new RemotingCreator().ConnectToService(channelName, wrapper));
            Assert.True(connecting.Wait(TimeSpan.FromSeconds(30)), "no agent answered on " + channelName);
            Assert.NotNull(connecting.Result);
            return connecting.Result;
        }

        [Fact]
        public void ConnectToServiceStartsTheAgentWhenNoneListensAndItEndsAfterTheGadgetLeaves()
        {
            // Only runs with no agent answering, so the proxy Connect returns must come from an
            // agent started during the call.
            Assert.True(AgentGone());

            RemotingInterface remoting = Connect("SNSGadgetIPC", (sender, msg) => { });
            try
            {
                Assert.True(remoting.GetAlbumList("Flickr", "me", "friend", "0"));
            }
            finally
            {
                // In finally, so the agent's count drops even when the assert fails. Otherwise the
                // agent would outlive the test and later AgentGone checks would fail.
                remoting.DeleteConnection();
            }
            Assert.True(AgentGone());
        }

        [Fact]
        public void WhileAnotherServerHoldsTheAgentsPortConnectToServiceGivesUpAndCreateServerRemotingFails()
        {
            Assert.True(AgentGone());

            IDictionary props = new Hashtable();
            // A distinct name keeps this channel from clashing with others in the process, since
            // ChannelServices rejects a second channel with a name already registered.
            props["name"] = "holder";
            props["portName"] = Environment.UserName + " SNS";
            IpcChannel holder = new IpcChannel(props, null, null);
            ChannelServices.RegisterChannel(holder, false);
            SNSAgentHandler handler = new SNSAgentHandler();
            try
            {
                Task<RemotingInterface> connecting = Task.Run(() => new RemotingCreator().ConnectToService("SNSGadgetIPC", (Wrapper_Function)((sender, msg) => { })));
                Assert.True(connecting.Wait(TimeSpan.FromSeconds(30)), "ConnectToService kept starting agents");
                // The 30 s bound turns endless retrying into a failure: ConnectToService is
                // expected to give up and return null.
                Assert.Null(connecting.Result);

                Assert.False(new RemotingCreator().CreateServerRemoting(handler, typeof(RemotingInterface)));
            }
            finally
            {
                // Disconnect covers the case where CreateServerRemoting did publish the handler.
                // Unregistering frees the port name for later tests.
                RemotingServices.Disconnect(handler);
                ChannelServices.UnregisterChannel(holder);
            }
        }

        [Fact]
        public void EachChannelsNotificationReachesItsWrapperFunction()
        {
            string[] channelNames = { "PhotoGadgetIPC", "SNSGadgetIPC", "PhotoShareIPC", "GadgetBoxIPC", "SNSPBSettingsIPC", "SNSBarSettingsIPC", "FirstRunWizardIPC" };
            Dictionary<string, List<object>> got = new Dictionary<string, List<object>>();
            List<RemotingInterface> gadgets = new List<RemotingInterface>();
            try
            {
                foreach (string channelName in channelNames)
                {
                    List<object> messages = got[channelName] = new List<object>();
                    // messages is declared inside the loop, so each wrapper captures its own
                    // channel's list.
                    gadgets.Add(Connect(channelName, (sender, msg) => messages.Add(msg)));
                }

                Assert.True(gadgets[0].GetPhotoList("Flickr", "me", "friend", "7", "0"));

                foreach (string channelName in channelNames)
                {
                    // The text follows Notify's format: the request name, then its arguments
                    // joined by ", " in parentheses, with exactly one entry per channel. Checking
                    // right after the call works because the agent invokes its subscribers before
                    // GetPhotoList returns.
                    Assert.Equal(new object[] { "GetPhotoList(Flickr, me, friend, 7, 0)" }, got[channelName]);
                }
            }
            finally
            {
                gadgets.ForEach(remoting => remoting.DeleteConnection());
            }
        }
    }
}
