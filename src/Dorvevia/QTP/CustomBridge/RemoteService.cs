using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Dorvevia.QTP;
using Dorvevia.QTP.ReflectionHelper;

namespace Dorvevia.QTP.CustomBridge
{
    public class RemoteService : MarshalByRefObject
    {
        private delegate void CreateChannelD();
        private delegate string MarshalControlD(int hWndAsInt);
        // The remote service expose methods that are called from QTP to retrieve objects
        // as marshaled references
        // and to allow Unmarshalling of objects passed by ref from QTP
        private static Object m_Channel = null;
        private static System.Reflection.Assembly m_SysRemotingAsm = null;

        public RemoteService()
        {
            // Load the remoting assembly from the framework directory to gain
            // access to the remoting classes through reflection
            Type t = new object().GetType();
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetAssembly(t);
            string path = asm.Location;
            // The remoting assembly is taken from mscorlib's folder, e.g. "dir\mscorlib.dll" gives
            // "dir\System.Runtime.Remoting.dll".
            int idx1 = path.LastIndexOf('\\');
            string pathToRemotingAsm = path.Substring(0, idx1 + 1) + "System.Runtime.Remoting.dll";
            m_SysRemotingAsm = System.Reflection.Assembly.LoadFrom(pathToRemotingAsm);
            CreateChannel();
        }

        // Overriden to make the object permanent
        public override object InitializeLifetimeService()
        {
            // Become a Singleton, ie. never expires
            return null;
        }

        public static object GetObject(string url, string AsmPath, string TypeName)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(AsmPath);
            if (asm == null)
                return null;
            Type ObjType = asm.GetType(TypeName);

            object retObj = RemotingServices.Connect(ObjType, url);
            return retObj;
        }

        public static string GetUrlForObject(MarshalByRefObject obj, string name)
        {
            // This code leaks object references, everytime this routine is invoked
            // a reference count increment is caused, this is similar to adding-ref an
            // IUnknown COM object, to remove these references, the object needs to be 
            // unmarshalled.
            CreateChannel();
            try
            {
                // A failure here is only traced; the URL below is built from whatever URI the
                // object already has.
                RemotingServices.Marshal(obj, name);
            }
            catch (Exception exp)
            {
                System.Diagnostics.Trace.WriteLine(exp.Message);
            }
            string objectUri = RemotingServices.GetObjectUri(obj);
            // m_Channel is typed as object, so GetUrlsForUri is reached by name.
            string[] urls = (string[])Utils.Invoke1(m_Channel, "GetUrlsForUri", objectUri);

			// pick the first url, even though there may be several urls
			// If the HTTP/TCP address for the local machine are different (ie. DHCP)
			// then there would be two urls, in this case you can figure the machine
			// name by comparing against system name
            string retUrl = urls[0];
            return retUrl;
        }

        public static void UnregisterObject(MarshalByRefObject obj)
        {
            // Without a channel nothing was marshaled, so there is nothing to release.
            if (m_Channel == null)
                return;

            //Remove the reference added by GetUrlForObject
            string objectUri = RemotingServices.GetObjectUri(obj);
#region release-com-obj-refs
            //Similarly we need to remove any added references
            string[] s = objectUri.Split(new Char[] { '/' });
            if (s.Length == 3)
            {
                string s2 = s[2];
                // Segments starting with "AUT" are not pointers and are left alone; any other
                // non-numeric segment makes Parse throw.
                if (!s2.StartsWith("AUT"))
                {
                    // The last URI segment is read as a decimal IUnknown pointer, matching the
                    // name DoMarshalUserObject gives; releasing until the count reaches zero drops
                    // every reference taken, not just one.
                    IntPtr unknownPtr = new IntPtr(Int32.Parse(s2));
                    while (System.Runtime.InteropServices.Marshal.Release(unknownPtr) > 0) ;
                }
            }
#endregion

            RemotingServices.Disconnect(obj);
        }

        public static void CleanUp()
        {
            if (m_Channel != null)
            {
                ChannelServices.UnregisterChannel((IChannel)m_Channel);
                // Clearing the field lets the next CreateChannel build and register a fresh
                // channel.
                m_Channel = null;
            }
        }

        private static void CreateChannel()
        {
            CreateChannelD cch = new CreateChannelD(DoCreateChannel);
            PermissionSet ps = new PermissionSet( System.Security.Permissions.PermissionState.Unrestricted);
            Utils.PerformCall(cch, ps, new object[0]);
        }

        private static void DoCreateChannel()
        {
            if (m_Channel != null)   // create only once per AppDomain
                return;

            // The constructor loads the assembly and calls back into here, and the guard above
            // then stops a second channel; the new instance itself is discarded.
            if (m_SysRemotingAsm == null)
            {
                // Remoting assembly not loaded yet, the constructor loads it and creates the channel
                new RemoteService();
                return;
            }

            // Create the channel through reflection on the loaded remoting assembly
            object svProvider = null;
            object clProvider = null;
            // One dictionary serves every attempt, so each pass overwrites port and the other
            // keys.
            System.Collections.IDictionary dictProperties = new System.Collections.Hashtable();
            bool bRetry = true;
            int port = 1500;
            while (bRetry == true)
            {
                svProvider = Utils.CreateInstance(m_SysRemotingAsm, "System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider");
                clProvider = Utils.CreateInstance(m_SysRemotingAsm, "System.Runtime.Remoting.Channels.BinaryClientFormatterSinkProvider");

                Type tcp = m_SysRemotingAsm.GetType("System.Runtime.Remoting.Channels.Tcp.TcpChannel");
                Type clProv = clProvider.GetType();
                Type svProv = svProvider.GetType();
                Type[] tcpArgTypes = { dictProperties.GetType(), clProv, svProv };
                System.Reflection.ConstructorInfo tcpConstructor = tcp.GetConstructor(tcpArgTypes);

                dictProperties["port"] = port;
                dictProperties["name"] = "QtpChannel";
                // Only accept requests that originate from the local machine
                dictProperties["rejectRemoteRequests"] = true;

                // The channel priority is read from the current user's registry settings
                Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser;
                reg = reg.OpenSubKey("Software\\Dorvevia Interactive\\QuickTest Professional\\MicTest\\Packages\\SwfPackage\\CustSupport");
                // When the key or value is missing, priority falls back to "10", and it is always
                // stored as a string.
                string priority = reg != null ? reg.GetValue("ChannelPriority", "10").ToString() : "10";
                if (reg != null) reg.Close();
                dictProperties["priority"] = priority;
                

                object[] args = { dictProperties, clProvider, svProvider };
                try
                {
					m_Channel = tcpConstructor.Invoke(args);
                    bRetry = false;
                }
                catch (Exception e)
                {
                    // Invoke wraps constructor exceptions, so the cause is checked on
                    // InnerException; only an invalid cast is read as the priority value being
                    // rejected.
                    if (e.InnerException is InvalidCastException)
                    {
						// The channel doesn't understand the priority property,
						// so remove the priority property and retry again
						e.ToString();
                        dictProperties.Remove("priority");
                        // args still holds the same dictionary, so this retry uses the current
                        // port without priority; if it throws, the exception leaves this method.
                        m_Channel = tcpConstructor.Invoke(args);
                        break;
                    }
                    // Any other constructor failure moves on to the next port, so attempts go
                    // 1500, 1501, 1502 and so on until one constructs.
                    dictProperties["port"] = ++port;

                }
            }
            try
            {
                ChannelServices.RegisterChannel((IChannel)m_Channel);
            }
            catch (Exception exp)
            {
                System.Diagnostics.Trace.WriteLine(exp.Message);
            }
        }

        public string MarshalControl(int hWndAsInt)
        {
            MarshalControlD mc = new MarshalControlD(DoMarshalControl);
            PermissionSet ps = new PermissionSet(System.Security.Permissions.PermissionState.Unrestricted);
            string name = Utils.PerformCall(mc, ps, new object[] { hWndAsInt }) as string;
            return name;
        }

        private string DoMarshalControl(int hWndAsInt)
        {
            IntPtr hWnd = new IntPtr(hWndAsInt);
            if (m_Channel == null)
                CreateChannel();
            
            object ctrl = Utils.ControlFromHandle(hWnd);

            string name = (string)Utils.GetProperty(ctrl, "Name");
            // The control's Name becomes its URI, and a failure here is not caught.
            RemotingServices.Marshal((MarshalByRefObject)ctrl, name);
            string objectUri = RemotingServices.GetObjectUri((MarshalByRefObject)ctrl);
            string[] urls = (string[])Utils.Invoke1(m_Channel, "GetUrlsForUri", objectUri);
            string url = urls[0];
            string asmPath = ctrl.GetType().Assembly.Location;
            string typeName = ctrl.GetType().FullName;

            StringBuilder sb = new StringBuilder();
            // The tab-separated fields line up with the url, AsmPath and TypeName arguments of
            // GetObject.
            sb.AppendFormat("{0:s}\t{1:s}\t{2:s}", url, asmPath, typeName);
            return sb.ToString();
        }

        public string MarshalUserObject(int InprocObjRef)
        {
            MarshalControlD mc = new MarshalControlD(DoMarshalUserObject);
            PermissionSet ps = new PermissionSet(System.Security.Permissions.PermissionState.Unrestricted);
            string name = Utils.PerformCall(mc, ps, new object[] { InprocObjRef }) as string;
            return name;
        }

        private string DoMarshalUserObject(int InprocObjRef)
        {
            System.Diagnostics.Trace.WriteLine("Entering MarshalUserObject", "AUT");
            IntPtr hWnd = new IntPtr(InprocObjRef);
            if (m_Channel == null)
                CreateChannel();

            object ctrl = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(hWnd);

            // Naming the object by its pointer value lets UnregisterObject parse the pointer back.
            string name = InprocObjRef.ToString();
            // The cast throws when the COM object is not a MarshalByRefObject.
            RemotingServices.Marshal((MarshalByRefObject)ctrl, name);
            string objectUri = RemotingServices.GetObjectUri((MarshalByRefObject)ctrl);
            string[] urls = (string[])Utils.Invoke1(m_Channel, "GetUrlsForUri", objectUri);
            string url = urls[0];

            return url;
        }
    }
}
