/*
 * Runs one side of a .NET Remoting exchange with cTransfer, chosen by the first argument. The
 * server side opens a TCP channel on the loopback address and publishes one shared cTransfer
 * object under the URI "cTransfer". It then hooks console-printing handlers onto cTransfer's
 * static events and stays up until Enter is pressed. The client side gets a proxy for a given URL,
 * turns each SENSOR=VALUE argument into a real-time record and a config record, and calls seven
 * remote methods in turn, printing the replies that carry a value.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace Remote
{
	// Example: GasMon.exe server PORT                the server's part, until Enter
	//          GasMon.exe client URL SENSOR=VALUE...  a client's part, e.g. tcp://127.0.0.1:8085/cTransfer S01=0.5 S02=1.2
	public class GasMon
	{
		/// <summary>
		/// Anything but the two forms gets the usage text and exit code 1. "client" needs at least
		/// one sensor argument, so a bare "client URL" is rejected here, which also guarantees that
		/// Call finds a first record.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length >= 2 && args[0] == "server")
			{
				// int.Parse throws on a non-numeric port, ending the process with an unhandled
				// exception.
				Serve(int.Parse(args[1]));
				return 0;
			}
			if (args.Length >= 3 && args[0] == "client")
			{
				Call(args[1], args);
				return 0;
			}
			Console.WriteLine("usage: GasMon.exe server PORT | client URL SENSOR=VALUE...");
			return 1;
		}

		static void Serve(int port)
		{
			IDictionary props = new Hashtable();
			props["port"] = port;
			// bindTo limits listening to the loopback interface, so only clients on this machine
			// can connect.
			props["bindTo"] = "127.0.0.1";
			ChannelServices.RegisterChannel(new TcpChannel(props, null, null), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(cTransfer), "cTransfer", WellKnownObjectMode.Singleton);

			cTransfer.ev_RtDataHandlerCall += d => Console.WriteLine("real-time: " + d.sensorID + " = " + d.currValue);
			cTransfer.ev_RtArrayDataHandlerCall += a => Console.WriteLine("real-time array: " + RtIds(a));
			// Reply prints the answer and returns it, so the same string is the handler's result
			// for the event.
			cTransfer.ev_ConfigDataHandlerCall += a => Reply("config", ConfigIds(a));
			cTransfer.ev_ConfigArrayDataHandlerCall += a => Reply("config array", ConfigIds(a));
			cTransfer.ev_CommonTransInterface += (type, content) => Console.WriteLine("common: " + type + " " + content);
			cTransfer.ev_CommonTransReturn += (type, content) => Reply("common return", type + " " + content);
			cTransfer.ev_GetSystemDate += () => Reply("system date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

			Console.WriteLine("cTransfer on tcp://127.0.0.1:" + port + "/cTransfer, Enter to stop");
			// Only this read keeps the process alive, and with it the channel and the published
			// object.
			Console.ReadLine();
		}

		static string Reply(string what, string answer)
		{
			Console.WriteLine(what + ": " + answer);
			return answer;
		}

		/// <summary>
		/// Two records S01=0.5 and S02=1.2 give "2 records: S01=0.5 S02=1.2", and an empty list
		/// gives "0 records:". Any element that is not a devRTData makes the foreach cast throw.
		/// </summary>
		static string RtIds(ArrayList records)
		{
			string ids = "";
			foreach (devRTData d in records) ids += " " + d.sensorID + "=" + d.currValue;
			return records.Count + " records:" + ids;
		}

		static string ConfigIds(ArrayList records)
		{
			string ids = "";
			foreach (devConfigData d in records) ids += " " + d.sensorID;
			return records.Count + " records:" + ids;
		}

		static void Call(string url, string[] args)
		{
			ChannelServices.RegisterChannel(new TcpClientChannel(), false);
			GasMonServer server = (GasMonServer)Activator.GetObject(typeof(GasMonServer), url);

			ArrayList rtDatas = new ArrayList();
			ArrayList configDatas = new ArrayList();
			string date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			// Sensor arguments start after "client" and the URL. "S01=0.5" gives ID "S01" and
			// value "0.5", and "S01" alone gives an empty value. In "a=b=c" everything after "b"
			// is dropped. All records share one timestamp.
			for (int i = 2; i < args.Length; i++)
			{
				string[] pair = args[i].Split('=');
				devRTData rt = new devRTData();
				rt.sensorID = pair[0];
				rt.currValue = pair.Length > 1 ? pair[1] : "";
				rt.generationDate = date;
				rtDatas.Add(rt);
				devConfigData config = new devConfigData();
				config.sensorID = pair[0];
				config.generationDate = date;
				configDatas.Add(config);
			}

			server.CallRtDataHandler((devRTData)rtDatas[0]);
			server.CallRtArrayDataHandler(rtDatas);
			Console.WriteLine("CallConfigDataHandler: " + server.CallConfigDataHandler(configDatas));
			Console.WriteLine("CallConfigArrayDataHandler: " + server.CallConfigArrayDataHandler(configDatas));
			server.CommonTransInterface("notice", "hello");
			Console.WriteLine("CommonTransReturn: " + server.CommonTransReturn("query", "status"));
			Console.WriteLine("CallGetSystemDate: " + server.CallGetSystemDate());
		}
	}
}
