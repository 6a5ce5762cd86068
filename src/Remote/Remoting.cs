/*
 * Defines the serializable sensor records and the remote interface of a gas-monitoring server, and
 * implements it in cTransfer, which clients reach through .NET Remoting. Each non-Direct call is
 * passed to a matching static event, so the hosting process does the real work by subscribing
 * handlers. The Direct methods raise no event. Every event must have a subscriber before a client
 * calls, because the events are raised without a null check.
 */
using System;
using System.Collections;

namespace Remote
{

	/// <summary>
	/// One real-time sensor reading. It is Serializable so it is copied by value across the
	/// remoting boundary, and every field is a string, so the sender and receiver decide how
	/// numbers and dates are formatted.
	/// </summary>
	[Serializable]
	public struct devRTData
	{
		public string coalMineID;
		public string subStationID;
		public string sensorID;
		public string currValue;
		public string alarmIndicator;
		public string generationDate;
	}

	/// <summary>
	/// Configuration record for one sensor, also Serializable. Ranges, limits and outage and
	/// reconnect values are kept as strings.
	/// </summary>
	[Serializable]
	public struct devConfigData
	{
		public string coalMineID;
		public string subStationID;
		public string sensorID;
		public string sensorLocation;
		public string sensorType;
		public string dataType;
		public string unit;
		public string maximumRange;
		public string minimumRange;
		public string upperLimit;
		public string lowerLimit;
		public string outageValue;
		public string reconnectValue;
		public string generationDate;
	}

	// GasMon 1.0 共享接口  
	public interface GasMonServer
	{
		void DirectCommonTransInterface(string type, string content);
		string DirectCommonTransReturn(string type, string content);
		void DirectCallRtDataHandler(devRTData aDevRTData);
		string DirectCallConfigDataHandler(devConfigData aDevConfigData);
		string DirectCallGetSystemDate();

		void CommonTransInterface(string type, string content);
		string CommonTransReturn(string type, string content);

		void CallRtDataHandler(devRTData aDevRTData);

		string CallConfigDataHandler(ArrayList arrDevConfigDatas);


		void CallRtArrayDataHandler(ArrayList aDevRTDatas);

		string CallConfigArrayDataHandler(ArrayList aDevConfigDatas);

		// 获取系统时间
		string CallGetSystemDate();
	}

	/// <summary>
	/// Because it derives from MarshalByRefObject, clients hold a proxy and the methods run inside
	/// the server process.
	/// </summary>
	public class cTransfer : System.MarshalByRefObject,GasMonServer
	{


		public cTransfer() : base()
		{

		}


		/// <summary>
		/// The events are static, so they are shared by every instance that remoting creates, and
		/// the host subscribes once.
		/// </summary>
		public static event del_RtDataHandlerCall ev_RtDataHandlerCall;
		public static event del_ConfigDataHandlerCall ev_ConfigDataHandlerCall;
		public static event del_RtArrayDataHandlerCall ev_RtArrayDataHandlerCall;
		public static event del_ConfigArrayDataHandlerCall ev_ConfigArrayDataHandlerCall;
		public static event del_GetSystemDate ev_GetSystemDate; 

		// 	其他公共接口
		public static event del_CommonTransReturn ev_CommonTransReturn;
		public static event del_CommonTransInterface ev_CommonTransInterface;


		/// <summary>
		/// The Direct methods do nothing. The ones that return a string give back an empty string.
		/// </summary>
		public string DirectCommonTransReturn(string type, string content)
		{
			return "";
		}

		public void DirectCallRtDataHandler(devRTData aDevRTData)
		{
			
		}

		public string DirectCallConfigDataHandler(devConfigData aDevConfigData)
		{
			return "";
		}
		
		public string DirectCallGetSystemDate()
		{
			return "";
		}

		public void DirectCommonTransInterface(string type, string content)
		{

		}

    
	    
		// 其他公共接口
		// 调用GasServer的交互借口
		public void CommonTransInterface(string type, string content)
		{

			ev_CommonTransInterface( type, content);

		}

		public string CommonTransReturn(string type, string content)
		{
			// If several handlers are subscribed, the caller gets only the last handler's return
			// value.
			return ev_CommonTransReturn( type, content);
		}

		public void CallRtDataHandler(devRTData aDevRTData)
		{
			// With no subscriber this throws NullReferenceException on the server, and that error
			// is passed back to the remote caller.
			ev_RtDataHandlerCall(aDevRTData);
		}
    
		public string CallConfigDataHandler(ArrayList arrDevConfigDatas)
		{
			return ev_ConfigDataHandlerCall(arrDevConfigDatas);
		}
    
		public void CallRtArrayDataHandler(ArrayList aDevRTDatas)
		{
			ev_RtArrayDataHandlerCall(aDevRTDatas);
		}

		public string CallConfigArrayDataHandler(ArrayList aDevConfigDatas)
		{
			return ev_ConfigArrayDataHandlerCall(aDevConfigDatas);
		}

		// 获取系统时间
		public string CallGetSystemDate()
		{
			return ev_GetSystemDate();
		}

	}

	public delegate void del_RtDataHandlerCall(devRTData aDevRTData);
	public delegate string del_ConfigDataHandlerCall(ArrayList arrDevConfigDatas);
	public delegate string del_GetSystemDate();
	public delegate void del_RtArrayDataHandlerCall(ArrayList aDevRTDatas);
	public delegate string del_ConfigArrayDataHandlerCall(ArrayList aDevConfigDatas);
	public delegate string del_CommonTransReturn(string type, string content);
	public delegate void del_CommonTransInterface(string type, string content);

}
