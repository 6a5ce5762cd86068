namespace Remoting
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Serialization.Formatters;
    using System.Collections;

    /// <summary>
    /// It should be referenced by either SNS Gadget or
    /// PhotoShare processes for accessing this class.
    /// This class is responsible to create server side and client side remoting interface.
    /// </summary>
    public class RemotingCreator
    {
        public RemotingCreator()
        {
            
        }

        /// <summary>
        /// Created by client side.
        /// Creates a client interface which object call other process remotingly.
        /// If server side does not exist, then the client side will spawn a new server
        /// side process, and gives up with null when none answers after five tries.
        /// </summary>
        /// <param name="channelName">The channel name of that concurrent process</param>
        /// <param name="wrapperFunction">The event function pointer</param>
        /// <returns></returns>
        public RemotingInterface ConnectToService(string channelName, Delegate wrapperFunction)
        {
            RemotingInterface remoting = null;
            // The cast is outside the try, so a delegate of any type other than Wrapper_Function
            // throws InvalidCastException to the caller rather than producing null.
            Wrapper_Function handler = (Wrapper_Function)wrapperFunction;
            try
            {
                // Activator.GetObject only builds a proxy without contacting the server, so a
                // missing server shows up later, at the first remote call, which is the event
                // subscription below.
                remoting = CreateClientRemoting(channelName);

                // The wrapper is a MarshalByRefObject whose lifetime never expires, so the server
                // can call back into this process through the client channel. The caller's handler
                // is attached to it locally, and only to the event matching channelName, so an
                // unknown name leaves the wrapper with no handler.
                GotMsgEventWrapper h = new GotMsgEventWrapper();
                if (channelName == "PhotoGadgetIPC")
                {
                    h.PhotoGadgetGotMsgEventFunction += new PhotoGadgetGotMsgEventHandler(handler);
                }
                else if (channelName == "SNSGadgetIPC")
                {
                    h.SNSGadgetGotMsgEventFunction += new SNSGadgetGotMsgEventHandler(handler);
                }
                else if (channelName == "PhotoShareIPC")
                {
                    h.PhotoShareGotMsgEventFunction += new PhotoShareGotMsgEventHandler(handler);
                }
                else if (channelName == "GadgetBoxIPC")
                {
                    h.GadgetBoxGotMsgEventFunction += new GadgetBoxGotMsgEventHandler(handler);
                }
                else if (channelName == "SNSPBSettingsIPC")
                {
                    h.SNSPBSettingsGotMsgEventFunction += new SNSPBSettingsGotMsgEventHandler(handler);
                }
                else if (channelName == "SNSBarSettingsIPC")
                {
                    h.SNSBarSettingsGotMsgEventFunction += new SNSBarSettingsGotMsgEventHandler(handler);
                }
                else if (channelName == "FirstRunWizardIPC")
                {
                    h.FirstRunWizardGotMsgEventFunction += new FirstRunWizardGotMsgEventHandler(handler);
                }
                try
                {
                    // Subscribing passes a delegate to the wrapper across the channel; this is the
                    // first real call to the server and throws RemotingException when nothing is
                    // listening on the pipe.
                    if (remoting != null)
                    {
                        if (channelName == "PhotoGadgetIPC")
                        {
                            remoting.OnPhotoGadgetGotMsgEvent += new PhotoGadgetGotMsgEventHandler(h.FunctionPhotoGadgetGotMsgEvent);
                        }
                        else if (channelName == "SNSGadgetIPC")
                        {
                            remoting.OnSNSGadgetGotMsgEvent += new SNSGadgetGotMsgEventHandler(h.FunctionSNSGadgetGotMsgEvent);
                        }
                        else if (channelName == "PhotoShareIPC")
                        {
                            remoting.OnPhotoShareGotMsgEvent += new PhotoShareGotMsgEventHandler(h.FunctionPhotoShareGotMsgEvent);
                        }
                        else if (channelName == "GadgetBoxIPC")
                        {
                            remoting.OnGadgetBoxGotMsgEvent += new GadgetBoxGotMsgEventHandler(h.FunctionGadgetBoxGotMsgEvent);
                        }
                        else if (channelName == "SNSPBSettingsIPC")
                        {
                            remoting.OnSNSPBSettingsGotMsgEvent += new SNSPBSettingsGotMsgEventHandler(h.FunctionSNSPBSettingsGotMsgEvent);
                        }
                        else if (channelName == "SNSBarSettingsIPC")
                        {
                            remoting.OnSNSBarSettingsGotMsgEvent += new SNSBarSettingsGotMsgEventHandler(h.FunctionSNSBarSettingsGotMsgEvent);
                        }
                        else if (channelName == "FirstRunWizardIPC")
                        {
                            remoting.OnFirstRunWizardGotMsgEvent += new FirstRunWizardGotMsgEventHandler(h.FunctionFirstRunWizardGotMsgEvent);
                        }
                    }
                }
                catch (RemotingException rex)
                {
                    remoting = null;
                    // Up to five attempts, each starting the agent, waiting one second, rebuilding
                    // the proxy and resubscribing; the loop stops at the first attempt whose
                    // subscription succeeds.
                    for (int tries = 0; remoting == null && tries < 5; tries++)
                    {
                        try
                        {

                            // CodeBase is a file URI, so it goes through Uri.LocalPath to get a
                            // directory path; the agent executable is looked up next to this
                            // assembly.
                            string path = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
                            path = System.IO.Path.Combine(path, "SNSAgent.exe");
                            Process pro = System.Diagnostics.Process.Start(path);
                            // Disposing the Process object only frees the handle, and the started
                            // process keeps running; each attempt starts another instance.
                            if (pro != null) pro.Dispose();
                            // The one-second pause lets the started process register its server
                            // channel before the proxy is rebuilt.
                            System.Threading.Thread.Sleep(1000);

                            // CreateClientRemoting returns null on its own RemotingException; the
                            // subscription below then throws NullReferenceException, which the
                            // inner catch does not handle, so the loop ends and the outer catch
                            // returns null.
                            remoting = CreateClientRemoting(channelName);
                            if (channelName == "PhotoGadgetIPC")
                            {
                                remoting.OnPhotoGadgetGotMsgEvent += new PhotoGadgetGotMsgEventHandler(h.FunctionPhotoGadgetGotMsgEvent);
                            }
                            else if (channelName == "SNSGadgetIPC")
                            {
                                remoting.OnSNSGadgetGotMsgEvent += new SNSGadgetGotMsgEventHandler(h.FunctionSNSGadgetGotMsgEvent);
                            }
                            else if (channelName == "PhotoShareIPC")
                            {
                                remoting.OnPhotoShareGotMsgEvent += new PhotoShareGotMsgEventHandler(h.FunctionPhotoShareGotMsgEvent);
                            }
                            else if (channelName == "GadgetBoxIPC")
                            {
                                remoting.OnGadgetBoxGotMsgEvent += new GadgetBoxGotMsgEventHandler(h.FunctionGadgetBoxGotMsgEvent);
                            }
                            else if (channelName == "SNSPBSettingsIPC")
                            {
                                remoting.OnSNSPBSettingsGotMsgEvent += new SNSPBSettingsGotMsgEventHandler(h.FunctionSNSPBSettingsGotMsgEvent);
                            }
                            else if (channelName == "SNSBarSettingsIPC")
                            {
                                remoting.OnSNSBarSettingsGotMsgEvent += new SNSBarSettingsGotMsgEventHandler(h.FunctionSNSBarSettingsGotMsgEvent);
                            }
                            else if (channelName == "FirstRunWizardIPC")
                            {
                                remoting.OnFirstRunWizardGotMsgEvent += new FirstRunWizardGotMsgEventHandler(h.FunctionFirstRunWizardGotMsgEvent);
                            }
                        }
                        catch (RemotingException rex2)
                        {
                            // A failed subscription adds another half second, so five failures
                            // take at least 7.5 seconds: 5 × (1000 + 500) ms.
                            System.Threading.Thread.Sleep(500);
                            remoting = null;
                        }
                    }

                }
                

                // This is reached with null after five failed attempts; the NullReferenceException
                // goes to the outer catch, which returns null, as it also does when Process.Start
                // throws.
                remoting.AddConnection();
                return remoting;
            }
            catch (Exception ex)
            {
                remoting = null;
            }
            return remoting;
        }


        /// <summary>
        /// [called by server]
        /// Creates a server side Remoting object.
        /// </summary>
        /// <param name="xRequestHandler">the server remoting object</param>
        /// <param name="type">the object type</param>
        /// <returns>success or not</returns>
        public bool CreateServerRemoting(MarshalByRefObject xRequestHandler, Type type)
        {
            bool flag = true;
            try
            {
                // Publishes the handler under the URI SNSRemoting, which is the object part of the
                // URL that clients pass to Activator.GetObject.
                RemotingServices.Marshal(xRequestHandler, "SNSRemoting", typeof(RemotingInterface));

                IDictionary props = new Hashtable();
                props["name"] = "ipcServer";
                props["portName"] = Environment.UserName + " SNS";
                // authorizeGroup limits the Windows accounts that may connect to the pipe to
                // members of this group.
                props["authorizeGroup"] = "Administrators";

                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                // Full type filtering lets the formatter deserialize the delegates and object
                // references that clients send, which event subscriptions across the channel
                // require; the default Low level rejects them.
                provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                IpcChannel chan = new IpcChannel(props, clientProvider, provider);


                // An existing channel named ipcServer is removed first because registering a
                // second channel with the same name throws, so a repeated call replaces the
                // earlier channel.
                IChannel current = ChannelServices.GetChannel("ipcServer");

                if (current != null)
                {
                    ChannelServices.UnregisterChannel(current);
                }

                if (chan != null)
                {
                    // IpcChannel implements ISecurableChannel, so this passes true for
                    // ensureSecurity.
                    ChannelServices.RegisterChannel(chan, typeof(ISecurableChannel).IsInstanceOfType(chan));
                }

            }
            catch (Exception ex)
            {
                // Any exception from marshaling, channel creation or registration is reported as
                // false instead of being thrown.
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// [called by client]
        /// Creates a client side Remoting object.
        /// It returns the instance of RemotingInterface.
        /// </summary>
        /// <param name="channelName">setup the channel name for the creation of remoting interface with the sever side.</param>
        /// <returns>The remoting interface for the calling side. </returns>
        public RemotingInterface CreateClientRemoting(string channelName)
        {
            RemotingInterface remoting = null;
            try
            {
                IDictionary props = new Hashtable();
                props["name"] = channelName;
                // A fresh GUID port gives each client channel its own pipe for receiving the
                // server's callbacks, so several clients and repeated connections never share a
                // pipe name.
                props["portName"] = System.Guid.NewGuid().ToString();
                props["authorizeGroup"] = "Administrators";
                
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                // The server-side sink of this client channel receives the notification calls into
                // the wrapper, so it uses the same Full filter level as the server.
                provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                IpcChannel chan = new IpcChannel(props, clientProvider, provider);


                // The channel is registered under channelName, so connecting twice with the same
                // name replaces the earlier channel instead of failing on a duplicate name.
                IChannel current = ChannelServices.GetChannel(channelName);

                if (current != null)
                {
                    ChannelServices.UnregisterChannel(current);
                }

                if (chan != null)
                {
                    ChannelServices.RegisterChannel(chan, typeof(ISecurableChannel).IsInstanceOfType(chan));
                }

                remoting = (RemotingInterface)Activator.GetObject(typeof(RemotingInterface), "ipc://" + Environment.UserName + " SNS/SNSRemoting");

            }
            catch (RemotingException rex)
            {
            }
            // Returns null when a RemotingException occurs while setting up the channel; other
            // exceptions propagate to the caller.
            return remoting;
        }
    }
}
