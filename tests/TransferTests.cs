/*
 * Tests cTransfer by publishing it once for the whole class and calling it through a TCP proxy in
 * the same process. Each call therefore goes out through the channel and arrives at the shared
 * singleton. Each test subscribes its own handlers to cTransfer's static events, calls through the
 * proxy, and removes the handlers in finally. Static subscriptions outlive the test and would
 * otherwise still run on later tests' calls. The tests check both directions: arguments reach the
 * handlers, and a handler's string result comes back as the proxy call's result.
 */
namespace Remote.Tests
{
    using System;
    using System.Collections;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Tcp;
    using Xunit;

    /// <summary>
    /// cTransfer published on a loopback TcpChannel, called through a client's proxy;
    /// each test subscribes the server's handler it needs and leaves it again.
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// Initialised once for the class, so the channel is registered a single time; a second
        /// TcpChannel with the same default name would be rejected by RegisterChannel.
        /// </summary>
        private static readonly GasMonServer server = Publish();

        private static GasMonServer Publish()
        {
            IDictionary props = new Hashtable();
            // Port 0 lets the system pick a free port, so the tests don't depend on a fixed one.
            // GetUrlsForUri below then gives the address the proxy uses.
            props["port"] = 0;
            props["bindTo"] = "127.0.0.1";
            TcpChannel channel = new TcpChannel(props, null, null);
            ChannelServices.RegisterChannel(channel, false);
            // Same URI and singleton mode as GasMon's server, so every proxy call reaches one
            // shared instance.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(cTransfer), "cTransfer", WellKnownObjectMode.Singleton);
            // GetObject only builds the proxy without contacting the server; the first method call
            // is the first to go through the channel.
            return (GasMonServer)Activator.GetObject(typeof(GasMonServer), channel.GetUrlsForUri("cTransfer")[0]);
        }

        private static devRTData RtData(string sensorID, string currValue)
        {
            devRTData data = new devRTData();
            data.sensorID = sensorID;
            data.currValue = currValue;
            return data;
        }

        private static devConfigData ConfigData(string sensorID, string unit)
        {
            devConfigData data = new devConfigData();
            data.sensorID = sensorID;
            data.unit = unit;
            return data;
        }

        [Fact]
        public void RealTimeDataReachesTheHandlers()
        {
            object got = null;
            ArrayList gotArray = null;
            del_RtDataHandlerCall handler = data => got = data;
            del_RtArrayDataHandlerCall arrayHandler = datas => gotArray = datas;
            cTransfer.ev_RtDataHandlerCall += handler;
            cTransfer.ev_RtArrayDataHandlerCall += arrayHandler;
            try
            {
                server.CallRtDataHandler(RtData("S01", "0.5"));
                server.CallRtArrayDataHandler(new ArrayList { RtData("S01", "0.5"), RtData("S02", "1.2") });
            }
            finally
            {
                cTransfer.ev_RtDataHandlerCall -= handler;
                cTransfer.ev_RtArrayDataHandlerCall -= arrayHandler;
            }
            // The asserts run after unsubscribing and rely on both handlers having run before
            // their calls returned. Assert.Equal compares through Equals, so matching a freshly
            // built devRTData depends on how devRTData defines equality.
            Assert.Equal(RtData("S01", "0.5"), got);
            Assert.Equal(new object[] { RtData("S01", "0.5"), RtData("S02", "1.2") }, gotArray.ToArray());
        }

        [Fact]
        public void ConfigDataReachesTheHandlersAndTheirRepliesTheClient()
        {
            // With the two-record list below, handler reads the first record and gives "config S01
            // %CH4". arrayHandler counts 2 and reads the second record's ID, giving "array 2 S02".
            del_ConfigDataHandlerCall handler = datas => "config " + ((devConfigData)datas[0]).sensorID + " " + ((devConfigData)datas[0]).unit;
            del_ConfigArrayDataHandlerCall arrayHandler = datas => "array " + datas.Count + " " + ((devConfigData)datas[1]).sensorID;
            cTransfer.ev_ConfigDataHandlerCall += handler;
            cTransfer.ev_ConfigArrayDataHandlerCall += arrayHandler;
            try
            {
                ArrayList datas = new ArrayList { ConfigData("S01", "%CH4"), ConfigData("S02", "ppm") };
                // Both calls get the same list, and each assert checks that the handler's return
                // value arrives as the proxy call's result.
                Assert.Equal("config S01 %CH4", server.CallConfigDataHandler(datas));
                Assert.Equal("array 2 S02", server.CallConfigArrayDataHandler(datas));
            }
            finally
            {
                cTransfer.ev_ConfigDataHandlerCall -= handler;
                cTransfer.ev_ConfigArrayDataHandlerCall -= arrayHandler;
            }
        }

        [Fact]
        public void CommonTransfersReachTheHandlersAndTheReplyTheClient()
        {
            string got = null;
            del_CommonTransInterface handler = (type, content) => got = type + ":" + content;
            del_CommonTransReturn returnHandler = (type, content) => "re " + type + ":" + content;
            cTransfer.ev_CommonTransInterface += handler;
            cTransfer.ev_CommonTransReturn += returnHandler;
            try
            {
                // CommonTransInterface gives the client nothing back, so its effect is checked
                // through got after the finally. CommonTransReturn's handler result, "re
                // query:status", comes back directly.
                server.CommonTransInterface("notice", "hello");
                Assert.Equal("re query:status", server.CommonTransReturn("query", "status"));
            }
            finally
            {
                cTransfer.ev_CommonTransInterface -= handler;
                cTransfer.ev_CommonTransReturn -= returnHandler;
            }
            Assert.Equal("notice:hello", got);
        }

        [Fact]
        public void SystemDateComesFromTheHandler()
        {
            // A fixed string instead of a clock reading makes the result predictable and shows the
            // client receives exactly what the handler returns.
            del_GetSystemDate handler = () => "2026-12-13 08:00:00";
            cTransfer.ev_GetSystemDate += handler;
            try
            {
                Assert.Equal("2026-12-13 08:00:00", server.CallGetSystemDate());
            }
            finally
            {
                cTransfer.ev_GetSystemDate -= handler;
            }
        }
    }
}
