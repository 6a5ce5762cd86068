namespace Remoting 
{
    using System;

    /// <summary>
    /// Contains a set of events which can be interpreted in client side.
    /// The events are fired by server side.
    /// </summary>
    public class GotMsgEventWrapper: System.MarshalByRefObject
    {
        #region Public Events

        /// <summary>
        /// Occurs when server fires PhotoGadget notification event.
        /// </summary>
        public event PhotoGadgetGotMsgEventHandler PhotoGadgetGotMsgEventFunction;

        /// <summary>
        /// Occurs when server fires SNSGadget notification event.
        /// </summary>
        public event SNSGadgetGotMsgEventHandler SNSGadgetGotMsgEventFunction;

        /// <summary>
        /// Occurs when server fires PhotoShare notification event.
        /// </summary>
        public event PhotoShareGotMsgEventHandler PhotoShareGotMsgEventFunction;

        /// <summary>
        /// Occurs when server fires GadgetBox notification event.
        /// </summary>
        public event GadgetBoxGotMsgEventHandler GadgetBoxGotMsgEventFunction;

        /// <summary>
        /// Occurs when server fires SNSPBSettings notification event.
        /// </summary>
        public event SNSPBSettingsGotMsgEventHandler SNSPBSettingsGotMsgEventFunction;

        /// <summary>
        /// Occurs when server fires SNSBarSettings notification event.
        /// </summary>
        public event SNSBarSettingsGotMsgEventHandler SNSBarSettingsGotMsgEventFunction;

        /// <summary>
        /// Occurs when server fires FirstRunWizard notification event.
        /// </summary>
        public event FirstRunWizardGotMsgEventHandler FirstRunWizardGotMsgEventFunction;
        
        #endregion
               
        #region Public Methods

        /// <summary>
        /// Interprets the event fired by PhotoGadget side.
        /// </summary>
        /// <param name="sender">The notification sender</param>
        /// <param name="msg">The parameters of the notification event</param>
        public void FunctionPhotoGadgetGotMsgEvent(object sender, object msg)
        {
            // The server reaches this method through a proxy, as the class derives from
            // MarshalByRefObject; the client's own handler is attached only here, in the client
            // process. With no subscriber the notification is dropped without error.
            if (PhotoGadgetGotMsgEventFunction != null)
            {
                // Runs on the thread the remoting channel uses for the incoming call, not on the
                // thread that subscribed.
                PhotoGadgetGotMsgEventFunction(sender, msg);
            }
        }

        /// <summary>
        /// Interprets the event fired by SNSGadget side.
        /// </summary>
        /// <param name="sender">The notification sender</param>
        /// <param name="msg">The parameters of the notification event</param>
        public void FunctionSNSGadgetGotMsgEvent(object sender, object msg)
        {
            // Same relay as for PhotoGadget; ConnectToService attaches the caller's handler here
            // for channel SNSGadgetIPC.
            if (SNSGadgetGotMsgEventFunction != null)
            {
                SNSGadgetGotMsgEventFunction(sender, msg);
            }
        }

        /// <summary>
        /// Interprets the event fired by PhotoShare side.
        /// </summary>
        /// <param name="sender">The notification sender</param>
        /// <param name="msg">The parameters of the notification event</param>
        public void FunctionPhotoShareGotMsgEvent(object sender, object msg)
        {
            // ConnectToService attaches the caller's handler here for channel PhotoShareIPC.
            if (PhotoShareGotMsgEventFunction != null)
            {
                PhotoShareGotMsgEventFunction(sender, msg);
            }
        }

        /// <summary>
        /// Interprets the event fired by GadgetBox side.
        /// </summary>
        /// <param name="sender">The notification sender</param>
        /// <param name="msg">The parameters of the notification event</param>
        public void FunctionGadgetBoxGotMsgEvent(object sender, object msg)
        {
            // ConnectToService attaches the caller's handler here for channel GadgetBoxIPC.
            if (GadgetBoxGotMsgEventFunction != null)
            {
                GadgetBoxGotMsgEventFunction(sender, msg);
            }
        }

        /// <summary>
        /// Interprets the event fired by SNSPBSettings side.
        /// </summary>
        /// <param name="sender">The notification sender</param>
        /// <param name="msg">The parameters of the notification event</param>
        public void FunctionSNSPBSettingsGotMsgEvent(object sender, object msg)
        {
            // ConnectToService attaches the caller's handler here for channel SNSPBSettingsIPC.
            if (SNSPBSettingsGotMsgEventFunction != null)
            {
                SNSPBSettingsGotMsgEventFunction(sender, msg);
            }
        }

        /// <summary>
        /// Interprets the event fired by SNSBarSettings side.
        /// </summary>
        /// <param name="sender">The notification sender</param>
        /// <param name="msg">The parameters of the notification event</param>
        public void FunctionSNSBarSettingsGotMsgEvent(object sender, object msg)
        {
            // ConnectToService attaches the caller's handler here for channel SNSBarSettingsIPC.
            if (SNSBarSettingsGotMsgEventFunction != null)
            {
                SNSBarSettingsGotMsgEventFunction(sender, msg);
            }
        }

        /// <summary>
        /// Interprets the event fired by FirstRunWizard side.
        /// </summary>
        /// <param name="sender">The notification sender</param>
        /// <param name="msg">The parameters of the notification event</param>
        public void FunctionFirstRunWizardGotMsgEvent(object sender, object msg)
        {
            // ConnectToService attaches the caller's handler here for channel FirstRunWizardIPC.
            if (FirstRunWizardGotMsgEventFunction != null)
            {
                FirstRunWizardGotMsgEventFunction(sender, msg);
            }
        }
        #endregion

        /// <summary>
        /// Must be overridden in order to prevent the sponsor expire
        /// due to no message passing.
        /// </summary>
        /// <returns>Null</returns>
        public override object InitializeLifetimeService()
        {
            // A null lease never expires, so the server's proxy to this wrapper keeps working
            // however long no notification arrives. A timed lease would disconnect it, and later
            // callbacks would fail.
            return null;
        }
    }
}
